/*
 * Runs a receive loop and a serialised send queue over one connected socket. Init stores the
 * socket and starts reading a fixed-size head into a fresh TMsgPack, then a body whose length that
 * head decides. It hands head plus body to OnReceived, resets the packet and waits for the next
 * head. Any exception or zero-byte read closes the socket through Clear, then calls OnDisconnected
 * and OnReceivedFail. Sends share one SocketAsyncEventArgs, so later messages wait in _sendQueue
 * and each completion starts the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using JetBrains.Annotations;

namespace SyriLia.Commun
{
    /// <summary>
    /// 连接基类
    /// </summary>
    public abstract class Connect<TMsgPack>
      where TMsgPack : MsgPack, new()
    {
        public const Int32 socketBufferSize = 4096;

        protected Socket _socket;
        /// <summary>
        /// Combined delegate that Clear runs before the socket is closed.
        /// </summary>
        protected Action _disconnectCallback;

        protected readonly SocketAsyncEventArgs _sendAsyncEventArgs;
        /// <summary>
        /// Holds messages waiting behind the send in flight; it is also the lock object for queue
        /// changes.
        /// </summary>
        protected readonly Queue<Tuple<Int32, Byte[]>> _sendQueue;
        /// <summary>
        /// True from BeginSendAsync until the completion of its send has run.
        /// </summary>
        protected Boolean _sending;

        protected Connect()
        {
            _sendQueue = new Queue<Tuple<Int32, Byte[]>>();
            _sendAsyncEventArgs = new SocketAsyncEventArgs();
            _sendAsyncEventArgs.Completed += SendAsyncCompleted;
        }

        /// <summary>
        /// 初始化soket
        /// </summary>
        /// <param name="socket">已连接套接字</param>
        /// <param name="disconnectCallback">套接字断开连接时回调</param>
        public void Init(Socket socket, Action disconnectCallback)
        {
            _socket = socket;
            // Callbacks are added with +=, so calling Init twice keeps both, and both run on
            // disconnect.
            _disconnectCallback += disconnectCallback;
            // Receiving starts at once, so the socket must already be connected when Init is
            // called.
            BeginReceiveAsync();
        }

        public void SendMsg(Int32 index, Byte[] buff)
        {
            SendMsgInternal(Tuple.Create(index, buff));
        }

        public void SendMsg([NotNull] List<Tuple<Int32, Byte[]>> msgPackages)
        {
            SendMsgInternal(msgPackages);
        }

        protected abstract void OnReceived(Byte[] msg);

        protected abstract void OnReceivedFail(Exception ex);

        protected abstract void OnSendSuccess(Tuple<Int32, Byte[]> msgPack);

        protected abstract void OnSendFail(Tuple<Int32, Byte[]> msgPack, Exception ex);

        protected abstract void OnDisconnected();

        private void BeginReceiveAsync()
        {
            try
            {
                var receive = new TMsgPack();
                // One packet is created per connection and reused for every message; the head is
                // always read first, into headBuff.
                _socket.BeginReceive(receive.headBuff, 0, receive.headLen, SocketFlags.None, ReceiveHeadAsync, receive);
            }
            catch (Exception ex)
            {
                // Clear runs first, so the socket is closed and the owner's disconnect callback
                // has run before the subclass is told.
                Clear();
                OnDisconnected();
                OnReceivedFail(ex);
            }
        }

        private void ReceiveHeadAsync(IAsyncResult ar)
        {
            try
            {
                if (!IsSocketConnected(_socket))
                {
                    Clear();
                    OnDisconnected();
                    OnReceivedFail(new Exception("Socket客户端断开连接"));
                    return;
                }

                var receive = (TMsgPack)ar.AsyncState;
                // A receive may return fewer bytes than asked for: with a 5-byte head, a first
                // read of 3 sets headIndex to 3, and the next request asks for 2 bytes at offset
                // 3.
                int count = _socket.EndReceive(ar);
                if (count > 0)
                {
                    receive.headIndex += count;
                    if (receive.headIndex < receive.headLen)
                    {
                        //未接收完数据
                        _socket.BeginReceive(receive.headBuff, receive.headIndex, receive.headLen - receive.headIndex,
                            SocketFlags.None, ReceiveHeadAsync, receive);
                    }
                    else
                    {
                        //接收完数据,开始接收body
                        receive.InitBodyBuff();
                        // The body buffer was just sized from the head, so the body read starts at
                        // offset 0 and asks for its full length.
                        _socket.BeginReceive(receive.bodyBuff, 0, receive.bodyLen, SocketFlags.None, ReceiveBodyAsync,
                            receive);
                    }
                }
                else
                {
                    // EndReceive returning 0 means the peer closed the connection, which is
                    // handled like any other failure.
                    Clear();
                    OnDisconnected();
                    OnReceivedFail(new Exception("Socket客户端断开连接"));
                }
            }
            catch (Exception ex)
            {
                Clear();
                OnDisconnected();
                OnReceivedFail(ex);
            }
        }

        private void ReceiveBodyAsync(IAsyncResult ar)
        {
            try
            {
                if (!IsSocketConnected(_socket))
                {
                    Clear();
                    OnDisconnected();
                    OnReceivedFail(new Exception("Socket客户端断开连接"));
                    return;
                }

                var receive = (TMsgPack)ar.AsyncState;
                int count = _socket.EndReceive(ar);
                if (count > 0)
                {
                    receive.bodyIndex += count;
                    if (receive.bodyIndex < receive.bodyLen)
                    {
                        _socket.BeginReceive(receive.bodyBuff, receive.bodyIndex, receive.bodyLen - receive.bodyIndex,
                            SocketFlags.None, ReceiveBodyAsync, receive);
                    }
                    else
                    {
                        // Concat copies head and body into a new array, so resetting and reusing
                        // the same packet afterwards does not change what OnReceived was given.
                        OnReceived(receive.headBuff.Concat(receive.bodyBuff).ToArray());
                        receive.ResetData();
                        _socket.BeginReceive(receive.headBuff, 0, receive.headLen, SocketFlags.None, ReceiveHeadAsync, receive);
                    }
                }
                else
                {
                    Clear();
                    OnDisconnected();
                    OnReceivedFail(new Exception("Socket客户端断开连接"));
                }
            }
            catch (Exception ex)
            {
                Clear();
                OnDisconnected();
                OnReceivedFail(ex);
            }
        }


        private void SendMsgInternal(Tuple<Int32, Byte[]> msgPack)
        {
            lock (_sendQueue)
            {
                // A message is sent at once when nothing is in flight; otherwise it waits in the
                // queue.
                if (!_sending)
                {
                    _sending = BeginSendAsync(msgPack);
                }
                else
                {
                    _sendQueue.Enqueue(msgPack);
                }
            }
        }

        private void SendMsgInternal(List<Tuple<Int32, Byte[]>> msgPacks)
        {
            lock (_sendQueue)
            {
                // The whole list is appended in order before anything is dequeued, so its messages
                // leave in the same order.
                msgPacks.ForEach(msgPack => { _sendQueue.Enqueue(msgPack); });

                if (_sending)
                {
                    return;
                }

                if (_sendQueue.Count <= 0)
                {
                    return;
                }

                var item = _sendQueue.Dequeue();
                _sending = BeginSendAsync(item);
            }
        }

        /// <summary>
        /// Returns true, as the send completes later: on synchronous completion or an exception
        /// SendAsyncCompleted is queued on the thread pool, and the completion path still runs and
        /// moves on to the next queued item.
        /// </summary>
        private Boolean BeginSendAsync(Tuple<Int32, Byte[]> msgPack)
        {
            lock (_sendAsyncEventArgs)
            {
                var pending = true;

                try
                {
                    var buff = msgPack.Item2;
                    _sendAsyncEventArgs.SetBuffer(buff, 0, buff.Length);
                    _sendAsyncEventArgs.RemoteEndPoint = _socket.LocalEndPoint;
                    // The tuple is kept as UserToken so the completion can report which message
                    // finished.
                    _sendAsyncEventArgs.UserToken = msgPack;

                    pending = _socket.SendToAsync(_sendAsyncEventArgs);
                }
                catch (Exception ex)
                {
                    OnSendFail(msgPack, ex);
                    _sendAsyncEventArgs.UserToken = null;
                    pending = false;
                }
                finally
                {
                    if (!pending)
                    {
                        ThreadPool.QueueUserWorkItem(_ => SendAsyncCompleted(_socket, _sendAsyncEventArgs));
                    }
                }

                return true;
            }
        }

        private void SendAsyncCompleted(Object sender, SocketAsyncEventArgs sendAsyncEventArgs)
        {
            // Reads back the tuple stored by BeginSendAsync; success or failure is reported once
            // per attempt, and a send that threw was reported by BeginSendAsync, which cleared it.
            var msgPack = sendAsyncEventArgs.UserToken as Tuple<Int32, Byte[]>;
            try
            {
                if (msgPack is null) return;
                if (sendAsyncEventArgs.SocketError != SocketError.Success)
                {
                    OnSendFail(msgPack, new SocketException((Int32)sendAsyncEventArgs.SocketError));
                    return;
                }

                OnSendSuccess(msgPack);
            }
            finally
            {
                // Runs whether the send succeeded or failed, so one failed message does not stall
                // the messages queued after it.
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
        }

        private void Clear()
        {
            // The callback runs before Close, so an owner such as SocketServer drops this
            // connection from its list first.
            _disconnectCallback?.Invoke();
            _socket?.Close();
        }

        private static Boolean IsSocketConnected(Socket socket)
        {
            // Poll with 0 checks without waiting whether the socket is readable. Readable with no bytes available
            // means the peer has closed, and that case or a false Connected counts as
            // disconnected.
            return !((socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0) || !socket.Connected);
        }
    }
}
