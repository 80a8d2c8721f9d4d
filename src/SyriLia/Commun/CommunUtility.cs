/*
 * Supplies both transports with the numbers their frame parsers need: byte/int conversion, the
 * head code of each frame type and, per type, the head, body and checksum lengths and whether the
 * frame is passed on. Head codes are built once, on first use, from the message-type enums: two
 * big-endian bytes per serial type and one byte per socket type. Received bytes are matched
 * against these codes. Some body lengths are fixed and others are read from the received head, so
 * the head must be complete before the body length is asked for. Serial devices are listed through
 * a native library, and each comma-separated description is parsed into a SerialDeviceInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

namespace SyriLia.Commun
{
    public static class CommunUtility
    {
        #region 通用

        /// <summary>
        ///     整数转两字节字符
        /// </summary>
        public static byte[] ToByte2(this int value)
        {
            // Keeps the low 16 bits, most significant byte first: 300 gives {1, 44}, and higher
            // bits are dropped, so 65536 gives {0, 0}.
            var r = new byte[] { 0, (byte)(value & 0xFF) };
            r[0] = (byte)((value & 0xFF00) >> 8);
            return r;
        }

        /// <summary>
        ///     字符转整数
        /// </summary>
        public static int ToInt(this byte[] data)
        {
            // Null or more than four bytes throws; an empty array gives 0.
            if (data == null || data.Length > 4) throw new ArgumentOutOfRangeException(nameof(data));
            // Reads the least significant byte first, the opposite order to ToByte2: {0x34, 0x12}
            // gives 0x1234 (4660), while {0x12, 0x34} gives 0x3412.
            return data.Select((t, i) => t << (8 * i)).Sum();
        }

        #endregion

        #region 串口通讯

        /// <summary>
        /// Returns how many device entries spapDeviceList can be asked for.
        /// </summary>
        [DllImport("spap", EntryPoint = "spapDeviceListAvailable", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int spapDeviceListAvailable();

        /// <summary>
        /// Fills deviceInfo with one comma-separated description of up to buffer_size characters;
        /// the int it returns is compared against SerialDeviceType.
        /// </summary>
        [DllImport("spap", EntryPoint = "spapDeviceList", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int spapDeviceList(int deviceNum, [MarshalAs(UnmanagedType.LPStr)] StringBuilder deviceInfo, int buffer_size);

        /// <summary>
        ///     获取已连接设备列表
        /// </summary>
        public static SerialCommun.SerialDeviceInfo[] GetConnectedDeviceList(SerialDeviceType deviceType)
        {
            // Each entry is fetched once and reused by the two passes below: the first counts
            // matches to size the array, the second fills it.
            var deviceCount = spapDeviceListAvailable();
            var deviceInfos = new StringBuilder[deviceCount];
            var deviceTypes = new int[deviceCount];
            for (var i = 0; i < deviceCount; i++)
            {
                deviceInfos[i] = new StringBuilder(1024);
                deviceTypes[i] = spapDeviceList(deviceNum: i, deviceInfo: deviceInfos[i], buffer_size: 1024);
            }

            var connectDeviceCount = 0;
            for (var i = 0; i < deviceCount; i++)
            {
                var rst = deviceInfos[i].ToString().Split(',');
                // Entries of another type, or whose first field is the text null, are left out.
                if (deviceType == (SerialDeviceType)deviceTypes[i] && rst[0] != "null") connectDeviceCount++;
            }

            var index = 0;
            var result = new SerialCommun.SerialDeviceInfo[connectDeviceCount];
            for (var i = 0; i < deviceCount; i++)
            {
                var rst = deviceInfos[i].ToString().Split(',');
                if (deviceType == (SerialDeviceType)deviceTypes[i] && rst[0] != "null")
                {
                    // The field layout depends on the type: USB gives vendor, product, serial
                    // number and port; PCI drops the serial number; Bluetooth SPP has one field,
                    // used as both serial number and port.
                    switch (deviceType)
                    {
                        case SerialDeviceType.USB:
                            result[index] = new SerialCommun.SerialDeviceInfo
                            {
                                Vendor = rst[0],
                                Product = rst[1],
                                SerialNumber = rst[2],
                                PortName = rst[3]
                            };
                            break;
                        case SerialDeviceType.PCI:
                            result[index] = new SerialCommun.SerialDeviceInfo
                            {
                                Vendor = rst[0],
                                Product = rst[1],
                                SerialNumber = "",
                                PortName = rst[2]
                            };
                            break;
                        case SerialDeviceType.BluetoothSSP:
                            result[index] = new SerialCommun.SerialDeviceInfo
                            {
                                Vendor = "",
                                Product = "",
                                SerialNumber = rst[0],
                                PortName = rst[0]
                            };
                            break;
                        default:
                            // Other types throw, but only when an entry of that type exists; with
                            // no matching entry an empty array is returned.
                            throw new ArgumentOutOfRangeException(nameof(deviceType), deviceType, null);
                    }

                    index++;
                }
            }

            return result;
        }

        /// <summary>
        /// Built on first use by GetSerialHeadCodeDic and shared by the serial lookups below.
        /// </summary>
        private static Dictionary<SerialMsgPackType, byte[]> _serialHeadCodeDic;

        /// <summary>
        ///     是否是串口帧头
        /// </summary>
        public static bool IsSerialHeadCode(params byte[] values)
        {
            if (_serialHeadCodeDic == null) _serialHeadCodeDic = GetSerialHeadCodeDic();
            // Prefix test: true if the given bytes are the start of any serial head code, so a
            // first byte can be checked before the second arrives. An empty argument matches
            // whenever any code exists.
            return _serialHeadCodeDic.Values.Where(headCode =>
            {
                if (headCode.Length < values.Length) return false;
                for (var index = 0; index < values.Length; index++)
                    if (headCode[index] != values[index])
                        return false;
                return true;
            }).Any();
        }

        /// <summary>
        ///     串口帧头长度
        /// </summary>
        public static int GetSerialHeadCodeLen()
        {
            // Matches the two bytes that ToByte2 gives each head code.
            return 2;
        }

        /// <summary>
        ///     获取串口数据包类型
        /// </summary>
        public static SerialMsgPackType GetSerialMsgPackType(byte[] headCode)
        {
            if (_serialHeadCodeDic == null) _serialHeadCodeDic = GetSerialHeadCodeDic();
            foreach (var kvp in _serialHeadCodeDic)
            {
                var curHeadCode = kvp.Value;
                // Unlike IsSerialHeadCode, this needs the full code; a length or bytes that differ
                // from every code give None.
                if (curHeadCode.Length == headCode.Length)
                {
                    var isSame = true;
                    for (var i = 0; i < headCode.Length; i++)
                    {
                        if (curHeadCode[i] != headCode[i])
                        {
                            isSame = false;
                            break;
                        }
                    }

                    if (isSame)
                        return kvp.Key;
                }
            }

            return SerialMsgPackType.None;
        }

        /// <summary>
        ///     串口数据包包头长度
        /// </summary>
        public static int GetSerialHeadLen(SerialMsgPackType msgPackType)
        {
            int result;
            switch (msgPackType)
            {
                case SerialMsgPackType.Anchor:
                    // -1 is below any real length, so a check for a positive head length fails for
                    // Anchor, Tag and Setting.
                    result = 0 - 1;
                    break;
                case SerialMsgPackType.Tag:
                    result = 0 - 1;
                    break;
                case SerialMsgPackType.Node0:
                    // The sums give 9 for Node0, 25 for Node1, 19 for Node3 and 8 for User.
                    result = 4 + 2 + 2 + 1;
                    break;
                case SerialMsgPackType.Node1:
                    result = 4 + 2 + 2 + 8 + 2 + 4 + 2 + 1;
                    break;
                case SerialMsgPackType.Node2:
                    result = 117;
                    break;
                case SerialMsgPackType.Node3:
                    result = 8 + 2 + 8 + 1;
                    break;
                case SerialMsgPackType.User:
                    result = 6 + 2;
                    break;
                case SerialMsgPackType.Setting:
                    result = 0 - 1;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(msgPackType), msgPackType, null);
            }

            return result;
        }

        /// <summary>
        ///     串口数据包数据体长度
        /// </summary>
        public static int GetSerialBodyLen(SerialMsgPackType msgPackType, byte[] head)
        {
            int result;
            switch (msgPackType)
            {
                case SerialMsgPackType.Anchor:
                    // Fixed at 893 bytes; Tag and Setting are fixed at 125.
                    result = 384 + 125 + 384;
                    break;
                case SerialMsgPackType.Tag:
                    result = 125;
                    break;
                case SerialMsgPackType.Node0:
                    // Node bodies are sized from the length field in the first two head bytes, so
                    // the head must already be filled.
                    result = GetNodeBodyLen(head);
                    break;
                case SerialMsgPackType.Node1:
                    result = GetNodeBodyLen(head);
                    break;
                case SerialMsgPackType.Node2:
                    result = GetNodeBodyLen(head);
                    break;
                case SerialMsgPackType.Node3:
                    result = GetNodeBodyLen(head);
                    break;
                case SerialMsgPackType.User:
                    // User bodies take their length from head bytes 6 and 7.
                    result = GetUserBodyLen(head);
                    break;
                case SerialMsgPackType.Setting:
                    result = 125;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(msgPackType), msgPackType, null);
            }

            return result;
        }

        /// <summary>
        ///     串口数据包校验位长度
        /// </summary>
        public static int GetSerialChecksumLen(SerialMsgPackType msgPackType)
        {
            int result;
            switch (msgPackType)
            {
                // Every serial type has a one-byte checksum; None or an unlisted value throws.
                case SerialMsgPackType.Anchor:
                    result = 1;
                    break;
                case SerialMsgPackType.Tag:
                    result = 1;
                    break;
                case SerialMsgPackType.Node0:
                    result = 1;
                    break;
                case SerialMsgPackType.Node1:
                    result = 1;
                    break;
                case SerialMsgPackType.Node2:
                    result = 1;
                    break;
                case SerialMsgPackType.Node3:
                    result = 1;
                    break;
                case SerialMsgPackType.User:
                    result = 1;
                    break;
                case SerialMsgPackType.Setting:
                    result = 1;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(msgPackType), msgPackType, null);
            }

            return result;
        }

        /// <summary>
        ///     是否接收串口数据包
        /// </summary>
        public static bool CanReceived(SerialMsgPackType msgPackType)
        {
            // Tag, Node2, Node3 and User are never accepted, and None gives false rather than
            // throwing, unlike the socket overload.
            return msgPackType == SerialMsgPackType.Node0 ||
                   msgPackType == SerialMsgPackType.Setting ||
                   msgPackType == SerialMsgPackType.Anchor ||
                   msgPackType == SerialMsgPackType.Node1;
        }

        /// <summary>
        ///     串口数据包类型字典
        /// </summary>
        private static Dictionary<SerialMsgPackType, byte[]> GetSerialHeadCodeDic()
        {
            var dic = new Dictionary<SerialMsgPackType, byte[]>();
            foreach (SerialMsgPackType msg in Enum.GetValues(typeof(SerialMsgPackType)))
            {
                // None is left out, so no head code maps to it and the lookups return it only on a
                // miss.
                if (msg == SerialMsgPackType.None)
                    continue;
                // Each head code is the enum value as two big-endian bytes; a value of 0x0102
                // gives {0x01, 0x02}.
                dic[msg] = ((int)msg).ToByte2();
            }

            return dic;
        }

        private static int GetNodeBodyLen(IReadOnlyList<byte> head)
        {
            // Reads head[0..1] least significant byte first, then subtracts 2, the head length and
            // 1; the 2 and the 1 equal the head-code and checksum lengths above. For Node0's
            // 9-byte head with head[0]=64 and head[1]=0: 64 - 2 - 9 - 1 = 52. A small length field
            // gives a negative result.
            return new[] { head[0], head[1] }.ToInt() - 2 - head.Count - 1;
        }

        private static int GetUserBodyLen(IReadOnlyList<byte> head)
        {
            // Least significant byte first: {0x10, 0x00} gives 16. The head must hold at least 8
            // bytes, which the User head length of 8 provides.
            return new[] { head[6], head[7] }.ToInt();
        }

        #endregion

        #region Socket通讯

        public static IPEndPoint GetLocalIPEndPoint(int localPort)
        {
            // IPAddress.Any binds the port on every local interface.
            return new IPEndPoint(IPAddress.Any, localPort);
        }

        /// <summary>
        ///     是否是Socket帧头
        /// </summary>
        public static bool IsSocketHeadCode(params byte[] values)
        {
            if (_socketHeadCodeDic == null) _socketHeadCodeDic = GetSocketHeadCodeDic();
            // Prefix test over single-byte codes. UdpSocket calls it one byte at a time to skip
            // bytes that cannot start a frame, meaning bytes equal to no type's value.
            return _socketHeadCodeDic.Values.Where(headCode =>
            {
                if (headCode.Length < values.Length) return false;
                for (var index = 0; index < values.Length; index++)
                    if (headCode[index] != values[index])
                        return false;
                return true;
            }).Any();
        }

        /// <summary>
        ///     Socket帧头长度
        /// </summary>
        public static int GetSocketHeadCodeLen()
        {
            // Matches the single byte each socket head code gets from its enum value.
            return 1;
        }

        /// <summary>
        ///     获取Socket数据包类型
        /// </summary>
        public static SocketMsgPackType GetSocketMsgPackType(byte[] headCode)
        {
            if (_socketHeadCodeDic == null) _socketHeadCodeDic = GetSocketHeadCodeDic();
            // Exact match only; anything else gives None, which the head-length and body-length
            // lookups would reject by throwing.
            foreach (var kvp in _socketHeadCodeDic)
            {
                var curHeadCode = kvp.Value;
                if (curHeadCode.Length == headCode.Length)
                {
                    var isSame = true;
                    for (var i = 0; i < headCode.Length; i++)
                    {
                        if (curHeadCode[i] != headCode[i])
                        {
                            isSame = false;
                            break;
                        }
                    }

                    if (isSame)
                        return kvp.Key;
                }
            }

            return SocketMsgPackType.None;
        }

        /// <summary>
        ///     Socket数据包包头长度
        /// </summary>
        public static int GetSocketHeadLen(SocketMsgPackType msgPackType)
        {
            int result;
            switch (msgPackType)
            {
                case SocketMsgPackType.Repeater:
                    // Repeater heads are 2 bytes and Wifi heads are 4; None throws, so it must be
                    // ruled out first, as UdpSocket does.
                    result = 2;
                    break;
                case SocketMsgPackType.Wifi:
                    result = 4;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(msgPackType), msgPackType, null);
            }

            return result;
        }

        /// <summary>
        ///     Socket数据包数据体长度
        /// </summary>
        public static int GetSocketBodyLen(SocketMsgPackType msgPackType, byte[] head)
        {
            int result;
            switch (msgPackType)
            {
                case SocketMsgPackType.Repeater:
                    // Only head[0] is read. Repeater uses it minus 1, so 10 gives 9 and 0 gives
                    // -1; Wifi uses it as is, from 0 to 255.
                    result = head[0] - 1;
                    break;
                case SocketMsgPackType.Wifi:
                    result = head[0];
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(msgPackType), msgPackType, null);
            }

            return result;
        }

        /// <summary>
        ///     Socket数据包校验位长度
        /// </summary>
        public static int GetSocketChecksumLen(SocketMsgPackType msgPackType)
        {
            int result;
            switch (msgPackType)
            {
                case SocketMsgPackType.Repeater:
                    // Repeater frames end with 1 checksum byte and Wifi frames with 2.
                    result = 1;
                    break;
                case SocketMsgPackType.Wifi:
                    result = 2;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(msgPackType), msgPackType, null);
            }

            return result;
        }

        /// <summary>
        ///     是否接收Socket数据包
        /// </summary>
        public static bool CanReceived(SocketMsgPackType msgPackType)
        {
            bool result;
            switch (msgPackType)
            {
                // Both real types are accepted; None throws here, unlike the serial overload,
                // which returns false.
                case SocketMsgPackType.Repeater:
                    result = true;
                    break;
                case SocketMsgPackType.Wifi:
                    result = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(msgPackType), msgPackType, null);
            }

            return result;
        }

        /// <summary>
        /// Built on first use and shared by the socket lookups above.
        /// </summary>
        private static Dictionary<SocketMsgPackType, byte[]> _socketHeadCodeDic;

        /// <summary>
        ///     Udp数据包类型字典
        /// </summary>
        private static Dictionary<SocketMsgPackType, byte[]> GetSocketHeadCodeDic()
        {
            var dic = new Dictionary<SocketMsgPackType, byte[]>();
            foreach (SocketMsgPackType msg in Enum.GetValues(typeof(SocketMsgPackType)))
            {
                if (msg == SocketMsgPackType.None)
                    continue;
                // One byte per type: the enum value cast to byte.
                dic[msg] = new[] { (byte)msg };
            }

            return dic;
        }

        #endregion
    }
}
