/*
 * The controller's jobs with the USB ground radio, started from the program's start and driven
 * through its console as a user would, against the radio stand-in (stubs/Devices, `usb N`) that
 * each test starts on a pseudo-terminal of its own. The case is a command file of 4 drones in the
 * format Design exports and ExecuteCaseComponent reads.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace SolraDor.Tests
{
    public class ControllerUsbJobsTests
    {
        private const string LogIn = "type LoginForm/PassInput admin123\nclick LoginForm/LoginBtn\nwait 1.5";
        private const string CaseId = "11111111-2222-3333-4444-555555555555";

        /// <summary>Logs in, opens the controller and the case Show4 from ExeCasesForm.</summary>
        private const string OpenCase = "wait 3\n" + LogIn + "\nclick ModuleMenuForm/ControlBtn\nwait 4\n" +
                                        "toggle ExeCasesForm/Toggle on\nclick ExeCasesForm/SelectBtn\nwait 3";

        /// <summary>
        /// The case the controller library holds: 4 drones, each taking off to 3 m, moving and
        /// landing, red then green; bytes as hex numbers, as Design's export writes them.
        /// </summary>
        private static void AddCase(ProgramRun run)
        {
            string folder = Path.Combine(run.DataFolder, "persistent", "ExeCase");
            Directory.CreateDirectory(folder);
            string Hex(params int[] bytes) => "[" + string.Join(",", bytes.Select(b => "0x" + b.ToString("X2"))) + "]";
            string Drones(Func<int, string> one) => "[" + string.Join(",", Enumerable.Range(0, 4).Select(one)) + "]";
            int[] Data(params int[] head) => head.Concat(new int[18 - head.Length]).ToArray();
            string json = "{\"starts\":" + Drones(i => $"[{100 + i * 100},100]") +
                          ",\"cmdSequence\":" + Drones(_ => Hex(1, 10, 2)) +
                          ",\"dataSequence\":" + Drones(i => "[" + Hex(Data(0x2C, 1)) + "," + Hex(Data(0x2C, 1, 100, 0, (150 + i * 100) & 0xFF, (150 + i * 100) >> 8)) + "," + Hex(Data()) + "]") +
                          ",\"timeSequence\":" + Drones(_ => "[20,60,100]") +
                          ",\"color\":" + Drones(_ => "[" + Hex(255, 0, 0) + "," + Hex(0, 255, 0) + "]") +
                          ",\"colorTime\":" + Drones(_ => "[20,60]") + "}";
            File.WriteAllText(Path.Combine(folder, CaseId + ".json"), json);
            File.WriteAllText(Path.Combine(folder, "Config.txt"),
                              "[{\"$type\":\"SolraDor.ExecuteCaseInfo, Assembly-CSharp\",\"caseName\":\"Show4\",\"caseID\":\"" + CaseId + "\",\"lastTimeTicks\":638000000000000000}]");
        }

        [Fact]
        public void OpenCaseShowsItsDronesInTheSlotGridAndTheUsbLinkIsChosen()
        {
            using var run = new ProgramRun();
            AddCase(run);
            string output = run.Run(OpenCase, "choose CommunPanel/CommunDL 0", "choose CommunPanel/CommunDL 2", "wait 1", "show");

            Assert.Contains("[form] ControllerForm opened", output);
            Assert.Matches("SysPanel/NameTxt +text \"Show4\"", output);
            Assert.Matches("SysPanel/CountTxt +text \"4\"", output);
            Assert.Matches("SysPanel/TimeTxt +text \"00:10.0\"", output);
            for (int slot = 1; slot <= 4; slot++) Assert.Contains($"button \"{slot}\" | \"0.0v\" | \"0.00m\"", output);
            Assert.DoesNotContain("button \"5\"", output);
            Assert.Matches("CommunPanel/CommunDL +dropdown 2 \"Usb\"", output);
            Assert.Matches("CommunPanel/StartBtn +button \"Start\"\n", output.Replace("\r", string.Empty));
        }

        [Fact]
        public void ExitLeavesTheControllerForTheModuleMenu()
        {
            using var run = new ProgramRun();
            AddCase(run);
            string output = run.Run(OpenCase, "click ControllerForm/ExitModBtn", "wait 1", "click MsgDialogForm/LeftBtn", "wait 4", "show");

            Assert.Contains("[form] MsgDialogForm: \"Warning\" | \"Whether exit module?\"", output);
            string after = output.Substring(output.IndexOf("> click MsgDialogForm/LeftBtn", StringComparison.Ordinal));
            Assert.Contains("[form] ControllerForm closed", after);
            Assert.Contains("[form] ModuleMenuForm opened", after);
        }
    }
}
