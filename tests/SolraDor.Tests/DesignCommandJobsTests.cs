/*
 * The design module's drone and command jobs, each from the program's start through its console as
 * a user would: drones, commands, packs, copy and paste, selection with undo and redo, and a case
 * saved and opened again. Tree rows are addressed by their labels in the order `show` lists them.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace SolraDor.Tests
{
    public class DesignCommandJobsTests
    {
        /// <summary>A new case of three drones, the drone list unfolded and the first drone's command tree open (the first
        /// start after a build takes longer).</summary>
        private const string NewCase = "wait 2\n" + DesignCaseJobsTests.ToDesign + "\ntype NewCaseForm/NumInput 3\nclick NewCaseForm/ConfirmBtn\nwait 4\n" +
                                       "click DroneTreeForm/DroneHomePrefab/ExpandBtn\nclick DroneTreeForm/DronePrefab/LabelTxt\nwait 1";

        /// <summary>Right-clicks the command tree's row and chooses the entry of the menu.</summary>
        private static string Menu(string tree, int row, string entry) =>
            $"rclick {tree}/LabelTxt#{row}\nwait 0.5\nclick PopupForm/{entry}\nwait 1";

        /// <summary>Inserts the add menu's command kind (1 Move3D ... 7 RGB gradient) after the command tree's row.</summary>
        private static string Insert(int row, int kind) => Menu("CmdTreeForm", row, "CmdItemPrefab#" + kind);

        /// <summary>What the program printed after the Nth `show` (from 1) up to the next command.</summary>
        private static string Shown(string output, int n)
        {
            string[] parts = output.Split("\n> show");
            return parts[n].Substring(0, (parts[n] + "\n> ").IndexOf("\n> ", 1));
        }

        /// <summary>The labels of a tree form's rows in a `show`, top to bottom (row N of the console is [N - 1]).</summary>
        private static string[] Rows(string shown, string form)
        {
            Match block = Regex.Match(shown, "\n" + form + ":((\n  .*)*)");
            return Regex.Matches(block.Groups[1].Value, "LabelTxt(#\\d+)? +text \"([^\"]*)\"").Select(m => m.Groups[2].Value).ToArray();
        }

        [Fact]
        public void DronesAreAddedRenumberedDuplicatedRemovedExportedAndImported()
        {
            using var run = new ProgramRun();
            string file = Path.Combine(run.DataFolder, "persistent", "drone.Item");
            string output = run.Run(NewCase,
                "click DroneTreeForm/DroneHomePrefab/AddBtn", "wait 1", "show",
                "type DroneTreeForm/DronePrefab/NumberInput#2 1500", "wait 0.5", "show",
                Menu("DroneTreeForm/DronePrefab", 1, "DuplicateItem"), "show",
                Menu("DroneTreeForm/DronePrefab", 3, "DeleteItem"), "show",
                "rclick DroneTreeForm/DronePrefab/LabelTxt#4", "wait 0.5", "click PopupForm/ExportItem", "file " + file, "wait 1",
                "key LeftControl N", "wait 1", "type NewCaseForm/NumInput 2", "click NewCaseForm/ConfirmBtn", "wait 1",
                "click MsgDialogForm/MidBtn", "wait 4",
                "click DroneTreeForm/DroneHomePrefab/ImportBtn", "file " + file, "wait 2",
                "click DroneTreeForm/DronePrefab/LabelTxt#3", "wait 1", "show");

            Assert.Matches("DronePrefab/NumberInput#4 +input \"4\"", Shown(output, 1));
            // Numbers are kept within 1..1000 and the rows sorted by number.
            string renumbered = Shown(output, 2);
            Assert.Matches("DronePrefab/NumberInput#4 +input \"1000\"", renumbered);
            Assert.DoesNotMatch("NumberInput#2 +input \"2\"", renumbered);
            // The duplicate of drone 1 takes the smallest free number, 2; drone 3 is then removed.
            Assert.Matches("DronePrefab/NumberInput#2 +input \"2\"", Shown(output, 3));
            string removed = Shown(output, 4);
            Assert.DoesNotMatch("NumberInput#5", removed);
            Assert.Matches("NumberInput#3 +input \"4\"", removed);
            Assert.DoesNotContain("input \"3\"", removed);
            // Drone 1000, exported to a file, comes into a new case of two drones with its commands.
            Assert.True(File.Exists(file));
            string imported = Shown(output, 5);
            Assert.Matches("DronePrefab/NumberInput#3 +input \"1000\"", imported);
            Assert.Equal("Commands of drone 1000", Rows(imported, "CmdTreeForm")[0]);
            Assert.StartsWith("Land (8.0s~13.0s)", Rows(imported, "CmdTreeForm")[4]);
        }

        [Fact]
        public void CommandsOfEachKindAreInsertedEditedAndDeletedAndTheTimelineFollows()
        {
            using var run = new ProgramRun();
            string output = run.Run(NewCase,
                Insert(4, 1), Insert(5, 2), Insert(6, 3), Insert(7, 4), Insert(8, 5), Insert(9, 6), Insert(10, 7), "show",
                "click CmdTreeForm/LabelTxt#5", "wait 0.5",
                "type CommandForm/Move3DXInput 500", "type CommandForm/Move3DYInput 1000", "type CommandForm/Move3DZInput 300",
                "type CommandForm/Move3DTimeInput 4", "click CmdTreeForm/LabelTxt#3", "wait 0.5",
                "type CommandForm/RInput 255", "type CommandForm/GInput 0", "type CommandForm/BInput 0", "wait 0.5",
                "slide TimelineForm/TimeSlider 120", "wait 0.5", "show",
                Menu("CmdTreeForm", 6, "DeleteItem"), "show",
                // The Bezier, from (500, 1200, 300) to (500, 1300, 300), made a symmetric four-point curve, its first point 2 m over the start.
                "click CmdTreeForm/LabelTxt#7", "wait 0.5", "choose CommandForm/BezierTypeDropdown 1", "toggle CommandForm/BezierSymmetryTog on",
                "type CommandForm/CtrPoint1XInput 500", "type CommandForm/CtrPoint1YInput 1200", "type CommandForm/CtrPoint1ZInput 500", "wait 0.5", "show",
                // Steps off: an Around by angle inserted after the move keeps its own point beside the move's end.
                "click DesignMainForm/PathImg", "click PathMenu/DeltaMoveItem", Insert(5, 3), "show");

            string inserted = Shown(output, 1);
            foreach (string kind in new[] { "Move 3D", "Around \\(", "Around by angle", "Bezier", "Circle", "Light colour \\(27", "RGB gradient" })
                Assert.Matches("LabelTxt#\\d+ +text \"" + kind, inserted);
            Assert.Matches("TimeTxt +text \"00:00.0/00:41.0\"", inserted);

            string edited = Shown(output, 2);
            Assert.Matches("LabelTxt#5 +text \"Move 3D[^\"]*\\(8.0s~12.0s\\)\"", edited);
            Assert.Matches("RInput +input \"255\"", edited);
            Assert.Matches("GInput +input \"0\"", edited);
            Assert.Matches("TimeTxt +text \"00:12.0/00:42.0\"", edited);
            // At 12 s the drone is at the Move3D's end.
            Assert.Matches("RuntimePosTxt +text \"\\(500, 1000, 300\\)\"", edited);

            string deleted = Shown(output, 3);
            Assert.Matches("LabelTxt#6 +text \"Around by angle \\(12.0s~17.0s\\)\"", deleted);
            Assert.Matches("TimeTxt +text \"00:12.0/00:37.0\"", deleted);

            // The second control point mirrors the first through the curve's middle: start + end - first.
            string symmetric = Shown(output, 4);
            Assert.Matches("CtrPoint2XInput +input \"500\"", symmetric);
            Assert.Matches("CtrPoint2YInput +input \"1300\"", symmetric);
            Assert.Matches("CtrPoint2ZInput +input \"100\"", symmetric);

            // The point is (1, 1) m beside the move's end (500, 1000, 300), at its height.
            string aroundD = Shown(output, 5);
            Assert.Matches("AroundDXInput +input \"600\"", aroundD);
            Assert.Matches("AroundDYInput +input \"1100\"", aroundD);
            Assert.Matches("AroundDHeightInput +input \"300\"", aroundD);
        }

        [Fact]
        public void ThreeCommandsArePackedRenamedAndUnpacked()
        {
            using var run = new ProgramRun();
            string output = run.Run(NewCase, Insert(4, 1), Insert(5, 2), Insert(6, 1),
                "click CmdTreeForm/LabelTxt#5", "click CmdTreeForm/LabelTxt#7 LeftShift", Menu("CmdTreeForm", 7, "PackageItem"), "show",
                "type PackageForm/NameInput Wave", "wait 0.5", "show",
                Menu("CmdTreeForm", 5, "UnpackItem"), "show");

            string[] packed = Rows(Shown(output, 1), "CmdTreeForm");
            Assert.Equal("Package (8.0s~19.0s)", packed[4]);
            Assert.StartsWith("Land", packed[5]);
            string[] pack = Rows(Shown(output, 1), "PackTreeForm");
            Assert.Equal(new[] { "Package", "Move", "Around", "Move" }, pack.Select(r => r.Split(' ')[0]));
            Assert.Matches("NameInput +input \"Package\"", Shown(output, 1));
            Assert.Equal("Wave (8.0s~19.0s)", Rows(Shown(output, 2), "CmdTreeForm")[4]);
            string[] unpacked = Rows(Shown(output, 3), "CmdTreeForm");
            Assert.EndsWith("(8.0s~11.0s)", unpacked[4]);
            Assert.StartsWith("Around (11.0s~16.0s)", unpacked[5]);
            Assert.EndsWith("(16.0s~19.0s)", unpacked[6]);
            Assert.DoesNotContain("PackTreeForm:", Shown(output, 3));
        }

        [Fact]
        public void CommandsAreCopiedAndPastedAsValueAsNewAndIntoEveryPackOfTheSameName()
        {
            using var run = new ProgramRun();
            string output = run.Run(NewCase, Insert(4, 1), Insert(5, 1),
                "click CmdTreeForm/LabelTxt#5", "wait 0.5", "type CommandForm/Move3DXInput 500",
                Menu("CmdTreeForm", 5, "CopyItem"), Menu("CmdTreeForm", 6, "PasteValueItem"), "show",
                Menu("CmdTreeForm", 6, "PasteAsNewItem"), "show",
                // The pack goes to drone 2 as a copy of the same name; batch entries then act on both.
                "click CmdTreeForm/LabelTxt#6", "click CmdTreeForm/LabelTxt#7 LeftControl", Menu("CmdTreeForm", 7, "PackageItem"),
                Menu("CmdTreeForm", 6, "CopyItem"), "click DroneTreeForm/DronePrefab/LabelTxt#2", "wait 1",
                Menu("CmdTreeForm", 4, "PasteAsNewItem"), "show",
                "click DroneTreeForm/DronePrefab/LabelTxt", "wait 1", "click CmdTreeForm/LabelTxt#6", "wait 1",
                Menu("PackTreeForm", 3, "CmdItemPrefab#4"), Menu("PackTreeForm", 2, "CopyItem"), Menu("PackTreeForm", 4, "BatPasteAsNewItem"),
                "click DroneTreeForm/DronePrefab/LabelTxt#2", "wait 1", "click CmdTreeForm/LabelTxt#5", "wait 1", "show",
                Menu("PackTreeForm", 4, "BatDeleteItem"), "click DroneTreeForm/DronePrefab/LabelTxt", "wait 1",
                "click CmdTreeForm/LabelTxt#6", "wait 1", "show",
                // Drone 3 gets the pack too and drone 1's keeps one move; a batch delete of drone 2's first move
                // takes the first move of drone 3's and leaves drone 1's, all of whose moves it matches.
                Menu("CmdTreeForm", 6, "CopyItem"), "click DroneTreeForm/DronePrefab/LabelTxt#3", "wait 1", Menu("CmdTreeForm", 4, "PasteAsNewItem"),
                "click DroneTreeForm/DronePrefab/LabelTxt", "wait 1", "click CmdTreeForm/LabelTxt#6", "wait 1",
                Menu("PackTreeForm", 3, "DeleteItem"), Menu("PackTreeForm", 3, "DeleteItem"),
                "click DroneTreeForm/DronePrefab/LabelTxt#2", "wait 1", "click CmdTreeForm/LabelTxt#5", "wait 1", Menu("PackTreeForm", 2, "BatDeleteItem"),
                "click DroneTreeForm/DronePrefab/LabelTxt#3", "wait 1", "click CmdTreeForm/LabelTxt#5", "wait 1", "show",
                "click DroneTreeForm/DronePrefab/LabelTxt", "wait 1", "click CmdTreeForm/LabelTxt#6", "wait 1", "show");

            // The copied move goes 425 cm along x; pasting its value gives the next move the same step.
            string pastedValue = Shown(output, 1);
            Assert.Matches("Move3DXInput +input \"925\"", pastedValue);
            Assert.StartsWith("Land", Rows(pastedValue, "CmdTreeForm")[6]);
            string pastedNew = Shown(output, 2);
            Assert.EndsWith("(14.0s~17.0s)", Rows(pastedNew, "CmdTreeForm")[6]);
            Assert.Matches("Move3DXInput +input \"1350\"", pastedNew);
            Assert.Equal("Package (8.0s~14.0s)", Rows(Shown(output, 3), "CmdTreeForm")[4]);
            // Drone 2's copy of the pack got the batch insert (an Around after the second move) and the batch paste.
            string batch = Shown(output, 4);
            Assert.Equal("Commands of drone 2", Rows(batch, "CmdTreeForm")[0]);
            Assert.Equal(new[] { "Package", "Move", "Move", "Around", "Move" }, Rows(batch, "PackTreeForm").Select(r => r.Split(' ')[0]));
            string batchDeleted = Shown(output, 5);
            Assert.Equal("Commands of drone 1", Rows(batchDeleted, "CmdTreeForm")[0]);
            Assert.Equal(new[] { "Package", "Move", "Move", "Move" }, Rows(batchDeleted, "PackTreeForm").Select(r => r.Split(' ')[0]));
            string third = Shown(output, 6);
            Assert.Equal("Commands of drone 3", Rows(third, "CmdTreeForm")[0]);
            Assert.Equal(new[] { "Package", "Move 3D (8.0s~11.0s)", "Move 3D (11.0s~14.0s)" }, Rows(third, "PackTreeForm"));
            string kept = Shown(output, 7);
            Assert.Equal("Package (11.0s~14.0s)", Rows(kept, "CmdTreeForm")[5]);
            Assert.Equal(new[] { "Package", "Move 3D (11.0s~14.0s)" }, Rows(kept, "PackTreeForm"));
        }

        [Fact]
        public void SelectionAndEditsAreUndoneAndRedoneWithTheButtonsAndKeys()
        {
            using var run = new ProgramRun();
            string output = run.Run(NewCase, Insert(4, 1),
                "click CmdTreeForm/LabelTxt#6 LeftControl", "wait 0.5", "click CmdTreeForm/LabelTxt#5", "wait 0.5",
                "type CommandForm/Move3DXInput 500", "click CmdTreeForm/LabelTxt#5", "wait 0.5", "show",
                "key LeftControl Z", "wait 1", "show",
                "click DesignMainForm/UndoBtn", "wait 1", "click DesignMainForm/UndoBtn", "wait 1", "show",
                "click DesignMainForm/UndoBtn", "wait 1", "show",
                "key LeftControl Y", "wait 1", "click DesignMainForm/RedoBtn", "wait 1", "show",
                "click DesignMainForm/RedoBtn", "wait 1", "click DesignMainForm/RedoBtn", "wait 1", "show",
                // A move deleted after a move, then one deleted after a pack, come back in place with the show's length.
                Insert(5, 1), Insert(6, 1), Menu("CmdTreeForm", 6, "DeleteItem"), "key LeftControl Z", "wait 1", "show",
                "click CmdTreeForm/LabelTxt#5", "click CmdTreeForm/LabelTxt#6 LeftShift", Menu("CmdTreeForm", 6, "PackageItem"),
                Menu("CmdTreeForm", 6, "DeleteItem"), "key LeftControl Z", "wait 1", "show", "click DesignMainForm/RedoBtn", "wait 1", "show",
                // The pack and a move in it are selected, deselected with the button and selected again by undo.
                "click CmdTreeForm/LabelTxt#5", "wait 0.5", "click PackTreeForm/LabelTxt#2 LeftControl", "wait 0.5",
                "click CmdTreeForm/DeselectBtn", "wait 0.5", "key LeftControl Z", "wait 1", "show",
                "click PackTreeForm/LabelTxt#2 LeftControl", "wait 0.5", "show");

            // Ctrl-click adds a second command, so the single-command panel closes; a click selects one again.
            Assert.Matches("LabelTxt#6 LeftControl\\n\\[form\\] CommandForm closed", output);
            Assert.Matches("Move3DXInput +input \"500\"", Shown(output, 1));
            Assert.Matches("Move3DXInput +input \"75\"", Shown(output, 2));
            // Undoing the click and the Ctrl-click gives back the selection made by the insert.
            Assert.Matches("Move3DXInput +input \"75\"", Shown(output, 3));
            string beforeInsert = Shown(output, 4);
            Assert.StartsWith("Land (8.0s~13.0s)", Rows(beforeInsert, "CmdTreeForm")[4]);
            // The take-off row, selected by the right-click before the insert, is selected again.
            Assert.Contains("TakeOffCmd/TakeOffTimeInput", beforeInsert);
            Assert.StartsWith("Move 3D", Rows(Shown(output, 5), "CmdTreeForm")[4]);
            Assert.Matches("Move3DXInput +input \"500\"", Shown(output, 6));
            Assert.StartsWith("Move 3D (14.0s~17.0s)", Rows(Shown(output, 7), "CmdTreeForm")[6]);
            Assert.Matches("TimeTxt +text \"00:00.0/00:22.0\"", Shown(output, 7));
            Assert.Equal(new[] { "Package", "Move", "Land" }, Rows(Shown(output, 8), "CmdTreeForm").Skip(4).Take(3).Select(r => r.Split(' ')[0]));
            Assert.Matches("TimeTxt +text \"00:00.0/00:22.0\"", Shown(output, 8));
            Assert.StartsWith("Land (14.0s~19.0s)", Rows(Shown(output, 9), "CmdTreeForm")[5]);
            Assert.Matches("TimeTxt +text \"00:00.0/00:19.0\"", Shown(output, 9));
            string reselected = Shown(output, 10);
            Assert.Matches("PackTreeForm:(\n  .*)*\n  TreeView/ItemPrefab/ColorImg#2 +image #3D3D3D", reselected);
            Assert.Contains("Move3DXInput", reselected);
            // A Ctrl-click then deselects the move: only the pack stays selected, so the command panel closes.
            string deselected = Shown(output, 11);
            Assert.Matches("PackTreeForm:(\n  .*)*\n  TreeView/ItemPrefab/ColorImg#2 +image #525352", deselected);
            Assert.DoesNotContain("CommandForm:", deselected);
        }

        [Fact]
        public void SavedCaseOpensAgainWithItsDronesCommandsAndPacks()
        {
            using var run = new ProgramRun();
            run.Run(NewCase, Insert(4, 1), Insert(5, 2), "click CmdTreeForm/LabelTxt#5", "click CmdTreeForm/LabelTxt#6 LeftShift",
                Menu("CmdTreeForm", 6, "PackageItem"), "type PackageForm/NameInput Wave", "click CmdTreeForm/LabelTxt#5",
                "click DroneTreeForm/DroneHomePrefab/AddBtn", "wait 1", "key LeftControl S", "wait 2");
            string output = run.Run(DesignCaseJobsTests.ToDesign, "click CaseListForm/ItemPrefab", "wait 4", "click DroneTreeForm/DroneHomePrefab/ExpandBtn",
                "click DroneTreeForm/DronePrefab/LabelTxt", "wait 1", "click CmdTreeForm/LabelTxt#5", "wait 1", "show");

            string shown = Shown(output, 1);
            Assert.Matches("DronePrefab/NumberInput#4 +input \"4\"", shown);
            Assert.Equal("Wave (8.0s~16.0s)", Rows(shown, "CmdTreeForm")[4]);
            Assert.Equal(new[] { "Wave", "Move", "Around" }, Rows(shown, "PackTreeForm").Select(r => r.Split(' ')[0]));
        }
    }
}
