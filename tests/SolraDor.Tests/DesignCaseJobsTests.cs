/*
 * The design module's case jobs, each started from the program's start and driven through its
 * console as a user would: a new case opens the design window, the case list opens and deletes
 * cases, save and save-as-new, export and import through the file dialog, the command file and its
 * import in Preview and Controller, and leaving the module.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SolraDor.Tests
{
    /// <summary>
    /// Each test starts a ProgramRun, feeds it script lines and checks the console transcript,
    /// where each command is echoed as "&gt; command". After cuts the transcript at a command's
    /// first echo, so a command missing from the transcript makes Substring throw and fails the
    /// test. ToDesign is internal because DesignCommandJobsTests builds its own scripts from it.
    /// </summary>
    public class DesignCaseJobsTests
    {
        /// <summary>From the start to the design module's first form.</summary>
        internal const string ToDesign = "wait 3\n" + ShellJobsTests.LogIn + "\nclick ModuleMenuForm/DesignBtn\nwait 4";

        /// <summary>The new-case form filled in and confirmed; the design window has opened after the wait.</summary>
        internal static string NewCase(string name) =>
            "type NewCaseForm/NameInput " + name + "\ntype NewCaseForm/NumInput 10\ntype NewCaseForm/GridXInput 20\n" +
            "type NewCaseForm/GridYInput 20\nclick NewCaseForm/ConfirmBtn\nwait 5";

        /// <summary>The output after the first line that starts with command.</summary>
        internal static string After(string output, string command) => output.Substring(output.IndexOf("> " + command));

        [Fact]
        public void NewCaseOpensTheDesignWindowWithItsDronesAndGroundAndHoldsTheDroneCountAtTheLimit()
        {
            // Each test gets its own run, which is disposed when the test method returns.
            using var run = new ProgramRun();
            // The count is tried with too large a value, then with text that does not parse before
            // Confirm and +. Only after that is the form filled in properly by NewCase.
            string output = run.Run(ToDesign, "type NewCaseForm/NumInput 100000", "show",
                "type NewCaseForm/NumInput abc", "click NewCaseForm/ConfirmBtn", "wait 1", "click NewCaseForm/NumAddBtn", "show",
                NewCase("show1"), "click DroneTreeForm/DroneHomePrefab/ExpandBtn", "show");

            // 100000 is clamped to the upper limit, so the field shows 1000.
            Assert.Matches("NumInput +input \"1000\"", output);
            // An unparsable count: Confirm does nothing and the form stays open; + counts it as 0, clamped to the minimum 1.
            string added = After(output, "click NewCaseForm/NumAddBtn");
            // The slice runs from the + click to the next typing into NameInput, so it covers only
            // the show after +. [^>]* keeps the match inside that form's block, and \s after the
            // closing quote rejects values such as "10" that start with 1.
            Assert.Matches("NewCaseForm:[^>]*NumInput +input \"1\"\\s", added.Substring(0, added.IndexOf("> type NewCaseForm/NameInput")));
            // From the tree's expand click to the end, which covers the final show of the opened
            // design window.
            string window = After(output, "click DroneTreeForm");
            Assert.Matches("CaseNameInput +input \"show1\"", window);
            // NewCase asked for ten drones, so the tenth NumberInput row holds 10 and no eleventh
            // row exists.
            Assert.Matches("DronePrefab/NumberInput#10 +input \"10\"", window);
            Assert.DoesNotContain("NumberInput#11", window);
            // NewCase typed 20 and 20 into the grid inputs, and the second grid item shows that
            // size with the tick.
            Assert.Matches("GridItemPrefab#2 +clickable \"20m X 20m\" \\| \"✓\"", window);
            // This is checked over the whole transcript, including the refused inputs.
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void CaseListOpensAndDeletesCasesAndTheNameFieldRenamesTheOpenCase()
        {
            // The first LeftBtn saves show1 while show2 is being created. The second saves show2
            // when show1 is picked from the list. Opening show2 again afterwards raises no dialog.
            using var run = new ProgramRun();
            // Each case left with an unsaved eleventh drone, Yes to saving it: New case, then Open case.
            string output = run.Run(ToDesign, NewCase("show1"), "click DroneTreeForm/DroneHomePrefab/AddBtn", "wait 1",
                "click DesignMainForm/FileImg", "click DesignMainForm/NewCaseItem", "wait 1", NewCase("show2"),
                "click MsgDialogForm/LeftBtn", "wait 5", "click DroneTreeForm/DroneHomePrefab/AddBtn", "wait 1",
                "click DesignMainForm/FileImg", "click DesignMainForm/OpenCaseItem", "wait 1", "show",
                "click CaseListForm/ItemPrefab#2", "wait 1", "click MsgDialogForm/LeftBtn", "wait 5",
                "click DroneTreeForm/DroneHomePrefab/ExpandBtn", "show",
                "click DesignMainForm/FileImg", "click DesignMainForm/OpenCaseItem", "wait 1", "click CaseListForm/ItemPrefab", "wait 5", "show",
                "click DesignMainForm/FileImg", "click DesignMainForm/OpenCaseItem", "wait 1",
                "click CaseListForm/DelBtn#2", "wait 1", "click MsgDialogForm/LeftBtn", "wait 1", "show",
                "click CaseListForm/CloseBtn", "wait 1", "type DesignMainForm/CaseNameInput  renamed ", "show");

            // The first show is the case list. The newest case, show2, is numbered 1 and show1 is
            // numbered 2.
            string list = After(output, "show");
            Assert.Matches("ItemPrefab/NameTxt +text \"1.show2\"", list);
            Assert.Matches("ItemPrefab/NameTxt#2 +text \"2.show1\"", list);
            string reopened = After(output, "click DroneTreeForm/DroneHomePrefab/ExpandBtn");
            // Splitting at the next menu clicks gives cases[0], the show of show1 after reopening,
            // and cases[1], the show after show2 is picked from the list.
            string[] cases = reopened.Split("> click DesignMainForm/FileImg");
            foreach (var (reopenedCase, name) in new[] { (cases[0], "show1"), (cases[1], "show2") })
            {
                Assert.Matches("CaseNameInput +input \"" + name + "\"", reopenedCase);
                // Each case holds eleven drones, so the added drone was kept by the Yes answers.
                Assert.Matches("DronePrefab/NumberInput#11 +input \"11\"", reopenedCase);
            }
            // The delete confirmation names the case from the second list row.
            Assert.Contains("[form] MsgDialogForm: \"Warning\" | \"The case cannot be recovered, delete the case \"show1\"?\" | \"OK\" | \"Cancel\"", output);
            // This starts at the last LeftBtn click, the delete confirmation, so it covers the
            // refreshed list and everything after it.
            string afterDelete = output.Substring(output.LastIndexOf("> click MsgDialogForm/LeftBtn"));
            Assert.Matches("ItemPrefab/NameTxt +text \"1.show2\"", afterDelete);
            // show1 must appear nowhere after the delete, including the rename at the end.
            Assert.DoesNotContain("show1", afterDelete);
            string renamed = After(output, "type DesignMainForm/CaseNameInput");
            // " renamed " was typed with surrounding spaces, but the field holds renamed without
            // them.
            Assert.Matches("CaseNameInput +input \"renamed\"", renamed);
            // The rename marks the open case unsaved with the asterisk.
            Assert.Matches("Asterisk +text \"\\*\"", renamed);
        }

        [Fact]
        public void SaveClearsTheUnsavedMarkSaveAsNewAddsACaseAndLeavingUnsavedAsks()
        {
            using var run = new ProgramRun();
            // The script renames the case, saves with Ctrl+S, renames again and saves from the
            // menu. It then makes a copy with save-as-new, renames a third time and answers the
            // exit dialog with RightBtn.
            string output = run.Run(ToDesign, NewCase("show1"),
                "type DesignMainForm/CaseNameInput name A", "show",
                "click DesignMainForm/FileImg", "click DesignMainForm/FileImg", "key LeftControl S", "wait 0.5", "show",
                "type DesignMainForm/CaseNameInput name B", "click DesignMainForm/FileImg", "click DesignMainForm/SaveCaseItem", "wait 0.5", "show",
                "click DesignMainForm/FileImg", "click DesignMainForm/SaveAsNewItem", "wait 3",
                "click DesignMainForm/FileImg", "click DesignMainForm/OpenCaseItem", "wait 1", "show",
                "click CaseListForm/CloseBtn", "type DesignMainForm/CaseNameInput name C",
                "click DesignMainForm/ExitBtn", "wait 1", "click MsgDialogForm/RightBtn", "wait 1", "show");

            Assert.Matches("Asterisk +text \"\\*\"", After(output, "type DesignMainForm/CaseNameInput name A"));
            string saved = After(output, "key LeftControl S");
            // Only the show between Ctrl+S and the next typing is checked for the unsaved mark.
            Assert.DoesNotContain("Asterisk", saved.Substring(0, saved.IndexOf("> type")));
            // The run of spaces is the transcript's column padding, so the text must match
            // exactly.
            Assert.Contains("TipMessage                               text \"Case saved!\"", saved);
            string savedFromMenu = After(output, "click DesignMainForm/SaveCaseItem");
            Assert.DoesNotContain("Asterisk", savedFromMenu.Substring(0, savedFromMenu.IndexOf("> click DesignMainForm/SaveAsNewItem")));
            string list = After(output, "click DesignMainForm/OpenCaseItem");
            // Save-as-new adds "name B(Copy)" as the newest case, above the original.
            Assert.Matches("ItemPrefab/NameTxt +text \"1.name B\\(Copy\\)\"", list);
            Assert.Matches("ItemPrefab/NameTxt#2 +text \"2.name B\"", list);
            string config = File.ReadAllText(Path.Combine(run.DataFolder, "persistent", "DesignCase", "Config.txt"));
            // Distinct collapses repeated IDs, so the count of 2 means the copy got a caseID of
            // its own and was not stored under the original's.
            Assert.Equal(2, Regex.Matches(config, "\"caseID\":\"([^\"]+)\"").Select(m => m.Groups[1].Value).Distinct().Count());
            // Leaving with the unsaved name C brings up the three-button question.
            Assert.Contains("[form] MsgDialogForm: \"Warning\" | \"The case is not saved, save it?\" | \"Yes\" | \"No\" | \"Cancel\"", output);
            // After RightBtn the design window is still shown, with the unsaved name C in place.
            Assert.Matches("CaseNameInput +input \"name C\"", After(output, "click MsgDialogForm/RightBtn"));
        }

        [Fact]
        public void ExitReturnsToTheModuleMenu()
        {
            using var run = new ProgramRun();
            string output = run.Run(ToDesign, NewCase("show1"), "click DesignMainForm/ExitBtn", "wait 4", "show");

            // Closing the design form and opening the module menu both appear after the exit
            // click.
            string exit = After(output, "click DesignMainForm/ExitBtn");
            Assert.Contains("[form] DesignMainForm closed", exit);
            Assert.Contains("[form] ModuleMenuForm opened", exit);
            Assert.Matches("DesignBtn +button \"Design\"", exit);
        }

        /// <summary>An unsaved eleventh drone, then the export menu entry and Yes to saving first.</summary>
        private static string AddDroneAndSayYes(string exportItem) =>
            "click DroneTreeForm/DroneHomePrefab/AddBtn\nwait 1\nclick DesignMainForm/FileImg\nclick DesignMainForm/" + exportItem +
            "\nwait 1\nclick MsgDialogForm/LeftBtn";

        [Fact]
        public void ExportedZbinAndBinFilesImportBackAsTheSameCaseAndCancelShowsTheTip()
        {
            using var run = new ProgramRun();
            // The export and import paths lie inside DataFolder, so the folder is made before the
            // dialogs are answered with them.
            Directory.CreateDirectory(run.DataFolder);
            string zbin = Path.Combine(run.DataFolder, "show1.zbin"), bin = Path.Combine(run.DataFolder, "show1.bin");
            // "file" answers the pending file dialog with a path and "cancel" dismisses it. Both
            // exports run before either import, and the third drone is selected after each import.
            string output = run.Run(ToDesign, NewCase("show1"), AddDroneAndSayYes("ExportItem"), "file " + zbin, "wait 2", "show",
                "click DesignMainForm/FileImg", "click DesignMainForm/ExportItem", "file " + bin, "wait 2",
                "click DesignMainForm/FileImg", "click DesignMainForm/ImportItem", "file " + zbin, "wait 5",
                "click DroneTreeForm/DroneHomePrefab/ExpandBtn", "click DroneTreeForm/DronePrefab#3", "wait 1", "show",
                "click DesignMainForm/FileImg", "click DesignMainForm/ImportItem", "file " + bin, "wait 5",
                "click DroneTreeForm/DronePrefab#3", "wait 1", "show",
                "click DesignMainForm/FileImg", "click DesignMainForm/ImportItem", "cancel", "wait 1.5",
                "click DesignMainForm/FileImg", "click DesignMainForm/OpenCaseItem", "wait 1", "show");

            // The export save dialog is titled "Export case", filters *.zbin and *.bin and
            // proposes the case name.
            Assert.Contains("[dialog] save \"Export case\" *.zbin;*.bin \"show1\"", output);
            // The export's Yes saved the case first, so the show after the zbin export has no
            // unsaved mark.
            Assert.DoesNotContain("Asterisk", After(output, "file " + zbin).Split("> click")[0]);
            Assert.True(File.Exists(zbin) && File.Exists(bin));
            string[] imports = output.Split("> click DroneTreeForm/DronePrefab#3");
            // Exactly two drone-3 clicks leave three parts, and each later part holds one import's
            // show.
            Assert.Equal(3, imports.Length);
            foreach (string imported in imports.Skip(1))
            {
                Assert.Matches("DronePrefab/NumberInput#11 +input \"11\"", imported);
                Assert.DoesNotContain("NumberInput#12", imported);
                // The third drone's command rows keep the take-off and landing timings after a
                // round trip through each format.
                Assert.Matches("ItemPrefab/ColorImg/LabelTxt#\\d +text \"Take off \\(3.0s~8.0s\\)\"", imported);
                Assert.Matches("ItemPrefab/ColorImg/LabelTxt#\\d +text \"Land \\(8.0s~13.0s\\)\"", imported);
            }
            Assert.Contains("[form] TipShowForm: \"Case imported!\"", output);
            Assert.Contains("[form] TipShowForm: \"Case import cancelled!\"", output);
            // Both imports added cases next to the original, so the list reaches a third show1.
            Assert.Matches("ItemPrefab/NameTxt#3 +text \"3.show1\"", After(output, "click DesignMainForm/OpenCaseItem"));
        }

        [Fact]
        public void CommandFileHoldsEachDronesTaskAndLightItemsAndPreviewAndControllerImportIt()
        {
            using var run = new ProgramRun();
            Directory.CreateDirectory(run.DataFolder);
            string json = Path.Combine(run.DataFolder, "show1.json");
            string output = run.Run(ToDesign, NewCase("show1"), AddDroneAndSayYes("ExportAsCmdItem"), "file " + json, "wait 1", "show",
                "click DesignMainForm/ExitBtn", "wait 4", "click ModuleMenuForm/PreviewBtn", "wait 4",
                "click ExeCasesForm/AddBtn", "file " + json, "wait 2", "show",
                "click ExeCasesForm/CloseBtn", "wait 1", "click MsgDialogForm/LeftBtn", "wait 4",
                "click ModuleMenuForm/ControlBtn", "wait 4", "click ExeCasesForm/AddBtn", "file " + json, "wait 2", "show");

            Assert.Contains("TipMessage                               text \"Exported the commands to show1!\"", output);
            // JSON has no hex literals, so each two-digit 0x value is turned into decimal before
            // parsing; for example 0x1f becomes 31.
            var commands = JObject.Parse(Regex.Replace(File.ReadAllText(json), "0x([0-9a-f]{2})", m => System.Convert.ToInt32(m.Groups[1].Value, 16).ToString()));
            // Eleven drones, so one start entry per drone.
            Assert.Equal(11, commands["starts"].Count());
            for (int i = 0; i < 11; i++)
            {
                // Each drone carries three commands, indexed 0, 1 and 2. Its data, colour and
                // colour-time lists each hold three entries as well.
                Assert.Equal(new[] { 0, 1, 2 }, commands["cmdSequence"][i].Select(t => (int)t));
                Assert.Equal(3, commands["dataSequence"][i].Count());
                Assert.Equal(3, commands["color"][i].Count());
                Assert.Equal(3, commands["colorTime"][i].Count());
            }
            string preview = After(output, "click ModuleMenuForm/PreviewBtn");
            // Up to the Preview form's close, the imported file gives exactly one row of type "Run
            // only".
            Assert.Single(Regex.Matches(preview.Substring(0, preview.IndexOf("> click ExeCasesForm/CloseBtn")), "TypeTxt(#\\d+)? +text \"Run only\""));
            Assert.Contains("[form] TipShowForm: \"Case imported!\"", preview);
            string controller = After(output, "click ModuleMenuForm/ControlBtn");
            // After the Controller imports the same file once more, its transcript holds two such
            // rows.
            Assert.Equal(2, Regex.Matches(controller, "TypeTxt(#\\d+)? +text \"Run only\"").Count);
        }

        [Fact]
        public void EveryLabelKeyOfTheViewsIsInBothDictionaries()
        {
            // The assets are read from the test's output folder, so they must be copied there with
            // the build.
            string assets = Path.Combine(AppContext.BaseDirectory, "Assets", "GameMain");
            foreach (string language in new[] { "English", "ChineseSimplified" })
            {
                // Every String element of every dictionary file of the language adds its Key
                // attribute to one set.
                var keys = Directory.GetFiles(Path.Combine(assets, "Localization", language, "Dictionaries"), "*.xml")
                    .SelectMany(file => XDocument.Load(file).Descendants("String")).Select(e => (string)e.Attribute("Key")).ToHashSet();
                foreach (string prefab in Directory.GetFiles(Path.Combine(assets, "UI", "UIForm"), "*.prefab"))
                {
                    // A label holding a dot is a dictionary key; others (+, -, *, the tick) are shown as written.
                    foreach (Match label in Regex.Matches(File.ReadAllText(prefab), "Text\\(text=([^;)]*\\.[^;)]*)"))
                    {
                        // A failure names the language, the missing key and the prefab that uses
                        // it.
                        Assert.True(keys.Contains(label.Groups[1].Value), language + " lacks " + label.Groups[1].Value + " of " + Path.GetFileName(prefab));
                    }
                }
            }
        }
    }
}
