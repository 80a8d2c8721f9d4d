/*
 * The controller's jobs over the UWB link, started from the program's start and driven through
 * its console as a user would, against the UWB relay stand-in (stubs/Devices, `uwb N`) that each
 * test starts at the port the program sends to, on this machine's loopback. The case is the USB
 * tests' command file of 4 drones, imported through ExeCasesForm. The relay is driven in step with
 * the program's console commands.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using SyriLia.Commun;
using Xunit;
using static SolraDor.Tests.ControllerWifiJobsTests;

namespace SolraDor.Tests
{
    public class ControllerUwbJobsTests
    {
        private const string StartUwb = "choose CommunPanel/CommunDL 1\nclick CommunPanel/StartBtn\nwait 3";

        [Fact]
        public void TheUwbIconIsOnWhileTheRelaysStatusAcksComeAndDropsWhenTheyStop()
        {
            using var run = new ProgramRun();
            using var relay = new Device("uwb", "4");
            relay.SendAt(run, "wait 1.6", "noack status");
            relay.SendAt(run, "wait 1.3", "ack status");
            // The icon's state shows as its hover text; pointing at the Wi-Fi state in between moves the pointer off it.
            const string hover = "click CommunPanel/Wifi\nclick CommunPanel/UwbIcon\nwait 0.5";
            string output = run.Run(OpenCase(run), "choose CommunPanel/CommunDL 1", "click CommunPanel/UwbIcon", "wait 0.5",
                                    "click CommunPanel/StartBtn", "wait 3", hover, "show", "wait 1.6", hover, "wait 1.3", hover);

            Assert.Contains("[form] TipShowForm: \"Communication: None\"", After(output, "click CommunPanel/UwbIcon"));
            // The program bound Socket.PortUwbLocal and talks to the relay at the network's gateway.
            Assert.Contains("relay: heard the program at 127.0.0.1:9100", relay.Output);
            string started = After(output, "click CommunPanel/StartBtn");
            Assert.Contains("[form] TipShowForm: \"Communication: Normal\"", started.Substring(0, started.IndexOf("> show", StringComparison.Ordinal)));
            Assert.Matches("Online +clickable \"4\"", started);
            Assert.Matches("OrderItemPrefab#4 +button \"4\" \\| \"4.0v\"", started);
            string stopped = After(output, "wait 1.6"), again = After(stopped, "wait 1.3");
            Assert.Contains("[form] TipShowForm: \"Communication: Abnormal\"", stopped.Substring(0, stopped.Length - again.Length));
            Assert.Contains("[form] TipShowForm: \"Communication: Normal\"", again);
        }

        [Fact]
        public void SendTaskRunsTheRelaysHandshakeAndAStepWhoseAckNeverComesFailsAfterTheResends()
        {
            using var run = new ProgramRun();
            using var relay = new Device("uwb", "4");
            relay.Send("noack page");
            relay.Send("noack flag3");
            relay.SendAt(run, "wait 4.25", "ack flag3");
            relay.SendAt(run, "wait 4.5", "ack page");
            string output = run.Run(OpenCase(run), StartUwb, "click SendTaskBtn", "wait 0.75", "wait 4.25", "wait 4.5", "click SendTaskBtn", "wait 6", "show");

            string failed = After(output, "click SendTaskBtn"), sent = After(failed, "wait 4.5");
            failed = failed.Substring(0, failed.Length - sent.Length);
            // Reset (the relay's status was not Normal; its first two sends went unanswered, so it was resent),
            // start and drone ids were acked; the page was sent and resent Timer.ResendMaxTimes times, then the upload failed.
            Assert.Contains("[form] TipShowForm: \"Started sending the formation task!\"", failed);
            Assert.Contains("重新发送命令，times:3", failed);
            Assert.DoesNotContain("重新发送命令，times:4", failed);
            Assert.Contains("[form] TipShowForm: \"Sending the formation task failed!\"", failed);
            Assert.DoesNotContain("Formation task sent", failed);
            // Sent again with the relay acking every step: no reset now, and the drones' check codes pass.
            Assert.Contains("[form] TipShowForm: \"Formation task sent!\"", sent);
            Assert.Matches("Checksum +clickable \"4\"", sent);
            Assert.Equal(3, Count(relay.Output, "relay: reset, status normal"));
            Assert.Equal(2, Count(relay.Output, "relay: upload of 4 drones opened"));
            Assert.Contains("relay: upload complete, 20 packages for 4 drones", relay.Output);
            for (int id = 1; id <= 4; id++) Assert.Equal(1, Count(relay.Output, $"drone {id}: 5 task items"));
        }

        [Fact]
        public void TakeOffLandingLightsTaskIdsAndYawGoOverTheRelay()
        {
            using var run = new ProgramRun();
            using var relay = new Device("uwb", "4");
            string output = run.Run(OpenCase(run), StartUwb, "click ToolBtn", "wait 0.5", "click ToolBroad/ReadTaskBtn", "wait 1",
                                    "click SendTaskBtn", "wait 5", "click TakeOffBtn", "wait 5", "show",
                                    "click MainBroad/ItemContent/OrderItemPrefab", "wait 1", "click InfoPanel/LandBtn", "wait 2", "show",
                                    "click LanAllBtn", "wait 3", "show", "key LeftControl LeftShift L", "wait 0.5", "click TakeOffAllBtn", "wait 1",
                                    "click OrderItemPrefab/Order50/Led", "wait 5", "click ToolBroad/WriteTaskBtn", "wait 2");

            // Read goes to the drones not yet verified: all four, before the task.
            Assert.Contains("[form] TipShowForm: \"Task data read!\"", After(output, "click ToolBroad/ReadTaskBtn"));
            Assert.Equal(4, Regex.Matches(relay.Output, @"drone \d: task ID read").Count);
            string takeOff = After(output, "click TakeOffBtn");
            Assert.Contains("[form] TipShowForm: \"Take-off command sent!\"", takeOff);
            Assert.Matches("RunTasker +clickable \"4\"", takeOff);
            Assert.Contains("relay: yaw open to every drone", relay.Output);
            for (int id = 1; id <= 4; id++) Assert.Contains($"drone {id}: show starts at", relay.Output);
            string landOne = After(output, "click InfoPanel/LandBtn");
            Assert.Contains("[form] TipShowForm: \"Landing command sent!\"", landOne);
            Assert.Matches("InfoPanel/IdentityTxt +text \"1\"", landOne);
            Assert.Matches("RunTasker +clickable \"3\"", landOne);
            Assert.Matches("RunTasker +clickable \"0\"", After(output, "click LanAllBtn"));
            Assert.Equal(2, Count(relay.Output, "drone 1: land"));
            Assert.Equal(1, Count(relay.Output, "drone 4: land"));
            for (int id = 1; id <= 4; id++) Assert.Contains($"drone {id}: take off", relay.Output);
            // Slot 1's LED cycles Timer.RGBValue Timer.RGBLoopTimes over on drone 1 only.
            string lights = string.Join("\n", relay.Output.Split('\n').Where(l => l.Contains(": light ")).Select(l => l.Trim()));
            Assert.Equal(string.Join("\n", Enumerable.Repeat("drone 1: light 255,0,0\ndrone 1: light 0,255,0\ndrone 1: light 0,0,255", 3)), lights);
            // Write gives the verified drones the case's code.
            Assert.Contains("[form] TipShowForm: \"Task data written!\"", After(output, "click ToolBroad/WriteTaskBtn"));
            string[] codes = Regex.Matches(relay.Output, @"drone \d: case code (\S+)").Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(4, codes.Length);
            Assert.Single(codes.Distinct());
            Assert.NotEqual(Guid.Empty.ToString(), codes[0]);
        }

        [Fact]
        public void ClosingTheRelaySocketWhileDatagramsArriveEndsItsReceiveLoopAndFreesThePort()
        {
            // The relay streams on; the link is closed as leaving the controller closes it, then opened again.
            var local = new IPEndPoint(IPAddress.Loopback, 9190);
            using var relay = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            byte[] status = { 0x66, 2, 5, 1, 0x6E };
            using var streaming = new CancellationTokenSource();
            var sender = System.Threading.Tasks.Task.Run(() =>
            {
                while (!streaming.IsCancellationRequested)
                {
                    try
                    {
                        relay.Send(status, status.Length, local);
                    }
                    catch (SocketException)
                    {
                    }
                    Thread.Sleep(1);
                }
            });
            for (int round = 0; round < 10; round++)
            {
                int received = 0;
                var socket = new UdpSocket<UWBMsgPack>(local, new IPEndPoint(IPAddress.Loopback, 0), new IPEndPoint(IPAddress.Loopback, 1))
                {
                    OnReceivedSuccess = _ => Interlocked.Increment(ref received)
                };
                socket.Start();
                Thread.Sleep(100);
                socket.Close();
                Thread.Sleep(200);
                Assert.True(received > 0);
            }
            streaming.Cancel();
            sender.Wait();
        }
    }
}
