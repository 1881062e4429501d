/*
 * These tests drive the Activate screen with device commands and check the printed screen text,
 * toasts, dialogs and the database. Answer skips the network call: it hands a made-up
 * ActivationResponse straight to Activate's private handler on the current activity. Each test
 * starts the device afresh, because the base class clears storage and the app's statics before
 * each test and fails it in Dispose if the app crashed. UnsizedHost swaps the download address for
 * one of its own, which sends half a file and then either waits on Gate or resets the connection.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using SpecDroid;
using TalmeRia.App.Common.Activation;
using Xunit;

namespace TalmeRia.Tests.App
{
    /// <summary>Activation by code and by login, the install of an accepted activation, ban, no network.</summary>
    public class ActivationTests : AppTest
    {
        [Fact]
        public void Code_NotFoundIsCountedAndFreesTheInputs_AndTheTenthAttemptClosesThePanels()
        {
            D.Start();
            // Spinner row 1 is Activation code, which shows the code box activate_tb1.
            var screen = Go("tap szActivate", "pick activate_corporateSelect 1", "type activate_tb1 WRONG1");
            Assert.Contains("[activate_corporateSelect] spinner: Please select | (x) Activation code | Company login\n[activate_tb1] edit: \"WRONG1\"", screen);
            screen = D.Do("tap activate");
            Assert.Contains("-- toast: Activation Code Not Valid.", screen);
            Assert.DoesNotContain("(disabled)", screen);
            // UA counts failed attempts, so one wrong code leaves it at 1.
            Assert.Equal("1", User("UA"));

            // Setting UA to 9 makes the next wrong code the tenth: UA goes 9 → 10, lbUpgrade shows
            // the limit and the code box is gone.
            SCTools.UpdateDB("update UserSettings set UA = 9");
            screen = D.Do("tap activate");
            Assert.Contains("[lbUpgrade] Maximum number of upgrade attempts reached", screen);
            Assert.DoesNotContain("activate_tb1", screen);
            Assert.Equal("10", User("UA"));
        }

        [Fact]
        public void Login_ChecksBothFields_ThenShowsTheServersRefusalAndFreesTheInputs()
        {
            D.Start();
            // Row 2, Company login, swaps the code box for username and password fields.
            var screen = Go("tap szActivate", "pick activate_corporateSelect 2");
            Assert.Contains("[activate_usernameTextBox] edit: \"\" (Username)", screen);
            Assert.DoesNotContain("activate_tb1", screen);
            Assert.Contains("-- toast: Please enter your username", D.Do("tap activate_loginButton"));
            // Go returns only the last screen, and the device prints each toast once, so only the
            // password toast can appear here.
            Assert.Contains("-- toast: Please enter your password", Go("type activate_usernameTextBox ann", "tap activate_loginButton"));
            screen = Go("type activate_passwordTextBox secret", "tap activate_loginButton");
            Assert.Contains("-- toast: Login refused: this server grants no activation.", screen);
            Assert.DoesNotContain("(disabled)", screen);
        }

        [Fact]
        public void Accepted_DownloadsTheVaultAfterAsking_InstallsItAndReturnsHomeActivated()
        {
            D.Start();
            D.Do("tap szActivate");
            // Filename sample names apps/vault/sample.zip beside the tests, and CorporateId 8
            // becomes the installed database's file name.
            Answer(new ActivationResponse { Filename = "sample", Version = "2.1", Corporate = "Sample Corp", CorporateId = 8 });
            // The dialog prints the size through SCTools.Filesize, so the expected text is built
            // from the zip's real length.
            var size = SCTools.Filesize(new FileInfo(Output + "apps/vault/sample.zip").Length);
            Assert.Contains("-- dialog: Corporate Activation: Activate now?  (" + size + ") [Cancel] [OK]", D.Screen());

            var home = D.Do("ok");
            Assert.Contains("== TalmeRia (MainScreen) ==\n[szVersion] Sample Corp Edition | Data V.2.1 | App V.1.0\n", home);
            Assert.Contains("-- toast: Activation complete.", home);
            Assert.Equal("8,Sample Corp,1", Rows(SCTools.dtMaster("select * from OEM")));
            // Sorted file names in Config: the vault as 8, then eng and master.
            Assert.Equal(new[] { "8", "eng", "master" }, Directory.GetFiles(Config).Select(Path.GetFileName).OrderBy(f => f));
            Assert.Equal("8", User("CID"));
        }

        [Fact]
        public void Accepted_WithoutALength_InstallsEvenWhenActivateIsLeftDuringTheDownload()
        {
            // using var restores GlobalVars.downloads at the end; Reset closes Gate so the host
            // holds back the second half.
            using var host = new UnsizedHost();
            host.Gate.Reset();
            D.Start();
            D.Do("tap szActivate");
            Answer(new ActivationResponse { Filename = "sample", Version = "2.1", Corporate = "Sample Corp", CorporateId = 8 });
            // The host sends no length, so the dialog shows 0 B.
            Assert.Contains("-- dialog: Corporate Activation: Activate now?  (0 B) [Cancel] [OK]", D.Screen());
            // OK, then another screen over Activate while the download waits for its second half.
            Host.Run(() =>
            {
                ((AlertDialog)Host.CurrentDialog).Press(AlertDialog.ButtonPositive);
                // Inside the same Host.Run as the press, so another screen covers Activate while
                // the download is still held at Gate.
                Application.Context.StartActivity(new Intent(Application.Context, typeof(Facebook)));
            });

            // Opening Gate lets the rest through; the loop polls for up to 10 seconds and, on
            // timeout, fails with the current screen as its message.
            host.Gate.Set();
            for (var deadline = DateTime.UtcNow.AddSeconds(10); !D.Screen().Contains("Sample Corp Edition"); Thread.Sleep(50))
                Assert.True(DateTime.UtcNow < deadline, D.Screen());
            Assert.Equal("8", User("CID"));
        }

        [Fact]
        public void Accepted_ABrokenDownloadOrACorruptVault_InstallsNothingAndSaysSo()
        {
            // Broken makes the host reset the connection after half the file.
            using (new UnsizedHost { Broken = true })
            {
                D.Start();
                D.Do("tap szActivate");
                Answer(new ActivationResponse { Filename = "sample", Version = "2.1", Corporate = "Sample Corp", CorporateId = 8 });
                Assert.Contains("[lbUpgrade] Sorry, the server is currently unavailable.", D.Do("ok"));
            }
            var corrupt = Output + "apps/vault/corrupt.zip";
            // Plain text, so unpacking it as a zip fails.
            File.WriteAllText(corrupt, "not a zip archive");
            try
            {
                D.Start();
                D.Do("tap szActivate");
                Answer(new ActivationResponse { Filename = "corrupt", Version = "2.1", Corporate = "Sample Corp", CorporateId = 8 });
                var screen = D.Do("ok");
                Assert.Contains("[lbUpgrade] Sorry, the activation could not be installed.", screen);
                Assert.DoesNotContain("-- dialog", screen);
            }
            finally { File.Delete(corrupt); }
            // Both failures leave OEM with its CID 0 row and UserSettings.CID at 0.
            Assert.Equal("0", Rows(SCTools.dtMaster("select CID from OEM")));
            Assert.Equal("0", User("CID"));
        }

        [Fact]
        public void Ban_ExpiresTheApp()
        {
            D.Start();
            D.Do("tap szActivate");
            // A ban answer marks the app expired, as CHKEXP shows.
            Answer(new ActivationResponse { Filename = "ban" });
            Assert.True(SCTools.CHKEXP());
            // Going back lands on the Expired screen.
            Assert.Contains("== TalmeRia (Expired) ==", D.Do("back"));
            // Killed polls until the eng database and the live OEM row are gone.
            Killed("eng");
        }

        [Fact]
        public void Activate_WithoutNetwork_ShowsNoConnection()
        {
            D.Start();
            // Set before the tap, so Activate finds no network when it opens.
            Host.Online = false;
            var screen = D.Do("tap szActivate");
            Assert.Contains("No internet connection. Please connect and try again.", screen);
            Assert.DoesNotContain("activate_corporateSelect", screen);
        }
    }
}
