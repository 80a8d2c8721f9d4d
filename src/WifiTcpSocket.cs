/*
 * Runs a TCP server that drones connect to, and queues every socket callback so that drone state
 * is only changed from Update on the caller's thread. A drone is registered by id only after it
 * sends valid formation info. A liveness timer or a socket disconnect removes it again. Control
 * commands get a running index whose type is recorded, so a send outcome can be routed back to the
 * matching completion event. A timeline upload runs in two stages: a clear command is sent to each
 * drone and its encoded items are parked, then the items go out once that clear is confirmed sent.
 * The upload completes when no connection still has unconfirmed item indexes.
 */
using GameFramework;
using SyriLia.Commun;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// Wifi TCP Socket服务器
    /// </summary>
    public class WifiTcpSocket
    {
        /// <summary>
        /// Filled from network callbacks while holding the queue's own lock, and drained in Update.
        /// Each of these queues must be locked on every access.
        /// </summary>
        private readonly Queue<Tuple<TcpConnect, byte[]>> _receivedQue = new Queue<Tuple<TcpConnect, byte[]>>();
        private readonly Queue<Tuple<TcpConnect, Exception>> _receivedFailQue = new Queue<Tuple<TcpConnect, Exception>>();
        /// <summary>
        /// Holds the command index and bytes of each successful send, so the outcome can be matched
        /// against the formation index lists or against _sendingCmdTypeDic.
        /// </summary>
        private readonly Queue<Tuple<TcpConnect, int, byte[]>> _sendMsgQue = new Queue<Tuple<TcpConnect, int, byte[]>>();
        private readonly Queue<Tuple<TcpConnect, int, byte[], Exception>> _sendMsgFailQue = new Queue<Tuple<TcpConnect, int, byte[], Exception>>();
        private readonly Queue<TcpConnect> _disconnectQue = new Queue<TcpConnect>();
        /// <summary>
        /// Maps a control command's index to its type until the send outcome is handled; formation
        /// items never get an entry here, since they take indexes straight from GetCommandIndex.
        /// </summary>
        private readonly Dictionary<int, CommandType> _sendingCmdTypeDic = new Dictionary<int, CommandType>();
        //设备字典
        private readonly Dictionary<int, TcpConnect> _droneConnectDic = new Dictionary<int, TcpConnect>();
        //已发送的命令字典
        private readonly Dictionary<TcpConnect, List<int>> _sendingFormationCmdDic = new Dictionary<TcpConnect, List<int>>();
        //等待发送的命令字典
        private readonly Dictionary<TcpConnect, Tuple<List<byte[]>, ushort, ushort>> _waitingSendFormationCmdDic = new Dictionary<TcpConnect, Tuple<List<byte[]>, ushort, ushort>>();

        /// <summary>
        /// Built once in the constructor; the same arrays are resent to every connection, so they
        /// must not be changed after a send.
        /// </summary>
        private byte[] _initCommand;
        private byte[] _clearTasksCommand;

        private SocketServer<TcpConnect, MsgPack> _socketServer;
        private ConnectTimer _connectTimer;
        /// <summary>
        /// Shared counter behind every command index, so control commands and formation items never
        /// share an index while in flight.
        /// </summary>
        private int _cmdIndex;
        /// <summary>
        /// True from the first confirmed clear command of an upload until SendFormationCompleted;
        /// it gates whether send outcomes are checked against formation indexes at all.
        /// </summary>
        private bool _sendingFormationCmd;

        #region 外抛的事件
        public Action<int> OnDisconnected;
        public Action<int, SignalQuality, int> OnSigQuality;
        public Action<int, Color32, bool> OnSendRGBCmdCompleted;
        public Action<FormationInfo> OnReceived;
        public Action<SendFrmStatus> OnSendFrmCompleted;
        public Action StartCheck;
        public Action<int, bool> OnSendClearCmdCompleted;
        public Action<int, bool> OnSendStartTaskCmdCompleted;
        public Action<int, bool> OnSendLandTaskCmdCompleted;
        public Action OnStartSendFormation;
        public Action<int, ushort, ushort> OnAddChecksum;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ipAddress">监听ip地址</param>
        public WifiTcpSocket(IPAddress ipAddress)
        {
            // Commands must exist before the server starts, because OnConnect sends _initCommand
            // straight away.
            InitSocket(ipAddress);
            InitCommand();
        }

        /// <summary>
        /// 相当于main Update
        /// </summary>
        public void Update()
        {
            // Queues are drained in a fixed order: receives, receive failures, send successes,
            // send failures, then disconnects. So a disconnect is handled after the send outcomes
            // queued before the same Update. Handlers run while the queue's lock is held, so a
            // network thread enqueueing meanwhile waits.
            lock (_receivedQue)
            {
                while (_receivedQue.Count > 0)
                {
                    OnReceivedMsg(_receivedQue.Dequeue());
                }
            }

            lock (_receivedFailQue)
            {
                while (_receivedFailQue.Count > 0)
                {
                    OnReceiveMsgFail(_receivedFailQue.Dequeue());
                }
            }

            lock (_sendMsgQue)
            {
                while (_sendMsgQue.Count > 0)
                {
                    OnSendMsgSuccess(_sendMsgQue.Dequeue());
                }
            }

            lock (_sendMsgFailQue)
            {
                while (_sendMsgFailQue.Count > 0)
                {
                    OnSendMsgFail(_sendMsgFailQue.Dequeue());
                }
            }

            lock (_disconnectQue)
            {
                while (_disconnectQue.Count > 0)
                {
                    OnDisconnect(_disconnectQue.Dequeue());
                }
            }
        }

        /// <summary>
        /// 启动
        /// </summary>
        public void Start()
        {
            // A new timer is created on every Start, and it is registered only after the server is
            // listening.
            InitTimer();
            _socketServer.Start();
            _connectTimer.RegisterTimer();
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public void Close()
        {
            // Timer first, so no timeout callback can fire against a half-cleared dictionary.
            // Queues are cleared after the socket has closed, so no new callback refills them.
            ClearTimer();
            ClearSocket();
            ClearQueue();
            ClearCmd();
        }

        /// <summary>
        /// 广播开始执行命令
        /// </summary>
        /// <param name="timing">持续时间</param>
        public void SendStartCmd(uint timing)
        {
            foreach (var keyValue in _droneConnectDic)
            {
                int droneId = keyValue.Key;
                TcpConnect tcpConnect = keyValue.Value;
                // The start timing is scaled by 0.1 and rounded to a whole number, for example
                // 1234 becomes 123.
                byte[] cmd = MKLinkPilotUtility.GetControlTaskCtrlCmd(1, Convert.ToUInt32(timing * 0.1f));
                // Only a send that throws is reported at once; a send handed off successfully is
                // reported later through CheckSendCommandCompleted.
                if (!SendCommand(tcpConnect, cmd, CommandType.StartTaskCmd))
                {
                    OnSendStartTaskCmdCompleted(droneId, false);
                }
            }
        }

        /// <summary>
        /// 向指定的设备发送落地命令
        /// </summary>
        /// <param name="droneId">设备Id</param>
        public void SendLandCmd(int droneId)
        {
            // Only drones that have already reported formation info are in the dictionary, so a
            // connected but silent drone is rejected here.
            if (_droneConnectDic.TryGetValue(droneId, out var tcpConnect))
            {
                var cmd = MKLinkPilotUtility.GetLandCtrlCmd();
                if (!SendCommand(tcpConnect, cmd, CommandType.LandCmd))
                {
                    OnSendLandTaskCmdCompleted(droneId, false);
                }
            }
            else
            {
                Log.Error($"向无人机{droneId}发送降落命令失败，原因：未找到该无人机设备的连接");
            }
        }

        /// <summary>
        /// 广播落地命令
        /// </summary>
        public void SendLandCmd()
        {
            foreach (var keyValue in _droneConnectDic)
            {
                int droneId = keyValue.Key;
                TcpConnect tcpConnect = keyValue.Value;
                byte[] cmd = MKLinkPilotUtility.GetLandCtrlCmd();
                if (!SendCommand(tcpConnect, cmd, CommandType.LandCmd))
                {
                    OnSendLandTaskCmdCompleted(droneId, false);
                }
            }
        }

        /// <summary>
        /// 广播发送起飞命令
        /// </summary>
        public void SendTakeOffCmd()
        {
            foreach (var keyValue in _droneConnectDic)
            {
                int droneId = keyValue.Key;
                TcpConnect tcpConnect = keyValue.Value;
                byte[] cmd = MKLinkPilotUtility.GetTakeOffCtrlCmd();
                if (!SendCommand(tcpConnect, cmd, CommandType.OtherCmd))
                {
                    OnSendLandTaskCmdCompleted(droneId, false);
                }
            }
        }

        /// <summary>
        /// 发送命令
        /// </summary>
        /// <param name="packList">无人机命令列表,无人机Id+任务指令+设备指令+是否使用新的大数据包格式</param>
        public void SendCommands(List<(TaskCommand[], DevCommand[], int, bool)> packList)
        {
            // Wipes the state of any earlier upload without raising an event, then notifies
            // listeners before any clear command is sent.
            StartSendFormation();
            // Each pack sends one clear command and parks its encoded timeline; the timeline
            // itself is sent from SendClearCmdCompleted.
            packList.ForEach(CheckSendFormationCommandInternal);
        }

        /// <summary>
        /// 发送灯光颜色命令
        /// </summary>
        /// <param name="droneId">设备Id</param>
        /// <param name="color">颜色</param>
        public void SendLightCmd(int droneId, Color32 color)
        {
            if (_droneConnectDic.TryGetValue(droneId, out var tcpConnect))
            {
                // Only the red, green and blue channels are sent; SendRGBCmdCompleted reads the
                // colour back from these bytes.
                var cmd = MKLinkPilotUtility.GetCtrlAllRGBCmd(color.r, color.g, color.b);
                if (!SendCommand(tcpConnect, cmd, CommandType.RGBCmd))
                {
                    OnSendRGBCmdCompleted(droneId, color, false);
                }
            }
            else
            {
                Log.Error($"向无人机{droneId}发送灯光命令失败，原因：未找到该无人机设备的连接");
            }
        }

        /// <summary>
        /// 发送读取数据包命令
        /// </summary>
        /// <param name="droneID"></param>
        public void SendReadTaskCmd(int droneID)
        {
            if (_droneConnectDic.TryGetValue(droneID, out var tcpConnect))
            {
                var cmd = MKLinkPilotUtility.GetReadTaskCmd();
                SendCommand(tcpConnect, cmd, CommandType.OtherCmd);
            }
        }

        /// <summary>
        /// 发送写入数据包命令
        /// </summary>
        /// <param name="droneID"></param>
        /// <param name="caseID"></param>
        public void SendWriteTaskCmd(int droneID, string caseID)
        {
            if (_droneConnectDic.TryGetValue(droneID, out var tcpConnect))
            {
                var cmd = MKLinkPilotUtility.GetWriteTaskCmd(caseID);
                SendCommand(tcpConnect, cmd, CommandType.OtherCmd);
            }
        }

        /// <summary>
        /// 发送开启智能功能命令
        /// </summary>
        public void SendOpenAllYawCmd()
        {
            foreach (var keyValue in _droneConnectDic)
            {
                TcpConnect tcpConnect = keyValue.Value;
                byte[] cmd = MKLinkPilotUtility.GetOpenYawCmd();
                SendCommand(tcpConnect, cmd, CommandType.OtherCmd);
            }
        }

        /// <summary>
        /// 发送关闭智能功能命令
        /// </summary>
        public void SendCloseAllYawCmd()
        {
            foreach (var keyValue in _droneConnectDic)
            {
                TcpConnect tcpConnect = keyValue.Value;
                byte[] cmd = MKLinkPilotUtility.GetCloseYawCmd();
                SendCommand(tcpConnect, cmd, CommandType.OtherCmd);
            }
        }

        /// <summary>
        /// 初始化Socket服务器
        /// </summary>
        /// <param name="ipAddress">监听本机ip地址</param>
        private void InitSocket(IPAddress ipAddress)
        {
            // The listen port comes from configuration, and the IP is the one given to the
            // constructor.
            _socketServer = new SocketServer<TcpConnect, MsgPack>(new IPEndPoint(ipAddress, GameEntry.ConstantComponent.PortWifiLocal));
            // A connection is not tied to a drone id here; that happens when it first sends valid
            // formation info.
            _socketServer.OnConnect = tcpConnect =>
            {
                // If the init command cannot be handed off, no handlers are attached, so nothing
                // from this connection ever reaches the queues.
                if (!SendCommand(tcpConnect, _initCommand, CommandType.InitCmd))
                {
                    Log.Error("创建新连接失败，原因：发送起始命令失败！");
                    return;
                }

                // Handlers run on the socket's threads, so they only enqueue; all processing waits
                // for Update.
                tcpConnect.OnReceivedMsg = (connect, data) =>
                {
                    lock (_receivedQue)
                    {
                        _receivedQue.Enqueue(Tuple.Create(connect, data));
                    }
                };
                tcpConnect.OnReceivedMsgFail = (connect, ex) =>
                {
                    lock (_receivedFailQue)
                    {
                        _receivedFailQue.Enqueue(Tuple.Create(connect, ex));
                    }
                };
                // The message pack's index and bytes are copied into the tuple so Update can match
                // the index to a command.
                tcpConnect.OnSendMsgSuccess = (connect, msgPack) =>
                {
                    lock (_sendMsgQue)
                    {
                        _sendMsgQue.Enqueue(Tuple.Create(connect, msgPack.Item1, msgPack.Item2));
                    }
                };
                tcpConnect.OnSendMsgFail = (connect, msgPack, ex) =>
                {
                    lock (_sendMsgFailQue)
                    {
                        _sendMsgFailQue.Enqueue(Tuple.Create(connect, msgPack.Item1, msgPack.Item2, ex));
                    }
                };
                // Queued instead of handled at once, so the dictionaries are only changed from
                // Update.
                tcpConnect.OnDisconnect = connect =>
                {
                    lock (_disconnectQue)
                    {
                        _disconnectQue.Enqueue(connect);
                    }
                };
            };
        }

        /// <summary>
        /// 初始化定时器
        /// </summary>
        private void InitTimer()
        {
            int timerHZ = GameEntry.ConstantComponent.WifiHZ;
            int inr = GameEntry.ConstantComponent.ConnectInr;
            // The connection interval from configuration is passed twice, along with the
            // configured Wifi frequency.
            _connectTimer = new ConnectTimer(timerHZ, inr, inr, TimerType.Foreground);
            // The drone id is dropped only if it is still registered, so a drone already removed
            // by OnDisconnect is not reported a second time.
            _connectTimer.Subscribe(droneId =>
            {
                if (!_droneConnectDic.ContainsKey(droneId))
                {
                    return;
                }

                _droneConnectDic.Remove(droneId);
                OnDisconnected(droneId);
            }, OnSigQuality);
        }

        /// <summary>
        /// 初始化命令
        /// </summary>
        private void InitCommand()
        {
            // Both commands are built once and shared by every connection.
            _initCommand = MKLinkPilotUtility.GetControlStartInfoCmd();
            _clearTasksCommand = MKLinkPilotUtility.GetMissionClearCmd();
        }

        /// <summary>
        /// 发送命令
        /// </summary>
        /// <param name="connect">要发送的TCP连接</param>
        /// <param name="command">命令</param>
        /// <param name="commandType">命令类型</param>
        private bool SendCommand(TcpConnect connect, byte[] command, CommandType commandType)
        {
            try
            {
                // The index is taken and its type recorded before SendMsg, so a completion that is
                // queued at once can still find its type.
                int cmdIndex;
                lock (_sendingCmdTypeDic)
                {
                    cmdIndex = GetCommandIndex();
                    _sendingCmdTypeDic[cmdIndex] = commandType;
                }
                // A send that throws leaves its type entry in _sendingCmdTypeDic, because no
                // outcome arrives to remove it.
                connect.SendMsg(cmdIndex, command);
                return true;
            }
            catch (Exception e)
            {
                // Returning false lets each caller raise its own failure event, since no
                // completion will come from the socket.
                Log.Error($"向连接发送{commandType}类型的命令失败，原因:{e}");
                return false;
            }
        }

        /// <summary>
        /// 收到消息的回调
        /// </summary>
        /// <param name="pack">数据包</param>
        private void OnReceivedMsg(Tuple<TcpConnect, byte[]> pack)
        {
            (TcpConnect connect, byte[] data) = pack;
            // Formation info is checked first, and a packet matched as formation info is never
            // treated as an acknowledgement.
            if (MKLinkPilotUtility.IsFormationInfo(data))
            {
                SetFormationInfo(connect, data);
                return;
            }

            if (MKLinkPilotUtility.IsAckData(data))
            {
                SetAckData(data);
            }
        }

        /// <summary>
        /// 设置无人机编队信息
        /// </summary>
        /// <param name="connect">Tcp连接</param>
        /// <param name="data">数据</param>
        private void SetFormationInfo(TcpConnect connect, byte[] data)
        {
            // On success the pooled object is passed to OnReceived, and the listener then owns it;
            // on failure it goes straight back to the pool.
            var formationInfo = ReferencePool.Acquire<FormationInfo>();
            if (formationInfo.SetFormationInfo(data))
            {
                int droneId = formationInfo.id;
                // The latest connection to report an id wins, so a drone that reconnects is
                // rebound to its new connection.
                _droneConnectDic[droneId] = connect;
                // Every valid report refreshes the drone's liveness in the timer.
                _connectTimer.Receive(droneId);
                OnReceived(formationInfo);
            }
            else
            {
                ReferencePool.Release(formationInfo);
            }
        }

        /// <summary>
        /// 设置命令应答数据
        /// </summary>
        /// <param name="data">数据</param>
        private void SetAckData(byte[] data)
        {
            // Acknowledgements are only checked for a failure flag and logged; they do not change
            // any command state.
            AckData ackData = new AckData();
            ackData.SetAckData(data);

            if (!ackData.ack)
            {
                Log.Error("无人机应答失败，应答消息:" + GameUtility.ConvertToHexString(data));
            }
        }

        /// <summary>
        /// 收到消息发生错误的回调
        /// </summary>
        /// <param name="pack">数据包</param>
        private void OnReceiveMsgFail(Tuple<TcpConnect, Exception> pack)
        {
            Log.Error($"收到消息失败，原因:{pack.Item2}");
        }

        /// <summary>
        /// 发送消息成功的回调
        /// </summary>
        /// <param name="pack">数据包</param>
        private void OnSendMsgSuccess(Tuple<TcpConnect, int, byte[]> pack)
        {
            (TcpConnect tcpConnect, int index, byte[] cmd) = pack;
            // Formation items are checked first; if the index belongs to one, the control command
            // path is skipped.
            if (CheckSendFormationCompleted(tcpConnect, index))
            {
                return;
            }

            // Index values not recorded as control commands, such as those from another upload,
            // fall through and return None.
            CheckSendCommandCompleted(tcpConnect, index, cmd, true);
        }

        /// <summary>
        /// 发送消息失败的回调
        /// </summary>
        /// <param name="pack">数据包</param>
        private void OnSendMsgFail(Tuple<TcpConnect, int, byte[], Exception> pack)
        {
            (TcpConnect tcpConnect, int index, byte[] cmd, Exception ex) = pack;

            // 如果是编队命令发送失败了，弹出错误窗
            if (CheckSendFormationCompleted(tcpConnect, index))
            {
                // A failed formation item still counts as done in CheckSendFormationCompleted, so
                // the upload still finishes and reports Completed.
                Log.Error($"index:{index},发送编队命令:{GameUtility.ConvertToHexString(cmd)} 失败,原因：{ex}！");
                return;
            }

            // 如果是其他命令发送失败，弹出错误窗
            var typ = CheckSendCommandCompleted(tcpConnect, index, cmd, false);
            // typ is None when the index was never recorded, for example after ClearCmd ran.
            Log.Error($"index:{index},发送控制命令:{GameUtility.ConvertToHexString(cmd)} 失败,原因：{ex}！commandType:{typ}");
        }

        /// <summary>
        /// 连接断开时的回调
        /// </summary>
        /// <param name="connect">断开连接的TCP连接</param>
        private void OnDisconnect(TcpConnect connect)
        {
            // -1 serves as "not found"; the ContainsKey check below then skips removal and the
            // event.
            int droneId = -1;
            // Only the first drone id bound to this connection is removed, if several map to it.
            foreach (var keyValue in _droneConnectDic.Where(keyValue => keyValue.Value == connect))
            {
                droneId = keyValue.Key;
                break;
            }

            // If the timer already removed the drone, no second OnDisconnected is raised.
            if (_droneConnectDic.ContainsKey(droneId))
            {
                _droneConnectDic.Remove(droneId);
                OnDisconnected(droneId);
            }

            // Handlers are detached so that late callbacks from this connection stop reaching the
            // queues.
            RemoveAllEvents(connect);
            // Any upload parked or still running on this connection is dropped, so the overall
            // upload can still finish.
            ClearSendingFormationCommand(connect);
        }

        /// <summary>
        /// 检查发送编队信息是否发送完成
        /// </summary>
        /// <remarks>
        /// true,已校验;false:命令类型不对
        /// </remarks>
        /// <param name="tcpConnect">tcp连接</param>
        /// <param name="index">index</param>
        /// <returns></returns>
        private bool CheckSendFormationCompleted(TcpConnect tcpConnect, int index)
        {
            // Returns false so the caller treats the index as a control command; true means the
            // index was a formation item and has been consumed.
            if (!_sendingFormationCmd)
            {
                return false;
            }

            if (!_sendingFormationCmdDic.TryGetValue(tcpConnect, out var connectCommand))
            {
                return false;
            }

            // An index not in this connection's list, such as its clear command, is not a
            // formation item.
            if (!connectCommand.Contains(index))
            {
                return false;
            }

            // Each item index is removed once, whatever the outcome, and an emptied list drops its
            // connection.
            connectCommand.Remove(index);
            if (connectCommand.Count == 0)
            {
                _sendingFormationCmdDic.Remove(tcpConnect);
            }

            // Completion is raised when no connection has outstanding items, for example when two
            // drones with 5 items each have had all 10 indexes confirmed.
            if (_sendingFormationCmdDic.Count == 0)
            {
                SendFormationCompleted();
            }

            return true;
        }

        /// <summary>
        /// 检查发送控制命令是否完成
        /// </summary>
        /// <param name="tcpConnect">tcp连接</param>
        /// <param name="index">index</param>
        /// <param name="cmd">命令</param>
        /// <param name="success">是否成功</param>
        private CommandType CheckSendCommandCompleted(TcpConnect tcpConnect, int index, byte[] cmd, bool success)
        {
            // Each index is handled once and then removed, so a repeated outcome for the same
            // index returns None.
            CommandType cmdType;
            bool found;
            lock (_sendingCmdTypeDic)
            {
                found = _sendingCmdTypeDic.TryGetValue(index, out cmdType);
            }

            if (found)
            {
                switch (cmdType)
                {
                    case CommandType.ClearCmd:
                        SendClearCmdCompleted(tcpConnect, success);
                        break;
                    case CommandType.StartTaskCmd:
                        SendStartTaskCmdCompleted(tcpConnect, success);
                        break;
                    case CommandType.LandCmd:
                        SendLandTaskCmdCompleted(tcpConnect, success);
                        break;
                    case CommandType.RGBCmd:
                        SendRGBCmdCompleted(tcpConnect, cmd, success);
                        break;
                }

                // Init and other command types are only removed from the map here and raise no
                // event.
                lock (_sendingCmdTypeDic)
                {
                    _sendingCmdTypeDic.Remove(index);
                }

                return cmdType;
            }

            return CommandType.None;
        }

        /// <summary>
        /// 编队分发完成时调用
        /// </summary>
        private void SendFormationCompleted()
        {
            // The flag is cleared before the events, so a handler that starts a new upload begins
            // from a clean state.
            _sendingFormationCmd = false;
            OnSendFrmCompleted(SendFrmStatus.Completed);
            StartCheck();
        }

        /// <summary>
        /// 发送清空命令完成的回调
        /// </summary>
        /// <param name="tcpConnect">TCP连接</param>
        /// <param name="success">发送是否成功</param>
        private void SendClearCmdCompleted(TcpConnect tcpConnect, bool success)
        {
            // A connection with no registered drone id cannot be reported, so any parked timeline
            // for it is left untouched.
            if (!_droneConnectDic.Values.Contains(tcpConnect))
            {
                Log.Error("发送清空命令完成时调用,未找到对应的无人机设备");
                return;
            }

            // Contains was checked above, so this lookup always finds a pair.
            var keyValuePair = _droneConnectDic.FirstOrDefault(keyValue => keyValue.Value == tcpConnect);
            int droneId = keyValuePair.Key;
            OnSendClearCmdCompleted(droneId, success);

            // The clear outcome is reported before looking for a parked timeline, so a clear with
            // nothing parked still raises its event.
            if (!_waitingSendFormationCmdDic.TryGetValue(tcpConnect, out var tuple))
            {
                Log.Error("没有找到等待发送的编队信息");
                return;
            }

            (List<byte[]> formationCommand, ushort sum, ushort checksum) = tuple;

            // Only a successful clear releases the timeline; the entry is removed either way, so a
            // failed drone stays out of the upload.
            if (success)
            {
                if (!_sendingFormationCmd)
                {
                    _sendingFormationCmd = true;
                }

                // Item indexes are recorded before their sends, so CheckSendFormationCompleted can
                // match each of their outcomes.
                SendFormationCommandInternal(tcpConnect, formationCommand);
                // The sum and checksum from GetTuple are reported once the items have been handed
                // off.
                OnAddChecksum(droneId, sum, checksum);
            }
            else
            {
                Log.Error($"向无人机{droneId}发送清空命令失败，无法发送编队命令");
            }

            _waitingSendFormationCmdDic.Remove(tcpConnect);
        }

        /// <summary>
        /// 发送开始执行任务命令完成的回调
        /// </summary>
        /// <param name="tcpConnect">TCP连接</param>
        /// <param name="success">发送是否成功</param>
        private void SendStartTaskCmdCompleted(TcpConnect tcpConnect, bool success)
        {
            if (_droneConnectDic.Values.Contains(tcpConnect))
            {
                int droneId = _droneConnectDic.FirstOrDefault((keyValue => keyValue.Value == tcpConnect)).Key;
                OnSendStartTaskCmdCompleted(droneId, success);
            }
            else
            {
                Log.Error("发送开始执行任务命令完成时调用，未找到对应的无人机设备");
            }
        }

        /// <summary>
        /// 发送落地命令完成的回调
        /// </summary>
        /// <param name="tcpConnect">TCP连接</param>
        /// <param name="success">发送是否成功</param>
        private void SendLandTaskCmdCompleted(TcpConnect tcpConnect, bool success)
        {
            if (_droneConnectDic.Values.Contains(tcpConnect))
            {
                int droneId = _droneConnectDic.FirstOrDefault((keyValue => keyValue.Value == tcpConnect)).Key;
                OnSendLandTaskCmdCompleted(droneId, success);
            }
            else
            {
                Log.Error("发送降落命令完成时调用,未找到对应的无人机设备");
            }
        }

        /// <summary>
        /// 发送灯光颜色命令完成的回调
        /// </summary>
        /// <param name="tcpConnect">TCP连接</param>
        /// <param name="cmd">命令</param>
        /// <param name="success">发送是否成功</param>
        private void SendRGBCmdCompleted(TcpConnect tcpConnect, byte[] cmd, bool success)
        {
            // When the bytes cannot be read as a colour, the error is logged and white with full
            // alpha is reported instead.
            var color = MKLinkPilotUtility.GetRGBColor32(cmd);
            if (color == null)
            {
                Log.Error($"解析cmd为rgb值错误，cmd:{GameUtility.ConvertToHexString(cmd)}");
            }
            if (_droneConnectDic.Values.Contains(tcpConnect))
            {
                int droneId = _droneConnectDic.FirstOrDefault((keyValue => keyValue.Value == tcpConnect)).Key;
                OnSendRGBCmdCompleted(droneId, color ?? new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue), success);
            }
            else
            {
                Log.Error("发送灯光颜色命令完成的回调,未找到对应的无人机设备");
            }
        }

        /// <summary>
        /// 发送已拼好的编队数据
        /// </summary>
        /// <param name="connect">TCP连接</param>
        /// <param name="command">编队数据</param>
        private void SendFormationCommandInternal(TcpConnect connect, List<byte[]> command)
        {
            // One fresh index per item, in list order, so each outcome can be matched against the
            // recorded list.
            List<Tuple<int, byte[]>> msgPacks = new List<Tuple<int, byte[]>>();
            List<int> indexes = new List<int>();
            command.ForEach(cmd =>
            {
                int index = GetCommandIndex();
                indexes.Add(index);
                msgPacks.Add(Tuple.Create(index, cmd));
            });

            // This replaces any earlier list for the connection, so only indexes from this batch
            // are tracked.
            _sendingFormationCmdDic[connect] = indexes;
            // The whole batch goes in a single call, and each item then reports its own outcome.
            connect.SendMsg(msgPacks);
        }

        /// <summary>
        /// 获取命令的Index
        /// </summary>
        /// <returns></returns>
        private int GetCommandIndex()
        {
            // Pre-increment, so the first index is 1 and 0 is never used.
            lock (_sendingCmdTypeDic)
            {
                return ++_cmdIndex;
            }
        }

        /// <summary>
        /// 取消TCP连接的所有事件监听
        /// </summary>
        /// <param name="connect">TCP连接</param>
        private void RemoveAllEvents(TcpConnect connect)
        {
            // Cleared so that the connection holds no references back into this object.
            connect.OnReceivedMsg = null;
            connect.OnReceivedMsgFail = null;
            connect.OnSendMsgSuccess = null;
            connect.OnSendMsgFail = null;
            connect.OnDisconnect = null;
        }

        /// <summary>
        /// 清除等待发送和正在发送的命令
        /// </summary>
        /// <param name="connect"></param>
        private void ClearSendingFormationCommand(TcpConnect connect)
        {
            // A drone dropped while its clear is still pending removes its parked timeline. If
            // that was the last one and nothing has started sending, the upload is reported as
            // Fail.
            if (_waitingSendFormationCmdDic.ContainsKey(connect))
            {
                _waitingSendFormationCmdDic.Remove(connect);

                if (!_sendingFormationCmd && _waitingSendFormationCmdDic.Count == 0)
                {
                    OnSendFrmCompleted(SendFrmStatus.Fail);
                }
            }

            // If items were already sending, dropping this connection may leave none outstanding,
            // and the upload then completes normally.
            if (_sendingFormationCmd && _sendingFormationCmdDic.Remove(connect, out _) && _sendingFormationCmdDic.Count == 0)
            {
                SendFormationCompleted();
            }
        }

        /// <summary>
        /// 清除Socket服务器
        /// </summary>
        private void ClearSocket()
        {
            // Handlers are detached only from connections bound to a drone id; connections that
            // never sent formation info keep theirs.
            _socketServer.Close();
            _socketServer.OnConnect = null;
            _droneConnectDic.Values.ToList().ForEach(RemoveAllEvents);
            _droneConnectDic.Clear();
        }

        /// <summary>
        /// 清除数据队列
        /// </summary>
        private void ClearQueue()
        {
            // Each queue is cleared under its own lock, matching how the network callbacks
            // enqueue.
            lock (_receivedQue)
            {
                _receivedQue.Clear();
            }

            lock (_receivedFailQue)
            {
                _receivedFailQue.Clear();
            }

            lock (_sendMsgQue)
            {
                _sendMsgQue.Clear();
            }

            lock (_sendMsgFailQue)
            {
                _sendMsgFailQue.Clear();
            }

            lock (_disconnectQue)
            {
                _disconnectQue.Clear();
            }
        }

        /// <summary>
        /// 清除命令队列
        /// </summary>
        private void ClearCmd()
        {
            // Pending send outcomes are forgotten, so outcomes that arrive later find no type and
            // no formation index.
            _sendingFormationCmd = false;
            _sendingFormationCmdDic.Clear();
            _waitingSendFormationCmdDic.Clear();
            lock (_sendingCmdTypeDic)
            {
                _sendingCmdTypeDic.Clear();
            }
        }

        /// <summary>
        /// 清除定时器
        /// </summary>
        private void ClearTimer()
        {
            // Unsubscribing first stops the removal callback from firing while the timer is
            // deregistered.
            _connectTimer.Unsubscribe();
            _connectTimer.DeregisterTimer();
        }

        /// <summary>
        /// 开始发送编队信息
        /// </summary>
        private void StartSendFormation()
        {
            // The flag stays false until the first clear is confirmed, so control outcomes are not
            // checked against stale formation indexes.
            _sendingFormationCmd = false;
            _waitingSendFormationCmdDic.Clear();
            _sendingFormationCmdDic.Clear();

            // The only event invoked with a null check, so it may be left unset.
            OnStartSendFormation?.Invoke();
        }

        /// <summary>
        /// 检查发送编队信息
        /// </summary>
        /// <param name="pack">数据包(无人机Id,任务指令,设备指令)</param>
        private void CheckSendFormationCommandInternal((TaskCommand[], DevCommand[], int, bool) pack)
        {
            (var taskCommands, var devCommands, int droneId, bool useNewDataFormat) = pack;

            //连着发有可能会收不到
            if (_droneConnectDic.TryGetValue(droneId, out var tcpConnect))
            {
                // The clear is sent before the timeline is parked; its outcome is only acted on
                // from the queues in Update.
                if (!SendCommand(tcpConnect, _clearTasksCommand, CommandType.ClearCmd))
                {
                    OnSendClearCmdCompleted(droneId, false);
                    Log.Error($"向设备{droneId}发送清空命令失败");
                    return;
                }

                // A second pack for the same connection still sends a clear, but the first parked
                // timeline is kept.
                if (_waitingSendFormationCmdDic.ContainsKey(tcpConnect))
                {
                    Log.Error($"向设备{droneId}发送编队命令失败，原因：已经存在等待发送的编队命令");
                    return;
                }

                // The timeline is encoded now, when parked, so its sum and checksum are fixed when
                // the clear completes.
                _waitingSendFormationCmdDic[tcpConnect] = GetTuple(taskCommands, devCommands, droneId, useNewDataFormat);
                return;
            }

            // Drones not yet registered are skipped with only a log; they do not count toward
            // completion.
            Log.Error($"无人机设备:{droneId}未连接,无法发送任务!");
        }

        /// <summary>
        /// 获取编组分发信息
        /// </summary>
        /// <param name="taskCommands">任务指令</param>
        /// <param name="devCommands">设备指令</param>
        /// <param name="droneId">无人机Id</param>
        /// <param name="useNewTaskItem">使用新的大包格式</param>
        /// <returns>(编组分发信息,累加和,校验和)</returns>
        private Tuple<List<byte[]>, ushort, ushort> GetTuple(TaskCommand[] taskCommands, DevCommand[] devCommands, int droneId, bool useNewTaskItem)
        {
            // Sum of the task type bytes of the items actually sent; as a ushort it wraps past
            // 65535.
            ushort sum = 0;
            // total is the item count written into every item, and currentIndex numbers items
            // from 1.
            int total = taskCommands.Length + devCommands.Length;
            int currentIndex = 1;
            var formationCommand = new List<byte[]>();
            //大包格式需要对RGB包中的数量做一个剪裁
            if (useNewTaskItem)
            {
                // In the new format, a colour item directly followed by a gradient is merged into
                // that gradient. Example: 3 tasks plus dev [IntDev, RGBGradient, IntDev] gives 6,
                // minus 1, so 5.
                for (int i = 0; i < devCommands.Length; i++)
                {
                    if (devCommands[i].taskData is IntDevData && i < (devCommands.Length - 1) &&
                        devCommands[i + 1].taskType == TaskType.RGBGradient)
                    {
                        total--;
                    }
                }
            }

            foreach (var cmd in taskCommands)
            {
                // Every task command adds its type to the sum, whatever the format.
                sum += (byte)cmd.taskType;

                // MissionTaskItem包长12
                if (!useNewTaskItem)
                {
                    // The old format carries 12 data bytes per item; 18-byte data is cut down to
                    // its first 12.
                    var cmdData = cmd.taskData.data;
                    // 移动指令最后六位没用
                    if (cmdData.Length == 18)
                    {
                        var tmp = new byte[12];
                        Array.Copy(cmdData, tmp, tmp.Length);
                        cmdData = tmp;
                    }
                    formationCommand.Add(MKLinkPilotUtility.GetMissionTaskItemCmd(total, currentIndex++, cmd.time, (byte)cmd.taskType,
                        cmdData));
                }
                else
                {
                    // The new format carries 18 data bytes; 12-byte data is copied into a zeroed
                    // 18-byte array.
                    byte[] arr = cmd.taskData.data;
                    if (arr.Length == 12)
                    {
                        byte[] newArr = new byte[18];
                        Array.Copy(arr, newArr, arr.Length);
                        arr = newArr;
                    }
                    formationCommand.Add(MKLinkPilotUtility.GetMissionNewTaskItemCmd(droneId, total, currentIndex++, cmd.time,
                        (byte)cmd.taskType, arr));
                }
            }

            for (int i = 0; i < devCommands.Length; i++)
            {
                var devCmd = devCommands[i];
                var cmdData = devCmd.taskData.data;
                if (!useNewTaskItem)
                {
                    // In the old format every dev command is sent and summed, using only its first
                    // three data bytes.
                    sum += (byte)devCmd.taskType;
                    formationCommand.Add(MKLinkPilotUtility.GetMissionIntDevTaskItemCmd(total, currentIndex++, devCmd.time, cmdData[0],
                        cmdData[1], cmdData[2]));
                }
                else
                {
                    //大数据包格式下要合并编组和光效
                    var devData = devCmd.taskData;
                    // A colour item followed by a gradient is skipped and adds nothing to the sum,
                    // matching the reduced total.
                    if (devData is IntDevData)
                    {
                        if (i + 1 < devCommands.Length && devCommands[i + 1].taskType == TaskType.RGBGradient)
                        {
                            continue;
                        }

                        sum += (byte)devCmd.taskType;
                        formationCommand.Add(MKLinkPilotUtility.GetMissionIntDevNewTaskItemCmd(droneId, total, currentIndex++, devCmd.time,
                            cmdData[0], cmdData[1], cmdData[2]));
                    }
                    else if (devData is RGBGradientData rgbGradientData)
                    {
                        // Gradients are only handled in the new format; the old branch sends every
                        // dev item as three bytes.
                        sum += (byte)devCmd.taskType;

                        //获取用来插值的颜色
                        var startTimeSpan = i == 0 ? 0 : devCommands[i - 1].time;
                        // Interpolation base colour: the previous plain colour, the end colour of
                        // the previous gradient, or black when this is the first dev command.
                        byte endR = 0, endG = 0, endB = 0;
                        if (i > 0)
                        {
                            if (devCommands[i - 1].taskData is IntDevData intDevData)
                            {
                                endR = intDevData.r;
                                endG = intDevData.g;
                                endB = intDevData.b;
                            }
                            else if (devCommands[i - 1].taskData is RGBGradientData rgbGradientDevData)
                            {
                                // The previous gradient's end colour is worked out over its own
                                // span, from the time of the command two back, or 0, to this
                                // item's start.
                                int lastLastTime = 0;
                                if (i > 1)
                                {
                                    lastLastTime = devCommands[i - 2].time;
                                }

                                (endR, endG, endB) = DataUtility.GetRGBGradientEndColor(rgbGradientDevData, lastLastTime, startTimeSpan);
                            }
                        }

                        // The gradient spans from the previous dev command's time to this
                        // command's time; the item is stamped with the start time, not
                        // devCmd.time.
                        cmdData = DataUtility.GetRGBGradientData(rgbGradientData, startTimeSpan, devCmd.time, endR, endG, endB);
                        formationCommand.Add(MKLinkPilotUtility.GetMissionNewTaskItemCmd(droneId, total, currentIndex++, startTimeSpan,
                            (byte)devCmd.taskType, cmdData));
                    }
                }
            }

            // Both CRC16 variants come from the full command arrays, not from the encoded items,
            // so skipped colour items still count.
            var crc16CheckCodeTuple = MKLinkPilotUtility.GetCrc16CheckCodeTuple(taskCommands, devCommands);
            var checkSumOld = crc16CheckCodeTuple.Item1;
            var checkSumNew = crc16CheckCodeTuple.Item2;
            // Item1 goes with the old format and Item2 with the new, and the choice follows the
            // same flag that picked the encoding.
            var checkSum = useNewTaskItem ? checkSumNew : checkSumOld;
            return Tuple.Create(formationCommand, sum, checkSum);
        }
    }
}
