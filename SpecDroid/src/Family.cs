/*
 * Lists the families in the user's language, sorted by name, and stores the one picked in the user
 * settings. Rows from the Family table get a display name from SCTools.GetText by literal id and
 * language, are sorted on that name, and fill two parallel lists: names for the adapter and ids
 * for the click handler. A click writes Family_ID into UserSettings, tracks the choice and opens
 * the Range screen. The hub button is shown only when MainScreen.CID is 8.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Android.Views;
using Android.Content;
using TalmeRia.App.Common.Tracking;

namespace SpecDroid
{
    [Activity(Label = "TalmeRia", Theme = "@style/Theme.Main")]
    public class Family : Activity
    {
        readonly ActivityTracker _activityTracker = new ActivityTracker();
        /// <summary>
        /// Index-aligned with tableItems, so list position n maps to the name at n and the id at n.
        /// </summary>
        List<string> tableItems = new List<string>();
        List<string> tableValues = new List<string>();
        protected override void OnCreate(Bundle bundle)
        {
            // When SCTools.CHKEXP returns true, the Expired screen is started and this activity
            // finishes.
            if (SCTools.CHKEXP() == true)
            {
                Console.WriteLine("EXPIRED!!!");
                Intent expired = new Intent(this, typeof(Expired));
                expired.AddFlags(ActivityFlags.ReorderToFront | ActivityFlags.NewTask);
                StartActivity(expired);
                Finish();
            }
            Window.SetTitle(SCTools.Region(SCTools.UserRegion_ID()));
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.tabOne);

            string SQL = "Select Literal_ID, Family_ID from Family ";
            string languageId = SCTools.UserLanguage_ID();
            System.Data.DataTable dt = SCTools.ExecuteSqlIntoDataTable(SQL);
            // Added only to the in-memory table, to hold the translated name so the view can sort
            // on it.
            dt.Columns.Add("Family");
            foreach (DataRow r in dt.Rows)
            {
                r["Family"] = SCTools.GetText(Convert.ToInt32(r["Literal_ID"]), languageId);
            }
            DataView dv = dt.DefaultView;
            // Sorting runs after translation, so the order follows the names the user sees rather
            // than the literal ids.
            dv.Sort = "Family ASC";
            // ToTable copies the rows in the view's sorted order, and the loop below depends on
            // that order.
            dt = dv.ToTable();
            foreach (DataRow r in dt.Rows)
            {
                tableItems.Add(r["Family"].ToString());
                tableValues.Add(r["Family_ID"].ToString());
            }

            ListView listView = FindViewById<ListView>(Resource.Id.ListView1);
            ArrayAdapter<string> adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, tableItems);
            listView.Adapter = adapter;
            listView.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs e) {
                int position = e.Position;
                string selected = tableItems[position];
                // Ids are stored as strings and converted back here, so an id that is not numeric
                // would throw.
                int selectedValue = Convert.ToInt32(tableValues[position]);
                // The statement has no WHERE clause, so every row of UserSettings receives the
                // value.
                SQL = "update UserSettings set Family_ID = '" + selectedValue.ToString() + "' ";
                SCTools.UpdateDB(SQL);
                _activityTracker.FamilySelected(selectedValue, selected);
                StartActivity(typeof(Range));
            };
            if (MainScreen.CID == 8)
            {
                Button hubButton = FindViewById<Button>(Resource.Id.buttonExport);
                hubButton.Visibility = ViewStates.Visible;
                hubButton.Click += delegate
                {
                    try
                    {
                        // If no activity can handle the intent, StartActivity throws and the catch
                        // shows the not-found toast instead of the opening one.
                        StartActivity(SCTools.OpenHub());
                        Toast.MakeText(this.ApplicationContext, "Opening MELVALIN Hub...", ToastLength.Short).Show();
                    }
                    catch
                    {
                        Toast.MakeText(this.ApplicationContext, "MELVALIN Hub app not found", ToastLength.Short).Show();
                    }
                };
            }
            else
            {
                Button hubButton = FindViewById<Button>(Resource.Id.buttonExport);
                // Invisible rather than Gone, so the button still takes up its space in the
                // layout.
                hubButton.Visibility = ViewStates.Invisible;
            }
        }
    }
}
