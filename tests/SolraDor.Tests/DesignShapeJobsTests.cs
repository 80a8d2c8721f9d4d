/*
 * The design window's shape jobs and its 3D view, each started from the program's start and driven
 * through its console as a user would: shapes and their settings, textures, shape points, the shape
 * rows and menus, pointing and dragging in the 3D view, and save and reopen.
 */
using System.IO;
using System.Linq;
using BigGustave;
using BitMiracle.LibJpeg;
using Xunit;

namespace SolraDor.Tests
{
    /// <summary>
    /// Each test starts the program through ProgramRun, feeds it a script of console commands and
    /// checks the text the program printed in answer to them.
    /// </summary>
    public class DesignShapeJobsTests
    {
        /// <summary>From the start to a new, empty case in the design window.</summary>
        internal const string NewCase = "wait 5\n" + ShellJobsTests.LogIn + "\nclick ModuleMenuForm/DesignBtn\nwait 4\nclick NewCaseForm/ConfirmBtn\nwait 5";

        /// <summary>Adds the shape of the add menu's Nth entry (1 plane ... 6 sphere, 7 circle ring).</summary>
        private static string AddShape(int entry) =>
            "click DroneTreeForm/ShapeHomePrefab/AddBtn\nwait 0.5\nclick PopupForm/ShapeItemPrefab#" + entry + "\nwait 1.5";

        /// <summary>The text after the last occurrence of the command, where its result shows.</summary>
        private static string After(string output, string command) => output.Substring(output.LastIndexOf("> " + command));

        [Fact]
        public void EveryShapeKindIsAddedAndItsSettingsAreEditedInItsForm()
        {
            // Disposing the run at the end of the test takes care of the program it started.
            using var run = new ProgramRun();
            string output = run.Run(NewCase,
                AddShape(1), "type ShapeForm/PosXInput 500", "type ShapeForm/AngleYInput 30", "type ShapeForm/ScaleXInput 2",
                "type ShapeForm/PlaneLInput 3", "type ShapeForm/AisleInput 2", "slide ShapeForm/AlphaSlider 40",
                "choose ShapeForm/PivotDropdown 2", "toggle ShapeForm/ShowKeyPointTog off", "point PlaneShape", "show",
                "choose ShapeForm/ModeDropdown 1", "show",
                AddShape(2), "type ShapeForm/BoxLInput 4", "type ShapeForm/BoxHInput 6", "type ShapeForm/PosXInput 1900", "scene BoxShapeRoot/BoxShape",
                "type ShapeForm/PosXInput 25000", "type ShapeForm/PosYInput -500", "show",
                AddShape(3), "type ShapeForm/CylinderArcInput 8", "show",
                AddShape(4), "type ShapeForm/ConeHInput 2", "show",
                AddShape(5), "type ShapeForm/FrustumArcInput 10", "show",
                AddShape(6), "type ShapeForm/SphereLatInput 7", "show",
                AddShape(7), "type SpecificShapeForm/RingArcNumInput 20", "click DroneTreeForm/ShapeHomePrefab/ExpandBtn", "show");

            // The plane's section runs from the pointer check up to the change of mode, so the
            // later shapes' inputs cannot satisfy these asserts.
            string plane = output.Substring(output.IndexOf("> point PlaneShape"), output.IndexOf("> choose ShapeForm/ModeDropdown") - output.IndexOf("> point PlaneShape"));
            Assert.Matches("pointer at \\d+ \\d+ over .*PlaneShape/VFX_p/VFX", plane);
            Assert.Matches("PosXInput +input \"500\"", plane);
            Assert.Matches("AngleYInput +input \"30\"", plane);
            // The scale is shown with one decimal, so 2 reads as "2.0".
            Assert.Matches("ScaleXInput +input \"2.0\"", plane);
            Assert.Matches("PlaneLInput +input \"3\"", plane);
            Assert.Matches("AisleInput +input \"2\"", plane);
            Assert.Matches("AlphaTxt +text \"40 %\"", plane);
            // Dropdown entry 2 is shown with the label "Bottom".
            Assert.Matches("PivotDropdown +dropdown 2 \"Bottom\"", plane);
            // The section ends at the first add-button click after the mode change, which is where
            // the box is added.
            string diagonal = output.Substring(output.IndexOf("> choose ShapeForm/ModeDropdown"), output.IndexOf("> click DroneTreeForm/ShapeHomePrefab/AddBtn", output.IndexOf("> choose ShapeForm/ModeDropdown")) - output.IndexOf("> choose ShapeForm/ModeDropdown"));
            Assert.Matches("ModeDropdown +dropdown 1 \"Single diagonal\"", diagonal);
            // The single diagonal mode hides the plane's length input.
            Assert.DoesNotContain("PlaneLInput", diagonal);
            Assert.Matches("BoxLInput +input \"4\"", output);
            Assert.Matches("BoxHInput +input \"6\"", output);
            // A PosX of 1900 puts the box at 19 in the scene, so the input's units are a hundredth
            // of the scene's.
            Assert.Matches("BoxShapeRoot/BoxShape  active  pos \\(19, 1.5, 10\\)", output);
            // Out-of-range values are clamped: 25000 shows as 20000 and -500 as 0.
            Assert.Matches("PosXInput +input \"20000\"\\s+PosYInput +input \"0\"", output);
            Assert.Matches("CylinderArcInput +input \"8\"", output);
            Assert.Matches("ConeHInput +input \"2\"", output);
            Assert.Matches("FrustumArcInput +input \"10\"", output);
            Assert.Matches("SphereLatInput +input \"7\"", output);
            // The last show comes after the shape list is expanded, so it lists a row for every
            // shape added.
            string rows = After(output, "show");
            Assert.Matches("RingArcNumInput +input \"20\"", rows);
            // The first row's label has no "#N" suffix, which the optional group allows for.
            foreach (string kind in new[] { "Plane", "Box", "Cylinder", "Cone", "Frustum", "Sphere", "Ring" })
                Assert.Matches("ShapePrefab/LabelTxt(#\\d)? +text \"" + kind + "\"", rows);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void PngAndJpegTexturesAreImportedTiledAndRemoved()
        {
            using var run = new ProgramRun();
            // The images are written into the run's data folder before the program starts.
            Directory.CreateDirectory(run.DataFolder);
            string png = Path.Combine(run.DataFolder, "red.png"), jpeg = Path.Combine(run.DataFolder, "blue.jpg");
            WriteImages(png, jpeg);
            string output = run.Run(NewCase, AddShape(1),
                "click ShapeForm/TexBtn", "file " + png, "wait 1", "type ShapeForm/TileXInput 2", "type ShapeForm/OffsetYInput 0.5", "show",
                "click ShapeForm/RemoveBtn", "wait 0.5", "show",
                "click ShapeForm/TexBtn", "file " + jpeg, "wait 1", "show");

            // The png's section ends where the texture is removed, so the tiling and offset checks
            // see only the png import.
            string first = output.Substring(output.IndexOf("> file " + png), output.IndexOf("> click ShapeForm/RemoveBtn") - output.IndexOf("> file " + png));
            Assert.Matches("RemoveBtn +button \"Remove texture\"", first);
            // Tiling and offset are shown with two decimals.
            Assert.Matches("TileXInput +input \"2.00\"", first);
            Assert.Matches("OffsetYInput +input \"0.50\"", first);
            string removed = output.Substring(output.IndexOf("> click ShapeForm/RemoveBtn"), output.LastIndexOf("> click ShapeForm/TexBtn") - output.IndexOf("> click ShapeForm/RemoveBtn"));
            // The trailing space matches the button's row, not other text that starts with the
            // name; the removed section ends before the jpeg import.
            Assert.DoesNotContain("RemoveBtn ", removed);
            Assert.Matches("RemoveBtn +button \"Remove texture\"", After(output, "file " + jpeg));
            // Neither image may be rejected by the import.
            Assert.DoesNotContain("Texture import failed", output);
        }

        [Fact]
        public void ShapePointIsAddedPickedInTheViewMovedDuplicatedAndRemoved()
        {
            using var run = new ProgramRun();
            // Pressing P, then P with the left mouse button at (1000, 600), is the input that
            // leaves one shape point, as the PointCountTxt check expects.
            string output = run.Run(NewCase, AddShape(1), "toggle ShapeForm/ShowKeyPointTog off",
                "point 1000 600", "key P", "key P Mouse0", "wait 0.5", "click DroneTreeForm/DeselectBtn", "wait 0.5",
                "point ShapePoint", "press", "release", "wait 0.5", "show",
                "type ShapeForm/PointPosXInput 800", "click DroneTreeForm/DeselectBtn", "point ShapePoint", "press", "release", "wait 0.5",
                "key LeftControl D", "wait 0.5", "show", "key Delete", "wait 0.5", "show");

            // This is the text after the second pick, the one that comes after the point's X was
            // typed as 800.
            string picked = After(output, "point ShapePoint");
            Assert.Matches("PointCountTxt +text \"1\"", output);
            Assert.Matches("PointPos/PointPosXInput +input \"800\"", picked);
            // The section from the Ctrl+D duplicate up to Delete holds the count after the
            // duplicate.
            string duplicated = picked.Substring(picked.IndexOf("> key LeftControl D"), picked.IndexOf("> key Delete") - picked.IndexOf("> key LeftControl D"));
            Assert.Matches("PointCountTxt +text \"2\"", duplicated);
            // Delete takes the count back from 2 to 1.
            Assert.Matches("PointCountTxt +text \"1\"", After(output, "key Delete"));
        }

        [Fact]
        public void ShapeRowsLockHideDuplicateAndRemoveShapesAndTheHomeRowHidesThemAll()
        {
            using var run = new ProgramRun();
            // HideTog#3 hides the sphere's row; the drag from (1000, 600) to (1200, 650) runs
            // while LockTog is on.
            string output = run.Run(NewCase, AddShape(1), "toggle ShapeForm/ShowKeyPointTog off", AddShape(6),
                "click DroneTreeForm/ShapeHomePrefab/ExpandBtn", "toggle DroneTreeForm/LockTog on", "toggle DroneTreeForm/HideTog#3 on", "wait 0.3",
                "point SphereShape", "point 1000 600", "press", "point 1200 650", "release", "wait 0.5", "show",
                "rclick DroneTreeForm/ShapePrefab/LabelTxt#2", "wait 0.5", "click PopupForm/DuplicateItem", "wait 1", "show",
                "rclick DroneTreeForm/ShapePrefab/LabelTxt#3", "wait 0.5", "click PopupForm/DeleteItem", "wait 1", "show",
                "toggle DroneTreeForm/ShapeHomePrefab/HideTog on", "wait 0.3", "point PlaneShape");

            string locked = After(output, "release");
            // A hidden shape cannot be pointed at in the view.
            Assert.Contains("error: no active scene object matches 'SphereShape'", output);
            // The show after the drag still has to report a PosZ of 150.
            Assert.Matches("PosZInput +input \"150\"", locked);
            // Duplicating the sphere in row 2 adds a third row, also labelled Sphere.
            Assert.Matches("ShapePrefab/LabelTxt#3 +text \"Sphere\"", output);
            string removed = After(output, "click PopupForm/DeleteItem");
            Assert.DoesNotContain("LabelTxt#3", removed);
            Assert.Matches("ShapePrefab/LabelTxt#2 +text \"Sphere\"", removed);
            // Hiding the home row hides every shape, the plane included.
            Assert.Contains("error: no active scene object matches 'PlaneShape'", After(output, "toggle DroneTreeForm/ShapeHomePrefab/HideTog on"));
        }

        [Fact]
        public void DroneShapeAndCommandMarkerAreHoveredAndSelectedInTheView()
        {
            using var run = new ProgramRun();
            // NumInput 1 makes a case with one drone, which the later drone and command-marker
            // checks use.
            string output = run.Run("wait 5", ShellJobsTests.LogIn, "click ModuleMenuForm/DesignBtn", "wait 4",
                "type NewCaseForm/NumInput 1", "click NewCaseForm/ConfirmBtn", "wait 5", AddShape(1), "toggle ShapeForm/ShowKeyPointTog off",
                "point PlaneShape", "click DroneTreeForm/DeselectBtn", "wait 0.5", "press", "release", "wait 0.5", "show",
                "click DroneTreeForm/DroneHomePrefab/ExpandBtn", "click DroneTreeForm/DronePrefab", "key F", "wait 1.5",
                "click DesignMainForm/ShowImg", "click DesignMainForm/ShowCmdItem", "click DroneTreeForm/DeselectBtn", "wait 0.5",
                "point Drone", "press", "release", "wait 0.5", "show",
                "click DesignMainForm/ShowImg", "click DesignMainForm/ShowCmdItem", "wait 0.5", "point CalCmd", "press", "release", "wait 0.5", "show");

            string shape = output.Substring(output.IndexOf("> point PlaneShape"), output.IndexOf("> click DroneTreeForm/DroneHomePrefab/ExpandBtn") - output.IndexOf("> point PlaneShape"));
            Assert.Matches("pointer at \\d+ \\d+ over .*PlaneShape/VFX_p/VFX", shape);
            // Pressing on the plane in the view opens its form.
            Assert.Contains("[form] ShapeForm opened", shape.Substring(shape.IndexOf("> press")));
            string drone = output.Substring(output.IndexOf("> point Drone"));
            // After F the drone sits at pointer position (960, 540).
            Assert.Matches("pointer at 960 540 over .*DroneItemRoot/Drone", drone);
            Assert.Contains("[form] CmdTreeForm opened", drone);
            Assert.Matches("StartPosTxt +text \"\\(75, 25, 0\\)\"", drone);
            string marker = After(output, "point CalCmd");
            Assert.Matches("pointer at \\d+ \\d+ over .*CalCmdRoot/CalCmd", marker);
            // The marker's color image is checked against the shown hex color.
            Assert.Matches("ColorImg#2 +image #3D3D3D", marker);
        }

        [Fact]
        public void CommandMarkerDraggedAlongXMovesTheCommandAndUndoPutsItBack()
        {
            using var run = new ProgramRun();
            // Right-clicking row 4 and choosing the first command item adds the command that row 5
            // then opens.
            string output = run.Run("wait 5", ShellJobsTests.LogIn, "click ModuleMenuForm/DesignBtn", "wait 4",
                "type NewCaseForm/NumInput 1", "click NewCaseForm/ConfirmBtn", "wait 5",
                "click DroneTreeForm/DroneHomePrefab/ExpandBtn", "click DroneTreeForm/DronePrefab/LabelTxt", "wait 1",
                "rclick CmdTreeForm/LabelTxt#4", "wait 0.5", "click PopupForm/CmdItemPrefab#1", "wait 1", "click CmdTreeForm/LabelTxt#5", "wait 0.5",
                "type CommandForm/Move3DXInput 500", "type CommandForm/Move3DYInput 1000", "type CommandForm/Move3DZInput 300",
                "click CmdTreeForm/LabelTxt#5", "wait 0.5", "key F", "wait 1.5", "point Move3DCmd", "press", "release", "wait 0.3",
                "key X", "wait 0.3", "press", "point 1060 540", "point 1160 540", "release", "wait 0.5", "show",
                "click DesignMainForm/UndoBtn", "wait 1", "show");

            Assert.Matches("pointer at 960 540 over .*Move3DCmdRoot/Move3DCmd", output);
            // The section runs from the release after X is pressed up to the undo, so it shows the
            // values right after the drag.
            string dragged = output.Substring(output.IndexOf("> release", output.IndexOf("> key X")), output.IndexOf("> click DesignMainForm/UndoBtn") - output.IndexOf("> release", output.IndexOf("> key X")));
            // The negative lookahead fails the match when X is still 500, so the drag must have
            // changed it.
            Assert.Matches("Move3DXInput +input \"(?!500\")-?\\d+\"", dragged);
            // Y and Z staying at 1000 and 300 shows that the drag moved only along X.
            Assert.Matches("Move3DYInput +input \"1000\"", dragged);
            Assert.Matches("Move3DZInput +input \"300\"", dragged);
            // Undo brings X back to the typed value of 500.
            Assert.Matches("Move3DXInput +input \"500\"", After(output, "click DesignMainForm/UndoBtn"));
        }

        [Fact]
        public void ShapesTexturesAndSettingsComeBackWhenTheSavedCaseIsReopened()
        {
            using var run = new ProgramRun();
            Directory.CreateDirectory(run.DataFolder);
            string png = Path.Combine(run.DataFolder, "red.png");
            WriteImages(png, null);
            // Ctrl+S saves the case; the second Run then starts the program again on the same data
            // folder and opens the saved case from the list.
            run.Run(NewCase, AddShape(6), "click ShapeForm/TexBtn", "file " + png, "wait 1",
                "type ShapeForm/TileXInput 2", "type ShapeForm/SphereLonInput 16", "slide ShapeForm/AlphaSlider 40", "choose ShapeForm/PivotDropdown 2",
                AddShape(7), "type SpecificShapeForm/RingArcNumInput 20", "click DroneTreeForm/DeselectBtn", "key LeftControl S", "wait 2");
            string output = run.Run("wait 5", ShellJobsTests.LogIn, "click ModuleMenuForm/DesignBtn", "wait 4", "click CaseListForm/ItemPrefab", "wait 5",
                "click DroneTreeForm/ShapeHomePrefab/ExpandBtn", "click DroneTreeForm/ShapePrefab", "wait 1", "show",
                "click DroneTreeForm/ShapePrefab#2", "wait 1", "show");

            // IndexOf finds the first click on a shape row, so this part covers the sphere and
            // everything after it.
            string sphere = output.Substring(output.IndexOf("> click DroneTreeForm/ShapePrefab"));
            Assert.Matches("SphereLonInput +input \"16\"", sphere);
            Assert.Matches("PivotDropdown +dropdown 2 \"Bottom\"", sphere);
            Assert.Matches("AlphaTxt +text \"40 %\"", sphere);
            Assert.Matches("TileXInput +input \"2.00\"", sphere);
            Assert.Matches("RemoveBtn +button \"Remove texture\"", sphere);
            Assert.Matches("RingArcNumInput +input \"20\"", After(output, "click DroneTreeForm/ShapePrefab#2"));
            // The imported png is stored as a single file under the persistent ShapeTexture
            // folder.
            Assert.Single(Directory.GetFiles(Path.Combine(run.DataFolder, "persistent", "ShapeTexture"), "*.png", SearchOption.AllDirectories));
        }

        /// <summary>A small red PNG and, when a path is given, a blue JPEG.</summary>
        private static void WriteImages(string png, string jpeg)
        {
            // The PNG is 4 by 2 pixels, with no alpha channel.
            var builder = PngBuilder.Create(4, 2, false);
            for (int x = 0; x < 4; x++)
                for (int y = 0; y < 2; y++) builder.SetPixel(255, 0, 0, x, y);
            using (var stream = File.Create(png)) builder.Save(stream);
            if (jpeg == null) return;
            // Each of the two rows holds 4 pixels of 0, 0, 255 as 8-bit samples with 3 components
            // each.
            var rows = Enumerable.Range(0, 2).Select(_ => new SampleRow(Enumerable.Repeat(new byte[] { 0, 0, 255 }, 4).SelectMany(b => b).ToArray(), 4, 8, 3)).ToArray();
            using var image = new JpegImage(rows, Colorspace.RGB);
            using var file = File.Create(jpeg);
            image.WriteJpeg(file);
        }
    }
}
