/*
 * Moves a drone around a centre point by a whole number of half turns, in a plane set by
 * PlaneAngle. The centre, half-turn count and direction live in the data record. Center,
 * TotalAngle, EndVector3 and EndTime are recomputed from that record and from the inherited start
 * point and start time on every read. When the start point shifts, the centre is moved by the same
 * offset so the circle keeps its size and place relative to the drone; on the delta path this is
 * skipped for locked commands. The base class then stores the new start.
 */
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// 圆周命令，无人机绕某一点进行圆周运动。
    /// </summary>
    public sealed class CircleCmd : OrdinaryCmd
    {
        /// <summary>
        /// Data record behind every derived property; swapping it through the setter changes the
        /// centre, angle, end point and end time at once.
        /// </summary>
        private CircleCmdData _circleCmdData = null;

        /// <summary>
        /// 圆周命令数据。
        /// </summary>
        public CircleCmdData CircleCmdData
        {
            get { return _circleCmdData; }
            set { _circleCmdData = value; }
        }

        /// <summary>
        /// 圆心。
        /// </summary>
        public Vector3 Center
        {
            get
            {
                int x, y, z;
                int centerX = _circleCmdData.CenterX;
                int centerY = _circleCmdData.CenterY;
                int centerZ = _circleCmdData.CenterZ;
                x = centerX;
                y = centerY;
                z = centerZ;
                // The centre is stored as command integers and converted to Unity coordinates on
                // each read.
                return GameUtility.ToUnityVector3(x, y, z);
            }
        }

        /// <summary>
        /// 总角度。
        /// </summary>
        public float TotalAngle
        {
            get
            {
                // Each half turn is 180 degrees, positive when clockwise and negative otherwise;
                // e.g. 3 half turns anticlockwise give -540.
                return _circleCmdData.HalfCircleNum * 180f * (_circleCmdData.IsClockwise ? 1 : -1);
            }
        }

        /// <summary>
        /// 是否静止命令。
        /// </summary>
        public override bool IsStill
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 是否警告命令。
        /// </summary>
        public override bool IsWarn
        {
            get
            {
                // Warns when the stored centre falls outside the range checked by
                // GameUtility.IsClamp.
                return !GameUtility.IsClamp(_circleCmdData.CenterX, _circleCmdData.CenterY, _circleCmdData.CenterZ);
            }
        }

        /// <summary>
        /// 命令结束坐标。
        /// </summary>
        public override Vector3 EndVector3
        {
            get
            {
                Vector3 center = Center;
                // An odd number of half turns ends opposite the start, mirrored through the
                // centre; e.g. centre (0,5,0) and start (2,5,0) give (-2,5,0). An even count ends
                // back at the start. Neither result depends on PlaneAngle.
                if (_circleCmdData.HalfCircleNum % 2 != 0)
                {
                    return 2f * center - _startVector3;
                }
                return _startVector3;
            }
        }

        /// <summary>
        /// 命令结束时刻（毫秒）。
        /// </summary>
        public override int EndTime
        {
            get
            {
                // Duration is HalfCircleTime times HalfCircleNum, e.g. 1500 ms * 4 = 6000 ms after
                // the start.
                int time = _circleCmdData.HalfCircleTime * _circleCmdData.HalfCircleNum;
                return _startTime + time;
            }
        }

        /// <summary>
        /// 命令实体坐标点。
        /// </summary>
        public override Vector3 CmdEntityPos
        {
            get
            {
                // The editor marker for this command sits on the centre, not on the drone's path.
                return Center;
            }
        }

        /// <summary>
        /// 命令数据。
        /// </summary>
        public override BaseCmdData CmdData
        {
            get
            {
                return _circleCmdData;
            }
        }

        /// <summary>
        /// 构造圆周命令。
        /// </summary>
        /// <param name="ownerDroneID">命令所属无人机编号。</param>
        /// <param name="cmdID">命令编号。</param>
        /// <param name="startTime">命令起始时刻。</param>
        /// <param name="startVector3">命令起始位置。</param>
        /// <param name="cmdData">命令数据。</param>
        public CircleCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3, CircleCmdData cmdData) : base(ownerDroneID, cmdID, startTime, startVector3)
        {
            _circleCmdData = cmdData;
        }

        /// <summary>
        /// 构造圆周命令。
        /// </summary>
        /// <param name="ownerDroneID">命令所属无人机编号。</param>
        /// <param name="cmdID">命令编号。</param>
        /// <param name="startTime">命令起始时刻。</param>
        /// <param name="startVector3">命令起始位置。</param>
        /// <param name="cmdData">命令数据。</param>
        public CircleCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3, BaseCmdData cmdData) : base(ownerDroneID, cmdID, startTime, startVector3)
        {
            // Explicit cast; it throws InvalidCastException if the data passed is not a
            // CircleCmdData.
            _circleCmdData = (CircleCmdData)cmdData;
        }

        /// <summary>
        /// 根据时间获取坐标点。时间以命令起始时刻为基点。
        /// </summary>
        /// <param name="time">时间点（毫秒）。</param>
        /// <returns></returns>
        public override Vector3 GetVector3(int time)
        {
            // IsStill is always false here, so only the end time decides when the fixed end point
            // is returned.
            if (time >= EndTime || IsStill)
            {
                return EndVector3;
            }
            // Rotation fraction is elapsed time over DelayTime, while the end check above uses
            // HalfCircleTime times HalfCircleNum.
            float t = (time - _startTime) * 1f / _circleCmdData.DelayTime;
            Vector3 center = Center;
            // The rotation axis comes from BezierUtility.GetCircleNormal, using the centre, the
            // start point and the plane angle; the inherited RotateAround then turns the start by
            // the swept angle.
            Vector3 normal = BezierUtility.GetCircleNormal(center, _startVector3, _circleCmdData.PlaneAngle);
            return RotateAround(_startVector3, center, normal, TotalAngle * t);
        }

        /// <summary>
        /// 设置起始坐标,适合第2、3段的坐标修改
        /// </summary>
        /// <param name="startVector3">起始位置。</param>
        /// <param name="isDeltaMove">是否是起点方向的增量变化。</param>
        public override void SetStartVector3(Vector3 startVector3, bool isDeltaMove = false)
        {
            // The non-short-circuit & evaluates both operands; the centre moves only when the
            // command is unlocked and the change is a delta move.
            if (!_circleCmdData.IsLocked & isDeltaMove)
            {
                // The offset must be taken before the base call, because both it and Center rely
                // on the old start point.
                Vector3 delta = startVector3 - _startVector3;
                Vector3 newCenter = Center + delta;
                // The shifted centre is rounded back to command integers, so the stored centre can
                // differ from the exact shifted point by that rounding.
                Vector3Int center = GameUtility.ToCommandVector3Int(newCenter);

                _circleCmdData.CenterX = center.x;
                _circleCmdData.CenterY = center.y;
                _circleCmdData.CenterZ = center.z;
            }
            base.SetStartVector3(startVector3, isDeltaMove);
        }

        /// <summary>
        /// 设置起始坐标，不考虑锁定状态，一定处理强制设置。
        /// </summary>
        /// <param name="newStartVector3">起始位置。</param>
        public override void SetForceStartVector3(Vector3 newStartVector3)
        {
            // Same translation as the delta path, but IsLocked is ignored.
            Vector3 delta = newStartVector3 - _startVector3;
            Vector3 newCenter = Center + delta;
            Vector3Int center = GameUtility.ToCommandVector3Int(newCenter);

            _circleCmdData.CenterX = center.x;
            _circleCmdData.CenterY = center.y;
            _circleCmdData.CenterZ = center.z;
            base.SetForceStartVector3(newStartVector3);
        }
    }
}
