/*
 * Sends UDP traffic from a local interface address to one target endpoint, driven by three timers
 * whose ticks hand payloads to the send methods below. The constructor builds both endpoints, then
 * the timers, then the socket. Start binds the socket before registering the timers, and Close
 * tears both down. Send outcomes reported by UdpBroadcast are queued under locks and consumed only
 * when Update runs, so their handling happens on whichever thread calls Update.
 */
using System;
using System.Collections.Generic;
using System.Net;
using SyriLia.Commun;

namespace SolraDor
{
    public class WifiUdpSocket
    {
        /// <summary>
        /// Local endpoint the socket binds to; its address is also given to the IP timer, so it
        /// must be set before InitTimer runs.
        /// </summary>
        private readonly IPEndPoint _bindEndPoint;
        /// <summary>
        /// Destination for every send, using the address that GameUtility.GetBroadcastIP derives
        /// from the bind address.
        /// </summary>
        private readonly IPEndPoint _remoteEndPoint;

        /// <summary>
        /// Each queue is locked both where the UdpBroadcast callbacks fill it and where Update
        /// drains it.
        /// </summary>
        private readonly Queue<Tuple<byte[], Exception>> _sendFailQue;
        private readonly Queue<byte[]> _sendSuccessQue;
        private UdpBroadcast _udpBroadcast;

        private SendIPTimer _sendIPTimer;
        private SendWifiHeartTimer _sendWifiHeartTimer;
        private TimeSynTimer _timeSynTimer;

        /// <summary>
        /// Reads the time-sync timer's counter; that timer is created in the constructor, so the
        /// field is never null here.
        /// </summary>
        public uint TimeCount
        {
            get { return _timeSynTimer.TimeCount; }
        }

        public WifiUdpSocket(IPAddress ipAddress)
        {
            _bindEndPoint = new IPEndPoint(ipAddress, GameEntry.ConstantComponent.PortWifiLocal);
            _remoteEndPoint = new IPEndPoint(GameUtility.GetBroadcastIP(ipAddress), GameEntry.ConstantComponent.PortWifiTarget);

            _sendFailQue = new Queue<Tuple<byte[], Exception>>();
            _sendSuccessQue = new Queue<byte[]>();

            InitTimer();
            InitSocket();
        }

        /// <summary>
        /// Each queue is drained completely while its lock is held, so callbacks that fire during a
        /// drain wait on the lock and are handled on the next call.
        /// </summary>
        public void Update()
        {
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

        /// <summary>
        /// The socket is bound first so it is already started when any timer ticks.
        /// </summary>
        public void Start()
        {
            _udpBroadcast.Start(_bindEndPoint);
            _sendIPTimer.RegisterTimer();
            _sendWifiHeartTimer.RegisterTimer();
            _timeSynTimer.RegisterTimer();
        }

        public void Stop()
        {           
            Close();
        }

        /// <summary>
        /// Stop and Close do the same work: socket first, then timers.
        /// </summary>
        public void Close()
        {
            ClearSocket();
            ClearTimer();
        }

        private void InitTimer()
        {
            var interval = GameEntry.ConstantComponent.SendIPInr;
            _sendIPTimer = new SendIPTimer(_bindEndPoint.Address, interval, 0, TimerType.Background);
            _sendIPTimer.Subscribe(OnSendIP);

            interval = GameEntry.ConstantComponent.SendWifiHeartInr;
            _sendWifiHeartTimer = new SendWifiHeartTimer(interval, 0, TimerType.Background);
            _sendWifiHeartTimer.Subscribe(OnSendHeart);

            interval = GameEntry.ConstantComponent.TimeSynInr;
            // Unlike the other two timers, this one is Foreground and passes a counter rather than
            // a ready-made payload.
            _timeSynTimer = new TimeSynTimer(interval, 0, TimerType.Foreground);
            _timeSynTimer.Subscribe(OnSendTimeSyn);
        }

        private void InitSocket()
        {
            _udpBroadcast = new UdpBroadcast()
            {
                OnSendFail = (byte[] data, Exception ex) =>
                {
                    lock (_sendFailQue)
                    {
                        _sendFailQue.Enqueue(Tuple.Create(data, ex));
                    }
                },
                OnSendSuccess = (byte[] data) =>
                {
                    lock (_sendSuccessQue)
                    {
                        _sendSuccessQue.Enqueue(data);
                    }
                }             
            };
        }

        private void OnSendIP(byte[] ipBuff)
        {
            _udpBroadcast.SendMsg(_remoteEndPoint, ipBuff);
        }

        private void OnSendHeart(byte[] data)
        {
            _udpBroadcast.SendMsg(_remoteEndPoint, data);
        }

        /// <summary>
        /// The counter is turned into a command by MKLinkPilotUtility before sending.
        /// </summary>
        private void OnSendTimeSyn(uint timeCount)
        {
            _udpBroadcast.SendMsg(_remoteEndPoint, MKLinkPilotUtility.GetControlTimeSynCmd(timeCount));
        }

        private void ClearTimer()
        {
            _sendIPTimer.Unsubscribe();
            _sendIPTimer.DeregisterTimer();

            _sendWifiHeartTimer.Unsubscribe();
            _sendWifiHeartTimer.DeregisterTimer();

            _timeSynTimer.Unsubscribe();
            _timeSynTimer.DeregisterTimer();
        }

        private void ClearSocket()
        {
            _udpBroadcast.Close();
            // Dropping the callbacks after closing detaches this object's queues from the socket.
            _udpBroadcast.OnSendFail = null;
            _udpBroadcast.OnSendSuccess = null;
        }

        private void OnSendFail(Tuple<byte[], Exception> result)
        {
        }

        private void OnSendSuccess(byte[] data)
        {
        }
    }
}
