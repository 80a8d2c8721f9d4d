/*
 * Holds an orbit command around a point given by PointX and PointY that also carries a target
 * height, a direction and a lock flag. Unlike AroundCmdData, its DelayTime is passed in directly
 * and is not tied to any other field.
 */
namespace SolraDor.Design
{
    public sealed class AroundHCmdData : BaseCmdData
    {
        private int _pointX;
        private int _pointY;

        /// <summary>
        /// Stored as an integer with no range check in this class.
        /// </summary>
        private int _targetHeight;

        private bool _isClockwise;
        private bool _isLocked;

        public int PointX
        {
            get => _pointX;
            set => _pointX = value;
        }

        public int PointY
        {
            get => _pointY;
            set => _pointY = value;
        }

        public int TargetHeight
        {
            get => _targetHeight;
            set => _targetHeight = value;
        }

        public bool IsClockwise
        {
            get => _isClockwise;
            set => _isClockwise = value;
        }

        public bool IsLocked
        {
            get => _isLocked;
            set => _isLocked = value;
        }

        public AroundHCmdData(int delayTime, int pointX, int pointY, int targetHeight, bool isClockwise,
            bool isLocked = false) : base(delayTime, CmdType.AroundH)
        {
            _pointX = pointX;
            _pointY = pointY;

            _targetHeight = targetHeight;

            _isClockwise = isClockwise;
            _isLocked = isLocked;
        }

        /// <summary>
        /// Copies every field, DelayTime included, into a new instance.
        /// </summary>
        public override BaseCmdData Clone()
        {
            return new AroundHCmdData(_delayTime, _pointX, _pointY, _targetHeight, _isClockwise, _isLocked);
        }

        /// <summary>
        /// Returns false for any other data type, AroundCmdData included; otherwise every field
        /// must match exactly.
        /// </summary>
        public override bool IsEquals(BaseCmdData cmdData)
        {
            if (cmdData is AroundHCmdData tmpCmdData)
            {
                if (_delayTime != cmdData.DelayTime) return false;
                if (_cmdType != cmdData.CmdType) return false;
                if (_pointX != tmpCmdData.PointX) return false;
                if (_pointY != tmpCmdData.PointY) return false;
                if (_targetHeight != tmpCmdData.TargetHeight) return false;
                if (_isClockwise != tmpCmdData.IsClockwise) return false;
                if (_isLocked != tmpCmdData.IsLocked) return false;

                return true;
            }

            return false;
        }
    }
}
