/*
 * Provides one test double for every collaborator of the activation code: views, response handler,
 * context, service caller, tracker and logger. Each interface call appends a short string to
 * Calls, usually the member name plus its arguments, so a test can compare the whole ordered
 * sequence of calls. The answers come from public fields that a test sets before acting, such as
 * CodeAnswer, Codes, Online and Attempts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalmeRia.App.Common;
using TalmeRia.App.Common.Activation;
using TalmeRia.App.Common.Activation.Schema;
using TalmeRia.App.Common.Interaction;
using TalmeRia.App.Common.Tracking;

// Analytics.Events of the AppCenter stand-in is one static list, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TalmeRia.Tests.Library
{
    /// <summary>One fake of the library's interfaces: each call is written to Calls, answers are set by the test.</summary>
    public class Fake : IActivationView, IActivationResponseHandler, ISchemaActivationView, IActivationContext,
        IActivationServiceCaller, IActivationTracker, ILogger
    {
        /// <summary>
        /// These two sources give the names that appear in BindSources entries; only LoginSource
        /// carries an Authorizer.
        /// </summary>
        public static readonly AuthenticationSource CodeSource = new AuthenticationSource { Name = "Activation code", TypeName = "code" };
        public static readonly AuthenticationSource LoginSource = new AuthenticationSource { Name = "Company login", TypeName = "login", Authorizer = "company" };

        public readonly List<string> Calls = new List<string>();
        /// <summary>
        /// Default result of GetAuthenticationSources; a test can replace it or set it to null.
        /// </summary>
        public AuthenticationSource[] Sources = { CodeSource, LoginSource };
        /// <summary>
        /// Returned unchanged by UseCode and null unless a test sets it, so an unset answer reaches
        /// the caller as null.
        /// </summary>
        public ActivationResponse CodeAnswer;
        public AuthenticationResponse LoginAnswer;
        /// <summary>
        /// These feed IsActivated, IsOnline and IsNewDataAvailable; the defaults describe an
        /// online, not yet activated app with new data available.
        /// </summary>
        public bool Activated, Online = true, NewData = true;
        /// <summary>
        /// Returned by GetAppCodes whatever corporate id is asked for; setting it to null makes
        /// that call return null.
        /// </summary>
        public AppCodes Codes = new AppCodes { Old = AppCode.Parse("old1"), New = AppCode.Parse("new2") };
        /// <summary>
        /// Attempts counts BumpUpgradeAttemptUp calls and HasUpgradeLimitBeenReached compares it
        /// with Limit: starting from 9 with Limit 10, one bump logs Attempt:10 and the limit counts
        /// as reached.
        /// </summary>
        public int Attempts, Limit = 10;

        private void Log(string call) => Calls.Add(call);
        /// <summary>
        /// Writes null as a dash so optional arguments stay visible in log entries, e.g.
        /// TrackAttempt:code/-/ABC when no username is given.
        /// </summary>
        private static string Text(object value) => value?.ToString() ?? "-";

        // IActivationView
        public void HideActivation() => Log("HideActivation");
        /// <summary>
        /// Only the Name of each source is logged, comma-joined in the given order, e.g.
        /// BindSources:Activation code,Company login.
        /// </summary>
        public void BindSources(IEnumerable<AuthenticationSource> sources) => Log("BindSources:" + string.Join(",", sources.Select(s => s.Name)));
        public void ShowCodeOnly() => Log("ShowCodeOnly");
        public void ShowCodeWithLogin() => Log("ShowCodeWithLogin");
        public void ShowLoginWithCode() => Log("ShowLoginWithCode");
        public void ReportLoginError(string message) => Log("ReportLoginError:" + message);
        /// <summary>
        /// The bool prints as True or False, giving Locked:True or Locked:False.
        /// </summary>
        public void SetActivationLocked(bool isLocked) => Log("Locked:" + isLocked);

        // IActivationResponseHandler
        public Task HandleActivationResponse(ActivationResponse response)
        {
            // Goes through Text because the response may be null, which logs Handle:-.
            Log("Handle:" + Text(response?.Filename));
            return Task.CompletedTask;
        }

        // ISchemaActivationView
        public void DisplayOfflineMessage() => Log("Offline");
        public void DisplayInvalidAppCodeMessage() => Log("InvalidAppCode");
        public void DisplayBannedMessage() => Log("Banned");
        public void DisplayNotFoundMessage() => Log("NotFound");
        public void DisplayAttemptLimitBreachedMessage() => Log("AttemptLimit");
        public void DisplayAppCodeNotFoundMessage() => Log("AppCodeNotFound");
        public void DisplayUnableToContactServerMessage() => Log("Unreachable");
        public void EnableRetry() => Log("Retry");
        public void EnableManualActivation() => Log("Manual");
        public void GoToHome() => Log("Home");
        public void Install(ActivationResponse activationResponse) => Log("Install:" + activationResponse.Filename);
        public void Update(ActivationResponse activationResponse) => Log("Update:" + activationResponse.Filename);

        // IActivationContext
        public bool IsActivated => Activated;
        public bool IsOnline => Online;
        /// <summary>
        /// Logs the requested id so tests can check it, e.g. GetAppCodes:8.
        /// </summary>
        public AppCodes GetAppCodes(int corporateId) { Log("GetAppCodes:" + corporateId); return Codes; }
        public void ForceExpire() => Log("ForceExpire");
        /// <summary>
        /// Pre-increments, so the logged number is the count after this call: the first bump logs
        /// Attempt:1.
        /// </summary>
        public void BumpUpgradeAttemptUp() => Log("Attempt:" + ++Attempts);
        public bool HasUpgradeLimitBeenReached() => Attempts >= Limit;
        public bool IsNewDataAvailable() => NewData;

        // IActivationServiceCaller
        public Task<IEnumerable<AuthenticationSource>> GetAuthenticationSources() { Log("GetSources"); return Task.FromResult<IEnumerable<AuthenticationSource>>(Sources); }
        /// <summary>
        /// Logs the code exactly as passed, so a test sees the casing the caller chose, e.g.
        /// UseCode:NEW2.
        /// </summary>
        public Task<ActivationResponse> UseCode(string code) { Log("UseCode:" + code); return Task.FromResult(CodeAnswer); }
        public Task<AuthenticationResponse> UseLogin(string authorizer, string username, string password)
        {
            Log($"UseLogin:{authorizer}/{username}/{password}");
            return Task.FromResult(LoginAnswer);
        }

        // IActivationTracker
        public void TrackAttemptingActivation(string type, string username = null, string code = null) => Log($"TrackAttempt:{type}/{Text(username)}/{Text(code)}");
        /// <summary>
        /// Nullable flags print as True or False, or as a dash when not given.
        /// </summary>
        public void TrackFailedActivation(string type, string username = null, string code = null, string message = null, bool? isBan = null, bool? isNotFound = null) =>
            Log($"TrackFailed:{type}/{Text(username)}/{Text(code)}/{Text(message)}/{Text(isBan)}/{Text(isNotFound)}");
        public void TrackSuccessfulActivation(string type, string username = null, string code = null) => Log($"TrackSuccess:{type}/{Text(username)}/{Text(code)}");

        // ILogger
        public void Info(string message) => Log("Info");
        public void Warn(string message) => Log("Warn");
        public void Error(string message) => Log("Error");

        /// <summary>The activation server stand-in, started once in this process on a free port.</summary>
        public static readonly Lazy<string> ServerUrl = new Lazy<string>(() =>
            "http://127.0.0.1:" + new ActivationServer.Server(AppDomain.CurrentDomain.BaseDirectory).Start(0));
    }
}
