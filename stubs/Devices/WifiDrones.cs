/*
 * Stands in for drones on the Wi-Fi link, on this machine's loopback. One UDP socket at the port
 * the program broadcasts to (Socket.PortWifiTarget) hears for every drone the program's server
 * address (Mission ServerIP), heartbeats (System 3) and time syncs (Control TimeSyn; each count
 * sets the drones' clocks to that many seconds). A drone that is not connected connects over TCP
 * to the announced address, at the port the announcement came from (the program sends it from
 * its bound Socket.PortWifiLocal, where its TCP server listens). Over TCP each drone takes the
 * program's frames (0xFA | len | 0 | main | sub | payload | crc16), hands them to its Drone, acks
 * each one (System 1 {0 ok, main, sub}), and streams its formation-info report Hz times a second
 * once the program asks for it (Control StatInfoCtrl {1}). A dropped drone neither hears nor
 * reports, but keeps its connection, as a drone out of range does. The others close their connections
 * when no heartbeat has come for HeartLossMs (the program left its link), and connect again at the
 * next server announcement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Devices
{
    public sealed class WifiDrones
    {
        private const byte MainSystem = 0;
        private const byte SystemAck = 1;
        private const byte SystemHeart = 3;
        private const byte CtrlStatInfo = 1;
        private const byte CtrlTimeSyn = 9;
        private const byte MissionServerIp = 3;
        private const uint SyncCountTiming = 100;
        private const long HeartLossMs = 5000;

        private sealed class Link
        {
            public TcpClient Client;
            public NetworkStream Stream;
            public bool Streaming;
        }

        private readonly List<Drone> _drones;
        private readonly int _udpPort;
        private readonly int _hz;
        private readonly Dictionary<Drone, Link> _links = new Dictionary<Drone, Link>();
        private int _heartbeats;
        private long _lastHeart;
        private uint _lastSync;

        public WifiDrones(List<Drone> drones, int udpPort, int hz)
        {
            _drones = drones;
            _udpPort = udpPort;
            _hz = hz;
        }

        /// <summary>Heartbeats heard and the last time-sync count, for the state line.</summary>
        public string Heard => $"heartbeats {_heartbeats}, time sync {_lastSync}";

        public bool IsConnected(Drone drone)
        {
            lock (_links) return _links.ContainsKey(drone);
        }

        /// <summary>Binds the UDP port and starts hearing and reporting.</summary>
        public void Start()
        {
            var udp = new UdpClient(new IPEndPoint(IPAddress.Any, _udpPort));
            new Thread(() => HearLoop(udp)) { IsBackground = true, Name = "wifi hear" }.Start();
            new Thread(ReportLoop) { IsBackground = true, Name = "wifi report" }.Start();
        }

        private void HearLoop(UdpClient udp)
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            while (true)
            {
                byte[] frame = udp.Receive(ref from);
                if (!Drone.IsFrame(frame)) continue;
                byte main = frame[3], sub = frame[4];
                if (main == Drone.MainMission && sub == MissionServerIp && frame[1] == 4)
                {
                    var server = new IPEndPoint(new IPAddress(frame.Skip(5).Take(4).ToArray()), from.Port);
                    foreach (Drone drone in _drones.Where(d => !d.Dropped && !IsConnected(d))) Connect(drone, server);
                }
                else if (main == MainSystem && sub == SystemHeart)
                {
                    _lastHeart = Environment.TickCount64;
                    if (_heartbeats++ == 0) Console.WriteLine("drones: heartbeat heard");
                }
                else if (main == Drone.MainControl && sub == CtrlTimeSyn && frame[1] >= 4)
                {
                    _lastSync = BitConverter.ToUInt32(frame, 5);
                    foreach (Drone drone in _drones.Where(d => !d.Dropped)) drone.SetClock(_lastSync * SyncCountTiming);
                }
            }
        }

        private void Connect(Drone drone, IPEndPoint server)
        {
            var client = new TcpClient { NoDelay = true };
            try
            {
                client.Connect(server);
            }
            catch (SocketException e)
            {
                Console.WriteLine($"drone {drone.Id}: cannot connect to {server}: {e.SocketErrorCode}");
                client.Dispose();
                return;
            }
            var link = new Link { Client = client, Stream = client.GetStream() };
            lock (_links) _links[drone] = link;
            Console.WriteLine($"drone {drone.Id}: connected to {server}");
            new Thread(() => ReadLoop(drone, link)) { IsBackground = true, Name = "wifi drone " + drone.Id }.Start();
        }

        /// <summary>Reads the program's frames off the drone's connection until it closes.</summary>
        private void ReadLoop(Drone drone, Link link)
        {
            var head = new byte[2];
            try
            {
                while (true)
                {
                    ReadExactly(link.Stream, head, 0, 1);
                    if (head[0] != Drone.HeadCode) continue;
                    ReadExactly(link.Stream, head, 1, 1);
                    var frame = new byte[head[1] + 7];
                    frame[0] = Drone.HeadCode;
                    frame[1] = head[1];
                    ReadExactly(link.Stream, frame, 2, frame.Length - 2);
                    if (drone.Dropped || !Drone.IsFrame(frame)) continue;
                    byte main = frame[3], sub = frame[4];
                    if (main == Drone.MainControl && sub == CtrlStatInfo) link.Streaming = frame[5] == 1;
                    else if (main == Drone.MainControl && sub == Drone.CtrlYawAdjust) Console.WriteLine($"drone {drone.Id}: yaw {(frame[5] == 1 ? "open" : "closed")}");
                    drone.Receive(frame);
                    Send(drone, link, Drone.Frame(MainSystem, SystemAck, new byte[] { 0, main, sub }));
                }
            }
            catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException)
            {
                Drop(drone, link);
            }
        }

        private static void ReadExactly(NetworkStream stream, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = stream.Read(buffer, offset, count);
                if (n <= 0) throw new System.IO.IOException("connection closed");
                offset += n;
                count -= n;
            }
        }

        private void ReportLoop()
        {
            while (true)
            {
                Thread.Sleep(1000 / _hz);
                KeyValuePair<Drone, Link>[] links;
                lock (_links) links = _links.ToArray();
                bool heartLost = _heartbeats > 0 && Environment.TickCount64 - _lastHeart > HeartLossMs;
                foreach (var (drone, link) in links)
                {
                    if (heartLost && !drone.Dropped) Drop(drone, link);
                    if (drone.Dropped || !link.Streaming || heartLost) continue;
                    byte[] report = drone.Report();
                    Send(drone, link, Drone.Frame(report[0], report[1], report.Skip(2).ToArray()));
                }
            }
        }

        private void Send(Drone drone, Link link, byte[] frame)
        {
            try
            {
                lock (link) link.Stream.Write(frame, 0, frame.Length);
            }
            catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException)
            {
                Drop(drone, link);
            }
        }

        /// <summary>Forgets a closed connection; the next server announcement connects the drone again.</summary>
        private void Drop(Drone drone, Link link)
        {
            lock (_links)
            {
                if (!_links.TryGetValue(drone, out Link current) || current != link) return;
                _links.Remove(drone);
            }
            link.Client.Dispose();
            Console.WriteLine($"drone {drone.Id}: connection closed");
        }
    }
}
