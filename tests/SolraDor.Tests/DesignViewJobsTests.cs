/*
 * The design window's view settings, each started from the program's start and driven through its
 * console as a user would: the Path menu, the Display menu and the quick menu, the Scene menu with
 * the grid size, the electric fence, and the camera keys. The 3D view is read with `scene`.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static SolraDor.Tests.DesignCaseJobsTests;

namespace SolraDor.Tests
{
    /// <summary>
    /// The class holds no state between tests; each test starts its own ProgramRun.
    /// </summary>
    public class DesignViewJobsTests
    {
        /// <summary>A new case of ten drones on a 20 m × 20 m grid, open in the design window.</summary>
        private const string Design = ToDesign + "\n" + "type NewCaseForm/NameInput view\ntype NewCaseForm/NumInput 10\n" +
            "type NewCaseForm/GridXInput 20\ntype NewCaseForm/GridYInput 20\nclick NewCaseForm/ConfirmBtn\nwait 5";

        /// <summary>At the next start with the same data folder: the saved case opened from the case list.</summary>
        private const string Reopen = ToDesign + "\nclick CaseListForm/ItemPrefab\nwait 5";

        /// <summary>What the command printed: from its line to the next command's.</summary>
        private static string Block(string output, string command)
        {
            // After throws if the command never appears, so a missing command fails the test.
            string after = After(output, command);
            // Each later command's echo starts a new line with "> ", which marks where this
            // command's printout ends.
            int next = after.IndexOf("\n> ", StringComparison.Ordinal);
            // The last command's block runs to the end of the output.
            return next < 0 ? after : after.Substring(0, next);
        }

        /// <summary>The main camera's position and rotation as each `scene` printed them, in order.</summary>
        private static List<(float[] pos, float[] rot)> CameraPoses(string output)
        {
            // The separator is the whole string ", ", matching how the scene printout joins the
            // numbers.
            float[] Parse(string v) => v.Split(", ").Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            // The fields are separated by two spaces, as `scene` prints them.
            return Regex.Matches(output, @"Main Camera  active  pos \(([^)]*)\)  rot \(([^)]*)\)")
                .Select(m => (Parse(m.Groups[1].Value), Parse(m.Groups[2].Value))).ToList();
        }

        [Fact]
        public void PathMenuShowsTheSelectedDronesPathWithTheChosenCountAndColour()
        {
            using var run = new ProgramRun();
            // Drone #2 is selected after the Show path choices, and each later Path menu choice is
            // followed by a scene query of the objects it touches.
            string output = run.Run(Design,
                "click DesignMainForm/PathImg", "click PathMenu/ShowPathItem", "click ShowPathTog/ShowAll",
                "click DroneTreeForm/DroneHomePrefab/ExpandBtn", "click DronePrefab#2", "wait 0.5", "scene LineRenderer", "scene PathLabel",
                "click DesignMainForm/PathImg", "click PathMenu/PathCountItem", "click PathCountTog/PathOne", "scene Path_2/LineRenderer",
                "click DesignMainForm/PathImg", "click PathMenu/PathCountItem", "click PathCountTog/PathCur", "scene Path_2/LabelNode",
                "click DesignMainForm/PathImg", "click PathMenu/PathColorItem", "click PathColorTog/ColorItemPrefab#3", "scene Path_1/LineRenderer",
                "click DesignMainForm/PathImg", "click PathMenu/DeltaMoveItem", "click DesignMainForm/PathImg", "show");

            string onePath = Block(output, "scene LineRenderer");
            // With drone #2 selected, only Path_2 is active; the printed line value is 4 for both
            // paths.
            Assert.Matches("Path_1/LineRenderer  inactive .* line 4 #FF0000", onePath);
            Assert.Matches("Path_2/LineRenderer  active .* line 4 #FF0000", onePath);
            // The other nine of the ten paths are all printed inactive.
            Assert.Equal(9, Regex.Matches(onePath, "  inactive ").Count);
            // Drone #2's path label sits at (1.25, 1, 0.25) and reads 200cm.
            Assert.Matches("Path_2/LabelNode/PathLabel  active  pos \\(1.25, 1, 0.25\\).* text \"200cm\"", Block(output, "scene PathLabel"));
            // One command lowers Path_2's printed line value from 4 to 2.
            Assert.Matches("line 2 #FF0000", Block(output, "scene Path_2/LineRenderer"));
            // Up to now leaves Path_2's label node with no children.
            Assert.Matches("Path_2/LabelNode  active .* children 0 ", Block(output, "scene Path_2/LabelNode"));
            // Colour #3 prints as #0000FF.
            Assert.Matches("line 0 #0000FF", Block(output, "scene Path_1/LineRenderer"));
            string menu = After(output, "show");
            // A row that ends right after its label carries no ✓, so the tick is now on ShowOne
            // rather than ShowAll.
            Assert.Matches("ShowAll +clickable \"All drones\"\n", menu);
            Assert.Matches("ShowOne +clickable \"Selected drone\" \\| \"✓\"", menu);
            Assert.Matches("PathCur +clickable \"Up to now\" \\| \"✓\"", menu);
            Assert.Matches("PathOne +clickable \"One command\"\n", menu);
            Assert.Matches("ColorItemPrefab#3 +clickable \"✓\"", menu);
            Assert.Matches("ColorItemPrefab +clickable\n", menu);
            // Move by steps was clicked once and shows no tick.
            Assert.Matches("DeltaMoveItem +clickable \"Move by steps\"\n", menu);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void DisplayMenuAndQuickMenuTurnTheSceneObjectsOffAndTheFenceOn()
        {
            using var run = new ProgramRun();
            // Space opens the quick menu each time and one item is clicked; the final bare "click
            // QuickForm" is asserted below to close the form.
            string output = run.Run(Design, "click DesignMainForm/ShowImg", "click ShowMenu/ShowNumItem",
                "key Space", "wait 0.5", "show", "click QuickForm/ShowElectricFenceItem", "wait 0.5",
                "key Space", "wait 0.5", "click QuickForm/ShowTriggerItem", "wait 0.5",
                "key Space", "wait 0.5", "click QuickForm/ShowDroneItem", "wait 0.5",
                "key Space", "wait 0.5", "click QuickForm/ShowCmdItem", "wait 0.5",
                "key Space", "wait 0.5", "click QuickForm/ShowLenItem", "wait 0.5",
                "key Space", "wait 0.5", "click QuickForm/ShowShapeItem", "wait 0.5",
                "key Space", "wait 0.5", "click QuickForm", "wait 0.5",
                "scene DroneTime/Number", "scene Trigger", "scene DroneItemRoot/Drone", "scene TakeOffCmd", "scene LabelNode", "scene ElectricFence",
                "click DesignMainForm/ShowImg", "show");

            // At the first show only Numbers is off, having been turned off through the Display
            // menu; Commands is still ticked and the fence not yet.
            string quick = Block(output, "show");
            Assert.Matches("ShowNumItem +clickable \"Numbers\"\n", quick);
            Assert.Matches("ShowCmdItem +clickable \"Commands\" \\| \"✓\"", quick);
            Assert.Matches("ShowElectricFenceItem +clickable \"Electric fence\"\n", quick);
            // The trailing newline matches the bare click and not the "click QuickForm/..." item
            // clicks.
            Assert.Contains("[form] QuickForm closed", After(output, "click QuickForm\n"));
            // Each of the ten drones' numbers is inactive.
            Assert.Equal(10, Regex.Matches(Block(output, "scene DroneTime/Number"), "Number  inactive ").Count);
            // The 14 triggers stay active with their renderers off.
            Assert.Equal(14, Regex.Matches(Block(output, "scene Trigger"), "Trigger  active .* renderer off").Count);
            Assert.Equal(10, Regex.Matches(Block(output, "scene DroneItemRoot/Drone"), "Drone  inactive ").Count);
            Assert.Equal(10, Regex.Matches(Block(output, "scene TakeOffCmd"), "TakeOffCmd  inactive ").Count);
            Assert.Equal(10, Regex.Matches(Block(output, "scene LabelNode"), "LabelNode  inactive ").Count);
            // The fence is at the 20 m ground's middle, (10, 0, 10), with scale 2 by 2.
            Assert.Matches("ElectricFence  active  pos \\(10, 0, 10\\) .* scale \\(2, 0.1, 2\\)", Block(output, "scene ElectricFence"));
            // This is the Display menu after it is opened again at the end.
            string menu = After(output, "click DesignMainForm/ShowImg\n> show");
            // All six rows show a label with no tick after the quick menu clicks.
            foreach (string row in new[] { "ShowNumItem", "ShowCmdItem", "ShowLenItem", "ShowDroneItem", "ShowShapeItem", "ShowTriggerItem" })
                Assert.Matches(row + " +clickable \"[A-Za-z]+\"\n", menu);
            // The fence row ends ticked after its quick menu click.
            Assert.Matches("ShowElectricFenceItem +clickable \"Electric fence\" \\| \"✓\"", menu);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void SceneMenuSetsTheGridPresetTheEnvironmentAndTheGridSizeHeldAtItsLimit()
        {
            using var run = new ProgramRun();
            // GridItemPrefab is the "10m X 10m" preset; the custom grid size is set after it and
            // the preset is chosen again after a save.
            string output = run.Run(Design,
                "click DesignMainForm/SceneImg", "click SceneMenu/GridItem", "click GridTog/GridItemPrefab", "wait 4",
                "scene Ground/TileItemRoot", "scene BaseStationPole",
                "click DesignMainForm/SceneImg", "click SceneMenu/EnvItem", "click EnvTog/EnvItemPrefab#2", "wait 0.5", "scene",
                "click DesignMainForm/SceneImg", "click SceneMenu/GridSizeItem", "wait 1",
                "type GridSizeForm/GridXInput 30", "type GridSizeForm/GridYInput 500", "show",
                "type GridSizeForm/GridYInput 12", "click GridSizeForm/ConfirmBtn", "wait 6",
                "scene Ground/BlockItemRoot", "scene Label", "click DesignMainForm/SceneImg", "show",
                "click DesignMainForm/FileImg", "click DesignMainForm/SaveCaseItem", "wait 0.5", "click DesignMainForm/SceneImg",
                "click SceneMenu/GridItem", "click GridTog/GridItemPrefab", "wait 4", "click DesignMainForm/SceneImg", "show",
                "click DesignMainForm/FileImg", "click DesignMainForm/SaveCaseItem", "wait 0.5", "click DesignMainForm/ExitBtn", "wait 4",
                "click ModuleMenuForm/DesignBtn", "wait 4", "click CaseListForm/ItemPrefab", "wait 5", "scene BaseStationPole");

            // The preset lays 100 tiles, all of them active.
            Assert.Matches("Ground/TileItemRoot  active .* children 100 \\(100 active\\)", Block(output, "scene Ground/TileItemRoot"));
            // A pole stands at (10, 0.7, 10).
            Assert.Matches("BaseStationPole  active  pos \\(10, 0.7, 10\\)", Block(output, "scene BaseStationPole"));
            // "scene\n" matches only the bare scene command, whose printout holds the skybox.
            Assert.Contains("skybox \"Skybox_Night\"", Block(output, "scene\n"));
            // The typed 500 is held at the 200 limit.
            Assert.Matches("GridYInput +input \"200\"", Block(output, "show"));
            Assert.Matches("Ground/BlockItemRoot  inactive .* children 1436 ", Block(output, "scene Ground/BlockItemRoot"));
            string poles = Block(output, "scene Label");
            // On the 30 × 12 ground, A2 stands at (30, 0.7, 12).
            Assert.Matches("BaseStationPole/Label  active  pos \\(30, 0.7, 12\\) .* text \"A2\"", poles);
            // A3 stands at (30, 0.7, 0).
            Assert.Matches("BaseStationPole/Label  active  pos \\(30, 0.7, 0\\) .* text \"A3\"", poles);
            // menu is the Scene menu shown after the custom size, and preset is the output from
            // the next File click onward.
            string menu = After(output, "click DesignMainForm/SceneImg\n> show"), preset = After(menu, "click DesignMainForm/FileImg");
            // Trimming the preset part leaves only the custom-size menu.
            menu = menu.Substring(0, menu.Length - preset.Length);
            Assert.Matches("GridItemPrefab +clickable \"10m X 10m\"\n", menu);
            // After the custom size, no grid option carries a tick.
            Assert.DoesNotContain("m\" | \"✓\"", menu);
            Assert.Matches("EnvItemPrefab#2 +clickable \"Night\" \\| \"✓\"", menu);
            // Choosing the preset again ticks it.
            Assert.Matches("GridItemPrefab +clickable \"10m X 10m\" \\| \"✓\"", preset);
            Assert.Contains("Asterisk", preset);
            // After the exit and reopen, the pole is back at (10, 0.7, 10), so the preset was
            // saved with the case.
            Assert.Matches("BaseStationPole  active  pos \\(10, 0.7, 10\\)", After(preset, "scene BaseStationPole"));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ElectricFenceTakesTheSizeSetInItsFormAndIsSavedWithTheCase()
        {
            using var run = new ProgramRun();
            // The first show reads the form's initial values before any typing.
            string output = run.Run(Design, "click DesignMainForm/SceneImg", "click SceneMenu/EfenceItem", "wait 1", "show",
                "type EfenceForm/MinXInput -500", "type EfenceForm/MaxXInput 3000", "type EfenceForm/MinYInput -200",
                "type EfenceForm/MaxYInput 800", "click EfenceForm/ConfirmBtn", "wait 0.5",
                "click DesignMainForm/ShowImg", "click ShowMenu/ShowElectricFenceItem", "scene ElectricFence",
                "click DesignMainForm/FileImg", "click DesignMainForm/SaveCaseItem", "wait 0.5");
            // The same data folder is used, so Reopen opens the case saved above.
            string reopened = run.Run(Reopen, "click DesignMainForm/SceneImg", "click SceneMenu/EfenceItem", "wait 1", "show", "scene ElectricFence");

            Assert.Matches("MinXInput +input \"0\"", Block(output, "show"));
            Assert.Matches("MaxXInput +input \"2000\"", Block(output, "show"));
            // The inputs read as centimetres over 100 to give metres: X from −5 to 30 m gives
            // centre 12.5 and scale 3.5; Y from −2 to 20 m, with MaxY at 2000 as read back below,
            // gives centre 9 and scale 2.2.
            Assert.Matches("ElectricFence  active  pos \\(12.5, 0, 9\\) .* scale \\(3.5, 0.1, 2.2\\)", Block(output, "scene ElectricFence"));
            Assert.Matches("MinXInput +input \"-500\"", reopened);
            Assert.Matches("MaxXInput +input \"3000\"", reopened);
            Assert.Matches("MinYInput +input \"-200\"", reopened);
            // The typed 800 is not what reads back: MaxY stays 2000.
            Assert.Matches("MaxYInput +input \"2000\"", reopened);
            Assert.Matches("ElectricFence  active  pos \\(12.5, 0, 9\\) .* scale \\(3.5, 0.1, 2.2\\)", Block(reopened, "scene ElectricFence"));
            Assert.DoesNotContain("Exception", output + reopened);
        }

        [Fact]
        public void CameraKeysMoveTheMainCameraAsTheHotKeyTableSays()
        {
            using var run = new ProgramRun();
            // Each `scene` command prints one camera pose, 16 in all, and the waits let the preset
            // views and F settle first.
            string output = run.Run(Design, "scene", "key W", "scene", "key A", "scene", "key E", "scene", "key LeftShift W", "scene",
                "key Keypad7", "wait 3", "scene", "key Keypad1", "wait 3", "scene", "key LeftControl Keypad1", "wait 3", "scene",
                "key LeftControl Keypad3", "wait 3", "scene", "key Keypad3", "wait 3", "scene", "key F", "wait 3", "scene",
                "mouse 3 0 Mouse2", "scene", "mouse 3 0 LeftShift Mouse2", "scene", "mouse 3 0 Mouse1", "scene", "scroll 0.1", "scene", "key F", "wait 2",
                "click DroneTreeForm/DroneHomePrefab/ExpandBtn", "click DronePrefab#2", "wait 0.5", "key F", "wait 2", "scene");

            var poses = CameraPoses(output);
            Assert.Equal(16, poses.Count);
            // The poses are compared exactly, as the scene printout rounds them.
            void At(int i, float x, float y, float z, float pitch, float yaw)
            {
                Assert.Equal(new[] { x, y, z }, poses[i].pos);
                Assert.Equal(new[] { pitch, yaw, 0f }, poses[i].rot);
            }
            // The case opens with the camera at its home, 7 m up and 3 m before the ground's middle, looking at it.
            At(0, 10, 7, -3, 28.81f, 0);
            // W moves forward along the view, A left, E up; a held Shift is no part of W's hot key.
            Assert.True(poses[1].pos[1] < 7 && poses[1].pos[2] > -3 && poses[1].pos[0] == 10);
            // A moves along x only and keeps the height.
            Assert.True(poses[2].pos[0] < 10 && poses[2].pos[1] == poses[1].pos[1]);
            Assert.True(poses[3].pos[1] > poses[2].pos[1]);
            // Shift+W leaves the camera where E put it.
            Assert.Equal(poses[3].pos, poses[4].pos);
            // The preset views fit the 20 m ground: top, front, back, left, right; F goes home.
            At(5, 10, 29.85f, 10, 90, 0);
            // The front view, pose 6, looks along +z from 10.44 m before the ground; pose 7 is the
            // back view, turned 180° from 30.44 m.
            At(6, 10, 2.5f, -10.44f, 0, 0);
            At(7, 10, 2.5f, 30.44f, 0, 180);
            At(8, -10.44f, 2.5f, 10, 0, 90);
            At(9, 30.44f, 2.5f, 10, 0, 270);
            At(10, 10, 7, -3, 28.81f, 0);
            // Middle drag orbits about the focus (3 × 5°), Shift-middle drag pans, right drag looks round in place.
            At(11, 6.64f, 7, -2.56f, 28.81f, 15);
            // The pan keeps the height at 7 m and moves further left of the orbit pose.
            Assert.True(poses[12].pos[0] < 6.64f && poses[12].pos[1] == 7);
            Assert.Equal(poses[11].rot, poses[12].rot);
            Assert.Equal(poses[12].pos, poses[13].pos);
            // The right drag adds 3 × 5° to the orbit's 15° yaw, giving 30°, without moving the
            // camera.
            Assert.Equal(30, poses[13].rot[1]);
            // The wheel moves along the view; F with a drone selected glides to 2.4 m before it.
            Assert.True(poses[14].pos[1] < 7 && poses[14].rot.SequenceEqual(poses[13].rot));
            // The camera keeps its 28.81° pitch and faces drone #2 from 2.4 m.
            At(15, 1.25f, 1.16f, -1.85f, 28.81f, 0);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ViewSettingsAreKeptForTheNextStart()
        {
            using var run = new ProgramRun();
            // These settings are changed in the first run without saving the case.
            run.Run(Design, "click DesignMainForm/PathImg", "click PathMenu/PathColorItem", "click PathColorTog/ColorItemPrefab#5",
                "click DesignMainForm/SceneImg", "click SceneMenu/EnvItem", "click EnvTog/EnvItemPrefab#2",
                "click DesignMainForm/ShowImg", "click ShowMenu/ShowDroneItem", "wait 0.5");
            // The second run reopens the case with the same data folder and reads back those
            // settings.
            string output = run.Run(Reopen, "scene", "scene Path_1/LineRenderer", "scene DroneItemRoot/Drone", "key Space", "wait 0.5", "show");

            Assert.Contains("skybox \"Skybox_Night\"", output);
            // Colour #5 prints as #00FFFF.
            Assert.Matches("Path_1/LineRenderer  active .* line 4 #00FFFF", output);
            // All ten drones are still hidden.
            Assert.Equal(10, Regex.Matches(output, "Drone  inactive ").Count);
            Assert.Matches("ShowDroneItem +clickable \"Drones\"\n", output);
            // Numbers was never changed, so it stays ticked.
            Assert.Matches("ShowNumItem +clickable \"Numbers\" \\| \"✓\"", output);
        }
    }
}
