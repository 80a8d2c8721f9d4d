/*
 * Holds an orbit command around a point given by PointX and PointY: the time per half orbit, the
 * number of half orbits, the direction and a lock flag. As with circles, DelayTime is derived from
 * the two half-orbit values, and the constructor and both setters keep it in step.
 */
namespace SolraDor.Design
{
    public sealed class AroundCmdData : BaseCmdData
    {
        private int _pointX;
        private int _pointY;

        /// <summary>
        /// Example: 2000 per half orbit and 3 half orbits give DelayTime 6000.
        /// </summary>
        private int _halfAroundTime;
        private int _halfAroundNum;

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

        public int HalfAroundTime
        {
            get => _halfAroundTime;
            set
            {
                _halfAroundTime = value;
                // Any write here overrides a DelayTime that was set directly through the base
                // property.
                _delayTime = _halfAroundTime * _halfAroundNum;
            }
        }

        public int HalfAroundNum
        {
            get => _halfAroundNum;
            set
            {
                _halfAroundNum = value;
                _delayTime = _halfAroundTime * _halfAroundNum;
            }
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

        /// <summary>
        /// Takes no delay argument; the base constructor gets halfAroundTime * halfAroundNum.
        /// </summary>
        public AroundCmdData(int pointX, int pointY, int halfAroundTime, int halfAroundNum, bool isClockwise,
            bool isLocked = false) : base(halfAroundTime * halfAroundNum, CmdType.Around)
        {
            _pointX = pointX;
            _pointY = pointY;

            _halfAroundTime = halfAroundTime;
            _halfAroundNum = halfAroundNum;

            _isClockwise = isClockwise;
            _isLocked = isLocked;
        }

        /// <summary>
        /// Passes the half-orbit fields, so the clone's DelayTime is recomputed from them, not
        /// copied.
        /// </summary>
        public override BaseCmdData Clone()
        {
            return new AroundCmdData(_pointX, _pointY, _halfAroundTime, _halfAroundNum, _isClockwise, _isLocked);
        }

        /// <summary>
        /// Every field, the derived DelayTime included, must match exactly.
        /// </summary>
        public override bool IsEquals(BaseCmdData cmdData)
        {
            if (cmdData is AroundCmdData tmpCmdData)
            {
                if (_delayTime != cmdData.DelayTime) return false;
                if (_cmdType != cmdData.CmdType) return false;
                if (_pointX != tmpCmdData.PointX) return false;
                if (_pointY != tmpCmdData.PointY) return false;
                if (_halfAroundTime != tmpCmdData.HalfAroundTime) return false;
                if (_halfAroundNum != tmpCmdData.HalfAroundNum) return false;
                if (_isClockwise != tmpCmdData.IsClockwise) return false;
                if (_isLocked != tmpCmdData.IsLocked) return false;

                return true;
            }

            return false;
        }
    }
}
