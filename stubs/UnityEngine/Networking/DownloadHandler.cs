// Stand-in for UnityEngine.Networking's download handlers: a handler receives the whole body when
// its request finishes (on the main thread) and keeps what it decodes from it.
using System.IO;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler
    {
        public string error { get; protected set; }

        /// <summary>Takes the finished body; false (with <see cref="error"/> set) when it cannot be decoded.</summary>
        internal abstract bool Receive(byte[] body, string url);
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D _texture;

        public Texture2D texture => _texture;

        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;

        internal override bool Receive(byte[] body, string url)
        {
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

        public AudioClip audioClip => _audioClip;

        public static AudioClip GetContent(UnityWebRequest www) => ((DownloadHandlerAudioClip)www.downloadHandler).audioClip;

        internal override bool Receive(byte[] body, string url)
        {
            _audioClip = AudioDecoder.Decode(body, Path.GetFileNameWithoutExtension(url));
            if (_audioClip == null)
            {
                error = "Failed to decode audio clip";
                return false;
            }
            return true;
        }
    }
}
