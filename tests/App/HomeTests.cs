/*
 * Checks the start screen before and after activation, expiry handling both at start and on the
 * catalogue screens, activation through a link, and the two social web screens. It uses the same
 * scripted driver and direct database edits as the other app tests.
 */
using System;
using System.Linq;
using Microsoft.AppCenter.Analytics;
using SpecDroid;
using Xunit;

namespace TalmeRia.Tests.App
{
    /// <summary>Start, expiry, link activation, the hub button, the social screens.</summary>
    public class HomeTests : AppTest
    {
        [Fact]
        public void FirstRun_InstallsTheBundledDatabasesOnce_AndAsksForActivation()
        {
            var home = D.Start();
            Assert.Contains("[szVersion] Please enter a valid activation code below:\n[szActivate] <Activate>\n", home);
            Assert.Contains("-- toast: Please activate!", home);
            // Before activation, none of these controls and no dialog may appear.
            foreach (var hidden in new[] { "szSearch", "szSettings", "szLibrary", "szMELVALIN", "szExpires", "szMetrics", "-- dialog" })
                Assert.DoesNotContain(hidden, home);
            // The master OEM table holds only the placeholder row, with its last column set to 1.
            Assert.Equal("0,Not activated,1", Rows(SCTools.dtMaster("select * from OEM")));
            Assert.StartsWith("Android_", User("Platform"));
            Assert.NotEqual("", User("Device_ID"));

            // A second start must keep the user data, so the bundled databases are installed only
            // on first run.
            SCTools.UpdateDB("update UserSettings set Views = 7");
            D.Start();
            Assert.Equal("7", User("Views"));
        }

        [Fact]
        public void Home_ShowsTheSubscription_AndItsHubButtonReportsTheMissingHubApp()
        {
            var home = StartSample();
            Assert.Contains("[szVersion] Sample Corp Edition | Data V.2.1 | App V.1.0\n", home);
            Assert.Contains("[szExpires] Expires " + new DateTime(2099, 12, 31).ToLongDateString() + "\n[szMetrics] Views: 0 | File views: 0\n", home);
            Assert.Contains("[szSearch] <Search>\n[szSettings] <Settings>\n[szMELVALIN] <MELVALIN Hub>\n", home);
            // The Library button stays hidden while nothing is saved.
            Assert.DoesNotContain("szLibrary", home);
            // The sample subscription has CID 8, which the expiry tests expect to be removed.
            Assert.Equal(8, MainScreen.CID);

            Assert.Contains("-- toast: MELVALIN Hub app not found", D.Do("tap szMELVALIN"));
            // Export on a catalogue screen runs the same missing-app check as the hub button.
            Assert.Contains("-- toast: MELVALIN Hub app not found", Go("tap szSearch", "pick listView1 0", "tap buttonExport"));
        }

        [Fact]
        public void Expired_WipesTheSubscription_AndSubscribeOpensActivate()
        {
            InstallSample();
            SCTools.UpdateDB("update UserSettings set Expires = 40000");
            Assert.Contains("== TalmeRia (Expired) ==", D.Start());
            Killed("8");
            // Only the placeholder row remains, and its last column is now 0.
            Assert.Equal("0,Not activated,0", Rows(SCTools.dtMaster("select * from OEM")));
            Assert.Contains("== Activate (Activate) ==", D.Do("tap SubscribeButton"));
        }

        /// <summary>On the way to Specs, each catalogue screen that checks it sends an expired user to Expired as it opens.</summary>
        [Theory]
        [InlineData(0)] [InlineData(1)] [InlineData(2)] [InlineData(4)] [InlineData(5)] [InlineData(6)]
        public void Expiry_IsCheckedByEachCatalogueScreen_AndBackFromExpiredOpensActivate(int step)
        {
            StartSample();
            // Walks up to the screen for the given step without opening it.
            Go(ToSpecs().Take(step).ToArray());
            SCTools.UpdateDB("update UserSettings set Expires = 40000");
            Assert.Contains("(Expired) ==", D.Do(ToSpecs()[step]));
            Killed("8");
            Assert.Contains("== Activate (Activate) ==", D.Do("back"));
        }

        [Fact]
        public void LinkActivation_IsTracked_AndOpensActivateWithItsCode()
        {
            var events = Analytics.Events.Count;
            // The link carries a CID and a code. Starting with it tracks one UrlSchemaActivation
            // event and keeps the code in ac_code.
            var screen = D.Start("talmeria.direct://8/ABC123");
            Assert.Contains("-- toast: Corporate activation...", screen);
            Assert.Contains("== Activate (Activate) ==", screen);
            Assert.Equal("ABC123", MainScreen.ac_code);
            var tracked = Analytics.Events.Skip(events).Single(e => e.Name == "UrlSchemaActivation").Properties;
            Assert.Equal("8/ABC123", tracked["AC"] + "/" + tracked["Code"]);
            // Choosing item 1 in the corporate selector puts the code from the link into the text
            // box.
            Assert.Contains("[activate_tb1] edit: \"ABC123\"", D.Do("pick activate_corporateSelect 1"));
        }

        [Fact]
        public void SocialScreens_LoadTheirPages()
        {
            D.Start();
            Assert.Contains("[FacebookWebView] web: http://www.facebook.com/pages/example-page/000000000000", D.Do("start Facebook"));
            Assert.Contains("[TwitterWebView] web: http://www.twitter.com/example", D.Do("start Twitter"));
        }
    }
}
