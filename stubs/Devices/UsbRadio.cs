/*
 * Stands in for the USB ground radio station (vendor 1A86, product 7523 in the config) on a
 * pseudo-terminal: the program's serial port opens the terminal's slave side, the station reads and
 * writes the master side. Frames from the program: the heartbeat {00 03 01}, drone frames (0xFA,
 * passed on to the drones) and Setting frames (head 54 00, 125-byte body, byte-sum checksum) for
 * the one-key calibration of its anchors. To the program: a Node0 frame every 100 ms while the
 * heartbeat is heard, holding each drone's formation info, and Setting answers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Devices
{
    public sealed class UsbRadio
    {
        private const byte SettingIdle = 0x01;
        private const byte SettingCalibrating = 0x08;
        private const int SettingLength = 128;
        private const int CalibrationPolls = 4;

        private readonly List<Drone> _drones;
        private readonly int[][] _anchors;
        private readonly object _writeLock = new object();
        private int _master;
        private int _slave;
        private FileStream _stream;
        private DateTime _lastHeart = DateTime.MinValue;
        private int _calibrationPolls = -1;
        private byte _settingState = SettingIdle;

        /// <param name="anchors">The four anchors' true positions (cm), which calibration measures.</param>
        public UsbRadio(List<Drone> drones, int[][] anchors)
        {
            _drones = drones;
            _anchors = anchors;
        }

        public string PortName { get; private set; }

        /// <summary>Opens the pseudo-terminal and starts reading and reporting.</summary>
        public void Open()
        {
            _master = posix_openpt(2 | 0x100); // O_RDWR | O_NOCTTY
            if (_master < 0 || grantpt(_master) != 0 || unlockpt(_master) != 0) throw new IOException("cannot open a pseudo-terminal");
            var name = new byte[128];
            if (ptsname_r(_master, name, name.Length) != 0) throw new IOException("no pseudo-terminal name");
            PortName = System.Text.Encoding.ASCII.GetString(name, 0, Array.IndexOf(name, (byte)0));
            // The station keeps the slave side open in raw mode, so the line stays up between the program's opens.
            _slave = open(PortName, 2 | 0x100);
            var termios = new byte[256];
            tcgetattr(_slave, termios);
            cfmakeraw(termios);
            tcsetattr(_slave, 0, termios);
            _stream = new FileStream(new SafeFileHandle((IntPtr)_master, true), FileAccess.ReadWrite, 1);
            new Thread(ReadLoop) { IsBackground = true, Name = "radio read" }.Start();
            new Thread(ReportLoop) { IsBackground = true, Name = "radio report" }.Start();
        }

        private void ReadLoop()
        {
            var buffer = new List<byte>();
            var chunk = new byte[4096];
            while (true)
            {
                int n;
                try
                {
                    n = _stream.Read(chunk, 0, chunk.Length);
                }
                catch (IOException)
                {
                    Thread.Sleep(50);
                    continue;
                }
                if (n <= 0)
                {
                    Thread.Sleep(10);
                    continue;
                }
                buffer.AddRange(chunk.Take(n));
                while (TakeFrame(buffer)) { }
            }
        }

        /// <summary>Takes one whole frame off the front of buffer; false when more bytes are needed.</summary>
        private bool TakeFrame(List<byte> buffer)
        {
            while (buffer.Count > 0 && buffer[0] != 0x00 && buffer[0] != 0xFA && buffer[0] != 0x54) buffer.RemoveAt(0);
            if (buffer.Count < 3) return false;
            int length = buffer[0] switch
            {
                0x00 => 3,
                0xFA => buffer[1] + 7,
                _ => SettingLength
            };
            if (buffer[0] == 0x54 && buffer[1] != 0x00 || buffer[0] == 0x00 && (buffer[1] != 0x03 || buffer[2] != 0x01))
            {
                buffer.RemoveAt(0);
                return true;
            }
            if (buffer.Count < length) return false;
            byte[] frame = buffer.Take(length).ToArray();
            buffer.RemoveRange(0, length);
            switch (frame[0])
            {
                case 0x00:
                    if (_lastHeart == DateTime.MinValue) Console.WriteLine("radio: heartbeat heard, reporting");
                    _lastHeart = DateTime.UtcNow;
                    break;
                case 0xFA:
                    foreach (Drone drone in _drones.Where(d => !d.Dropped)) drone.Receive(frame);
                    break;
                default:
                    if ((byte)frame.Take(SettingLength - 1).Sum(b => b) == frame[^1]) Setting(frame);
                    break;
            }
            return true;
        }

        /// <summary>
        /// A Setting frame: byte 2 = 1 reads the settings, 2 writes them (byte 17 = 8 starts the
        /// anchors' calibration), 0x20 polls a running calibration. Each is answered with the
        /// station's settings: byte 2 = 0, byte 17 its state, then the anchors as measured so far.
        /// </summary>
        private void Setting(byte[] frame)
        {
            switch (frame[2])
            {
                case 0x02 when frame[17] == SettingCalibrating:
                    _settingState = SettingCalibrating;
                    _calibrationPolls = 0;
                    Console.WriteLine("radio: calibration started");
                    break;
                case 0x20 when _calibrationPolls >= 0:
                    if (++_calibrationPolls >= CalibrationPolls)
                    {
                        _settingState = SettingIdle;
                        _calibrationPolls = CalibrationPolls;
                        Console.WriteLine("radio: calibration done");
                    }
                    break;
            }
            var answer = new byte[SettingLength];
            answer[0] = 0x54;
            answer[3] = 1; // role: anchor station
            answer[17] = _settingState;
            // Anchors measured so far: one more each poll, all of them once done.
            int measured = _calibrationPolls < 0 ? 0 : _settingState == SettingIdle ? 4 : Math.Min(4, _calibrationPolls + 1);
            for (int a = 0; a < measured; a++)
                for (int k = 0; k < 3; k++)
                {
                    int v = _anchors[a][k], at = 37 + a * 9 + k * 3;
                    answer[at] = (byte)v;
                    answer[at + 1] = (byte)(v >> 8);
                    answer[at + 2] = (byte)(v >> 16);
                }
            answer[^1] = (byte)answer.Take(SettingLength - 1).Sum(b => b);
            Write(answer);
        }

        private void ReportLoop()
        {
            while (true)
            {
                Thread.Sleep(100);
                if ((DateTime.UtcNow - _lastHeart).TotalSeconds > 3) continue;
                Drone[] live = _drones.Where(d => !d.Dropped).ToArray();
                if (live.Length == 0) continue;
                var body = new List<byte>();
                foreach (Drone drone in live)
                {
                    byte[] report = drone.Report();
                    body.Add(0); // role: node
                    body.Add((byte)drone.Id);
                    body.AddRange(BitConverter.GetBytes((ushort)report.Length));
                    body.AddRange(report);
                }
                var frame = new List<byte> { 0x55, 0x02 };
                frame.AddRange(BitConverter.GetBytes((ushort)(2 + 9 + body.Count + 1)));
                frame.Add(1); // role: station
                frame.Add(0); // station id
                frame.AddRange(BitConverter.GetBytes(live[0].Timing));
                frame.Add((byte)live.Length);
                frame.AddRange(body);
                frame.Add((byte)frame.Sum(b => b));
                Write(frame.ToArray());
            }
        }

        private void Write(byte[] frame)
        {
            lock (_writeLock)
            {
                try
                {
                    _stream.Write(frame, 0, frame.Length);
                    _stream.Flush();
                }
                catch (IOException)
                {
                }
            }
        }

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern int ptsname_r(int fd, byte[] buf, int len);
        [DllImport("libc")] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int action, byte[] termios);
    }
}
