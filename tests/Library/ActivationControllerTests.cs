/*
 * Tests ActivationController with one Fake object passed as all four of its constructor arguments,
 * so every call on view, service and tracker lands in one ordered Calls list. Each test gives the
 * fake a canned answer, or leaves it without one, then selects a source and uses a code or a
 * login. It then compares the recorded sequence, which fixes both which calls happen and in what
 * order. Tracked values appear as type/user/code, with - for an empty field.
 */
using System;
using System.Threading.Tasks;
using TalmeRia.App.Common.Activation;
using TalmeRia.App.Common.Interaction;
using Xunit;

namespace TalmeRia.Tests.Library
{
    public class ActivationControllerTests
    {
        /// <summary>
        /// Shared by every role of the controller, so its Calls interleave view, service and
        /// tracker calls.
        /// </summary>
        private readonly Fake _fake = new Fake();
        /// <summary>
        /// A fresh controller per test, over the same Fake.
        /// </summary>
        private ActivationController Controller() => new ActivationController(_fake, _fake, _fake, _fake);

        [Fact]
        public async Task Guards_refuse_blank_code_missing_source_and_login_on_a_code_source()
        {
            var controller = Controller();
            controller.SwitchToCode();
            controller.SwitchToLogin();

            // A blank code is refused with ArgumentNullException, before the missing source is
            // checked.
            await Assert.ThrowsAsync<ArgumentNullException>(() => controller.UseCode(" "));
            // A non-blank code with no source chosen is refused.
            await Assert.ThrowsAsync<InvalidOperationException>(() => controller.UseCode("ABC"));
            await Assert.ThrowsAsync<InvalidOperationException>(() => controller.UseLogin("anna", "pw"));
            controller.SourceSelected(Fake.CodeSource);
            // Login is also refused while a code source is selected.
            await Assert.ThrowsAsync<InvalidOperationException>(() => controller.UseLogin("anna", "pw"));
            // Across all these steps a single view call is recorded, and none of the refused uses
            // reaches the service or the trackers.
            Assert.Equal(new[] { "ShowCodeOnly" }, _fake.Calls);
        }

        [Fact]
        public async Task Load_without_answer_binds_no_sources_and_reports_no_connection()
        {
            // With Sources null, the fake gives no answer.
            _fake.Sources = null;
            await Controller().Load();

            // Load hides activation, asks for sources, binds an empty list and then reports the
            // connection error, in that order.
            Assert.Equal(new[]
            {
                "HideActivation", "GetSources", "BindSources:",
                "ReportLoginError:Unable to connect to server. Please check youre internet connection."
            }, _fake.Calls);
        }

        [Fact]
        public void Switches_follow_the_source_type_and_unknown_types_count_as_code()
        {
            var controller = Controller();
            // The third source has only TypeName set, and it is treated like a code source.
            foreach (var source in new[] { Fake.LoginSource, Fake.CodeSource, new AuthenticationSource { TypeName = "LOGIN" } })
            {
                controller.SourceSelected(source);
                controller.SwitchToCode();
                controller.SwitchToLogin();
            }

            // For a login source the three calls alternate between login and code views. For
            // either code source, every call shows code only.
            Assert.Equal(new[]
            {
                "ShowLoginWithCode", "ShowCodeWithLogin", "ShowLoginWithCode",
                "ShowCodeOnly", "ShowCodeOnly", "ShowCodeOnly",
                "ShowCodeOnly", "ShowCodeOnly", "ShowCodeOnly"
            }, _fake.Calls);
        }

        [Fact]
        public async Task Accepted_login_is_tracked_and_handed_on_while_inputs_stay_locked()
        {
            // An authorized answer carrying an activation.
            _fake.LoginAnswer = new AuthenticationResponse { IsAuthorized = true, Activation = new ActivationResponse { Filename = "sample" } };
            var controller = Controller();
            controller.SourceSelected(Fake.LoginSource);
            await controller.UseLogin("anna", "pw");

            // Login locks the inputs, tracks the attempt, calls the service, tracks success and
            // hands the activation on, with no unlock recorded.
            Assert.Equal(new[]
            {
                "ShowLoginWithCode", "Locked:True", "TrackAttempt:login/anna/-", "UseLogin:company/anna/pw",
                "TrackSuccess:login/anna/-", "Handle:sample"
            }, _fake.Calls);
        }

        [Fact]
        public async Task Refused_login_tracks_the_nested_flags_and_reports_the_message()
        {
            _fake.LoginAnswer = new AuthenticationResponse { Message = "No licence", Activation = ActivationResponse.CreateBanned() };
            var controller = Controller();
            controller.SourceSelected(Fake.LoginSource);
            await controller.UseLogin("anna", "pw");

            // The failure is tracked with the ban and not-found flags of the nested activation,
            // then the inputs unlock before the message is shown.
            Assert.Equal(new[]
            {
                "ShowLoginWithCode", "Locked:True", "TrackAttempt:login/anna/-", "UseLogin:company/anna/pw",
                "TrackFailed:login/anna/-/No licence/True/False", "Locked:False", "ReportLoginError:No licence"
            }, _fake.Calls);
        }

        [Fact]
        public async Task Login_without_answer_reports_an_unknown_error()
        {
            var controller = Controller();
            controller.SourceSelected(Fake.LoginSource);
            await controller.UseLogin("anna", "pw");

            // Index 4 is the failure entry and index 6 the report, with the unlock between them.
            Assert.Equal("TrackFailed:login/anna/-/-/-/-", _fake.Calls[4]);
            Assert.Equal("ReportLoginError:Unknown error occured, please try again", _fake.Calls[6]);
        }

        [Fact]
        public async Task Accepted_code_is_tracked_and_handed_on_from_any_source()
        {
            _fake.CodeAnswer = new ActivationResponse { Filename = "sample", CorporateId = 8 };
            var controller = Controller();
            controller.SourceSelected(Fake.LoginSource);
            await controller.UseCode("abc");

            // For a code the attempt is tracked before the lock, the reverse of the login order,
            // and a code works even from a login source.
            Assert.Equal(new[]
            {
                "ShowLoginWithCode", "TrackAttempt:code/-/abc", "Locked:True", "UseCode:abc", "TrackSuccess:code/-/abc", "Handle:sample"
            }, _fake.Calls);
        }

        [Fact]
        public async Task Code_without_answer_is_tracked_as_failed_and_handed_on_as_null()
        {
            var controller = Controller();
            controller.SourceSelected(Fake.CodeSource);
            await controller.UseCode("abc");

            // Entries 4 and 5 follow the same first four as above. The missing answer is tracked
            // with every field empty and is still handed on, as null.
            Assert.Equal(new[] { "TrackFailed:code/-/abc/-/-/-", "Handle:-" }, _fake.Calls.GetRange(4, 2));
        }

        [Fact]
        public async Task Banned_code_is_tracked_with_its_flags()
        {
            _fake.CodeAnswer = ActivationResponse.CreateBanned();
            var controller = Controller();
            controller.SourceSelected(Fake.CodeSource);
            await controller.UseCode("abc");

            // A ban answer is tracked with IsBan True and IsNotFound False, and is then handed on.
            Assert.Equal(new[] { "TrackFailed:code/-/abc/-/True/False", "Handle:ban" }, _fake.Calls.GetRange(4, 2));
        }
    }
}
