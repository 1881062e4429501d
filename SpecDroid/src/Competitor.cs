/*
 * Builds a grouped list of competing machines for the user's range or sub-range and region, and
 * saves the one the user taps as competitor. OnCreate reads the filters from user settings and
 * reruns the query into the static table only when one has changed. It decrypts and cleans the
 * model names, then sorts by manufacturer and by model with spaces removed. MakeSections then runs
 * on a thread-pool thread to split the rows into groups. dataLoaded binds those groups to the
 * expandable list on the UI thread and dismisses the static progress dialog. HandleSelect maps the
 * tapped child back to its Machine_ID, writes UserSettings, records an analytics event and opens
 * Specs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Views;
using Android.OS;
using Android.Widget;
using System.Data;

using Mono.Data.Sqlite;
using Microsoft.AppCenter.Analytics;

namespace SpecDroid
{
    [Activity(Theme = "@style/Theme.Main",Label = "Competitor")]
    public class Competitor : Activity
    { 
        /// <summary>
        /// groups, children and children_ids are parallel. Index i of each is the same
        /// manufacturer, and children[i][j] and children_ids[i][j] are the same machine, which
        /// HandleSelect relies on to turn list positions into a Machine_ID.
        /// </summary>
        public List<string> groups = new List<string>();
        public List<List<ModelTableItem>> children = new List<List<ModelTableItem>>();
        public List<List<string>> children_ids = new List<List<string>>();
        /// <summary>
        /// The static table and filter values outlive the activity, so the query reruns only when
        /// range, sub-range, region or the discontinued setting has changed, or RID is still 0.
        /// </summary>
        public static DataTable dt = new DataTable();
        /// <summary>
        /// CPID is reread on every OnCreate and compared with each row's Machine_ID, both when rows
        /// are built and when sections are made. A change of competitor alone does not trigger a
        /// new query.
        /// </summary>
        public static int CPID=0;
        public static int RID=0;
        public static int SRID=0;
        public static int RGID=0;
        public static int DISCONTINUED=0;
        public static int NewRID;
        public static int NewSRID;
        public static int NewDISCONTINUED;
        public static string Current_Manufacturer = "";
        /// <summary>
        /// Shown non-cancelable in OnCreate and dismissed only by dataLoaded, so the screen stays
        /// blocked until the list is bound.
        /// </summary>
        public static ProgressDialog PD;
        protected override void OnCreate(Bundle bundle)
        {
          base.OnCreate(bundle);
          this.Title = "Competitors " ;
          PD = new ProgressDialog(this);
          PD.Indeterminate = true;
          PD.SetTitle("Loading...");
          PD.SetMessage("Please wait");
          PD.SetCancelable(false);
          PD.Show();
          SetContentView( Resource.Layout.NewCompetitors);
          TextView Ctxt =FindViewById<TextView>(Resource.Id.Complabel); 
          Ctxt.Text = "Competitors";
          int CurRID=SCTools.UserRange_ID();
          int CurSRID=SCTools.UserSubRange_ID();
          int CurRGID=SCTools.UserRegion_ID();
          int CurDISCONTINUED=SCTools.UserDiscontinued();
          CPID=SCTools.UserCompetitor_ID();
          // The statics start at 0, so RID == 0 forces the first load. For example, a region
          // change from 1 to 2 makes RGID differ from CurRGID and the table is rebuilt. Otherwise
          // the cached rows are reused as they are.
          if (RID != CurRID || RID==0 || CurDISCONTINUED != DISCONTINUED || SRID != CurSRID || RGID != CurRGID) {
              int SubR=SCTools.UserSubRange_ID();
              // The sub-range name is added to the title only for a non-zero sub-range.
              if (SubR!=0)
                   this.Title = "Competitors " + SCTools.Sub_Range(SubR);
              RID = CurRID;
              SRID=CurSRID;
              RGID=CurRGID;
              DISCONTINUED=CurDISCONTINUED;
              dt.Clear();
              // Stage_ID is selected only when the database has stage ids. MakeSections checks the
              // same flag before reading that column.
              bool hasStage = SCTools.DbHasStageIds();
              using (SqliteConnection connection = new SqliteConnection(GlobalVars.connectionString()))
                        {
                        connection.Open();
                        var SQL = "" ;
                        string StageSQLSection = hasStage ? ", Machine_Header.Stage_ID" : "";
                        // With no sub-range, rows are filtered by Machine_Header.Range_ID.
                        // Otherwise Machine_Sub_Range is joined and filtered by sub-range. In both
                        // cases rows with Region_ID 0 are kept alongside the user's own region.
                        if(SubR==0) {
                        SQL = "Select Manufacturer.Manufacturer, Machine_Header.Model, Machine_Header.Machine_ID, MD.Status_ID, Machine_Header.Tier_ID " + StageSQLSection + " from Manufacturer " +
                        " inner join Machine_Header on Manufacturer.Manufacturer_ID = Machine_Header.Manufacturer_ID " +
                        " inner join Machine_Detail MD on MD.Machine_ID = Machine_Header.Machine_ID " +
                        " Where Machine_Header.Range_ID = " + SCTools.UserRange_ID().ToString() +
                        " and (MD.Region_ID = " + SCTools.UserRegion_ID().ToString() + " or MD.Region_ID = 0) ";
                        // With the discontinued setting off, only Status_ID 2 rows are kept; with
                        // it on, every status is returned.
                        if (DISCONTINUED==0) {
                          SQL = SQL + " AND MD.Status_ID = 2 ";
                        }
                        } else {
                        SQL = "Select DISTINCT Manufacturer.Manufacturer, Machine_Header.Model, Machine_Header.Machine_ID, MD.Status_ID, Machine_Header.Tier_ID " + StageSQLSection + " " +
                              " from Manufacturer " +
                                " inner join Machine_Header on Manufacturer.Manufacturer_ID = Machine_Header.Manufacturer_ID " +
                                " inner join Machine_Detail MD on MD.Machine_ID = Machine_Header.Machine_ID " +
                                " inner join Machine_Sub_Range on Machine_Sub_Range.Machine_ID = MD.Machine_ID ";
                        SQL = SQL + " Where Machine_Sub_Range.Sub_Range_ID = " + SubR.ToString() + " AND (MD.Region_ID = " + SCTools.UserRegion_ID().ToString() + " or MD.Region_ID = 0) " ;
                        if (DISCONTINUED==0) {
                          SQL = SQL + " AND MD.Status_ID = 2 ";
                        }
                        }
                        dt = SCTools.ExecuteSqlIntoDataTable(SQL);

                        // SORT is added after the query because it is derived per row in the loop
                        // below.
                        dt.Columns.Add("SORT");

                        foreach(System.Data.DataRow row in dt.Rows) {
                          string model = SCTools.Decrypt(row["Model"].ToString());
                          // The longer phrase is replaced before "TIER 4". For "X INTERIM TIER 4"
                          // the result is "X"; with the shorter phrase first, "X INTERIM" would
                          // remain.
                          model = model.Replace("TIER 2","").Replace("TIER 3","").Replace("INTERIM TIER 4","").Replace("TIER 4","").Trim();
                          // Rows with Status_ID 3 get "***" appended and the current competitor
                          // gets "§", so the markers become part of the displayed model text.
                          if (Convert.ToInt32(row["Status_ID"]) == 3) {
                            model += "***";
                          }
                          if (CPID==Convert.ToInt32(row["Machine_ID"])) {
                            model += "§";
                          }
                          row["Model"] =  model;
                          // SORT drops spaces so that, for example, "320 D" and "320D" both sort
                          // as "320D".
                          row["SORT"] = model.Replace(" ","");
                          row["Manufacturer"] = SCTools.Decrypt(row["Manufacturer"].ToString());
                        }
                        DataView dataview = dt.DefaultView;

                        dataview.Sort = "Manufacturer, SORT ASC";
                        // ToTable copies the rows in sorted order back into dt. MakeSections
                        // depends on rows of one manufacturer being consecutive.
                        dt = dataview.ToTable();
                      }
            }
          // MakeSections runs off the UI thread. dataLoaded touches views, so it is marshalled
          // back with RunOnUiThread. This path also runs when the cached table was reused.
          ThreadPool.QueueUserWorkItem(state => {
            MakeSections();
            RunOnUiThread(() => {
              dataLoaded();
            });
          });
        }

        protected void dataLoaded()
        {
            ExpandableListView expandableListView = FindViewById<ExpandableListView>(Resource.Id.expandableListView2);
            // The adapter gets only the display lists; children_ids stays on the activity for
            // HandleSelect.
            ExpandableModelListAdapter expListAdapter = new ExpandableModelListAdapter(this, this.groups, this.children);
            expandableListView.SetAdapter(expListAdapter);
            expandableListView.ChildClick += HandleSelect;
            expandableListView.RefreshDrawableState();
            PD.Dismiss();
        }

        /// <summary>
        /// Walks dt in sorted order and skips the user's own machine and the current competitor. A
        /// new group starts whenever the manufacturer changes, and prevSection is the index of the
        /// current group. Rows A, A, B give groups [A, B], with two children under index 0 and one
        /// under index 1.
        /// </summary>
        public void MakeSections() {
              string manu;
              int prevSection = 0;
              bool isFirst = true;
              bool hasStage = SCTools.DbHasStageIds();
              Current_Manufacturer = "";
              foreach (System.Data.DataRow row in dt.Rows)
                {
                  int CurrentMachine = Convert.ToInt32(row["Machine_ID"]);
                  if ( CurrentMachine != SCTools.UserMachine_ID() && CurrentMachine != CPID)
                    {
                    manu = row["Manufacturer"].ToString();
                    // Current_Manufacturer is static, so it is reset before the first row and
                    // every build starts a group for it.
                    if (manu != Current_Manufacturer)
                    {
                      // Group titles are upper-cased, but the change test compares the original
                      // manufacturer text.
                      groups.Add(row["Manufacturer"].ToString().ToUpper());
                      if(!isFirst)
                        prevSection++;
                      children.Add(new List<ModelTableItem>());
                      children_ids.Add(new List<string>());
                      isFirst = false;
                      Current_Manufacturer = manu;
                    }
                    var machineModel = row["Model"].ToString().ToUpper();
                    // Stage is 0 when the database has no stage column.
                    int machineStage = hasStage ? Convert.ToInt32(row["Stage_ID"]) : 0;
                    children[prevSection].Add(new ModelTableItem { Model = machineModel, Tier = Convert.ToInt32(row["Tier_ID"]), Stage = machineStage });
                    children_ids[prevSection].Add(row["Machine_ID"].ToString().ToUpper());
                  }
                }
        }

        private void HandleSelect(object o, ExpandableListView.ChildClickEventArgs e)
        {
            //get Machine_ID based on the passed Group and Child pos.
            var selectedChild = children_ids[e.GroupPosition][e.ChildPosition];
            System.Console.WriteLine(e.GroupPosition.ToString()+" "+e.ChildPosition.ToString() + " | " + selectedChild);
            int machineId=SCTools.UserMachine_ID();
            // Choosing a new machine moves the previous competitor into Competitor_ID2; when the
            // id matches the user's machine both slots are cleared.
            if (machineId.ToString()!=selectedChild) {
              // With no competitor yet, only the first slot is set and the event carries number 1.
              // Otherwise the old id shifts to the second slot and the event carries 2.
              int competitorId=SCTools.UserCompetitor_ID();
              if (competitorId==0) {
                SCTools.UpdateDB("update UserSettings set Competitor_ID = '" + selectedChild + "' ");
                TrackCompetitorSelection(1, selectedChild);
              } else {
                SCTools.UpdateDB("update UserSettings set Competitor_ID = '" + selectedChild + "' ");
                SCTools.UpdateDB("update UserSettings set Competitor_ID2 = '" + competitorId.ToString() + "' ");
                TrackCompetitorSelection(2, selectedChild);
              }
            } else {
              SCTools.UpdateDB("update UserSettings set Competitor_ID = '0' ");
              SCTools.UpdateDB("update UserSettings set Competitor_ID2 = '0' ");
            }
            // Specs is opened and this screen finished, so Back does not return to the list.
            StartActivity(typeof(Specs));
            Finish();
        }

        /// <summary>
        /// Sends one App Center event with the slot number and the machine id as string properties.
        /// </summary>
        private static void TrackCompetitorSelection(int competitorNumber, string machineId)
        {
            const string eventName = "CompetitorSelected";
            var eventParams = new Dictionary<string, string>
            {
                { "CompetitorNumber", competitorNumber.ToString() },
                { "MachineId", machineId }
            };
            Analytics.TrackEvent(eventName, eventParams);
        }
    }
}
