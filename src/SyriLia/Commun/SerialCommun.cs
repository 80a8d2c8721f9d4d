/*
 * Drives a serial device on top of SerialThread. Open starts the port and registers two timers:
 * one drains received bytes and status messages, the other writes at most one queued packet per
 * tick. Outgoing data goes either to a realtime queue that always takes priority or to an ordinary
 * queue; both drop data while the port is closed. Incoming bytes pass through a stepwise parser in
 * SerialMsgPack that collects head code, head, body and checksum and carries partial frames across
 * reads. Each accepted frame is reported through OnReceivedSuccess, and port events are mapped to
 * OnOpenCompleted and OnValueChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using UnityEngine;
using Debug = UnityGameFramework.Runtime.Log;

namespace SyriLia.Commun
{
    //数值变换 - 串口
    public class SerialCommun
    {
        public class SerialDeviceInfo //设备详细信息
        {
            public string Vendor; //供应商名
            public string Product; //产品名
            public string SerialNumber; //序列编号
            public string PortName; //端口
        }
        
        private readonly int _baudRate; //波特率
        /// <summary>
        /// Passed to the write timer as its interval, so it sets how fast queued packets go out.
        /// </summary>
        private readonly int _deltaTime; //间隔发送时间

        /// <summary>
        /// Holds the partly parsed frame between ReadCallback ticks; only the read timer path
        /// touches it.
        /// </summary>
        private readonly SerialMsgPack _msgPack;
        /// <summary>
        /// Synchronized queues, because callers enqueue from their own threads while WriteCallback
        /// dequeues on the background processor.
        /// </summary>
        private readonly Queue _realtimeQueue;
        private readonly Queue _outputQueue;
        
        private SerialThread _serialThread;
        /// <summary>
        /// Keys returned by AppendAction, which Close needs to cancel the timers.
        /// </summary>
        private string _readTimerKey; //读取唤醒标识
        private string _writeTimerKey; //发送唤醒标识
        
        public Action<bool> OnOpenCompleted;
        public Action<bool> OnValueChanged;
        public Action<byte[]> OnReceivedSuccess;
        
        /// <summary>
        /// True only when a SerialThread exists and its port opened; false before Open and after
        /// Close.
        /// </summary>
        public bool IsOpened => _serialThread is { IsOpened: true };

        public SerialCommun(int baudRate,int deltaTime)
        {
            _baudRate = baudRate;
            _deltaTime = deltaTime;
            _msgPack = new SerialMsgPack();
            _realtimeQueue = Queue.Synchronized(new Queue());
            _outputQueue = Queue.Synchronized(new Queue());
        }

        /// <summary>
        /// The open result is not returned here. SerialThread queues Open_Success or Open_Failure,
        /// and OnOpenCompleted fires later from ReadCallback. The read timer gets interval 100 and
        /// the write timer _deltaTime, in whatever units AppendAction takes.
        /// </summary>
        public void Open(string portName)
        {
            _serialThread = new SerialThread(portName, _baudRate);
            _serialThread.Open();
            _readTimerKey = UnityEngine.Processor.ForegroundProcessor.AppendAction(ReadCallback,100);
            _writeTimerKey = UnityEngine.Processor.BackgroundProcessor.AppendAction(WriteCallback,_deltaTime);
        }

        /// <summary>
        /// 数据指令
        /// <remarks>发送数据指令</remarks>
        /// </summary>
        /// <param name="data"></param>
        public void SendRealtime(byte[] data)
        {
            // Data sent before the port opens, or after Close, is discarded rather than held.
            if (_serialThread == null || !_serialThread.IsOpened)
            {
                return;
            }
            _realtimeQueue.Enqueue(data);
        }
        
        /// <summary>
        /// 数据指令
        /// <remarks>发送数据指令</remarks>
        /// </summary>
        /// <param name="data"></param>
        public void Send(byte[] data)
        {
            if (_serialThread == null || !_serialThread.IsOpened)
            {
                return;
            }

            _outputQueue.Enqueue(data);
        }
        
        /// <summary>
        /// 数据指令
        /// <remarks>发送数据指令</remarks>
        /// </summary>
        /// <param name="dataList"></param>
        public void Send(List<byte[]> dataList)
        {
            if (_serialThread == null || !_serialThread.IsOpened)
            {
                return;
            }

            dataList.ForEach(data =>
            {
                _outputQueue.Enqueue(data);
            });
        }

        /// <summary>
        /// Queues count empty arrays; WriteCallback spends one tick on each without writing, which
        /// inserts a gap. Example: SendEmpty(3) then Send(x) delays x by three write ticks while
        /// the realtime queue is empty.
        /// </summary>
        public void SendEmpty(int count)
        {
            if (_serialThread == null || !_serialThread.IsOpened)
            {
                return;
            }
            for (var i = 0; i < count; i++)
            {
                _outputQueue.Enqueue(Array.Empty<byte>());
            }
        }
        
        /// <summary>
        /// Stops the port and its reader thread, then cancels both timers using the keys saved by
        /// Open.
        /// </summary>
        public void Close()
        {
            if (_serialThread != null)
            {
                _serialThread.Close();
                _serialThread = null;
            }

            if (!string.IsNullOrEmpty(_readTimerKey))
            {
                UnityEngine.Processor.ForegroundProcessor.CancelAction(_readTimerKey);
            }

            if (!string.IsNullOrEmpty(_writeTimerKey))
            {
                UnityEngine.Processor.BackgroundProcessor.CancelAction(_writeTimerKey);
            }
        }
        
        /// <summary>
        /// Runs on the foreground processor, so OnReceivedSuccess and the status callbacks fire
        /// there. All pending byte chunks are parsed, in arrival order, before any status message
        /// is handled.
        /// </summary>
        private void ReadCallback()
        {
            if (_serialThread == null)
            {
                return;
            }
            while (_serialThread.ReadQueue.Count > 0)
            {
                ReadData((byte[])_serialThread.ReadQueue.Dequeue());
            }
            while (_serialThread.MsgQueue.Count > 0)
            {
                ReadMessage((SerialMessage)_serialThread.MsgQueue.Dequeue());
            }
        }
        
        /// <summary>
        /// Writes at most one packet per tick. The ordinary queue is read only when the realtime
        /// queue is empty; empty or null entries are dequeued but not written.
        /// </summary>
        private void WriteCallback()
        {
            if (_serialThread == null || !_serialThread.IsOpened)
            {
                return;
            }

            if (_realtimeQueue.Count > 0)
            {
                var outputData = (byte[])_realtimeQueue.Dequeue();
                if (outputData is { Length: > 0 })
                {
                    _serialThread.Write(outputData);    
                }
            }
            else if (_outputQueue.Count > 0)
            {
                var outputData = (byte[])_outputQueue.Dequeue();
                if (outputData is { Length: > 0 })
                {
                    _serialThread.Write(outputData);
                }
            }
        }
        
        /// <summary>
        /// Open_Success is the only event that reports true. Closes, open failures and disconnects
        /// all pass false to OnValueChanged, and read or write failures are ignored here.
        /// </summary>
        private void ReadMessage(SerialMessage message)
        {
            switch (message)
            {
                case SerialMessage.Close_Success:
                    OnValueChanged?.Invoke(false);
                    break;
                case SerialMessage.Close_Failure:
                    OnValueChanged?.Invoke(false);
                    break;
                case SerialMessage.Open_Success:
                    OnOpenCompleted?.Invoke(true);
                    OnValueChanged?.Invoke(true);
                    break;
                case SerialMessage.Open_Failure:
                    OnOpenCompleted?.Invoke(false);
                    OnValueChanged?.Invoke(false);
                    break;
                case SerialMessage.Disconnect:
                    OnValueChanged?.Invoke(false);
                    break;
                case SerialMessage.Write_Failure:
                case SerialMessage.Read_Failure:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(message), message, null);
            }
        }
        
        /// <summary>
        /// Resumes whatever stage the previous chunk left unfinished, so a frame split across reads
        /// continues in the middle of a field.
        /// </summary>
        private void ReadData(byte[] data)
        {
            switch (_msgPack.ReceivedStep)
            {
                case ReceivedStep.HeadCode:
                    ReadHeadCode(data);
                    break;
                case ReceivedStep.Head:
                    ReadHead(data);
                    break;
                case ReceivedStep.Body:
                    ReadBody(data);
                    break;
                case ReceivedStep.Checksum:
                    ReadChecksum(data);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// At the start of a frame, leading bytes are dropped until one passes IsSerialHeadCode.
        /// Once HeadCode is full and more bytes follow, the frame type picks the route: Control or
        /// an unknown code (None) resets the parser and discards the rest of the chunk; types with a head length go to
        /// ReadHead; others go straight to ReadBody with a length from GetSerialBodyLen. Example:
        /// HeadCodeLen 2, index 0 and 5 bytes means 2 bytes fill the head code and 3 move on.
        /// </summary>
        private void ReadHeadCode(byte[] data)
        {
            // 第一次接收数据时，需要确保data存的是headCode属性的数值开始
            if (_msgPack.HeadCodeIndex == 0)
            {
                // 获取非head码位置
                var count = data.TakeWhile(d => !CommunUtility.IsSerialHeadCode(new []{d})).Count();

                // 都是非head码，直接退出（跳过）
                if (count == data.Length)
                {
                    return;
                }
                
                // 有数据非Head码，清除前面这段废数据
                if (count > 0)
                {
                    var dataLen = data.Length - count;
                    var noise = new byte[dataLen];
                    Buffer.BlockCopy(data, count, noise, 0, dataLen);
                    data = noise;
                }
            }

            var cachingLen = _msgPack.HeadCodeIndex + data.Length;
            // 本次数据长度跟不上，全部缓存起来
            if (cachingLen < _msgPack.HeadCodeLen)
            {
                foreach (var d in data)
                {
                    _msgPack.HeadCode[_msgPack.HeadCodeIndex++] = d;
                }
            }
            // 主次数据够了，只获取需要的headCode长度从数据体中
            else
            {
                // 缓存数据
                cachingLen = _msgPack.HeadCodeLen  - _msgPack.HeadCodeIndex;
                for (var i = 0; i < cachingLen; i++)
                {
                    _msgPack.HeadCode[_msgPack.HeadCodeIndex++] = data[i];
                }

                // 本次数据 与 缓存数据  比较
                if (data.Length > cachingLen)
                {
                    // 匹配类型
                    var msgPackType = CommunUtility.GetSerialMsgPackType(_msgPack.HeadCode);
                    if (msgPackType == SerialMsgPackType.Control || msgPackType == SerialMsgPackType.None)
                    {
                        _msgPack.InitHeadCode();
                        return;
                    }
                    
                    // 只收自己感兴趣的Body内容
                    // 未缓存数据
                    var elseDataLen = data.Length - cachingLen;
                    var elseData = new byte[elseDataLen];
                    Buffer.BlockCopy(data, cachingLen, elseData, 0, elseData.Length);

                    // head长度
                    _msgPack.MsgPackType = msgPackType;
                    var headLen = CommunUtility.GetSerialHeadLen(msgPackType);
                    if (headLen > 0)
                    {
                        // 初始化head
                        _msgPack.InitHead(headLen);
                        ReadHead(elseData);                        
                    }
                    else
                    {
                        _msgPack.InitBody(CommunUtility.GetSerialBodyLen(msgPackType, _msgPack.Head));
                        ReadBody(elseData);
                    }
                }
            }
        }
        
        /// <summary>
        /// When the head completes and bytes remain, GetSerialBodyLen reads the head to size the
        /// body. A body length of 0 sends the parser back to head-code search, and the leftover
        /// bytes of this chunk are not parsed.
        /// </summary>
        private void ReadHead(byte[] data)
        {
            var cachingLen = _msgPack.HeadIndex + data.Length;
            // head缓存没收满，继续缓存
            if (cachingLen < _msgPack.HeadLen)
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
                cachingLen = _msgPack.HeadLen  - _msgPack.HeadIndex;
                for (var i = 0; i < cachingLen; i++)
                {
                    _msgPack.Head[_msgPack.HeadIndex++] = data[i];
                }
                
                // 本次数据 与 缓存数据  比较
                if (data.Length > cachingLen)
                {
                    // 未缓存数据
                    var elseDataLen = data.Length - cachingLen;
                    var elseData = new byte[elseDataLen];
                    Buffer.BlockCopy(data, cachingLen, elseData, 0, elseData.Length);
                    
                    // body长度
                    var bodyLen = CommunUtility.GetSerialBodyLen(_msgPack.MsgPackType,_msgPack.Head);
                    if (bodyLen > 0)
                    {
                        // 初始化body
                        _msgPack.InitBody(bodyLen);
                        ReadBody(elseData);
                        return;
                    }
                    _msgPack.InitHeadCode();
                }
            }
        }

        /// <summary>
        /// Fills the body; bytes past it begin the checksum, whose length GetSerialChecksumLen
        /// gives for the frame's type.
        /// </summary>
        private void ReadBody(byte[] data)
        {
            var cachingLen = _msgPack.BodyIndex + data.Length;
            // body缓存没收满，继续缓存
            if (cachingLen < _msgPack.BodyLen)
            {
                foreach (var d in data)
                {
                    _msgPack.Body[_msgPack.BodyIndex++] = d;
                }
            }
            // body缓存收满，以body长度为主（注意防止body长度与数据长度相等情况）
            else
            {
                // 缓存数据
                cachingLen = _msgPack.BodyLen  - _msgPack.BodyIndex;
                for (var i = 0; i < cachingLen; i++)
                {
                    _msgPack.Body[_msgPack.BodyIndex++] = data[i];
                }
                
                // 本次数据 与 缓存数据  比较
                if (data.Length > cachingLen)
                {
                    // 未缓存数据
                    var elseDataLen = data.Length - cachingLen;
                    var elseData = new byte[elseDataLen];
                    Buffer.BlockCopy(data, cachingLen, elseData, 0, elseData.Length);
                    
                    // 初始化校验码
                    _msgPack.InitChecksum(CommunUtility.GetSerialChecksumLen(_msgPack.MsgPackType));
                    ReadChecksum(elseData);
                }
            }
        }

        /// <summary>
        /// Once the checksum is full, the frame is reported only if CanReceived accepts its type
        /// and CheckCode passes. Either way the parser resets and leftover bytes go back to
        /// ReadHeadCode, so a chunk holding several frames yields each of them.
        /// </summary>
        private void ReadChecksum(byte[] data)
        {
            var cachingLen = _msgPack.ChecksumIndex + data.Length;
            // 校验码缓存没收满，继续缓存
            if (cachingLen < _msgPack.ChecksumLen)
            {
                foreach (var d in data)
                {
                    _msgPack.Checksum[_msgPack.ChecksumIndex++] = d;
                }
            }
            else
            {
                // 缓存数据
                cachingLen = _msgPack.ChecksumLen  - _msgPack.ChecksumIndex;
                for (var i = 0; i < cachingLen; i++)
                {
                    _msgPack.Checksum[_msgPack.ChecksumIndex++] = data[i];
                }
                
                // 成功接收协议筛选
                if (CommunUtility.CanReceived(_msgPack.MsgPackType) && _msgPack.CheckCode())
                {
                    OnReceivedSuccess?.Invoke(_msgPack.ToArray());
                }
                
                // 初始化数据 -> 新一轮接收
                _msgPack.InitHeadCode();
                
                // 本次数据 与 缓存数据  比较
                if (data.Length > cachingLen)
                {
                    // 未缓存数据
                    var elseDataLen = data.Length - cachingLen;
                    var elseData = new byte[elseDataLen];
                    Buffer.BlockCopy(data, cachingLen, elseData, 0, elseData.Length);
                    ReadHeadCode(elseData);
                }
            }
        }
    }
    
}
