/*
 * Builds and reads the drone protocol frames for the three links. Multi-byte numbers are little
 * endian unless noted.
 *
 * Drone frame (Wi-Fi TCP/UDP, and forwarded as is by the UWB relay and the USB station):
 *   0xFA | len | 0 | main | sub | payload[len] | crc16 of bytes 1..4+len (CRC-16/MODBUS).
 *   main is MainItemCmd; sub is the enum of that main item (CtrlSubItemCmd, MissionSubItemCmd),
 *   or for System: 1 ack {ok 0, main, sub}, 3 heartbeat {counter}. Drones report formation info
 *   as Status with sub 8 (or 10 with a uwbNumber byte), payload as FormationInfo reads it.
 *   Control payloads: ModeCtrl {1 take off | 2 land}; TaskCtrl {cmd, time u32}; StatInfoCtrl {1};
 *   TimeSyn {count u32}; DeviceExt {r, g, b}; ReadOrWrite {0} or {1, 16-byte case Guid};
 *   YawAdjust {1 open | 2 close}; CtrlWidthID {drone id i32, sub, sub's payload}.
 *   Mission payloads: TaskCtrl {0 clear}; SingleTaskCtrl {id i32, 0 clear}; ServerIP {4 bytes};
 *   TaskItem {item 12}; TaskIDItem {id i32, item 12}; NewTaskItem {id i32, item 18}, where
 *   item n = total u16, index u16, time i32, task type, n data bytes (colour items: IntDev, r g b).
 * UWB relay, app to relay: 0x66 | UWBCmd | len u16 | data[len] | byte sum of all before.
 *   Flag {flag, drone count u16}; DroneId {count u16, ids i32}; Page {page, n, n package counts
 *   u16}; Data {drone index u16, package index u16, drone frame}; UWBStatus (heartbeat) {value};
 *   UnFormInfo {drone frame for every drone}.
 * UWB relay, relay to app: 0x66 | n | UWBCmd | data[n-1] | byte sum of all before.
 *   Flag {flag}; Page {page}; Data {drone index u16, package index u16}; DroneId {count u16};
 *   UWBStatus {UWBStatus}; UWBMode {mode}; UnFormInfo {}.
 * USB station frames (head code = SerialMsgPackType big endian, last byte = byte sum of all before):
 *   Node0: head {frame length u16, role, id, time u32, record count}, records {role, id,
 *   len u16, main, sub, payload (a drone frame's bytes 3..len+2)}. Anchor: body of 27-byte anchor
 *   records. Node1: head of 25 bytes ending in the record count, 11-byte node records. Setting:
 *   125-byte body as OneKeyCalInfo reads it.
 * Check codes: the plain code sums the task type bytes; the CRC16 codes run over each command's
 * time i32, type and data, cut or padded to the old (12; colours keep 3) or new (18) item size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using GameFramework;
using SyriLia.Commun;
using UnityEngine;

namespace SolraDor
{
    public static class MKLinkPilotUtility
    {
        private const byte SystemAckSub = 1;
        private const byte SystemHeartSub = 3;
        private const byte ModeTakeOff = 1;
        private const byte ModeLand = 2;
        private const byte TaskClear = 0;
        private const int AnchorBlockLen = 27;
        private const int NodeBlockLen = 11;

        /// <summary>
        /// Setting frame that asks the USB station for its calibration settings.
        /// </summary>
        public static readonly byte[] RW_FRAMES = GetSerialFrame(SerialMsgPackType.Setting, Concat(new byte[] { 1 }, new byte[124]));

        #region 无人机帧

        public static byte[] GetControlStartInfoCmd() => GetFrame(MainItemCmd.Control, (byte)CtrlSubItemCmd.StatInfoCtrl, new byte[] { 1 });

        public static byte[] GetMissionClearCmd() => GetFrame(MainItemCmd.Mission, (byte)MissionSubItemCmd.TaskCtrl, new[] { TaskClear });

        public static byte[] GetUSBMissionClearCmd(int droneId) =>
            GetFrame(MainItemCmd.Mission, (byte)MissionSubItemCmd.SingleTaskCtrl, Concat(ByteUtility.ToByte4(droneId), new[] { TaskClear }));

        public static byte[] GetControlTaskOnlyDataCmd(int cmd, uint time) =>
            GetFrame(MainItemCmd.Control, (byte)CtrlSubItemCmd.TaskCtrl, Concat(new[] { (byte)cmd }, ByteUtility.ToByte4(time).ToArray()));

        public static byte[] GetControlTaskCtrlCmd(int cmd, uint time) => GetControlTaskOnlyDataCmd(cmd, time);

        public static byte[] GetControlTimeSynCmd(uint count) =>
            GetFrame(MainItemCmd.Control, (byte)CtrlSubItemCmd.TimeSyn, ByteUtility.ToByte4(count).ToArray());

        public static byte[] GetCtrlOnlyDataCmd(byte sub, byte[] data) => GetFrame(MainItemCmd.Control, sub, data);

        public static byte[] GetCtrlWidthIDOnlyDataCmd(int droneId, byte sub, byte[] data) =>
            GetCtrlOnlyDataCmd((byte)CtrlSubItemCmd.CtrlWidthID, Concat(ByteUtility.ToByte4(droneId), new[] { sub }, data));

        public static byte[] GetLandCtrlOnlyDataCmd() => new[] { ModeLand };

        public static byte[] GetLandOnlyDataCmd() => GetCtrlOnlyDataCmd((byte)CtrlSubItemCmd.ModeCtrl, GetLandCtrlOnlyDataCmd());

        public static byte[] GetLandCtrlCmd() => GetLandOnlyDataCmd();

        public static byte[] GetTakeOffOnlyDataCmd() => GetCtrlOnlyDataCmd((byte)CtrlSubItemCmd.ModeCtrl, new[] { ModeTakeOff });

        public static byte[] GetTakeOffCtrlCmd() => GetTakeOffOnlyDataCmd();

        public static byte[] GetCtrlAllRGBOnlyDataCmd(byte r, byte g, byte b) => new[] { r, g, b };

        public static byte[] GetCtrlAllRGBCmd(byte r, byte g, byte b) =>
            GetCtrlOnlyDataCmd((byte)CtrlSubItemCmd.DeviceExt, GetCtrlAllRGBOnlyDataCmd(r, g, b));

        public static byte[] GetReadTaskOnlyDataCmd() => new byte[] { 0 };

        public static byte[] GetReadTaskCmd() => GetCtrlOnlyDataCmd((byte)CtrlSubItemCmd.ReadOrWrite, GetReadTaskOnlyDataCmd());

        public static byte[] GetWriteTaskOnlyDataCmd(string caseID) => Concat(new byte[] { 1 }, new Guid(caseID).ToByteArray());

        public static byte[] GetWriteTaskCmd(string caseID) => GetCtrlOnlyDataCmd((byte)CtrlSubItemCmd.ReadOrWrite, GetWriteTaskOnlyDataCmd(caseID));

        public static byte[] GetOpenYawCmd() => GetCtrlOnlyDataCmd((byte)CtrlSubItemCmd.YawAdjust, new byte[] { 1 });

        public static byte[] GetCloseYawCmd() => GetCtrlOnlyDataCmd((byte)CtrlSubItemCmd.YawAdjust, new byte[] { 2 });

        public static byte[] GetIPBuff(IPAddress ip) => GetFrame(MainItemCmd.Mission, (byte)MissionSubItemCmd.ServerIP, ip.GetAddressBytes());

        public static byte[] GetWifiHeartCmd(byte index) => GetFrame(MainItemCmd.System, SystemHeartSub, new[] { index });

        #endregion

        #region 任务项

        public static byte[] GetMissionTaskItemCmd(int total, int index, int time, byte taskType, byte[] data) =>
            GetFrame(MainItemCmd.Mission, (byte)MissionSubItemCmd.TaskItem, GetItem(total, index, time, taskType, data, 12));

        public static byte[] GetMissionIntDevTaskItemCmd(int total, int index, int time, byte r, byte g, byte b) =>
            GetMissionTaskItemCmd(total, index, time, (byte)TaskType.IntDev, new[] { r, g, b });

        public static byte[] GetMissionNewTaskItemCmd(int droneId, int total, int index, int time, byte taskType, byte[] data) =>
            GetFrame(MainItemCmd.Mission, (byte)MissionSubItemCmd.NewTaskItem, Concat(ByteUtility.ToByte4(droneId), GetItem(total, index, time, taskType, data, 18)));

        public static byte[] GetMissionIntDevNewTaskItemCmd(int droneId, int total, int index, int time, byte r, byte g, byte b) =>
            GetMissionNewTaskItemCmd(droneId, total, index, time, (byte)TaskType.IntDev, new[] { r, g, b });

        public static byte[] GetTaskItemOnlyDataCmd(int droneId, int total, int index, int time, byte taskType, byte[] data) =>
            GetFrame(MainItemCmd.Mission, (byte)MissionSubItemCmd.TaskIDItem, Concat(ByteUtility.ToByte4(droneId), GetItem(total, index, time, taskType, data, 12)));

        public static byte[] GetIntDevTaskItemOnlyDataCmd(int droneId, int total, int index, int time, byte r, byte g, byte b) =>
            GetTaskItemOnlyDataCmd(droneId, total, index, time, (byte)TaskType.IntDev, new[] { r, g, b });

        public static byte[] GetNewTaskItemOnlyDataCmd(int droneId, int total, int index, int time, byte taskType, byte[] data) =>
            GetMissionNewTaskItemCmd(droneId, total, index, time, taskType, data);

        public static byte[] GetIntDevNewTaskItemOnlyDataCmd(int droneId, int total, int index, int time, byte r, byte g, byte b) =>
            GetMissionIntDevNewTaskItemCmd(droneId, total, index, time, r, g, b);

        public static byte[] GetUSBTaskItemOnlyDataCmd(int droneId, int total, int index, int time, byte taskType, byte[] data) =>
            GetTaskItemOnlyDataCmd(droneId, total, index, time, taskType, data);

        public static byte[] GetUSBIntDevTaskItemOnlyDataCmd(int droneId, int total, int index, int time, byte r, byte g, byte b) =>
            GetIntDevTaskItemOnlyDataCmd(droneId, total, index, time, r, g, b);

        public static byte[] GetUSBNewTaskItemOnlyDataCmd(int droneId, int total, int index, int time, byte taskType, byte[] data) =>
            GetMissionNewTaskItemCmd(droneId, total, index, time, taskType, data);

        public static byte[] GetUSBIntDevNewTaskItemOnlyDataCmd(int droneId, int total, int index, int time, byte r, byte g, byte b) =>
            GetMissionIntDevNewTaskItemCmd(droneId, total, index, time, r, g, b);

        #endregion

        #region UWB中继

        public static byte[] GetUnFormCmd(byte[] frame) => GetUwbFrame(UWBCmd.UnFormInfo, frame);

        public static byte[] GetUWBHeartCmd(int value) => GetUwbFrame(UWBCmd.UWBStatus, new[] { (byte)value });

        public static byte[] GetUWBFlagCmd(int droneCount, int flag) => GetUwbFrame(UWBCmd.Flag, Concat(new[] { (byte)flag }, ByteUtility.ToByte2(droneCount)));

        public static byte[] GetUwbDroneIdCmd(int[] droneIds) =>
            GetUwbFrame(UWBCmd.DroneId, Concat(new[] { ByteUtility.ToByte2(droneIds.Length) }.Concat(droneIds.Select(id => ByteUtility.ToByte4(id))).ToArray()));

        public static byte[] GetUWBDronePagePackageCmd(int page, int[] packageCounts) =>
            GetUwbFrame(UWBCmd.Page, Concat(new[] { new[] { (byte)page, (byte)packageCounts.Length } }.Concat(packageCounts.Select(count => ByteUtility.ToByte2(count))).ToArray()));

        public static byte[] GetUWBDroneDataPackageCmd(int droneNum, int packageNum, byte[] frame) =>
            GetUwbFrame(UWBCmd.Data, Concat(ByteUtility.ToByte2(droneNum), ByteUtility.ToByte2(packageNum), frame));

        /// <summary>
        /// Relay replies and forwarded drone frames, as UWBMsgPack delimits them; null when unknown.
        /// </summary>
        public static IUWBAckData ToUwbAckData(byte[] data)
        {
            if (data[0] == (byte)SocketMsgPackType.Wifi)
            {
                if (IsFormationInfo(data))
                {
                    var formationInfo = ReferencePool.Acquire<FormationInfo>();
                    if (formationInfo.SetFormationInfo(data))
                    {
                        return new UWBFormInfoUWBAckData(formationInfo);
                    }

                    ReferencePool.Release(formationInfo);
                    return null;
                }

                return IsAckData(data) ? new UnFormInfoUWBAckData() : null;
            }

            if (data[0] != (byte)SocketMsgPackType.Repeater || data.Length < 4)
            {
                return null;
            }

            switch ((UWBCmd)data[2])
            {
                case UWBCmd.Flag:
                    return new FlagUWBAckData(data[3]);
                case UWBCmd.Page:
                    return new PageUWBAckData(data[3]);
                case UWBCmd.Data:
                    return new DataUWBAckData(data[3] + (data[4] << 8), data[5] + (data[6] << 8));
                case UWBCmd.DroneId:
                    return new DroneIdUWBAckData(data[3] + (data[4] << 8));
                case UWBCmd.UWBStatus:
                    return new UWBStatusAckData(data[3]);
                case UWBCmd.UWBMode:
                    return new UWBModeAckData();
                case UWBCmd.UnFormInfo:
                    return new UnFormInfoUWBAckData();
                default:
                    return null;
            }
        }

        #endregion

        #region USB基站

        /// <summary>
        /// Frames SerialCommun passes on (Node0, Node1, Anchor, Setting); null for any other kind.
        /// </summary>
        public static IUSBAckData ToUSBAckData(byte[] data)
        {
            var msgPackType = CommunUtility.GetSerialMsgPackType(new[] { data[0], data[1] });
            switch (msgPackType)
            {
                case SerialMsgPackType.Node0:
                {
                    var formationInfos = new List<FormationInfo>();
                    var index = 2 + CommunUtility.GetSerialHeadLen(msgPackType);
                    var count = data[index - 1];
                    for (var i = 0; i < count; i++)
                    {
                        var len = data[index + 2] + (data[index + 3] << 8);
                        var formationInfo = ReferencePool.Acquire<FormationInfo>();
                        if (formationInfo.SetUSBFormationInfo(data.Skip(index + 4).Take(len).ToArray()))
                        {
                            formationInfos.Add(formationInfo);
                        }
                        else
                        {
                            ReferencePool.Release(formationInfo);
                        }

                        index += 4 + len;
                    }

                    return new FormInfoUSBAckData(formationInfos.ToArray());
                }
                case SerialMsgPackType.Anchor:
                case SerialMsgPackType.Node1:
                {
                    var isAnchor = msgPackType == SerialMsgPackType.Anchor;
                    var blockLen = isAnchor ? AnchorBlockLen : NodeBlockLen;
                    var start = isAnchor ? 2 : 2 + CommunUtility.GetSerialHeadLen(msgPackType);
                    var count = isAnchor ? (data.Length - 3) / blockLen : data[start - 1];
                    var blocks = new Block[count];
                    for (var i = 0; i < count; i++)
                    {
                        var buff = data.Skip(start + i * blockLen).Take(blockLen).ToArray();
                        blocks[i] = ReferencePool.Acquire<Block>();
                        if (isAnchor)
                        {
                            blocks[i].SetAnchorBlock(buff);
                        }
                        else
                        {
                            blocks[i].SetNodeBlock(buff);
                        }
                    }

                    return new AnchorUSBAckData(blocks);
                }
                case SerialMsgPackType.Setting:
                {
                    var oneKeyCalInfo = ReferencePool.Acquire<OneKeyCalInfo>();
                    oneKeyCalInfo.SetBytes(data);
                    return new OneKeyCalAckData(oneKeyCalInfo);
                }
                default:
                    return null;
            }
        }

        #endregion

        #region 解析

        public static bool IsFormationInfo(byte[] data)
        {
            return data.Length > 4 && data[0] == (byte)SocketMsgPackType.Wifi && data[3] == (byte)MainItemCmd.Status &&
                   (data[4] == 8 || data[4] == 10);
        }

        public static bool IsAckData(byte[] data)
        {
            return data.Length >= 10 && data[0] == (byte)SocketMsgPackType.Wifi && data[3] == (byte)MainItemCmd.System &&
                   data[4] == SystemAckSub;
        }

        /// <summary>
        /// The colour of a frame built by GetCtrlAllRGBCmd; null for any other frame.
        /// </summary>
        public static Color32? GetRGBColor32(byte[] cmd)
        {
            if (cmd.Length < 10 || cmd[3] != (byte)MainItemCmd.Control || cmd[4] != (byte)CtrlSubItemCmd.DeviceExt)
            {
                return null;
            }

            return new Color32(cmd[5], cmd[6], cmd[7], byte.MaxValue);
        }

        #endregion

        #region 校验码

        /// <summary>
        /// Sum of every command's task type byte, wrapping past 65535.
        /// </summary>
        public static ushort GetCheckCode(TaskCommand[] taskCommands, DevCommand[] devCommands)
        {
            ushort sum = 0;
            foreach (var cmd in taskCommands) sum += (byte)cmd.taskType;
            foreach (var cmd in devCommands) sum += (byte)cmd.taskType;
            return sum;
        }

        /// <summary>
        /// (CRC16 over the old 12-byte items, CRC16 over the new 18-byte items).
        /// </summary>
        public static (ushort, ushort) GetCrc16CheckCodeTuple(TaskCommand[] taskCommands, DevCommand[] devCommands)
        {
            return (GetCrc16(taskCommands, devCommands, 12, 3), GetCrc16(taskCommands, devCommands, 18, 18));
        }

        private static ushort GetCrc16(TaskCommand[] taskCommands, DevCommand[] devCommands, int dataLen, int devDataLen)
        {
            ushort crc = 0xFFFF;
            foreach (var cmd in taskCommands)
                crc = Crc16(crc, GetItem(0, 0, cmd.time, (byte)cmd.taskType, cmd.taskData.data.Take(dataLen).ToArray(), dataLen).Skip(4));
            foreach (var cmd in devCommands)
                crc = Crc16(crc, GetItem(0, 0, cmd.time, (byte)cmd.taskType, cmd.taskData.data.Take(devDataLen).ToArray(), dataLen).Skip(4));
            return crc;
        }

        /// <summary>
        /// CRC-16/MODBUS: reflected polynomial 0xA001, started from 0xFFFF.
        /// </summary>
        private static ushort Crc16(ushort crc, IEnumerable<byte> bytes)
        {
            foreach (var b in bytes)
            {
                crc ^= b;
                for (var i = 0; i < 8; i++)
                {
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
                }
            }

            return crc;
        }

        #endregion

        #region 组帧

        private static byte[] GetFrame(MainItemCmd main, byte sub, byte[] payload)
        {
            var frame = Concat(new byte[] { (byte)SocketMsgPackType.Wifi, (byte)payload.Length, 0, (byte)main, sub }, payload, new byte[2]);
            var crc = Crc16(0xFFFF, frame.Skip(1).Take(payload.Length + 4));
            frame[frame.Length - 2] = (byte)crc;
            frame[frame.Length - 1] = (byte)(crc >> 8);
            return frame;
        }

        private static byte[] GetUwbFrame(UWBCmd cmd, byte[] data)
        {
            return WithSum(Concat(new[] { (byte)SocketMsgPackType.Repeater, (byte)cmd }, ByteUtility.ToByte2(data.Length), data, new byte[1]));
        }

        private static byte[] GetSerialFrame(SerialMsgPackType msgPackType, byte[] body)
        {
            return WithSum(Concat(new[] { (byte)((int)msgPackType >> 8), (byte)msgPackType }, body, new byte[1]));
        }

        /// <summary>
        /// Writes the byte sum of all the frame's other bytes into its last byte.
        /// </summary>
        private static byte[] WithSum(byte[] frame)
        {
            byte sum = 0;
            for (var i = 0; i < frame.Length - 1; i++) sum += frame[i];
            frame[frame.Length - 1] = sum;
            return frame;
        }

        /// <summary>
        /// total u16, index u16, time i32, task type, then data cut or zero-padded to dataLen bytes.
        /// </summary>
        private static byte[] GetItem(int total, int index, int time, byte taskType, byte[] data, int dataLen)
        {
            var item = Concat(ByteUtility.ToByte2(total), ByteUtility.ToByte2(index), ByteUtility.ToByte4(time), new[] { taskType }, new byte[dataLen]);
            Array.Copy(data, 0, item, 9, Math.Min(data.Length, dataLen));
            return item;
        }

        private static byte[] Concat(params byte[][] parts)
        {
            return parts.SelectMany(part => part).ToArray();
        }

        #endregion
    }
}
