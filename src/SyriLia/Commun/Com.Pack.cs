/*
 * Models a framed message as four byte sections filled in order: head code, head, body and
 * checksum, each with its own length and fill position. The Init methods allocate one section at a
 * time and advance ReceivedStep to match, so a reader calls InitHeadCode, then InitHead, InitBody
 * and InitChecksum as each length becomes known. ToArray joins whatever sections exist back into
 * one frame. CheckCode, supplied by each subclass, decides whether the filled frame is valid:
 * serial packets check a byte-sum checksum, while socket packets accept every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using SyriLia.Common;

namespace SyriLia.Commun
{
    #region - 串口消息数据包

    /// <summary>
    /// 消息数据包基类
    /// </summary>
    public abstract class BaseMsgPack
    {
        /// <summary>
        /// Which section is being filled; each Init method sets it to the section it has just
        /// allocated.
        /// </summary>
        protected ReceivedStep _receivedStep;

        /// <summary>
        /// Each section keeps a length, a buffer and an index that counts how many of its bytes
        /// have been written so far.
        /// </summary>
        protected int _headCodeLen;
        protected byte[] _headCode;
        protected int _headCodeIndex;
        protected int _headLen;
        protected byte[] _head;
        protected int _headIndex;
        protected int _bodyLen;
        protected byte[] _body;
        protected int _bodyIndex;
        protected int _checksumLen;
        protected byte[] _checksum;
        protected int _checksumIndex;


        public ReceivedStep ReceivedStep
        {
            get { return _receivedStep; }
        }

        public int HeadCodeLen
        {
            get { return _headCodeLen; }
        }

        public byte[] HeadCode
        {
            get { return _headCode; }
            set { _headCode = value; }
        }

        public int HeadCodeIndex
        {
            get { return _headCodeIndex; }
            set { _headCodeIndex = value; }
        }

        public int HeadLen
        {
            get { return _headLen; }
        }

        public byte[] Head
        {
            get { return _head; }
            set { _head = value; }
        }

        public int HeadIndex
        {
            get { return _headIndex; }
            set { _headIndex = value; }
        }

        public int BodyLen
        {
            get { return _bodyLen; }
        }

        public byte[] Body
        {
            get { return _body; }
            set { _body = value; }
        }

        public int BodyIndex
        {
            get { return _bodyIndex; }
            set { _bodyIndex = value; }
        }

        public int ChecksumLen
        {
            get { return _checksumLen; }
        }

        public byte[] Checksum
        {
            get { return _checksum; }
            set { _checksum = value; }
        }

        public int ChecksumIndex
        {
            get { return _checksumIndex; }
            set { _checksumIndex = value; }
        }

        protected BaseMsgPack()
        {
            _receivedStep = ReceivedStep.HeadCode;
        }

        /// <summary>
        /// Starts a new frame: reallocates the head code from the length set by the subclass
        /// constructor and drops the later sections, so ToArray returns only the head code until
        /// they are initialised again.
        /// </summary>
        public void InitHeadCode()
        {
            _headCode = new byte[_headCodeLen];
            _headCodeIndex = 0;
            _receivedStep = ReceivedStep.HeadCode;
            _head = null;
            _body = null;
            _checksum = null;
        }

        public void InitHead(int len)
        {
            // A zero or negative length throws before any state changes, so the previous step
            // stays current.
            if (len <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(len));
            }

            _headLen = len;
            _head = new byte[len];
            _headIndex = 0;
            _receivedStep = ReceivedStep.Head;
        }

        public void InitBody(int len)
        {
            if (len <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(len));
            }

            _bodyLen = len;
            _body = new byte[len];
            _bodyIndex = 0;
            _receivedStep = ReceivedStep.Body;
        }

        public void InitChecksum(int len)
        {
            if (len <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(len));
            }

            _checksumLen = len;
            _checksum = new byte[len];
            _checksumIndex = 0;
            _receivedStep = ReceivedStep.Checksum;
        }

        public abstract bool CheckCode();

        /// <summary>
        /// Sections are appended in wire order and null or empty ones are skipped, so a packet
        /// holding only head code and body yields just those bytes.
        /// </summary>
        public byte[] ToArray()
        {
            var result = new List<byte>();

            if (_headCode != null && _headCode.Length > 0)
            {
                result.AddRange(_headCode);
            }

            if (_head != null && _head.Length > 0)
            {
                result.AddRange(_head);
            }

            if (_body != null && _body.Length > 0)
            {
                result.AddRange(_body);
            }

            if (_checksum != null && _checksum.Length > 0)
            {
                result.AddRange(_checksum);
            }

            return result.ToArray();
        }
    }

    /// <summary>
    /// 串口通讯消息数据包
    /// </summary>
    public sealed class SerialMsgPack : BaseMsgPack
    {
        private SerialMsgPackType _msgPackType;

        public SerialMsgPackType MsgPackType
        {
            get { return _msgPackType; }
            set { _msgPackType = value; }
        }

        public SerialMsgPack()
        {
            // The head code length comes from CommunUtility and stays fixed for the packet's
            // lifetime.
            _headCodeLen = CommunUtility.GetSerialHeadCodeLen();
            _headCode = new byte[_headCodeLen];
        }

        /// <summary>
        /// Needs InitChecksum to have run, because the checksum buffer is read on every path.
        /// </summary>
        public override bool CheckCode()
        {
            // An Anchor packet whose first checksum byte is 0xEE passes without any summing.
            if (_msgPackType == SerialMsgPackType.Anchor && _checksum[0] == 0XEE)
            {
                return true;
            }

            // The running total is a byte, so it wraps modulo 256: head code, head and body sums
            // of 200, 100 and 10 give 54.
            byte sum = 0;

            if (_headCode != null && _headCode.Length > 0)
            {
                sum += _headCode.Sum();
            }

            if (_head != null && _head.Length > 0)
            {
                sum += _head.Sum();
            }

            if (_body != null && _body.Length > 0)
            {
                sum += _body.Sum();
            }

            // The frame is valid when this wrapped total equals the sum of the checksum bytes.
            return sum == _checksum.Sum();
        }
    }

    #endregion

    #region - 网络消息数据包

    /// <summary>
    /// 网络通讯消息数据包
    /// </summary>
    public sealed class SocketMsgPack : BaseMsgPack
    {
        private SocketMsgPackType _msgPackType;

        public SocketMsgPackType MsgPackType
        {
            get { return _msgPackType; }
            set { _msgPackType = value; }
        }

        public SocketMsgPack()
        {
            _headCodeLen = CommunUtility.GetSocketHeadCodeLen();
            _headCode = new byte[_headCodeLen];
        }

        /// <summary>
        /// Socket packets carry no checksum test, so every frame is accepted.
        /// </summary>
        public override bool CheckCode()
        {
            return true;
        }
    }

    #endregion
}
