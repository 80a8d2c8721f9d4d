/*
 * The preview module's jobs, each started from the program's start and driven through its console
 * as a user would: open a case, play, the drone panel, checks, settings, hot keys and exit. The case
 * is imported through Add and the file dialog from Data/Cross.json, a command file as Design exports
 * it: drone 1 flies from (0,0) to (10,0) and drone 2 from (5,-5) to (5,5), both at 3 m from time
 * 20 to 120, so both are at (5,0,3) at time 70, where drone 1 turns from red to green; drone 2 then
 * flies back 6 m in 1 s.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace SolraDor.Tests
{
    /// <summary>
    /// Each fact drives a fresh ProgramRun through console commands and then matches the text it
    /// printed. The "show" dumps list form elements as name, kind and value.
    /// </summary>
    public class PreviewJobsTests
    {
        /// <summary>
        /// Login, open the preview module, and wait for it to load. Every job starts from this.
        /// </summary>
        private const string OpenPreview = ShellJobsTests.LogIn + "\nclick ModuleMenuForm/PreviewBtn\nwait 4";
        private const string Import = "click ExeCasesForm/AddBtn\nfile Data/Cross.json\nwait 2";
        /// <summary>
        /// Opens the first listed case without importing. It is used in a second Run, and it relies
        /// on the case and settings that the first Run left behind.
        /// </summary>
        private const string OpenFirstCase = OpenPreview + "\nclick ExeCasesForm/Toggle\nclick ExeCasesForm/SelectBtn\nwait 4";
        private const string ImportAndOpen = OpenPreview + "\n" + Import + "\nclick ExeCasesForm/Toggle\nclick ExeCasesForm/SelectBtn\nwait 4";

        /// <summary>
        /// Returns the output from the last echo of the command. A repeated command such as "show"
        /// therefore gives the latest dump. It throws if the command never ran.
        /// </summary>
        private static string After(string output, string command) => output.Substring(output.LastIndexOf("> " + command, StringComparison.Ordinal));

        [Fact]
        public void OpenedCaseShowsItsDronesAtTheirStartAndADeletedRowLeavesTheList()
        {
            using var run = new ProgramRun();
            // This first Run creates the three-drone Design case Square. The panel assertions
            // below find it opened in the second Run.
            run.Run("wait 3", ShellJobsTests.LogIn, "click ModuleMenuForm/DesignBtn", "wait 4",
                "type NewCaseForm/NameInput Square", "type NewCaseForm/NumInput 3", "click NewCaseForm/ConfirmBtn", "wait 4");

            // The first Add is cancelled, and then the real import runs. Toggle#2 opens Square, so
            // DelBtn#2 hits the open case and is refused, MidBtn dismisses the refusal, and DelBtn
            // with LeftBtn deletes Cross.
            string output = run.Run("wait 3", OpenPreview, "click ExeCasesForm/AddBtn", "cancel", "wait 1", Import, "show", "click ExeCasesForm/Toggle#2", "click ExeCasesForm/SelectBtn", "wait 4",
                "click PreviewMainForm/DronePanelBtn", "wait 1", "show",
                "click PreviewMainForm/CaseBtn", "wait 1", "click ExeCasesForm/DelBtn#2", "wait 1", "click MsgDialogForm/MidBtn", "wait 0.5",
                "click ExeCasesForm/DelBtn", "wait 1", "click MsgDialogForm/LeftBtn", "wait 1", "show");

            // The final dump, taken after the deletion.
            string list = After(output, "show");
            Assert.Matches("NameTxt +text \"Cross\"", output);
            Assert.Matches("TypeTxt#2 +text \"Design\"", output);
            // Starts at the panel click, so the Square title cannot match text printed earlier.
            string panel = output.Substring(output.IndexOf("> click PreviewMainForm/DronePanelBtn"));
            Assert.Matches("TitleTxt +text \"Square\"", panel);
            Assert.Matches("DroneInfoForm:\n +TitleTxt +text \"Drones: 3\"", panel);
            // The third drone's start position, as the Square case lays it out.
            Assert.Matches("PosTxt#3 +text \"\\(1.8,0.2,0.0\\)\"", panel);
            Assert.Contains("[form] TipShowForm: \"Case import cancelled!\"", output);
            Assert.Contains("[form] TipShowForm: \"Case imported!\"", output);
            Assert.Contains("\"Cannot delete the current case!\"", output);
            Assert.Contains("delete the case \"Cross\"?", output);
            // Cross must be gone only from the final list. Earlier output still names it.
            Assert.DoesNotContain("Cross", list);
            Assert.Matches("NameTxt +text \"Square\"", list);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void PlayPauseSeekLoopAndSpeedMoveTheDronesThroughTheCase()
        {
            using var run = new ProgramRun();
            string output = run.Run("wait 3", ImportAndOpen, "click PreviewMainForm/DronePanelBtn", "wait 1",
                "show", "click TimeForm/PlayBtn", "wait 1", "show", "click TimeForm/PauseBtn",
                "slide TimeForm/TimeSlider 70", "wait 0.3", "show",
                "click TimeForm/TimeScaleAddBtn", "click TimeForm/TimeScaleAddBtn", "click TimeForm/TimeScaleAddBtn", "wait 0.21", "show",
                "click TimeForm/TimeScaleSubBtn", "click TimeForm/TimeScaleSubBtn", "click TimeForm/TimeScaleSubBtn", "click TimeForm/TimeScaleSubBtn", "wait 0.22", "show",
                "toggle TimeForm/LoopTog off", "click TimeForm/TimeScaleAddBtn", "click TimeForm/TimeScaleAddBtn", "click TimeForm/TimeScaleAddBtn",
                "click TimeForm/PlayBtn", "wait 3", "show");

            // The first dump, taken before Play.
            string start = output.Substring(output.IndexOf("> show"));
            Assert.Matches("PosTxt +text \"\\(0.0,0.0,0.0\\)\"", start);
            Assert.Matches("PosTxt#2 +text \"\\(5.0,-5.0,0.0\\)\"", start);
            // Only the text printed while playing, between the Play and Pause clicks.
            string playing = output.Substring(output.IndexOf("> click TimeForm/PlayBtn"), output.IndexOf("> click TimeForm/PauseBtn") - output.IndexOf("> click TimeForm/PlayBtn"));
            Assert.Matches("PauseBtn +button \"Pause\"", playing);
            // The range 9 to 14 absorbs jitter in the one-second wait.
            Assert.Matches("TimeTxt +text \"(9|1[0-4])/130\"", playing);
            string seek = After(output, "slide TimeForm/TimeSlider 70");
            Assert.Matches("TimeTxt +text \"70/130\"", seek);
            // At time 70 both drones meet at (5,0,3). Drone 1 has just turned green and drone 2 is
            // still blue.
            Assert.Matches("PosTxt +text \"\\(5.0,0.0,3.0\\)\"", seek);
            Assert.Matches("ColorImg +image #00FF00", seek);
            Assert.Matches("PosTxt#2 +text \"\\(5.0,0.0,3.0\\)\"", seek);
            Assert.Matches("ColorImg#2 +image #0000FF", seek);
            // The waits 0.21 and 0.22 differ only so that After can find each dump after its own
            // speed clicks.
            Assert.Matches("TimeScaleTxt +text \"4.0X\"", After(output, "wait 0.21"));
            Assert.Matches("TimeScaleTxt +text \"0.5X\"", After(output, "wait 0.22"));
            // With looping off and the speed raised, three seconds carry play to the end. It then
            // stops there and the Play button comes back.
            string end = After(output, "wait 3");
            Assert.Matches("TimeTxt +text \"130/130\"", end);
            Assert.Matches("PlayBtn +button \"Play\"", end);
            Assert.Matches("LoopTog +toggle off", end);
        }
        [Fact]
        public void DronePanelShowsEachDronesTaskPositionAndSpeedAndTheNumberToggleIsKept()
        {
            using var run = new ProgramRun();
            string output = run.Run("wait 3", ImportAndOpen, "click PreviewMainForm/DronePanelBtn", "wait 1",
                "slide TimeForm/TimeSlider 125", "wait 0.3", "show", "toggle DroneInfoForm/ShowNumTog off", "wait 0.3");
            // A new Run of the same program. It shows whether the number toggle kept its setting.
            string next = run.Run("wait 3", OpenFirstCase, "click PreviewMainForm/DronePanelBtn", "wait 1", "show");

            string panel = After(output, "show");
            // At time 125 drone 1 has finished at its end point.
            Assert.Matches("PosTxt +text \"\\(10.0,0.0,3.0\\)\"", panel);
            Assert.Matches("TaskTxt#2 +text \"Move 3D\"", panel);
            Assert.Matches("StepTxt#2 +text \"3\"", panel);
            Assert.Matches("PosTxt#2 +text \"\\(5.0,2.0,3.0\\)\"", panel);
            // Drone 2 is on its third step, the 6 m return in 1 s, so it shows 6.00 m/s.
            Assert.Matches("SpeedTxt#2 +text \"6.00m/s\"", panel);
            Assert.Matches("ShowNumTog +toggle off", next);
        }

        [Fact]
        public void CheckLimitsShowTheOverSpeedAndCollisionPeriodsAndRaisingTheSpeedLimitClearsThem()
        {
            using var run = new ProgramRun();
            string output = run.Run("wait 3", ImportAndOpen, "click PreviewMainForm/DronePanelBtn", "wait 1",
                "click PreviewMainForm/CheckBtn", "wait 1", "show", "scene PreviewDrone/Range", "click CheckForm/SpeedSubBtn", "wait 1",
                "click DroneInfoForm/SpeedBtn", "wait 0.31", "show", "click DroneInfoForm/CollideBtn", "wait 0.32", "show",
                "click CheckForm/SpeedAddBtn", "wait 1", "show", "toggle CheckForm/ShowCollideTog off", "wait 0.33", "scene PreviewDrone/Range",
                "click PreviewMainForm/ExitBtn", "wait 1", "click MsgDialogForm/LeftBtn", "wait 4", "click ModuleMenuForm/BackBtn", "wait 2",
                "click LoginForm/LanBtn", "wait 1", "click LanguageForm/RestartBtn", "wait 3", OpenFirstCase,
                "click PreviewMainForm/CheckBtn", "wait 1", "show", "scene PreviewDrone/Range");

            string limits = output.Substring(output.IndexOf("CheckForm:"));
            // The first check dump shows the default limits.
            Assert.Matches("SpeedTxt +text \"8.0m/s\"", limits);
            Assert.Matches("CollideTxt +text \"1.5m\"", limits);
            // Only the first DroneInfoForm dump is searched. At the 8.0 limit, drone 2's 6 m/s
            // raises no speed flag.
            Assert.DoesNotContain("SpeedBtn", output.Substring(output.IndexOf("DroneInfoForm:"), output.IndexOf("CheckForm:") - output.IndexOf("DroneInfoForm:")));
            string speed = After(output, "wait 0.31");
            // One SpeedSubBtn click lowers the limit to 5.0, and drone 2 becomes flagged.
            Assert.Matches("SpeedTxt +text \"5.0m/s\"", speed);
            Assert.Matches("TempTitle +text \"Speed: drone 2\"", speed);
            Assert.Matches("TempTime/KeyItem +image #0000FF at 738.5 width 67.7", speed);
            string collide = After(output, "wait 0.32");
            // The title ends after "drone ", with nothing following it.
            Assert.Matches("TempTitle +text \"Collision: drone \"", collide);
            Assert.Matches("TempTime/KeyItem +image #0000FF at 369.2 width 129.2", collide);
            string cleared = After(output, "click CheckForm/SpeedAddBtn");
            Assert.Matches("SpeedTxt +text \"8.0m/s\"", cleared);
            Assert.DoesNotContain("SpeedBtn", cleared);
            // Raising the limit clears the speed flags and the temp track, but the collision
            // button stays.
            Assert.Matches("DroneInfoPrefab/CollideBtn#2 +button", cleared);
            Assert.DoesNotContain("TempTitle", cleared);
            // Just the dump printed when the check panel opened, before any change.
            string opened = output.Substring(output.IndexOf("CheckForm:"), output.IndexOf("> click CheckForm/SpeedSubBtn") - output.IndexOf("CheckForm:"));
            string off = output.Substring(output.IndexOf("> wait 0.33"), output.IndexOf("> click PreviewMainForm/ExitBtn") - output.IndexOf("> wait 0.33"));
            // The last show comes after the language restart and the case reopening. It proves the
            // collide toggle stayed off.
            string restarted = After(output, "show");
            Assert.Matches("ShowCollideTog +toggle on", opened);
            Assert.Matches("ShowCollideTog +toggle off", restarted);
            Assert.Contains("Shutdown Game Framework (Restart)", output);
            Assert.Matches("Range +active", opened);
            foreach (string hidden in new[] { off, restarted })
            {
                // A line reading "Range inactive" does not match "Range +active", so DoesNotMatch
                // rules out any line that still shows the range as active.
                Assert.Matches("Range +inactive", hidden);
                Assert.DoesNotMatch("Range +active", hidden);
            }
        }

        [Fact]
        public void SettingsCycleTheEnvironmentAndAreAsSetAfterARestart()
        {
            using var run = new ProgramRun();
            string output = run.Run("wait 3", ImportAndOpen, "click PreviewMainForm/SettingBtn", "wait 1", "show",
                "click SettingForm/SkyboxAddBtn", "click SettingForm/SkyboxAddBtn", "click SettingForm/SkyboxAddBtn",
                "click SettingForm/GroundSubBtn", "type SettingForm/GridXInput 20", "wait 2", "type SettingForm/GridYInput 500", "wait 2",
                "slide SettingForm/BrightSlider 0.5", "wait 0.3", "show");
            // A second Run checks that every setting kept its value.
            string next = run.Run("wait 3", OpenFirstCase, "click PreviewMainForm/SettingBtn", "wait 1", "show");

            Assert.Matches("SkyboxTxt +text \"Sky 1\"", output);
            // Searched in the whole output, so it finds the first dump's defaults.
            Assert.Matches("BrightSlider +slider 0.7", output);
            foreach (string shown in new[] { After(output, "show"), next })
            {
                Assert.Matches("SkyboxTxt +text \"Sky 2\"", shown);
                Assert.Matches("GroundTxt +text \"Ground 2\"", shown);
                Assert.Matches("GridXInput +input \"20\"", shown);
                // Grid Y was typed as 500 but shows 200, so the field does not keep the value as
                // typed.
                Assert.Matches("GridYInput +input \"200\"", shown);
                Assert.Matches("BrightSlider +slider 0.5", shown);
            }
        }

        [Fact]
        public void HotKeyListShowsEveryCameraAndPreviewKeyAndThePreviewKeysAct()
        {
            using var run = new ProgramRun();
            string output = run.Run("wait 3", ImportAndOpen, "click PreviewMainForm/HotKeyBtn", "wait 1", "show",
                "click HotKeyForm/Mask", "wait 0.5", "key Space", "wait 1", "key PageDown", "key LeftShift PageUp", "wait 0.3",
                "click PreviewMainForm/SettingBtn", "wait 1", "show");

            string list = output.Substring(output.IndexOf("HotKeyForm:"));
            // Counts the tip lines. There must be exactly 21 keys.
            Assert.Equal(21, list.Split('\n').Count(line => line.Contains("ItemPrefab/Tip/TipTxt")));
            // "\\+" matches the literal plus sign inside the key text.
            Assert.Matches("Text#3 +text \"Back view\"\n +Content/ItemPrefab/Tip/TipTxt#3 +text \"Ctrl \\+ Keypad1\"", list);
            Assert.Matches("Text#15 +text \"Pan\"\n +Content/ItemPrefab/Tip/TipTxt#15 +text \"MiddleMouse \\+ Shift\"", list);
            Assert.Matches("Text#21 +text \"Next ground\"\n +Content/ItemPrefab/Tip/TipTxt#21 +text \"Shift \\+ PageDown\"", list);
            string after = After(output, "show");
            Assert.Matches("PauseBtn +button \"Pause\"", after);
            // Space started play, so the time has left 0 by the time of the dump.
            Assert.DoesNotMatch("TimeTxt +text \"0/130\"", after);
            // The PageDown and Shift PageUp keys changed both environments to the second skybox
            // and ground.
            Assert.Matches("SkyboxTxt +text \"Sky 2\"", after);
            Assert.Matches("GroundTxt +text \"Ground 2\"", after);
        }

        [Fact]
        public void ExitAsksAndReturnsToTheModuleMenu()
        {
            using var run = new ProgramRun();
            // LeftBtn confirms leaving. The four-second wait lets the module close before show.
            string output = run.Run("wait 3", ImportAndOpen, "click PreviewMainForm/ExitBtn", "wait 1", "click MsgDialogForm/LeftBtn", "wait 4", "show");

            Assert.Contains("\"Leave this module?\"", output);
            string after = After(output, "show");
            Assert.Contains("[form] PreviewMainForm closed", output);
            Assert.Matches("ModuleMenuForm:\n +TitleTxt +text \"Modules\"", after);
        }

        [Fact]
        public void ADesignCasesLandTakesNoTimeAndLeavesTheDroneOnTheGround()
        {
            // DataUtility gives the last Land step the time its take-off ended at.
            var takeOff = new TaskCommand { taskType = TaskType.TakeOff, time = 80, taskData = new TakeOffData(new byte[2], 3f) };
            // The land is at time 80, the same time the take-off ends. It is given no span of its
            // own.
            var land = new TaskCommand { taskType = TaskType.Land, time = 80, taskData = new LandData(new byte[18], 0f) };
            // The start position is (1,0,2), and y is the height.
            var path = new ForTaskCmdData(new[] { takeOff, land }, new Vector3(1, 0, 2));

            // At time 40, half of the take-off's 80, the drone is at half of the 3 m height: 1.5.
            Assert.Equal(new Vector3(1, 1.5f, 2), path.GetVector3(40));
            // At 80 the drone is already down at its start height, because the land took no time.
            Assert.Equal(new Vector3(1, 0, 2), path.GetVector3(80));
            // Past time 80 the path reports the Land step.
            Assert.Equal(TaskType.Land, path.GetTaskType(81));
        }
    }
}
