/*
 * Lists every region except id 0, translated into the user's language and sorted by name. A click
 * stores Region_ID in UserSettings, tracks it and opens the Family screen. Region 0 is left out of
 * the list; in the machine queries, a Region_ID of 0 matches any chosen region.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using System.Data;
using TalmeRia.App.Common.Tracking;

namespace SpecDroid
{
    [Activity(Label = "TalmeRia", Theme = "@style/Theme.Main")]
    public class Region : Activity
    {
        readonly ActivityTracker _activityTracker = new ActivityTracker();
        List<string> tableItems = new List<string>();
        List<string> tableValues = new List<string>();
        protected override void OnCreate(Bundle bundle)
        {
            if (SCTools.CHKEXP() == true)
            {
                Console.WriteLine("EXPIRED!!!");
                Intent expired = new Intent(this, typeof(Expired));
                expired.AddFlags(ActivityFlags.ReorderToFront | ActivityFlags.NewTask);
                StartActivity(expired);
                Finish();
            }
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.tabTwo);
            string SQL = "Select Literal_ID, Region_ID from Region where Region_ID <> 0";
            System.Data.DataTable dt = SCTools.ExecuteSqlIntoDataTable(SQL);
            // Holds the translated name, which the view sorts on below.
            dt.Columns.Add("Region");
            string languageId = SCTools.UserLanguage_ID();
            foreach (DataRow r in dt.Rows)
            {
                r["Region"] = SCTools.GetText(Convert.ToInt32(r["Literal_ID"]), languageId);
            }
            DataView dv = dt.DefaultView;
            dv.Sort = "Region ASC";
            // ToTable copies the rows in sorted order, so list positions match tableItems and
            // tableValues.
            dt = dv.ToTable();
            foreach (DataRow r in dt.Rows)
            {
                tableItems.Add(r["Region"].ToString());
                tableValues.Add(r["Region_ID"].ToString());
            }

            ListView listView = FindViewById<ListView>(Resource.Id.listView1);
            ArrayAdapter<string> adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, tableItems);
            listView.Adapter = adapter;

            listView.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs e) {
                int position = e.Position;
                string selected = tableItems[position];
                int selectedValue = Convert.ToInt32(tableValues[position]);
                // The statement has no WHERE clause, so every UserSettings row takes the chosen
                // region.
                SQL = "update UserSettings set Region_ID = '" + selectedValue.ToString() + "' ";
                SCTools.UpdateDB(SQL);
                _activityTracker.RegionSelected(selectedValue, selected);
                StartActivity(typeof(Family));
            };
        }
    }
}
