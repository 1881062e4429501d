// Example of the shared library: the caller's part (console views and an app context) around
// ActivationController and SchemaAppCodeActivator, against the activation server given by its URL.
// Run: dotnet run --project TalmeRia.App.Common/Example -- http://127.0.0.1:8080
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalmeRia.App.Common;
using TalmeRia.App.Common.Activation;
using TalmeRia.App.Common.Activation.Schema;
using TalmeRia.App.Common.Interaction;
using TalmeRia.App.Common.Net;

namespace TalmeRia.Example
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            // Exactly one argument, the server's base URL, is accepted; any other count prints the
            // usage line and exits with 2, while a full run exits with 0.
            if (args.Length != 1)
            {
                Console.WriteLine("usage: Example ACTIVATION_SERVER_URL (e.g. http://127.0.0.1:8080)");
                return 2;
            }
            var caller = new ActivationServiceCaller(new ConsoleLogger(), new WebClient(args[0].TrimEnd('/')));
            var view = new ConsoleActivationView();
            var controller = new ActivationController(view, caller, new ConsoleResponseHandler());

            Console.WriteLine("== Activate: load the sources");
            await controller.Load();
            // Only BindSources fills view.Sources, so this loop sees sources only once Load has
            // led to that call; otherwise the list is empty and no source is tried.
            foreach (var source in view.Sources)
            {
                Console.WriteLine($"== Activate: choose \"{source.Name}\"");
                controller.SourceSelected(source);
                // Login-type sources are tried with the fixed login and every other type with the
                // fixed code, each right after SourceSelected for that source.
                if (source.Type == AuthenticationSourceType.Login)
                {
                    Console.WriteLine("== Activate: use login anna / secret");
                    await controller.UseLogin("anna", "secret");
                }
                else
                {
                    Console.WriteLine("== Activate: use code ABC123");
                    await controller.UseCode("ABC123");
                }
            }

            Console.WriteLine("== Link code: last month's code LASTMONTH");
            var activator = new SchemaAppCodeActivator(new ConsoleContext(), new ConsoleSchemaView(), caller);
            // The parsed code and the 8 are handed to Activate as they are. ConsoleContext
            // supplies LASTMONTH as the old code and THISMONTH as the new one, whatever corporate
            // id is asked for.
            await activator.Activate(new SchemaActivationAppCodeParams(AppCode.Parse("lastmonth"), 8));
            return 0;
        }
    }

    public class ConsoleActivationView : IActivationView
    {
        /// <summary>
        /// Replaced, not appended to, by each BindSources call.
        /// </summary>
        public List<AuthenticationSource> Sources = new List<AuthenticationSource>();

        public void HideActivation() => Say("activation panel hidden");
        public void BindSources(IEnumerable<AuthenticationSource> sources)
        {
            Sources = sources.ToList();
            // Each source prints as "Name (TypeName)", with ", Authorizer" added inside the
            // brackets when Authorizer is not null; e.g. Staff, Login and Central give "Staff
            // (Login, Central)".
            Say("sources: " + string.Join(", ", Sources.Select(s => $"{s.Name} ({s.TypeName}{(s.Authorizer == null ? "" : ", " + s.Authorizer)})")));
        }
        public void ShowCodeOnly() => Say("show the code panel");
        public void ShowCodeWithLogin() => Say("show the code panel, login on offer");
        public void ShowLoginWithCode() => Say("show the login panel, code on offer");
        public void ReportLoginError(string message) => Say("error: " + message);
        public void SetActivationLocked(bool isLocked) => Say(isLocked ? "inputs locked" : "inputs unlocked");

        private static void Say(string text) => Console.WriteLine("  [view] " + text);
    }

    public class ConsoleResponseHandler : IActivationResponseHandler
    {
        public Task HandleActivationResponse(ActivationResponse response)
        {
            // The checks run in order: null, not found, ban, then accepted. An answer flagged both
            // not found and banned is therefore reported as not found.
            Console.WriteLine(response == null ? "  [handler] no answer from the server"
                : response.IsNotFound ? "  [handler] code refused: not found (\"nf\")"
                : response.IsBan ? "  [handler] banned"
                : $"  [handler] accepted: install {response.Filename} {response.Version} for {response.Corporate}");
            // Nothing is awaited, so an already completed task is returned.
            return Task.CompletedTask;
        }
    }

    public class ConsoleSchemaView : ISchemaActivationView
    {
        public void DisplayOfflineMessage() => Say("offline");
        public void DisplayInvalidAppCodeMessage() => Say("the app code is not valid");
        public void DisplayBannedMessage() => Say("banned");
        public void DisplayNotFoundMessage() => Say("the code was not found");
        public void DisplayAttemptLimitBreachedMessage() => Say("maximum number of attempts reached");
        public void DisplayAppCodeNotFoundMessage() => Say("app code not found");
        public void DisplayUnableToContactServerMessage() => Say("unable to contact the server");
        public void EnableRetry() => Say("retry offered");
        public void EnableManualActivation() => Say("manual activation offered");
        public void GoToHome() => Say("go home");
        public void Install(ActivationResponse activationResponse) => Say("install " + activationResponse.Filename);
        public void Update(ActivationResponse activationResponse) => Say("update " + activationResponse.Filename);

        private static void Say(string text) => Console.WriteLine("  [link view] " + text);
    }

    /// <summary>A fresh, online app; this month's and last month's codes as the app would hold them.</summary>
    public class ConsoleContext : IActivationContext
    {
        private int _attempts;

        /// <summary>
        /// Fixed answers: never activated, always online, and new data always available.
        /// </summary>
        public bool IsActivated => false;
        public bool IsOnline => true;
        public AppCodes GetAppCodes(int corporateId) =>
            new AppCodes { Old = AppCode.Parse("LASTMONTH"), New = AppCode.Parse("THISMONTH") };
        public void ForceExpire() => Console.WriteLine("  [context] expired");
        /// <summary>
        /// Pre-increment, so the first call prints attempt 1; after the tenth call
        /// HasUpgradeLimitBeenReached turns true, since it tests _attempts &gt;= 10.
        /// </summary>
        public void BumpUpgradeAttemptUp() => Console.WriteLine($"  [context] attempt {++_attempts}");
        public bool HasUpgradeLimitBeenReached() => _attempts >= 10;
        public bool IsNewDataAvailable() => true;
    }

    public class ConsoleLogger : ILogger
    {
        public void Info(string message) => Console.WriteLine("  [log] " + message);
        /// <summary>
        /// Warn and Error keep only the text before the first newline, e.g. "timeout\nstack..."
        /// prints "timeout"; Info prints the whole message.
        /// </summary>
        public void Warn(string message) => Console.WriteLine("  [log] warning: " + message.Split('\n')[0]);
        public void Error(string message) => Console.WriteLine("  [log] error: " + message.Split('\n')[0]);
    }
}
