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

        /// <summary>Logs in, opens the controller, imports Show4.json from the data folder through Add and the file dialog, and opens it.</summary>
        internal static string OpenCase(ProgramRun run) =>
            "wait 3\n" + LogIn + "\nclick ModuleMenuForm/ControlBtn\nwait 4\nclick ExeCasesForm/AddBtn\nfile " + WriteCase(run) + "\nwait 2\n" +
            "toggle ExeCasesForm/Toggle on\nclick ExeCasesForm/SelectBtn\nwait 3";

        private const string StartLink = "click CommunPanel/StartBtn\nwait 3";

        /// <summary>
        /// A command file as Design exports it (bytes as hex numbers): 4 drones, each taking off to
        /// 3 m, moving and landing, red then green.
        /// </summary>
        private static string WriteCase(ProgramRun run)
        {
            Directory.CreateDirectory(run.DataFolder);
            string Hex(params int[] bytes) => "[" + string.Join(",", bytes.Select(b => "0x" + b.ToString("X2"))) + "]";
            string Drones(Func<int, string> one) => "[" + string.Join(",", Enumerable.Range(0, 4).Select(one)) + "]";
            int[] Data(params int[] head) => head.Concat(new int[18 - head.Length]).ToArray();
            string json = "{\"starts\":" + Drones(i => $"[{100 + i * 100},100]") +
                          ",\"cmdSequence\":" + Drones(_ => Hex(1, 10, 2)) +
                          ",\"dataSequence\":" + Drones(i => "[" + Hex(Data(0x2C, 1)) + "," + Hex(Data(0x2C, 1, 100, 0, (150 + i * 100) & 0xFF, (150 + i * 100) >> 8)) + "," + Hex(Data()) + "]") +
                          ",\"timeSequence\":" + Drones(_ => "[20,60,100]") +
                          ",\"color\":" + Drones(_ => "[" + Hex(255, 0, 0) + "," + Hex(0, 255, 0) + "]") +
                          ",\"colorTime\":" + Drones(_ => "[20,60]") + "}";
            string path = Path.Combine(run.DataFolder, "Show4.json");
            File.WriteAllText(path, json);
            return path;
        }

        /// <summary>The output from the line of the given command on.</summary>
        internal static string After(string output, string command) => output.Substring(output.IndexOf("> " + command, StringComparison.Ordinal));

        /// <summary>
        /// The USB radio stand-in with its drones, started as `Devices usb ARGS`; it announces its
        /// pseudo-terminal to the program's serial-device list.
        /// </summary>
        private sealed class Radio : IDisposable
        {
            private readonly Process _process;
            private readonly StringBuilder _output = new StringBuilder();

            public Radio(ProgramRun run, string args)
            {
                var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Devices.dll") + " usb " + args)
                {
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true
                };
                _process = Process.Start(info);
                var announced = new System.Threading.Tasks.TaskCompletionSource<string>();
                _process.OutputDataReceived += (_, e) =>
                {
                    announced.TrySetResult(e.Data ?? string.Empty);
                    lock (_output) _output.AppendLine(e.Data);
                };
                _process.BeginOutputReadLine();
                // The first line names the port: SOLRADOR_SERIAL_DEVICES=vendor,product,serial,port.
                string[] announce = announced.Task.WaitAsync(TimeSpan.FromSeconds(30)).GetAwaiter().GetResult().Split('=', 2);
                run.Environment[announce[0]] = announce[^1];
            }

            public string Output
            {
                get { lock (_output) return _output.ToString(); }
            }

            /// <summary>Types a line on the stand-in's standard input after the given seconds.</summary>
            public void SendAfter(double seconds, string line) =>
                System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(_ => _process.StandardInput.WriteLine(line));

            public void Dispose()
            {
                if (!_process.HasExited) _process.Kill();
                _process.Dispose();
            }
        }

        [Fact]
        public void OpenCaseShowsItsDronesInTheSlotGridAndTheUsbLinkIsChosen()
        {
            using var run = new ProgramRun();
            string output = run.Run(OpenCase(run), "choose CommunPanel/CommunDL 0", "choose CommunPanel/CommunDL 2", "wait 1", "show");

            Assert.Contains("[form] TipShowForm: \"Import case successful!\"", output);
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
        public void StartLinkConnectsTheRadiosDronesAndADroppedDroneTurnsDisconnected()
        {
            using (var alone = new ProgramRun())
            {
                string output = alone.Run(OpenCase(alone), StartLink);
                Assert.Contains("[form] MsgDialogForm: \"Warning\" | \"Open serial fail!\"", After(output, "click CommunPanel/StartBtn"));
            }

            using var run = new ProgramRun();
            using var radio = new Radio(run, "4");
            radio.SendAfter(30, "drop 2");
            string output2 = run.Run(OpenCase(run), StartLink, "show", "wait 18", "show");

            Assert.Contains("radio: heartbeat heard", radio.Output);
            string connected = After(output2, "show"), dropped = After(connected, "wait 18");
            Assert.Matches("Online +clickable \"4\"", connected);
            Assert.Matches("CommunPanel/StartBtn +button \"Start\" \\(disabled\\)", connected);
            Assert.Matches("OrderItemPrefab#4 +button \"4\" \\| \"4.0v\"", connected);
            Assert.Matches("Online +clickable \"3\"", dropped);
            // The dropped drone's slot is wiped to its blank look: no voltage any more.
            Assert.Matches("OrderItemPrefab#2 +button \"2\"\n", dropped.Replace("\r", string.Empty));
        }

        [Fact]
        public void SendTaskChecksEveryDronesCheckCodeAndRetriesTheOneThatReportsAWrongCode()
        {
            using var run = new ProgramRun();
            using var radio = new Radio(run, "4 --bad-check 3");
            string output = run.Run(OpenCase(run), StartLink, "click SendTaskBtn", "wait 40", "show");

            string sent = After(output, "click SendTaskBtn");
            Assert.Contains("[form] LoadingForm opened", sent);
            Assert.Contains("[form] TipShowForm: \"Send formation task!\"", sent);
            Assert.Contains("[form] MsgDialogForm: \"Error\" | \"Checksum fail, whether resend formation task?\"", sent);
            Assert.Matches("Checksum +clickable \"3\"", sent);
            // Drone 3 got the task once and again on each of the code's three retries.
            Assert.Equal(4, radio.Output.Split('\n').Count(l => l.StartsWith("drone 3: tasks cleared")));
            Assert.Equal(1, radio.Output.Split('\n').Count(l => l.StartsWith("drone 1: tasks cleared")));
        }

        [Fact]
        public void TakeOffCountsDownStartsTheShowAndTheDronesLandOneAndAll()
        {
            using var run = new ProgramRun();
            using var radio = new Radio(run, "4");
            string output = run.Run(OpenCase(run), StartLink, "click SendTaskBtn", "wait 10", "click TakeOffBtn", "wait 1", "show", "wait 5", "show",
                                    "click MainBroad/ItemContent/OrderItemPrefab", "wait 1", "click InfoPanel/LandBtn", "wait 2", "show",
                                    "click LanAllBtn", "wait 3", "show");

            string sent = After(output, "click SendTaskBtn");
            Assert.Contains("[form] TipShowForm: \"Completed send formation task!\"", sent);
            Assert.Matches("Checksum +clickable \"4\"", sent);
            string takeOff = After(output, "click TakeOffBtn");
            Assert.Contains("[form] TipShowForm: \"Send take off command!\"", takeOff);
            Assert.Matches("CountDown/CountDownTxt +text \"[321]\"", takeOff);
            Assert.Matches("RunTasker +clickable \"4\"", After(takeOff, "wait 5"));
            for (int id = 1; id <= 4; id++) Assert.Contains($"drone {id}: show starts at", radio.Output);
            string landOne = After(output, "click InfoPanel/LandBtn");
            Assert.Contains("[form] TipShowForm: \"Send land command!\"", landOne);
            Assert.Matches("RunTasker +clickable \"3\"", landOne);
            Assert.Matches("InfoPanel/IdentityTxt +text \"1\"", landOne);
            Assert.Matches("RunTasker +clickable \"0\"", After(output, "click LanAllBtn"));
            Assert.Contains("drone 1: land", radio.Output);
            Assert.Contains("drone 4: land", radio.Output);
        }

        [Fact]
        public void ExitLeavesTheControllerForTheModuleMenu()
        {
            using var run = new ProgramRun();
            string output = run.Run(OpenCase(run), "click ControllerForm/ExitModBtn", "wait 1", "click MsgDialogForm/LeftBtn", "wait 4", "show");

            Assert.Contains("[form] MsgDialogForm: \"Warning\" | \"Whether exit module?\"", output);
            string after = After(output, "click MsgDialogForm/LeftBtn");
            Assert.Contains("[form] ControllerForm closed", after);
            Assert.Contains("[form] ModuleMenuForm opened", after);
        }
    }
}
