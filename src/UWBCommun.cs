/*
 * Runs the ground side of a UDP link to a relay. Socket events go onto the main loop, and a
 * stepwise task upload is driven from there. Socket callbacks only enqueue their results, and
 * Update drains the four queues each frame and dispatches parsed replies to the Received
 * overloads. An upload walks StartUWBCommStep through a reset flag, a start flag, the drone-id
 * list, paged package counts, batched data packets and a completion flag. Each step advances only
 * on its matching acknowledgement, while ResendUWBCmdTimer repeats the current step's message.
 * After completion, the check values reported in formation info are compared with those computed
 * when the packets were built. Start must run before any send, because it creates the socket and
 * all timers.
 */
using SyriLia.Commun;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using SyriLia.UnityTasks;
using UnityEngine;
using UnityEngine.Processor;
using UnityGameFramework.Runtime;
namespace SolraDor
{
    /// <summary>
    /// Only the four event queues are guarded by locks; the upload state fields are read and
    /// written without locking.
    /// </summary>
    public class UWBCommun : ICommun
    {
        /// <summary>
        /// Largest number of data packets kept unacknowledged at once; it also sets the length of
        /// the pause between batches through delayTime.
        /// </summary>
        private const int packCount = 100; //数据包分包计数

        /// <summary>
        /// Relay address, used for both the send endpoint and the receive endpoint.
        /// </summary>
        private readonly IPAddress _wifiAddress;
        private UdpSocket<UWBMsgPack> _udpSocket;
        /// <summary>
        /// These four queues are filled by socket callbacks under a lock and emptied in Update, so
        /// socket results are handled in the frame loop.
        /// </summary>
        private readonly Queue<Exception> _receivedFailQue;
        private readonly Queue<byte[]> _receivedSuccessQue;
        private readonly Queue<Tuple<byte[], Exception>> _sendFailQue;
        private readonly Queue<byte[]> _sendSuccessQue;

        /// <summary>
        /// Pause in seconds before the next data batch. Example: a UwbDeltaTime of 10 gives 100 *
        /// 10 * 0.001 = 1 second.
        /// </summary>
        private readonly float delayTime;

        private SendUWBHeartTimer _sendUwbHeartTimer;
        private ReceiveUWBTimer _receiveUwbTimer;
        private ConnectTimer _connectTimer;
        private CheckCodeTimer _checksumTimer;
        /// <summary>
        /// Per drone id, the two values StartCheckCode copies from the upload tuples: the task-type
        /// sum and the selected CRC. OnChecksumCompleted compares them later.
        /// </summary>
        private readonly Dictionary<int, (uint, uint)> _droneChecksumDic = new Dictionary<int, (uint, uint)>();
        private LightRGBManager _lightRGBManager;
        private ResendUWBCmdTimer _resendUwbCmdTimer;
        private readonly List<int> _connectedDrones;
        /// <summary>
        /// Last intTiming reported in formation info. Because it is unsigned, the &lt;= 0 test in
        /// SendStartCmd only catches 0.
        /// </summary>
        private uint _timing;
        private bool _isRunning;
        private UWBStatus _uwbStatus;
        /// <summary>
        /// True while checksum verification runs, from the completion-flag ack until
        /// OnChecksumCompleted or OnChecksumEmpty.
        /// </summary>
        private bool _checksum;
        /// <summary>
        /// Upload input, one entry per drone: tasks, device commands, drone id and the new-format
        /// switch. Its order defines the drone index used in page and data packets.
        /// </summary>
        private List<(TaskCommand[], DevCommand[], int, bool)> _packageCmdList;
        /// <summary>
        /// GetTuple result per drone, in _packageCmdList order: drone id, encoded item packets,
        /// task-type sum and selected CRC.
        /// </summary>
        private readonly List<Tuple<int, List<byte[]>, ushort, ushort>> _waitingSendFormationCmdList = new List<Tuple<int, List<byte[]>, ushort, ushort>>();
        /// <summary>
        /// Data packets not yet sent, keyed by (drone index, package index). Tuple keys compare by
        /// value, so keys built with Tuple.Create find existing entries.
        /// </summary>
        private readonly Dictionary<Tuple<int, int>, byte[]> _waitingSendDataDic = new Dictionary<Tuple<int, int>, byte[]>();
        /// <summary>
        /// The batch currently in flight, at most packCount packets. Entries are removed one by one
        /// as their acks arrive.
        /// </summary>
        private readonly Dictionary<Tuple<int, int>, byte[]> _tempPackageDic = new Dictionary<Tuple<int, int>, byte[]>(packCount);
        /// <summary>
        /// Index of the 32-drone page whose acknowledgement is awaited in DronePageStep.
        /// </summary>
        private int _page;
        private UWBCommStep _commStep;

        private readonly ProcedureController _procedureController;

        /// <summary>
        /// Retry count given by the caller and passed back to OnSendFrmFail when verification
        /// fails.
        /// </summary>
        private int _resendTaskTimes;

        public UWBCommun(ProcedureController procedureController, IPAddress wifiAddress)
        {
            _procedureController = procedureController;
            _wifiAddress = wifiAddress;
            _receivedFailQue = new Queue<Exception>();
            _receivedSuccessQue = new Queue<byte[]>();
            _sendFailQue = new Queue<Tuple<byte[], Exception>>();
            _sendSuccessQue = new Queue<byte[]>();
            _connectedDrones = new List<int>();

            // Computed once here, so later changes to CurLPMode.UwbDeltaTime do not alter the
            // batch pause.
            delayTime = packCount * _procedureController.CurLPMode.UwbDeltaTime * 0.001f;
        }

        /// <summary>
        /// 开始
        /// </summary>
        public void Start()
        {
            // Repeated Start calls are ignored until Close has run.
            if (_isRunning) return;
            _isRunning = true;

            var localEp = new IPEndPoint(IPAddress.Any, GameEntry.ConstantComponent.PortUwbLocal);
            // Send and receive both target the same relay address and port.
            var sendEp = new IPEndPoint(_wifiAddress, GameEntry.ConstantComponent.PortUwbTarget);
            var receiveEp = new IPEndPoint(_wifiAddress, GameEntry.ConstantComponent.PortUwbTarget);
            _udpSocket = new UdpSocket<UWBMsgPack>(localEp, sendEp, receiveEp);
            AddUdpSocketListeners();

            // Timers are created before the socket starts and before Update is hooked, because the
            // reply handlers run from Update call into them.
            InitTimer();

            _commStep = UWBCommStep.Waiting;
            _udpSocket.Start();

            _sendUwbHeartTimer.RegisterTimer();
            _receiveUwbTimer.RegisterTimer();

            // Update drains the queues every frame, and Close also runs on application quit; Close
            // removes both hooks again.
            MonoProcessor.AddUpdate(Update);
            MonoProcessor.AddQuit(Close);
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Close()
        {
            // The guard lets Close be reached from both a direct call and the quit hook without
            // closing twice.
            if (!_isRunning) return;
            _isRunning = false;
            _udpSocket.Close();
            // Socket callbacks are cleared after closing, so late socket events no longer fill the
            // queues.
            _udpSocket.OnSendFail = null;
            _udpSocket.OnSendSuccess = null;
            _udpSocket.OnReceivedFail = null;
            _udpSocket.OnReceivedSuccess = null;

            _sendUwbHeartTimer.Unsubscribe();
            _sendUwbHeartTimer.DeregisterTimer();

            _receiveUwbTimer.Unsubscribe();
            _receiveUwbTimer.DeregisterTimer();

            _connectTimer.Unsubscribe();
            _connectTimer.DeregisterTimer();

            _checksumTimer.Unsubscribe();
            _checksumTimer.DeregisterTimer();
            _lightRGBManager.Clear();
            // Resend callbacks are dropped so the retry timer can no longer send through the
            // closed socket.
            _resendUwbCmdTimer.ResendUWBCmd = null;
            _resendUwbCmdTimer.SendUWBFail = null;
            _resendUwbCmdTimer.DeregisterTimer();

            MonoProcessor.RemoveUpdate(Update);
            MonoProcessor.RemoveQuit(Close);
        }


        /// <summary>
        /// 发送起飞命令
        /// </summary>
        public bool SendStartCmd()
        {
            // Takeoff is refused while an upload step is running. It is also refused until
            // formation info with a nonzero timing has arrived.
            if (_commStep != UWBCommStep.Waiting)
            {
                GameEntry.UIComponent.ShowConfirmDialog(MessageType.UnableTakeOff01);
                return false;
            }

            if (_timing <= 0)
            {
                GameEntry.UIComponent.ShowConfirmDialog(MessageType.UnopenedOrNotCalCompleted);
                return false;
            }
            var tip = GameEntry.LocalizationComponent.GetString(MessageType.SendTakeOffCmd);
            TipShowForm.Instance.AddTipMessage(tip);
            SendStartCmdInternal();
            return true;
        }

        /// <summary>
        /// 发送降落命令
        /// </summary>
        public void SendLandCmd(int droneId)
        {
            // Unlike SendEfenceLandCmd, this refuses to send during an upload.
            if (_commStep != UWBCommStep.Waiting)
            {
                GameEntry.UIComponent.ShowConfirmDialog(MessageType.UnableLand02);
                return;
            }
            var tip = GameEntry.LocalizationComponent.GetString(MessageType.SendLandCmd);
            TipShowForm.Instance.AddTipMessage(tip);
            SendLandCmdInternal(droneId);
        }
        /// <summary>
        /// 发送电子围栏降落命令
        /// </summary>
        public void SendEfenceLandCmd(int droneId)
        {
            // No upload-step check here, so this landing goes out even mid-upload; it still
            // reaches only drones in _connectedDrones.
            var tip = GameEntry.LocalizationComponent.GetString(MessageType.SendEfenceLandCmd);
            TipShowForm.Instance.AddTipMessage(tip);
            SendLandCmdInternal(droneId);
        }

        /// <summary>
        /// 发送降落命令给所有无人机
        /// </summary>
        public void SendLandAllCmd()
        {
            // Broadcast landing that carries no drone id and does not consult _connectedDrones.
            if (_commStep != UWBCommStep.Waiting)
            {
                GameEntry.UIComponent.ShowConfirmDialog(MessageType.UnableLand02);
                return;
            }
            var tip = GameEntry.LocalizationComponent.GetString(MessageType.SendLandCmd);
            TipShowForm.Instance.AddTipMessage(tip);
            SendLandCmdInternal();
        }

        /// <summary>
        /// 发送起飞命令给所有无人机
        /// </summary>
        public void SendTakeOffAllCmd()
        {
            // Returns silently when not Waiting, with no dialog, unlike the other commands.
            if (_commStep != UWBCommStep.Waiting)
            {
                return;
            }
            TipShowForm.Instance.AddTipMessage("Send take off all command.");
            var bytes = MKLinkPilotUtility.GetUnFormCmd(MKLinkPilotUtility.GetTakeOffOnlyDataCmd());
            _udpSocket.SendMsg(bytes);
        }

        /// <summary>
        /// 开始灯光演示
        /// </summary>
        public void StartLightRGBCmd(int droneId)
        {
            // The manager later invokes the callback set in InitTimer, which sends only to
            // connected drones.
            _lightRGBManager.Execute(droneId);
        }

        /// <summary>
        /// 发送单个无人机的灯光命令
        /// </summary>
        public void SendOneLightRGBCmd(int droneID, Color32 color32)
        {
            // Sent without checking _connectedDrones, and reported as completed as soon as the
            // send has been handed to the socket.
            var bytes = MKLinkPilotUtility.GetUnFormCmd(
                MKLinkPilotUtility.GetCtrlWidthIDOnlyDataCmd(droneID, (byte)CtrlSubItemCmd.DeviceExt, MKLinkPilotUtility.GetCtrlAllRGBOnlyDataCmd(color32.r, color32.g, color32.b)));
            _udpSocket.SendMsg(bytes);
            _procedureController.OnSendRGBCmdCompleted(droneID, color32, true);
        }
        /// <summary>
        /// 发送批量的无人机灯光命令
        /// </summary>
        public void SendLightRGBCmd(int[] droneIDs, Color32 color32)
        {
            // The coroutine sends one drone's packet per frame and reports each drone only after
            // its frame has passed.
            UnityTask.Run(() => SendOneByOneTask(droneIDs, color32));

            IEnumerator SendOneByOneTask(IEnumerable<int> p_droneIDs, Color32 p_color32)
            {
                foreach (var droneId in p_droneIDs)
                {
                    var bytes = MKLinkPilotUtility.GetUnFormCmd(
                        MKLinkPilotUtility.GetCtrlWidthIDOnlyDataCmd(droneId, (byte)CtrlSubItemCmd.DeviceExt, MKLinkPilotUtility.GetCtrlAllRGBOnlyDataCmd(p_color32.r, p_color32.g, p_color32.b)));
                    _udpSocket.SendMsg(bytes);
                    yield return null;
                    _procedureController.OnSendRGBCmdCompleted(droneId, p_color32, true);
                }
            }
        }
        /// <summary>
        /// 要发送队形命令
        /// </summary>
        /// <param name="packList"></param>
        public void SendCommands(List<(TaskCommand[], DevCommand[], int, bool)> packList, int resendTaskTimes)
        {
            // The retry count is stored at once, but the upload list is only replaced inside the
            // callback, after any confirmation.
            _resendTaskTimes = resendTaskTimes;
            CheckSendFormationCommand(() =>
            {
                var tip = GameEntry.LocalizationComponent.GetString(MessageType.IsSendingFrmTask,resendTaskTimes);
                GameEntry.UIComponent.ShowLoading(tip);
                _packageCmdList = packList;
                // Starts with a reset flag when the last relay status was not Normal, otherwise
                // goes straight to the start flag.
                StartUWBCommStep(_uwbStatus == UWBStatus.Normal ? UWBCommStep.StartStep : UWBCommStep.ResetStep);
            });
        }
        /// <summary>
        /// 一键校准
        /// </summary>
        public void OneKeyCal()
        {
        }
        /// <summary>
        /// 发送读取任务数
        /// </summary>
        /// <param name="droneIDs"></param>
        public void SendReadTaskCmd(int[] droneIDs)
        {
            // One read packet per drone per frame.
            UnityTask.Run(() => SendOneByOneTask(droneIDs));

            IEnumerator SendOneByOneTask(IEnumerable<int> p_droneIDs)
            {
                foreach (var c in p_droneIDs)
                {
                    var bytes = MKLinkPilotUtility.GetUnFormCmd(MKLinkPilotUtility.GetCtrlWidthIDOnlyDataCmd(c, (byte)CtrlSubItemCmd.ReadOrWrite, MKLinkPilotUtility.GetReadTaskOnlyDataCmd()));
                    _udpSocket.SendMsg(bytes);
                    yield return null;
                }
            }
        }
        /// <summary>
        /// 发送写编号命令
        /// </summary>
        public void SendWriteTaskCmd(int[] droneIDs, string caseID)
        {
            // Same one-per-frame pattern, with the case id carried in each drone's packet.
            UnityTask.Run(() => SendOneByOneTask(droneIDs, caseID));

            IEnumerator SendOneByOneTask(IEnumerable<int> p_droneIDs, string p_caseID)
            {
                foreach (var c in p_droneIDs)
                {
                    var bytes = MKLinkPilotUtility.GetUnFormCmd(MKLinkPilotUtility.GetCtrlWidthIDOnlyDataCmd(c, (byte)CtrlSubItemCmd.ReadOrWrite, MKLinkPilotUtility.GetWriteTaskOnlyDataCmd(p_caseID)));
                    _udpSocket.SendMsg(bytes);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// 发送启用所有无人机控制权命令
        /// </summary>
        public void SendOpenAllYawCmd()
        {
            // Broadcast control packet without a drone id. This method and the next differ only in
            // the single data byte, 0x01 or 0x02.
            var cmd = MKLinkPilotUtility.GetUnFormCmd(MKLinkPilotUtility.GetCtrlOnlyDataCmd((byte)CtrlSubItemCmd.YawAdjust, new byte[] { 0x01 }));
            _udpSocket.SendMsg(cmd);
        }

        /// <summary>
        /// 发送关闭所有无人机控制权命令
        /// </summary>
        public void SendCloseAllYawCmd()
        {
            var cmd = MKLinkPilotUtility.GetUnFormCmd(MKLinkPilotUtility.GetCtrlOnlyDataCmd((byte)CtrlSubItemCmd.YawAdjust, new byte[] { 0x02 }));
            _udpSocket.SendMsg(cmd);
        }
        /// <summary>
        /// 增加UDP监听器
        /// </summary>
        private void AddUdpSocketListeners()
        {
            // Each callback only enqueues under its queue's lock. Update takes the same lock to
            // drain, so the socket side never handles results itself.
            _udpSocket.OnReceivedFail = (ex) =>
            {
                lock (_receivedFailQue)
                {
                    _receivedFailQue.Enqueue(ex);
                }
            };
            _udpSocket.OnReceivedSuccess = (data) =>
            {
                lock (_receivedSuccessQue)
                {
                    _receivedSuccessQue.Enqueue(data);
                }
            };
            _udpSocket.OnSendFail = (data, ex) =>
            {
                lock (_sendFailQue)
                {
                    _sendFailQue.Enqueue(Tuple.Create(data, ex));
                }
            };
            _udpSocket.OnSendSuccess = (data) =>
            {
                lock (_sendSuccessQue)
                {
                    _sendSuccessQue.Enqueue(data);
                }
            };
        }
        /// <summary>
        /// 初始化计时器
        /// </summary>
        private void InitTimer()
        {
            #region SendUWBHeart

            // Whatever data the heartbeat timer produces goes straight to the socket.
            var sendUwbHeartInr = GameEntry.ConstantComponent.SendUWBHeartInr;
            _sendUwbHeartTimer = new SendUWBHeartTimer(sendUwbHeartInr, 0, TimerType.Background);
            _sendUwbHeartTimer.Subscribe((data) =>
            {
                _udpSocket.SendMsg(data);
            });

            #endregion

            #region ReceiveUWB

            var receiveUwbInr = GameEntry.ConstantComponent.ReceiveUwbInr;
            _receiveUwbTimer = new ReceiveUWBTimer(receiveUwbInr, 0, TimerType.Foreground);
            // Relay status changes are forwarded to the procedure controller;
            // Received(UWBStatusAckData) feeds this timer on each status reply.
            _receiveUwbTimer.Subscribe((status) =>
            {
                _procedureController.OnUWBStatusChanged(status);
            });

            #endregion

            #region Connect

            var connectInr = GameEntry.ConstantComponent.ConnectInr;
            var uwbHz = GameEntry.ConstantComponent.UwbHZ;
            _connectTimer = new ConnectTimer(uwbHz, connectInr, 0, TimerType.Foreground);
            // The first callback removes a drone the timer reports as lost and calls
            // OnDisconnected, but only if the drone was listed, so repeated reports don't repeat
            // the call. The second callback forwards signal quality.
            _connectTimer.Subscribe((droneId) =>
            {
                if (_connectedDrones.Contains(droneId))
                {
                    _connectedDrones.Remove(droneId);
                    _procedureController.OnDisconnected(droneId);
                }
            }, (droneId, quality, sigQuaNum) =>
            {
                _procedureController.OnSigQuaCallback(droneId, quality, sigQuaNum);
            });

            #endregion

            #region Checksum

            var checksumInr = GameEntry.ConstantComponent.ChecksumInr;
            // Interval and first delay are both ChecksumInr. OnChecksumCompleted receives the
            // collected checks, and OnChecksumEmpty handles the empty case.
            _checksumTimer = new CheckCodeTimer(checksumInr, checksumInr, TimerType.Foreground);
            _checksumTimer.Subscribe(OnChecksumCompleted, OnChecksumEmpty);

            #endregion

            #region LightRGB
            _lightRGBManager = new LightRGBManager();
            // Sends a drone's color only if the drone is in _connectedDrones; otherwise it logs an
            // error and skips the completion report.
            _lightRGBManager.Subscribe((droneId, color) =>
            {
                if (_connectedDrones.Contains(droneId))
                {
                    var data = MKLinkPilotUtility.GetUnFormCmd(MKLinkPilotUtility.GetCtrlWidthIDOnlyDataCmd(droneId, (byte)CtrlSubItemCmd.DeviceExt, MKLinkPilotUtility.GetCtrlAllRGBOnlyDataCmd(color.r, color.g, color.b)));
                    _udpSocket.SendMsg(data);
                    _procedureController.OnSendRGBCmdCompleted(droneId, color, true);
                }
                else
                {
                    Log.Error($"向无人机{droneId}发送灯光命令失败，原因：未找到该无人机设备的连接");
                }
            });
            #endregion

            #region ResendCmd

            var resendUWBCmdInr = GameEntry.ConstantComponent.ResendUWBCmdInr;
            var resendMaxTimes = GameEntry.ConstantComponent.ResendMaxTimes;
            // Built with resendMaxTimes. ResendUWBCmd repeats the current step's message, and
            // SendUWBFail aborts the upload.
            _resendUwbCmdTimer = new ResendUWBCmdTimer(resendMaxTimes, resendUWBCmdInr, resendUWBCmdInr, TimerType.Foreground)
            {
                ResendUWBCmd = ResendUWBCmd,
                SendUWBFail = SendUWBFail
            };

            #endregion
        }

        /// <summary>
        /// 主循环
        /// </summary>
        private void Update()
        {
            // Queues drain in a fixed order: receive failures, received data, send failures, send
            // results. Each lock is held while its handlers run, so a socket callback for that
            // queue waits until the drain ends.
            if (!_isRunning) return;

            lock (_receivedFailQue)
            {
                while (_receivedFailQue.Count > 0)
                {
                    OnReceivedFail(_receivedFailQue.Dequeue());
                }
            }

            lock (_receivedSuccessQue)
            {
                while (_receivedSuccessQue.Count > 0)
                {
                    OnReceivedSuccess(_receivedSuccessQue.Dequeue());
                }
            }

            lock (_sendFailQue)
            {
                while (_sendFailQue.Count > 0)
                {
                    OnSendFail(_sendFailQue.Dequeue());
                }
            }

            lock (_sendSuccessQue)
            {
                while (_sendSuccessQue.Count > 0)
                {
                    OnSendSuccess(_sendSuccessQue.Dequeue());
                }
            }
        }

        #region UdpSocket回调

        private void OnReceivedFail(Exception ex)
        {
            Log.Error($"UWBSocket收到消息失败，原因：{ex}");
        }
        private void OnReceivedSuccess(byte[] data)
        {
            // ToUwbAckData returns null for unrecognised packets, which are logged as hex. Known
            // replies are cast to their concrete type and dropped if the cast fails.
            var data1 = MKLinkPilotUtility.ToUwbAckData(data);
            if (data1 != null)
            {
                switch (data1.UWBCmd)
                {
                    // FormInfo and None replies are ignored.
                    case UWBCmd.FormInfo:
                        break;
                    case UWBCmd.None:
                        break;
                    case UWBCmd.Flag:
                        var flagUwbAckData = data1 as FlagUWBAckData;
                        if (flagUwbAckData != null)
                        {
                            Log.Warning("收到Flag回应消息：" + GameUtility.ConvertToHexString(data));
                            Received(flagUwbAckData);
                        }
                        break;
                    case UWBCmd.Page:
                        var pageUwbAckData = data1 as PageUWBAckData;
                        if (pageUwbAckData != null)
                        {
                            Log.Warning("收到Page回应消息：" + GameUtility.ConvertToHexString(data));
                            Received(pageUwbAckData);
                        }
                        break;
                    case UWBCmd.Data:
                        var dataUwbAckData = data1 as DataUWBAckData;
                        if (dataUwbAckData != null)
                        {
                            Received(dataUwbAckData);
                        }
                        break;
                    case UWBCmd.DroneId:
                        var droneIdUwbAckData = data1 as DroneIdUWBAckData;
                        if (droneIdUwbAckData != null)
                        {
                            Log.Warning("收到DroneId回应消息：" + GameUtility.ConvertToHexString(data));
                            Received(droneIdUwbAckData);
                        }
                        break;
                    case UWBCmd.UWBStatus:
                        var uwbStatusAckData = data1 as UWBStatusAckData;
                        if (uwbStatusAckData != null)
                        {
                            Received(uwbStatusAckData);
                        }
                        break;
                    case UWBCmd.UWBFormInfo:
                        var uwbFormInfoUwbAckData = data1 as UWBFormInfoUWBAckData;
                        if (uwbFormInfoUwbAckData != null)
                        {
                            // Only the formation info inside the reply is passed on, to the
                            // FormationInfo overload.
                            Received(uwbFormInfoUwbAckData.FormationInfo);
                        }
                        break;
                    case UWBCmd.UnFormInfo:
                        Received();
                        break;
                }

            }
            else
            {
                Log.Error("收到消息不是已知的类型，数据包内容：" + GameUtility.ConvertToHexString(data));
            }
        }

        /// <summary>
        /// A flag ack advances the upload only when it matches the current step: 1 after StartStep,
        /// 2 after CompletedStep, 3 after ResetStep. A mismatched or unknown flag changes nothing.
        /// </summary>
        private void Received(FlagUWBAckData flagUwbAckData)
        {
            Log.Warning($"收到标记的回复信息,Flag:{flagUwbAckData.Flag}");
            switch (flagUwbAckData.Flag)
            {
                case 1:
                    if (_commStep == UWBCommStep.StartStep)
                    {
                        _resendUwbCmdTimer.ReceivedAckData();
                        StartUWBCommStep(UWBCommStep.DroneIdStep);
                    }
                    else
                    {
                        Log.Error($"收到StartStep的回复，但当前步骤是：{_commStep}");
                    }
                    break;
                case 2:
                    if (_commStep == UWBCommStep.CompletedStep)
                    {
                        _resendUwbCmdTimer.ReceivedAckData();
                        // Order matters here. Waiting stops the resend timer, and StartCheckCode
                        // fills the expected values. Only then are _checksum set and the checksum
                        // timer registered, so incoming formation info meets a ready dictionary.
                        StartUWBCommStep(UWBCommStep.Waiting);
                        StartCheckCode();
                        var tip = GameEntry.LocalizationComponent.GetString(MessageType.IsCheckingChecksum);
                        GameEntry.UIComponent.ShowLoading(tip);
                        _checksum = true;
                        _checksumTimer.RegisterTimer();
                    }
                    else
                    {
                        Log.Error($"收到CompletedStep的回复，但当前步骤是：{_commStep}");
                    }
                    break;
                case 3:
                    if (_commStep == UWBCommStep.ResetStep)
                    {
                        _resendUwbCmdTimer.ReceivedAckData();
                        StartUWBCommStep(UWBCommStep.StartStep);
                    }
                    else
                    {
                        Log.Error($"收到ResetStep的回复，但当前步骤是：{_commStep}");
                    }
                    break;
            }
        }
        /// <summary>
        /// A page ack must arrive during DronePageStep and carry the current page number. Stale or
        /// duplicate acks for earlier pages are logged and ignored, so _page advances at most once
        /// per page.
        /// </summary>
        private void Received(PageUWBAckData pageUwbAckData)
        {
            Log.Warning($"收到发送飞机页信息的回复信息,Page:{pageUwbAckData.Page}");
            if (_commStep != UWBCommStep.DronePageStep)
            {
                Log.Error($"收到DronePageStep的回复，但当前步骤是：{_commStep}");
                return;
            }

            if (pageUwbAckData.Page != _page)
            {
                Log.Error($"收到发送飞机页信息的回复信息错误，原因页码不对应，收到的页码值:{pageUwbAckData.Page},当前页码值：{_page}");
                return;
            }
            _resendUwbCmdTimer.ReceivedAckData();
            // SendDronePageCmd switches to DroneDataStep once the next page would start past the
            // last drone.
            _page++;
            SendDronePageCmd();
        }
        private void Received(DataUWBAckData dataUwbAckData)
        {
            // Matches the ack by drone index and package index. When nothing matches,
            // FirstOrDefault yields a default pair whose Key is null, which marks an unknown or
            // repeated ack.
            var key = _tempPackageDic.FirstOrDefault(keyValue =>
                keyValue.Key.Item1 == dataUwbAckData.DroneNum &&
                keyValue.Key.Item2 == dataUwbAckData.PackageNum).Key;
            if (key != null)
            {
                _tempPackageDic.Remove(key);
                _resendUwbCmdTimer.ReceivedAckData();
                // Once the whole batch is acknowledged, the next batch follows after delayTime, or
                // the completion flag goes out when nothing remains. Example: 230 packets go as
                // 100, 100 and 30.
                if (_tempPackageDic.Count == 0)
                {
                    Log.Warning("发送完成packCount条Data");
                    if (_waitingSendDataDic.Count > 0)
                    {
                        SendDroneDataCmdList(true);
                    }
                    else
                    {
                        StartUWBCommStep(UWBCommStep.CompletedStep);
                    }
                }
            }
            else
            {
                Log.Error($"未从等待列表中找到发送飞机页信息的回复信息,DroneNum:{dataUwbAckData.DroneNum},PackageNum:{dataUwbAckData.PackageNum}");
            }
        }
        private void Received(DroneIdUWBAckData droneIdUwbAckData)
        {
            Log.Warning($" 收到发送无人机id的回应消息,DroneCount:{droneIdUwbAckData.Count}");
            if (_commStep != UWBCommStep.DroneIdStep)
            {
                Log.Error($"收到DroneIdStep的回复，但当前步骤是：{_commStep}");
                return;
            }
            // The relay must echo as many drones as the upload holds. Any other count leaves the
            // step to be resent by the retry timer.
            if (droneIdUwbAckData.Count != _packageCmdList.Count)
            {
                Log.Error($"收到DroneIdStep的回复错误，原因：返回数据错误！");
                return;
            }
            _resendUwbCmdTimer.ReceivedAckData();
            StartUWBCommStep(UWBCommStep.DronePageStep);
        }
        private void Received(UWBStatusAckData uwbStatusAckData)
        {
            // Every status reply feeds the status timer, even when the status is unchanged.
            _receiveUwbTimer.Receive();
            if ((int)_uwbStatus != uwbStatusAckData.Status)
            {
                Log.Warning($"中继状态由:{_uwbStatus}切换为:{(UWBStatus)uwbStatusAckData.Status}");
                _uwbStatus = (UWBStatus)uwbStatusAckData.Status;
                // A change to Normal while verification is running reports the upload as
                // completed.
                if (_uwbStatus == UWBStatus.Normal && _checksum)
                {
                    _procedureController.OnSendFrmCompleted(SendFrmStatus.Completed);
                }
            }
        }
        /// <summary>
        /// Marks the drone connected, refreshes its connection timer and copies its intTiming, so
        /// _timing holds whichever drone reported last.
        /// </summary>
        private void Received(FormationInfo formationInfo)
        {
            var droneId = formationInfo.id;
            if (!_connectedDrones.Contains(droneId)) _connectedDrones.Add(droneId);

            _procedureController.OnReceived(formationInfo);
            _connectTimer.Receive(droneId);
            _timing = formationInfo.intTiming;

            // During verification, an empty expected dictionary ends verification at once as
            // ChecksumEmpty. Otherwise only drones that were part of the upload pass their check
            // values to the checksum timer.
            if (_checksum)
            {
                if (_droneChecksumDic.Count == 0)
                {
                    OnChecksumEmpty();
                }
                else if (_droneChecksumDic.ContainsKey(droneId))
                {
                    _checksumTimer.Receive(droneId, formationInfo.check, formationInfo.useCrcCheckCode);
                }
            }
        }
        private void Received()
        {
            Log.Warning("收到非编队命令的回应！");
        }
        #endregion

        #region UWB通信步骤
        /// <summary>
        /// 开始UWB通信步骤
        /// </summary>
        private void StartUWBCommStep(UWBCommStep step)
        {
            // _commStep is set before each Begin method runs, because those methods send
            // immediately and the ack handlers test _commStep.
            Log.Warning($"开始执行步骤:{step}");
            switch (step)
            {
                // Waiting ends retries by deregistering the resend timer.
                case UWBCommStep.Waiting:
                    _commStep = UWBCommStep.Waiting;
                    _resendUwbCmdTimer.DeregisterTimer();
                    break;
                case UWBCommStep.ResetStep:
                    _commStep = UWBCommStep.ResetStep;
                    BeginResetStep();
                    break;
                case UWBCommStep.StartStep:
                    _commStep = UWBCommStep.StartStep;
                    BeginStartStep();
                    break;
                case UWBCommStep.DronePageStep:
                    _commStep = UWBCommStep.DronePageStep;
                    BeginDronePageStep();
                    break;
                case UWBCommStep.DroneDataStep:
                    _commStep = UWBCommStep.DroneDataStep;
                    BeginDroneDataStep();
                    break;
                case UWBCommStep.DroneIdStep:
                    _commStep = UWBCommStep.DroneIdStep;
                    BeginDroneIdStep();
                    break;
                case UWBCommStep.CompletedStep:
                    _commStep = UWBCommStep.CompletedStep;
                    BeginCompletedStep();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(step), step, null);
            }
        }

        private void BeginResetStep()
        {
            SendFlagCmd(_packageCmdList.Count, 3);
            // Registers the resend timer only if it is not already running, so the move from
            // ResetStep to StartStep keeps a single timer.
            if (!_resendUwbCmdTimer.IsEnable)
            {
                _resendUwbCmdTimer.RegisterTimer();
            }
        }

        private void BeginStartStep()
        {
            // Clears any earlier verification and stops its timer, so that verification cannot
            // finish during the new upload.
            _droneChecksumDic.Clear();
            _checksum = false;
            _checksumTimer.DeregisterTimer();
            SendFlagCmd(_packageCmdList.Count, 1);
            if (!_resendUwbCmdTimer.IsEnable)
            {
                _resendUwbCmdTimer.RegisterTimer();
            }
        }
        private void BeginDronePageStep()
        {
            // Rebuilds the encoded packets for every drone in _packageCmdList order, then restarts
            // paging at page 0.
            _waitingSendFormationCmdList.Clear();
            _packageCmdList.ForEach(pack =>
            {
                var (taskCommands, devCommands, droneId, useNewTaskItem) = pack;
                _waitingSendFormationCmdList.Add(GetTuple(taskCommands, devCommands, droneId, useNewTaskItem));
            });

            _page = 0;
            SendDronePageCmd();
        }
        /// <summary>
        /// Flattens every drone's packets into _waitingSendDataDic. The drone index is the position
        /// in the list, not the drone id. Example: two drones with 3 and 2 packets give keys (0,0),
        /// (0,1), (0,2), (1,0) and (1,1).
        /// </summary>
        private void BeginDroneDataStep()
        {
            _waitingSendDataDic.Clear();
            _tempPackageDic.Clear();
            for (var droneNum = 0; droneNum < _waitingSendFormationCmdList.Count; droneNum++)
            {
                var (_, bytesList, _, _) = _waitingSendFormationCmdList[droneNum];
                for (var packageNum = 0; packageNum < bytesList.Count; packageNum++)
                {
                    _waitingSendDataDic[Tuple.Create(droneNum, packageNum)] =
                        MKLinkPilotUtility.GetUWBDroneDataPackageCmd(droneNum, packageNum, bytesList[packageNum]);
                }
            }

            SendDroneDataCmdList();
        }
        private void BeginDroneIdStep()
        {
            SendDroneIdCmd();
        }
        private void BeginCompletedStep()
        {
            // Sends flag 2 with the drone count to finish the upload.
            SendFlagCmd(_waitingSendFormationCmdList.Count, 2);
        }

        private void SendFlagCmd(int droneCount, int flag)
        {
            var bytes = MKLinkPilotUtility.GetUWBFlagCmd(droneCount, flag);
            _udpSocket.SendMsg(bytes);
        }
        private void SendDroneIdCmd()
        {
            // Drone ids are sent in list order, the same order the drone indexes in page and data
            // packets refer to.
            var bytes =
                MKLinkPilotUtility.GetUwbDroneIdCmd(_packageCmdList.Select(item => item.Item3).ToArray());
            _udpSocket.SendMsg(bytes);
        }
        /// <summary>
        /// Copies, per drone id, the task-type sum and the selected CRC from the upload list. A
        /// drone id appearing twice keeps its last entry.
        /// </summary>
        private void StartCheckCode()
        {
            _droneChecksumDic.Clear();
            foreach (var (droneId, _, checkCode, crcCheckCode) in _waitingSendFormationCmdList)
            {
                _droneChecksumDic[droneId] = (checkCode, crcCheckCode);
            }
        }
        /// <summary>
        /// Each page lists the packet counts of up to 32 drones. Example with 70 drones: page 0
        /// covers 0–31, page 1 covers 32–63, and page 2 covers 64–69 as a 6-entry array. Page 3
        /// would start at 96, past the end, so the data step begins.
        /// </summary>
        private void SendDronePageCmd()
        {
            var startIndex = _page * 32;
            if (_waitingSendFormationCmdList.Count <= startIndex)
            {
                StartUWBCommStep(UWBCommStep.DroneDataStep);
                return;
            }
            var endIndex = (_page + 1) * 32 - 1;
            if (_waitingSendFormationCmdList.Count <= endIndex) endIndex = _waitingSendFormationCmdList.Count - 1;
            var array = new int[endIndex - startIndex + 1];
            for (var index = startIndex; index <= endIndex; index++)
            {
                var (_, bytesList, _, _) = _waitingSendFormationCmdList[index];
                array[index - startIndex] = bytesList.Count;
            }

            var bytes = MKLinkPilotUtility.GetUWBDronePagePackageCmd(_page, array);
            _udpSocket.SendMsg(bytes);
        }
        /// <summary>
        /// With delay, the work is postponed to a coroutine. Otherwise the in-flight batch is
        /// topped up from the waiting packets until it holds packCount entries, and the moved
        /// packets leave the waiting set. The whole batch is then sent, including packets still
        /// unacknowledged from before.
        /// </summary>
        private void SendDroneDataCmdList(bool delay = false)
        {
            if (delay)
            {
                MonoProcessor.AddEnumerator(SendDroneDataCmdListDelay());
                return;
            }

            // count starts at the number of packets already in flight, so only free slots are
            // filled. Example: 37 unacknowledged plus 200 waiting moves 63 packets.
            var count = _tempPackageDic.Count;
            foreach (var keyValue in _waitingSendDataDic)
            {
                count++;
                if (count <= packCount)
                {
                    _tempPackageDic[keyValue.Key] = keyValue.Value;
                }
            }

            // Moved keys are removed in a second pass, because _waitingSendDataDic cannot be
            // changed while the first loop enumerates it.
            foreach (var key in _tempPackageDic.Keys.Where(key => _waitingSendDataDic.ContainsKey(key)))
            {
                _waitingSendDataDic.Remove(key);
            }


            _udpSocket.SendMsg(_tempPackageDic.Values.ToList());
        }
        private IEnumerator SendDroneDataCmdListDelay()
        {
            // The resend timer is stopped during the pause so it cannot fire mid-wait, and it is
            // restarted just before the send.
            _resendUwbCmdTimer.DeregisterTimer();
            yield return new WaitForSeconds(delayTime);
            _resendUwbCmdTimer.RegisterTimer();
            SendDroneDataCmdList();
        }
        private void ResendUWBCmd()
        {
            // Repeats the current step's message. A step only advances through its ack handler, so
            // repeated sends cannot skip a step.
            switch (_commStep)
            {
                case UWBCommStep.None:
                case UWBCommStep.Waiting:
                    Log.Error($"当前步骤为：{_commStep},不能执行重新发送命令的回调。");
                    break;
                case UWBCommStep.ResetStep:
                    SendFlagCmd(_packageCmdList.Count, 3);
                    break;
                case UWBCommStep.StartStep:
                    SendFlagCmd(_packageCmdList.Count, 1);
                    break;
                case UWBCommStep.DronePageStep:
                    SendDronePageCmd();
                    break;
                case UWBCommStep.DroneDataStep:
                    Log.Error($"发送剩余的包数：{_tempPackageDic.Count}");
                    // Resends at once when all packCount packets are still unacknowledged,
                    // otherwise after delayTime. Example: 100 remaining sends now; 37 remaining
                    // waits.
                    SendDroneDataCmdList(_tempPackageDic.Count != packCount);
                    break;
                case UWBCommStep.DroneIdStep:
                    SendDroneIdCmd();
                    break;
                case UWBCommStep.CompletedStep:
                    SendFlagCmd(_waitingSendFormationCmdList.Count, 2);
                    break;
            }
        }
        private void SendUWBFail()
        {
            // Sets Waiting directly, hides the loading view, reports failure and stops retries.
            _commStep = UWBCommStep.Waiting;
            GameEntry.UIComponent.EndLoading();
            _procedureController.OnSendFrmCompleted(SendFrmStatus.Fail);
            _resendUwbCmdTimer.DeregisterTimer();
        }
        #endregion

        #region 发送指令

        private void SendStartCmdInternal()
        {
            // The start packet carries (_timing + 300) * 0.1 as an unsigned value and is sent
            // three times in a row. Example: a _timing of 1000 gives 130.
            var cmd = MKLinkPilotUtility.GetUnFormCmd(MKLinkPilotUtility.GetControlTaskOnlyDataCmd(1, Convert.ToUInt32((_timing + 300) * 0.1f)));
            for (var i = 0; i < 3; i++)
            {
                _udpSocket.SendMsg(cmd);
            }
        }
        private void SendLandCmdInternal(int droneId)
        {
            // Per-drone landing goes only to drones currently listed as connected.
            if (_connectedDrones.Contains(droneId))
            {
                var data = MKLinkPilotUtility.GetUnFormCmd(
                    MKLinkPilotUtility.GetCtrlWidthIDOnlyDataCmd(droneId, (byte)CtrlSubItemCmd.ModeCtrl, MKLinkPilotUtility.GetLandCtrlOnlyDataCmd()));
                _udpSocket.SendMsg(data);
            }
            else
            {
                Log.Error($"向无人机{droneId}发送降落命令失败，原因：未找到该无人机设备的连接");
            }
        }
        private void SendLandCmdInternal()
        {
            var cmd = MKLinkPilotUtility.GetUnFormCmd(MKLinkPilotUtility.GetLandOnlyDataCmd());
            _udpSocket.SendMsg(cmd);
        }
        #endregion

        private void OnSendFail(Tuple<byte[], Exception> msgPack)
        {
            // Send failures are only logged, with the packet in hex; this handler does not change
            // the upload step.
            var data = GameUtility.ConvertToHexString(msgPack.Item1);
            Log.Error($"UWBSocket发送消息失败，内容：{data}，错误信息：{msgPack.Item2}");
        }
        private void OnSendSuccess(byte[] data)
        {


        }
        /// <summary>
        /// Compares every expected drone with what the checksum timer collected. A drone matches if
        /// its reported value equals the task-type sum, or if the report is flagged and equals the
        /// selected CRC. Drones with no report are logged and skipped without failing the overall
        /// result.
        /// </summary>
        private void OnChecksumCompleted(Dictionary<int, (uint, bool)> checksumDic)
        {
            GameEntry.UIComponent.EndLoading();
            _checksum = false;
            _checksumTimer.DeregisterTimer();
            var isCheckSucceed = true;
            foreach (var (key, (checkCode, crcCheckCode)) in _droneChecksumDic)
            {
                if (!checksumDic.TryGetValue(key, out var receiveChecksum))
                {
                    Log.Error($" 没有收到飞机:{key}的编队信息！");
                    continue;
                }
                if ((receiveChecksum.Item2 && (crcCheckCode == receiveChecksum.Item1)) || checkCode == receiveChecksum.Item1)
                {
                    _procedureController.OnChecksumCompleted(key, true);
                }
                else
                {
                    isCheckSucceed = false;
                    _procedureController.OnChecksumCompleted(key, false);
                }
            }

            // Any mismatch reports failure with the stored retry count; otherwise the upload is
            // reported as completed.
            if (isCheckSucceed)
            {
                _procedureController.OnSendFrmCompleted(SendFrmStatus.Completed);
            }
            else
            {
                _procedureController.OnSendFrmFail(_resendTaskTimes);
            }
        }
        /// <summary>
        /// Ends verification as ChecksumEmpty. It is called by the checksum timer, or when
        /// formation info arrives while no expected values exist.
        /// </summary>
        private void OnChecksumEmpty()
        {
            Log.Error("The check sum is empty.");
            _procedureController.OnSendFrmCompleted(SendFrmStatus.ChecksumEmpty);
            GameEntry.UIComponent.EndLoading();
            _checksum = false;
            _checksumTimer.DeregisterTimer();
        }
        /// <summary>
        /// Encodes one drone's commands as item packets: route tasks first, then device commands,
        /// numbered from 1, with the total count written into each packet. Returns the drone id,
        /// the packets, a ushort sum of the encoded items' type bytes that wraps past 65535, and
        /// one CRC chosen by useNewTaskItem.
        /// </summary>
        private Tuple<int, List<byte[]>, ushort, ushort> GetTuple(TaskCommand[] taskCommands, DevCommand[] devCommands, int droneId, bool useNewTaskItem)
        {
            ushort checkCode = 0;
            var totalItemCount = taskCommands.Length + devCommands.Length;
            var currentIndex = 1;
            var bytesList = new List<byte[]>();
            ushort crc16CheckCode, newCrc16CheckCode;

            // In the new format, an IntDevData directly followed by an RGBGradient is not sent on
            // its own, so the total drops by one for each such pair. Example: 5 tasks plus devices
            // [Int, Gradient, Int, Int] give 9 - 1 = 8.
            for (var i = 0; i < devCommands.Length; i++)
            {
                if (useNewTaskItem && devCommands[i].taskData is IntDevData && i < devCommands.Length - 1 && devCommands[i + 1].taskType == TaskType.RGBGradient)
                {
                    totalItemCount--;
                }
            }
            //发送航线
            foreach (var task in taskCommands)
            {
                checkCode += (byte)task.taskType;
                // New items take 18 data bytes, so 12-byte data is zero-padded. The old format
                // takes 12, so 18-byte data is cut to its first 12 bytes.
                if (useNewTaskItem)
                {
                    var taskData = task.taskData.data;
                    if (taskData.Length == 12)
                    {
                        var dest = new byte[18];
                        System.Array.Copy(taskData, dest, taskData.Length);
                        taskData = dest;
                    }
                    bytesList.Add(MKLinkPilotUtility.GetNewTaskItemOnlyDataCmd(droneId, totalItemCount, currentIndex++, task.time, (byte)task.taskType, taskData));
                }
                else
                {
                    var taskData = task.taskData.data;
                    if (taskData.Length == 18)
                    {
                        var dest = new byte[12];
                        System.Array.Copy(taskData, dest, dest.Length);
                        taskData = dest;
                    }
                    bytesList.Add(MKLinkPilotUtility.GetTaskItemOnlyDataCmd(droneId, totalItemCount, currentIndex++, task.time, (byte)task.taskType, taskData));
                }
            }
            //发送设备
            for (var i = 0; i < devCommands.Length; i++)
            {
                var devCommand = devCommands[i];
                var data = devCommand.taskData.data;
                // The old format sends every device command as the first three bytes of its data,
                // without gradient handling.
                if (!useNewTaskItem)
                {
                    checkCode += (byte)devCommand.taskType;
                    bytesList.Add(MKLinkPilotUtility.GetIntDevTaskItemOnlyDataCmd(droneId, totalItemCount, currentIndex++,
                        devCommand.time, data[0], data[1], data[2]));
                }
                else
                {
                    if (devCommand.taskData is IntDevData)
                    {
                        // Skipped when the next command is a gradient, because that gradient takes
                        // this color as its start.
                        if (i >= devCommands.Length - 1 || devCommands[i + 1].taskType != TaskType.RGBGradient)
                        {
                            checkCode += (byte)devCommand.taskType;
                            bytesList.Add(MKLinkPilotUtility.GetIntDevNewTaskItemOnlyDataCmd(droneId, totalItemCount,
                                currentIndex++, devCommand.time, data[0], data[1], data[2]));
                        }
                    }
                    else if (devCommand.taskData is RGBGradientData rGBGradientData)
                    {
                        checkCode += (byte)devCommand.taskType;
                        // RGB渐变
                        var prevTime = i == 0 ? 0 : devCommands[i - 1].time;
                        byte R = 0, G = 0, B = 0;
                        // Start color comes from the previous IntDevData color, or from the end
                        // color of a previous gradient computed over its own span. That span
                        // starts at the command two back, or at 0. With no previous command, the
                        // start color stays 0,0,0.
                        if (i > 0)
                        {
                            if (devCommands[i - 1].taskData is IntDevData intData)
                            {
                                R = intData.r; G = intData.g; B = intData.b;
                            }
                            else if (devCommands[i - 1].taskData is RGBGradientData prevGradientData)
                            {
                                var prevGradientStartTime = 0;
                                if (i > 1)
                                {
                                    prevGradientStartTime = devCommands[i - 2].time;
                                }
                                var (r, g, b) = DataUtility.GetRGBGradientEndColor(prevGradientData, prevGradientStartTime, prevTime);
                                R = r; G = g; B = b;
                            }
                        }
                        data = DataUtility.GetRGBGradientData(rGBGradientData, prevTime, devCommand.time, R, G, B);

                        // Stamped with prevTime, the gradient's start, rather than its own time.
                        bytesList.Add(MKLinkPilotUtility.GetNewTaskItemOnlyDataCmd(droneId, totalItemCount, currentIndex++,
                                    prevTime, (byte)devCommand.taskType, data));
                    }
                }
            }

            // Both CRCs are computed over the full command lists; only the one matching the format
            // is returned.
            var tuple = MKLinkPilotUtility.GetCrc16CheckCodeTuple(taskCommands, devCommands);
            crc16CheckCode = tuple.Item1;
            newCrc16CheckCode = tuple.Item2;
            ushort crcCheckCode = useNewTaskItem ? newCrc16CheckCode : crc16CheckCode;
            return Tuple.Create(droneId, bytesList, checkCode, crcCheckCode);
        }
        /// <summary>
        /// Runs the upload callback at once when idle; during an upload the callback is passed to a
        /// yes/no dialog instead.
        /// </summary>
        private void CheckSendFormationCommand(Action callback)
        {
            if (_commStep != UWBCommStep.Waiting)
            {
                GameEntry.UIComponent.ShowYesNoDialog(MessageType.WhetherResendFrmTask02, null, callback);
            }
            else
            {
                callback();
            }
        }
    }
}
