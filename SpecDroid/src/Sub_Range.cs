/*
 * Lists the sub-ranges of the user's chosen range in stored Sort_ID order, with a final "All"
 * entry. The pick is saved to UserSettings and tracked, and then the Manufacturer screen opens.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Data;
using Android.Content;
using TalmeRia.App.Common.Tracking;

namespace SpecDroid
{
    [Activity(Label = "Sub_Range", Theme = "@style/Theme.Main")]
    public class Sub_Range : Activity
    {
        readonly ActivityTracker _activityTracker = new ActivityTracker();
        List<string> tableItems = new List<string>();
        List<string> tableValues = new List<string>();
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.tabEleven);
            // The title is the name of the range these sub-ranges belong to.
            base.Title = SCTools.Range(SCTools.UserRange_ID());
            Window.SetTitle(Title);
            // Order comes from Sort_ID in the SQL. Unlike the other list screens, no name sort
            // follows, so the translated names keep that order.
            string SQL = "Select Literal_ID, Sub_Range_ID, Sort_ID from Sub_Range Where Range_ID = " + SCTools.UserRange_ID().ToString() + " order by Sort_ID ";
            string languageId = SCTools.UserLanguage_ID();
            System.Data.DataTable dt = SCTools.ExecuteSqlIntoDataTable(SQL);

            // Holds the translated name for display only.
            dt.Columns.Add("Sub_Range");
            foreach (DataRow r in dt.Rows)
            {
                r["Sub_Range"] = SCTools.GetText(Convert.ToInt32(r["Literal_ID"]), languageId);
            }
            foreach (DataRow r in dt.Rows)
            {
                tableItems.Add(r["Sub_Range"].ToString());
                tableValues.Add(r["Sub_Range_ID"].ToString());
            }
            // "All" carries id 0, which Manufacturer reads as no sub-range, so picking it widens
            // that query back to the whole range. The tracker then receives "All" with 0.
            tableItems.Add("All");
            tableValues.Add("0");
            ListView listView = FindViewById<ListView>(Resource.Id.ListView1);
            ArrayAdapter<string> adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, tableItems);
            listView.Adapter = adapter;
            listView.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs e) {
                int position = e.Position;
                string selected = tableItems[position];
                int selectedValue = Convert.ToInt32(tableValues[position]);
                SQL = "update UserSettings set Sub_Range_ID = '" + selectedValue.ToString() + "' ";
                SCTools.UpdateDB(SQL);
                _activityTracker.SubRangeSelected(selectedValue, selected);
                StartActivity(typeof(Manufacturer));
            };
        }
    }
}
