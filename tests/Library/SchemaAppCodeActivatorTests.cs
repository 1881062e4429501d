/*
 * Drives SchemaAppCodeActivator through its branches, with one Fake acting as view, context and
 * service caller. Each test sets a few Fake fields and activates a code for corporate id 8. It
 * then expects an exact call sequence, ending anywhere from going home or showing a message to
 * installing or updating. xUnit builds a new class instance per test, so _fake starts fresh in
 * each one.
 */
using System;
using System.Threading.Tasks;
using TalmeRia.App.Common.Activation;
using TalmeRia.App.Common.Activation.Schema;
using Xunit;

namespace TalmeRia.Tests.Library
{
    public class SchemaAppCodeActivatorTests
    {
        /// <summary>
        /// The default server answer carries Filename sample, which shows up as Install:sample or
        /// Update:sample.
        /// </summary>
        private readonly Fake _fake = new Fake { CodeAnswer = new ActivationResponse { Filename = "sample", CorporateId = 8 } };

        /// <summary>
        /// Returns the entire log, so any extra, missing or reordered call fails the comparison.
        /// </summary>
        private async Task<string[]> Activate(string code)
        {
            await new SchemaAppCodeActivator(_fake, _fake, _fake).Activate(new SchemaActivationAppCodeParams(AppCode.Parse(code), 8));
            return _fake.Calls.ToArray();
        }

        [Fact]
        public async Task Activated_app_with_nothing_new_goes_home_and_no_params_throw()
        {
            _fake.Activated = true;
            _fake.NewData = false;
            // An activated app with no new data neither asks for codes nor calls the server.
            Assert.Equal(new[] { "Home" }, await Activate("old1"));
            await Assert.ThrowsAsync<ArgumentNullException>(() => new SchemaAppCodeActivator(_fake, _fake, _fake).Activate(null));
        }

        [Fact]
        public async Task Invalid_code_offers_manual_activation_only()
        {
            // xxx parses as invalid, so the flow stops before GetAppCodes is called.
            Assert.Equal(new[] { "InvalidAppCode", "Manual" }, await Activate("xxx"));
        }

        [Fact]
        public async Task Offline_offers_retry_and_manual_activation()
        {
            _fake.Online = false;
            Assert.Equal(new[] { "Offline", "Retry", "Manual" }, await Activate("old1"));
        }

        [Fact]
        public async Task Offline_activated_app_with_new_data_goes_home()
        {
            _fake.Online = false;
            _fake.Activated = true;
            Assert.Equal(new[] { "Offline", "Home" }, await Activate("old1"));
        }

        [Fact]
        public async Task Unreachable_codes_offer_retry_and_manual_activation()
        {
            _fake.Codes = null;
            // A null AppCodes from the context is reported the same way as a server that cannot be
            // reached.
            Assert.Equal(new[] { "GetAppCodes:8", "Unreachable", "Retry", "Manual" }, await Activate("old1"));
        }

        [Fact]
        public async Task Unreachable_server_offers_retry_and_manual_activation()
        {
            _fake.CodeAnswer = null;
            // Although old1 was given, the server is called with the new code, printed upper case
            // as NEW2.
            Assert.Equal(new[] { "GetAppCodes:8", "UseCode:NEW2", "Unreachable", "Retry", "Manual" }, await Activate("old1"));
        }

        [Fact]
        public async Task Old_or_new_code_in_any_case_activates_with_the_new_code()
        {
            Assert.Equal(new[] { "GetAppCodes:8", "UseCode:NEW2", "Install:sample" }, await Activate("OLD1"));
            _fake.Calls.Clear();
            Assert.Equal(new[] { "GetAppCodes:8", "UseCode:NEW2", "Install:sample" }, await Activate("new2"));
        }

        [Fact]
        public async Task Unknown_code_counts_an_attempt_below_the_limit()
        {
            // other matches neither OLD1 nor NEW2, so UseCode is skipped and Attempts goes from 0
            // to 1, below Limit 10.
            Assert.Equal(new[] { "GetAppCodes:8", "Attempt:1", "NotFound", "Manual" }, await Activate("other"));
        }

        [Fact]
        public async Task Not_found_at_the_limit_shows_the_limit_message()
        {
            // The bump takes Attempts from 9 to 10, which equals Limit, so the limit message
            // replaces NotFound and Manual is not offered.
            _fake.Attempts = 9;
            _fake.CodeAnswer = ActivationResponse.CreateNotFound();
            Assert.Equal(new[] { "GetAppCodes:8", "UseCode:NEW2", "Attempt:10", "AttemptLimit" }, await Activate("old1"));
        }

        [Fact]
        public async Task Ban_expires_the_app()
        {
            _fake.CodeAnswer = ActivationResponse.CreateBanned();
            // The app is expired before the Banned message is shown.
            Assert.Equal(new[] { "GetAppCodes:8", "UseCode:NEW2", "ForceExpire", "Banned" }, await Activate("old1"));
        }

        [Fact]
        public async Task Activated_app_with_new_data_is_updated()
        {
            _fake.Activated = true;
            // Being activated with new data turns a successful answer into Update instead of
            // Install.
            Assert.Equal(new[] { "GetAppCodes:8", "UseCode:NEW2", "Update:sample" }, await Activate("new2"));
        }
    }
}
