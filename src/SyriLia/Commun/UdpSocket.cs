/*
 * Receives and sends UDP datagrams on a bound socket and rebuilds incoming bytes into frames of
 * head code, head and body held in one TMsgPack, reporting each complete frame through
 * OnReceivedSuccess. Start must run first: it creates and binds the socket and arms a receive loop
 * that re-arms itself after every completion. Sends share one SocketAsyncEventArgs and a _sending
 * flag, and queued messages in _sendQueue are started one by one from the send completion handler;
 * _sendQueue also serves as the lock for all send state. Close shuts the socket down on the thread
 * pool, then drops queued data and disposes the event args.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SyriLia.Common;
using ReceivedStep_ = SyriLia.Commun.ReceivedStep;

namespace SyriLia.Commun
{
    /// <summary>
    /// TMsgPack needs a parameterless constructor because one instance is created per socket and
    /// reused for every frame through ResetData.
    /// </summary>
    public class UdpSocket<TMsgPack> where TMsgPack : IReceivedMsgPack, new()
    {
        /// <summary>
        /// Size of the single receive buffer reused by every ReceiveFromAsync; each completion's
        /// bytes are copied out before the next receive is armed.
        /// </summary>
        private const int ReceiveBuffSize = 4096; //接收缓冲区大小
        
        private Socket _socket;
        private SocketAsyncEventArgs _asyncReceiveEventArgs;
        /// <summary>
        /// Parse state kept across datagrams, so a frame split over several datagrams resumes where
        /// the last one stopped; parsing locks this instance.
        /// </summary>
        private TMsgPack _msgPack;

        private SocketAsyncEventArgs _asyncSendEventArgs;
        private readonly Queue<byte[]> _sendQueue;
        /// <summary>
        /// Read and written under the _sendQueue lock; true while a SendToAsync is pending.
        /// </summary>
        private volatile bool _sending;

        private readonly IPEndPoint _bindToEndPoint;
        public Action<Exception> OnReceivedFail;
        public Action<byte[]> OnReceivedSuccess;
        
        public Action<byte[], Exception> OnSendFail;
        public Action<byte[]> OnSendSuccess;

        public UdpSocket(IPEndPoint bindToEndPoint, IPEndPoint receiveFromEndPoint, IPEndPoint sendToEndPoint)
        {
            _bindToEndPoint = bindToEndPoint;
            // The same args object, with its fixed buffer, is reused for every receive;
            // receiveFromEndPoint supplies the RemoteEndPoint that ReceiveFromAsync requires.
            _asyncReceiveEventArgs = new SocketAsyncEventArgs { RemoteEndPoint = receiveFromEndPoint };
            _asyncReceiveEventArgs.Completed += ReceiveAsyncCompleted;
            _asyncReceiveEventArgs.SetBuffer(new byte[ReceiveBuffSize], 0, ReceiveBuffSize);
            _msgPack = new TMsgPack();

            _asyncSendEventArgs = new SocketAsyncEventArgs { RemoteEndPoint = sendToEndPoint };
            _asyncSendEventArgs.Completed += SendAsyncCompleted;
            _sendQueue = new Queue<byte[]>();
        }
        
        /// <summary>
        /// Calling Start twice throws; the _sendQueue lock stops two concurrent calls from both
        /// creating a socket.
        /// </summary>
        public void Start()
        {
            lock (_sendQueue)
            {
                if (_socket != null)
                {
                    throw new InvalidOperationException("当前Socket已经开启");
                }
                CreateAndBindSocket();
                BeginReceiveAsync();
            }
        }

        public void Close()
        {
            DisconnectInternal();
        }
        
        public void SendMsg(byte[] data)
        {
            SendMsgInternal(data);
        }

        public void SendMsg(List<byte[]> dataList)
        {
            SendMsgInternal(dataList);
        }

        private void CreateAndBindSocket()
        {
            _socket = new Socket(_bindToEndPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            _socket.Bind(_bindToEndPoint);
        }
        
        #region ========接收========

        /// <summary>
        /// A false result means the receive finished synchronously and Completed will not fire, so
        /// the finally block runs the handler directly; an exception is reported through
        /// OnReceivedFail and then handled the same way.
        /// </summary>
        private void BeginReceiveAsync()
        {
            var pending = true;
            try
            {
                pending = _socket.ReceiveFromAsync(_asyncReceiveEventArgs);
            }
            catch (Exception e)
            {
                OnReceivedFail?.Invoke(e);
                pending = false;
            }
            finally
            {
                if (!pending)
                {
                    ReceiveAsyncCompleted(_socket, _asyncReceiveEventArgs);
                }
            }
        }
        
        /// <summary>
        /// Reports a socket error, or parses the received bytes, and then always re-arms the next
        /// receive, so the loop runs until the socket closes; a synchronous completion is handled
        /// on the thread pool, so steady traffic does not deepen the stack.
        /// </summary>
        private void ReceiveAsyncCompleted(object sender, SocketAsyncEventArgs e)
        {
            // 操作错误
            if (e.SocketError != SocketError.Success)
            {
                OnReceivedFail?.Invoke(new SocketException((int)e.SocketError));
            }
            else
            {
                lock (_msgPack)
                {
                    ReceivedData(e);
                }
            }

            // Tell the socket to receive more data, if the IO
            // is not pending.  If the IO is pending, the remAsyncCompleted
            // instance will be called when the IO completes.
            try
            {
                if (!_socket.ReceiveFromAsync(e))
                {
                    ThreadPool.QueueUserWorkItem(_ => ReceiveAsyncCompleted(_socket, e));
                }
            }
            catch (ObjectDisposedException)
            {
                // Closed meanwhile: the loop ends here. .NET, unlike Mono, ends the process on an
                // exception left to escape this thread-pool callback.
            }
        }

        #endregion

        #region ========发送========
        
        private void SendMsgInternal(byte[] data)
        {
            lock (_sendQueue)
            {
                // Sends at once when nothing is in flight; otherwise the message waits for
                // SendAsyncCompleted. Example: with _sending true and one queued, the new message
                // becomes second in the queue.
                if (!_sending)
                {
                    _sending = BeginSendAsync(data);
                }
                else
                {
                    _sendQueue.Enqueue(data);
                }
            }
        }

        private void SendMsgInternal(IList<byte[]> dataList)
        {
            lock (_sendQueue)
            {
                // 加入最新消息
                dataList.ForEach(msgPack =>
                {
                    _sendQueue.Enqueue(msgPack);
                });
                
                if (_sending)
                {
                    return;
                }
                if (_sendQueue.Count <= 0)
                {
                    return;
                }
                
                // 发送消息
                var data = _sendQueue.Dequeue();
                // Only the oldest message starts here; the rest follow one per send completion.
                _sending = BeginSendAsync(data);
            }
        }

        /// <summary>
        /// Loads data into the shared send args and keeps it in UserToken, so the completion can
        /// report exactly which bytes finished. Returns true while a send is still pending; after a
        /// synchronous completion or an exception, SendAsyncCompleted has already run and
        /// _sending tells whether the next queued send it started is pending.
        /// </summary>
        private bool BeginSendAsync(byte[] data)
        {
            bool pending = true;
            var sendEventArgs = _asyncSendEventArgs;
            try
            {
                sendEventArgs.SetBuffer(data, 0, data.Length);
                sendEventArgs.UserToken = data;
                pending = _socket.SendToAsync(sendEventArgs);
            }
            catch (Exception e)
            {
                OnSendFail?.Invoke(data, e);
                sendEventArgs.UserToken = null;
                pending = false;
            }
            finally
            {
                if (!pending)
                {
                    SendAsyncCompleted(_socket, sendEventArgs);
                }
            }

            return pending || _sending;
        }

        private void SendAsyncCompleted(object sender, SocketAsyncEventArgs e)
        {
            lock (_sendQueue)
            {
                var dataToSend = e.UserToken as byte[];
                if (dataToSend is null)
                {
                    // A send that threw was reported by BeginSendAsync, which cleared UserToken.
                }
                //操作错误
                else if (e.SocketError != SocketError.Success)
                {
                    OnSendFail?.Invoke(dataToSend, new SocketException((int)e.SocketError));
                }
                else
                {
                    OnSendSuccess?.Invoke(dataToSend);
                }

                // The send in flight has finished, so the next queued message, if any, is dequeued
                // and started below, which chains the queued sends.
                _sending = false;

                if (_sending)
                {
                    return;
                }
                if (_sendQueue.Count <= 0)
                {
                    return;
                }
                                
                // 发送消息
                dataToSend = _sendQueue.Dequeue();
                _sending = BeginSendAsync(dataToSend);
            }
        }

        #endregion

        /// <summary>
        /// Does nothing before Start. After shutting down both directions, cleanup runs in
        /// DisconnectAsyncCompleted; if DisconnectAsync throws or completes synchronously, that
        /// cleanup is queued to the thread pool, so Close does not wait for it.
        /// </summary>
        private void DisconnectInternal()
        {
            if (_socket == null)
            {
                return;
            }
            var e = new SocketAsyncEventArgs();
            e.Completed += DisconnectAsyncCompleted;
                
            bool pending;
            try
            {
                // 禁用收发功能
                _socket.Shutdown(SocketShutdown.Both);

                // 关闭连接(为了能重用socket)
                pending = _socket.DisconnectAsync(e);
            }
            catch
            {
                // 强制排除掉异步操作并关掉socket
                ThreadPool.QueueUserWorkItem(_ => DisconnectAsyncCompleted(_socket, e));
                return;
            }
            // 没有pending，立即调用disconnectAsyncCompleted
            if (!pending)
            {
                ThreadPool.QueueUserWorkItem(_ => DisconnectAsyncCompleted(_socket, e));
            }
        }

        /// <summary>
        /// Reports the disconnect through OnReceivedFail, closes the socket, and in finally
        /// disposes the disconnect args and frees all send and receive resources, even if the close
        /// throws.
        /// </summary>
        private void DisconnectAsyncCompleted(object sender, SocketAsyncEventArgs e)
        {
            try
            {
                OnReceivedFail?.Invoke(new Exception("udp断开连接"));

                // 关闭连接
                _socket.Close();
            }
            finally
            {
                // SocketAsyncEventArgs资源释放不一致，这个要留意一下
                e.Completed -= DisconnectAsyncCompleted;
                e.Dispose();
                FreeAll();
            }

        }

        /// <summary>
        /// Drops every queued message, then unhooks and disposes both reusable event args; the send
        /// side is cleared under the _sendQueue lock so that a completing send cannot dequeue at
        /// the same moment.
        /// </summary>
        private void FreeAll()
        {
            lock (_sendQueue)
            {
                _sendQueue.Clear();
                _sending = false;
                if (_asyncSendEventArgs != null)
                {
                    _asyncSendEventArgs.Completed -= SendAsyncCompleted;
                    _asyncSendEventArgs.Dispose();
                    _asyncSendEventArgs = null;
                }
            }

            if (_asyncReceiveEventArgs != null)
            {
                _asyncReceiveEventArgs.Completed -= ReceiveAsyncCompleted;
                _asyncReceiveEventArgs.Dispose();
                _asyncReceiveEventArgs = null;
            }
        }

        /// <summary>
        /// Copies only BytesTransferred bytes out of the shared buffer, because the next receive
        /// overwrites it. Parsing then continues at whatever step the previous datagram left. A
        /// zero-byte completion is reported as a failure and nothing is parsed.
        /// </summary>
        private void ReceivedData(SocketAsyncEventArgs e)
        {
            var bytesTransferred = e.BytesTransferred;
            if (bytesTransferred == 0)
            {
                OnReceivedFail?.Invoke(new Exception("接收消息为空！"));
                return;
            }

            var data = new byte[bytesTransferred];
            Buffer.BlockCopy(e.Buffer,0, data, 0, bytesTransferred);

            switch (_msgPack.ReceivedStep)
            {
                case ReceivedStep_.HeadCode:
                    ReceivedHeadCode(data);
                    break;
                case ReceivedStep_.Head:
                    ReceivedHead(data);
                    break;
                case ReceivedStep_.Body:
                    ReceivedBody(data);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Leading bytes are skipped only at the start of a frame (HeadCodeIndex 0), up to the
        /// first byte that passes IsConstHeadCode; a datagram with no such byte is dropped whole.
        /// Once part of a head code is cached, later bytes are appended without that check.
        /// </summary>
        private void ReceivedHeadCode(byte[] data)
        {
            // 原始数据：0xEF 0xEF 0x02 [0x01 0x12] 0x00 0x00 0x01 0x12
            // head码起始位置为0
            if (_msgPack.HeadCodeIndex == 0)
            {
                // 获取原始数据头部非head码位置
                var skipCount = 0;
                foreach (var d in data)
                {
                    // head码起始位置
                    if (_msgPack.IsConstHeadCode(d))
                    {
                        break;
                    }

                    skipCount++;
                }

                // 数据全部跳过
                if (skipCount == data.Length)
                {
                    return;
                }

                // Example: 8 bytes with 2 non-matching bytes in front give skipCount 2 and a
                // 6-byte array that starts at the match.
                if (skipCount > 0)
                {
                    // 去除前段非head码数据
                    // 本次数据：0x01 0x12 0x00 0x00 0x01 0x12
                    var newDataLen = data.Length - skipCount;
                    var newData = new byte[newDataLen];
                    Buffer.BlockCopy(data, skipCount, newData, 0, newDataLen);
                    ReceivedHeadCodeInternal(newData);
                    return;
                }
            }

            // 本次数据：0x00 0x00 0x01 0x12
            // 缓存数据：0x01 0x12
            // 局部变量head：0xEF 0xEF 0x02
            ReceivedHeadCodeInternal(data);
        }

        /// <summary>
        /// Fills HeadCode up to HeadCodeLen. Example: HeadCodeLen 3, HeadCodeIndex 1 and 5 new
        /// bytes give 1+5 &gt;= 3, so cacheDataLen is 2; two bytes complete the head code and the
        /// other 3 go to ReceivedHead after InitHead.
        /// </summary>
        private void ReceivedHeadCodeInternal(byte[] data)
        {
            // head码缓存没收满，继续缓存
            if (_msgPack.HeadCodeIndex + data.Length < _msgPack.HeadCodeLen)
            {
                foreach (var d in data)
                {
                    _msgPack.HeadCode[_msgPack.HeadCodeIndex++] = d;
                }
            }
            // head码缓存收满，以head码长度为主（注意防止head码长度与数据长度相等情况）
            else
            {
                // 缓存数据
                var cacheDataLen = _msgPack.HeadCodeLen - _msgPack.HeadCodeIndex;
                for (var i = 0; i < cacheDataLen; i++)
                {
                    _msgPack.HeadCode[_msgPack.HeadCodeIndex++] = data[i];
                }

                // 本次数据 与 缓存数据  比较
                if (data.Length > cacheDataLen)
                {
                    // 未缓存数据
                    var unCacheDataLen = data.Length - cacheDataLen;
                    var unCacheData = new byte[unCacheDataLen];
                    Buffer.BlockCopy(data, cacheDataLen, unCacheData, 0, unCacheData.Length);

                    // 初始化head
                    _msgPack.InitHead();

                    ReceivedHead(unCacheData);
                }
            }
        }

        /// <summary>
        /// Bytes are split the same way as for the head code: they fill Head up to HeadLen, and any
        /// surplus goes on to the body only when InitBody returns true; when it returns false, the
        /// surplus in this datagram is not parsed.
        /// </summary>
        private void ReceivedHead(byte[] data)
        {
            // head缓存没收满，继续缓存
            if (_msgPack.HeadIndex + data.Length < _msgPack.HeadLen)
            {
                foreach (var d in data)
                {
                    _msgPack.Head[_msgPack.HeadIndex++] = d;
                }
            }
            // head缓存收满，以head长度为主（注意防止head长度与数据长度相等情况）
            else
            {
                // 缓存数据
                var cacheDataLen = _msgPack.HeadLen  - _msgPack.HeadIndex;
                for (var i = 0; i < cacheDataLen; i++)
                {
                    _msgPack.Head[_msgPack.HeadIndex++] = data[i];
                }

                // 本次数据 与 缓存数据  比较
                if (data.Length > cacheDataLen)
                {
                    // 未缓存数据
                    var unCacheDataLen = data.Length - cacheDataLen;
                    var unCacheData = new byte[unCacheDataLen];
                    Buffer.BlockCopy(data, cacheDataLen, unCacheData, 0, unCacheData.Length);

                    // 初始化body
                    var isFullData = _msgPack.InitBody();
                    if (isFullData)
                    {
                        ReceivedBody(unCacheData);
                    }
                }
            }
        }


        /// <summary>
        /// Once the body is full, the frame is emitted as one new array of head code, head and
        /// body, and the pack is reset. Bytes past the body start a new frame through
        /// ReceivedHeadCode, so every frame in a single datagram is reported.
        /// </summary>
        private void ReceivedBody(byte[] data)
        {
            // body缓存没收满，继续缓存
            if (_msgPack.BodyIndex + data.Length < _msgPack.BodyLen)
            {
                foreach (var d in data)
                {
                    _msgPack.Body[_msgPack.BodyIndex++] = d;
                }
            }
            // Body缓存收满，以Body长度为主（注意防止Body长度与数据长度相等情况）
            else
            {
                // 缓存数据
                var cacheDataLen = _msgPack.BodyLen  - _msgPack.BodyIndex;
                for (var i = 0; i < cacheDataLen; i++)
                {
                    _msgPack.Body[_msgPack.BodyIndex++] = data[i];
                }

                // 反馈收到的整条数据：头码+头+体
                var headData = _msgPack.HeadCode.Concat(_msgPack.Head).Concat(_msgPack.Body).ToArray();
                OnReceivedSuccess?.Invoke(headData);

                // 清空收到的数据（注意！！！当前协议不需要检测码判定接收消息条目，具体项目具体分析）
                _msgPack.ResetData();

                // 本次数据 与 缓存数据  比较
                if (data.Length > cacheDataLen)
                {
                    // 剩余处理
                    var unCacheDataLen = data.Length - cacheDataLen;
                    var unCacheData = new byte[unCacheDataLen];
                    Buffer.BlockCopy(data, cacheDataLen, unCacheData, 0, unCacheData.Length);
                    ReceivedHeadCode(unCacheData);
                }

            }
        }
    }
}
