/*
 * Wraps a serial link to the ground radio station. The constructor wires SerialCommun's
 * received-frame callback to OnReceivedSuccess, Start opens the port and builds the timers, and
 * the public Send methods build frames with MKLinkPilotUtility and write them to the port.
 * Incoming frames are parsed into ack objects and routed by USBCmd to handlers that feed the
 * connection timer, the Timing value and the public callbacks. One-touch calibration is a
 * three-stage exchange spread across OneKeyCal and the Setting-frame handler. It is driven by the
 * _calCheck, _calStart and _readingCal flags, and each stage is guarded by a delayed timeout
 * action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameFramework;
using SyriLia.Common;
using SyriLia.Commun;
using UnityEngine;
using UnityEngine.Processor;
using Log = UnityGameFramework.Runtime.Log;

namespace SolraDor
{
    /// <summary>
    /// Owns one SerialCommun for its whole lifetime. The timers are created by Start right after
    /// the port opens.
    /// </summary>
    public class USBAgent
    {
        private readonly SerialCommun _serialCommun;
        /// <summary>
        /// Built in InitTimer from the UWB rate and the connect interval. Received(FormationInfo[])
        /// feeds it the id of every drone heard from, and it reports through OnDisconnected and
        /// OnSigQuality.
        /// </summary>
        private ConnectTimer _connectTimer;

        /// <summary>
        /// Each tick hands over a frame that is written straight to the port. Start registers it
        /// and Close deregisters it.
        /// </summary>
        private SendUSBHeartTimer _sendUsbHeartTimer;

        /// <summary>
        /// 是否开启一键校准
        /// </summary>
        private bool _calCheck;

        /// <summary>
        /// 一键校准检查Key
        /// </summary>
        private string _calCheckKey;

        /// <summary>
        /// 一键校准读取的数据
        /// </summary>
        private byte[] _backBytes;

        /// <summary>
        /// 开始一键校准
        /// </summary>
        private bool _calStart;

        /// <summary>
        /// 一键校准开始Key
        /// </summary>
        private string _calStartKey;

        /// <summary>
        /// 读取的数据
        /// </summary>
        private byte[] _readCalBytes;

        /// <summary>
        /// 是否开始读取校准状态
        /// </summary>
        private bool _readingCal;

        /// <summary>
        /// 用于结束一键校准的属性
        /// </summary>
        private byte _endOneKeyByte;

        /// <summary>
        /// 一键校准超时Key
        /// </summary>
        private string _calTimeOut;

        /// <summary>
        /// 一键校准读取计时器
        /// </summary>
        private OneKeyCalTimer _oneKeyCalTimer;

        /// <summary>
        /// Most of these callbacks are invoked without a null check, so they must be assigned
        /// before the paths that raise them run. OnUpdateTag is the only one tested for null.
        /// </summary>
        public Action<int> OnDisconnected;
        public Action<int, SignalQuality, int> OnSigQuality;
        public Action<FormationInfo> OnReceived;
        public Action<OnKeyCalStatus> OnOneKeyCalCompleted;
        public Action<Vector3Int, Vector3Int, Vector3Int, Vector3Int> OnUpdateOneKeyCal;
        public Action<int, Color32, bool> OnSendRGBCmdCompleted;
        public Action<Block> OnUpdateTag;

        public bool IsOpened => _serialCommun != null && _serialCommun.IsOpened;

        /// <summary>
        /// Overwritten by every FormationInfo received, so it holds the intTiming of the most
        /// recent report. SendStartCmd derives its start time from it.
        /// </summary>
        private uint _timing;
        public uint Timing => _timing;

        /// <summary>
        /// Reads the baud rate from configuration and creates the serial object, but does not open
        /// the port. deltaTime is passed to SerialCommun unchanged.
        /// </summary>
        public USBAgent(Action<bool> onOpenCompleted, Action<bool> onUSBStatusChanged, int deltaTime)
        {
            int baudRate = GameEntry.ConstantComponent.CommunSerialBaudRate;

            _serialCommun = new SerialCommun(baudRate, deltaTime)
            {
                OnOpenCompleted = onOpenCompleted,
                OnValueChanged = onUSBStatusChanged,
                OnReceivedSuccess = OnReceivedSuccess
            };
        }

        public void Start(string portName)
        {
            // A second Start on an open port returns here, so the timers are not built or
            // registered twice.
            if (_serialCommun != null && _serialCommun.IsOpened)
                return;
            try
            {
                // If Open throws, the catch reports false through OnOpenCompleted and logs the
                // error. No timers are created in that case.
                _serialCommun.Open(portName);

                InitTimer();

                // Only the heartbeat timer is registered here. The calibration read timer is
                // registered later, once its frame has been built.
                _sendUsbHeartTimer.RegisterTimer();

                // Close runs on application quit. Close removes itself from that list again, so it
                // is not called a second time.
                MonoProcessor.AddQuit(Close);
            }
            catch (Exception e)
            {
                _serialCommun.OnOpenCompleted?.Invoke(false);

                Log.Error($"Open serial failure, message:{e.Message}");
            }
        }

        public void Close()
        {
            // Closing a port that is not open returns before touching the timers.
            if (!_serialCommun.IsOpened)
                return;

            // The timers are stopped before the port closes, so no tick writes to it afterwards.
            _connectTimer.Unsubscribe();
            _connectTimer.DeregisterTimer();
            _sendUsbHeartTimer.Unsubscribe();
            _sendUsbHeartTimer.DeregisterTimer();


            MonoProcessor.RemoveQuit(Close);

            _serialCommun.Close();
        }

        /// <summary>
        /// First calibration stage. It sets _calCheck and sends a fixed read frame, and the Setting
        /// handler clears the flag when the answer arrives. If the flag is still set when the
        /// delayed action runs, NoneAck is reported.
        /// </summary>
        public void OneKeyCal()
        {
            if (IsOpened == false)
            {
                // Reported synchronously, and nothing is sent.
                OnOneKeyCalCompleted.Invoke(OnKeyCalStatus.Unopened);
                return;
            }

            _calCheck = true;

            _serialCommun.SendRealtime(MKLinkPilotUtility.RW_FRAMES);

            // The key is stored so that Received can cancel this timeout when the answer comes in.
            _calCheckKey = ForegroundProcessor.AppendAction(() =>
            {
                if (_calCheck)
                {
                    _calCheck = false;
                    OnOneKeyCalCompleted.Invoke(OnKeyCalStatus.NoneAck);
                }

                _calCheckKey = string.Empty;
            }, 2000, 1, 2000);
        }

        public void SendStartCmd()
        {
            // The start time is (Timing + 300) * 0.1, rounded to the nearest whole number by
            // Convert. For example, a Timing of 1000 gives 1300 * 0.1 = 130.
            byte[] bytes = MKLinkPilotUtility.GetControlTaskOnlyDataCmd(1,
                Convert.ToUInt32((this._timing + 300) * .1f));
            _serialCommun.SendRealtime(bytes);
        }

        /// <summary>
        /// Targets one drone by id. The overload below sends a land frame that carries no id.
        /// </summary>
        public void SendLandCmd(int droneId)
        {
            byte[] bytes =
                MKLinkPilotUtility.GetCtrlWidthIDOnlyDataCmd(droneId, (byte)CtrlSubItemCmd.ModeCtrl, MKLinkPilotUtility.GetLandCtrlOnlyDataCmd());
            _serialCommun.SendRealtime(bytes);
        }

        public void SendLandCmd()
        {
            byte[] bytes = MKLinkPilotUtility.GetLandOnlyDataCmd();
            _serialCommun.SendRealtime(bytes);
        }

        public void SendTakeOffCmd()
        {
            byte[] bytes = MKLinkPilotUtility.GetTakeOffOnlyDataCmd();
            _serialCommun.SendRealtime(bytes);
        }

        /// <summary>
        /// 发阵型指令
        /// </summary>
        /// <param name="pack"></param>
        /// <returns></returns>
        public (int droneId, ushort checkCode, ushort crcCheckCode) SendFormationCommand(
            (TaskCommand[] taskCommands, DevCommand[] devCommands, int droneId, bool useNewTaskItem) pack)
        {
            (var taskCommands, var devCommands, int droneId, bool useNewTaskItem) = pack;

            // A byte-wise sum of the task types of the items that are actually sent, wrapping in
            // ushort. For example, types 1, 2 and 5 give 8. Colour items skipped in the new
            // format add nothing.
            ushort checkCode = 0;
            // Starts as the total number of items. The first loop lowers it once for each colour
            // item that the upload will skip, so every frame carries the final count. For example,
            // 3 tasks and 4 dev items, with one colour item followed by a gradient, give 7 - 1 =
            // 6.
            int taskItemCount = taskCommands.Length + devCommands.Length;
            // This index is 1-based and advances once per frame added.
            int dataPackIndex = 1;
            List<byte[]> packByteList = new List<byte[]>();

            //记录USB帧命令
            for (int i = 0; i < devCommands.Length; i++)
            {
                // This must use the same skip condition as the upload loop below, or the count
                // will not match the number of frames sent.
                if (useNewTaskItem)
                {
                    //灯带TaskItem改用指令发送了
                    if (devCommands[i].taskData is IntDevData
                        && i < devCommands.Length - 1 //最后一个不可能是灯带项
                        && devCommands[i + 1].taskType == TaskType.RGBGradient)
                    {
                        taskItemCount--;
                    }
                }
            }

            foreach (TaskCommand command in taskCommands)
            {
                checkCode += (byte) command.taskType;
                if (useNewTaskItem)
                {
                    byte[] newData = command.taskData.data;

                    //测试代码无机载
                    if (newData.Length == 12)
                    {
                        byte[] temp = new byte[18];
                        Array.Copy(newData, temp, newData.Length);
                        newData = temp;
                    }

                    packByteList.Add(MKLinkPilotUtility.GetUSBNewTaskItemOnlyDataCmd(droneId, taskItemCount,
                        dataPackIndex++, command.time, (byte) command.taskType, newData));
                }
                else
                {
                    byte[] newData = command.taskData.data;

                    //测试代码无机载
                    if (newData.Length == 18)
                    {
                        byte[] temp = new byte[12];
                        Array.Copy(newData, temp, temp.Length);
                        newData = temp;
                    }

                    packByteList.Add(MKLinkPilotUtility.GetUSBTaskItemOnlyDataCmd(droneId, taskItemCount,
                        dataPackIndex++, command.time, (byte) command.taskType, newData));
                }
            }

            for (int i = 0; i < devCommands.Length; i++)
            {
                DevCommand devCommand = devCommands[i];
                byte[] devData = devCommand.taskData.data;
                if (!useNewTaskItem)
                {
                    // In the old format every dev item is sent as a colour frame built from its
                    // first three payload bytes, so each payload needs at least three bytes.
                    checkCode += (byte) devCommand.taskType;
                    packByteList.Add(MKLinkPilotUtility.GetUSBIntDevTaskItemOnlyDataCmd(droneId, taskItemCount,
                        dataPackIndex++, devCommand.time, devData[0], devData[1], devData[2]));
                }
                else if (devCommand.taskData is IntDevData)
                {
                    //不是最后一个，也不是下一单元是渐变的项
                    if (i < devCommands.Length - 1 &&
                        devCommands[i + 1].taskType == TaskType.RGBGradient)
                    {
                        continue;
                    }

                    checkCode += (byte) devCommand.taskType;
                    packByteList.Add(MKLinkPilotUtility.GetUSBIntDevNewTaskItemOnlyDataCmd(droneId, taskItemCount,
                        dataPackIndex++, devCommand.time, devData[0], devData[1], devData[2]));
                }
                else if (devCommand.taskData is RGBGradientData data)
                {
                    checkCode += (byte) devCommand.taskType;

                    // The gradient runs from the previous item's time, or 0 for the first item, to
                    // its own time. For example, a previous item at 500 and this item at 1500 give
                    // a span of 500 to 1500, and the frame is sent with time 500.
                    int time = i == 0 ? 0 : devCommands[i - 1].time;

                    // 处理默认白和连续渐变的问题
                    byte lastR = 0;
                    byte lastG = 0;
                    byte lastB = 0;
                    if (i > 0)
                    {
                        if (devCommands[i - 1].taskData is IntDevData lastRGB)
                        {
                            lastR = lastRGB.r;
                            lastG = lastRGB.g;
                            lastB = lastRGB.b;
                        }
                        else if (devCommands[i - 1].taskData is RGBGradientData lastRGBGradientData)
                        {
                            // For chained gradients, the previous gradient's span starts at item
                            // i-2's time (0 when i is 1) and ends where this one starts. Its
                            // computed end colour becomes this gradient's start colour.
                            int lastTime = 0;
                            if (i > 1)
                            {
                                lastTime = devCommands[i - 2].time;
                            }

                            (byte lastR, byte lastG, byte lastB) endColor = DataUtility.GetRGBGradientEndColor(
                                lastRGBGradientData, lastTime, time);
                            lastR = endColor.lastR;
                            lastG = endColor.lastG;
                            lastB = endColor.lastB;
                        }
                    }

                    // The payload is replaced by the computed gradient data and sent as a
                    // new-format item.
                    devData = DataUtility.GetRGBGradientData(data, time, devCommand.time, lastR, lastG, lastB);
                    packByteList.Add(MKLinkPilotUtility.GetUSBNewTaskItemOnlyDataCmd(droneId, taskItemCount,
                        dataPackIndex++, time, (byte) devCommand.taskType, devData));
                }
            }

            (ushort crc16CheckCode, ushort newCrc16CheckCode) crc16CheckCodeTuple =
                MKLinkPilotUtility.GetCrc16CheckCodeTuple(taskCommands, devCommands);
            ushort crc16CheckCode = crc16CheckCodeTuple.crc16CheckCode;
            ushort newCrc16CheckCode = crc16CheckCodeTuple.newCrc16CheckCode;
            ushort crcCheckCode = useNewTaskItem ? newCrc16CheckCode : crc16CheckCode;

            // Frames go out in this order: an empty frame, the clear frame for droneId, another
            // empty frame, then all item frames in one call.
            _serialCommun.SendEmpty(1);
            //发clear指令
            _serialCommun.Send(MKLinkPilotUtility.GetUSBMissionClearCmd(droneId));
            _serialCommun.SendEmpty(1);
            _serialCommun.Send(packByteList);

            // droneId is echoed back with both checksums so the caller can compare them with later
            // acknowledgements.
            return (droneId, checkCode, crcCheckCode);
        }

        public void SendLightCmd(int droneId, Color32 color)
        {
            byte[] sendBytes =
                MKLinkPilotUtility.GetCtrlWidthIDOnlyDataCmd(droneId, (byte)CtrlSubItemCmd.DeviceExt,
                    MKLinkPilotUtility.GetCtrlAllRGBOnlyDataCmd(color.r, color.g, color.b));
            _serialCommun.SendRealtime(sendBytes);

            // Completion is reported as true right after the frame is written, not on an
            // acknowledgement from the drone.
            OnSendRGBCmdCompleted.Invoke(droneId, color, true);
        }

        public void SendAllLightCmd(int[] droneIDs, Color32 color)
        {
            // A single frame with no drone ids is sent to all drones. The callback then fires once
            // for each id in droneIDs, and an empty array sends the frame with no callbacks.
            byte[] sendBytes =
                MKLinkPilotUtility.GetCtrlOnlyDataCmd((byte)CtrlSubItemCmd.DeviceExt,
                    MKLinkPilotUtility.GetCtrlAllRGBOnlyDataCmd(color.r, color.g, color.b));
            _serialCommun.SendRealtime(sendBytes);

            foreach (int id in droneIDs)
            {
                OnSendRGBCmdCompleted.Invoke(id, color, true);
            }
        }

        public void SendReadTaskCmd(int droneID)
        {
            // Reading and writing tasks share control code 18 and differ only in their payload;
            // the write payload carries caseID.
            byte[] sendBytes =
                MKLinkPilotUtility.GetCtrlWidthIDOnlyDataCmd(droneID, (byte)CtrlSubItemCmd.ReadOrWrite,
                    MKLinkPilotUtility.GetReadTaskOnlyDataCmd());
            _serialCommun.SendRealtime(sendBytes);
        }

        public void SendWriteTaskCmd(int droneID, string caseID)
        {
            byte[] sendBytes =
                MKLinkPilotUtility.GetCtrlWidthIDOnlyDataCmd(droneID, (byte)CtrlSubItemCmd.ReadOrWrite,
                    MKLinkPilotUtility.GetWriteTaskOnlyDataCmd(caseID));
            _serialCommun.SendRealtime(sendBytes);
        }

        public void SendOpenAllYawCmd()
        {
            // Opening and closing yaw share control code 19 and differ only in their payload byte,
            // 1 or 2.
            byte[] sendBytes =
                MKLinkPilotUtility.GetCtrlOnlyDataCmd((byte)CtrlSubItemCmd.YawAdjust, new byte[] {1});
            _serialCommun.SendRealtime(sendBytes);
        }
        public void SendCloseAllYawCmd()
        {
            byte[] sendBytes =
                MKLinkPilotUtility.GetCtrlOnlyDataCmd((byte)CtrlSubItemCmd.YawAdjust, new byte[] {2});
            _serialCommun.SendRealtime(sendBytes);
        }
        

        #region #Private Method# USB相关私有方法

        /// <summary>
        /// Runs on every successful Start and replaces all three timers with new ones.
        /// </summary>
        private void InitTimer()
        {
            int inr = GameEntry.ConstantComponent.SendUSBHeartInr;

            _sendUsbHeartTimer = new SendUSBHeartTimer(inr, 0, TimerType.Background);
            _sendUsbHeartTimer.Subscribe(data =>
            {
                _serialCommun.SendRealtime(data);
            });

            int hz = GameEntry.ConstantComponent.UwbHZ;
            int connectInr = GameEntry.ConstantComponent.ConnectInr;

            _connectTimer = new ConnectTimer(hz, connectInr, 0, TimerType.Foreground);
            // The delegates are passed by value here, so OnDisconnected and OnSigQuality must be
            // assigned before Start. A handler assigned later does not reach this timer.
            _connectTimer.Subscribe(OnDisconnected, OnSigQuality);

            // OneKeyCalInfo
            _oneKeyCalTimer = new OneKeyCalTimer(200, 0, TimerType.Foreground);
            // The lambda reads _readCalBytes at each tick, so it always sends the buffer's current
            // contents.
            _oneKeyCalTimer.Subscribe(() => _serialCommun.SendRealtime(_readCalBytes));
        }

        private void OnReceivedSuccess(byte[] data)
        {
            try
            {
                IUSBAckData ackData = MKLinkPilotUtility.ToUSBAckData(data);
                // A frame that does not parse is dropped silently.
                if (ackData == null)
                {
                    return;
                }

                switch (ackData.USBCmd)
                {
                    // User, Tag, Node2 and Node3 frames are accepted and ignored.
                    case USBCmd.User:
                        break;
                    case USBCmd.Anchor:
                        if (ackData is AnchorUSBAckData anchorAckData)
                        {
                            Received(anchorAckData.Blocks);
                            break;
                        }

                        // An ack object of the wrong type throws here. The catch below logs the
                        // error along with a hex dump of the frame, so no exception leaves this
                        // method.
                        throw new ArgumentOutOfRangeException();
                    case USBCmd.Tag:
                        break;
                    case USBCmd.Node0:
                        if (ackData is FormInfoUSBAckData formInfoAckData)
                        {
                            Received(formInfoAckData.FormationInfos);
                            break;
                        }

                        throw new ArgumentOutOfRangeException();
                    case USBCmd.Node1:
                        if (ackData is AnchorUSBAckData anchorAckData2)
                        {
                            Received(anchorAckData2.Blocks);
                            break;
                        }

                        throw new ArgumentOutOfRangeException();
                    case USBCmd.Node2:
                        break;
                    case USBCmd.Node3:
                        break;
                    case USBCmd.Setting:
                        if (ackData is OneKeyCalAckData oneKeyCalAckData)
                        {
                            // The raw frame is passed on as well, because calibration reuses and
                            // edits it as an outgoing frame.
                            Received(oneKeyCalAckData.OneKeyCalInfo, data);
                            break;
                        }

                        throw new ArgumentOutOfRangeException();
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception e)
            {
                Log.Error($"Received serial data failure, message: {e.Message}.");
                Log.Error($"Error data is {data.ConvertToHexString()}.");
            }
        }

        /// <summary>
        /// USB返回阵型结果处理
        /// </summary>
        /// <param name="formationInfos"></param>
        private void Received(FormationInfo[] formationInfos)
        {
            // Each report refreshes the connection timer for its drone id, updates _timing and
            // raises OnReceived. An empty array does nothing.
            foreach (FormationInfo info in formationInfos)
            {
                _connectTimer.Receive(info.id);
                _timing = info.intTiming;
                OnReceived.Invoke(info);
            }
        }

        private void Received(Block[] anchorBlocks)
        {
            foreach (Block block in anchorBlocks)
            {
                // Blocks with id 0xFF and blocks whose role is not TAG are dropped.
                if (block.id == 0xFF || block.roleTable != RoleTable.TAG)
                {
                    ReferencePool.Release(block);
                    continue;
                }

                OnUpdateTag?.Invoke(block);

                // Every block goes back to the ReferencePool after the callback, so OnUpdateTag
                // handlers must not keep the Block.
                ReferencePool.Release(block);
            }
        }

        /// <summary>
        /// 一键校准处理
        /// </summary>
        /// <param name="oneKeyCalInfo"></param>
        /// <param name="data"></param>
        private void Received(OneKeyCalInfo oneKeyCalInfo, byte[] data)
        {
            if (oneKeyCalInfo.mix == 0x0)
            {
                // Second stage: this is the answer to OneKeyCal. Each stage clears its own flag
                // before arming the next, so the flags are checked in the order check, start,
                // reading.
                if (_calCheck)
                {
                    _calCheck = false;
                    ForegroundProcessor.CancelAction(_calCheckKey);
                    _calCheckKey = string.Empty;

                    if (_backBytes == null)
                    {
                        // This buffer is sized from the first answer only. Later answers are
                        // copied in with their own length, so they must not be longer.
                        _backBytes = new byte[data.Length];
                    }

                    // An unmodified copy of the answer is kept. It is used later to build the read
                    // frame, and it is sent back if reading times out.
                    Buffer.BlockCopy(data, 0, _backBytes, 0, data.Length);


                    _calStart = true;

                    // Byte 17 of the original answer is saved. A later reply carrying the same
                    // byte ends the reading stage.
                    _endOneKeyByte = data[17];

                    // The received buffer is edited in place and sent back. Byte 2 becomes 0x02,
                    // byte 17 becomes 0x08, and the last byte is replaced by a sum recomputed
                    // after the edits.
                    data[2] = 0x02;
                    data[17] = 0x08;
                    byte sum = data.Sum(0, data.Length - 2);
                    data[data.Length - 1] = sum;

                    _serialCommun.SendRealtime(data);


                    // NoneAck is reported if the next answer does not arrive before this action
                    // runs.
                    _calStartKey = ForegroundProcessor.AppendAction(() =>
                    {
                        if (_calStart)
                        {
                            _calStart = false;
                            OnOneKeyCalCompleted.Invoke(OnKeyCalStatus.NoneAck);
                        }

                        _calStartKey = string.Empty;
                    }, 2000, 1, 2000);
                }
                else if (_calStart)
                {
                    // Third stage begins. The polling frame is built from _backBytes with byte 2
                    // set to 0x20 and byte 17 set to 0x08, and the 200-interval timer starts
                    // sending it.
                    _calStart = false;

                    ForegroundProcessor.CancelAction(_calStartKey);
                    _calStartKey = string.Empty;

                    if (_readCalBytes == null)
                    {
                        _readCalBytes = new byte[_backBytes.Length];
                    }

                    Buffer.BlockCopy(_backBytes, 0, _readCalBytes, 0, _backBytes.Length);

                    _readCalBytes[2] = 0x20;
                    _readCalBytes[17] = 0x08;
                    byte sum = _readCalBytes.Sum(0, _readCalBytes.Length - 2);
                    _readCalBytes[^1] = sum;

                    _readingCal = true;
                    _oneKeyCalTimer.RegisterTimer();

                    // On timeout, TimeOut is reported, polling stops and the saved original frame
                    // is sent back unchanged.
                    _calTimeOut = ForegroundProcessor.AppendAction(() =>
                    {
                        if (_readingCal)
                        {
                            OnOneKeyCalCompleted.Invoke(OnKeyCalStatus.TimeOut);
                        }

                        _calTimeOut = string.Empty;
                        _readingCal = false;
                        _oneKeyCalTimer.DeregisterTimer();

                        _serialCommun.SendRealtime(_backBytes);
                    }, 30 * 1000, 1, 30 * 1000);
                }
                else if (_readingCal)
                {
                    // Each polling reply either ends the calibration, reporting Completed or
                    // Failed according to IsTrue, or passes on the four anchor positions as value
                    // copies.
                    if (data[17] == _endOneKeyByte)
                    {
                        ForegroundProcessor.CancelAction(_calTimeOut);
                        _calTimeOut = string.Empty;
                        _readingCal = false;
                        _oneKeyCalTimer.DeregisterTimer();
                        OnOneKeyCalCompleted.Invoke(oneKeyCalInfo.IsTrue()
                            ? OnKeyCalStatus.Successful
                            : OnKeyCalStatus.NumericAnomalies);
                    }
                    else
                    {
                        OnUpdateOneKeyCal.Invoke(oneKeyCalInfo.ag0Pos, oneKeyCalInfo.ag1Pos, oneKeyCalInfo.ag2Pos,
                            oneKeyCalInfo.ag3Pos);
                    }
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }

            // The info object goes back to the pool after handling. Callbacks only receive
            // Vector3Int copies taken from it.
            ReferencePool.Release(oneKeyCalInfo);
        }

        #endregion
    }
}
