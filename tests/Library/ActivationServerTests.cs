/*
 * Runs the library's activation classes against the server at Fake.ServerUrl and against the
 * Analytics event list. The caller is built over a WebClient for that address. The controller, the
 * link-code activator and the trackers are then checked through their recorded Fake calls and the
 * analytics events they add, counted from a start index.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using TalmeRia.App.Common.Activation;
using TalmeRia.App.Common.Activation.Schema;
using TalmeRia.App.Common.Interaction;
using TalmeRia.App.Common.Net;
using TalmeRia.App.Common.Tracking;
using Xunit;

namespace TalmeRia.Tests.Library
{
    /// <summary>The library's caller, controller, link-code upgrade and trackers, against the activation server stand-in where there is a server.</summary>
    public class ActivationServerTests
    {
        /// <summary>
        /// The Fake serves as the caller's log, and the WebClient targets the server address.
        /// </summary>
        private static ActivationServiceCaller Caller(Fake log) => new ActivationServiceCaller(log, new WebClient(Fake.ServerUrl.Value));

        [Fact]
        public async Task Caller_lists_sources_and_is_refused_code_and_login()
        {
            var caller = Caller(new Fake());

            var sources = (await caller.GetAuthenticationSources()).ToList();
            // Each source is shown as name/type/authorizer, and the code source has an empty
            // authorizer.
            Assert.Equal(new[] { "Activation code/Code/", "Company login/Login/company" },
                sources.Select(s => $"{s.Name}/{s.Type}/{s.Authorizer}"));
            var code = await caller.UseCode("ABC123");
            // This server does not know the code, so it answers not found.
            Assert.True(code.IsNotFound);
            var login = await caller.UseLogin("company", "anna", "secret");
            Assert.False(login.IsAuthorized);
            Assert.Equal("refused", login.Status);
            // A refusal must still carry a non-empty message.
            Assert.False(string.IsNullOrEmpty(login.Message));
        }

        [Fact]
        public async Task Controller_loads_chooses_and_tracks_refused_code_and_login()
        {
            var view = new Fake();
            // The same Fake serves as view and as the third argument, so its Calls show both.
            var controller = new ActivationController(view, Caller(view), view);
            var start = Analytics.Events.Count;

            await controller.Load();
            controller.SourceSelected(Fake.CodeSource);
            await controller.UseCode("XYZ789");
            controller.SourceSelected(Fake.LoginSource);
            await controller.UseLogin("bert", "pw");

            // The code ends in Handle with no unlock recorded. The refused login unlocks before
            // the server's message is reported.
            Assert.Equal(new[]
            {
                "HideActivation", "BindSources:Activation code,Company login", "ShowCodeOnly", "Locked:True", "Handle:nf",
                "ShowLoginWithCode", "Locked:True", "Locked:False", "ReportLoginError:Login refused: this server grants no activation."
            }, view.Calls);
            // Each use adds an attempt and a failure event, with an empty username for the code
            // and an empty code for the login.
            Assert.Equal(new[]
            {
                "AttemptingActivation:code//XYZ789", "FailedActivation:code//XYZ789", "AttemptingActivation:login/bert/", "FailedActivation:login/bert/"
            }, Analytics.Events.Skip(start).Select(e => $"{e.Name}:{e.Properties["ActivationType"]}/{e.Properties["Username"]}/{e.Properties["Code"]}"));
            // Start + 1 is the code failure, which carries IsNotFound True.
            Assert.Equal("True", Analytics.Events[start + 1].Properties["IsNotFound"]);
        }

        [Fact]
        public async Task Link_code_upgrade_is_refused_by_the_server_as_not_found()
        {
            var fake = new Fake();
            // The old link code for CID 8 is parsed, the app codes are fetched and one attempt is
            // made. The not-found answer ends in manual entry.
            await new SchemaAppCodeActivator(fake, fake, Caller(fake)).Activate(new SchemaActivationAppCodeParams(AppCode.Parse("old1"), 8));

            Assert.Equal(new[] { "GetAppCodes:8", "Attempt:1", "NotFound", "Manual" }, fake.Calls);
        }

        [Fact]
        public void Trackers_send_their_events_to_analytics()
        {
            var start = Analytics.Events.Count;
            var activity = new ActivityTracker();
            activity.RegionSelected(1, "Europe");
            activity.FamilySelected(2, "Loaders");
            activity.RangeSelected(3, "Compact");
            activity.SubRangeSelected(4, "Mini");
            activity.ManufacturerSelected(5, "Maker");
            activity.MachineSelected(6, "M-100");
            var activation = new ActivationTracker();
            activation.TrackAttemptingActivation("login", "anna");
            activation.TrackSuccessfulActivation("code", code: "ABC");
            activation.TrackFailedActivation("code", code: "ABC", isBan: true, isNotFound: false);

            // Each tracker method adds one event, with its arguments as properties in a fixed
            // order. Values that are not given appear empty.
            Assert.Equal(new[]
            {
                "RegionSelected:RegionId=1,RegionName=Europe", "FamilySelected:FamilyId=2,FamilyName=Loaders",
                "RangeSelected:RangeId=3,RangeName=Compact", "SubRangeSelected:SubRangeId=4,SubRangeName=Mini",
                "ManufacturerSelected:ManufacturerId=5,ManufacturerName=Maker", "MachineSelected:MachineId=6,ModelName=M-100",
                "AttemptingActivation:ActivationType=login,Username=anna,Code=",
                "SuccessfulActivation:ActivationType=code,Username=,Code=ABC",
                "FailedActivation:ActivationType=code,Username=,Code=ABC,Message=,IsBan=True,IsNotFound=False"
            }, Analytics.Events.Skip(start).Select(e => e.Name + ":" + string.Join(",", e.Properties.Select(p => $"{p.Key}={p.Value}"))));
        }
    }
}
