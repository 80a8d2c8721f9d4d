/*
 * Owns a SerialPort and a background reader thread that polls the port and queues each batch of
 * bytes in ReadQueue. Open, close, read and write outcomes are queued as SerialMessage values in
 * MsgQueue. Both queues are synchronized so another thread can drain them, and nothing here raises
 * events directly.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Ports;
using System.Threading;
using Debug = UnityGameFramework.Runtime.Log;

namespace SyriLia.Commun
{
    /// <summary>
    /// 串口类 - 子线程
    /// </summary>
    public class SerialThread
    {
        private readonly string _portName;
        private readonly int _baudRate;
        private readonly Parity _parity;
        private readonly int _dataBits;
        private readonly StopBits _stopBits;
        private readonly int _readTimeout;
        private readonly int _writeTimeOut;
        
        private SerialPort _serialPort;
        private bool _isOpened;
        
        private readonly Queue _readQueue;
        private readonly Queue _msgQueue;
        
        private Thread _readThread;
        
        public bool IsOpened => _isOpened;

        public string PortName => _portName;

        /// <summary>
        /// 数据队列--存放接收到的数据
        /// </summary>
        public Queue ReadQueue => _readQueue;

        /// <summary>
        /// 消息队列--主要用于显示日志
        /// </summary>
        public Queue MsgQueue => _msgQueue;

        /// <summary>
        /// Defaults are no parity, 8 data bits, one stop bit, and 500 read and write timeouts.
        /// </summary>
        public SerialThread(string portName, int baudRate, Parity parity=Parity.None, int dataBits=8, StopBits stopBits=StopBits.One, int readTimeout=500, int writeTimeOut=500)
        {
            _portName = portName;
            _baudRate = baudRate;
            _parity = parity;
            _dataBits = dataBits;
            _stopBits = stopBits;
            _readTimeout = readTimeout;
            _writeTimeOut = writeTimeOut;
            _readQueue = Queue.Synchronized(new Queue());
            _msgQueue = Queue.Synchronized(new Queue());
        }
        
        
        /// <summary>
        /// 开启串口
        /// </summary>
        public void Open()
        {
            // 已经开启则关闭
            if (_isOpened)
            {
                Close();
            }
            // Reopening closes the old port first. On failure the port is cleared and only
            // Open_Failure is queued. The reader thread starts only after a successful open, and
            // any previous reader is aborted first.
            try
            {
                // RTS and DTR are enabled and handshaking is off; the timeouts limit how long a
                // single Read or Write may block.
                _serialPort = new SerialPort(_portName, _baudRate, _parity, _dataBits, _stopBits)
                {
                    // if set RTS/DTS 
                    RtsEnable = true,
                    DtrEnable = true,
                    // not set, if set causes the problem of can not send in STM32
                    Handshake = Handshake.None,

                    // if need, set the timeout
                    WriteTimeout = _writeTimeOut,
                    ReadTimeout = _readTimeout
                };
                _serialPort.Open();
                _isOpened = true;
                _msgQueue.Enqueue(SerialMessage.Open_Success);
            }
            catch (Exception ex)
            {
                _serialPort = null;
                _isOpened = false;
                _msgQueue.Enqueue(SerialMessage.Open_Failure);
                Debug.Error("Open serial port failure,message:"+ ex.Message);
            }
            finally
            {
                if (_isOpened)
                {
                    if (_readThread != null)
                    {
                        ThreadAbort();
                    }
                    ThreadStart();
                }
            }
        }

        /// <summary>
        /// Ignored while closed; a failed write is logged and queued as Write_Failure, but the port
        /// stays open.
        /// </summary>
        public void Write(byte[] data)
        {
            if (!_isOpened)
            {
                return;
            }
            try
            {
                _serialPort.Write(data,0,data.Length);
            }
            catch (Exception ex)
            {
                _msgQueue.Enqueue(SerialMessage.Write_Failure);
                Debug.Error("Write data failure,message:"+ ex.Message);
            }
        }
        
        /// <summary>
        /// 关闭串口
        /// </summary>
        public void Close()
        {
            if (_serialPort == null)
            {
                return;
            }

            // Aborts the reader before closing the port. The finally block always clears the port
            // and the open flag, which also ends the RunForever loop.
            try
            {
                ThreadAbort();
                _serialPort.Close();
                _msgQueue.Enqueue(SerialMessage.Close_Success);
            }
            catch (Exception ex)
            {
                _msgQueue.Enqueue(SerialMessage.Close_Failure);
                Debug.Error("Close serial port failure,message:"+ ex.Message);
            }
            finally
            {
                _serialPort = null;
                _isOpened = false;
            }
        }
        
        /// <summary>
        /// 启动线程
        /// </summary>
        private void ThreadStart()
        {
            // A new Thread is created only when none is held; ThreadAbort clears the field, so
            // each successful open gets a fresh thread.
            _readThread ??= new Thread(RunForever);
            _readThread.Start();
        }
        
        /// <summary>
        /// 关闭线程
        /// </summary>
        private void ThreadAbort()
        {
            if (_readThread != null)
            {
                // .NET has no Thread.Abort: RunForever ends once _readThread no longer names its
                // thread, and Close waits for it unless the reader itself is closing the port.
                var readThread = _readThread;
                _readThread = null;
                if (readThread != Thread.CurrentThread) readThread.Join();
            }
        }
        
        /// <summary>
        /// 启动读取线程
        /// </summary>
        private void RunForever()
        {
            // Polls rather than using the DataReceived event, sleeping 1 ms between checks, until
            // Close clears _isOpened.
            while (_isOpened && _readThread == Thread.CurrentThread)
            {
                OnDataReceived();
                Thread.Sleep(1);
            }
        }
        
        /// <summary>
        /// 串口收到消息时的处理函数
        /// </summary>
        private void OnDataReceived()
        {
            try
            {
                // Reads every byte buffered right now and queues it as one array; frame boundaries
                // are left to the consumer.
                if (_serialPort.BytesToRead <= 0)
                {
                    return;
                }
                var dataCount = _serialPort.BytesToRead;
                var data = new byte[dataCount];
                var readCount = _serialPort.Read(data, 0, dataCount);
                if (readCount <= 0)
                {
                    return;
                }
                _readQueue.Enqueue(data);
            }
            catch (Exception ex)
            {
                // InvalidOperationException or IOException counts as the port going away, so
                // Disconnect is queued and the port is closed; any other error only queues
                // Read_Failure, and polling continues.
                if (ex is InvalidOperationException or IOException)
                {
                    _msgQueue.Enqueue(SerialMessage.Disconnect);
                    Close();
                }
                else
                {
                    _msgQueue.Enqueue(SerialMessage.Read_Failure);
                }
                Debug.Error("Receive data failure,message:" + ex.Message);
            }
        }
    }
}
