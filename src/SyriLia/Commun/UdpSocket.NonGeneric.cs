/*
 * Sends byte messages over UDP to one fixed endpoint and cuts incoming datagrams into frames made
 * of a head code, head, body and checksum. Sends run one at a time through a single
 * SocketAsyncEventArgs. While one is pending, further messages wait in a synchronized queue, and
 * each send completion drains it by starting the next. Receiving keeps one ReceiveFromAsync
 * outstanding on a reused buffer, copies each datagram out and feeds it to whichever parse stage
 * the shared SocketMsgPack is in, with CommunUtility supplying the lengths for each frame type.
 * Open must run before SendMsg, and all callbacks fire on socket or thread-pool threads, not
 * Unity's main thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityGameFramework.Runtime;

namespace SyriLia.Commun
{
    public class UdpSocket
    {
        /// <summary>
        /// Upper bound on the bytes taken from a single datagram, since every receive reads into
        /// one buffer of this size.
        /// </summary>
        private const int RECEIVE_BUFF_SIZE = 1024;

        /// <summary>
        /// Reused for every receive, so the parser must copy bytes out of its buffer before the
        /// next ReceiveFromAsync overwrites it.
        /// </summary>
        private readonly SocketAsyncEventArgs _asyncReceiveEventArgs;
        /// <summary>
        /// Shared by all sends, which is why only one send may be pending and the rest must wait in
        /// _sendQueue.
        /// </summary>
        private readonly SocketAsyncEventArgs _asyncSendEventArgs;

        private readonly int _localPort;
        /// <summary>
        /// Parse state kept across datagrams, so a frame split over several datagrams is rebuilt
        /// piece by piece.
        /// </summary>
        private readonly SocketMsgPack _msgPack;
        /// <summary>
        /// Synchronized because SendMsg enqueues on the caller's thread while SendAsyncCompleted
        /// dequeues on a completion thread.
        /// </summary>
        private readonly Queue _sendQueue;

        /// <summary>
        /// True while a send is pending; volatile so that a reset made on the completion thread is
        /// seen by SendMsg.
        /// </summary>
        private volatile bool _sending;
        private readonly object _sendLock = new object();
        private Socket _socket;
        /// <summary>
        /// Raised once by Open, with whether the socket was created and bound.
        /// </summary>
        public Action<bool> OnOpenCompleted;

        public Action<bool> OnValueChanged;

        /// <summary>
        /// Receives each complete frame that passed its checksum; it is raised from a socket or
        /// thread-pool thread.
        /// </summary>
        public Action<byte[]> OnReceivedSuccess;

        public UdpSocket(int localPort, IPAddress targetIP, int targetPort)
        {
            _localPort = localPort;
            _msgPack = new SocketMsgPack();
            _sendQueue = Queue.Synchronized(new Queue());
            // Both argument objects carry the target. SendToAsync sends to it, and
            // ReceiveFromAsync needs a non-null RemoteEndPoint to write each sender's address
            // into.
            var targetIPEndPoint = new IPEndPoint(targetIP, targetPort);
            _asyncReceiveEventArgs = new SocketAsyncEventArgs
            {
                RemoteEndPoint = targetIPEndPoint
            };
            _asyncReceiveEventArgs.Completed += ReceiveAsyncCompleted;
            _asyncReceiveEventArgs.SetBuffer(new byte[RECEIVE_BUFF_SIZE], 0, RECEIVE_BUFF_SIZE);
            _asyncSendEventArgs = new SocketAsyncEventArgs
            {
                RemoteEndPoint = targetIPEndPoint
            };
            _asyncSendEventArgs.Completed += SendAsyncCompleted;
        }

        /// <summary>
        ///     打开连接
        /// </summary>
        public void Open()
        {
            try
            {
                var localIPEndPoint = new IPEndPoint(IPAddress.Any, _localPort);
                // Binds on every local interface at the given port; no connect is made, because
                // each send names the target itself.
                _socket = new Socket(localIPEndPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                _socket.Bind(localIPEndPoint);
                // Success is reported before the first receive is posted.
                OnOpenCompleted?.Invoke(true);
                BeginReceiveAsync();
            }
            catch (Exception e)
            {
                OnOpenCompleted?.Invoke(false);
                Log.Error("Open UDP socket failure,message:" + e.Message);
            }
        }

        /// <summary>
        ///     发送数据
        /// </summary>
        public void SendMsg(byte[] data)
        {
            // With nothing in flight the message goes out at once. _sending takes BeginSendAsync's
            // result, which is false when the send completed synchronously or failed; in both
            // cases a queued completion call carries on with the queue.
            lock (_sendLock)
            {
                if (!_sending)
                    _sending = BeginSendAsync(data);
                else
                    _sendQueue.Enqueue(data);
            }
        }

        /// <summary>
        ///     发送多条数据
        /// </summary>
        public void SendMsg(List<byte[]> dataList)
        {
            // Empties the caller's list: each item is removed after it is sent or queued, so the
            // list is always empty on return.
            while (dataList.Count > 0)
            {
                lock (_sendLock)
                {
                    if (!_sending)
                        _sending = BeginSendAsync(dataList[0]);
                    else
                        _sendQueue.Enqueue(dataList[0]);
                }
                dataList.RemoveAt(0);
            }
        }

        /// <summary>
        ///     关闭连接
        /// </summary>
        public void Close()
        {
            DisconnectAsync();
        }

        /// <summary>
        ///     断开
        /// </summary>
        private void DisconnectAsync()
        {
            // Nothing to disconnect before Open has created a socket.
            if (_socket == null)
                return;

            var e = new SocketAsyncEventArgs();
            e.Completed += DisconnectAsyncCompleted;
            var willRaiseEvent = true;
            try
            {
                // Shutdown stops both directions before the disconnect; if either call throws, the
                // error is logged and the close still runs.
                _socket.Shutdown(SocketShutdown.Both);
                willRaiseEvent = _socket.DisconnectAsync(e);
            }
            catch (Exception exception)
            {
                willRaiseEvent = false;
                Log.Error("Async disconnect socket failure,message:" + exception.Message);
            }
            finally
            {
                // When no Completed event will follow, the completion is run on the thread pool so
                // the socket is still closed and the queue cleared.
                if (!willRaiseEvent)
                    ThreadPool.QueueUserWorkItem(_ => { DisconnectAsyncCompleted(_socket, e); });
            }
        }

        /// <summary>
        ///     断开异步回调
        /// </summary>
        private void DisconnectAsyncCompleted(object sender, SocketAsyncEventArgs e)
        {
            try
            {
                _socket.Close();
            }
            finally
            {
                // The argument object belongs to this one disconnect, so it is unhooked and
                // disposed here; FreeAll then drops unsent messages even if Close threw.
                e.Completed -= DisconnectAsyncCompleted;
                e.Dispose();
                FreeAll();
            }
        }

        /// <summary>
        ///     接受数据异步
        /// </summary>
        private void BeginReceiveAsync()
        {
            var willRaiseEvent = true;
            try
            {
                // Returns false when the receive completed synchronously; the finally block then
                // processes that result on the thread pool.
                willRaiseEvent = _socket.ReceiveFromAsync(_asyncReceiveEventArgs);
            }
            catch (Exception exception)
            {
                // A disposed or failed socket triggers Close; other errors are only logged.
                if (exception is ObjectDisposedException || exception is SocketException) Close();
                willRaiseEvent = false;
                Log.Error("Async receive data failure,message:" + exception.Message);
            }
            finally
            {
                if (!willRaiseEvent)
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        ReceiveAsyncCompleted(_socket, _asyncReceiveEventArgs);
                    });
            }
        }

        /// <summary>
        ///     接收数据异步回调
        /// </summary>
        private void ReceiveAsyncCompleted(object sender, SocketAsyncEventArgs e)
        {
            // Only successful receives are parsed. An aborted receive means the socket was closed,
            // so nothing is reposted; otherwise one read always stays outstanding.
            if (e.SocketError == SocketError.OperationAborted) return;

            // A synchronous completion is handled right here by looping with the same argument
            // object.
            do
            {
                if (e.SocketError == SocketError.Success) ReceivedData(e);
            } while (!_socket.ReceiveFromAsync(e));
        }

        /// <summary>
        ///     发送数据异步
        /// </summary>
        /// <param name="data"></param>
        private bool BeginSendAsync(byte[] data)
        {
            var willRaiseEvent = true;
            try
            {
                // The caller's array becomes the send buffer without a copy, so it must not change
                // until the send completes.
                _asyncSendEventArgs.SetBuffer(data, 0, data.Length);
                _asyncSendEventArgs.UserToken = data;
                willRaiseEvent = _socket.SendToAsync(_asyncSendEventArgs);
            }
            catch (Exception exception)
            {
                willRaiseEvent = false;
                Log.Error("Async send data failure,message:" + exception.Message);
            }
            finally
            {
                if (!willRaiseEvent)
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        SendAsyncCompleted(_socket, _asyncSendEventArgs);
                    });
            }

            // True means a Completed event will follow and the send is still pending.
            return willRaiseEvent;
        }

        /// <summary>
        ///     发送数据异步回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendAsyncCompleted(object sender, SocketAsyncEventArgs e)
        {
            // Clears the flag, then starts one queued message, so each completion pulls the next
            // and the queue drains one send at a time.
            lock (_sendLock)
            {
                _sending = false;
                if (!_sending && _sendQueue.Count > 0)
                {
                    var data = (byte[])_sendQueue.Dequeue();
                    _sending = BeginSendAsync(data);
                }
            }
        }

        /// <summary>
        ///     释放资源
        /// </summary>
        private void FreeAll()
        {
            // Runs after the socket is closed; queued messages are discarded, not sent.
            _sendQueue.Clear();
            _sending = false;
        }

        #region 解析数据

        /// <summary>
        ///     接收数据
        /// </summary>
        private void ReceivedData(SocketAsyncEventArgs e)
        {
            var len = e.BytesTransferred;
            // A zero-byte datagram carries nothing to parse.
            if (len <= 0) return;

            // Copied because the receive buffer is reused by the next ReceiveFromAsync.
            var data = new byte[len];
            Buffer.BlockCopy(e.Buffer, 0, data, 0, len);
            // The whole datagram goes to the current stage, and each stage passes leftover bytes
            // on to the next, so one datagram may finish several stages or several frames.
            switch (_msgPack.ReceivedStep)
            {
                case ReceivedStep.HeadCode:
                    ReceivedHeadCode(data);
                    break;
                case ReceivedStep.Head:
                    ReceivedHead(data);
                    break;
                case ReceivedStep.Body:
                    ReceivedBody(data);
                    break;
                case ReceivedStep.Checksum:
                    ReceivedChecksum(data);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        ///     接收帧头数据
        /// </summary>
        private void ReceivedHeadCode(byte[] data)
        {
            // Bytes that cannot begin a head code are dropped only at the start of a frame. For
            // example, a 7-byte datagram whose first 2 bytes fail IsSocketHeadCode is cut to its
            // last 5, and a datagram with no such byte is ignored whole.
            if (_msgPack.HeadCodeIndex == 0)
            {
                var skipCount = data.TakeWhile(d => !CommunUtility.IsSocketHeadCode(d)).Count();
                if (skipCount == data.Length) return;

                if (skipCount > 0)
                {
                    var remainCount = data.Length - skipCount;
                    var remainData = new byte[remainCount];
                    Buffer.BlockCopy(data, skipCount, remainData, 0, remainCount);
                    data = remainData;
                }
            }

            var count = _msgPack.HeadCodeIndex + data.Length;
            // Not enough bytes yet: store them all and wait for the next datagram.
            if (count < _msgPack.HeadCodeLen)
            {
                foreach (var d in data) _msgPack.HeadCode[_msgPack.HeadCodeIndex++] = d;
                return;
            }

            // Copy only the bytes that complete the head code.
            count = _msgPack.HeadCodeLen - _msgPack.HeadCodeIndex;
            for (var i = 0; i < count; i++) _msgPack.HeadCode[_msgPack.HeadCodeIndex++] = data[i];

            // If no bytes remain, the type lookup waits for the next datagram; there count comes
            // out 0 and that whole datagram is passed on.
            if (data.Length > count)
            {
                var msgPackType = CommunUtility.GetSocketMsgPackType(_msgPack.HeadCode);
                // An unknown head code resets with InitHeadCode, and the rest of this datagram is
                // dropped.
                if (msgPackType == SocketMsgPackType.None)
                {
                    _msgPack.InitHeadCode();
                }
                else
                {
                    var remainCount = data.Length - count;
                    var remainData = new byte[remainCount];
                    Buffer.BlockCopy(data, count, remainData, 0, remainCount);
                    _msgPack.MsgPackType = msgPackType;
                    var headLen = CommunUtility.GetSocketHeadLen(msgPackType);
                    // A non-positive head length resets instead of entering the head stage.
                    if (headLen > 0)
                    {
                        _msgPack.InitHead(headLen);
                        ReceivedHead(remainData);
                    }
                    else
                    {
                        _msgPack.InitHeadCode();
                    }
                }
            }
        }

        /// <summary>
        ///     接收包头数据
        /// </summary>
        private void ReceivedHead(byte[] data)
        {
            // Same fill-then-pass-on pattern as the head code: a partial head is kept across
            // datagrams.
            var count = _msgPack.HeadIndex + data.Length;
            if (count < _msgPack.HeadLen)
            {
                foreach (var d in data) _msgPack.Head[_msgPack.HeadIndex++] = d;
                return;
            }

            count = _msgPack.HeadLen - _msgPack.HeadIndex;
            for (var i = 0; i < count; i++) _msgPack.Head[_msgPack.HeadIndex++] = data[i];

            // If the head ends exactly at the end of the datagram, the body length is worked out
            // on the next datagram's call.
            if (data.Length > count)
            {
                var remainCount = data.Length - count;
                var remainData = new byte[remainCount];
                Buffer.BlockCopy(data, count, remainData, 0, remainCount);

                // The body length is read from the head. For example, a Repeater head starting
                // with 10 gives 9 body bytes, while a first byte of 0 or 1 gives no positive
                // length and the frame is dropped.
                var bodyLen = CommunUtility.GetSocketBodyLen(_msgPack.MsgPackType, _msgPack.Head);
                if (bodyLen > 0)
                {
                    _msgPack.InitBody(bodyLen);
                    ReceivedBody(remainData);
                }
                else
                {
                    _msgPack.InitHeadCode();
                }
            }
        }

        /// <summary>
        ///     接收数据体数据
        /// </summary>
        private void ReceivedBody(byte[] data)
        {
            // Partial bodies are kept across datagrams in the same way as heads.
            var count = _msgPack.BodyIndex + data.Length;
            if (count < _msgPack.BodyLen)
            {
                foreach (var d in data) _msgPack.Body[_msgPack.BodyIndex++] = d;
                return;
            }

            count = _msgPack.BodyLen - _msgPack.BodyIndex;
            for (var i = 0; i < count; i++) _msgPack.Body[_msgPack.BodyIndex++] = data[i];

            if (data.Length > count)
            {
                var remainCount = data.Length - count;
                var remainData = new byte[remainCount];
                Buffer.BlockCopy(data, count, remainData, 0, remainCount);
                // Repeater frames take 1 checksum byte and Wifi frames take 2.
                var checksumLen = CommunUtility.GetSocketChecksumLen(_msgPack.MsgPackType);
                if (checksumLen > 0)
                {
                    _msgPack.InitChecksum(checksumLen);
                    ReceivedChecksum(remainData);
                }
                else
                {
                    _msgPack.InitHeadCode();
                }
            }
        }

        /// <summary>
        ///     接收校验位数据
        /// </summary>
        private void ReceivedChecksum(byte[] data)
        {
            // Unlike the other stages, this one finishes the frame as soon as the checksum is
            // full, even when no bytes follow.
            var count = _msgPack.ChecksumIndex + data.Length;
            if (count < _msgPack.ChecksumLen)
            {
                foreach (var d in data) _msgPack.Checksum[_msgPack.ChecksumIndex++] = d;
                return;
            }

            count = _msgPack.ChecksumLen - _msgPack.ChecksumIndex;
            for (var i = 0; i < count; i++) _msgPack.Checksum[_msgPack.ChecksumIndex++] = data[i];

            // The frame is raised only if its type is accepted and CheckCode passes; either way
            // the state is reset for the next frame.
            if (CommunUtility.CanReceived(_msgPack.MsgPackType))
                if (_msgPack.CheckCode())
                    OnReceivedSuccess?.Invoke(_msgPack.ToArray());
            _msgPack.InitHeadCode();
            // Leftover bytes begin the next frame, so back-to-back frames in one datagram are all
            // parsed.
            if (data.Length > count)
            {
                var remainCount = data.Length - count;
                var remainData = new byte[remainCount];
                Buffer.BlockCopy(data, count, remainData, 0, remainCount);
                ReceivedHeadCode(remainData);
            }
        }
        #endregion
    }
}
