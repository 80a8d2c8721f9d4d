/*
 * Wraps a Unity AudioClip together with its sample array and an optional working copy used for
 * fade edits. The original samples come from the constructor, ResetValue or InitOrgData. FadeData
 * creates the copy on first read, and from then on Data returns the copy instead of the originals.
 * ApplyAndClearFade writes the copy over the originals, and Clear and ResetValue destroy the clip
 * they held.
 */
using SyriLia.Audios;
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// Audio Clip Data.
    /// </summary>
    public sealed class AudioClipData : BaseAudioData
    {
        /// <summary>
        /// 获取区域音频片段。
        /// </summary>
        private AudioClip _audioClip;

        /// <summary>
        /// Original data.
        /// </summary>
        private float[] _orgData;

        /// <summary>
        /// Effect data.
        /// </summary>
        private float[] _fadeData;

        /// <summary>
        /// Audio clip.
        /// </summary>
        public AudioClip AudioClip => _audioClip;

        /// <summary>
        /// 获取频率。
        /// </summary>
        public override int HZ => _audioClip.frequency;

        /// <summary>
        /// 获取音轨。
        /// </summary>
        public override int Channels => _audioClip.channels;

        /// <summary>
        /// 获取样本。
        /// </summary>
        public override int Samples => _audioClip.samples;

        /// <summary>
        /// Get original data.
        /// </summary>
        public float[] OrgData => _orgData;

        /// <summary>
        /// 获取数据或特效数据。
        /// </summary>
        public override float[] Data => _fadeData ?? _orgData;

        /// <summary>
        /// 获取特效数据。
        /// </summary>
        public float[] FadeData
        {
            get
            {
                // The copy is made only on first access, so fade edits leave _orgData untouched
                // until they are applied. _orgData must already be set.
                if (_fadeData == null)
                {
                    int length = _orgData.Length;
                    _fadeData = new float[length];
                    System.Array.Copy(_orgData, _fadeData, length);
                }

                return _fadeData;
            }
        }

        /// <summary>
        /// 设置 Audio Clip。
        /// </summary>
        /// <param name="audioClip"></param>
        public AudioClipData(AudioClip audioClip)
        {
            _audioClip = audioClip;
        }

        public AudioClipData(AudioClip audioClip, float[] orgData)
        {
            _audioClip = audioClip;
            _orgData = orgData;
        }

        public void InitOrgData()
        {
            var audioClip = _audioClip;
            // The length is samples times channels, because GetData fills the array with
            // interleaved channel values. For example, 44100 samples in stereo need 88200 floats.
            var clipData = new float[audioClip.samples * audioClip.channels];
            audioClip.GetData(clipData, 0);
            _orgData = clipData;
        }

        /// <summary>
        /// Reset value.
        /// </summary>
        /// <param name="audioClip"></param>
        /// <param name="orgData"></param>
        public void ResetValue(AudioClip audioClip, float[] orgData)
        {
            // The old clip is destroyed before the new one is stored, so this object owns
            // whichever clip it holds.
            if (_audioClip != null)
                Object.Destroy(_audioClip);

            _audioClip = audioClip;
            _orgData = orgData;
            // Dropping the fade copy makes Data return the new originals.
            _fadeData = null;
        }

        public void ApplyAndClearFade()
        {
            // Copies the fade samples into the originals but keeps _fadeData, so Data and FadeData
            // still return the same working copy. Nothing happens when no copy exists.
            _fadeData?.CopyTo(_orgData, 0);
        }

        /// <summary>
        /// Clear all.
        /// </summary>
        public void Clear()
        {
            ClearData();
            // Clears both arrays before destroying the clip.
            Object.Destroy(_audioClip);
        }

        /// <summary>
        /// Clear data only.
        /// </summary>
        public void ClearData()
        {
            _orgData = null;
            _fadeData = null;
        }
    }
}
