/*
 * Holds an HSV colour change with optional flicker: integer hue, saturation and value, plus a
 * flicker flag and count. Clone copies every field, and IsEquals compares them exactly.
 */
using UnityEngine;

namespace SolraDor.Design
{
    public sealed class HSVGradientCmdData : BaseCmdData
    {
        private int _h;
        private int _s;
        private int _v;

        private bool _flicker;
        private int _flickerCount;

        public int H
        {
            get => _h;
            set => _h = value;
        }

        public int S
        {
            get => _s;
            set => _s = value;
        }

        public int V
        {
            get => _v;
            set => _v = value;
        }

        /// <summary>
        /// Computed by CommandUtility.HSVToRGB on every read rather than stored, so it follows H, S
        /// and V as soon as they change.
        /// </summary>
        public Color Color => CommandUtility.HSVToRGB(_h, _s, _v);

        public bool Flicker
        {
            get => _flicker;
            set => _flicker = value;
        }

        /// <summary>
        /// This is the raw stored count; there is no UI conversion here like UIFlickerCount on
        /// RGBGradientCmdData.
        /// </summary>
        public int FlickerCount
        {
            get => _flickerCount;
            set => _flickerCount = value;
        }

        public HSVGradientCmdData(int delayTime, int h, int s, int v, bool flicker, int flickerCount) : base(delayTime,
            CmdType.HSVGradient)
        {
            _h = h;
            _s = s;
            _v = v;

            _flicker = flicker;
            _flickerCount = flickerCount;
        }

        public override BaseCmdData Clone()
        {
            return new HSVGradientCmdData(_delayTime, _h, _s, _v, _flicker, _flickerCount);
        }

        /// <summary>
        /// Any other data type, null included, fails the is pattern and compares unequal.
        /// </summary>
        public override bool IsEquals(BaseCmdData cmdData)
        {
            if (cmdData is HSVGradientCmdData tmpCmdData)
            {
                if (_delayTime != cmdData.DelayTime) return false;
                if (_cmdType != cmdData.CmdType) return false;

                if (_h != tmpCmdData.H) return false;
                if (_s != tmpCmdData.S) return false;
                if (_v != tmpCmdData.V) return false;

                if (_flicker != tmpCmdData.Flicker) return false;
                if (_flickerCount != tmpCmdData.FlickerCount) return false;

                return true;
            }

            return false;
        }
    }
}
