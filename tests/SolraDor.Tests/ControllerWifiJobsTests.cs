/*
 * The controller's jobs over the Wi-Fi link, started from the program's start and driven through
 * its console as a user would, against the Wi-Fi drones stand-in (stubs/Devices, `wifi N`) that
 * each test starts on this machine's loopback. The case is the USB tests' command file of 4
 * drones, imported through ExeCasesForm. The stand-in is driven in step with the program's output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace SolraDor.Tests
{
    public class ControllerWifiJobsTests
    {
        private const string StartWifi = "choose CommunPanel/CommunDL 0\nclick CommunPanel/StartBtn\nwait 4";

        private static string After(string output, string command) => ControllerUsbJobsTests.After(output, command);

        private static int Count(string output, string line) => output.Split('\n').Count(l => l.StartsWith(line, StringComparison.Ordinal));

        /// <summary>The Wi-Fi drones stand-in, started as `Devices wifi ARGS`, hearing at the port the program broadcasts to.</summary>
        private sealed class Drones : IDisposable
        {
            private readonly Process _process;
            private readonly StringBuilder _output = new StringBuilder();

            public Drones(string args)
            {
                var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Devices.dll") + " wifi " + args)
                {
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true
                };
                _process = Process.Start(info);
                var hearing = new System.Threading.Tasks.TaskCompletionSource<bool>();
                _process.OutputDataReceived += (_, e) =>
                {
                    hearing.TrySetResult(true);
                    lock (_output) _output.AppendLine(e.Data);
                };
                _process.BeginOutputReadLine();
                hearing.Task.WaitAsync(TimeSpan.FromSeconds(30)).GetAwaiter().GetResult();
            }

            public string Output
            {
                get { lock (_output) return _output.ToString(); }
            }

            /// <summary>Types a line on the stand-in's standard input.</summary>
            public void Send(string line) => _process.StandardInput.WriteLine(line);

            /// <summary>Sends a line to the stand-in when the program applies the given console command.</summary>
            public void SendAt(ProgramRun run, string command, string line)
            {
                Action<string> before = run.OnLine;
                run.OnLine = output =>
                {
                    before?.Invoke(output);
                    if (output == "> " + command) Send(line);
                };
            }

            public void Dispose()
            {
                if (!_process.HasExited) _process.Kill();
                _process.Dispose();
            }
        }

        [Fact]
        public void StartJoinsTheDronesNetworkTheDronesConnectAndFollowTheTimeSyncAndADroppedDroneTurnsDisconnected()
        {
            using var run = new ProgramRun();
            using var drones = new Drones("4");
            drones.SendAt(run, "show", "state");
            drones.SendAt(run, "wait 5", "drop 3");
            string output = run.Run(ControllerUsbJobsTests.OpenCase(run), StartWifi, "click CommunPanel/RouterIcon", "wait 0.5",
                                    "click MainBroad/ItemContent/OrderItemPrefab/Order50/SigQuaImg#2", "wait 0.5",
                                    "click MainBroad/ItemContent/OrderItemPrefab#2", "wait 1", "show", "wait 5", "show");

            string started = After(output, "click CommunPanel/RouterIcon");
            Assert.Contains("[form] TipShowForm: \"Communication: Normal\"", started);
            for (int id = 1; id <= 4; id++) Assert.Contains($"drone {id}: connected to 127.0.0.1:9000", drones.Output);
            Assert.Contains("[form] TipShowForm: \"High\"", After(started, "click MainBroad/ItemContent/OrderItemPrefab/Order50/SigQuaImg#2"));
            string shown = After(started, "show");
            Assert.Matches("Online +clickable \"4\"", shown);
            Assert.Matches("OrderItemPrefab#4 +button \"4\" \\| \"4.0v\"", shown);
            Assert.Matches("InfoPanel/IdentityTxt +text \"2\"", shown);
            // The drones heard the heartbeat and set their clocks from the time sync's count, in
            // seconds, which the program reads back as each drone's timing.
            Assert.Contains("drones: heartbeat heard", drones.Output);
            Match sync = Regex.Match(drones.Output, @"wifi: heartbeats \d+, time sync (\d+)");
            Assert.True(sync.Success, drones.Output);
            double timing = double.Parse(Regex.Match(shown, "InfoPanel/CurTimeTxt +text \"([0-9.]+)\"").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            Assert.InRange(timing, int.Parse(sync.Groups[1].Value) - 2, int.Parse(sync.Groups[1].Value) + 1);
            string dropped = After(output, "wait 5");
            Assert.Matches("Online +clickable \"3\"", dropped);
            Assert.Matches("OrderItemPrefab#3 +button \"3\"\n", dropped.Replace("\r", string.Empty));
        }

        [Fact]
        public void SendTaskGoesOverTcpAndTheDroneReportingAWrongCodeFailsAfterTheRetries()
        {
            using var run = new ProgramRun();
            using var drones = new Drones("4 --bad-check 3");
            string output = run.Run(ControllerUsbJobsTests.OpenCase(run), StartWifi, "click SendTaskBtn", "wait 40", "show");

            string sent = After(output, "click SendTaskBtn");
            Assert.Contains("[form] TipShowForm: \"Send formation task!\"", sent);
            Assert.Contains("[form] TipShowForm: \"Completed send formation task!\"", sent);
            Assert.Contains("[form] MsgDialogForm: \"Error\" | \"Checksum fail, whether resend formation task?\"", sent);
            Assert.Matches("Checksum +clickable \"3\"", sent);
            for (int id = 1; id <= 4; id++) Assert.Contains($"drone {id}: 5 task items", drones.Output);
            // Drone 3 got the clear and the items once and again on each of the code's three retries.
            Assert.Equal(4, Count(drones.Output, "drone 3: tasks cleared"));
            Assert.Equal(1, Count(drones.Output, "drone 1: tasks cleared"));
        }

        [Fact]
        public void TakeOffStartsTheShowAtTheSyncedTimeAfterARetryForAMissedStartThenLandsOneAndAll()
        {
            using var run = new ProgramRun();
            using var drones = new Drones("4 --no-start 2");
            string output = run.Run(ControllerUsbJobsTests.OpenCase(run), StartWifi, "click SendTaskBtn", "wait 8", "click TakeOffBtn", "wait 1", "show",
                                    "wait 5", "click MsgDialogForm/LeftBtn", "wait 7", "show",
                                    "click MainBroad/ItemContent/OrderItemPrefab", "wait 1", "click InfoPanel/LandBtn", "wait 2", "show",
                                    "click LanAllBtn", "wait 3", "show");

            string takeOff = After(output, "click TakeOffBtn");
            Assert.Contains("[form] TipShowForm: \"Send take off command!\"", takeOff);
            Assert.Matches("CountDown/CountDownTxt +text \"[321]\"", takeOff);
            // Drone 2 missed the start: the code lands all and asks to start again.
            Assert.Contains("[form] MsgDialogForm: \"Error\" | \"Some devices are not running (device numbers:2), Take off is stopped, Whether continue send take off command?\"", takeOff);
            Assert.Equal(2, Count(drones.Output, "drone 4: yaw open"));
            string retried = After(output, "click MsgDialogForm/LeftBtn");
            Assert.Matches("RunTasker +clickable \"4\"", retried);
            Assert.Matches("RunningTimeTxt +text \"00:0[1-9]\\.[0-9]\"", retried);
            Assert.Equal(2, Count(drones.Output, "drone 1: show starts at"));
            Assert.Equal(1, Count(drones.Output, "drone 2: show starts at"));
            string landOne = After(output, "click InfoPanel/LandBtn");
            Assert.Contains("[form] TipShowForm: \"Send land command!\"", landOne);
            Assert.Matches("RunTasker +clickable \"3\"", landOne);
            Assert.Matches("RunTasker +clickable \"0\"", After(output, "click LanAllBtn"));
        }

        [Fact]
        public void SendTaskIsRefusedWithTheLinkStoppedOrNoDroneOnlineAndAskedAboutWithSomeOffline()
        {
            using var run = new ProgramRun();
            using var drones = new Drones("4");
            for (int id = 1; id <= 4; id++) drones.Send("drop " + id);
            for (int id = 1; id <= 3; id++) drones.SendAt(run, "wait 6", "back " + id);
            string output = run.Run(ControllerUsbJobsTests.OpenCase(run), "choose CommunPanel/CommunDL 0", "click SendTaskBtn", "wait 1",
                                    "click MsgDialogForm/MidBtn", "click CommunPanel/StartBtn", "wait 4", "click SendTaskBtn", "wait 1",
                                    "click MsgDialogForm/MidBtn", "wait 6", "click SendTaskBtn", "wait 1", "click MsgDialogForm/LeftBtn", "wait 8", "show");

            Assert.Contains("[form] MsgDialogForm: \"Warning\" | \"Comm not start, unable send formation task?\" | \"OK\"", After(output, "click SendTaskBtn"));
            Assert.Contains("[form] MsgDialogForm: \"Warning\" | \"None device online or checksum success, unable send formation task?\" | \"OK\"",
                            After(output, "click CommunPanel/StartBtn"));
            string someOffline = After(output, "wait 6");
            Assert.Contains("[form] MsgDialogForm: \"Error\" | \"Not all device online, whether continue send formation task?\" | \"Yes\" | \"No\"", someOffline);
            Assert.Contains("[form] TipShowForm: \"Completed send formation task!\"", someOffline);
            Assert.Matches("Checksum +clickable \"3\"", someOffline);
            Assert.DoesNotContain("drone 4: tasks cleared", drones.Output);
        }
    }
}
