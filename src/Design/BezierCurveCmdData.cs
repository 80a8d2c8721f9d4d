/*
 * Stores the parameters of one Bezier-curve command: integer start and target coordinates, a curve
 * type, one extra point for the three-point form, two extra points for the four-point form, and
 * symmetry and lock flags. Every coordinate field is kept whatever the curve type, so switching
 * type never loses the other form's points. The constructor tags the base with
 * CmdType.BezierCurve. Clone rebuilds an identical instance field by field. IsEquals compares
 * every field except the lock flag.
 */
namespace SolraDor.Design
{
    /// <summary>
    /// 贝塞尔曲线指令参数
    /// </summary>
    public class BezierCurveCmdData : BaseCmdData
    {
        /// <summary>
        /// Coordinates are whole numbers; nothing here converts them to other units or checks their
        /// range.
        /// </summary>
        private int _startX;
        private int _startY;
        private int _startZ;
        private int _targetX;
        private int _targetY;
        private int _targetZ;
        private BezierCurveType _bezierCurveType;
        /// <summary>
        /// The single extra point of the three-point form; it is stored, cloned and compared even
        /// when the four-point form is selected.
        /// </summary>
        private int _bezier3Point1X;
        private int _bezier3Point1Y;
        private int _bezier3Point1Z;
        /// <summary>
        /// First of the two extra points of the four-point form, with the second following. Both
        /// are cloned and compared even when the three-point form is selected.
        /// </summary>
        private int _bezier4Point1X;
        private int _bezier4Point1Y;
        private int _bezier4Point1Z;
        private int _bezier4Point2X;
        private int _bezier4Point2Y;
        private int _bezier4Point2Z;
        /// <summary>
        /// Symmetry flag, exposed as ISSymmetry and included in equality.
        /// </summary>
        private bool _isSymmetry;
        /// <summary>
        /// Lock flag; Clone carries it over but IsEquals does not compare it.
        /// </summary>
        private bool _isLocked;

        public int StartX
        {
            get => _startX;
            set => _startX = value;
        }

        public int StartY
        {
            get => _startY;
            set => _startY = value;
        }

        public int StartZ
        {
            get => _startZ;
            set => _startZ = value;
        }

        public int TargetX
        {
            get => _targetX;
            set => _targetX = value;
        }

        public int TargetY
        {
            get => _targetY;
            set => _targetY = value;
        }

        public int TargetZ
        {
            get => _targetZ;
            set => _targetZ = value;
        }

        public BezierCurveType BezierCurveType
        {
            get => _bezierCurveType;
            set => _bezierCurveType = value;
        }

        public int Bezier3Point1X
        {
            get => _bezier3Point1X;
            set => _bezier3Point1X = value;
        }

        public int Bezier3Point1Y
        {
            get => _bezier3Point1Y;
            set => _bezier3Point1Y = value;
        }

        public int Bezier3Point1Z
        {
            get => _bezier3Point1Z;
            set => _bezier3Point1Z = value;
        }

        public int Bezier4Point1X
        {
            get => _bezier4Point1X;
            set => _bezier4Point1X = value;
        }

        public int Bezier4Point1Y
        {
            get => _bezier4Point1Y;
            set => _bezier4Point1Y = value;
        }

        public int Bezier4Point1Z
        {
            get => _bezier4Point1Z;
            set => _bezier4Point1Z = value;
        }

        public int Bezier4Point2X
        {
            get => _bezier4Point2X;
            set => _bezier4Point2X = value;
        }

        public int Bezier4Point2Y
        {
            get => _bezier4Point2Y;
            set => _bezier4Point2Y = value;
        }

        public int Bezier4Point2Z
        {
            get => _bezier4Point2Z;
            set => _bezier4Point2Z = value;
        }

        public bool ISSymmetry
        {
            get => _isSymmetry;
            set => _isSymmetry = value;
        }
        
        public bool IsLocked
        {
            get => _isLocked;
            set => _isLocked = value;
        }

        /// <summary>
        /// isLocked is optional and defaults to false, so callers that omit it get an unlocked
        /// curve. The base receives the delay time and the fixed BezierCurve command type, and
        /// IsEquals later compares both.
        /// </summary>
        public BezierCurveCmdData(int delayTime,
            int startX, int startY, int startZ,
            int targetX, int targetY, int targetZ,
            BezierCurveType bezierCurveType,
            int bezier3Point1X, int bezier3Point1Y, int bezier3Point1Z,
            int bezier4Point1X, int bezier4Point1Y, int bezier4Point1Z,
            int bezier4Point2X, int bezier4Point2Y, int bezier4Point2Z,
            bool isSymmetry, bool isLocked = false) : base(delayTime, CmdType.BezierCurve)
        {
            _startX = startX;
            _startY = startY;
            _startZ = startZ;
            _targetX = targetX;
            _targetY = targetY;
            _targetZ = targetZ;
            _bezierCurveType = bezierCurveType;
            _bezier3Point1X = bezier3Point1X;
            _bezier3Point1Y = bezier3Point1Y;
            _bezier3Point1Z = bezier3Point1Z;
            _bezier4Point1X = bezier4Point1X;
            _bezier4Point1Y = bezier4Point1Y;
            _bezier4Point1Z = bezier4Point1Z;
            _bezier4Point2X = bezier4Point2X;
            _bezier4Point2Y = bezier4Point2Y;
            _bezier4Point2Z = bezier4Point2Z;
            _isSymmetry = isSymmetry;
            _isLocked = isLocked;
        }

        /// <summary>
        /// Passes every stored value into the constructor, including _delayTime from the base and
        /// the lock flag, so the copy is a separate object with equal fields.
        /// </summary>
        public override BaseCmdData Clone()
        {
            return new BezierCurveCmdData(_delayTime,
                _startX, _startY, _startZ,
                _targetX, _targetY, _targetZ,
                _bezierCurveType,
                _bezier3Point1X, _bezier3Point1Y, _bezier3Point1Z,
                _bezier4Point1X, _bezier4Point1Y, _bezier4Point1Z,
                _bezier4Point2X, _bezier4Point2Y, _bezier4Point2Z,
                _isSymmetry, _isLocked);
        }

        /// <summary>
        /// Returns false for null or for any other command class, because the type pattern fails.
        /// Otherwise it checks delay, command type and each coordinate, and stops at the first
        /// mismatch. Two curves that differ only in IsLocked count as equal, for example the same
        /// curve before and after locking.
        /// </summary>
        public override bool IsEquals(BaseCmdData cmdData)
        {
            if (cmdData is BezierCurveCmdData bezierCurveCmdData)
            {
                // _delayTime and _cmdType are inherited from BaseCmdData; on the other side they
                // are read through its public properties.
                if (_delayTime != cmdData.DelayTime) return false;
                if (_cmdType != cmdData.CmdType) return false;
                if (_startX != bezierCurveCmdData.StartX) return false;
                if (_startY != bezierCurveCmdData.StartY) return false;
                if (_startZ != bezierCurveCmdData.StartZ) return false;
                if (_targetX != bezierCurveCmdData.TargetX) return false;
                if (_targetY != bezierCurveCmdData.TargetY) return false;
                if (_targetZ != bezierCurveCmdData.TargetZ) return false;
                if (_bezierCurveType != bezierCurveCmdData.BezierCurveType) return false;
                if (_bezier3Point1X != bezierCurveCmdData.Bezier3Point1X) return false;
                if (_bezier3Point1Y != bezierCurveCmdData.Bezier3Point1Y) return false;
                if (_bezier3Point1Z != bezierCurveCmdData.Bezier3Point1Z) return false;
                if (_bezier4Point1X != bezierCurveCmdData.Bezier4Point1X) return false;
                if (_bezier4Point1Y != bezierCurveCmdData.Bezier4Point1Y) return false;
                if (_bezier4Point1Z != bezierCurveCmdData.Bezier4Point1Z) return false;
                if (_bezier4Point2X != bezierCurveCmdData.Bezier4Point2X) return false;
                if (_bezier4Point2Y != bezierCurveCmdData.Bezier4Point2Y) return false;
                if (_bezier4Point2Z != bezierCurveCmdData.Bezier4Point2Z) return false;
                // Symmetry is the last field compared. The lock flag is not checked, so locking a
                // curve does not make it differ.
                if (_isSymmetry != bezierCurveCmdData.ISSymmetry) return false;

                return true;
            }

            return false;
        }
    }
}
