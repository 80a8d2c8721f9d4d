// Stand-in for UnityEngine.WWWForm: form fields encoded as application/x-www-form-urlencoded, or as
// multipart/form-data once binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<(string name, byte[] value, string fileName, string mimeType)> _fields =
            new List<(string, byte[], string, string)>();
        private readonly string _boundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N");
        private bool _multipart;

        public void AddField(string fieldName, string value) =>
            _fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? string.Empty), null, null));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            _multipart = true;
            _fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = _multipart
                ? "multipart/form-data; boundary=\"" + _boundary + "\""
                : "application/x-www-form-urlencoded"
        };

        public byte[] data
        {
            get
            {
                var stream = new MemoryStream();
                if (!_multipart)
                {
                    var parts = new List<string>();
                    foreach (var f in _fields)
                    {
                        parts.Add(Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.value)));
                    }
                    return Encoding.ASCII.GetBytes(string.Join("&", parts));
                }
                foreach (var f in _fields)
                {
                    var head = "--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"" +
                               (f.fileName != null ? "; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mimeType : "") +
                               "\r\n\r\n";
                    Write(stream, head);
                    stream.Write(f.value, 0, f.value.Length);
                    Write(stream, "\r\n");
                }
                Write(stream, "--" + _boundary + "--\r\n");
                return stream.ToArray();
            }
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
