/*
 * Lists the manufacturers that have machines in the user's chosen range or sub-range and region,
 * and stores the one picked. The query result is cached in static lists, together with the
 * sub-range id and a region|range|discontinued key. Coming back with the same non-zero sub-range
 * and key reuses that list and skips the query and decryption. Names are stored encrypted and
 * decrypted through SCTools.Decrypt before sorting. A click writes Manufacturer_ID into
 * UserSettings, tracks the choice and opens the Model screen.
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
    [Activity(Label = "Manufacturer", Theme = "@style/Theme.Main")]
    public class Manufacturer : Activity
    {
        /// <summary>
        /// Static, so the cache outlives each activity instance. It stays index-aligned with
        /// cachedValues in the same way as the per-instance lists.
        /// </summary>
        public static List<string> cachedItems = new List<string>();
        public static List<string> cachedValues = new List<string>();
        /// <summary>
        /// SRID and Filter record which selection the cached lists were built for. Each OnCreate
        /// compares them with the current settings.
        /// </summary>
        public static int SRID = 0;
        public static string Filter = "";
        public static int NewSRID;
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
            // The title becomes region | family | range, with the sub-range added after the range
            // only when it is non-zero. For example, region A, family B, range C and sub-range D
            // give "A | B | C | D".
            var title = SCTools.Range(SCTools.UserRange_ID());
            var sub_range_id = SCTools.UserSubRange_ID();
            if (sub_range_id != 0)
            {
                title = title + " | " + SCTools.Sub_Range(sub_range_id);
            }
            title = SCTools.Region(SCTools.UserRegion_ID()) + " | " + SCTools.Family(SCTools.UserFamily_ID()) + " | " + title;
            Window.SetTitle(title);
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.tabSix);

            var new_SRID = SCTools.UserSubRange_ID();
            string SQL = "";
            // Example key: region 3, range 12 and discontinued 0 give "3|12|0". A change to any
            // one of the three rebuilds the list.
            var filter = SCTools.UserRegion_ID() + "|" + SCTools.UserRange_ID() + "|" + SCTools.UserDiscontinued();
            // The lists are rebuilt unless the sub-range is unchanged and non-zero and the key
            // matches. With sub-range 0 they are always rebuilt.
            if (Manufacturer.SRID != new_SRID || new_SRID == 0 || Manufacturer.Filter != filter)
            {
                Manufacturer.SRID = new_SRID;
                Manufacturer.Filter = filter;
                int discontinued = SCTools.UserDiscontinued();
                // Without a sub-range, machines match on Machine_Header.Range_ID. With one, they
                // match through the Machine_Sub_Range link table, and the range id is not part of
                // the WHERE clause.
                if (sub_range_id == 0)
                {
                    // A Machine_Detail row with Region_ID 0 matches whatever region the user
                    // chose. DISTINCT collapses the one row per machine detail into one row per
                    // manufacturer.
                    SQL = "Select DISTINCT Manufacturer.Manufacturer, Manufacturer.Manufacturer_ID from Manufacturer " +
                      " inner join Machine_Header on Manufacturer.Manufacturer_ID = Machine_Header.Manufacturer_ID " +
                      " inner join Machine_Detail MD on MD.Machine_ID = Machine_Header.Machine_ID " +
                      " Where Machine_Header.Range_ID = " + SCTools.UserRange_ID().ToString() +
                      " and (MD.Region_ID = " + SCTools.UserRegion_ID().ToString() + " or MD.Region_ID = 0) ";
                }
                else
                {
                    SQL = "Select DISTINCT Manufacturer.Manufacturer, Manufacturer.Manufacturer_ID from Manufacturer " +
                      " inner join Machine_Header on Manufacturer.Manufacturer_ID = Machine_Header.Manufacturer_ID " +
                      " inner join Machine_Detail MD on MD.Machine_ID = Machine_Header.Machine_ID " +
                      " inner join Machine_Sub_Range on Machine_Sub_Range.Machine_ID = MD.Machine_ID " +
                      " Where Machine_Sub_Range.Sub_Range_ID = " + sub_range_id.ToString() +
                      " AND (MD.Region_ID = " + SCTools.UserRegion_ID().ToString() + " or MD.Region_ID = 0) ";
                }
                // When UserDiscontinued returns 0, only Machine_Detail rows with Status_ID 2 are
                // kept.
                if (discontinued == 0)
                {
                    SQL = SQL + " AND MD.Status_ID = 2 ";
                }
                System.Data.DataTable dt = SCTools.ExecuteSqlIntoDataTable(SQL);
                foreach (DataRow r in dt.Rows)
                {
                    // Decrypted in place before the view sort, so the order follows the readable
                    // names.
                    r["Manufacturer"] = SCTools.Decrypt(r["Manufacturer"].ToString());
                }
                DataView dv = dt.DefaultView;
                dv.Sort = "Manufacturer ASC";
                dt = dv.ToTable();
                foreach (DataRow r in dt.Rows)
                {
                    tableItems.Add(r["Manufacturer"].ToString());
                    // Index 1 is Manufacturer_ID, the second column of the select.
                    tableValues.Add(r[1].ToString());
                }
                // The statics now refer to this instance's list objects rather than copies, so
                // both names point at the same lists.
                cachedItems = tableItems;
                cachedValues = tableValues;
            }
            else
            {
                // Takes the cached lists by reference. The adapter and the click handler both
                // index them by list position.
                tableItems = cachedItems;
                tableValues = cachedValues;
            }

            ListView listView = FindViewById<ListView>(Resource.Id.listView1);
            ArrayAdapter<string> adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, tableItems);
            listView.Adapter = adapter;
            listView.FastScrollEnabled = true;
            listView.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs e) {
                int position = e.Position;
                string selected = tableItems[position];
                int selectedValue = Convert.ToInt32(tableValues[position]);
                // The stored id is whichever list matches this screen, rebuilt or cached, because
                // the adapter was built from the same tableItems.
                SQL = "update UserSettings set Manufacturer_ID = '" + selectedValue.ToString() + "' ";
                SCTools.UpdateDB(SQL);
                _activityTracker.ManufacturerSelected(selectedValue, selected);
                StartActivity(typeof(Model));
            };
            if (MainScreen.CID == 8)
            {
                Button hubButton = FindViewById<Button>(Resource.Id.buttonExport);
                hubButton.Visibility = ViewStates.Visible;
                hubButton.Click += delegate
                {
                    try
                    {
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
                hubButton.Visibility = ViewStates.Invisible;
            }
        }
    }
}
