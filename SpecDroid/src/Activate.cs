/*
 * Runs the activation screen. The user either enters a code or picks an authentication source and
 * logs in, and the service's reply then bans the device, counts a failed attempt, or offers a data
 * download. After the user agrees, the zip is downloaded with a progress dialog and unpacked on a
 * pool thread. The OEM rows in the master database are rewritten, and the result replaces the
 * current database before the app returns to MainScreen. Static fields carry the version,
 * corporate name, id and download state from the reply through to the download and install steps,
 * so those steps depend on HandleActivationResponse having run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using TalmeRia.App.Common;
using TalmeRia.App.Common.Activation;
using TalmeRia.App.Common.Net;
using SpecDroid.Adapters;
using SpecDroid.Extensions;
using SpecDroid.Utils;

namespace SpecDroid
{
    [Activity(ConfigurationChanges =ConfigChanges.Orientation, Theme = "@style/Theme.Home", Label = "Activate")]
    public partial class Activate : Activity
    {
        /// <summary>
        /// Set by HandleActivationResponse and cleared by ActivateNow. Being static, these values
        /// outlive any one instance of the screen. DownloadVault reads them for the label and
        /// BackgroundOperation reads them for the OEM rows.
        /// </summary>
        private static string _version = "";
        private static string _corporate = "";
        private static int _corporateId = 0;
        /// <summary>
        /// Set to true when a download starts. OnConfigurationChanged only restarts the screen
        /// while this is false.
        /// </summary>
        private static bool _downloading = false;
        /// <summary>
        /// Content-Length of the current download as read by DownloadProgressCallback. -1 means it
        /// has not been read yet.
        /// </summary>
        private static long _downloadBytes = -1;
        /// <summary>
        /// One client serves both the HEAD size request in GetResponseSize and every call made
        /// through ActivationServiceCaller.
        /// </summary>
        private static readonly IWebClient WebClient = new TalmeRia.App.Common.Net.WebClient(GlobalVars.activation);

        private static readonly ActivationServiceCaller ActivationServiceCaller =
            new ActivationServiceCaller(DroidLogger.Instance, WebClient);

        private ProgressDialog _downloadProgressDialog;
        private ProgressDialog _installProgressDialog;
        private LinearLayout _mainLayout;
        private LinearLayout _noConnection;

        //AUTHENTICATION ACTIVATION & LOGIN STUFF
        private LinearLayout _activatePanel;
        private LinearLayout _codePanel;
        private LinearLayout _loginPanel;
        private Spinner _corporateSpinner;
        private AuthenticationSourceAdapter _corporateArrayAdapter;
        private Button _loginButton;
        private EditText _usernameText;
        private EditText _passwordText;
        private EditText _codeText;
        private TextView _messageTextView;
        /// <summary>
        /// Cleared by Banned. Once it is false, both panel-switching methods return without showing
        /// anything.
        /// </summary>
        private bool _isActivationEnabled = true;
        private Button _useCode;
        private Button _useLogin;
        /// <summary>
        /// "code" marks the code path. Otherwise it holds the authorizer of the selected login
        /// source, which LoginButtonClicked sends to the service.
        /// </summary>
        private string _currentAuthorizer = "code";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activate);
            BindToView();
            // The activate button runs the code path. The login button is wired separately in
            // BindToView.
            FindViewById<Button>(Resource.Id.activate).Click += async (sender, e) => await ActivateNow(this);
            if (HasInternetConnection)
            {
                // Not awaited, so the screen shows at once. The spinner stays disabled (as set in
                // BindToView) until the sources arrive.
                _ = SetupCorporatesDropdown();
            }
            else
            {
                _activatePanel.Visibility = ViewStates.Gone;
                _noConnection.Visibility = ViewStates.Visible;
            }
            // Prefills the code box with any code MainScreen already holds.
            if (MainScreen.ac_code != "")
            {
                _codeText.Text = MainScreen.ac_code;
            }
        }

        /// <summary>
        /// The size from a HEAD request. The call runs on the pool, so the UI thread that waits for
        /// it does not block the context the call would resume on. A host that does not answer
        /// gives 0, an unknown size, as no length does; the download then tells of the failure.
        /// </summary>
        internal static double GetResponseSize(Uri url)
        {
            try
            {
                // .Result wraps a failure of the task in an AggregateException, which is what the
                // catch below expects.
                return Task.Run(() => WebClient.GetDownloadByteSizeAsync(url)).Result;
            }
            catch (AggregateException)
            {
                return 0;
            }
        }

        private void All_done(Activity activity)
        {
            // Runs once installation has succeeded. ClearTop brings an existing MainScreen forward
            // and drops the activities above it, and this screen then finishes itself.
            activity.RunOnUiThread(() =>
            {
                DisposeProgressDialog(ref _installProgressDialog);
                Toast.MakeText(activity, "Activation complete.", ToastLength.Long).Show();
                var intent = new Intent(activity, typeof(MainScreen));
                intent.AddFlags(ActivityFlags.ClearTop);
                activity.StartActivity(intent);
                activity.Finish();
            });
        }
        /// <summary>
        /// The adapter is built after the await. The spinner itself is only touched inside
        /// RunOnUiThread, where it is enabled with the list.
        /// </summary>
        private async Task SetupCorporatesDropdown()
        {
            var authorizers = await ActivationServiceCaller.GetAuthenticationSources();
            _corporateArrayAdapter = new AuthenticationSourceAdapter(this, authorizers.ToArray());
            RunOnUiThread(() =>
            {
                _corporateSpinner.Adapter = _corporateArrayAdapter;
                _corporateSpinner.Enabled = true;
            });
        }

        /// <summary>
        /// Called after too many invalid codes. Clearing _isActivationEnabled stops later spinner
        /// selections or switch buttons from showing the panels again.
        /// </summary>
        private void Banned()
        {
            if (_codePanel == null || _loginPanel == null || _messageTextView == null)
            {
                return;
            }
            _isActivationEnabled = false;
            _codePanel.Visibility = ViewStates.Gone;
            _loginPanel.Visibility = ViewStates.Gone;
            _messageTextView.Text = @"Maximum number of upgrade attempts reached";
        }

        /// <summary>
        /// All or nothing: if any input field is null, no input is changed.
        /// </summary>
        private void LockInputs()
        {
            var inputs = new View[] { _codeText, _usernameText, _passwordText, _corporateSpinner, _loginButton };
            if (inputs.Any(x => x == null))
            {
                return;
            }
            foreach (var input in inputs)
            {
                input.Enabled = false;
            }
        }

        /// <summary>
        /// Mirror of LockInputs. It is called after a rejected login, an invalid code or a
        /// cancelled download so the user can try again.
        /// </summary>
        private void ReleaseInputs()
        {
            var inputs = new View[] { _codeText, _usernameText, _passwordText, _corporateSpinner, _loginButton };
            if (inputs.Any(x => x == null))
            {
                return;
            }
            foreach (var input in inputs)
            {
                input.Enabled = true;
            }
        }
        private void BindToView()
        {
            // Each handler attached here is detached again in OnDestroy, so the two lists must be
            // kept in step.
            this.BindView<LinearLayout>(ref _mainLayout, Resource.Id.main_activator, layout =>
            {
                layout.Touch += LayoutOnTouch;
            });
            this.BindView(ref _noConnection, Resource.Id.main_noConnection);

            //AUTHENTICATION ACTIVATION & LOGIN STUFF
            this.BindView(ref _activatePanel, Resource.Id.main_activatePanel);
            this.BindView(ref _codePanel, Resource.Id.main_codePanel);
            this.BindView(ref _loginPanel, Resource.Id.main_loginPanel);
            // Starts disabled until SetupCorporatesDropdown supplies the adapter.
            this.BindView<Spinner>(ref _corporateSpinner, Resource.Id.activate_corporateSelect, cs =>
            {
                cs.Enabled = false;
                cs.ItemSelected += CorporateItemSelected;
            });
            this.BindView<Button>(ref _loginButton, Resource.Id.activate_loginButton, lb =>
            {
                lb.Click += LoginButtonClicked;
            });
            this.BindView<EditText>(ref _usernameText, Resource.Id.activate_usernameTextBox, tb =>
            {
                tb.FocusChange += TbOnFocusChange;
            });
            this.BindView<EditText>(ref _passwordText, Resource.Id.activate_passwordTextBox, tb =>
            {
                tb.FocusChange += TbOnFocusChange;
            });
            this.BindView<EditText>(ref _codeText, Resource.Id.activate_tb1, tb =>
            {
                tb.FocusChange += TbOnFocusChange;
            });
            this.BindView(ref _messageTextView, Resource.Id.lbUpgrade);
            this.BindView<Button>(ref _useCode, Resource.Id.activate_useCode, uc =>
            {
                uc.Click += UseCodeClicked;
            });
            this.BindView<Button>(ref _useLogin, Resource.Id.activate_useLogin, ul =>
            {
                ul.Click += UseLoginClicked;
            });
        }

        /// <summary>
        /// Hides the soft keyboard when a text box loses focus. Gaining focus is ignored.
        /// </summary>
        private void TbOnFocusChange(object sender, View.FocusChangeEventArgs focusChangeEventArgs)
        {
            if (!(sender is View v))
            {
                return;
            }
            if (focusChangeEventArgs.HasFocus)
            {
                return;
            }
            //hide keyboard
            InputMethodManager inputM = (InputMethodManager)GetSystemService(Context.InputMethodService);
            inputM.HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// Touching the background clears focus, which fires TbOnFocusChange on the focused box and
        /// so hides the keyboard.
        /// </summary>
        private void LayoutOnTouch(object sender, View.TouchEventArgs touchEventArgs)
        {
            if (CurrentFocus != null)
                CurrentFocus.ClearFocus();
        }

        protected override void OnDestroy()
        {
            this.DisposeObject(ref _useLogin, ul =>
            {
                ul.Click -= UseLoginClicked;
            });
            this.DisposeObject(ref _useCode, uc =>
            {
                uc.Click -= UseCodeClicked;
            });
            this.DisposeObject(ref _messageTextView);
            this.DisposeObject(ref _codeText, tb =>
            {
                tb.FocusChange -= TbOnFocusChange;
            });
            this.DisposeObject(ref _passwordText, tb =>
            {
                tb.FocusChange -= TbOnFocusChange;
            });
            this.DisposeObject(ref _usernameText, tb =>
            {
                tb.FocusChange -= TbOnFocusChange;
            });
            this.DisposeObject(ref _loginButton, lb =>
            {
                lb.Click -= LoginButtonClicked;
            });
            this.DisposeObject(ref _corporateSpinner, cs =>
            {
                // The adapter is detached from the spinner before it is disposed two calls later.
                cs.Adapter = null;
                cs.ItemSelected -= CorporateItemSelected;
            });
            this.DisposeObject(ref _corporateArrayAdapter);
            this.DisposeObject(ref _loginPanel);
            this.DisposeObject(ref _codePanel);
            this.DisposeObject(ref _activatePanel);
            this.DisposeObject(ref _noConnection);
            this.DisposeObject(ref _mainLayout, layout =>
            {
                layout.Touch -= LayoutOnTouch;
            });
            base.OnDestroy();
        }

        /// <summary>
        /// Closes both dialogs when the screen stops. DisposeProgressDialog nulls the fields, so
        /// the download callback's null checks skip the dialog from then on.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            DisposeProgressDialog(ref _downloadProgressDialog);
            DisposeProgressDialog(ref _installProgressDialog);
        }

        /// <summary>
        /// Dismisses only a showing dialog, then disposes it and nulls the caller's field. It is
        /// safe to call on a field that is already null.
        /// </summary>
        private static void DisposeProgressDialog(ref ProgressDialog progressDialog)
        {
            if (progressDialog != null)
            {
                if (progressDialog.IsShowing)
                {
                    progressDialog.Dismiss();
                }
                progressDialog.Dispose();
                progressDialog = null;
            }
        }


        /// <summary>
        /// Picks the panel for the chosen source. No source hides both panels, and a Login source
        /// shows the login panel and stores its authorizer. Any other type shows the code panel
        /// with the switch-to-login button hidden.
        /// </summary>
        private void CorporateItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (_corporateSpinner == null)
            {
                return;
            }
            var selectionSource = _corporateArrayAdapter?[e.Position];
            if (selectionSource == null)
            {
                SetNoActivation();
            }
            else if (selectionSource.Type == AuthenticationSourceType.Login)
            {
                _currentAuthorizer = selectionSource.Authorizer;
                SetActivateViewToLogin();
            }
            else
            {
                _currentAuthorizer = "code";
                SetActivateViewToCode(false);
            }
        }

        private void SetNoActivation()
        {
            if (_codePanel == null || _loginPanel == null)
            {
                return;
            }
            _codePanel.Visibility = ViewStates.Gone;
            _loginPanel.Visibility = ViewStates.Gone;
        }

        private void SetActivateViewToLogin()
        {
            if (!_isActivationEnabled)
            {
                return;
            }
            if (_codePanel == null || _loginPanel == null || _useCode == null)
            {
                return;
            }
            _codePanel.Visibility = ViewStates.Gone;
            _loginPanel.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// canSwitchToLogin controls the _useLogin button. It is true when reached from the "use
        /// code" button, so the user can switch back, and false when the source itself is
        /// code-based.
        /// </summary>
        private void SetActivateViewToCode(bool canSwitchToLogin)
        {
            if (!_isActivationEnabled)
            {
                return;
            }
            if (_codePanel == null || _loginPanel == null || _useLogin == null)
            {
                return;
            }
            _codePanel.Visibility = ViewStates.Visible;
            _loginPanel.Visibility = ViewStates.Gone;
            _useLogin.Visibility = canSwitchToLogin ? ViewStates.Visible : ViewStates.Gone;
        }

        private void UseLoginClicked(object o, EventArgs eventArgs)
        {
            SetActivateViewToLogin();
        }

        private void UseCodeClicked(object o, EventArgs eventArgs)
        {
            SetActivateViewToCode(true);
        }
         
        /// <summary>
        /// Requires a login source, a username and a password that are not blank. Inputs stay
        /// locked on success, since the download flow follows, and are released on any failure.
        /// </summary>
        private async void LoginButtonClicked(object o, EventArgs eventArgs)
        {
            if (_usernameText == null || _passwordText == null || _loginButton == null)
            {
                return;
            }

            // The "code" sentinel means no login source is selected, so there is nothing to
            // authorize against.
            if (_currentAuthorizer == "code")
            {
                //shouldn't get here
                return;
            }

            var username = _usernameText.Text;
            var password = _passwordText.Text;

            if (string.IsNullOrWhiteSpace(username))
            {
                Toast.MakeText(this, Resource.String.ActivateFieldValidationUsername, ToastLength.Short).Show();
                return;
            }

            if (string.IsNullOrWhiteSpace(password))
            {
                Toast.MakeText(this, Resource.String.ActivateFieldValidationPassword, ToastLength.Short).Show();
                return;
            }

            LockInputs();

            var authenticationResponse =
                await ActivationServiceCaller.UseLogin(_currentAuthorizer, username, password);
            // No response (null) is a server that did not answer.
            if (authenticationResponse != null && authenticationResponse.IsAuthorized)
            {
                HandleActivationResponse(this, authenticationResponse.Activation);
            }
            else
            {
                // Uses the server's message when there is one, else a generic unavailable text.
                Toast.MakeText(this, authenticationResponse?.Message ?? "Sorry, the server is currently unavailable.", ToastLength.Long).Show();
                ReleaseInputs();
            }
        }

        /// <summary>
        /// The code path. Views are looked up by id here, not read from fields. _version and
        /// _corporate are cleared before the request so a failed call leaves no values from an
        /// earlier reply.
        /// </summary>
        private async Task ActivateNow(Activate activity)
        {
            var tbCode = activity.FindViewById<EditText>(Resource.Id.activate_tb1);
            var lbUpgrade = activity.FindViewById<TextView>(Resource.Id.lbUpgrade);
            var btUpgrade = activity.FindViewById<Button>(Resource.Id.activate);
            try
            {
                activity.LockInputs();
                _version = "";
                _corporate = "";
                var activationResponse = await ActivationServiceCaller.UseCode(tbCode.Text);

                HandleActivationResponse(activity, activationResponse);

            }
            catch (Exception ex)
            {
                // On any exception the button and code box are hidden and the inputs stay locked,
                // so the user has to leave the screen to retry.
                btUpgrade.Visibility = ViewStates.Invisible;
                tbCode.Visibility = ViewStates.Invisible;
                lbUpgrade.Text =
                    @"Sorry, the server is currently unavailable." + "\r\n\r\n" +
                    "Please try again later.";
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Checks in a fixed order: a ban, then an unknown code, then success, which leads to the
        /// download offer. The version, corporate name and id are stored first, because the
        /// download label and BackgroundOperation read them later.
        /// </summary>
        private void HandleActivationResponse(Activate activity, ActivationResponse activationResponse)
        {
            _version = activationResponse.Version;
            _corporate = activationResponse.Corporate;
            _corporateId = activationResponse.CorporateId;

            // A ban writes Expires in UserSettings, calls CHKEXP and returns. The inputs stay
            // locked.
            if (activationResponse.IsBan)
            {
                SCTools.UpdateDB(@"Update UserSettings set Expires = '00000' ");
                SCTools.CHKEXP();
                return;
            }

            if (activationResponse.IsNotFound)
            {
                Toast.MakeText(activity, "Activation Code Not Valid.", ToastLength.Short).Show();
                // Each invalid code adds one to UA. If UserUA() then reports 10 or more, for
                // example 10 after the tenth failure, the screen is banned; otherwise the inputs
                // are unlocked for another try.
                SCTools.UpdateDB(@"Update UserSettings set UA = UA + 1 ");
                if (SCTools.UserUA() >= 10)
                {
                    activity.Banned();
                }
                else
                {
                    activity.ReleaseInputs();
                }
                return;
            }

            DownloadVaultFile(activity, activationResponse);


        }

        /// <summary>
        /// Builds the zip address from the reply's Filename: a Filename of "abc" gives downloads +
        /// "apps/vault/abc.zip". It then blocks for the HEAD size and asks for confirmation with
        /// the formatted size.
        /// </summary>
        private void DownloadVaultFile(Activate activity, ActivationResponse activationResponse)
        {
            Uri url = new Uri(GlobalVars.downloads + "apps/vault/" + activationResponse.Filename + ".zip");

            // Returns 0 when the size is unknown, and that is what the dialog then shows.
            var urlSize = GetResponseSize(url);

            var formattedUpdateSize = SCTools.Filesize(urlSize);

            new AlertDialog.Builder(activity)
                .SetTitle("Corporate Activation")
                .SetMessage("Activate now?  (" + formattedUpdateSize + ")")
                .SetNegativeButton("Cancel", (e, o) => cancelDownload(activity))
                .SetPositiveButton("OK", (e, o) => DownloadVault(url, activity, formattedUpdateSize))
                .Show();
        }


        /// <summary>
        /// Starts the asynchronous download of the zip into the databases folder. When it
        /// completes, the download dialog is swapped for an indeterminate install dialog and
        /// PerformBackgroundOp is started.
        /// </summary>
        public void DownloadVault(Uri url, Activity activity, string size)
        {
            // Setting _downloading stops rotations from restarting the screen mid-download.
            // Resetting _downloadBytes makes the progress callback read Content-Length afresh for
            // this download.
            _downloading = true;
            _downloadBytes = -1;
            #region PROGRESS_SETUP

            _downloadProgressDialog = new ProgressDialog(activity)
            {
                Indeterminate = false
            };
            _downloadProgressDialog.SetTitle("Downloading");
            _downloadProgressDialog.SetMessage("Corporate Data | " + size);
            _downloadProgressDialog.SetProgressStyle(ProgressDialogStyle.Horizontal);
            // Not cancelable: the download has no cancel path once started.
            _downloadProgressDialog.SetCancelable(false);
            _downloadProgressDialog.Max = 100;
            _downloadProgressDialog.Progress = 0;
            _downloadProgressDialog.Show();
            var lbUpgrade = activity.FindViewById<TextView>(Resource.Id.lbUpgrade);
            lbUpgrade.Text = @"Activating " + _corporate + @" Version " + _version + @" (" + size + @") ";
            var btUpgrade = activity.FindViewById<Button>(Resource.Id.activate);
            var tbCode = activity.FindViewById<EditText>(Resource.Id.activate_tb1);
            btUpgrade.Visibility = ViewStates.Invisible;
            tbCode.Visibility = ViewStates.Invisible;
            #endregion

            string databases = GlobalVars.databases;
            // The zip lands at databases/new_eng.zip and is extracted to databases/new_eng.
            // BackgroundOperation deletes both once the copy is in place.
            string newDb = System.IO.Path.Combine(databases, "new_eng");
            string newZip = System.IO.Path.Combine(databases, "new_eng.zip");

            using (System.Net.WebClient downloadClient = new System.Net.WebClient())
            {
                downloadClient.DownloadProgressChanged += DownloadProgressCallback;
                downloadClient.DownloadFileCompleted += delegate (object sender, AsyncCompletedEventArgs e)
                {
                    // A failed download installs nothing: the dialog closes and the user is told.
                    if (e.Error != null)
                    {
                        activity.RunOnUiThread(() =>
                        {
                            DisposeProgressDialog(ref _downloadProgressDialog);
                            lbUpgrade.Text = @"Sorry, the server is currently unavailable." + "\r\n\r\n" + "Please try again later.";
                        });
                        return;
                    }
                    activity.RunOnUiThread(() =>
                    {
                        DisposeProgressDialog(ref _downloadProgressDialog);

                        _installProgressDialog = new ProgressDialog(activity)
                        {
                            Indeterminate = true
                        };
                        _installProgressDialog.SetTitle("Installing database");
                        _installProgressDialog.SetMessage("This can take a few minutes");
                        _installProgressDialog.SetCancelable(false);
                        _installProgressDialog.Show();

                    });
                    // Runs after a successful download only. The error branch above returns before
                    // reaching it.
                    PerformBackgroundOp(newZip, newDb, activity);
                };

                // Download Vault
                downloadClient.DownloadFileAsync(url, newZip);
            }
        }

        /// <summary>
        /// async void so the download-completed handler can start it without waiting. It reports
        /// every failure on the UI thread itself and calls All_done only when the whole install
        /// succeeded.
        /// </summary>
        private async void PerformBackgroundOp(string newZip, string newDb, Activity activity)
        {
            //Open on own thread and wait for thread to finish
            try
            {
                // Any exception thrown inside BackgroundOperation comes back through this await
                // into the catch below.
                await Task.Run(() => BackgroundOperation(newZip, newDb));
            }
            catch (Exception)
            {
                // BackgroundOperation has logged the error; the install dialog closes and the user is told.
                activity.RunOnUiThread(() =>
                {
                    DisposeProgressDialog(ref _installProgressDialog);
                    activity.FindViewById<TextView>(Resource.Id.lbUpgrade).Text = @"Sorry, the activation could not be installed." + "\r\n\r\n" + "Please try again later.";
                });
                return;
            }

            //Finish
            All_done(activity);
        }

        /// <summary>
        /// Runs on a pool thread in three steps: unzip into newDb, rewrite the OEM rows in the
        /// master database, then replace the current database file with newDb and delete both
        /// temporary files.
        /// </summary>
        private static void BackgroundOperation(string newZip, string newDb)
        {
            //Process
            //Unzip new database and move to current databases folder (eng)
            try
            {
                using (ZipStorer zip = ZipStorer.Open(newZip, FileAccess.Read))
                {
                    // Read the central directory collection
                    List<ZipStorer.ZipFileEntry> files = zip.ReadCentralDir();
                    foreach (ZipStorer.ZipFileEntry file in files)
                    {
                        // Each entry in the central directory is extracted to the same path,
                        // newDb.
                        zip.ExtractFile(file, newDb);
                    }
                    zip.Close();
                }
            }
            catch (Exception e)
            {
                DroidLogger.Instance.Error($"Error unzipping from {newZip} to {newDb} exception: {e}");
                // Rethrown after logging, so PerformBackgroundOp shows the install failure instead
                // of continuing with the OEM update.
                throw;
            }

            Task.Delay(200).Wait();

            //update talmeriamaster with new OEM id

            SCTools.UpdateMasterDB("update OEM set Live = 0");
            SCTools.UpdateMasterDB("delete from OEM where CID in (0, " + _corporateId + ")");
            // Single quotes in the name are doubled for the SQL literal: a name of A'B is written
            // as 'A''B'.
            SCTools.UpdateMasterDB("insert into OEM (CID, Name, Live) Values (" + _corporateId + ", '" + _corporate?.Replace("'", "''") + "', 1)");

            //Clean up
            File.Delete(GlobalVars.db());
            File.Copy(newDb, GlobalVars.db());
            File.Delete(newZip);
            File.Delete(newDb);
        }


        /// <summary>
        /// Turns each progress report into a 0–100 percentage. When the client reports no total (a
        /// negative value), the Content-Length header is read once, kept in _downloadBytes and
        /// reused for later reports.
        /// </summary>
        private void DownloadProgressCallback(Object sender, DownloadProgressChangedEventArgs e)
        {
            // Displays the operation identifier, and the transfer progress.
            Int64 bytesToDownload = e.TotalBytesToReceive;
            if (bytesToDownload < 0)
            {
                if (_downloadBytes < 0)
                {
                    _downloadBytes = Convert.ToInt64(((System.Net.WebClient)sender).ResponseHeaders["Content-Length"]);
                }

                bytesToDownload = _downloadBytes;
            }

            // Without a length the progress stays at 0 until the last report; the dialog is gone once
            // the screen has stopped.
            var percentageProgressValue = bytesToDownload > 0 ? (Int32)(e.BytesReceived * 100 / bytesToDownload) : 0;

            if (percentageProgressValue == 100)
            {
                // At 100 the dialog is dismissed here. The completion handler then disposes it and
                // shows the install dialog.
                _downloadProgressDialog?.Dismiss();
            }
            else if (_downloadProgressDialog != null)
            {
                _downloadProgressDialog.Progress = percentageProgressValue;
            }

            Console.WriteLine("{0}    downloaded {1} of {2} bytes. {3} % complete...",
                e.UserState, e.BytesReceived, bytesToDownload, percentageProgressValue);
        }

        /// <summary>
        /// Answers Cancel in the download prompt. Nothing was downloaded, so it only unlocks the
        /// inputs that ActivateNow or LoginButtonClicked locked.
        /// </summary>
        public static void cancelDownload(Activate activate)
        {
            activate.ReleaseInputs();
            Toast.MakeText(activate, "Cancelled.", ToastLength.Short).Show();
        }

        /// <summary>
        /// True only when there is an active network that is available and connected or connecting.
        /// No active network gives false.
        /// </summary>
        public static bool HasInternetConnection
        {
            get
            {
                var connectivityManager =
                (Android.Net.ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
                var activeConnection = connectivityManager.ActiveNetworkInfo;
                return (activeConnection != null) && activeConnection.IsAvailable &&
                activeConnection.IsConnectedOrConnecting;
            }
        }

        /// <summary>
        /// Back finishes the screen. When CHKEXP() returns true, the Expired screen is started
        /// first.
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                if (SCTools.CHKEXP())
                {
                    StartActivity(typeof(Expired));
                }
                Finish();
            }
            return base.OnKeyDown(keyCode, e);
        }
        public override void OnBackPressed()
        {
            Finish();
        }
        /// <summary>
        /// Maps the display rotation to a named orientation. The first branch covers devices whose
        /// natural orientation is portrait (rotation 0 or 180 with height greater than width, or 90
        /// or 270 with width greater than height). For example, a device at rotation 0 whose width
        /// is greater than its height falls into the second branch and gives Landscape.
        /// </summary>
        public string current_orientation()
        {
            Display display = WindowManager.DefaultDisplay;
            SurfaceOrientation rotation = display.Rotation;

            DisplayMetrics metrics = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(metrics);

            ScreenOrientation orientation;
            if ((rotation == SurfaceOrientation.Rotation0 || rotation == SurfaceOrientation.Rotation180) &&
                        metrics.HeightPixels > metrics.WidthPixels ||
                (rotation == SurfaceOrientation.Rotation90 || rotation == SurfaceOrientation.Rotation270) &&
                        metrics.WidthPixels > metrics.HeightPixels)
            {
                switch (rotation)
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
            {
                switch (rotation)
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
            return orientation.ToString();
        }
        /// <summary>
        /// The activity declares that it handles orientation changes, so a rotation lands here
        /// instead of recreating it. When no download has started, it relaunches itself and
        /// finishes so the layout is rebuilt. Once _downloading is set, it stays as it is, keeping
        /// the dialogs and download callbacks on this instance.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            if (_downloading == false)
            {
                Intent intent = new Intent(this, typeof(Activate));
                intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.BroughtToFront);
                this.StartActivity(intent);
                Finish();
            }
        }

    }
}
