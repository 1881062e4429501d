/*
 * MainScreen is the home activity, and it can also be opened by a talmeria.direct URL whose last
 * path segment becomes the static ac_code. OnCreate picks a theme from the screen's orientation
 * and width and inflates the layout. It then runs InstallDB on the thread pool behind a blocking
 * dialog; EndInstallDB finishes on the UI thread by loading CID, recording platform and device
 * data, and routing to Expired, Activate or Media. The static CID drives which buttons and texts
 * are visible, and both ChangeCID and the OnResume bindings apply it to the views. Installed stays
 * false until EndInstallDB has run, so until then OnResume skips the CID reload and
 * CheckForNewData.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Android.OS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SpecDroid.Extensions;


namespace SpecDroid
{
	[Activity(
		Theme = "@style/Theme.Home",
		Label = "TalmeRia",
		MainLauncher = false,
		Exported = true)]

	[IntentFilter(new[] { Android.Content.Intent.ActionView },
	DataScheme = "talmeria.direct",
	Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }
	)]

	public partial class MainScreen : Activity
	{
		// A value of 0 hides search, settings, library, expiry and metrics and shows the
		// activation prompt. Only ChangeCID writes it, always with SCTools.UserCID().
		public static int CID { get; private set; } = 0;		
		// Holds the last path segment of an activating URL. EndInstallDB reads it to choose the
		// toast and whether to open Activate.
		public static string ac_code = "";

			
		// Set only once the install has completed in EndInstallDB; the first OnResume can run
		// while InstallDB.GO is still working on the thread pool.
		InstallDB _installDB;
		bool Installed;

		ProgressDialog _loadingDialog;
		Button _activateButton;
		Button _searchButton;
		Button _melvalinHubButton;
		Button _settingsButton;
		Button _libraryButton;

		TextView _expiresTextView;
		TextView _editionTextView;
		TextView _metricsTextView;


		protected override void OnCreate(Bundle bundle)
		{
			AppCenter.Start("YOUR_APPCENTER_APP_SECRET",
				typeof(Analytics), typeof(Crashes));

			#region Get ACode
			Android.Net.Uri data = Intent.Data;
			if (data != null)
			{
				Console.WriteLine("URL Activation...");
				if (data.Scheme == "talmeria.direct" && data.Host != null && data.LastPathSegment != null)
				{
					string ac = data.Host;
					string code = data.LastPathSegment;
					MainScreen.ac_code = code;

					Console.WriteLine("ac = " + ac + " | code = " + code);

					Analytics.TrackEvent("UrlSchemaActivation", new Dictionary<string, string>
					{
						{ "AC", ac },
						{ "Code", code }
					});
				}
			}
			#endregion

			#region Orientation Control
			bool portrait = false;
			bool reverse = false;
			// current_orientation returns an enum name, so the string comparisons below match
			// "Portrait" and "ReversePortrait" exactly.
			string orientation = current_orientation();

			if (orientation == "Portrait")
			{
				portrait = true;
			}
			else if (orientation == "ReversePortrait")
			{
				reverse = true;
			}

			int h = Resources.DisplayMetrics.HeightPixels;
			int w = Resources.DisplayMetrics.WidthPixels;
			Console.WriteLine(h.ToString() + "x" + w.ToString());

			// The theme is set before the layout is inflated, so that its views take it. The padding
			// lookup below needs szVersion to exist, so it comes after the layout.
			if (portrait || reverse)
			{
				SetTheme(Resource.Style.Theme_Home_Portrait);
			}
			else
			{
				// Only landscape reaches here. A width of 1280 pixels picks Theme_Home_Layout, and
				// 1024 picks Theme_Home_Layout2.
				if(w > 1200)
					SetTheme(Resource.Style.Theme_Home_Layout);
				else
					SetTheme(Resource.Style.Theme_Home_Layout2);
			}
			SetContentView(Resource.Layout.main_activity);
			// A portrait screen 1920 pixels high gets 30 pixels of top padding on szVersion; one
			// 800 pixels high or less keeps its layout padding.
			if ((portrait || reverse) && h > 800) {
				FindViewById<TextView>(Resource.Id.szVersion).SetPadding(0, 30, 0, 0);
			}
			#endregion

			base.OnCreate(bundle);

			Console.WriteLine("Check Database...");
			BeginInstallDB();
			Console.WriteLine("Main program...");
		}

		// The views are released on pause and bound again on resume, with Click handlers removed.
		// This keeps handlers from piling up across resumes.
		protected override void OnPause()
		{
			base.OnPause();

			this.DisposeObject(ref _metricsTextView);
			this.DisposeObject(ref _expiresTextView);
			this.DisposeObject(ref _editionTextView);

			this.DisposeObject(ref _melvalinHubButton, button => button.Click -= BtHubOnClick);
			this.DisposeObject(ref _searchButton, button => button.Click -= SearchButtonOnClick);
			this.DisposeObject(ref _activateButton, button => button.Click -= BtActivate_Click);
			this.DisposeObject(ref _libraryButton, button => button.Click -= LibraryButtonOnClick);
			this.DisposeObject(ref _settingsButton, button => button.Click -= SettingsButtonOnClick);
		}
		protected override void OnResume()
		{
			base.OnResume();

			// Skipped before the install ends, because CID comes from the database that InstallDB
			// is still filling.
			if (Installed)
			{
				int cid = SCTools.UserCID();
				ChangeCID(cid);
			}

			this.BindView(ref _libraryButton, Resource.Id.szLibrary, button =>
			{
				button.Click += LibraryButtonOnClick;
				button.Text = "Library";
				if (CID != 0 && SCTools.Media_Available())
					button.Visibility = ViewStates.Visible;
				else
					button.Visibility = ViewStates.Invisible;
			});

			this.BindView(ref this._activateButton, Resource.Id.szActivate, button =>
			{
				button.Click += BtActivate_Click;
			});

			this.BindView(ref _searchButton, Resource.Id.szSearch, button =>
			{
				button.Click += SearchButtonOnClick;
				// Visibility is set on each bind from the current CID, so the buttons match a CID
				// that changed while the activity was paused.
				button.Visibility = CID == 0 ? ViewStates.Invisible : ViewStates.Visible;
				if (CID != 0)
					button.Text = SCTools.GetText(4, SCTools.UserLanguage_ID());
			});

			this.BindView(ref _melvalinHubButton, Resource.Id.szMELVALIN, button =>
			{
				button.Click += BtHubOnClick;
				button.Visibility = CID == 8 ? ViewStates.Visible : ViewStates.Invisible;
			});

			this.BindView(ref _settingsButton, Resource.Id.szSettings, button =>
			{
				button.Text = "Settings";
				button.Click += SettingsButtonOnClick;
				button.Visibility = CID == 0 ? ViewStates.Invisible : ViewStates.Visible;
			});

			this.BindView(ref _editionTextView, Resource.Id.szVersion, textView =>
			{
				textView.Text = GetEditionText();
			});

			this.BindView(ref _expiresTextView, Resource.Id.szExpires, SetupExpiresTextView);

			this.BindView(ref _metricsTextView, Resource.Id.szMetrics, SetupMetricsTextView);

			// Media is opened at most once here per resume, and only after installation has
			// completed.
			if (Installed)
			{
				CheckForNewData();
			}
		}

		// Null is accepted because ChangeCID passes the field, which is null until OnResume binds
		// it. ToLongDateString formats the expiry in the current culture.
		private void SetupExpiresTextView(TextView textView)
		{
			if (textView == null)
			{
				return;
			}
			if (CID == 0)
			{
				textView.Visibility = ViewStates.Invisible;
			}
			else
			{
				DateTime expires = SCTools.Expiry();
				textView.Text = "Expires " + expires.ToLongDateString();
				textView.Visibility = ViewStates.Visible;
			}
		}

		private void SetupMetricsTextView(TextView textView)
		{
			if(textView == null)
			{
				return;
			}
			if (CID == 0)
			{
				textView.Visibility = ViewStates.Invisible;
			}
			else
			{
				string metrics = SCTools.Metrics();
				textView.Text = metrics;
				textView.Visibility = ViewStates.Visible;
			}
		}

		void SearchButtonOnClick(object o, EventArgs eventArgs)
		{
			// Region and family are chosen automatically when only one exists. For example, one
			// region with two families stores the region and opens Family, and one region with one
			// family stores both and opens Range.
			var regionIds = SCTools.GetRegionIds();

			if (regionIds.Count() == 1)
			{
				UserSettingsRepo.SetRegion(regionIds.Single());
				var familyIds = SCTools.GetFamilyIds();
				if (familyIds.Count() == 1)
				{
					UserSettingsRepo.SetFamily(familyIds.Single());
					StartActivity(typeof(Range));
				}
				else
				{
					StartActivity(typeof(Family));
				}
			}
			else
			{
				StartActivity(typeof(Region));
			}
		}

		void LibraryButtonOnClick(object o, EventArgs eventArgs)
		{
			StartActivity(typeof(Library));
		}

		void SettingsButtonOnClick(object o, EventArgs eventArgs)
		{
			StartActivity(typeof(Settings));
		}

		void BtActivate_Click(object sender, EventArgs e)
		{
			StartActivity(typeof(Activate));
		}

		void BtHubOnClick(object sender, EventArgs e)
		{
			try {
				// The success toast appears only if StartActivity did not throw; any exception
				// from OpenHub or StartActivity shows the not-found toast.
				StartActivity(SCTools.OpenHub());
				Toast.MakeText(this.ApplicationContext, "Opening MELVALIN Hub...", ToastLength.Long).Show();
			} catch {
				Toast.MakeText(this.ApplicationContext, "MELVALIN Hub app not found", ToastLength.Long).Show();
			}
		}

		// Each view is checked for null so this can run before the first bind in OnResume. It
		// reapplies the same visibility rules as the OnResume lambdas, and the two must be kept in
		// step.
		private void ChangeCID(int cid)
		{
			CID = cid;
			if(_editionTextView != null)
			{
				_editionTextView.Text = GetEditionText();
			}
			if(_melvalinHubButton != null)
			{
				_melvalinHubButton.Visibility = CID == 8 ? ViewStates.Visible : ViewStates.Invisible;
			}
			if(_settingsButton != null)
			{
				_settingsButton.Visibility = CID == 0 ? ViewStates.Invisible : ViewStates.Visible;
			}
			if(_searchButton != null)
			{
				_searchButton.Visibility = CID == 0 ? ViewStates.Invisible : ViewStates.Visible;
				if (CID != 0)
				{
					_searchButton.Text = SCTools.GetText(4, SCTools.UserLanguage_ID());
				}
			}
			if(_libraryButton != null)
			{
				bool showLibraryButton = CID != 0 && SCTools.Media_Available();
				if (showLibraryButton)
				{
					_libraryButton.Visibility = ViewStates.Visible;
				}
				else
				{
					_libraryButton.Visibility = ViewStates.Invisible;
				}
			}

			SetupExpiresTextView(_expiresTextView);
			SetupMetricsTextView(_metricsTextView);
		}

		private string GetEditionText()
		{
			if (CID == 0)
			{
				return "Please enter a valid activation code below:";
			}
			else
			{
				Context context = this.ApplicationContext;
				string customerName = SCTools.UserCustomerName();
				string appVersion = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
				string dataVersion = SCTools.UserData_Version().ToString();
				// For customer name North, data version 3 and app version 2.1, this gives "North
				// Edition | Data V.3 | App V.2.1".
				return customerName + " Edition | Data V." + dataVersion + " | App V." + appVersion;
			}
		}

		void BeginInstallDB()
		{
			// Activate stays hidden while the database installs, and EndInstallDB shows it again.
			Button btActivate = FindViewById<Button>(Resource.Id.szActivate);
			btActivate.Visibility = ViewStates.Invisible;

			_loadingDialog = new ProgressDialog(this) { Indeterminate = true };
			_loadingDialog.SetTitle("Loading...");
			_loadingDialog.SetMessage("Please wait...");
			// The dialog cannot be cancelled, so the user waits until EndInstallDB dismisses it.
			_loadingDialog.SetCancelable(false);
			_loadingDialog.Show();

			_installDB = new InstallDB();

			ThreadPool.QueueUserWorkItem(state =>
			{
				// GO receives the application context rather than the activity. EndInstallDB is
				// posted back with RunOnUiThread because it touches views and starts activities.
				_installDB.GO(Android.App.Application.Context);

				RunOnUiThread(() => { EndInstallDB(); });
			});
		}

		void EndInstallDB()
		{
			if (_loadingDialog != null)
			{
				if (_loadingDialog.IsShowing)
				{
					_loadingDialog.Dismiss();
				}
			    _loadingDialog.Dispose();
			    _loadingDialog = null;
			}
			FindViewById<Button>(Resource.Id.szActivate).Visibility = ViewStates.Visible;

			// When expired, this clears the task for Expired and calls Finish, but the rest of
			// this method still runs.
			if (SCTools.CHKEXP())
			{
				Console.WriteLine("EXPIRED!!!");
				Intent intent = new Intent(this, typeof(Expired));
				intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
				StartActivity(intent);
				Finish();
			}

			int cid = SCTools.UserCID();
			ChangeCID(cid);

			// Each single quote is doubled to keep the value inside the quoted SQL literal. A
			// codename of REL and SDK 30 store 'Android_REL_30'.
			SCTools.UpdateDB("Update UserSettings Set Platform = 'Android_" + (Android.OS.Build.VERSION.Codename ?? "").Replace("'", "''") + "_" + (Android.OS.Build.VERSION.Sdk ?? "").Replace("'", "''") + "' ");
			string device_id = Android.OS.Build.Serial; 
			SCTools.UpdateDB("Update UserSettings Set Device_ID = '" + (device_id ?? "").Replace("'", "''") + "' ");
			if (CID == 0)
			{
				if (ac_code != "")
				{
					Toast.MakeText(this.ApplicationContext, "Corporate activation... ", ToastLength.Long).Show();
				}
				else
				{
					Toast.MakeText(this.ApplicationContext, "Please activate! ", ToastLength.Long).Show();
				}
			}

			CheckForNewData();
			
			Installed = true;

			// Activate opens automatically only when a URL code is waiting and the app is expired
			// or not activated. Otherwise the user must tap the button.
			if (SCTools.CHKEXP() || CID == 0)
			{
				if (ac_code != "")
				{
					StartActivity(typeof(Activate));
				}
			}
		}

		// Media resets ShowNow once shown; a file marked to show now opens at start.
		void CheckForNewData()
		{
			if (CID != 0 && SCTools.UserShowNow() == 1)
			{
				StartActivity(typeof(Media));
			}
		}

		public static bool HasInternetConnection
		{
			get
			{
				ConnectivityManager connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);
				// Returns false when there is no active network, and otherwise requires it to be
				// both available and connected or connecting.
				return connectivityManager.ActiveNetworkInfo != null && connectivityManager.ActiveNetworkInfo.IsAvailable && connectivityManager.ActiveNetworkInfo.IsConnectedOrConnecting;
			}
		}

		String current_orientation()
		{
			Android.Content.PM.ScreenOrientation orientation;

			var screenOrientation = WindowManager.DefaultDisplay.Rotation;
			var metrics = new Android.Util.DisplayMetrics();
			WindowManager.DefaultDisplay.GetMetrics(metrics);
			// Detects whether the device's natural orientation is portrait, meaning a tall screen
			// at 0 or 180 degrees or a wide screen at 90 or 270. If so, the rotation maps
			// directly. Otherwise it maps shifted by a quarter turn, so a tablet that is landscape
			// by nature and rotated to 90 with height above width reports Portrait.
			if (((screenOrientation == Android.Views.SurfaceOrientation.Rotation0
						|| screenOrientation == Android.Views.SurfaceOrientation.Rotation180)
					&& metrics.HeightPixels > metrics.WidthPixels) ||
					((screenOrientation == Android.Views.SurfaceOrientation.Rotation90
					  || screenOrientation == Android.Views.SurfaceOrientation.Rotation270)
					 && metrics.WidthPixels > metrics.HeightPixels))
			{
				switch (screenOrientation)
				{
					case Android.Views.SurfaceOrientation.Rotation0:
						orientation = Android.Content.PM.ScreenOrientation.Portrait;
						break;
					case Android.Views.SurfaceOrientation.Rotation90:
						orientation = Android.Content.PM.ScreenOrientation.Landscape;
						break;
					case Android.Views.SurfaceOrientation.Rotation180:
						orientation = Android.Content.PM.ScreenOrientation.ReversePortrait;
						break;
					case Android.Views.SurfaceOrientation.Rotation270:
						orientation = Android.Content.PM.ScreenOrientation.ReverseLandscape;
						break;
					default:
						orientation = Android.Content.PM.ScreenOrientation.Portrait;
						break;
				}
			}
			else
			{
				switch (screenOrientation)
				{
					case Android.Views.SurfaceOrientation.Rotation0:
						orientation = Android.Content.PM.ScreenOrientation.Landscape;
						break;
					case Android.Views.SurfaceOrientation.Rotation90:
						orientation = Android.Content.PM.ScreenOrientation.Portrait;
						break;
					case Android.Views.SurfaceOrientation.Rotation180:
						orientation = Android.Content.PM.ScreenOrientation.ReverseLandscape;
						break;
					case Android.Views.SurfaceOrientation.Rotation270:
						orientation = Android.Content.PM.ScreenOrientation.ReversePortrait;
						break;
					default:
						orientation = Android.Content.PM.ScreenOrientation.Landscape;
						break;
				}
			}

			return orientation.ToString();
		}

	}
}
