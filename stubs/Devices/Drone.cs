/*
 * Stands in for one drone of a light show: its position, battery, flight state, clock, the task
 * items it holds and its case code. It takes the drone frames the ground station passes on or its
 * Wi-Fi link carries (0xFA | len | 0 | main | sub | payload | crc16), clears and stores its task
 * items, computes its check code from them as the drone does (the sum of the item type bytes;
 * from version 5 a CRC-16/MODBUS over each item's time, type and data), and builds its
 * formation-info report from its own state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Devices
{
    public sealed class Drone
    {
        internal const byte HeadCode = 0xFA;
        private const byte MainStatus = 1;
        internal const byte MainControl = 2;
        internal const byte MainMission = 3;
        private const byte MissionClear = 0;
        private const byte MissionTaskCtrl = 0;
        private const byte MissionTaskItem = 2;
        internal const byte MissionSingleTaskCtrl = 4;
        private const byte MissionTaskIdItem = 5;
        private const byte MissionNewTaskItem = 6;
        private const byte CtrlModeCtrl = 3;
        private const byte CtrlTaskCtrl = 8;
        private const byte CtrlDeviceExt = 11;
        private const byte CtrlWidthId = 15;
        private const byte CtrlReadOrWrite = 18;
        internal const byte CtrlYawAdjust = 19;
        private const byte FormationInfoSub = 8;

        private readonly object _lock = new object();
        private readonly SortedDictionary<int, (int time, byte type, byte[] data)> _items = new SortedDictionary<int, (int, byte, byte[])>();
        private long _clockZero = DateTime.UtcNow.Ticks - TimeSpan.TicksPerSecond;
        private byte[] _caseCode = new byte[16];
        private uint _startTime;

        public Drone(int id, byte version, short x, short y)
        {
            Id = id;
            Version = version;
            X = x;
            Y = y;
        }

        public int Id { get; }

        public byte Version { get; }

        /// <summary>Position in centimetres as the drone reports it (x, y on the ground, z up).</summary>
        public short X { get; set; }

        public short Y { get; set; }

        public short Z { get; set; }

        /// <summary>Battery voltage in tenths of a volt.</summary>
        public byte Voltage { get; set; } = 40;

        public bool Running { get; private set; }

        /// <summary>A dropped drone is out of range: it neither hears nor reports.</summary>
        public bool Dropped { get; set; }

        /// <summary>Added to the computed check code, to play a drone whose task memory is corrupt.</summary>
        public ushort CheckFault { get; set; }

        /// <summary>Ignores start commands until it is told to land, to play a drone that misses a take-off.</summary>
        public bool StartFault { get; set; }

        public (byte r, byte g, byte b) Light { get; private set; }

        /// <summary>The drone's clock in hundredths of a second since it was switched on.</summary>
        public uint Timing => (uint)((DateTime.UtcNow.Ticks - Interlocked.Read(ref _clockZero)) / (TimeSpan.TicksPerMillisecond * 10));

        /// <summary>Sets the drone's clock to timing hundredths of a second (the Wi-Fi time sync).</summary>
        public void SetClock(uint timing) => Interlocked.Exchange(ref _clockZero, DateTime.UtcNow.Ticks - timing * TimeSpan.TicksPerMillisecond * 10);

        public event Action<string> Log;

        /// <summary>Takes a whole drone frame; frames for other drones and bad checksums are ignored.</summary>
        public void Receive(byte[] frame)
        {
            if (!IsFrame(frame)) return;
            byte main = frame[3], sub = frame[4];
            byte[] payload = frame.Skip(5).Take(frame[1]).ToArray();
            lock (_lock)
            {
                if (main == MainMission) Mission(sub, payload);
                else if (main == MainControl) Control(sub, payload);
            }
        }

        private void Mission(byte sub, byte[] payload)
        {
            // Over the drone's own Wi-Fi link the clear and the old task items come without its id.
            if (sub == MissionTaskCtrl || sub == MissionTaskItem) payload = BitConverter.GetBytes(Id).Concat(payload).ToArray();
            if (payload.Length < 5 || BitConverter.ToInt32(payload, 0) != Id) return;
            switch (sub)
            {
                case MissionTaskCtrl when payload[4] == MissionClear:
                case MissionSingleTaskCtrl when payload[4] == MissionClear:
                    _items.Clear();
                    Log?.Invoke($"drone {Id}: tasks cleared");
                    break;
                case MissionTaskItem:
                case MissionTaskIdItem:
                case MissionNewTaskItem:
                    // item: total u16, index u16, time i32, type, data (12 or 18 bytes)
                    int index = BitConverter.ToUInt16(payload, 6);
                    _items[index] = (BitConverter.ToInt32(payload, 8), payload[12], payload.Skip(13).ToArray());
                    if (index == BitConverter.ToUInt16(payload, 4)) Log?.Invoke($"drone {Id}: {_items.Count} task items, check code {CheckCode}");
                    break;
            }
        }

        private void Control(byte sub, byte[] payload)
        {
            if (sub == CtrlWidthId)
            {
                if (payload.Length < 5 || BitConverter.ToInt32(payload, 0) != Id) return;
                sub = payload[4];
                payload = payload.Skip(5).ToArray();
            }
            switch (sub)
            {
                case CtrlModeCtrl when payload.Length > 0:
                    Running = payload[0] == 1;
                    StartFault &= Running;
                    Log?.Invoke($"drone {Id}: {(Running ? "take off" : "land")}");
                    break;
                case CtrlTaskCtrl when payload.Length >= 5 && payload[0] == 1 && !StartFault:
                    _startTime = BitConverter.ToUInt32(payload, 1);
                    if (!Running) Log?.Invoke($"drone {Id}: show starts at {_startTime * 0.1:F1} s");
                    Running = true;
                    break;
                case CtrlDeviceExt when payload.Length >= 3:
                    Light = (payload[0], payload[1], payload[2]);
                    Log?.Invoke($"drone {Id}: light {payload[0]},{payload[1]},{payload[2]}");
                    break;
                case CtrlReadOrWrite when payload.Length == 1 && payload[0] == 0:
                    Log?.Invoke($"drone {Id}: task ID read, case code {new Guid(_caseCode)}");
                    break;
                case CtrlReadOrWrite when payload.Length >= 17 && payload[0] == 1:
                    _caseCode = payload.Skip(1).Take(16).ToArray();
                    Log?.Invoke($"drone {Id}: case code {new Guid(_caseCode)}");
                    break;
            }
        }

        /// <summary>The check code over the items held, in index order; 0 with none.</summary>
        public ushort CheckCode
        {
            get
            {
                lock (_lock)
                {
                    if (_items.Count == 0) return 0;
                    ushort code;
                    if (Version >= 5)
                    {
                        code = 0xFFFF;
                        foreach (var (time, type, data) in _items.Values)
                            code = Crc16(BitConverter.GetBytes(time).Append(type).Concat(data).ToArray(), 0, 5 + data.Length, code);
                    }
                    else
                    {
                        code = 0;
                        foreach (var item in _items.Values) code += item.type;
                    }
                    return (ushort)(code + CheckFault);
                }
            }
        }

        /// <summary>The formation-info record: main, sub, then the fields a drone reports.</summary>
        public byte[] Report()
        {
            var report = new List<byte> { MainStatus, FormationInfoSub };
            report.AddRange(BitConverter.GetBytes(X));
            report.AddRange(BitConverter.GetBytes(Y));
            report.AddRange(BitConverter.GetBytes(Z));
            report.Add(Voltage);
            report.Add((byte)((Running && Timing / 10 >= _startTime ? 1 : 0) | 2 | 4)); // running from the start time on
            report.AddRange(BitConverter.GetBytes(CheckCode));
            uint timing = Timing;
            report.AddRange(BitConverter.GetBytes((ushort)(Running && _startTime > 0 ? Math.Max(0, (int)(timing / 10) - (int)_startTime) : 0)));
            report.AddRange(BitConverter.GetBytes(Id));
            report.AddRange(BitConverter.GetBytes(timing));
            report.Add(Version);
            lock (_lock) report.AddRange(_caseCode);
            return report.ToArray();
        }

        /// <summary>0xFA | len | 0 | main | sub | payload | CRC-16/MODBUS of bytes 1..4+len.</summary>
        internal static byte[] Frame(byte main, byte sub, byte[] payload)
        {
            var frame = new byte[payload.Length + 7];
            frame[0] = HeadCode;
            frame[1] = (byte)payload.Length;
            frame[3] = main;
            frame[4] = sub;
            payload.CopyTo(frame, 5);
            ushort crc = Crc16(frame, 1, payload.Length + 4);
            frame[^2] = (byte)crc;
            frame[^1] = (byte)(crc >> 8);
            return frame;
        }

        internal static bool IsFrame(byte[] frame) =>
            frame.Length >= 7 && frame[0] == HeadCode && frame[1] + 7 == frame.Length &&
            Crc16(frame, 1, frame.Length - 3) == (ushort)(frame[^2] | frame[^1] << 8);

        internal static ushort Crc16(byte[] bytes, int start, int count, ushort crc = 0xFFFF)
        {
            for (int i = start; i < start + count; i++)
            {
                crc ^= bytes[i];
                for (int k = 0; k < 8; k++) crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }
    }
}
