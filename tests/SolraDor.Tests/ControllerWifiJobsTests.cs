/*
 * The controller's jobs over the Wi-Fi link, started from the program's start and driven through
 * its console as a user would, against the Wi-Fi drones stand-in (stubs/Devices, `wifi N`) that
 * each test starts on this machine's loopback. The case is the USB tests' command file of 4
 * drones, imported through ExeCasesForm. The stand-in is driven in step with the program's output.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using SyriLia.Commun;
using Xunit;

namespace SolraDor.Tests
{
    public class ControllerWifiJobsTests
    {
        private const string StartWifi = "choose CommunPanel/CommunDL 0\nclick CommunPanel/StartBtn\nwait 4";

        /// <summary>
        /// The USB tests' log-in and case import, 2 s later: the log-in form writes its saved fields
        /// over a second after it opens, which on a loaded machine ends after the shared script's wait.
        /// </summary>
        internal static string OpenCase(ProgramRun run) => "wait 2\n" + ControllerUsbJobsTests.OpenCase(run);

        internal static string After(string output, string command) => ControllerUsbJobsTests.After(output, command);

        internal static int Count(string output, string line) => output.Split('\n').Count(l => l.StartsWith(line, StringComparison.Ordinal));

        [Fact]
        public void StartJoinsTheDronesNetworkTheDronesConnectAndFollowTheTimeSyncAndADroppedDroneTurnsDisconnected()
        {
            using var run = new ProgramRun();
            using var drones = new Device("wifi", "4");
            drones.Send("move 3 300 100 30");
            drones.SendAt(run, "show", "state");
            drones.SendAt(run, "wait 5", "drop 3");
            string output = run.Run(OpenCase(run), StartWifi, "click CommunPanel/RouterIcon", "wait 0.5",
                                    "click MainBroad/ItemContent/OrderItemPrefab/Order50/SigQuaImg#2", "wait 0.5",
                                    "click MainBroad/ItemContent/OrderItemPrefab#2", "wait 1", "show", "wait 5", "show",
                                    "click ControllerForm/ExitModBtn", "wait 1", "click MsgDialogForm/LeftBtn", "wait 4",
                                    "click ModuleMenuForm/ControlBtn", "wait 4", "toggle ExeCasesForm/Toggle on", "click ExeCasesForm/SelectBtn", "wait 3", StartWifi, "show", "quit");

            string started = After(output, "click CommunPanel/RouterIcon");
            Assert.Contains("[form] TipShowForm: \"Communication: Normal\"", started);
            for (int id = 1; id <= 4; id++) Assert.Contains($"drone {id}: connected to 127.0.0.1:9000", drones.Output);
            // Signal bars: the drones stream at the config's rate (High), a loaded machine may count fewer.
            Assert.Matches("\\[form\\] TipShowForm: \"(High|Medium|Low)\"", After(started, "click MainBroad/ItemContent/OrderItemPrefab/Order50/SigQuaImg#2"));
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
            // Slots take the drones in the order they first report; drone 3 is the one 0.30 m up.
            string slot = Regex.Match(shown, "OrderItemPrefab(#\\d)? +button \"(\\d)\" \\| \"4.0v\" \\| \"0.30m\"").Groups[2].Value;
            string dropped = After(output, "wait 5");
            Assert.Matches("Online +clickable \"3\"", dropped);
            Assert.Matches($"button \"{slot}\"\n", dropped.Replace("\r", string.Empty));
            // Leaving the module and quitting with the link on: the TCP server's accept loop ends at Close.
            string left = After(output, "click ControllerForm/ExitModBtn");
            Assert.Contains("[form] ModuleMenuForm opened", left);
            // With no heartbeat the drones close their connections and join the new link (drone 3 stays dropped).
            Assert.Matches("Online +clickable \"3\"", After(left, "show"));
            foreach (int id in new[] { 1, 2, 4 }) Assert.Equal(2, Count(drones.Output, $"drone {id}: connected to"));
            Assert.DoesNotContain("Unhandled exception", output);
            Assert.Equal(0, run.ExitCode);
        }

        [Fact]
        public void SendTaskGoesOverTcpAndTheDroneReportingAWrongCodeFailsAfterTheRetries()
        {
            using var run = new ProgramRun();
            using var drones = new Device("wifi", "4 --bad-check 3");
            string output = run.Run(OpenCase(run), StartWifi, "click SendTaskBtn", "wait 40", "show");

            string sent = After(output, "click SendTaskBtn");
            Assert.Contains("[form] TipShowForm: \"Started sending the formation task!\"", sent);
            Assert.Contains("[form] TipShowForm: \"Formation task sent!\"", sent);
            Assert.Contains("[form] MsgDialogForm: \"Error\" | \"Check failed, resend the formation task?\"", sent);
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
            using var drones = new Device("wifi", "4 --no-start 2");
            string output = run.Run(OpenCase(run), StartWifi, "click SendTaskBtn", "wait 8", "click TakeOffBtn", "wait 1", "show",
                                    "wait 6", "click MsgDialogForm/LeftBtn", "wait 8", "show",
                                    "click MainBroad/ItemContent/OrderItemPrefab", "wait 1", "click InfoPanel/LandBtn", "wait 2", "show",
                                    "click LanAllBtn", "wait 3", "show");

            string takeOff = After(output, "click TakeOffBtn");
            Assert.Contains("[form] TipShowForm: \"Take-off command sent!\"", takeOff);
            Assert.Matches("CountDown/CountDownTxt +text \"[321]\"", takeOff);
            // Drone 2 missed the start: the code lands all and asks to start again, naming its slot.
            Assert.Matches("\\[form\\] MsgDialogForm: \"Error\" \\| \"Some devices are not running \\(device numbers:\\d\\), take-off has stopped, continue taking off\\?\"", takeOff);
            Assert.Equal(2, Count(drones.Output, "drone 4: yaw open"));
            string retried = After(output, "click MsgDialogForm/LeftBtn");
            retried = retried.Substring(0, retried.IndexOf("> click MainBroad", StringComparison.Ordinal));
            Assert.Matches("RunTasker +clickable \"4\"", retried);
            Assert.Matches("RunningTimeTxt +text \"00:[0-9]{2}\\.[0-9]\"", retried);
            Assert.Equal(2, Count(drones.Output, "drone 1: show starts at"));
            Assert.Equal(1, Count(drones.Output, "drone 2: show starts at"));
            string landOne = After(output, "click InfoPanel/LandBtn");
            Assert.Contains("[form] TipShowForm: \"Landing command sent!\"", landOne);
            Assert.Matches("RunTasker +clickable \"3\"", landOne);
            Assert.Matches("RunTasker +clickable \"0\"", After(output, "click LanAllBtn"));
        }

        [Fact]
        public void LightsTaskIdsAndTheEfenceLandingGoToTheDronesOverTheirConnections()
        {
            using var run = new ProgramRun();
            ControllerUsbJobsTests.AddFencedDesignCase(run);
            using var drones = new Device("wifi", "4");
            drones.SendAt(run, "wait 8", "move 3 2000 2000 300");
            string output = run.Run("wait 5", ControllerUsbJobsTests.LogIn, "click ModuleMenuForm/ControlBtn", "wait 4", "toggle ExeCasesForm/Toggle on",
                                    "click ExeCasesForm/SelectBtn", "wait 3", StartWifi, "click OrderItemPrefab/Order50/Led", "wait 5",
                                    "click MainBroad/ItemContent/OrderItemPrefab#2", "wait 1", "click InfoPanel/OpenColorBtn",
                                    "type InfoPanel/RInput 0", "type InfoPanel/GInput 255", "type InfoPanel/BInput 0", "click InfoPanel/LightBtn", "wait 1",
                                    "click ToolBtn", "wait 0.5", "click ToolBroad/AutoSortBtn", "wait 2", "click AutoSortForm/TurnOnBtn", "wait 1", "click ToolBroad/ReadTaskBtn", "click ToolBroad/CloseEfenceBtn", "click SendTaskBtn", "wait 10",
                                    "click ToolBroad/WriteTaskBtn", "wait 1", "click TakeOffBtn", "wait 8", "show", "click ToolBroad/OpenEfenceBtn", "wait 2", "show");

            // Slots take the drones in the order they first report: slot 1's LED cycles Timer.RGBValue
            // Timer.RGBLoopTimes over on its drone, slot 2's drone gets the chosen green, and the
            // tool panel's auto-sort form lights all four in its light colour (white).
            string lights = string.Join("\n", drones.Output.Split('\n').Where(l => l.Contains(": light ")).Select(l => l.Trim()));
            Assert.Matches(@"^(drone (\d): light 255,0,0\ndrone \2: light 0,255,0\ndrone \2: light 0,0,255\n){3}drone (?!\2)\d: light 0,255,0(\ndrone \d: light 255,255,255){4}$", lights);
            Assert.Equal(4, lights.Split('\n').Where(l => l.EndsWith("255,255,255")).Distinct().Count());
            // Read goes to the drones not yet verified, write to the verified ones: the case's code.
            Assert.Contains("[form] TipShowForm: \"Task data read!\"", After(output, "click ToolBroad/ReadTaskBtn"));
            Assert.Equal(4, Regex.Matches(drones.Output, @"drone \d: task ID read").Count);
            Assert.Contains("[form] TipShowForm: \"Task data written!\"", After(output, "click ToolBroad/WriteTaskBtn"));
            string[] codes = Regex.Matches(drones.Output, @"drone \d: case code (\S+)").Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(4, codes.Length);
            Assert.Single(codes.Distinct());
            Assert.NotEqual(Guid.Empty.ToString(), codes[0]);
            ControllerUsbJobsTests.AssertFenceLandsDrone3(After(output, "click TakeOffBtn"), drones.Output);
        }

        [Fact]
        public void BroadcastsFromTheAdaptersAddressReachDronesHearingOnAnyAddressOfThisMachine()
        {
            // The program sends from its Wi-Fi address (127.0.0.1 on the stand-in adapter) to that
            // address with the last byte 255.
            IPAddress target = GameUtility.GetBroadcastIP(IPAddress.Loopback);
            Assert.Equal(IPAddress.Parse("127.0.0.255"), target);
            using var drones = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
            var broadcast = new UdpBroadcast();
            broadcast.Start(new IPEndPoint(IPAddress.Loopback, 0));
            byte[] ip = MKLinkPilotUtility.GetIPBuff(IPAddress.Loopback);
            broadcast.SendMsg(new IPEndPoint(target, ((IPEndPoint)drones.Client.LocalEndPoint).Port), ip);
            var heard = drones.ReceiveAsync();
            Assert.True(heard.Wait(5000));
            broadcast.Close();
            Assert.Equal(ip, heard.Result.Buffer);
            Assert.Equal(IPAddress.Loopback, new IPAddress(heard.Result.Buffer[5..9]));
        }

        [Fact]
        public void SignalBarsCountTheReportsOfOneConnectIntervalAgainstTheWifiRate()
        {
            // Timer.ConnectInr 1000 ms, Timer.WifiHZ 10: the drones stream 10 reports a second;
            // 80, 50 and 20 percent of them are the bands' lower edges.
            Assert.Equal(new[] { SignalQuality.High, SignalQuality.High, SignalQuality.Medium, SignalQuality.Medium, SignalQuality.Low, SignalQuality.None },
                         new[] { 10, 8, 7, 5, 2, 1 }.Select(reports => GameUtility.GetSignalQuality(reports, 1000, 10)));
        }

        [Fact]
        public void SendTaskIsRefusedWithTheLinkStoppedOrNoDroneOnlineAndAskedAboutWithSomeOffline()
        {
            using var run = new ProgramRun();
            using var drones = new Device("wifi", "4");
            for (int id = 1; id <= 4; id++) drones.Send("drop " + id);
            for (int id = 1; id <= 3; id++) drones.SendAt(run, "wait 6", "back " + id);
            string output = run.Run(OpenCase(run), "choose CommunPanel/CommunDL 0", "click SendTaskBtn", "wait 1",
                                    "click MsgDialogForm/MidBtn", "click CommunPanel/StartBtn", "wait 4", "click SendTaskBtn", "wait 1",
                                    "click MsgDialogForm/MidBtn", "wait 6", "click SendTaskBtn", "wait 1", "click MsgDialogForm/LeftBtn", "wait 8", "show");

            Assert.Contains("[form] MsgDialogForm: \"Warning\" | \"Communication has not started, cannot send the formation task?\" | \"OK\"", After(output, "click SendTaskBtn"));
            Assert.Contains("[form] MsgDialogForm: \"Warning\" | \"No device is online or checked, cannot send the formation task?\" | \"OK\"",
                            After(output, "click CommunPanel/StartBtn"));
            string someOffline = After(output, "wait 6");
            Assert.Contains("[form] MsgDialogForm: \"Error\" | \"Not all devices are online, continue sending the formation task?\" | \"Yes\" | \"No\"", someOffline);
            Assert.Contains("[form] TipShowForm: \"Formation task sent!\"", someOffline);
            Assert.Matches("Checksum +clickable \"3\"", someOffline);
            Assert.DoesNotContain("drone 4: tasks cleared", drones.Output);
        }
    }
}
