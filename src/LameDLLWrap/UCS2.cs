/*
 * Converts strings to UTF-16 byte arrays and back. GetBytes writes little-endian UTF-16,
 * optionally preceded by its FF FE byte-order mark and followed by a two-byte zero terminator.
 * GetString strips both again, and when it finds a big-endian FE FF mark it decodes with a
 * big-endian encoding instead.
 */
using System.IO;
using System.Text;

namespace LameDLLWrap
{
    public static class UCS2
    {
        public static byte[] GetBytes(string text, bool addBOM = true, bool addTerminator = true)
        {
            Encoding enc = Encoding.Unicode;
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter str = new BinaryWriter(ms))
                {
                    if (addBOM) {
                        str.Write(enc.GetPreamble());
                    }
                    str.Write(enc.GetBytes(text));
                    if (addTerminator) {
                        str.Write(_terminator);
                    }
                    str.Flush();
                    return ms.ToArray();
                }
            }
        }

        public static string GetString(byte[] bytes, int offset = 0, int length = int.MaxValue)
        {
            Encoding enc = Encoding.Unicode;
            // Clamps length to the bytes left after offset, so the default int.MaxValue means
            // "read to the end of the array".
            if (length > bytes.Length - offset) {
                length = bytes.Length - offset;
            }
            // The terminator is removed before the mark is checked; for example FF FE 41 00 00 00
            // becomes length 4, then offset 2 and length 2, which decodes as "A".
            if (length >= 2 && bytes[offset + length - 2] == 0 && bytes[offset + length - 1] == 0) {
                length -= 2;
            }
            if (length >= 2)
            {
                if (bytes[offset] == 0xFF && bytes[offset + 1] == 0xFE)
                {
                    offset += 2;
                    length -= 2;
                }
                else if (bytes[offset] == 0xFE && bytes[offset + 1] == 0xFF)
                {
                    // The big-endian encoding is looked up on first use and then kept in UCS for
                    // later calls.
                    if (UCS == null) {
                        UCS = Encoding.GetEncoding("UTF-16BE");
                    }
                    enc = UCS;
                    offset += 2;
                    length -= 2;
                }
            }
            return enc.GetString(bytes, offset, length);
        }

        private static readonly byte[] _terminator = new byte[2];
        private static Encoding UCS;
    }
}
