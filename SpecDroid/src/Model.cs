/*
 * Lists the machine models for the user's range or sub-range, region and manufacturer, and stores
 * the one picked. Model names are decrypted and stripped of tier labels for display, but sorted on
 * an unstripped copy with the spaces removed. Each row becomes a ModelTableItem carrying its tier,
 * plus its stage when the database has stage ids, and ModelTiersAdapter shows them. A click stores
 * Machine_ID, resets both competitor ids to 0, tracks the choice and opens the Specs screen.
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
    [Activity(Label = "Model", Theme = "@style/Theme.Main")]
    public class Model : Activity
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
            var sub_range_id = SCTools.UserSubRange_ID();
            var sub_range_name = "";
            var manufacturer_name = SCTools.Manufacturer(SCTools.UserManufacturer_ID());
            if (sub_range_id != 0)
            {
                sub_range_name = SCTools.Sub_Range(sub_range_id);
            }
            // Example without a sub-range: region A, family B, range C and manufacturer M give "A
            // | B | C | M". A set sub-range name goes between C and M.
            var title = SCTools.Region(SCTools.UserRegion_ID()) + " | " + SCTools.Family(SCTools.UserFamily_ID()) + " | " + SCTools.Range(SCTools.UserRange_ID());
            if (sub_range_name != "")
            {
                title = title + " | " + sub_range_name;
            }
            title = title + " | " + manufacturer_name;
            Window.SetTitle(title);
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.tabSeven);

            int discontinued = SCTools.UserDiscontinued();
            // This one check decides both whether Stage_ID is selected and whether it is read
            // below. The two uses must agree, or reading r["Stage_ID"] would throw.
            bool hasStage = SCTools.DbHasStageIds();
            string SQL = "";
            // The leading comma lets the text drop straight into the select list. It is empty when
            // the stage column is absent.
            string stageColumn = hasStage ? ", Machine_Header.Stage_ID" : "";
            if (sub_range_id == 0)
            {
                // A Machine_Detail row with Region_ID 0 matches any chosen region.
                SQL = "Select Machine_Header.Model, Machine_Header.Machine_ID, MD.Status_ID, Machine_Header.Tier_ID " + stageColumn + " from Machine_Header  " +
                  " inner join Machine_Detail MD on MD.Machine_ID = Machine_Header.Machine_ID " +
                  " Where Machine_Header.Range_ID = " + SCTools.UserRange_ID().ToString() +
                  " and (MD.Region_ID = " + SCTools.UserRegion_ID().ToString() + " or MD.Region_ID = 0) ";
            }
            else
            {
                SQL = "Select DISTINCT Machine_Header.Model, Machine_Header.Machine_ID, MD.Status_ID, Machine_Header.Tier_ID " + stageColumn + " from Machine_Header  " +
                  " inner join Machine_Detail MD on MD.Machine_ID = Machine_Header.Machine_ID " +
                  " inner join Machine_Sub_Range on Machine_Sub_Range.Machine_ID = MD.Machine_ID " +
                  " Where Machine_Sub_Range.Sub_Range_ID = " + sub_range_id.ToString() +
                  " AND (MD.Region_ID = " + SCTools.UserRegion_ID().ToString() + " or MD.Region_ID = 0) ";
            }
            // Appended after either branch, so both queries share the manufacturer filter.
            SQL = SQL + " and Machine_Header.Manufacturer_ID = " + SCTools.UserManufacturer_ID().ToString();
            if (discontinued == 0)
            {
                SQL = SQL + " AND MD.Status_ID = 2 ";
            }

            System.Data.DataTable dt = SCTools.ExecuteSqlIntoDataTable(SQL);
            // Helper column used only for ordering; it is never shown.
            dt.Columns.Add("SORT");
            foreach (DataRow r in dt.Rows)
            {
                var model = SCTools.Decrypt(r["Model"].ToString());
                // The order of the Replace calls matters: "INTERIM TIER 4" goes before "TIER 4",
                // or "INTERIM " would be left over. Trim runs first, so "X100 TIER 3" ends up as
                // "X100 " with its trailing space.
                r["Model"] = model.Trim().Replace("TIER 2", "").Replace("TIER 3", "").Replace("INTERIM TIER 4", "").Replace("TIER 4", "");
                // Built from the decrypted name before stripping, so the tier text still counts:
                // "X 100 TIER 3" sorts as "X100TIER3".
                r["SORT"] = model.Replace(" ", "");
            }
            DataView dv = dt.DefaultView;
            // The sort expression says "Sort" but the column is "SORT". The lookup still finds it
            // because DataTable column names resolve case-insensitively when there is no exact
            // match.
            dv.Sort = "Sort ASC";
            dt = dv.ToTable();
            var models = new List<ModelTableItem>();
            foreach (DataRow r in dt.Rows)
            {
                var status = Convert.ToInt32(r["Status_ID"]);
                var model = r["Model"].ToString();
                // Rows with status 3 get a "***" suffix, both in the adapter item and in the name
                // passed to the tracker.
                if (status == 3)
                {
                    model = model + "***";
                }
                int stageId = hasStage ? Convert.ToInt32(r["Stage_ID"]) : 0;
                tableItems.Add(model);
                // models, tableItems and tableValues are filled in the same loop, so one list
                // position indexes all three.
                models.Add(new ModelTableItem { Model = model, Tier = Convert.ToInt32(r["Tier_ID"]), Stage = stageId });
                tableValues.Add(r["Machine_ID"].ToString());
            }

            ListView listView = FindViewById<ListView>(Resource.Id.listView1);
            listView.Adapter = new ModelTiersAdapter(this, models);
            listView.FastScrollEnabled = true;
            listView.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs e) {
                int position = e.Position;
                string selected = tableItems[position];
                int selectedValue = Convert.ToInt32(tableValues[position]);
                SQL = "update UserSettings set Machine_ID = '" + selectedValue.ToString() + "' ";
                SCTools.UpdateDB(SQL);

                // Both competitor ids are cleared on every machine choice, so nothing chosen for
                // the previous machine carries over to Specs.
                SQL = "update UserSettings set Competitor_ID = 0 ";
                SCTools.UpdateDB(SQL);
                SQL = "update UserSettings set Competitor_ID2 = 0 ";
                SCTools.UpdateDB(SQL);
                _activityTracker.MachineSelected(selectedValue, selected);
                StartActivity(typeof(Specs));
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
