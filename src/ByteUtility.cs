/*
 * Little-endian conversions between integers and byte arrays, with the lowest byte first.
 */
using System.Collections.Generic;
using System.Linq;

namespace SolraDor
{
    public static class ByteUtility
    {
        /// <summary>
        /// Keeps only the low 16 bits, so 0x12345 gives {0x45, 0x23}.
        /// </summary>
        public static byte[] ToByte2(this int value)
        {
            var bytes = new byte[2] { 0, (byte)((value & 0xFF00) >> 8) };
            bytes[0] = (byte)(value & 0xFF);
            return bytes;
        }
        public static byte[] ToByte2(this ushort value)
        {
            var bytes = new byte[2]{ 0, (byte)((value & 0xFF00) >> 8) };
            bytes[0] = (byte)(value & 0xFF);
            return bytes;
        }

        /// <summary>
        /// Returns a four-byte array typed as IEnumerable&lt;byte&gt;.
        /// </summary>
        public static IEnumerable<byte> ToByte4(this uint value)
        {
            var bytes = new byte[4]{0,0,0,(byte)((value & 0xFF000000) >> 24) };
            bytes[2] = (byte)((value & 0xFF0000) >> 16);
            bytes[1] = (byte)((value & 0xFF00) >> 8);
            bytes[0] = (byte)(value & 0xFF);
            return bytes;
        }
        public static byte[] ToByte4(this int value)
        {
            var bytes = new byte[4]{ 0,0,0,(byte)((value & 0xFF000000L)>>24) };
            bytes[2] = (byte)((value & 0xFF0000) >> 16);
            bytes[1] = (byte)((value & 0xFF00) >> 8);
            bytes[0] = (byte)(value & 0xFF);
            return bytes;
        }
        public static int ToInt(this byte[] data)
        {
            if (data is null || data.Length > 4) return 0;
            // Byte i is shifted left by 8·i bits and the results are added, so {0x34, 0x12} gives
            // 0x1234. Null, or more than four bytes, returns 0, and an empty array sums to 0.
            return data.Select((t,i)=> t << (8 * i)).Sum();
        }
        public static ushort ToUshort(this byte[] data)
        {
            // Only exactly two bytes convert; anything else returns 0.
            if (data is null || data.Length != 2) return 0;
            return (ushort)data.Select((t,i)=> t << (8 * i)).Sum();
        }
    }
}
