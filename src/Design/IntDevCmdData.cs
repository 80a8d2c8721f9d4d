/*
 * Holds an IntDev command as a duration and a colour stored in three bytes, without the flicker
 * settings of the gradient commands.
 */
using UnityEngine;

namespace SolraDor.Design
{
    public sealed class IntDevCmdData : BaseCmdData
    {
        private byte _r;
        private byte _g;
        private byte _b;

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
        /// Reading always gives alpha 255, and a written alpha is dropped.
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

        public IntDevCmdData(int delayTime, byte r, byte g, byte b) : base(delayTime, CmdType.IntDev)
        {
            _r = r;
            _g = g;
            _b = b;
        }

        /// <summary>
        /// All fields are value types, so the clone shares no state with this instance.
        /// </summary>
        public override BaseCmdData Clone()
        {
            return new IntDevCmdData(_delayTime, _r, _g, _b);
        }

        /// <summary>
        /// Equal only to another IntDevCmdData with matching DelayTime, R, G and B.
        /// </summary>
        public override bool IsEquals(BaseCmdData cmdData)
        {
            if (cmdData is IntDevCmdData tmpCmdData)
            {
                if (_delayTime != cmdData.DelayTime) return false;
                if (_cmdType != cmdData.CmdType) return false;

                if (_r != tmpCmdData.R) return false;
                if (_g != tmpCmdData.G) return false;
                if (_b != tmpCmdData.B) return false;

                return true;
            }

            return false;
        }
    }
}
