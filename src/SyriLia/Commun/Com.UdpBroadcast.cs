/*
 * Sends UDP datagrams, broadcasts included, from one bound socket. Start creates and binds the
 * socket once. SendMsg either starts a send on the single shared SocketAsyncEventArgs or queues
 * the message, and each completion reports through OnSendSuccess or OnSendFail before starting the
 * next queued message. Close shuts the socket down, closes it, then empties the queue and disposes
 * the send arguments. Start must come before SendMsg, because sending uses the socket it creates.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SyriLia.Commun
{
    /// <summary>
    /// Udp 广播
    /// </summary>
    public class UdpBroadcast
    {
        private Socket _socket;

        private SocketAsyncEventArgs _sendAsyncEventArgs;
        private readonly Queue<Tuple<IPEndPoint, Byte[]>> _sendQueue;
        /// <summary>
        /// The send flag is volatile because it is written from completion threads as well as from
        /// callers.
        /// </summary>
        private volatile bool _sending;
        private volatile bool _terminated;

        /// <summary>
        /// Both callbacks receive the message's data array; it is null when the completed arguments
        /// carry no matching token.
        /// </summary>
        public Action<byte[], Exception> OnSendFail;
        public Action<byte[]> OnSendSuccess;

        public UdpBroadcast()
        {
            _sendAsyncEventArgs = new SocketAsyncEventArgs();
            _sendAsyncEventArgs.Completed += SendAsyncCompleted;
            _sendQueue = new Queue<Tuple<IPEndPoint, byte[]>>();
        }

        public void Start(IPEndPoint ipEndPoint)
        {
            if (_socket != null)
            {
                return;
            }

            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // Without the broadcast option, sending to a broadcast address fails.
            _socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
            // Binding fixes the local address and port that datagrams are sent from.
            _socket.Bind(ipEndPoint);
        }

        public void Close()
        {
            DisconnectInternal();
        }

        public void SendMsg(IPEndPoint remote, byte[] data)
        {
            SendMsgInternal(remote, data);
        }

        private void SendMsgInternal(IPEndPoint remote, byte[] data)
        {
            lock (_sendQueue)
            {
                if (_terminated)
                {
                    throw new InvalidOperationException("当前Udp socket已经被关闭.");
                }

                var pack = Tuple.Create(remote, data);
                // Sent at once when idle; otherwise queued behind the send in flight.
                if (!_sending)
                {
                    _sending = BeginSendAsync(pack);
                }
                else
                {
                    _sendQueue.Enqueue(pack);
                }
            }
        }

        private Boolean BeginSendAsync(Tuple<IPEndPoint, Byte[]> msgPack)
        {
            lock (_sendAsyncEventArgs)
            {
                Boolean pending = true;

                try
                {
                    var buff = msgPack.Item2;
                    _sendAsyncEventArgs.SetBuffer(buff, 0, buff.Length);
                    // Each message carries its own destination, so unicast and broadcast sends can
                    // share one queue.
                    _sendAsyncEventArgs.RemoteEndPoint = msgPack.Item1;
                    _sendAsyncEventArgs.UserToken = msgPack;

                    pending = _socket.SendToAsync(_sendAsyncEventArgs);
                }
                catch (Exception ex)
                {
                    // An exception is reported here, and the queued completion moves on to the next
                    // message.
                    OnSendFail?.Invoke(msgPack.Item2, ex);
                    pending = false;
                }
                finally
                {
                    if (!pending)
                    {
                        ThreadPool.QueueUserWorkItem(_ => SendAsyncCompleted(_socket, _sendAsyncEventArgs));
                    }
                }

                // The send stays in flight until its completion, queued or not, has run.
                return true;
            }
        }

        private void SendAsyncCompleted(Object sender, SocketAsyncEventArgs e)
        {
            // Close frees the arguments: a completion queued after it has none and ends here.
            if (e is null)
            {
                return;
            }

            Tuple<IPEndPoint, Byte[]> msgPack;
            msgPack = e.UserToken as Tuple<IPEndPoint, Byte[]>;

            // Any SocketError other than Success becomes a SocketException carrying that error
            // code.
            if (e.SocketError != SocketError.Success)
            {
                OnSendFail?.Invoke(msgPack?.Item2, new SocketException((Int32)e.SocketError));
            }
            else
            {
                OnSendSuccess?.Invoke(msgPack?.Item2);
            }

            // Cleared after the callbacks, then the oldest queued message is sent, so the queue
            // drains one message per completion.
            lock (_sendQueue)
            {
                _sending = false;
                if (!_sending && _sendQueue.Count > 0)
                {
                    msgPack = _sendQueue.Dequeue();
                    _sending = BeginSendAsync(msgPack);
                }
            }
        }

        private void DisconnectInternal()
        {
            if (_socket is null)
            {
                return;
            }

            // Fresh arguments are made for each disconnect and are disposed by
            // DisconnectAsyncCompleted.
            var disconnectAsyncEventArgs = new SocketAsyncEventArgs();
            disconnectAsyncEventArgs.Completed += DisconnectAsyncCompleted;

            var pending = true;

            try
            {
                _socket.Shutdown(SocketShutdown.Both);
                pending = _socket.DisconnectAsync(disconnectAsyncEventArgs);
            }
            catch
            {
                // A throwing Shutdown or DisconnectAsync still reaches the completion handler, so
                // the socket is closed and the queue freed.
                ThreadPool.QueueUserWorkItem(_ => DisconnectAsyncCompleted(_socket, disconnectAsyncEventArgs));
                return;
            }

            if (!pending)
            {
                ThreadPool.QueueUserWorkItem(_ => DisconnectAsyncCompleted(_socket, disconnectAsyncEventArgs));
            }
        }

        private void DisconnectAsyncCompleted(object sender, SocketAsyncEventArgs e)
        {
            try
            {
                _socket.Close();
            }
            finally
            {
                e.Completed -= DisconnectAsyncCompleted;
                e.Dispose();
                // Runs after the close even if Close threw, so waiting messages are dropped
                // without being sent.
                FreeSendQueue();
            }
        }

        private void FreeSendQueue()
        {
            lock (_sendQueue)
            {
                _sendQueue.Clear();
                _sending = false;
                FreeSend();
            }
        }

        private void FreeSend()
        {
            // Returns at once when the arguments were already released, so a second free does
            // nothing.
            if (_sendAsyncEventArgs is null)
            {
                return;
            }

            _sendAsyncEventArgs.Completed -= SendAsyncCompleted;
            _sendAsyncEventArgs.Dispose();
            _sendAsyncEventArgs = null;
        }
    }
}
