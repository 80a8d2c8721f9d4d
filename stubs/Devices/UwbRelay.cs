/*
 * Stands in for the UWB relay on this machine's loopback: one UDP socket at 127.0.0.1 and the port
 * the program sends to (Socket.PortUwbTarget), answering whoever last sent to it (the program's
 * Socket.PortUwbLocal). Frames from the program: 0x66 | cmd | len u16 | data | byte sum, cmd being
 * Flag {flag, drone count u16}, DroneId {count u16, ids i32}, Page {page, n, n package counts u16},
 * Data {drone index u16, package index u16, drone frame}, UWBStatus (the heartbeat) and UnFormInfo
 * {drone frame}, which the relay passes on to every drone in range. Answers: 0x66 | n | cmd |
 * data[n-1] | byte sum. The relay reports its status every 40 ms (Abnormal until an upload reset,
 * flag 3, then Normal) and each drone's formation info as its own drone frame Hz times a second.
 * An upload (flag 1, drone ids, pages, data, flag 2) is acked step by step as it is decoded: the
 * flag, the number of ids, the page number, each package's indexes, and flag 2 only once every
 * package the pages announced has come; the relay then clears each drone's tasks and hands it
 * its packages in order. `noack STEP` / `ack STEP` (status, flag3, flag1, droneid, page, data,
 * flag2) stop and resume one kind of answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Devices
{
    public sealed class UwbRelay
    {
        private const byte HeadCode = 0x66;
        private const byte CmdFlag = 1;
        private const byte CmdDroneId = 2;
        private const byte CmdPage = 3;
        private const byte CmdData = 4;
        private const byte CmdStatus = 5;
        private const byte CmdUnFormInfo = 8;
        private const byte StatusNormal = 1;
        private const byte StatusAbnormal = 2;
        private const int PageSize = 32;
        private const int StatusMs = 40;

        private static readonly string[] Steps = { "status", "flag3", "flag1", "droneid", "page", "data", "flag2" };

        private readonly List<Drone> _drones;
        private readonly int _port;
        private readonly int _hz;
        private readonly HashSet<string> _muted = new HashSet<string>();
        private readonly object _lock = new object();
        private UdpClient _udp;
        private IPEndPoint _program;
        private byte _status = StatusAbnormal;
        private int[] _ids;
        private int[] _counts;
        private SortedDictionary<(int drone, int package), byte[]> _packages;
        private bool _delivered;

        public UwbRelay(List<Drone> drones, int port, int hz)
        {
            _drones = drones;
            _port = port;
            _hz = hz;
        }

        /// <summary>Binds the port and starts hearing and reporting.</summary>
        public void Start()
        {
            _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, _port));
            new Thread(HearLoop) { IsBackground = true, Name = "uwb hear" }.Start();
            new Thread(ReportLoop) { IsBackground = true, Name = "uwb report" }.Start();
        }

        /// <summary>`noack STEP` and `ack STEP`; false for any other line.</summary>
        public bool Command(string[] words)
        {
            if (words.Length != 2 || words[0] != "noack" && words[0] != "ack" || !Steps.Contains(words[1])) return false;
            lock (_lock)
            {
                if (words[0] == "noack") _muted.Add(words[1]);
                else _muted.Remove(words[1]);
            }
            Console.WriteLine($"relay: {words[0]} {words[1]}");
            return true;
        }

        private void HearLoop()
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            while (true)
            {
                byte[] datagram = _udp.Receive(ref from);
                if (_program == null) Console.WriteLine($"relay: heard the program at {from}");
                _program = from;
                // A datagram may hold several frames; a bad sum drops the rest.
                for (int at = 0; at + 5 <= datagram.Length && datagram[at] == HeadCode;)
                {
                    int length = 5 + (datagram[at + 2] | datagram[at + 3] << 8);
                    if (at + length > datagram.Length || (byte)datagram.Skip(at).Take(length - 1).Sum(b => b) != datagram[at + length - 1]) break;
                    lock (_lock) Handle(datagram[at + 1], datagram.Skip(at + 4).Take(length - 5).ToArray());
                    at += length;
                }
            }
        }

        private void Handle(byte cmd, byte[] data)
        {
            switch (cmd)
            {
                case CmdFlag when data.Length >= 3:
                    Flag(data[0], data[1] | data[2] << 8);
                    break;
                case CmdDroneId when data.Length >= 2 && _packages != null:
                    int count = data[0] | data[1] << 8;
                    if (data.Length < 2 + count * 4) break;
                    _ids = Enumerable.Range(0, count).Select(i => BitConverter.ToInt32(data, 2 + i * 4)).ToArray();
                    _counts = new int[count];
                    Answer("droneid", CmdDroneId, (byte)count, (byte)(count >> 8));
                    break;
                case CmdPage when data.Length >= 2 && _ids != null:
                    int page = data[0], n = data[1];
                    if (data.Length < 2 + n * 2 || page * PageSize + n > _ids.Length) break;
                    for (int i = 0; i < n; i++) _counts[page * PageSize + i] = data[2 + i * 2] | data[3 + i * 2] << 8;
                    Answer("page", CmdPage, (byte)page);
                    break;
                case CmdData when data.Length >= 4 && _ids != null:
                    int drone = data[0] | data[1] << 8, package = data[2] | data[3] << 8;
                    if (drone >= _ids.Length || package >= _counts[drone]) break;
                    _packages[(drone, package)] = data.Skip(4).ToArray();
                    Answer("data", CmdData, data[0], data[1], data[2], data[3]);
                    break;
                case CmdUnFormInfo when data.Length >= 7 && data[0] == Drone.HeadCode:
                    if (data[3] == Drone.MainControl && data[4] == Drone.CtrlYawAdjust) Console.WriteLine($"relay: yaw {(data[5] == 1 ? "open" : "closed")} to every drone");
                    foreach (Drone d in _drones.Where(d => !d.Dropped)) d.Receive(data);
                    break;
            }
        }

        /// <summary>Flag 3 resets the relay, flag 1 opens an upload, flag 2 closes it once every package is in.</summary>
        private void Flag(byte flag, int count)
        {
            switch (flag)
            {
                case 3:
                    _packages = null;
                    _ids = null;
                    Console.WriteLine("relay: reset, status normal");
                    _status = StatusNormal;
                    Answer("flag3", CmdFlag, 3);
                    break;
                case 1 when _status == StatusNormal:
                    _packages = new SortedDictionary<(int, int), byte[]>();
                    _ids = null;
                    _delivered = false;
                    Console.WriteLine($"relay: upload of {count} drones opened");
                    Answer("flag1", CmdFlag, 1);
                    break;
                case 2 when _ids != null && _ids.Length == count && _packages.Count == _counts.Sum():
                    if (!_delivered) Deliver();
                    _delivered = true;
                    Answer("flag2", CmdFlag, 2);
                    break;
            }
        }

        /// <summary>Clears each uploaded drone's tasks and hands it its packages in order.</summary>
        private void Deliver()
        {
            Console.WriteLine($"relay: upload complete, {_packages.Count} packages for {_ids.Length} drones");
            for (int i = 0; i < _ids.Length; i++)
            {
                Drone drone = _drones.FirstOrDefault(d => d.Id == _ids[i] && !d.Dropped);
                if (drone == null) continue;
                drone.Receive(Drone.Frame(Drone.MainMission, Drone.MissionSingleTaskCtrl, BitConverter.GetBytes(drone.Id).Append((byte)0).ToArray()));
                foreach (var pair in _packages.Where(p => p.Key.drone == i)) drone.Receive(pair.Value);
            }
        }

        private void ReportLoop()
        {
            int tick = 0, reportEvery = Math.Max(1, 1000 / _hz / StatusMs);
            while (true)
            {
                Thread.Sleep(StatusMs);
                if (_program == null) continue;
                lock (_lock) Answer("status", CmdStatus, _status);
                if (++tick % reportEvery != 0) continue;
                foreach (Drone drone in _drones.Where(d => !d.Dropped))
                {
                    byte[] report = drone.Report();
                    Send(Drone.Frame(report[0], report[1], report.Skip(2).ToArray()));
                }
            }
        }

        /// <summary>0x66 | n | cmd | data | byte sum, unless that kind of answer is muted.</summary>
        private void Answer(string step, byte cmd, params byte[] data)
        {
            if (_muted.Contains(step)) return;
            byte[] frame = new byte[] { HeadCode, (byte)(data.Length + 1), cmd }.Concat(data).Append((byte)0).ToArray();
            frame[^1] = (byte)frame.Take(frame.Length - 1).Sum(b => b);
            Send(frame);
        }

        private void Send(byte[] frame)
        {
            try
            {
                _udp.Send(frame, frame.Length, _program);
            }
            catch (SocketException)
            {
            }
        }
    }
}
