/*
 * Wraps a BezierCurveCmdData so a drone can fly a three-point or four-point Bezier path from its
 * start point to the target stored in the data. Target and control points are kept in the data as
 * integers and are rebuilt as Unity vectors on every read. GetVector3 samples the curve by elapsed
 * time. The two start-setting methods shift the target and control points together so the curve
 * keeps its shape when the start moves. The data object is held by reference, so every write here
 * changes the object the caller passed in.
 */
using UnityEngine;

namespace SolraDor.Design
{
    public sealed class BezierCurveCmd : OrdinaryCmd
    {
        /// <summary>
        /// Never cloned here: the constructors and the start setters write the Start, Target and
        /// control-point fields straight into this shared object.
        /// </summary>
        private BezierCurveCmdData _bezierCurveCmdData;

        public BezierCurveCmdData BezierCurveCmdData
        {
            get => _bezierCurveCmdData;
            set => _bezierCurveCmdData = value;
        }

        public BezierCurveType BezierCurveType => _bezierCurveCmdData.BezierCurveType;

        /// <summary>
        /// The single control point, used only when the type is Bezier3. It is built fresh from the
        /// data on each read, so changing the returned Vector3 stores nothing.
        /// </summary>
        public Vector3 Bezier3Point1
        {
            get
            {
                var point1X = GameUtility.ToUnityVector(_bezierCurveCmdData.Bezier3Point1X);
                var point1Y = GameUtility.ToUnityVector(_bezierCurveCmdData.Bezier3Point1Y);
                var point1Z = GameUtility.ToUnityVector(_bezierCurveCmdData.Bezier3Point1Z);

                // The data's Y field goes into the Unity z component and its Z field into y.
                // Bezier4Point1 and Bezier4Point2 use the same order.
                return new Vector3(point1X, point1Z, point1Y);
            }
        }

        /// <summary>
        /// The first of the two control points of a Bezier4 curve. GetVector3 ignores it when the
        /// type is Bezier3.
        /// </summary>
        public Vector3 Bezier4Point1
        {
            get
            {
                var point1X = GameUtility.ToUnityVector(_bezierCurveCmdData.Bezier4Point1X);
                var point1Y = GameUtility.ToUnityVector(_bezierCurveCmdData.Bezier4Point1Y);
                var point1Z = GameUtility.ToUnityVector(_bezierCurveCmdData.Bezier4Point1Z);

                return new Vector3(point1X, point1Z, point1Y);
            }
        }

        public Vector3 Bezier4Point2
        {
            get
            {
                var point2X = GameUtility.ToUnityVector(_bezierCurveCmdData.Bezier4Point2X);
                var point2Y = GameUtility.ToUnityVector(_bezierCurveCmdData.Bezier4Point2Y);
                var point2Z = GameUtility.ToUnityVector(_bezierCurveCmdData.Bezier4Point2Z);

                return new Vector3(point2X, point2Z, point2Y);
            }
        }

        public override BaseCmdData CmdData => _bezierCurveCmdData;

        /// <summary>
        /// Compares only the start and the end, each axis within Mathf.Approximately tolerance. The
        /// control points play no part, so a curve whose ends meet counts as still, and GetVector3
        /// then reports EndVector3 for every time.
        /// </summary>
        public override bool IsStill
        {
            get
            {
                var endVector3 = EndVector3;
                var equalsX = Mathf.Approximately(_startVector3.x, endVector3.x);
                var equalsY = Mathf.Approximately(_startVector3.y, endVector3.y);
                var equalsZ = Mathf.Approximately(_startVector3.z, endVector3.z);

                return equalsX && equalsY && equalsZ;
            }
        }

        /// <summary>
        /// Only the target coordinates go through GameUtility.IsClamp; the control points are not
        /// part of the warning.
        /// </summary>
        public override bool IsWarn => !GameUtility.IsClamp(_bezierCurveCmdData.TargetX, _bezierCurveCmdData.TargetY,
            _bezierCurveCmdData.TargetZ);

        /// <summary>
        /// Recomputed from the integer target fields on every read, so it follows them as soon as
        /// the start setters rewrite them.
        /// </summary>
        public override Vector3 EndVector3 =>
            GameUtility.ToUnityVector3(_bezierCurveCmdData.TargetX, _bezierCurveCmdData.TargetY,
                _bezierCurveCmdData.TargetZ);

        /// <summary>
        /// Copies the rounded start point into the data's Start fields, keeping them in step with
        /// the start handed to the base command.
        /// </summary>
        public BezierCurveCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3,
            BezierCurveCmdData bezierCurveCmdData) : base(ownerDroneID, cmdID, startTime, startVector3)
        {
            _bezierCurveCmdData = bezierCurveCmdData;

            var vector3Int = GameUtility.ToCommandVector3Int(startVector3);
            _bezierCurveCmdData.StartX = vector3Int.x;
            _bezierCurveCmdData.StartY = vector3Int.y;
            _bezierCurveCmdData.StartZ = vector3Int.z;
        }

        /// <summary>
        /// Does the same as the other constructor but takes the base type. The explicit cast throws
        /// InvalidCastException when cmdData is another command kind.
        /// </summary>
        public BezierCurveCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3,
            BaseCmdData cmdData) : base(ownerDroneID, cmdID, startTime, startVector3)
        {
            _bezierCurveCmdData = (BezierCurveCmdData)cmdData;

            var vector3Int = GameUtility.ToCommandVector3Int(startVector3);
            _bezierCurveCmdData.StartX = vector3Int.x;
            _bezierCurveCmdData.StartY = vector3Int.y;
            _bezierCurveCmdData.StartZ = vector3Int.z;
        }

        public override Vector3 GetVector3(int time)
        {
            // Past the end, or for a still command, the target is returned without evaluating the
            // curve.
            if (time >= EndTime || IsStill) return EndVector3;

            // Multiplying by 1f makes the division floating point; integer division would leave
            // the parameter at 0 until the end. Example: start 1000, DelayTime 4000 and time 2000
            // give (2000 - 1000) / 4000 = 0.25. A time before the start is not clamped and gives a
            // negative value.
            var distanceValue = (time - _startTime) * 1f / _bezierCurveCmdData.DelayTime;

            // Bezier3 passes the start, one control point and the end; Bezier4 passes the start,
            // two control points and the end. Any other type throws.
            return _bezierCurveCmdData.BezierCurveType switch
            {
                BezierCurveType.Bezier3 => BezierUtility.GetPointOnBezier3(_startVector3, Bezier3Point1,
                    EndVector3, distanceValue),
                BezierCurveType.Bezier4 => BezierUtility.GetPointOnBezier4(_startVector3, Bezier4Point1, Bezier4Point2,
                    EndVector3, distanceValue),
                _ => throw new System.ArgumentOutOfRangeException()
            };
        }

        /// <summary>
        /// With isDeltaMove set and no lock, the target and control points move by the same offset
        /// as the start, so the whole curve shifts rigidly. Otherwise they stay where they are and
        /// only the start changes, which reshapes the curve.
        /// </summary>
        public override void SetStartVector3(Vector3 startVector3, bool isDeltaMove)
        {
            // The non-short-circuit & evaluates both sides; since neither side has effects, the
            // result matches &&.
            if (!_bezierCurveCmdData.IsLocked & isDeltaMove)
            {
                // The offset is taken against _startVector3 as it stands before the base call
                // below. Example: an old start (0,0,0) and a new start (1,2,0) give an offset of
                // (1,2,0), which is added to the target and to every control point.
                var deltaMove = startVector3 - _startVector3;
                // Each shifted point is converted with ToCommandVector3Int before it is stored, so
                // the data keeps its integer form.
                var newEndVector3 = GameUtility.ToCommandVector3Int(EndVector3 + deltaMove);
                _bezierCurveCmdData.TargetX = newEndVector3.x;
                _bezierCurveCmdData.TargetY = newEndVector3.y;
                _bezierCurveCmdData.TargetZ = newEndVector3.z;

                // Only the control points of the current curve type move; the unused set stays as
                // it was.
                switch (_bezierCurveCmdData.BezierCurveType)
                {
                    case BezierCurveType.Bezier3:
                        newEndVector3 = GameUtility.ToCommandVector3Int(Bezier3Point1 + deltaMove);
                        _bezierCurveCmdData.Bezier3Point1X = newEndVector3.x;
                        _bezierCurveCmdData.Bezier3Point1Y = newEndVector3.y;
                        _bezierCurveCmdData.Bezier3Point1Z = newEndVector3.z;
                        break;
                    case BezierCurveType.Bezier4:
                        newEndVector3 = GameUtility.ToCommandVector3Int(Bezier4Point1 + deltaMove);
                        _bezierCurveCmdData.Bezier4Point1X = newEndVector3.x;
                        _bezierCurveCmdData.Bezier4Point1Y = newEndVector3.y;
                        _bezierCurveCmdData.Bezier4Point1Z = newEndVector3.z;

                        newEndVector3 = GameUtility.ToCommandVector3Int(Bezier4Point2 + deltaMove);
                        _bezierCurveCmdData.Bezier4Point2X = newEndVector3.x;
                        _bezierCurveCmdData.Bezier4Point2Y = newEndVector3.y;
                        _bezierCurveCmdData.Bezier4Point2Z = newEndVector3.z;
                        break;
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
            }

            base.SetStartVector3(startVector3, isDeltaMove);

            // The Start fields are rewritten last whether or not the curve moved, so the data
            // always mirrors the new start.
            var vector3Int = GameUtility.ToCommandVector3Int(startVector3);
            _bezierCurveCmdData.StartX = vector3Int.x;
            _bezierCurveCmdData.StartY = vector3Int.y;
            _bezierCurveCmdData.StartZ = vector3Int.z;
        }

        /// <summary>
        /// Shifts the target and control points by the start offset regardless of IsLocked, then
        /// updates the start. The steps are the same as the unlocked delta branch of
        /// SetStartVector3.
        /// </summary>
        public override void SetForceStartVector3(Vector3 newStartVector3)
        {
            var deltaMove = newStartVector3 - _startVector3;
            var newEndVector3 = GameUtility.ToCommandVector3Int(EndVector3 + deltaMove);
            _bezierCurveCmdData.TargetX = newEndVector3.x;
            _bezierCurveCmdData.TargetY = newEndVector3.y;
            _bezierCurveCmdData.TargetZ = newEndVector3.z;

            switch (_bezierCurveCmdData.BezierCurveType)
            {
                case BezierCurveType.Bezier3:
                    newEndVector3 = GameUtility.ToCommandVector3Int(Bezier3Point1 + deltaMove);
                    _bezierCurveCmdData.Bezier3Point1X = newEndVector3.x;
                    _bezierCurveCmdData.Bezier3Point1Y = newEndVector3.y;
                    _bezierCurveCmdData.Bezier3Point1Z = newEndVector3.z;
                    break;
                case BezierCurveType.Bezier4:
                    newEndVector3 = GameUtility.ToCommandVector3Int(Bezier4Point1 + deltaMove);
                    _bezierCurveCmdData.Bezier4Point1X = newEndVector3.x;
                    _bezierCurveCmdData.Bezier4Point1Y = newEndVector3.y;
                    _bezierCurveCmdData.Bezier4Point1Z = newEndVector3.z;

                    newEndVector3 = GameUtility.ToCommandVector3Int(Bezier4Point2 + deltaMove);
                    _bezierCurveCmdData.Bezier4Point2X = newEndVector3.x;
                    _bezierCurveCmdData.Bezier4Point2Y = newEndVector3.y;
                    _bezierCurveCmdData.Bezier4Point2Z = newEndVector3.z;
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }

            base.SetForceStartVector3(newStartVector3);

            var vector3Int = GameUtility.ToCommandVector3Int(newStartVector3);
            _bezierCurveCmdData.StartX = vector3Int.x;
            _bezierCurveCmdData.StartY = vector3Int.y;
            _bezierCurveCmdData.StartZ = vector3Int.z;
        }
    }
}
