using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Dapper;
using Mono.Data.Sqlite;
using TalmeRia.App.Common;
using SpecDroid.Extensions;

namespace SpecDroid
{
    /// <summary>
    /// Each call opens and disposes its own connection. The updates carry no WHERE clause, so every
    /// row in UserSettings receives the new value.
    /// </summary>
    public static class UserSettingsRepo
    {
        private static SqliteConnection GetConnection()
        {
            return new SqliteConnection(GlobalVars.connectionString());
        }

        public static void SetRegion(int regionId)
        {
            using (var conn = GetConnection())
            {
                conn.Open();

                conn.Execute("update UserSettings set Region_ID = @regionId", new {regionId});
            }
        }

        public static void SetFamily(int familyId)
        {
            using (var conn = GetConnection())
            {
                conn.Open();

                conn.Execute("update UserSettings set Family_ID = @familyId", new {familyId});
            }
        }
    }

    /// <summary>
    /// Lists installed subscriptions from OEM by name; tapping one makes it the only row marked
    /// Live.
    /// </summary>
    [Activity(Theme = "@style/Theme.Main", Label = "Subscriptions")]
    public class Subscriptions : Activity
    {
        public static string SQL = "";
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
            var lblSubsription = FindViewById<TextView>(Resource.Id.subscription_heading);
            lblSubsription.Text = "Set Active Subscription";

            // Get installed Subscriptions
            DataTable dt = SCTools.dtMaster("Select CID, Name, Live from OEM order by Name ");
            // tableItems and tableValues are filled in step, so one list position indexes both;
            // iloop tracks that position.
            int iloop = 0;
            selectedRow = -1;
            foreach (DataRow row in dt.Rows)
            {
                // Compared as text, so a CID column holding "7" matches the int 7.
                if (row["CID"].ToString() == CID.ToString())
                {
                    selectedRow = iloop;
                }
                tableItems.Add(row["Name"].ToString());
                tableValues.Add(row["CID"].ToString());
                iloop++;
            }

            var adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItemChecked, tableItems);
            lstSubscriptions.Adapter = adapter ;

            lstSubscriptions.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs e)
            {
                int selectedItem = e.Position;


                //save choice
                var oembrand = tableValues[selectedItem].ToString();
                // A value that does not parse leaves the OEM table untouched.
                if (int.TryParse(oembrand, out var oemCid))
                {
                    // Clearing every row first means exactly one row ends with Live = 1; between
                    // the two updates no row is live.
                    SQL = "update OEM set Live = 0";
                    SCTools.UpdateMasterDB(SQL);
                    // Only the parsed int is concatenated, so the statement text holds nothing but
                    // digits and an optional minus sign.
                    SQL = "update OEM set Live = 1 where CID = " + oemCid;
                    SCTools.UpdateMasterDB(SQL);
                }

            };

            // Single choice must be set before SetItemChecked, which is ignored while the list has
            // no choice mode.
            lstSubscriptions.ChoiceMode = Android.Widget.ChoiceMode.Single;
            lstSubscriptions.SetItemChecked(selectedRow,true);
            lstSubscriptions.RefreshDrawableState();
        }
    }

    /// <summary>
    /// Flat list of models, each row showing the model name with tier and stage badges.
    /// </summary>
    public class ModelTiersAdapter : BaseAdapter<ModelTableItem>
    {
        private readonly List<ModelTableItem> items;
        private readonly Activity context;

        public ModelTiersAdapter(Activity context, List<ModelTableItem> items)
        {
            this.context = context;
            this.items = items;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override ModelTableItem this[int position]
        {
            get
            {
                return items[position];
            }
        }

        public override int Count
        {
            get
            {
                return items.Count;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ModelTableItem item = items[position];

            View view = convertView;

            // Only a LinearLayout is reused; anything else gets a fresh row. Passing parent with
            // false gives the row its layout params without attaching it.
            if (view == null || !(view is LinearLayout))
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.Model, parent, false);
            }

            var modelView = view.FindViewById<TextView>(Resource.Id.modelRowText);
            var tierView = view.FindViewById<TierIconView>(Resource.Id.tierIcon);
            var stageView = view.FindViewById<StageIconView>(Resource.Id.manufacturerRowStage);
            // Both badges are set on every call so a reused row drops the previous item's badges.
            tierView.TierId = item.Tier;
            stageView.StageId = item.Stage;

            modelView.Text = item.Model;

            return view;
        }
    }

    /// <summary>
    /// Shown when the subscription has expired; offers reactivation and wipes local data.
    /// </summary>
    [Android.App.Activity(Theme = "@style/Theme.Expired", Label = "TalmeRia")]
    public class Expired : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Rotation 0 and 180 count as portrait. The theme is chosen before SetContentView so
            // the layout is inflated with it.
            var disp = this.WindowManager.DefaultDisplay.Rotation;
            bool portrait = false;
            if (disp == SurfaceOrientation.Rotation0 || disp == SurfaceOrientation.Rotation180) portrait = true;
            if (portrait) this.SetTheme(Resource.Style.Theme_Expired);
            else this.SetTheme(Resource.Style.Theme_Expired_Landscape);

            SetContentView(Resource.Layout.Expired);

            Button subBtn = FindViewById<Button>(Resource.Id.SubscribeButton);
            subBtn.Click += delegate
            {
                StartActivity(typeof(Activate));
            };

            // The wipe runs off the UI thread so the screen appears at once; it runs on every
            // create, including after a rotation.
            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback( state =>
            { SCTools.KillDB(); }));
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Back leads to activation instead of the previous screen; the key still reaches the
            // base handler after Finish.
            if (keyCode == Keycode.Back)
            {
                StartActivity(typeof(Activate));
                Finish();
            }
            return base.OnKeyDown(keyCode, e);
        }
    }

    /// <summary>
    /// Header showing one model, its manufacturer and both badges. Every constructor calls
    /// Initialize, so views built in code or from XML get their children.
    /// </summary>
    public class ModelHeaderView : LinearLayout
    {
        public ModelTableItem Model
        {
            get { return _model; }
            set
            {
                _model = value;
                Update();
            }
        }

        public ModelHeaderView(Context context)
            : base(context)
        {
            Initialize(context);
        }

        public ModelHeaderView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize(context);
        }

        public ModelHeaderView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private Android.Widget.TextView _tvModel;
        private Android.Widget.TextView _tvManufacturer;
        private StageIconView _stageIconView;
        private TierIconView _tierIconView;
        private void Initialize(Context context)
        {
            // Inflating into this attaches the layout's views as children of this view.
            var view = LayoutInflater.From(context).Inflate(Resource.Layout.ModelHeader, this);

            _tvModel = view.FindViewById<TextView>(Resource.Id.modelRowText);
            _tvManufacturer = view.FindViewById<TextView>(Resource.Id.manufacturerRowText);
            _stageIconView = view.FindViewById<StageIconView>(Resource.Id.manufacturerRowStage);
            _tierIconView = view.FindViewById<TierIconView>(Resource.Id.tierIcon);
        }

        private ModelTableItem _model;
        private void Update()
        {
            // A null Model clears both texts and sets both ids to 0, which hides both badges.
            _tvModel.Text = Model?.Model;
            _tvManufacturer.Text = Model?.Manufacturer;
            _stageIconView.StageId = Model?.Stage ?? 0;
            _tierIconView.TierId = Model?.Tier ?? 0;
        }

        public void SetTextSize(int size)
        {
            _tvModel.SetTextSize(Android.Util.ComplexUnitType.Pt, size);
            _tvManufacturer.SetTextSize(Android.Util.ComplexUnitType.Pt, size);
        }
    }

    public class StageIconView : LinearLayout
    {
        public int StageId
        {
            get { return _stageId; }
            set
            {
                _stageId = value;
                Update();
            }
        }
        private int _stageId;

        /// <summary>
        /// Ids outside 1 to 6 get the fallback colour but empty text, so Update hides the badge.
        /// </summary>
        private Android.Graphics.Color StageColour => StageId switch
        {
            1 => Android.Graphics.Color.Rgb(70, 68, 66),
            2 => Android.Graphics.Color.Rgb(254, 52, 50),
            3 => Android.Graphics.Color.Rgb(64, 177, 220),
            4 => Android.Graphics.Color.Rgb(138, 102, 163),
            5 => Android.Graphics.Color.Rgb(128, 182, 28),
            6 => Android.Graphics.Color.Rgb(178, 52, 113),
            _ => Android.Graphics.Color.Rgb(188, 0, 0),
        };

        private string StageText => StageId switch
        {
            1 => "SI",
            2 => "SII",
            3 => "SIIIA",
            4 => "SIIIB",
            5 => "SIV",
            6 => "SV",
            _ => ""
        };

        public StageIconView(Context context)
            : base(context)
        {
            Initialize(context);
        }

        public StageIconView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize(context);
        }

        public StageIconView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private Android.Widget.TextView _tvStage;
        private void Initialize(Context context)
        {
            var view = LayoutInflater.From(context).Inflate(Resource.Layout.Stage_Icon, this);
            _tvStage = view.FindViewById<TextView>(Resource.Id.StageText);
        }

        private void Update()
        {
            _tvStage.Text = StageText;
            _tvStage.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(StageColour);
            _tvStage.SetTextColor(Android.Graphics.Color.White);
            // Invisible rather than Gone, so the badge keeps its space in the layout.
            _tvStage.Visibility = string.IsNullOrEmpty(StageText)
                ? ViewStates.Invisible
                : ViewStates.Visible;
        }
    }

    public class TierIconView : LinearLayout
    {
        public int TierId
        {
            get { return _tierId; }
            set
            {
                _tierId = value;
                Update();
            }
        }
        private int _tierId;

        private Android.Graphics.Color TierColour => TierId switch
        {
            1 => Android.Graphics.Color.Rgb(70, 68, 66),
            2 => Android.Graphics.Color.Rgb(254, 53, 49),
            3 => Android.Graphics.Color.Rgb(63, 177, 220),
            4 => Android.Graphics.Color.Rgb(137, 101, 162),
            5 => Android.Graphics.Color.Rgb(127, 182, 28),
            _ => Android.Graphics.Color.Rgb(187, 2, 2),
        };

        /// <summary>
        /// Tier 4 shows T4i and tier 5 shows T4; ids outside 1 to 5 give empty text and an
        /// invisible badge.
        /// </summary>
        private string TierText => TierId switch
        {
            1 => "T1",
            2 => "T2",
            3 => "T3",
            4 => "T4i",
            5 => "T4",
            _ => ""
        };

        public TierIconView(Context context)
            : base(context)
        {
            Initialize(context);
        }

        public TierIconView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize(context);
        }

        public TierIconView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private Android.Widget.TextView _tvTier;
        private void Initialize(Context context)
        {
            var view = LayoutInflater.From(context).Inflate(Resource.Layout.Tier_Icon, this);
            _tvTier = view.FindViewById<TextView>(Resource.Id.TierText);
        }

        private void Update()
        {
            _tvTier.Text = TierText;

            _tvTier.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(TierColour);
            _tvTier.SetTextColor(Android.Graphics.Color.White);
            _tvTier.Visibility = string.IsNullOrEmpty(TierText)
                ? ViewStates.Invisible
                : ViewStates.Visible;
        }
    }

    public class ModelTableItem
    {
        public int Tier { get; set; }
        public int Stage { get; set; }
        public string Model { get; set; }
        public string Manufacturer { get; set; }
    }

    [Activity(Label = "Facebook")]
    public class Facebook : Activity
    {
        private WebView web_view;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Facebook);
            web_view = FindViewById<WebView>(Resource.Id.FacebookWebView);
            // Setting a WebViewClient keeps link navigation inside this WebView rather than
            // handing it to a browser.
            web_view.Settings.JavaScriptEnabled = true;
            web_view.SetWebViewClient(new WebViewClient());
            web_view.LoadUrl("http://www.facebook.com/pages/example-page/000000000000");
        }
    }

    [Activity(Label = "Twitter")]
    public class Twitter : Activity
    {
        private WebView web_view;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Twitter);
            web_view = FindViewById<WebView>(Resource.Id.TwitterWebView);
            web_view.Settings.JavaScriptEnabled = true;
            web_view.SetWebViewClient(new WebViewClient());
            web_view.LoadUrl("http://www.twitter.com/example");
        }
    }
}
