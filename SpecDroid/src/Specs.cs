/*
 * Shows a specification table for one main machine and up to two competitor machines, then offers
 * each machine's media files for download. OnCreate shows a progress dialog and queues fetchData
 * on the thread pool under a lock on tableItems; dataLoaded then runs on the UI thread, picks a
 * two-, three- or four-column adapter and fills the model headers. fetchData rebuilds the static
 * DataTable dt only when a user setting it depends on has changed, and MakeSections then flattens
 * dt into tableItems, using HasData to drop header rows with no values below them. Tapping a media
 * row either opens the Library or downloads the file with WebClient, and DownloadProgressCallback
 * records a finished download in Saved_Media. All this state is static, so it outlives the
 * activity, which restarts itself on rotation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.ComponentModel;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Mono.Data.Sqlite;
using OS = Android.OS;

namespace SpecDroid
{
	[Activity (Theme = "@style/Theme.Specs", Label = "Specifications", ConfigurationChanges = ConfigChanges.Orientation)]

	public partial class Specs : Activity
	{
		/// <summary>
		/// Evaluated per instance. When Machine_File has a Description_ID column, media queries
		/// join the description table and media labels carry the description and language;
		/// otherwise every media label is "Download".
		/// </summary>
		private bool Show_Description = SCTools.ColumnExists("Machine_File","Description_ID");

		/// <summary>
		/// MID, RGID, CPID, CPID2, uomMode and LID hold the settings that dt was last built for;
		/// fetchData compares them against the current settings to decide whether the cached table
		/// can be reused.
		/// </summary>
		private static int MID;
		private static int RGID;
		public static int CID;
		/// <summary>
		/// Attribute rows with added Label, Unit, Data, Comp and Comp2 columns, followed by media
		/// section and file rows. It is static so that a restart of the activity finds it already
		/// built.
		/// </summary>
		static DataTable dt = new DataTable();
		static int CPID = 0;
		static int CPID2 = 0;
		/// <summary>
		/// fetchData stores 2 when UserImperial returns 1 and 1 otherwise, and compares the current
		/// setting against that mapped value.
		/// </summary>
		static int uomMode = SCTools.UserImperial();
		static string LID = SCTools.UserLanguage_ID();
		static string this_description = "";
		/// <summary>
		/// The flat list the column adapters display. fetchData clears and refills it, and it is
		/// also the object that fetchData locks on.
		/// </summary>
		static List<TableItem> tableItems = new List<TableItem>();
		static ListView lv;
		static string SQL = "";
		static bool Downloading = false;
		/// <summary>
		/// -1 means no length has been read from the response headers yet for the current download.
		/// </summary>
		static long _downloadBytes = -1;
		public static string this_file = "";
		/// <summary>
		/// Holds the file most recently inserted into Saved_Media, so that repeated 100% progress
		/// reports for one download insert it only once.
		/// </summary>
		public static string last_file = "";
		public static double these_bytes = 0;
		public static bool Portrait = false;
		public static bool UpsideDown = false;
		public static bool LS_Right = false;
		public static bool LS_Left = false;
		public static ModelTableItem Machine1 = null;
		public static ModelTableItem Machine2 = null;
		public static ModelTableItem Machine3 = null;
		/// <summary>
		/// Shared by the loading dialog and the download dialog. downloadMedia replaces it, and
		/// both dataLoaded and the progress callback dismiss whichever dialog it holds at that
		/// moment.
		/// </summary>
		public static ProgressDialog PD;
		protected override void OnCreate (OS.Bundle bundle)
		{
			base.OnCreate (bundle);
			// Nothing more is loaded once the Expired activity is started: the background fetch
			// would race Expired's wipe of the database.
			if (SCTools.CHKEXP())
			{
				Console.WriteLine("EXPIRED!!!");
				var intent = new Intent(this, typeof(Expired));
				intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
				StartActivity(intent);
				Finish();
				return;
			}

			// The strings compared here are ScreenOrientation names returned by
			// current_orientation.
			string orientation = current_orientation();
			if (orientation == "Landscape")
			{
				LS_Left = true;
			}
			else if (orientation == "ReverseLandscape")
			{
				LS_Right = true;
			}
			else if (orientation == "Portrait")
			{
				Portrait = true;
			}
			else if (orientation == "ReversePortrait")
			{
				Portrait = true;
			}

			int MH = Resources.DisplayMetrics.HeightPixels;
			int MW = Resources.DisplayMetrics.WidthPixels;

			Console.WriteLine(MH.ToString() + "x" + MW.ToString());
			// The dialog is shown before the layout is set and stays up until dataLoaded dismisses
			// it once the list is filled.
			PD = new ProgressDialog(this);
			PD.Indeterminate = true;
			PD.SetTitle("Loading...");
			PD.SetMessage("Please wait");
			PD.SetCancelable(false);
			PD.Show();
			SetContentView (Resource.Layout.SpecView);

			// Kept hidden until dataLoaded has set its text and handler, so it can't be tapped
			// before the list exists.
			var btnComp = FindViewById<Button>(Resource.Id.specCompSwitch);
			btnComp.Visibility = ViewStates.Invisible;

			Window.SetTitle(SCTools.Range(SCTools.UserRange_ID()));
			// fetchData runs database queries off the UI thread; dataLoaded touches views, so it
			// must be posted back with RunOnUiThread. A restart while loading waits for the load
			// before it, since both fill the same static table and list.
			ThreadPool.QueueUserWorkItem(o => 
			{
				lock (tableItems) fetchData();
				RunOnUiThread(() => 
				{
					dataLoaded(); 
				});
			});

			// The hub button is shown only when MainScreen.CID is 8. If StartActivity throws, a
			// toast reports that the app was not found.
			if (MainScreen.CID == 8)
			{
				var btnMELVALINHub = FindViewById<Button>(Resource.Id.melvalinHub);
				btnMELVALINHub.Visibility = ViewStates.Visible;
				btnMELVALINHub.Click += (sender, e) =>
				{
					try
					{
						StartActivity(SCTools.OpenHub());
						Toast.MakeText(ApplicationContext, "Opening MELVALIN Hub...", ToastLength.Long).Show();
					}
					catch
					{
						Toast.MakeText(ApplicationContext, "MELVALIN Hub app not found", ToastLength.Long).Show();
					}
				};
			}
			else
			{
				var btnMELVALINHub = FindViewById<Button>(Resource.Id.melvalinHub);
				btnMELVALINHub.Visibility = ViewStates.Invisible;
			}
		}
		protected override void OnResume ()
		{
			base.OnResume ();
		}
		public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			// Back removes one competitor per press, the second before the first, and stores 0 so
			// the next load shows one column fewer. dt still holds that competitor's values and
			// media, so MID 0 makes the next load rebuild it.
			if (keyCode == Keycode.Back)
			{
				if (CPID2 != 0) 
				{
					CPID2 = 0;
					MID = 0;
					SQL = "update UserSettings set Competitor_ID2 = '0' ";
					SCTools.UpdateDB(SQL);
				}
				else if (CPID != 0) 
				{
					CPID = 0;
					MID = 0;
					SQL = "update UserSettings set Competitor_ID = '0' ";
					SCTools.UpdateDB(SQL);
				}
				// Finish runs on every Back press, whether or not a competitor was removed, and
				// the base handler still receives the key.
				Finish();
			}
			return base.OnKeyDown (keyCode, e);
		}
		/// <summary>
		/// Runs on a worker thread while the lock on tableItems is held. It clears the list,
		/// rebuilds dt if settings changed, appends the list rows through MakeSections, and finally
		/// raises the Views counter by the number of machines shown.
		/// </summary>
		protected void fetchData()
		{
			tableItems.Clear();
			CID = SCTools.UserCID();
			int newCPID = SCTools.UserCompetitor_ID();
			int newCPID2 = SCTools.UserCompetitor_ID2();
			int newMID = SCTools.UserMachine_ID();
			// Example: UserImperial returning 1 gives mode 2; any other value keeps mode 1.
			int newuomMode = 1;
			string newLID = SCTools.UserLanguage_ID();
			int newRGID = SCTools.UserRegion_ID();
			if (SCTools.UserImperial() == 1)
			{
				newuomMode = 2;
			}
			// Any change in main machine, either competitor, unit mode, language or region forces a
			// full rebuild of dt; otherwise the cached table is reused.
			if (newCPID != CPID || newMID != MID || newCPID2 != CPID2 || uomMode != newuomMode || newLID != LID || newRGID != RGID)
			{
				dt.Clear();
				uomMode = newuomMode;
				MID = newMID;
				CPID = newCPID;
				CPID2 = newCPID2;
				RGID = newRGID;
				LID = newLID;

				Console.WriteLine("CPID = " + CPID.ToString() + " - CPID2 = " + CPID2.ToString());

				// Rows come ordered by Sort_ID, and MakeSections relies on that order: each "S"
				// row starts a group, "H" and "U" rows are headers, and only "N" and "A" rows
				// carry values.
				SQL = "Select * from Attribute where Range_ID = " + SCTools.UserRange_ID().ToString() + " order by Sort_ID ";
				dt = SCTools.ExecuteSqlIntoDataTable(SQL);

				dt.Columns.Add("Label");
				dt.Columns.Add("Unit");
				dt.Columns.Add("Data");
				dt.Columns.Add("Comp");
				dt.Columns.Add("Comp2");

				foreach(DataRow dr in dt.Rows)
				{
					dr["Label"] = SCTools.GetText(Convert.ToInt32(dr["Literal_ID"]), LID);
					// A Unit_ID of "0" leaves Unit null, which MakeSections reads as an empty
					// string, so no unit suffix is shown.
					if (dr["Unit_ID"].ToString() != "0")  {
						dr["Unit"] = SCTools.Unit(Convert.ToInt32(dr["Unit_ID"]), uomMode);
					}
				}
				// Committing here takes the rows out of the Added state, so the Delete calls below
				// only mark rows for removal instead of removing them while the loop is still
				// enumerating the rows.
				dt.AcceptChanges();


				foreach(DataRow dr in dt.Rows)
				{
					// Only "N" and "A" rows are filled; every other row is kept unchanged.
					if ((dr["DataType"].ToString() == "N") || (dr["DataType"].ToString() == "A"))
					{
						string data = SCTools.AttributeData(Convert.ToInt32(dr["Attribute_ID"]),MID,RGID, dr["DataType"].ToString(), uomMode);
						string comp = "";
						string comp2 = "";
						if (CPID != 0) {
							comp = SCTools.AttributeData(Convert.ToInt32(dr["Attribute_ID"]),CPID,RGID, dr["DataType"].ToString(), uomMode);
						}
						if (CPID2 != 0) {
							comp2 = SCTools.AttributeData(Convert.ToInt32(dr["Attribute_ID"]),CPID2,RGID, dr["DataType"].ToString(), uomMode);
						}
						// A row stays when the main machine or the first competitor has a value,
						// and any empty side shows "---". Example: data "" and comp "120" give
						// Data "---" and Comp "120". A value for the second competitor alone does
						// not keep the row.
						if ((data.Trim() != "") || ( comp.Trim() != "" ))
						{
							if (data.Trim() != "") 
							{
								dr["Data"] = data;
							}
							else
							{
								dr["Data"] = "---";
							}
							if (comp.Trim() != "") 
							{
								dr["Comp"] = comp;
							} 
							else 
							{
								dr["Comp"] = "---";
							}
							if (comp2.Trim() != "") 
							{
								dr["Comp2"] = comp2;
							} 
							else 
							{
								dr["Comp2"] = "---";
							}
						}
						else dr.Delete();
					}
				}
				// Removes the rows marked by Delete above.
				dt.AcceptChanges();

				// These three models feed both the header views in dataLoaded and the media
				// section labels below. A competitor that is not set leaves its model null.
				Machine1 = Model(MID);
				Machine2 = null;
				Machine3 = null;

				if (CPID != 0) {
					Machine2 = Model (CPID);
				}
					
				if (CPID2 != 0) {
					Machine3 = Model (CPID2);
				}

				// Files whose Region_ID is 0 are included together with those of the user's
				// region.
				if (Show_Description)
				{
					SQL = "Select Filename, Description, Content_Type, Language_ID from Machine_File " +  
					"left outer join Machine_File_Description on Machine_File.Description_ID = Machine_File_Description.ID " + 
					" where Machine_ID = " + MID.ToString() + " AND Region_ID in (" + RGID.ToString() + ", 0) ";
				}
				else
				{
					SQL = "Select * from Machine_File where Machine_ID = " + MID.ToString() + " AND Region_ID in (" + RGID.ToString() + ", 0) ";
				}
				SQL += " Order by Content_Type, Description ";

				DataTable files = SCTools.ExecuteSqlIntoDataTable(SQL);
				// The section row uses DataType "S", so MakeSections starts a new group there. It
				// is added only when the machine has files.
				if (files.Rows.Count > 0) 
				{
					DataRow mediaSection = dt.NewRow();
					mediaSection["DataType"] = "S";
					mediaSection["Label"] = Machine1.Manufacturer + " " + Machine1.Model + " Media";
					dt.Rows.Add(mediaSection);
					dt.AcceptChanges();
				}

				// The first pass numbers each file description. An empty description first becomes
				// "Photo" for image, jpg or png content types and "PDF File" for pdf. Example: a
				// second file that is a PDF with no description becomes "2 - PDF File".
				int i = 0;
				foreach (DataRow dr in files.Rows)
				{
					i++;
					if (dr["Description"].ToString() == "")
					{
						if ((dr["Content_Type"].ToString().IndexOf("image") != -1) || ( dr["Content_Type"].ToString().IndexOf(".jpg") != -1) || ( dr["Content_Type"].ToString().IndexOf("png") != -1))
						{
							dr["Description"] = "Photo";
						}
						else if ((dr["Content_Type"].ToString().IndexOf("pdf") != -1) ) 
						{
							dr["Description"] = "PDF File";
						}
					}
					dr["Description"] = i.ToString() + " - " + dr["Description"].ToString();
				}

				foreach (DataRow dr in files.Rows)
				{
					DataRow mediaRow = dt.NewRow();
					if (Show_Description)
					{
						// The trailing "∑" marks the label as a media row for MakeSections, which
						// strips it again. A language other than empty or "xx" is appended, so "1
						// - Photo∑ (en)" is displayed as "1 - Photo (en)".
						this_description = dr["Description"].ToString() + "∑";
						if (this_description == "∑") 
						{
							this_description = "Download";
						}
						string Add_Lang = dr["Language_ID"].ToString().Trim();
						if ( (Add_Lang != "") && (Add_Lang != "xx") ) 
						{
							this_description = this_description + " (" + Add_Lang + ")";
						} 
						mediaRow["Label"] = this_description;
					}
					else
					{
						mediaRow["Label"] = "Download";
					}
					// Data holds the decrypted filename, which becomes TableItem.Filename and is
					// the name used for the download and the local copy.
					mediaRow["Data"] = SCTools.Decrypt(dr["Filename"].ToString());
					dt.Rows.Add(mediaRow);
					dt.AcceptChanges();
				}

				// The same two passes run for the first competitor's files, under a section
				// labelled from Machine2.
				if (CPID != 0)
				{
					if (Show_Description)
					{
						SQL = "Select Filename, Description, Content_Type, Language_ID from Machine_File " +  
						"left outer join Machine_File_Description on Machine_File.Description_ID = Machine_File_Description.ID " + 
						" where Machine_ID = " + CPID.ToString() + " AND Region_ID in (" + RGID.ToString() + ", 0) ";
					}
					else
					{
						SQL = "Select * from Machine_File where Machine_ID = " + CPID.ToString() + " AND Region_ID in (" + RGID.ToString() + ", 0) ";
					}
					SQL += " Order by Content_Type, Description ";
					files = SCTools.ExecuteSqlIntoDataTable(SQL);

					if (files.Rows.Count > 0) 
					{
						DataRow mediaSection = dt.NewRow();
						mediaSection["DataType"] = "S";
						mediaSection["Label"] = Machine2.Manufacturer + " " + Machine2.Model + " Media";
						dt.Rows.Add(mediaSection);
						dt.AcceptChanges();
					}

					i = 0;
					foreach (DataRow dr in files.Rows)
					{
						i++;
						if (dr["Description"].ToString() == "")
						{
							if ((dr["Content_Type"].ToString().IndexOf("image") != -1) || ( dr["Content_Type"].ToString().IndexOf(".jpg") != -1) || ( dr["Content_Type"].ToString().IndexOf("png") != -1))
							{
								dr["Description"] = "Photo";
							}
							else if ((dr["Content_Type"].ToString().IndexOf("pdf") != -1) ) 
							{
								dr["Description"] = "PDF File";
							}
						}
						dr["Description"] = i.ToString() + " - " + dr["Description"].ToString();
					}

					foreach (DataRow dr in files.Rows)
					{
						DataRow mediaRow = dt.NewRow();

						if (Show_Description)
						{
							this_description = dr["Description"].ToString() + "∑";
							if (this_description == "∑") 
							{
								this_description = "Download";
							}
							string Add_Lang = dr["Language_ID"].ToString().Trim();
							if ( (Add_Lang != "") && (Add_Lang != "xx") ) 
							{
								this_description = this_description + " (" + Add_Lang + ")";
							} 
							mediaRow["Label"] = this_description;
						}
						else
						{
							mediaRow["Label"] = "Download";
						}
						mediaRow["Data"] = SCTools.Decrypt(dr["Filename"].ToString());
						dt.Rows.Add(mediaRow);
						dt.AcceptChanges();
					}
				}

				// The same again for the second competitor's files, under a section labelled from
				// Machine3.
				if ( CPID2 != 0 )
				{
					if (Show_Description)
					{
						SQL = "Select Filename, Description, Content_Type, Language_ID from Machine_File " +  
						"left outer join Machine_File_Description on Machine_File.Description_ID = Machine_File_Description.ID " + 
						" where Machine_ID = " + CPID2.ToString() + " AND Region_ID in (" + RGID.ToString() + ", 0) ";
					}
					else
					{
						SQL = "Select * from Machine_File where Machine_ID = " + CPID2.ToString() + " AND Region_ID in (" + RGID.ToString() + ", 0) ";
					}
					SQL += " Order by Content_Type, Description ";
					files = SCTools.ExecuteSqlIntoDataTable(SQL);

					if (files.Rows.Count > 0) 
					{
						DataRow mediaSection = dt.NewRow();
						mediaSection["DataType"] = "S";
						mediaSection["Label"] = Machine3.Manufacturer + " " + Machine3.Model + " Media";
						dt.Rows.Add(mediaSection);
						dt.AcceptChanges();
					}

					i = 0;
					foreach (DataRow dr in files.Rows)
					{
						i++;
						if (dr["Description"].ToString() == "")
						{
							if ((dr["Content_Type"].ToString().IndexOf("image") != -1) || ( dr["Content_Type"].ToString().IndexOf(".jpg") != -1) || ( dr["Content_Type"].ToString().IndexOf("png") != -1))
							{
								dr["Description"] = "Photo";
							}
							else if ((dr["Content_Type"].ToString().IndexOf("pdf") != -1) ) 
							{
								dr["Description"] = "PDF File";
							}
						}
						dr["Description"] = i.ToString() + " - " + dr["Description"].ToString();
					}

					foreach (DataRow dr in files.Rows)
					{
						DataRow mediaRow = dt.NewRow();

						if (Show_Description)
						{
							this_description = dr["Description"].ToString() + "∑";
							if (this_description == "∑") 
							{
								this_description = "Download";
							}
							string Add_Lang = dr["Language_ID"].ToString().Trim();
							if ( (Add_Lang != "") && (Add_Lang != "xx") ) 
							{
								this_description = this_description + " (" + Add_Lang + ")";
							} 
							mediaRow["Label"] = this_description;
						}
						else
						{
							mediaRow["Label"] = "Download";
						}
						mediaRow["Data"] = SCTools.Decrypt(dr["Filename"].ToString());
						dt.Rows.Add(mediaRow);
						dt.AcceptChanges();
					}
				}
			}

			// Runs on every fetch, including when dt is reused, because tableItems was cleared at
			// the top of this method.
			MakeSections(0);

			// Views grows by the number of machines on screen: 3 with two competitors, 2 with one,
			// and 1 otherwise.
			if (CPID2 != 0) SQL = "update UserSettings set Views = Views + 3 ";
			else if (CPID != 0) SQL = "update UserSettings set Views = Views + 2 ";
			else SQL = "update UserSettings set Views = Views + 1 ";
			SCTools.UpdateDB(SQL);
		}
		/// <summary>
		/// Reads one machine's decrypted manufacturer and model, plus its tier and, where the
		/// database has it, its stage. Returns null when no row matches the joins.
		/// </summary>
		public ModelTableItem Model(int Machine_ID)
		{
			bool HasStageIds = SCTools.DbHasStageIds();
			ModelTableItem item = null;
			// Stage_ID is selected only when the database has it; otherwise the stage is 0.
			string extraCols = HasStageIds ? ", Machine_Header.Stage_ID" : "";
			string SQL = "Select Manufacturer.Manufacturer, Machine_Header.Model, Machine_Header.Machine_ID, MD.Status_ID, Machine_Header.Tier_ID " + extraCols + " "
				+ " from Manufacturer "
				+ " inner join Machine_Header on Manufacturer.Manufacturer_ID = Machine_Header.Manufacturer_ID "
				+ " inner join Machine_Detail MD on MD.Machine_ID = Machine_Header.Machine_ID "
				+ " Where Machine_Header.Machine_ID = " + Machine_ID.ToString(); 
			// Opens its own connection for each call, and only the first matching row is read.
			using (var connection = new SqliteConnection(GlobalVars.connectionString())) 
			{
				connection.Open();
				using (var command = new SqliteCommand(SQL, connection)) 
				{
					SqliteDataReader reader = command.ExecuteReader();
					if (reader.Read()) 
					{
						string model = SCTools.Decrypt(reader["Model"].ToString());
						// The order matters: "INTERIM TIER 4" is removed before "TIER 4", or
						// "INTERIM" would remain. Example: "X100 INTERIM TIER 4" becomes "X100".
						model = model.Replace("TIER 2","").Replace("TIER 3","").Replace("INTERIM TIER 4","").Replace("TIER 4","").Trim();
						string manufacturer = SCTools.Decrypt(reader["Manufacturer"].ToString());
						int stageId = HasStageIds ? Convert.ToInt32(reader["Stage_ID"]) : 0;
						item = new ModelTableItem()
						{
							Manufacturer = manufacturer,
							Model = model,
							Tier = Convert.ToInt32(reader["Tier_ID"]),
							Stage = stageId,
						};
					}
					reader.Close ();
					command.Dispose();
				}
				connection.Close();
				connection.Dispose();
			}
			return item;
		}
		/// <summary>
		/// Must run on the UI thread after fetchData, because it reads the Machine fields and
		/// tableItems that fetchData filled.
		/// </summary>
		protected void dataLoaded()
		{
			View vComp1 = FindViewById<View>(Resource.Id.LinearLayoutSpecHolder1);
			ModelHeaderView mhv = FindViewById<ModelHeaderView>(Resource.Id.ModelHeaderView1);
			ModelHeaderView mhv2 = FindViewById<ModelHeaderView>(Resource.Id.ModelHeaderView2);
			ModelHeaderView mhv3 = FindViewById<ModelHeaderView>(Resource.Id.ModelHeaderView3);
			string InitialOrientation = current_orientation() ;
			bool IsPortrait = false;
			if ((InitialOrientation == "Portrait") || (InitialOrientation == "ReversePortrait"))
			{
				IsPortrait = true;
			}
			Console.WriteLine("Portrait = " + IsPortrait.ToString());

			mhv.Model = Machine1;
			mhv2.Model = Machine2;
			mhv3.Model = Machine3;
			mhv.Visibility = ViewStates.Visible;
			// The text gets smaller as more machines share the width: 7, 6 or 5 in portrait, and
			// 8, 7 or 6 in landscape, for one, two or three machines.
			if ((CPID == 0) && (CPID2 == 0)) {
				vComp1.Visibility = ViewStates.Gone;
				mhv2.Visibility = ViewStates.Gone;
				mhv3.Visibility = ViewStates.Gone;
				int TextSize = IsPortrait ? 7 : 8;
				mhv.SetTextSize(TextSize);
			} else if ((CPID != 0) && (CPID2 == 0)) {
				vComp1.Visibility = ViewStates.Visible;
				mhv2.Visibility = ViewStates.Visible;
				mhv3.Visibility = ViewStates.Gone;
				int TextSize = IsPortrait ? 6 : 7;
				mhv.SetTextSize(TextSize);
				mhv2.SetTextSize(TextSize);
			} else {
				vComp1.Visibility = ViewStates.Visible;
				mhv2.Visibility = ViewStates.Visible;
				mhv3.Visibility = ViewStates.Visible;
				int TextSize = IsPortrait ? 5 : 6;
				mhv.SetTextSize(TextSize);
				mhv2.SetTextSize(TextSize);
				mhv3.SetTextSize(TextSize);
			}

			lv = FindViewById<ListView>(Resource.Id.ListView1);
			// CPID2 is tested first, so a second competitor always gives four columns. Back clears
			// CPID2 before CPID, which keeps the two in step.
			if (CPID2 != 0) {
				lv.Adapter = new FourColumnAdapter(this, tableItems);
			} else if (CPID != 0) {
				lv.Adapter = new ThreeColumnAdapter (this, tableItems);
			} else {
				lv.Adapter = new TwoColumnAdapter (this, tableItems);
			}
			lv.ItemClick += OnListItemClick;
			lv.RefreshDrawableState ();

			// Dismisses the loading dialog that OnCreate showed.
			PD.Dismiss ();

			var btnChange = FindViewById<Button>(Resource.Id.specCompSwitch);
			btnChange.SetBackgroundColor (Color.Lime);
			// The label reflects how many competitors are already shown. Every choice opens the
			// Competitor activity.
			if ((CPID != 0) && (CPID2 == 0)) {
				btnChange.Text = "Select another competitor";
			} else if (CPID2 != 0) {
				btnChange.Text = "Change competitor";
			} else {
				btnChange.Text = "Select a competitor";
			}
			btnChange.Visibility = ViewStates.Visible;
			btnChange.Click += (sender, e) => 
			{
				StartActivity(typeof(Competitor));
			};
		}
		/// <summary>
		/// Only media rows act: a file already saved opens the Library, else the download is
		/// offered with its size.
		/// </summary>
		void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			TableItem item = tableItems[e.Position];
			if (item.DT != "M")
			{
				return;
			}
			this_file = item.Filename;
			// A file already in pdfDirectory is never downloaded again.
			if (File.Exists(GlobalVars.pdfDirectory + "/" + this_file))
			{
				showMedia();
				return;
			}
			var url = new Uri(GlobalVars.downloads + "apps/media/" + this_file);
			// The size is fetched before the dialog is shown, so the prompt can display it, and
			// downloadMedia reuses these_bytes for its message and for Saved_Media.
			these_bytes = Activate.GetResponseSize(url);
			new AlertDialog.Builder(this)
				.SetTitle("Media")
				.SetMessage("Download " + this_file + " (" + SCTools.Filesize(these_bytes) + ")")
				.SetNegativeButton("Cancel", (o, args) => cancelDownload())
				.SetPositiveButton("OK", (o, args) => downloadMedia(url))
				.Show();
		}
		public void cancelDownload()
		{
			Toast.MakeText(this, "Cancelled.", ToastLength.Short).Show();
		}
		public void downloadMedia (Uri url)
		{
			Downloading = true;
			// A horizontal dialog from 0 to 100 replaces PD, and DownloadProgressCallback updates
			// it.
			PD = new ProgressDialog(this){
				Indeterminate = false
			};
			PD.SetTitle("Downloading");
			PD.SetMessage(this_file + " | " + SCTools.Filesize(these_bytes));
			PD.SetProgressStyle(ProgressDialogStyle.Horizontal);
			PD.SetCancelable(false);
			PD.Max = 100;
			PD.Progress = 0;
			PD.Show();

			// The file is written under the name in this_file, which must be set before this call.
			// Each download is saved once, even a file downloaded again after the Library deleted it.
			last_file = "";
			string dest = GlobalVars.pdfDirectory + "/" + this_file;
			var client = new WebClient();
			client.DownloadProgressChanged += DownloadProgressCallback;
			// Runs when WebClient finishes. On success it opens the Library through showMedia.
			client.DownloadFileCompleted += (e,o) => 
			{
				// A failed download is neither saved nor opened, and its partial file is removed so
				// that the row offers it again.
				if (o.Error != null)
				{
					File.Delete(dest);
					Downloading = false;
					RunOnUiThread(() => 
					{
						PD.Dismiss ();
						Toast.MakeText (this, "Download failed.", ToastLength.Short).Show ();
					});
					return;
				}
				RunOnUiThread(() => 
				{
					Toast.MakeText (this, "Download Complete", ToastLength.Short).Show ();
				});

				showMedia();
			};
			client.DownloadFileAsync(url, dest);
			client.Dispose();

			// Fileviews grows when a download starts, whatever its outcome.
			SCTools.UpdateDB("Update UserSettings set Fileviews = (Fileviews+1) ");
		}

		private static void DownloadProgressCallback(Object sender, DownloadProgressChangedEventArgs e)
		{

			// When the header is missing, the length is read once from the response headers and
			// cached in _downloadBytes until showMedia resets it to -1; with no length at all the
			// progress stays at 0 until WebClient's last report, which gives the received size.
			Int64 bytes_total = e.TotalBytesToReceive;
			// If the server doesn't send the 'Content-Length' header 'TotalBytesToReceive' wil be -1. 
			if (bytes_total < 0) 
			{
				if (_downloadBytes < 0) 
				{
					_downloadBytes = Convert.ToInt64(((sender as WebClient).ResponseHeaders).Get("Content-Length"));
				}
				bytes_total = _downloadBytes;
			}
			// Example: 512000 of 1024000 bytes gives 50. When the total is still unknown or 0, the
			// progress stays at 0.
			int percentage = bytes_total > 0 ? (int)((e.BytesReceived * 100)/bytes_total) : 0;
			// At 100% the dialog closes and the file is recorded once. Quotes in the name are
			// doubled for SQL, so "a'b.pdf" is stored as "a''b.pdf".
			if (percentage == 100) 
			{
				PD.Dismiss ();
				if (last_file != this_file) {
					SCTools.UpdateDB ("Insert into Saved_Media (Filename, Bytes, Machine_ID, Description_ID) Values ('" + (this_file ?? "").Replace("'", "''") + "', " + these_bytes.ToString () + ", " + SCTools.Machine_ID_From_Filename (this_file) + ", " + SCTools.Description_ID_From_Filename (this_file) + ")");
					last_file = this_file;
				}
			}
			else
			{
				PD.Progress = percentage;
			}

			Console.WriteLine("{0}    downloaded {1} of {2} bytes. {3} % complete...", 
				e.UserState, 
				e.BytesReceived, 
				bytes_total,
				percentage);
		}
		/// <summary>
		/// Clears the download state so that rotation restarts the activity again, resets the
		/// cached length for the next download, and opens the Library.
		/// </summary>
		public void showMedia()
		{
			Downloading = false;
			_downloadBytes = -1;
			StartActivity(typeof(Library));
		}
		/// <summary>
		/// Adds list items for the group that starts at Rownumber, stopping before the second "S"
		/// row it meets. It then calls itself from that row, so each call handles one section.
		/// Example: rows S,N,N,S,N break at index 3, then MakeSections(3) handles S,N and appends
		/// the blank closing section row.
		/// </summary>
		public void MakeSections(int Rownumber)
		{
			string Last_DataType = "";
			bool One_Section = false;
			int i = 0;

			foreach(DataRow dr in dt.Rows)
			{
				if (i >= Rownumber)
				{
					Last_DataType = dr["DataType"].ToString();

					if (Last_DataType == "S")
					{
						// The break leaves i on the next "S" row, because the increment below is
						// skipped, and that index is passed to the recursive call.
						if (One_Section) break;
						else One_Section = true;
						tableItems.Add(new TableItem() {
							Text1 = dr["Label"].ToString().ToUpper(),
							Text2 = "",
							Text3 = "",
							DT = "S"
						});
					}
					else if (Last_DataType == "H")
					{
						if (HasData(i,Last_DataType))
						{
							tableItems.Add(new TableItem() {
								Text1 = dr["Label"].ToString().ToUpper(),
								Text2 = "",
								Text3 = "",
								DT = "H"
							});
						}
					}
					else if (Last_DataType == "U")
					{
						if (HasData(i,Last_DataType))
						{
							tableItems.Add(new TableItem() {
								Text1 = dr["Label"].ToString().ToUpper(),
								Text2 = "",
								Text3 = "",
								DT = "U"
							});
						}
					}
					else
					{
						string Unit_String = "";

						if (dr["Unit"].ToString() != "")
						{
							Unit_String = " (" + dr["Unit"].ToString() + ")";
						}
						if (CPID == 0)
						{
							// Any label containing "∑" or "Download" becomes a media row, and both
							// strings are removed from its text wherever they occur.
							if ((dr["Label"].ToString().IndexOf("∑") != -1) || ( dr["Label"].ToString().IndexOf("Download") != -1))
							{
								tableItems.Add(new TableItem() {
									Text1 = dr["Label"].ToString().Replace("∑","").Replace("Download",""),
									Text2 = "",
									Text3 = "",
									DT = "M",
									Filename = dr["Data"].ToString()
								});
							}
							else
							{
								// With a single column, the unit follows the value. With
								// competitors, the unit is moved to the label so that every column
								// shares it.
								tableItems.Add(new TableItem() {
									Text1 = dr["Label"].ToString(),
									Text2 = dr["Data"].ToString() + Unit_String,
									Text3 = "",
									DT = "D"
								});
							}

						}
						else
						{
							if ((dr["Label"].ToString().IndexOf("∑") != -1) || ( dr["Label"].ToString().IndexOf("Download") != -1))
							{
								tableItems.Add(new TableItem() {
									Text1 = dr["Label"].ToString().Replace("∑","").Replace("Download",""),
									Text2 = "",
									Text3 = "",
									DT = "M",
									Filename = dr["Data"].ToString()
								});
							}
							else if ( CPID2 == 0 )
							{
								tableItems.Add(new TableItem() {
									Text1 = dr["Label"].ToString() + Unit_String,
									Text2 = dr["Data"].ToString(),
									Text3 = dr["Comp"].ToString(),
									DT = "D"
								});
							}
							else 
							{
								tableItems.Add(new TableItem() {
									Text1 = dr["Label"].ToString() + Unit_String,
									Text2 = dr["Data"].ToString(),
									Text3 = dr["Comp"].ToString(),
									Text4 = dr["Comp2"].ToString(),
									DT = "D"
								});
							}

						}
					}
				}
				i++;
			}
			if (i < dt.Rows.Count)
			{
				MakeSections (i);
			}
			else
			{
				tableItems.Add(new TableItem() {
					Text1 = " ",
					DT = "S"
				});
			}


		}
		/// <summary>
		/// Looks ahead from the row after Rownumber and returns true when an "N" or "A" row comes
		/// before the next header of the same or a higher level. E.g. after an "H" row, a following
		/// "H" or "S" returns false, while its "U" rows are looked through, and a "U" ends only the
		/// search of a "U".
		/// </summary>
		public bool HasData(int Rownumber, string This_DataType)
		{

			bool Stop = false;
			string Start_DataType = This_DataType;
			int i = 0;
			foreach(DataRow dr in dt.Rows)
			{
				if (Stop == false) 
				{
					// The index counts every row in dt, so the search starts at the row right
					// after Rownumber.
					if (i > Rownumber)
					{
						string Next_DataType = dr["DataType"].ToString();
						if (This_DataType == "S")
						{
							if (Next_DataType == "H") This_DataType = "H";
							else if (Next_DataType == "U") This_DataType = "U";
							else if ((Next_DataType == "N") || ( Next_DataType == "A") )
							{
								Stop = true;
								break;
							}
						}
						else if (This_DataType == "H")
						{
							if ((Next_DataType == "S" ) || ( Next_DataType == "H"))
							{
								Stop = false;
								break;
							}
							else if (Next_DataType == "U") This_DataType = "U";
							else if ((Next_DataType == "N") || ( Next_DataType == "A") )
							{
								Stop = true;
								break;
							}
						}
						else if (This_DataType == "U")
						{
							// Start_DataType keeps the original type, because This_DataType
							// becomes "U" once an "H" search passes a "U". A later "U" then ends
							// only a search that began at a "U". Example: H,U,N searched from the
							// H returns true.
							if ((Next_DataType == "S" ) || ( Next_DataType == "H") || ( Next_DataType == "U" && Start_DataType == "U"))
							{
								Stop = false;
								break;
							}
							else if ((Next_DataType == "N") || ( Next_DataType == "A") )
							{
								Stop = true;
								break;
							}
						}
					}

					i++;
				}
			}
			return Stop;
		}
		/// <summary>
		/// True only when there is an active network and it is both available and connected or
		/// connecting.
		/// </summary>
		public static bool HasInternetConnection
		{
			get
			{
				var connectivityManager = (Android.Net.ConnectivityManager)Application.Context.GetSystemService (Android.Content.Context.ConnectivityService);
				var activeConnection = connectivityManager.ActiveNetworkInfo;
				return ((activeConnection != null) && activeConnection.IsAvailable && activeConnection.IsConnectedOrConnecting);
			}
		}
		/// <summary>
		/// Works out whether the device's natural orientation is portrait or landscape from its
		/// rotation and its current shape, then maps the rotation to a ScreenOrientation name.
		/// </summary>
		private string current_orientation()
		{
			ScreenOrientation orientation;
			var rotation = WindowManager.DefaultDisplay.Rotation;
			DisplayMetrics dm = new DisplayMetrics();
			this.WindowManager.DefaultDisplay.GetMetrics(dm);

			// Rotation 0 or 180 on a tall screen, or 90 or 270 on a wide one, means the natural
			// orientation is portrait. Otherwise the mapping shifts: a landscape-first tablet at
			// Rotation0 with 1280x800 reports Landscape, and at Rotation90 it reports Portrait.
			if(((rotation == SurfaceOrientation.Rotation0 
				|| rotation == SurfaceOrientation.Rotation180) 
				&& (dm.HeightPixels > dm.WidthPixels)) 
				|| ((rotation == SurfaceOrientation.Rotation90 
					|| rotation == SurfaceOrientation.Rotation270) 
					&& (dm.WidthPixels > dm.HeightPixels))) 
			{//width is smaller than height!!!
				switch(rotation) 
				{
				case SurfaceOrientation.Rotation0:
					orientation = ScreenOrientation.Portrait;
					break;
				case SurfaceOrientation.Rotation90:
					orientation = ScreenOrientation.Landscape;
					break;
				case SurfaceOrientation.Rotation180:
					orientation = ScreenOrientation.ReversePortrait;
					break;
				case SurfaceOrientation.Rotation270:
					orientation = ScreenOrientation.ReverseLandscape;
					break;
				default:
					orientation = ScreenOrientation.Portrait;
					break;
				}
			}
			else 
			{//width is bigger than height !!!
				switch(rotation) 
				{
				case SurfaceOrientation.Rotation0:
					orientation = ScreenOrientation.Landscape;
					break;
				case SurfaceOrientation.Rotation90:
					orientation = ScreenOrientation.Portrait;
					break;
				case SurfaceOrientation.Rotation180:
					orientation = ScreenOrientation.ReverseLandscape;
					break;
				case SurfaceOrientation.Rotation270:
					orientation = ScreenOrientation.ReversePortrait;
					break;
				default:
					orientation = ScreenOrientation.Landscape;
					break;
				}
			}

			return (orientation.ToString());
		}
		/// <summary>
		/// The activity declares orientation changes, so rotation calls this method instead of
		/// recreating the activity. The activity then restarts itself, reloading from the cached
		/// dt, unless a download is running, so that the progress dialog and the WebClient stay in
		/// place.
		/// </summary>
		public override void OnConfigurationChanged(Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
			if (Downloading == false)
			{
				Intent intent = new Intent(this, typeof(Specs));
				intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.BroughtToFront);
				StartActivity(intent);
				Finish();
			}
		}
	}
}
