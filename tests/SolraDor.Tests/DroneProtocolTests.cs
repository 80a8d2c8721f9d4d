/*
 * The drone protocol on its three links, as MKLinkPilotUtility's header gives it: the frames and
 * check codes the program builds, and the drones', relay's and station's frames in that wire
 * format, taken apart by the first-commit readers (TcpConnect's MsgPack, UdpSocket with
 * UWBMsgPack, SerialCommun's parser) and read by FormationInfo, AckData, ToUwbAckData and
 * ToUSBAckData.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using SyriLia.Commun;
using Xunit;

namespace SolraDor.Tests
{
    /// <summary>
    /// Each fact builds frames itself, either from MKLinkPilotUtility's builders or from the
    /// helpers at the bottom, and passes them to a reader with no device attached, using a loopback
    /// socket or a direct call. The helpers' CRC is written independently, so a wrong polynomial,
    /// start value or byte range in the program shows up as a mismatch.
    /// </summary>
    public class DroneProtocolTests
    {
        /// <summary>
        /// Written into every formation payload as its raw Guid bytes. AssertReport expects
        /// caseCode to equal this Guid's ToString, so the reader has to rebuild the Guid from those
        /// same bytes.
        /// </summary>
        private static readonly Guid CaseId = Guid.Parse("0f1e2d3c-4b5a-6978-8796-a5b4c3d2e1f0");

        [Fact]
        public void CheckCodesAreCrc16ModbusAndTypeSumsOverTheItemsTheTaskFramesCarry()
        {
            // Checks the local Crc16 against the standard CRC-16/MODBUS check value for the ASCII
            // digits 1 to 9. This way the later equalities compare the program with a known CRC
            // rather than with itself.
            Assert.Equal(0x4B37, Crc16(Encoding.ASCII.GetBytes("123456789")));
            // The bytes are 13, 26, … 234: eighteen distinct non-zero values. Cutting a slice one
            // byte off, or reading it reversed, changes every check code below.
            byte[] move = Enumerable.Range(1, 18).Select(i => (byte)(i * 13)).ToArray();
            // The take-off reuses the move bytes reversed, so the two tasks carry different data
            // while keeping the same length.
            var tasks = new[] { new TaskCommand { taskType = TaskType.TakeOff, time = 0, taskData = new TakeOffData(move.Reverse().ToArray(), 1.2f) },
                                new TaskCommand { taskType = TaskType.Move3D, time = 45, taskData = new Move3DData(move, 0, 0, 0) } };
            // Each colour goes in twice: as the data bytes and as the r, g, b arguments. The
            // builders below read it from data[0..2].
            var devs = new[] { new DevCommand { taskType = TaskType.IntDev, time = 0, taskData = new IntDevData(new byte[] { 255, 0, 0 }, 255, 0, 0) },
                               new DevCommand { taskType = TaskType.IntDev, time = 30, taskData = new IntDevData(new byte[] { 0, 64, 255 }, 0, 64, 255) } };

            // Item frames as the Wi-Fi, relay and station uploads build them: old items cut to 12
            // data bytes, new items of 18 after the drone id; colours as r, g, b.
            var oldFrames = tasks.Select((c, i) => MKLinkPilotUtility.GetMissionTaskItemCmd(4, i + 1, c.time, (byte)c.taskType, c.taskData.data.Take(12).ToArray()))
                .Concat(devs.Select((c, i) => MKLinkPilotUtility.GetMissionIntDevTaskItemCmd(4, i + 3, c.time, c.taskData.data[0], c.taskData.data[1], c.taskData.data[2]))).ToList();
            // Item numbers continue across the lists: tasks are 1 and 2 and devices are 3 and 4.
            // This is also the order in which GetCrc16CheckCodeTuple is expected to cover them.
            var newFrames = tasks.Select((c, i) => MKLinkPilotUtility.GetMissionNewTaskItemCmd(21, 4, i + 1, c.time, (byte)c.taskType, c.taskData.data))
                .Concat(devs.Select((c, i) => MKLinkPilotUtility.GetMissionIntDevNewTaskItemCmd(21, 4, i + 3, c.time, c.taskData.data[0], c.taskData.data[1], c.taskData.data[2]))).ToList();
            // Every frame ends in a CRC over all bytes but the first and the two CRC bytes
            // themselves, stored low byte first. For example, a CRC of 0x1234 ends the frame with
            // 0x34, 0x12.
            Assert.All(oldFrames.Concat(newFrames), frame => Assert.Equal(Crc16(frame[1..^2]), frame[^2] | frame[^1] << 8));

            // A drone sums or runs the CRC over each item's time, type and data, as received.
            (ushort crc, ushort newCrc) = MKLinkPilotUtility.GetCrc16CheckCodeTuple(tasks, devs);
            // From offset 9 up to the CRC, an old frame holds the item's time, type and data. The
            // program's CRC must equal one CRC run over these spans joined in frame order.
            Assert.Equal(Crc16(oldFrames.SelectMany(f => f[9..^2])), crc);
            // New frames carry four more head bytes, so their item span starts at offset 13.
            Assert.Equal(Crc16(newFrames.SelectMany(f => f[13..^2])), newCrc);
            // The single-byte check code equals the sum of byte 13 of each old frame, four bytes
            // into the span checked above.
            Assert.Equal(oldFrames.Sum(f => f[13]), MKLinkPilotUtility.GetCheckCode(tasks, devs));
        }

        [Fact]
        public void WifiLinkSplitsDroneReportsAndAcksFromTheTcpStreamForTheirReaders()
        {
            // Port 0 lets the system pick a free port, so runs in parallel do not collide.
            using var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // NoDelay and the 100 ms sleep make the first three bytes arrive as their own read.
            // TcpConnect then has to hold that partial frame until the rest comes.
            using var drone = new TcpClient { NoDelay = true };
            drone.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            var frames = new BlockingCollection<byte[]>();
            // The Connect above has already completed against the listener's backlog, so
            // AcceptSocket returns at once.
            new TcpConnect { OnReceivedMsg = (_, frame) => frames.Add(frame) }.Init(listener.AcceptSocket(), () => { });

            byte[] report = DroneFrame(MainItemCmd.Status, 8, FormationPayload(21, 0xBEEF, 6, null));
            byte[] ack = DroneFrame(MainItemCmd.System, 1, 1, 3, 5);
            var stream = drone.GetStream();
            stream.Write(report, 0, 3);
            Thread.Sleep(100);
            // One write carries the rest of the report and the whole ack. The reader has to cut
            // two frames out of a single read.
            stream.Write(report.Skip(3).Concat(ack).ToArray());

            // A single & runs both TryTake calls even if the first fails. Each waits up to 5 s.
            Assert.True(frames.TryTake(out byte[] first, 5000) & frames.TryTake(out byte[] second, 5000));
            Assert.Equal(new[] { report, ack }, new[] { first, second });
            var info = new FormationInfo();
            Assert.True(MKLinkPilotUtility.IsFormationInfo(first) && info.SetFormationInfo(first));
            AssertReport(info, 21, 0xBEEF, 6);
            // These are the payload's raw values in their units: 126 × 0.1 V = 12.6, 300 × 0.1 s =
            // 30.0 and 10000 × 0.01 s = 100.0. Rounding to three places absorbs float error.
            Assert.Equal((12.6, 30.0, 100.0), (Math.Round(info.vol, 3), Math.Round(info.time, 3), Math.Round(info.timing, 3)));
            // The status byte is 0x05, with bits 0 and 2 set. The reader must turn it into pos and
            // tasker set and sensor clear.
            Assert.True(info.status.posStat && info.status.taskerStat && !info.status.sensorStat && info.useNewTaskItem);

            // A System frame is not formation info. Its payload bytes 1, 3, 5 must read back as
            // ack false, main item 3 and sub item 5.
            Assert.True(!MKLinkPilotUtility.IsFormationInfo(second) && MKLinkPilotUtility.IsAckData(second));
            var ackData = new AckData();
            ackData.SetAckData(second);
            Assert.Equal((false, 3, 5), (ackData.ack, ackData.mainItemId, ackData.subItemId));
        }

        [Fact]
        public void RelayLinkSplitsForwardedDroneFramesAndRelayRepliesFromDatagrams()
        {
            int port;
            // Binds port 0 only to learn a free port, then releases it. The socket below binds
            // that port and uses the next one as its remote end.
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            var frames = new BlockingCollection<byte[]>();
            var socket = new UdpSocket<UWBMsgPack>(new IPEndPoint(IPAddress.Loopback, port), new IPEndPoint(IPAddress.Any, 0), new IPEndPoint(IPAddress.Loopback, port + 1))
                { OnReceivedSuccess = frame => frames.Add(frame) };
            socket.Start();

            byte[] report = DroneFrame(MainItemCmd.Status, 10, FormationPayload(22, 0x1234, 5, 4));
            // The head byte is 0x66. The final 0 is a placeholder that WithSum overwrites with the
            // sum. The bytes 2, 0, 7, 0 must come back as drone 2 and package 7.
            byte[] dataReply = WithSum(0x66, 5, (byte)UWBCmd.Data, 2, 0, 7, 0, 0);
            byte[] ack = DroneFrame(MainItemCmd.System, 1, 0, 3, 1);
            using var relay = new UdpClient();
            var to = new IPEndPoint(IPAddress.Loopback, port);
            // The first datagram is two stray bytes followed by only the first seven bytes of the
            // report. The parser has to skip the strays and keep the partial frame for the next
            // datagram.
            relay.Send(new byte[] { 0x00, 0x13 }.Concat(report.Take(7)).ToArray(), 9, to);
            // The second datagram mixes both frame formats: the CRC-checked 0xFA frames and the
            // summed 0x66 reply.
            byte[] rest = report.Skip(7).Concat(dataReply).Concat(ack).ToArray();
            relay.Send(rest, rest.Length, to);

            var got = new List<byte[]>();
            while (got.Count < 3 && frames.TryTake(out byte[] frame, 5000)) got.Add(frame);
            Assert.Equal(new[] { report, dataReply, ack }, got);
            // ToUwbAckData picks the result type from the frame: a status report gives formation
            // info, and the System ack gives UnFormInfoUWBAckData.
            var info = Assert.IsType<UWBFormInfoUWBAckData>(MKLinkPilotUtility.ToUwbAckData(report)).FormationInfo;
            AssertReport(info, 22, 0x1234, 5);
            // The uwbNumber of 4 is the extra payload byte that only this report carries.
            Assert.True(info.uwbNumber == 4 && info.useCrcCheckCode && !info.useNewTaskItem);
            var data = Assert.IsType<DataUWBAckData>(MKLinkPilotUtility.ToUwbAckData(dataReply));
            Assert.Equal((2, 7), (data.DroneNum, data.PackageNum));
            Assert.IsType<UnFormInfoUWBAckData>(MKLinkPilotUtility.ToUwbAckData(ack));
            socket.Close();
        }

        [Fact]
        public void SerialLinkJoinsTheSettingFrameAcrossReadsAndDropsStrayHeadBytesAndOneWithABadSum()
        {
            // Serves as a known-good frame that is whole and correctly summed. Its bytes are used
            // as they are.
            byte[] setting = MKLinkPilotUtility.RW_FRAMES;
            // A copy with its last byte raised by one, so its sum no longer matches and the parser
            // must drop it.
            byte[] bad = setting.ToArray();
            bad[^1]++;
            // 0x54 starts a head code that no type completes.
            var frames = Feed(new byte[] { 0x54, 0x99, 0x01 }, new byte[] { 0x00, 0x13 }.Concat(setting.Take(60)).ToArray(), setting.Skip(60).Concat(bad).Concat(setting).ToArray());

            // Only two frames survive: the setting joined from the second and third reads, and the
            // final one. The stray bytes and the bad-sum copy yield nothing.
            Assert.Equal(new[] { setting, setting }, frames);
            var cal = Assert.IsType<OneKeyCalAckData>(MKLinkPilotUtility.ToUSBAckData(frames[0]));
            Assert.Equal(OneKeyCalInfo.Mix.RO, cal.OneKeyCalInfo.mix);
        }

        [Fact]
        public void SerialLinkNodeReportGivesEachDronesFormationInfo()
        {
            var records = new List<byte>();
            foreach (var (id, sub, payload) in new[] { (21, (byte)8, FormationPayload(21, 0x00AA, 3, null)), (22, (byte)10, FormationPayload(22, 0xC0DE, 6, 4)) })
            {
                // Each record starts with 2, the drone id, the payload length plus 2 for the main
                // and sub bytes, then 0, main and sub. Without the uwb byte the payload is 37
                // bytes, so that length byte is 39; the second drone's is 40.
                records.AddRange(new byte[] { 2, (byte)id, (byte)(payload.Length + 2), 0, (byte)MainItemCmd.Status, sub });
                records.AddRange(payload);
            }

            // Head: frame length, role, id, time 10000, record count.
            int length = 2 + 9 + records.Count + 1;
            // The two records take 43 + 44 = 87 bytes, so length = 2 + 9 + 87 + 1 = 99, which fits
            // the low byte alone. Time 10000 is 0x2710, written low byte first. The trailing 0 is
            // replaced by the sum.
            byte[] node0 = WithSum(new byte[] { 0x55, 0x02, (byte)length, (byte)(length >> 8), 1, 0, 0x10, 0x27, 0, 0, 2 }.Concat(records).Append((byte)0).ToArray());
            // The split falls just after the length field, so the parser must wait for the second
            // read before it can check the sum.
            var frames = Feed(node0[..6], node0[6..]);

            Assert.Equal(new[] { node0 }, frames);
            var infos = Assert.IsType<FormInfoUSBAckData>(MKLinkPilotUtility.ToUSBAckData(node0)).FormationInfos;
            Assert.Equal(2, infos.Length);
            AssertReport(infos[0], 21, 0x00AA, 3);
            AssertReport(infos[1], 22, 0xC0DE, 6);
            // Drone 21's payload had no uwb byte, so its uwbNumber reads as 0.
            Assert.Equal((0, 4), (infos[0].uwbNumber, infos[1].uwbNumber));
        }

        /// <summary>
        /// Hands SerialCommun's parser each array as one read of the port; returns what it passes on.
        /// </summary>
        private static List<byte[]> Feed(params byte[][] reads)
        {
            // No port is opened. Feed drives only the parser through ReadData.
            var serial = new SerialCommun(115200, 10);
            var frames = new List<byte[]>();
            serial.OnReceivedSuccess = frame => frames.Add(frame);
            // ReadData is private, so reflection calls it directly. Any exception it throws
            // arrives wrapped in TargetInvocationException.
            var readData = typeof(SerialCommun).GetMethod("ReadData", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var read in reads) readData.Invoke(serial, new object[] { read });
            return frames;
        }

        /// <summary>
        /// The fields FormationPayload varies, and its fixed position with x and y swapped.
        /// </summary>
        private static void AssertReport(FormationInfo info, int id, ushort check, byte version)
        {
            // check is cast to ushort so the tuple compares against the ushort that
            // FormationPayload wrote.
            Assert.Equal((id, check, version, CaseId.ToString()), (info.id, (ushort)info.check, info.version, info.caseCode));
            Assert.Equal(new UnityEngine.Vector3Int(320, -150, 1200), info.pos);
        }

        /// <summary>
        /// A drone's formation info: x, y, z cm, vol 0.1 V, status, check, time 0.1 s, id, the
        /// uwbNumber (sub 10), timing 0.01 s, version and case id.
        /// </summary>
        private static byte[] FormationPayload(int id, ushort check, byte version, byte? uwbNumber)
        {
            var p = new List<byte>();
            // BitConverter writes in machine byte order, which is little-endian on the usual
            // platforms. That is the order the readers are expected to take the fields in.
            p.AddRange(BitConverter.GetBytes((short)-150).Concat(BitConverter.GetBytes((short)320)).Concat(BitConverter.GetBytes((short)1200)));
            // In order: voltage 126, status 0x05, check, time 300, then the id as a four-byte int.
            p.AddRange(new byte[] { 126, 0x05 }.Concat(BitConverter.GetBytes(check)).Concat(BitConverter.GetBytes((ushort)300)).Concat(BitConverter.GetBytes(id)));
            // When present, this byte shifts timing, version and case id one byte later. A reader
            // that ignores it misreads those fields.
            if (uwbNumber.HasValue) p.Add(uwbNumber.Value);
            p.AddRange(BitConverter.GetBytes(10000u).Append(version).Concat(CaseId.ToByteArray()));
            return p.ToArray();
        }

        private static byte[] DroneFrame(MainItemCmd main, byte sub, params byte[] payload)
        {
            // The length byte counts only the payload, not the head, main, sub or CRC bytes.
            var frame = new byte[] { 0xFA, (byte)payload.Length, 0, (byte)main, sub }.Concat(payload).ToList();
            ushort crc = Crc16(frame.Skip(1));
            return frame.Append((byte)crc).Append((byte)(crc >> 8)).ToArray();
        }

        private static byte[] WithSum(params byte[] frame)
        {
            // Sums every byte but the last, keeping only the low eight bits, and writes the result
            // into the last byte. For example, 0x66 + 5 + 2 + 7 fills it with 0x74 plus the
            // command value, mod 256. The array is changed in place.
            frame[^1] = (byte)frame[..^1].Sum(b => b);
            return frame;
        }

        /// <summary>
        /// CRC-16/MODBUS, written from its definition (reflected 0xA001, from 0xFFFF).
        /// </summary>
        private static ushort Crc16(IEnumerable<byte> bytes)
        {
            // An int keeps each step's shift simple. The value never exceeds 16 bits, because it
            // starts at 0xFFFF and is only shifted right or XORed with values below 0x10000. Empty
            // input returns 0xFFFF.
            int crc = 0xFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }

            return (ushort)crc;
        }
    }
}
