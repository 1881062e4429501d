/*
 * Covers the media library, the Media screen, Settings and the subscription list. Each test seeds
 * files into the library folder and rows into Saved_Media or UserSettings directly, then checks
 * the screen text, the viewer hand-off and the rows left behind. Nothing is downloaded here: the
 * Media helper names the bundled source file that is copied and measured.
 */
using System.IO;
using SpecDroid;
using Xunit;

namespace TalmeRia.Tests.App
{
    /// <summary>The library, media, settings and subscriptions.</summary>
    public class MediaSettingsTests : AppTest
    {
        /// <summary>
        /// Path of a bundled media file, used both as the copy source and as the source of expected
        /// sizes.
        /// </summary>
        static string Media(string name) => Output + "apps/media/" + name;

        [Fact]
        public void Library_ListsSortedMedia_OpensPdfOrMedia_AndDeletesOnLongPress()
        {
            InstallSample();
            // Two files are copied in, but notes.txt gets only a Saved_Media row and no file.
            foreach (var name in new[] { "AX210_brochure.pdf", "AX210_front.png" }) File.Copy(Media(name), Path.Combine(Pdf, name));
            var png = SCTools.Filesize(new FileInfo(Media("AX210_front.png")).Length);
            SCTools.UpdateDB("insert into Saved_Media values ('notes.txt', 2048, 4, 0), ('AX210_front.png', " + new FileInfo(Media("AX210_front.png")).Length
                + ", 1, 2), ('AX210_brochure.pdf', " + new FileInfo(Media("AX210_brochure.pdf")).Length + ", 1, 1)");
            Assert.Contains("[szLibrary] <Library>", D.Start());
            // Rows are sorted by the last two columns, (1,1) then (1,2) then (4,0), and not in
            // insert order. The 2048-byte row reads as 2 KB.
            Assert.Contains("[listView1] list:\n" + List("Arden Works AX 210 Brochure (598 B pdf)", "Arden Works AX 210 Front view (" + png + " png)",
                "Borealis Machines BW 150 (2 KB txt)"), D.Do("tap szLibrary"));

            // A PDF goes to an external viewer through the file provider, while the image opens
            // the Media screen. Each pick stores Filename.
            Assert.Contains("-- viewer: content://com.talmeria.fileprovider/pdf/AX210_brochure.pdf (application/pdf)", D.Do("pick listView1 0"));
            Assert.Equal("AX210_brochure.pdf", User("Filename"));
            Assert.Contains("(Media) ==", D.Do("pick listView1 1"));
            Assert.Equal("AX210_front.png", User("Filename"));

            D.Do("back");
            // A long press asks for confirmation and names the file.
            Assert.Contains("-- dialog: Delete Media: Delete this file?  (AX210_brochure.pdf) [Cancel] [OK]", D.Do("hold listView1 0"));
            Assert.Contains("-- toast: Cancelled.", D.Do("cancel"));
            D.Do("hold listView1 0");
            var library = D.Do("ok");
            // OK removes the file from disk and its row from Saved_Media, then redraws the list.
            Assert.Contains("-- toast: AX210_brochure.pdf Deleted.", library);
            Assert.Contains("[listView1] list:\n" + List("Arden Works AX 210 Front view (" + png + " png)", "Borealis Machines BW 150 (2 KB txt)"), library);
            Assert.False(File.Exists(Path.Combine(Pdf, "AX210_brochure.pdf")));
            Assert.Equal("AX210_front.png;notes.txt", Rows(SCTools.ExecuteSqlIntoDataTable("select Filename from Saved_Media order by Filename")));

            // Deleting both remaining rows, including the one that never had a file, shows the
            // empty-library text.
            Assert.Contains("[textView1] Your media library is now empty.", Go("hold listView1 0", "ok", "hold listView1 0", "ok"));
        }

        [Fact]
        public void Media_MarkedToShowNowOpensAtStart_TitledWithModelAndDescription_AndIsShownOnce()
        {
            InstallSample();
            File.Copy(Media("AX210_front.png"), Path.Combine(Pdf, "AX210_front.png"));
            // With ShowNow set, start opens Media for the stored filename.
            SCTools.UpdateDB("update UserSettings set Filename = 'AX210_front.png', ShowNow = 1");
            // The title is built from the model and the media description, and the image is shown
            // in the web view from the library folder.
            Assert.Contains("== AX 210 Front view (Media) ==\n[wv1] web: file:///" + Pdf + "/AX210_front.png\n", D.Start());
            // ShowNow is cleared straight away, so the next start stays on the main screen.
            Assert.Equal("0", User("ShowNow"));
            Assert.Contains("== TalmeRia (MainScreen) ==", D.Do("back"));
            Assert.DoesNotContain("(Media)", D.Start());

            SCTools.UpdateDB("update UserSettings set Filename = 'notes.txt'");
            // A file with no Saved_Media row is titled by its bare filename.
            Assert.Contains("== notes.txt (Media) ==", D.Do("start Media"));

            File.Copy(Media("AX210_brochure.pdf"), Path.Combine(Pdf, "AX210_brochure.pdf"));
            SCTools.UpdateDB("update UserSettings set Filename = 'AX210_brochure.pdf'");
            // Opening Media on a PDF hands it to the viewer instead of showing a Media screen.
            var pdf = D.Do("start Media");
            Assert.Contains("-- viewer: content://com.talmeria.fileprovider/pdf/AX210_brochure.pdf (application/pdf)", pdf);
            Assert.DoesNotContain("Brochure (Media)", pdf);
        }

        [Fact]
        public void Settings_WritesEachChoiceAtOnce_AndHidesWhatTheSubscriptionLacks()
        {
            StartSample();
            Go("tap szSearch", "back");
            var settings = D.Do("tap szSettings");
            Assert.Contains("[toggleDiscontinued] [ ] Discontinued machines\n[units] Imperial (US) Units of Measure\n[toggleUnits] [ ] Imperial units\n", settings);
            Assert.Contains("[language] Select language:\n[listView1] list:\n" + List("(x) English", "Deutsch"), settings);
            // Each toggle and pick is written to UserSettings at once, with no save step.
            Go("tap toggleDiscontinued", "tap toggleUnits", "pick listView1 1");
            Assert.Equal("1,1,de", Rows(SCTools.ExecuteSqlIntoDataTable("select Discontinued, Imperial, Language_ID from UserSettings")));
            D.Do("tap toggleDiscontinued");
            Assert.Equal("0", User("Discontinued"));
            // Language de also changes the main screen's labels.
            Assert.Contains("[szSearch] <Suche>", D.Do("back"));

            // Without DiscontinuedAllowed, the toggle is replaced by a notice. Units and language
            // keep their stored values.
            SCTools.UpdateDB("update UserSettings set DiscontinuedAllowed = 0");
            settings = D.Do("tap szSettings");
            Assert.Contains("[discontinued] Discontinued Machines- Not Available In This Subscription\n[units] Imperial (US) Units of Measure\n[toggleUnits] [x] Imperial units\n", settings);
            Assert.Contains(List("English", "(x) Deutsch"), settings);
        }

        [Fact]
        public void Subscriptions_ListTheInstalledOnes_ATapMakesOneLive_AndTheButtonOpensActivate()
        {
            StartSample();
            // (x) marks the live subscription.
            Assert.Contains("[SubscriptionList] list:\n" + List("Not activated", "(x) Sample Corp"), Go("tap szSettings", "tap btngosub"));
            Assert.Contains("== Activate (Activate) ==", D.Do("tap AddSubscriptionButton"));
            D.Do("back");
            D.Do("pick SubscriptionList 0");
            // Picking the placeholder makes it live and clears the sample row's flag.
            Assert.Equal("0,Not activated,1;8,Sample Corp,0", Rows(SCTools.dtMaster("select * from OEM order by CID")));
            // With the placeholder live, the start screen asks for activation again.
            Assert.Contains("[szVersion] Please enter a valid activation code below:", Back(2));
            // Settings then shows no language list.
            Assert.DoesNotContain("[language]", D.Do("start Settings"));
        }
    }
}
