/*
 * Lets the user choose which installed subscription is live, with a button to Activate for
 * entering a new activation code. It reads the master database's OEM table, ordered by name, into
 * parallel lists of names and CIDs and checks the row whose CID equals the CID in the current
 * database's UserSettings. A tap clears Live on every OEM row, then sets it on the tapped CID; the
 * list is not reloaded, and the single-choice ListView moves the check mark itself.
 */
using System.Collections.Generic;
using System.Data;
using Android.App;
using Android.OS;
using Android.Widget;

namespace SpecDroid
{
    [Activity(Theme = "@style/Theme.Main", Label = "Subscriptions")]
    public class Subscriptions : Activity
    {
        /// <summary>
        /// Public and static, so it keeps the last statement run after the activity ends; the tap
        /// handler overwrites it each time.
        /// </summary>
        public static string SQL = "";
        /// <summary>
        /// The CID of the subscription whose database is open now, read once when the activity is
        /// created.
        /// </summary>
        int CID;
        /// <summary>
        /// Static, so it outlives this activity. It is set anew on each visit: -1, and no row
        /// checked, when the current CID matches none.
        /// </summary>
        static int selectedRow = 0;

        private List<string> tableItems = new List<string>();
        private List<string> tableValues = new List<string>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Subscriptions);

            // Get current Subscription
            CID = SCTools.UserCID();

            // Add new activation code
            var newSubBtn = FindViewById<Button>(Resource.Id.AddSubscriptionButton);
            var subHdg = FindViewById<TextView>(Resource.Id.sub_heading);
            subHdg.Text = "Enter a new or additional activation code";

            newSubBtn.Click += delegate
            {
                this.StartActivity(typeof(Activate));
            };

            ListView lstSubscriptions = FindViewById<ListView>(Resource.Id.SubscriptionList);
            var lblSubscription = FindViewById<TextView>(Resource.Id.subscription_heading);
            lblSubscription.Text = "Set Active Subscription";

            // Get installed Subscriptions
            DataTable dt = SCTools.dtMaster("Select CID, Name, Live from OEM order by Name ");
            // tableItems and tableValues are filled in step, so one list position indexes both;
            // rowIndex tracks that position.
            int rowIndex = 0;
            selectedRow = -1;
            foreach (DataRow row in dt.Rows)
            {
                // CIDs are compared as text, so a CID of 12 matches an OEM value of "12".
                if (row["CID"].ToString() == CID.ToString())
                {
                    selectedRow = rowIndex;
                }
                tableItems.Add(row["Name"].ToString());
                tableValues.Add(row["CID"].ToString());
                rowIndex++;
            }

            var adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItemChecked, tableItems);
            lstSubscriptions.Adapter = adapter ;

            lstSubscriptions.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs e)
            {
                int selectedItem = e.Position;


                //save choice
                var cidText = tableValues[selectedItem];
                // The update runs only when the stored CID parses as an int, so only a number goes
                // into the statement.
                if (int.TryParse(cidText, out var oemCid))
                {
                    // Two statements: first no row is live, then the tapped one is; should the
                    // second fail, no subscription is left live.
                    SQL = "update OEM set Live = 0";
                    SCTools.UpdateMasterDB(SQL);
                    SQL = "update OEM set Live = 1 where CID = " + oemCid;
                    SCTools.UpdateMasterDB(SQL);
                }

            };

            // ChoiceMode must be Single before SetItemChecked, since a list without a choice mode
            // does not record checked items.
            lstSubscriptions.ChoiceMode = Android.Widget.ChoiceMode.Single;
            lstSubscriptions.SetItemChecked(selectedRow,true);
            lstSubscriptions.RefreshDrawableState();
        }
    }
}
