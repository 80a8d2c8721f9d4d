/*
 * The controller's auto sort, started from the program's start and driven through its console as a
 * user would: a case of 6 drones planned on a 2 x 3 grid (rows 1 m apart), and the USB radio
 * stand-in with 6 drones standing on that grid a few centimetres off, ids not in grid order.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace SolraDor.Tests
{
    public class ControllerAutoSortJobsTests
    {
        /// <summary>
        /// Where the radio stands drones 1-6 (its X,Y in cm; the program reads its X as y): bottom row
        /// (y about 1 m) 2, 6, 4 from the left, top row (y about 2 m) 3, 5, 1.
        /// </summary>
        private const string Drones = "6 --at 196,305/106,97/203,104/98,294/193,202/104,195";

        /// <summary>The markers' places on the grid, left to right: drones 2, 3, 6, 5, 4, 1 (1 m is 19.5 px).</summary>
        private static readonly string[] Columns = { "136", "137.4", "155.1", "156.5", "174.4", "176.6" };

        /// <summary>Logs in, imports Grid6.json through Add and the file dialog, opens it, starts the USB link and opens auto sort.</summary>
        private static string OpenAutoSort(ProgramRun run)
        {
            Directory.CreateDirectory(run.DataFolder);
            string path = Path.Combine(run.DataFolder, "Grid6.json");
            string Each(Func<int, string> one) => "[" + string.Join(",", Enumerable.Range(0, 6).Select(one)) + "]";
            string Data(params int[] head) => "[" + string.Join(",", head.Concat(new int[18 - head.Length])) + "]";
            File.WriteAllText(path, "{\"starts\":" + Each(i => $"[{100 + i % 3 * 100},{100 + i / 3 * 100}]") +
                                    ",\"cmdSequence\":" + Each(_ => "[1,10,2]") +
                                    ",\"dataSequence\":" + Each(i => "[" + Data(44, 1) + "," + Data(44, 1, 100, 0, 150 + i * 10) + "," + Data() + "]") +
                                    ",\"timeSequence\":" + Each(_ => "[20,60,100]") + ",\"color\":" + Each(_ => "[[255,0,0],[0,255,0]]") +
                                    ",\"colorTime\":" + Each(_ => "[20,60]") + "}");
            // The log-in form types the remembered account in over a second once it shows; under load it shows late.
            return "wait 5\n" + ShellJobsTests.LogIn + "\nclick ModuleMenuForm/ControlBtn\nwait 4\nclick ExeCasesForm/AddBtn\nfile " + path + "\nwait 2\n" +
                   "toggle ExeCasesForm/Toggle on\nclick ExeCasesForm/SelectBtn\nwait 3\nclick CommunPanel/StartBtn\nwait 3\n" +
                   "click ToolBtn\nwait 0.5\nclick ToolBroad/AutoSortBtn\nwait 2";
        }

        /// <summary>The drone markers of the first show in the output: place on the grid and number, left to right.</summary>
        private static (string At, string Number)[] Markers(string output)
        {
            string shown = output.Substring(output.IndexOf("AutoSortForm:", StringComparison.Ordinal));
            return Regex.Matches(shown.Substring(0, shown.IndexOf("\n  LabelMask", StringComparison.Ordinal)),
                                 @"DroneParent/DronePrefab(?:#\d+)? +image #00AB66 at ([\d.]+).*\n.*TagTxt(?:#\d+)? +text ""(\d+)""")
                        .Select(m => (m.Groups[1].Value, m.Groups[2].Value)).OrderBy(m => float.Parse(m.Item1)).ToArray();
        }

        private static string Numbers(string output) => string.Join(",", Markers(output).Select(m => m.Number));

        /// <summary>The corner toggles on in the first show of the output.</summary>
        private static string Corners(string output) =>
            string.Join(",", Regex.Matches(output.Substring(0, output.IndexOf("ShowOrgTog", StringComparison.Ordinal)), @"((?:Left|Right)(?:Top|Bot)Tog) +toggle on")
                                  .Select(m => m.Groups[1].Value));

        [Fact]
        public void AutoSortShowsTheDronesWhereTheyStandAndADroppedDroneLeavesTheGrid()
        {
            using var run = new ProgramRun();
            using var radio = ControllerUsbJobsTests.Radio(run, Drones);
            radio.SendAfter(32, "drop 2");
            string output = run.Run(OpenAutoSort(run), "show", "wait 18", "show");

            Assert.Contains("[form] AutoSortForm opened", output);
            Assert.Equal(Columns, Markers(output).Select(m => m.At));
            // Nothing to apply before a sort.
            Assert.Matches("ApplyBtn +button \"Apply\" \\(disabled\\)", output);
            // The planned slots: 1-3 on the bottom row, 4-6 above, at 1, 2 and 3 m.
            Assert.Matches("OriginalPrefab#6 +image #72A0C1 at 175.6", output);
            // Drone 2 (the leftmost, at 0.97 m) is out of range: its marker goes.
            Assert.Equal(Columns.Skip(1), Markers(ControllerUsbJobsTests.After(output, "wait 18")).Select(m => m.At));
        }

        [Fact]
        public void EachStartCornerNumbersTheDronesFromThatCornerRowByRow()
        {
            using var run = new ProgramRun();
            using var radio = ControllerUsbJobsTests.Radio(run, Drones);
            string Sort(string corner) => "click AutoSortForm/" + corner + "\nclick AutoSortForm/SortBtn\nwait 1\nshow";
            string output = run.Run(OpenAutoSort(run), "click AutoSortForm/SortBtn", "wait 1", "show",
                                    Sort("LeftTopTog"), Sort("RightTopTog"), Sort("RightBotTog"), "click AutoSortForm/LeftBotTog", Sort("LeftBotTog"));

            Assert.Contains("[form] TipShowForm: \"Auto sort done!\"", output);
            Assert.Matches("LeftBotTog +toggle on", output);
            // Numbers of the markers from left to right (drones 2, 3, 6, 5, 4, 1).
            Assert.Equal("1,4,2,5,3,6", Numbers(ControllerUsbJobsTests.After(output, "click AutoSortForm/SortBtn")));
            Assert.Equal("4,1,5,2,6,3", Numbers(ControllerUsbJobsTests.After(output, "click AutoSortForm/LeftTopTog")));
            Assert.Equal("6,3,5,2,4,1", Numbers(ControllerUsbJobsTests.After(output, "click AutoSortForm/RightTopTog")));
            Assert.Equal("3,6,2,5,1,4", Numbers(ControllerUsbJobsTests.After(output, "click AutoSortForm/RightBotTog")));
            // The corners are one group: only the one chosen is on; Left bottom chosen twice stays on and numbers from its corner.
            foreach (string corner in new[] { "LeftTopTog", "RightTopTog", "RightBotTog", "LeftBotTog" })
                Assert.Equal(corner, Corners(ControllerUsbJobsTests.After(output, "click AutoSortForm/" + corner)));
            Assert.Equal("1,4,2,5,3,6", Numbers(ControllerUsbJobsTests.After(output, "click AutoSortForm/LeftBotTog")));
            Assert.Matches("ApplyBtn +button \"Apply\"\n", output.Replace("\r", string.Empty));
        }

        [Fact]
        public void LightInOrderLightsTheDronesOneAfterAnotherAndStopsAndAllLightsGoOnAndOff()
        {
            using var run = new ProgramRun();
            using var radio = ControllerUsbJobsTests.Radio(run, Drones);
            string output = run.Run(OpenAutoSort(run), "click AutoSortForm/SortBtn", "wait 1", "click AutoSortForm/StartLightBtn", "wait 1.2", "show",
                                    "click AutoSortForm/StopLightBtn", "wait 2", "click AutoSortForm/StartLightBtn", "wait 4", "show",
                                    "click AutoSortForm/TurnOnBtn", "wait 1", "click AutoSortForm/TurnOffBtn", "wait 1");

            Assert.Matches("StopLightBtn +button", ControllerUsbJobsTests.After(output, "click AutoSortForm/StartLightBtn"));
            Assert.Matches("StartLightBtn +button", ControllerUsbJobsTests.After(ControllerUsbJobsTests.After(output, "click AutoSortForm/StopLightBtn"), "wait 4"));
            string[] lights = radio.Output.Split('\n').Where(l => l.Contains(": light ")).Select(l => l.Trim()).ToArray();
            // In sorted order (bottom-left first), one each 0.5 s, in the chosen colour (white).
            string[] inOrder = new[] { 2, 6, 4, 3, 5, 1 }.Select(id => $"drone {id}: light 255,255,255").ToArray();
            string[] all = Enumerable.Range(1, 6).Select(id => $"drone {id}: light 255,255,255")
                                     .Concat(Enumerable.Range(1, 6).Select(id => $"drone {id}: light 0,0,0")).ToArray();
            int stopped = lights.Length - inOrder.Length - all.Length;
            Assert.InRange(stopped, 1, 5);
            Assert.Equal(inOrder.Take(stopped).Concat(inOrder).Concat(all), lights);
        }

        [Fact]
        public void ApplySavesTheNumberingAsSlotRecordsAndTheSlotsHoldThoseDrones()
        {
            using var run = new ProgramRun();
            using var radio = ControllerUsbJobsTests.Radio(run, Drones);
            string output = run.Run(OpenAutoSort(run), "click AutoSortForm/SortBtn", "wait 1", "click AutoSortForm/ApplyBtn", "wait 1", "show",
                                    "click AutoSortForm/CloseBtn", "wait 3", "click MainBroad/ItemContent/OrderItemPrefab", "wait 1", "show",
                                    "click MainBroad/ItemContent/OrderItemPrefab#6", "wait 1", "show");

            Assert.Contains("[form] TipShowForm: \"Auto sort applied!\"", output);
            Assert.Matches("ApplyBtn +button \"Apply\" \\(disabled\\)", output);
            string settings = File.ReadAllText(Path.Combine(run.DataFolder, "persistent", "GameFrameworkSetting.json")).Replace("\\u0022", "\"");
            // Drone 2 (bottom left) in the first slot ... drone 1 (top right) in the sixth.
            foreach (var (drone, slot) in new[] { (2, 0), (6, 1), (4, 2), (3, 3), (5, 4), (1, 5) })
                Assert.Contains($"{{\"droneID\":{drone},\"itemIndex\":{slot}}}", settings);
            string first = ControllerUsbJobsTests.After(output, "click MainBroad/ItemContent/OrderItemPrefab\n");
            Assert.Matches("InfoPanel/XPosTxt +text \"0.97m\"", first);
            Assert.Matches("InfoPanel/YPosTxt +text \"1.06m\"", first);
            string sixth = ControllerUsbJobsTests.After(output, "click MainBroad/ItemContent/OrderItemPrefab#6");
            Assert.Matches("InfoPanel/IdentityTxt +text \"6\"", sixth);
            Assert.Matches("InfoPanel/XPosTxt +text \"3.05m\"", sixth);
            Assert.Matches("Online +clickable \"6\"", sixth);
        }
    }
}
