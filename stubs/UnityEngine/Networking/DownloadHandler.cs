// Stand-in for UnityEngine.Networking's download and upload handlers: a handler receives the whole
// body when its request finishes (on the main thread) and keeps it, or what it decodes from it.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        private byte[] _data;

        public byte[] data => _data;

        public string text => _data == null ? null : Encoding.UTF8.GetString(_data);

        public string error { get; protected set; }

        /// <summary>Takes the finished body; false (with <see cref="error"/> set) when it cannot be decoded.</summary>
        internal virtual bool Receive(byte[] body, string url)
        {
            _data = body;
            return true;
        }

        public virtual void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D _texture;

        public Texture2D texture => _texture;

        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;

        internal override bool Receive(byte[] body, string url)
        {
            base.Receive(body, url);
            _texture = new Texture2D(2, 2);
            if (!_texture.LoadImage(body))
            {
                _texture = null;
                error = "Failed to decode texture";
                return false;
            }
            _texture.name = Path.GetFileNameWithoutExtension(url);
            return true;
        }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private AudioClip _audioClip;

        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
        }

        public AudioClip audioClip => _audioClip;

        public static AudioClip GetContent(UnityWebRequest www) => ((DownloadHandlerAudioClip)www.downloadHandler).audioClip;

        internal override bool Receive(byte[] body, string url)
        {
            base.Receive(body, url);
            _audioClip = AudioDecoder.Decode(body, Path.GetFileNameWithoutExtension(url));
            if (_audioClip == null)
            {
                error = "Failed to decode audio clip";
                return false;
            }
            return true;
        }
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }

        public string contentType { get; set; }

        public virtual void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }
}
