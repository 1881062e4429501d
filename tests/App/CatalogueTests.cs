/*
 * Drives the app through its catalogue screens with scripted taps and list picks. It checks the
 * rendered screen text, the rows written to UserSettings and Saved_Media, and the analytics events
 * raised. Each test installs the sample data, walks from Search down to a model's specs, and then
 * edits settings or database rows directly to see how later screens react. AllSpecs is the media
 * tail that the specs and compare assertions append, and the download tests pick the media rows it
 * contains at positions 9 and 10.
 */
using System.IO;
using System.Linq;
using Microsoft.AppCenter.Analytics;
using SpecDroid;
using Xunit;

namespace TalmeRia.Tests.App
{
    /// <summary>Browse, specs, compare, media download.</summary>
    public class CatalogueTests : AppTest
    {
        /// <summary>
        /// Expected end of the specs list for this model: a media header, two media rows labelled 9
        /// and 10, then a blank row. Any change to the spec rows above it shifts these labels, and
        /// with them the indexes that the media tests pick.
        /// </summary>
        const string AllSpecs = "  8: ARDEN WORKS AX 210 MEDIA\n  9: 1 - Brochure (en)\n  10: 2 - Front view\n  11:  \n";

        [Fact]
        public void Browse_GoesFromRegionToModel_StoringAndTrackingEachChoice()
        {
            StartSample();
            // Taking the count first lets the last assertion skip every event recorded before this
            // walk.
            var events = Analytics.Events.Count;
            // The list identifier alternates between listView1 and ListView1 from screen to
            // screen, so each pick must use the name that the current screen prints.
            Assert.Contains("== TalmeRia (Region) ==\n[listView1] list:\n" + List("Europe", "North America"), D.Do("tap szSearch"));
            Assert.Contains("== Europe (Family) ==\n[buttonExport] <Export>\n[ListView1] list:\n" + List("Compact equipment", "Earthmoving"), D.Do("pick listView1 0"));
            Assert.Contains("== Earthmoving (Range) ==\n[buttonExport] <Export>\n[listView1] list:\n" + List("Excavators", "Wheel loaders"), D.Do("pick ListView1 1"));
            // The Sub_Range list adds an All entry after the real sub-ranges.
            Assert.Contains("== Excavators (Sub_Range) ==\n[ListView1] list:\n" + List("Crawler excavators", "Wheeled excavators", "All"), D.Do("pick listView1 0"));
            // From the Manufacturer screen onward, the title joins every chosen level with " | "
            // instead of showing only the last one.
            Assert.Contains("== Europe | Earthmoving | Excavators | Crawler excavators (Manufacturer) ==\n[buttonExport] <Export>\n[listView1] list:\n"
                + List("Arden Works", "Borealis Machines"), D.Do("pick ListView1 0"));
            Assert.Contains("== Europe | Earthmoving | Excavators | Crawler excavators | Arden Works (Model) ==\n[buttonExport] <Export>\n[listView1] list:\n"
                + List("AX 210 | T4 | SV"), D.Do("pick listView1 0"));
            Assert.Contains("== Excavators (Specs) ==", D.Do("pick listView1 0"));
            // Each level stores its ID as soon as it is picked. Picks at index 0 and at index 1
            // both give ID 1 here, so a list position is not an ID.
            Assert.Equal("1,1,1,1,1,1", Rows(SCTools.ExecuteSqlIntoDataTable("select Region_ID, Family_ID, Range_ID, Sub_Range_ID, Manufacturer_ID, Machine_ID from UserSettings")));
            // Exactly one event is raised per level, in walk order, and nothing else is raised in
            // between.
            Assert.Equal(new[] { "RegionSelected", "FamilySelected", "RangeSelected", "SubRangeSelected", "ManufacturerSelected", "MachineSelected" },
                Analytics.Events.Skip(events).Select(e => e.Name));
        }

        [Fact]
        public void Search_ChoosesALoneRegionAndFamily_AndARangeWithoutSubRangesGoesToManufacturers()
        {
            InstallSample();
            // With only one region left, Search skips the Region screen and stores Region_ID
            // itself.
            SCTools.UpdateDB("delete from Region where Region_ID = 2");
            D.Start();
            Assert.Contains("== Europe (Family) ==", D.Do("tap szSearch"));
            Assert.Equal("1", User("Region_ID"));
            // Index 1 then index 1 chooses Earthmoving and then Wheel loaders. That range has no
            // sub-ranges, so Manufacturer opens directly and its title has no sub-range part.
            Assert.Contains("== Europe | Earthmoving | Wheel loaders (Manufacturer) ==\n[buttonExport] <Export>\n[listView1] list:\n" + List("Arden Works", "Corvan"),
                Go("pick ListView1 1", "pick listView1 1"));
            // Sub_Range_ID stays 0 when the sub-range level is skipped.
            Assert.Equal("0", User("Sub_Range_ID"));

            // With Family_ID reset to 0, the check below shows that Search fills in the lone
            // family's ID by itself.
            SCTools.UpdateDB("delete from Family where Family_ID = 2; update UserSettings set Family_ID = 0");
            // Three backs unwind Manufacturer, Range and Family.
            Back(3);
            Assert.Contains("== Earthmoving (Range) ==", D.Do("tap szSearch"));
            Assert.Equal("1", User("Family_ID"));
        }

        [Fact]
        public void Lists_FollowTheDiscontinuedSetting_AndMarkStatus3()
        {
            StartSample();
            // The first five steps of this path end on a manufacturer list.
            var wheeled = ToSpecs(1).Take(5).ToArray();
            // While discontinued machines are hidden, this manufacturer list is empty.
            Assert.EndsWith("[listView1] list:\n", Go(wheeled));
            Back(5);
            // Turning the discontinued toggle on in Settings brings back the hidden machines for
            // the next walk.
            Go("tap szSettings", "tap toggleDiscontinued", "back");
            Assert.Contains("[listView1] list:\n" + List("Borealis Machines"), Go(wheeled));
            // The *** suffix on the model name is the mark for status 3.
            Assert.Contains("[listView1] list:\n" + List("BW 150*** | T4 | SIV"), D.Do("pick listView1 0"));
            Back(2);
            Assert.Contains("[listView1] list:\n" + List("AX 180 | T3 | SIIIA", "AX 210 | T4 | SV"), Go("pick ListView1 0", "pick listView1 0"));
            // A name that is not stored encoded reads as no name, never as an error's message.
            SCTools.UpdateDB("update Machine_Header set Model = 'AX 180' where Machine_ID = 3");
            // After back and re-entry, the list is read again from the changed row.
            Assert.Contains("[listView1] list:\n" + List("T3 | SIIIA", "AX 210 | T4 | SV"), Go("back", "pick listView1 0"));
        }

        [Fact]
        public void Specs_ShowsHeadersOverDataOnlyWithUnitsAndMedia_InMetricOrImperialAndTheUsersLanguage()
        {
            StartSample();
            // ToSpecs with no argument walks the default path to the first model's specs.
            var specs = Go(ToSpecs());
            // The header shows model, manufacturer, stage and tier, in that order, above the list.
            Assert.Contains("== Excavators (Specs) ==\n[specCompSwitch] <Select a competitor>\n[melvalinHub] <MELVALIN Hub>\n"
                + "[modelRowText] AX 210\n[manufacturerRowText] Arden Works\n[StageText] SV\n[TierText] T4\n", specs);
            // Group and subgroup headings appear only over rows that hold data. Numeric rows carry
            // their unit in brackets, while a text row such as Engine model carries none.
            Assert.Contains("[ListView1] list:\n" + List("ENGINE", "Rated power | 129 (kW)", "Engine model | AR 6.7", "DIMENSIONS AND WEIGHTS", "WEIGHTS",
                "Operating weight | 21500 (kg)", "TRANSPORT", "Transport length | 9540 (mm)") + AllSpecs, specs);
            // Opening specs once counts one view.
            Assert.Equal("1", User("Views"));

            // These settings are written straight to the table, and the specs screen reads them
            // again when it reopens.
            SCTools.UpdateDB("update UserSettings set Imperial = 1, Language_ID = 'de'");
            // Imperial values are converted and rounded to whole numbers: 129 kW gives 173 hp,
            // 21500 kg gives 47399 lb, and 9540 mm gives 376 in. Labels are translated, but Engine
            // model has no German text and stays in English.
            Assert.Contains("[ListView1] list:\n" + List("MOTOR", "Nennleistung | 173 (hp)", "Engine model | AR 6.7", "ABMESSUNGEN UND GEWICHTE", "GEWICHTE",
                "Einsatzgewicht | 47399 (lb)", "TRANSPORT", "Transportlänge | 376 (in)") + AllSpecs, Go("back", "pick listView1 0"));
        }

        [Fact]
        public void SpecsAndCompetitors_FollowTheRegion_AndARemovedCompetitorLeavesNoTrace()
        {
            StartSample();
            // Only the region index varies, so each call reaches the same machine under a
            // different region.
            string[] ToB220(int region) => new[] { "tap szSearch", "pick listView1 " + region, "pick ListView1 1", "pick listView1 0", "pick ListView1 2", "pick listView1 1", "pick listView1 0" };
            // Under region 0 this machine has no media rows, and the list ends on a blank row.
            Assert.Contains("[ListView1] list:\n" + List("ENGINE", "Rated power | 118 (kW)", "Engine model | BM-4.8", "DIMENSIONS AND WEIGHTS", "WEIGHTS",
                "Operating weight | 22300 (kg)", " "), Go(ToB220(0)));
            // Region 0 offers no competitor from this manufacturer.
            Assert.DoesNotContain("CORVAN", D.Do("tap specCompSwitch"));
            // Eight backs undo the competitor chooser and the seven screens of the walk.
            Back(8);
            // The same machine shows a different rated power under region 1, so spec values depend
            // on the region.
            Assert.Contains("Rated power | 122 (kW)", Go(ToB220(1)));
            Assert.Contains("  1: CORVAN\n    1.0: C 200 | T4i\n", D.Do("tap specCompSwitch"));
            // Back removes the competitor: B 220 alone again, without its values or media.
            Assert.Contains("ARDEN WORKS AX 210 MEDIA", D.Do("child expandableListView2 0 0"));
            Assert.Contains("[ListView1] list:\n" + List("ENGINE", "Rated power | 122 (kW)", "Engine model | BM-4.8", "DIMENSIONS AND WEIGHTS", "WEIGHTS",
                "Operating weight | 22300 (kg)", " "), Go("back", "back", "pick listView1 0"));
        }

        [Fact]
        public void Compare_FillsTheCompetitorSlotsForThreeAndFourColumns_AndBackRemovesTheLast()
        {
            StartSample();
            // Discontinued is set after specs are open, so only the competitor chooser, which is
            // read on tap, sees the change.
            Go(ToSpecs());
            SCTools.UpdateDB("update UserSettings set Discontinued = 1");
            // Competitors are grouped by manufacturer, and the model being viewed is left out.
            Assert.Contains("[expandableListView2] expandable list:\n  0: ARDEN WORKS\n    0.0: AX 180 | T3 | SIIIA\n"
                + "  1: BOREALIS MACHINES\n    1.0: B 220 | T4i | SIIIB\n    1.1: BW 150*** | T4 | SIV\n", D.Do("tap specCompSwitch"));
            // Choosing group 1, item 0 adds a second value column.
            var three = D.Do("child expandableListView2 1 0");
            Assert.Contains("[specCompSwitch] <Select another competitor>", three);
            // With several value columns, the unit moves into the label and a missing value prints
            // as ---.
            Assert.Contains("[ListView1] list:\n" + List("ENGINE", "Rated power (kW) | 129 | 118", "Engine model | AR 6.7 | BM-4.8", "DIMENSIONS AND WEIGHTS", "WEIGHTS",
                "Operating weight (kg) | 21500 | 22300", "TRANSPORT", "Transport length (mm) | 9540 | ---") + AllSpecs, three);
            // The first competitor fills Competitor_ID and leaves Competitor_ID2 at 0.
            Assert.Equal("2,0", Rows(SCTools.ExecuteSqlIntoDataTable("select Competitor_ID, Competitor_ID2 from UserSettings")));

            // The chooser now also leaves out the competitor already shown.
            Assert.Contains("  0: ARDEN WORKS\n    0.0: AX 180 | T3 | SIIIA\n  1: BOREALIS MACHINES\n    1.0: BW 150*** | T4 | SIV\n", D.Do("tap specCompSwitch"));
            var four = D.Do("child expandableListView2 0 0");
            Assert.Contains("[specCompSwitch] <Change competitor>", four);
            Assert.Contains("[modelRowText] AX 180\n[manufacturerRowText] Arden Works\n[StageText] SIIIA\n[TierText] T3\n[modelRowText] B 220\n", four);
            // The newest competitor takes the middle column (110), and the earlier one moves to
            // the right (118).
            Assert.Contains("[ListView1] list:\n" + List("ENGINE", "Rated power (kW) | 129 | 110 | 118", "Engine model | AR 6.7 | --- | BM-4.8", "DIMENSIONS AND WEIGHTS",
                "WEIGHTS", "Operating weight (kg) | 21500 | 18200 | 22300", "TRANSPORT", "Transport length (mm) | 9540 | 8900 | ---") + AllSpecs, four);
            // The new choice takes Competitor_ID (3), and the earlier one shifts to Competitor_ID2
            // (2).
            Assert.Equal("3,2,6", Rows(SCTools.ExecuteSqlIntoDataTable("select Competitor_ID, Competitor_ID2, Views from UserSettings")));

            D.Do("back");
            // The first back clears Competitor_ID2 and keeps Competitor_ID.
            Assert.Equal("3,0", Rows(SCTools.ExecuteSqlIntoDataTable("select Competitor_ID, Competitor_ID2 from UserSettings")));
            D.Do("back");
            // The second back clears Competitor_ID as well.
            Assert.Equal("0,0", Rows(SCTools.ExecuteSqlIntoDataTable("select Competitor_ID, Competitor_ID2 from UserSettings")));
        }

        [Fact]
        public void MediaRow_DownloadsOnceIntoTheLibrary_OrOpensItWhenSaved()
        {
            StartSample();
            Go(ToSpecs());
            // The size in the dialog is expected to be SCTools.Filesize of the bundled source
            // file's length.
            var size = SCTools.Filesize(new FileInfo(Output + "apps/media/AX210_brochure.pdf").Length);
            // Row 9 is the brochure from the media tail.
            Assert.Contains("-- dialog: Media: Download AX210_brochure.pdf (" + size + ") [Cancel] [OK]", D.Do("pick ListView1 9"));
            // OK downloads the file, then opens the Library with a completion toast.
            var library = D.Do("ok");
            Assert.Contains("== Media Library (Library) ==\n[textView1] \n[listView1] list:\n" + List("Arden Works AX 210 Brochure (" + size + " pdf)"), library);
            Assert.Contains("-- toast: Download Complete", library);
            // Saved_Media gains a single row: the filename, the saved file's length, and two
            // further columns that are both 1.
            Assert.Equal("AX210_brochure.pdf," + new FileInfo(Path.Combine(Pdf, "AX210_brochure.pdf")).Length + ",1,1", Rows(SCTools.ExecuteSqlIntoDataTable("select * from Saved_Media")));
            // Opening the downloaded file counts one file view.
            Assert.Equal("1", User("Fileviews"));

            D.Do("back");
            // A file that is already saved opens the Library directly, with no download dialog.
            var again = D.Do("pick ListView1 9");
            Assert.Contains("== Media Library (Library) ==", again);
            Assert.DoesNotContain("-- dialog", again);
            D.Do("back");
            Assert.Contains("Download AX210_front.png", D.Do("pick ListView1 10"));
            // Cancel stores no row and writes no file, as the next two checks confirm.
            Assert.Contains("-- toast: Cancelled.", D.Do("cancel"));
            Assert.Equal(1, SCTools.ExecuteSqlIntoDataTable("select * from Saved_Media").Rows.Count);
            Assert.False(File.Exists(Path.Combine(Pdf, "AX210_front.png")));

            // Deleted in the Library and downloaded again, the file is listed again.
            Go("pick ListView1 9", "hold listView1 0", "ok", "back", "pick ListView1 9");
            Assert.Contains("[listView1] list:\n" + List("Arden Works AX 210 Brochure (" + size + " pdf)"), D.Do("ok"));
        }

        [Fact]
        public void MediaRow_ABrokenOrUnansweredDownloadIsNeitherKeptNorOpened_AndOneWithoutALengthCompletes()
        {
            StartSample();
            Go(ToSpecs());
            // The host ends with the using scope. While Broken is set, the dialog shows 0 B
            // because no size is known.
            using var host = new UnsizedHost { Broken = true };
            Assert.Contains("-- dialog: Media: Download AX210_brochure.pdf (0 B) [Cancel] [OK]", D.Do("pick ListView1 9"));
            // The failed download returns to Specs with a failure toast and no dialog left open.
            var specs = D.Do("ok");
            Assert.Contains("== Excavators (Specs) ==", specs);
            Assert.Contains("-- toast: Download failed.", specs);
            Assert.DoesNotContain("-- dialog", specs);
            // A failed download leaves no partial file in the library folder.
            Assert.False(File.Exists(Path.Combine(Pdf, "AX210_brochure.pdf")));

            // With Broken cleared, a download without a length still completes.
            host.Broken = false;
            D.Do("pick ListView1 9");
            var library = D.Do("ok");
            Assert.Contains("== Media Library (Library) ==", library);
            Assert.Contains("-- toast: Download Complete", library);
            // The saved bytes must equal the source file exactly.
            Assert.Equal(File.ReadAllBytes(Output + "apps/media/AX210_brochure.pdf"), File.ReadAllBytes(Path.Combine(Pdf, "AX210_brochure.pdf")));

            // A host that does not answer: the size is unknown and the download fails.
            GlobalVars.downloads = "http://127.0.0.1:" + ActivationServer.Server.FreePort() + "/";
            Assert.Contains("-- dialog: Media: Download AX210_front.png (0 B) [Cancel] [OK]", Go("back", "pick ListView1 10"));
            Assert.Contains("-- toast: Download failed.", D.Do("ok"));
        }
    }
}
