/*
 * Edits user settings: a discontinued-machines toggle, shown only when the subscription allows it,
 * an imperial-units toggle, and a language list shown only when CID is non-zero. It also opens the
 * subscription screen. Each change is written at once to UserSettings through UpdateDB, with no
 * separate save step. The static SQL field holds the last statement sent.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using System;
using System.Collections.Generic;
using System.Linq;
using SpecDroid;

namespace SpecDroid
{
    [Activity (Theme = "@style/Theme.Main", Label = "Settings")]
    public class Settings : Activity
    {
      public static string SQL = "";
      private List<string> tableItems = new List<string>();
      private List<string> tableValues = new List<string>();
      private static int CID=0;
      private static string LID="en";
      /// <summary>
      /// selectedRow is static. If no language row matches LID, it keeps its earlier value, which
      /// is 0 at first.
      /// </summary>
      private static int selectedRow=0;

      protected override void OnCreate (Bundle bundle)
      {
          base.OnCreate (bundle);
          SetContentView (Resource.Layout.settings);
          CID=SCTools.UserCID();
          LID=SCTools.UserLanguage_ID();
          TextView TDis = FindViewById<TextView>(Resource.Id.discontinued);
          ToggleButton tbDiscontinued = FindViewById<ToggleButton>(Resource.Id.toggleDiscontinued);
          TextView Tarch = FindViewById<TextView>(Resource.Id.arch);
          Button btnSubscription = FindViewById<Button>(Resource.Id.btngosub);
          Tarch.Text = 	"Manage OEM subscriptions or change active subscription";
          btnSubscription.Click += (object sender, EventArgs e) => {
              StartActivity(typeof(Subscriptions));
          };
          // Without permission the toggle is hidden and never wired, and the label says why.
          if (SCTools.UserDiscontinuedAllowed())
          {
            int discontinued = SCTools.UserDiscontinued();
            TDis.Text = 	"Discontinued Machines";
            if (discontinued==1) {
                tbDiscontinued.Checked = true;
            }else{
                tbDiscontinued.Checked = false;
            }
            tbDiscontinued.RefreshDrawableState();
            // The Click handler reads Checked after the toggle has flipped, so it writes the new
            // state. Competitor compares this value with its cached one and requeries on change.
            tbDiscontinued.Click += (sender, e) => {
              if(tbDiscontinued.Checked){
                SQL = " Update UserSettings set Discontinued = 1 ";
              }else{
                SQL = " Update UserSettings set Discontinued = 0 ";
              }

              SCTools.UpdateDB(SQL);
            };

          } else {
            tbDiscontinued.Visibility = ViewStates.Invisible;
            TDis.Text = 	"Discontinued Machines- Not Available In This Subscription";
          }
          TextView TUnits = FindViewById<TextView>(Resource.Id.units);
          ToggleButton tbUnits = FindViewById<ToggleButton>(Resource.Id.toggleUnits);
          int units = SCTools.UserImperial();
          TUnits.Text = "Imperial (US) Units of Measure";
          if (units==1) {
            tbUnits.Checked = true;
          }else{
            tbUnits.Checked = false;
          }
          tbUnits.RefreshDrawableState();
          // Writes Imperial as 1 or 0 to match the new toggle state.
          tbUnits.Click += (sender, e) => {
            if(tbUnits.Checked){
              SQL = " Update UserSettings set Imperial = 1 ";
            }else{
              SQL = " Update UserSettings set Imperial = 0 ";
            }
            SCTools.UpdateDB(SQL);
          };
          ListView listViewLang = FindViewById<ListView> (Resource.Id.listView1);
          TextView TLang = FindViewById<TextView>(Resource.Id.language);
          TLang.Text = "Select language:";
          #region "Let's make and populate 'Languages' adapter"
          // The language list is built only for a non-zero CID; otherwise it and its label are
          // hidden.
          if (CID != 0) {
          System.Data.DataTable dt = SCTools.ExecuteSqlIntoDataTable("Select Language, Language_ID from Language ");
          int rowIndex = 0;
          foreach (System.Data.DataRow row in dt.Rows)
            {
              // Language ids are compared as strings against the user's current language to find
              // the row to check.
              if (row["Language_ID"].ToString() == LID)
                {
                  selectedRow = rowIndex;
                }
                tableItems.Add(row["Language"].ToString());
                tableValues.Add(row["Language_ID"].ToString());
                  rowIndex++;
             }
          ArrayAdapter adapter = new ArrayAdapter<string>(this,Android.Resource.Layout.SimpleListItemChecked,tableItems);
              listViewLang.Adapter = adapter;
              listViewLang.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) =>
              {
                var position = e.Position;
                var languageId = tableValues[position];
                // Quotes in the id are doubled before the id goes into the update.
                SQL = "update UserSettings set Language_ID = '" + languageId.Replace("'", "''") + "'";
                SCTools.UpdateDB(SQL);
              };
              listViewLang.ChoiceMode = ChoiceMode.Single;
              // In single-choice mode, this checks the user's current language when the screen
              // opens.
              listViewLang.SetItemChecked(selectedRow, true);
              listViewLang.RefreshDrawableState();
            }else{
              listViewLang.Visibility = ViewStates.Invisible;
              TLang.Visibility = ViewStates.Invisible;
            }
        #endregion


      }
    }
}
