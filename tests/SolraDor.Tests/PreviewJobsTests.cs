/*
 * The preview module's jobs, each started from the program's start and driven through its console
 * as a user would: open a case, play, the drone panel, checks, settings, hot keys and exit. The
 * imported case is Data/Cross.json, a command file as Design exports it: drone 1 flies from (0,0)
 * to (10,0) and drone 2 from (5,-5) to (5,5), both at 3 m from time 20 to 120, so both are at
 * (5,0,3) at time 70, where drone 1 turns from red to green; drone 2 then flies back 6 m in 1 s.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace SolraDor.Tests
{
    public class PreviewJobsTests
    {
        private const string OpenPreview = ShellJobsTests.LogIn + "\nclick ModuleMenuForm/PreviewBtn\nwait 4";
        private const string OpenFirstCase = OpenPreview + "\nclick ExeCasesForm/Toggle\nclick ExeCasesForm/SelectBtn\nwait 4";

        /// <summary>Puts Data/Cross.json in the run's library of imported cases, as an import does.</summary>
        private static void ImportCross(ProgramRun run)
        {
            string folder = Path.Combine(run.DataFolder, "persistent", "ExeCase");
            Directory.CreateDirectory(folder);
            string id = Guid.NewGuid().ToString();
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "Cross.json"), Path.Combine(folder, id + ".json"));
            File.WriteAllText(Path.Combine(folder, "Config.txt"), "[{\"caseName\":\"Cross\",\"caseID\":\"" + id + "\",\"lastTimeTicks\":1}]");
        }

        private static string After(string output, string command) => output.Substring(output.LastIndexOf("> " + command, StringComparison.Ordinal));

        [Fact]
        public void OpenedCaseShowsItsDronesAtTheirStartAndADeletedRowLeavesTheList()
        {
            using var run = new ProgramRun();
            run.Run("wait 3", ShellJobsTests.LogIn, "click ModuleMenuForm/DesignBtn", "wait 4",
                "type NewCaseForm/NameInput Square", "type NewCaseForm/NumInput 3", "click NewCaseForm/ConfirmBtn", "wait 4");
            ImportCross(run);

            string output = run.Run("wait 3", OpenPreview, "show", "click ExeCasesForm/Toggle#2", "click ExeCasesForm/SelectBtn", "wait 4",
                "click PreviewMainForm/DronePanelBtn", "wait 1", "show",
                "click PreviewMainForm/CaseBtn", "wait 1", "click ExeCasesForm/DelBtn#2", "wait 1", "click MsgDialogForm/MidBtn", "wait 0.5",
                "click ExeCasesForm/DelBtn", "wait 1", "click MsgDialogForm/LeftBtn", "wait 1", "show");

            string list = After(output, "show");
            Assert.Matches("NameTxt +text \"Cross\"", output);
            Assert.Matches("TypeTxt#2 +text \"Design\"", output);
            string panel = output.Substring(output.IndexOf("> click PreviewMainForm/DronePanelBtn"));
            Assert.Matches("TitleTxt +text \"Square\"", panel);
            Assert.Matches("DroneInfoForm:\n +TitleTxt +text \"Drones: 3\"", panel);
            Assert.Matches("PosTxt#3 +text \"\\(1.8,0.2,0.0\\)\"", panel);
            Assert.Contains("\"Cannot del cur case!\"", output);
            Assert.Contains("delete case \"Cross\"?", output);
            Assert.DoesNotContain("Cross", list);
            Assert.Matches("NameTxt +text \"Square\"", list);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void PlayPauseSeekLoopAndSpeedMoveTheDronesThroughTheCase()
        {
            using var run = new ProgramRun();
            ImportCross(run);
            string output = run.Run("wait 3", OpenFirstCase, "click PreviewMainForm/DronePanelBtn", "wait 1",
                "show", "click TimeForm/PlayBtn", "wait 1", "show", "click TimeForm/PauseBtn",
                "slide TimeForm/TimeSlider 70", "wait 0.3", "show",
                "click TimeForm/TimeScaleAddBtn", "click TimeForm/TimeScaleAddBtn", "click TimeForm/TimeScaleAddBtn", "wait 0.21", "show",
                "click TimeForm/TimeScaleSubBtn", "click TimeForm/TimeScaleSubBtn", "click TimeForm/TimeScaleSubBtn", "click TimeForm/TimeScaleSubBtn", "wait 0.22", "show",
                "toggle TimeForm/LoopTog off", "click TimeForm/TimeScaleAddBtn", "click TimeForm/TimeScaleAddBtn", "click TimeForm/TimeScaleAddBtn",
                "click TimeForm/PlayBtn", "wait 3", "show");

            string start = output.Substring(output.IndexOf("> show"));
            Assert.Matches("PosTxt +text \"\\(0.0,0.0,0.0\\)\"", start);
            Assert.Matches("PosTxt#2 +text \"\\(5.0,-5.0,0.0\\)\"", start);
            string playing = output.Substring(output.IndexOf("> click TimeForm/PlayBtn"), output.IndexOf("> click TimeForm/PauseBtn") - output.IndexOf("> click TimeForm/PlayBtn"));
            Assert.Matches("PauseBtn +button \"Pause\"", playing);
            Assert.Matches("TimeTxt +text \"(9|1[0-4])/130\"", playing);
            string seek = After(output, "slide TimeForm/TimeSlider 70");
            Assert.Matches("TimeTxt +text \"70/130\"", seek);
            Assert.Matches("PosTxt +text \"\\(5.0,0.0,3.0\\)\"", seek);
            Assert.Matches("ColorImg +image #00FF00", seek);
            Assert.Matches("PosTxt#2 +text \"\\(5.0,0.0,3.0\\)\"", seek);
            Assert.Matches("ColorImg#2 +image #0000FF", seek);
            Assert.Matches("TimeScaleTxt +text \"4.0X\"", After(output, "wait 0.21"));
            Assert.Matches("TimeScaleTxt +text \"0.5X\"", After(output, "wait 0.22"));
            string end = After(output, "wait 3");
            Assert.Matches("TimeTxt +text \"130/130\"", end);
            Assert.Matches("PlayBtn +button \"Play\"", end);
            Assert.Matches("LoopTog +toggle off", end);
        }
    }
}
