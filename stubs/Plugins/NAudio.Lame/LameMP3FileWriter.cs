/*
 * Stand-in for NAudio.Lame's LameMP3FileWriter: a write-only stream that takes 16-bit PCM in the
 * given wave format and writes it to a file as constant-bit-rate MP3, handing the encoding on to
 * the system's LAME library (libmp3lame.so.0, Debian package libmp3lame0). Disposing it flushes
 * the encoder and closes the file.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using NAudio.Wave;

namespace NAudio.Lame
{
    public class LameMP3FileWriter : Stream
    {
        private const string LAME = "libmp3lame.so.0";
        private const int MPEG_MODE_MONO = 3;

        private readonly FileStream _outStream;
        private readonly int _channels;
        private IntPtr _lame;
        private byte[] _mp3Buffer = new byte[8192];
        private byte[] _pending = new byte[0];

        /// <summary>
        /// bitRate is in kbit/s.
        /// </summary>
        public LameMP3FileWriter(string outFileName, WaveFormat format, int bitRate)
        {
            // The format's encoding and bits per sample are not checked, so every write is read as
            // 16-bit PCM; NAudio.Lame itself also takes 32-bit IEEE float input and rejects other
            // formats with an ArgumentException.
            _channels = format.Channels;
            _lame = lame_init();
            lame_set_in_samplerate(_lame, format.SampleRate);
            lame_set_num_channels(_lame, _channels);
            lame_set_brate(_lame, bitRate);
            lame_set_bWriteVbrTag(_lame, 0);
            if (_channels == 1)
            {
                lame_set_mode(_lame, MPEG_MODE_MONO);
            }

            if (lame_init_params(_lame) < 0)
            {
                lame_close(_lame);
                throw new ArgumentException("LAME cannot encode this format", nameof(format));
            }

            _outStream = new FileStream(outFileName, FileMode.Create, FileAccess.Write);
        }

        public override bool CanRead => false;

        public override bool CanSeek => false;

        public override bool CanWrite => true;

        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Whole sample frames are encoded; a split frame waits for the next write.
            int blockAlign = 2 * _channels;
            byte[] data = new byte[_pending.Length + count];
            Buffer.BlockCopy(_pending, 0, data, 0, _pending.Length);
            Buffer.BlockCopy(buffer, offset, data, _pending.Length, count);
            int frames = data.Length / blockAlign;
            _pending = data.AsSpan(frames * blockAlign).ToArray();
            if (frames == 0)
            {
                return;
            }

            short[] pcm = new short[frames * _channels];
            Buffer.BlockCopy(data, 0, pcm, 0, frames * blockAlign);
            int size = frames * 5 / 4 + 7200;
            if (_mp3Buffer.Length < size)
            {
                _mp3Buffer = new byte[size];
            }

            int written = _channels == 1
                ? lame_encode_buffer(_lame, pcm, pcm, frames, _mp3Buffer, _mp3Buffer.Length)
                : lame_encode_buffer_interleaved(_lame, pcm, frames, _mp3Buffer, _mp3Buffer.Length);
            if (written < 0)
            {
                throw new IOException("LAME encoding failed: " + written);
            }

            _outStream.Write(_mp3Buffer, 0, written);
        }

        /// <summary>
        /// Does nothing: flushing the encoder ends the stream, which only Dispose does.
        /// </summary>
        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (_lame != IntPtr.Zero)
            {
                int written = lame_encode_flush(_lame, _mp3Buffer, _mp3Buffer.Length);
                lame_close(_lame);
                _lame = IntPtr.Zero;
                if (written > 0)
                {
                    _outStream.Write(_mp3Buffer, 0, written);
                }

                _outStream.Dispose();
            }

            base.Dispose(disposing);
        }

        #region libmp3lame
        [DllImport(LAME)] private static extern IntPtr lame_init();
        [DllImport(LAME)] private static extern int lame_set_in_samplerate(IntPtr gfp, int rate);
        [DllImport(LAME)] private static extern int lame_set_num_channels(IntPtr gfp, int channels);
        [DllImport(LAME)] private static extern int lame_set_brate(IntPtr gfp, int brate);
        [DllImport(LAME)] private static extern int lame_set_mode(IntPtr gfp, int mode);
        [DllImport(LAME)] private static extern int lame_set_bWriteVbrTag(IntPtr gfp, int writeTag);
        [DllImport(LAME)] private static extern int lame_init_params(IntPtr gfp);
        [DllImport(LAME)] private static extern int lame_encode_buffer(IntPtr gfp, short[] left, short[] right, int samples, byte[] mp3Buffer, int mp3BufferSize);
        [DllImport(LAME)] private static extern int lame_encode_buffer_interleaved(IntPtr gfp, short[] pcm, int samples, byte[] mp3Buffer, int mp3BufferSize);
        [DllImport(LAME)] private static extern int lame_encode_flush(IntPtr gfp, byte[] mp3Buffer, int mp3BufferSize);
        [DllImport(LAME)] private static extern int lame_close(IntPtr gfp);
        #endregion
    }
}
