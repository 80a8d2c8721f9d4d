/*
 * Holds an RGB colour change with optional flicker: the target colour as three bytes, whether it
 * flickers, and a flicker count. Clone copies every field into a new instance, and IsEquals
 * compares them all exactly.
 */
using UnityEngine;

namespace SolraDor.Design
{
    public sealed class RGBGradientCmdData : BaseCmdData
    {
        private byte _r;
        private byte _g;
        private byte _b;

        /// <summary>
        /// The flag and the count are stored independently, so a count is kept even while Flicker
        /// is false.
        /// </summary>
        private bool _flicker;
        private int _flickerCount;

        public byte R
        {
            get => _r;
            set => _r = value;
        }

        public byte G
        {
            get => _g;
            set => _g = value;
        }

        public byte B
        {
            get => _b;
            set => _b = value;
        }

        /// <summary>
        /// Reading always gives alpha 255, and a written alpha is dropped, so only R, G and B are
        /// stored.
        /// </summary>
        public Color32 Color32
        {
            get => new(_r, _g, _b, 255);
            set
            {
                _r = value.r;
                _g = value.g;
                _b = value.b;
            }
        }

        public bool Flicker
        {
            get => _flicker;
            set => _flicker = value;
        }

        public int FlickerCount
        {
            get => _flickerCount;
            set => _flickerCount = value;
        }

        /// <summary>
        /// Maps the stored count to the UI number as (count - 1) / 2, and back as value * 2 + 1.
        /// Example: UI value 3 stores 7, and 7 reads back as 3. An even stored count such as 6
        /// reads as 2 because the division truncates.
        /// </summary>
        public int UIFlickerCount
        {
            get => (_flickerCount - 1) / 2;
            set => _flickerCount = value * 2 + 1;
        }

        public RGBGradientCmdData(int delayTime, byte r, byte g, byte b, bool flicker, int flickerCount) : base(delayTime,
            CmdType.RGBGradient)
        {
            _r = r;
            _g = g;
            _b = b;

            _flicker = flicker;
            _flickerCount = flickerCount;
        }

        public override BaseCmdData Clone()
        {
            return new RGBGradientCmdData(_delayTime, _r, _g, _b, _flicker, _flickerCount);
        }

        public override bool IsEquals(BaseCmdData cmdData)
        {
            if (cmdData is RGBGradientCmdData tmpCmdData)
            {
                if (_delayTime != cmdData.DelayTime) return false;
                if (_cmdType != cmdData.CmdType) return false;

                if (_r != tmpCmdData.R) return false;
                if (_g != tmpCmdData.G) return false;
                if (_b != tmpCmdData.B) return false;

                if (_flicker != tmpCmdData.Flicker) return false;
                if (_flickerCount != tmpCmdData.FlickerCount) return false;

                return true;
            }

            return false;
        }
    }
}
