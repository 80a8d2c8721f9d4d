/*
 * Holds an orbit command around a point given by PointX and PointY with a target height, a
 * direction, an integer Degree and a lock flag. DelayTime is passed in directly, and Degree is
 * stored with no link to it.
 */
namespace SolraDor.Design
{
    public sealed class AroundDCmdData : BaseCmdData
    {
        private int _pointX;
        private int _pointY;

        private int _targetHeight;

        private bool _isClockwise;
        /// <summary>
        /// Integer with no range check in this class; it is compared exactly in IsEquals and copied
        /// by Clone.
        /// </summary>
        private int _degree;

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

        public int Degree
        {
            get => _degree;
            set => _degree = value;
        }

        public bool IsLocked
        {
            get => _isLocked;
            set => _isLocked = value;
        }

        /// <summary>
        /// isLocked is the only optional argument and defaults to false.
        /// </summary>
        public AroundDCmdData(int delayTime, int pointX, int pointY, int targetHeight, bool isClockwise, int degree,
            bool isLocked = false) : base(delayTime, CmdType.AroundD)
        {
            _pointX = pointX;
            _pointY = pointY;

            _targetHeight = targetHeight;

            _isClockwise = isClockwise;
            _degree = degree;
            _isLocked = isLocked;
        }

        public override BaseCmdData Clone()
        {
            return new AroundDCmdData(_delayTime, _pointX, _pointY, _targetHeight, _isClockwise, _degree, _isLocked);
        }

        /// <summary>
        /// Another data type, AroundHCmdData included, never compares equal; otherwise every field
        /// must match exactly.
        /// </summary>
        public override bool IsEquals(BaseCmdData cmdData)
        {
            if (cmdData is AroundDCmdData tmpCmdData)
            {
                if (_delayTime != cmdData.DelayTime) return false;
                if (_cmdType != cmdData.CmdType) return false;
                if (_pointX != tmpCmdData.PointX) return false;
                if (_pointY != tmpCmdData.PointY) return false;
                if (_targetHeight != tmpCmdData.TargetHeight) return false;
                if (_isClockwise != tmpCmdData.IsClockwise) return false;
                if (_degree != tmpCmdData.Degree) return false;
                if (_isLocked != tmpCmdData.IsLocked) return false;

                return true;
            }

            return false;
        }
    }
}
