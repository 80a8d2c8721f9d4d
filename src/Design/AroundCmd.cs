/*
 * Orbits a drone horizontally, for a whole number of half turns, around a pivot given by x and z
 * in command units. The pivot takes its height from the start point, so rotating about Vector3.up
 * keeps the drone's altitude. EndVector3 and EndTime depend only on the half-turn count, while
 * GetVector3 sweeps TotalAngle over DelayTime. Shifting the start moves the pivot by the same x
 * and z offset; the vertical part of the offset reaches the orbit only through the new start
 * height.
 */
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// 绕某一点飞行
    /// </summary>
    public sealed class AroundCmd : OrdinaryCmd
    {
        /// <summary>
        /// Data record holding the pivot, half-turn count and time, direction and lock flag.
        /// </summary>
        private AroundCmdData _aroundCmdData = null;

        /// <summary>
        /// 绕圈命令数据。
        /// </summary>
        public AroundCmdData AroundCmdData
        {
            get { return _aroundCmdData; }
            set { _aroundCmdData = value; }
        }

        /// <summary>
        /// 绕飞点。
        /// </summary>
        public Vector3 Point
        {
            get
            {
                float x = GameUtility.ToUnityVector(_aroundCmdData.PointX);
                float y = GameUtility.ToUnityVector(_aroundCmdData.PointY);
                // The data's PointY becomes the Unity z coordinate, and y is copied from the
                // start, so the pivot always lies in the drone's horizontal plane.
                return new Vector3(x, _startVector3.y, y);
            }
        }

        /// <summary>
        /// 总角度。
        /// </summary>
        public float TotalAngle
        {
            get
            {
                // E.g. 5 clockwise half turns give 900 degrees, and 5 anticlockwise give -900.
                return _aroundCmdData.HalfAroundNum * 180f * (_aroundCmdData.IsClockwise ? 1 : -1);
            }
        }

        /// <summary>
        /// 是否静止命令。
        /// </summary>
        public override bool IsStill
        {
            get
            {
                Vector3 aroundPoint = Point;
                // Zero radius: when the start sits on the pivot in x and z, rotating would not
                // move it.
                return Mathf.Approximately(aroundPoint.x, _startVector3.x) && Mathf.Approximately(aroundPoint.z, _startVector3.z);
            }
        }

        /// <summary>
        /// 是否警告命令。
        /// </summary>
        public override bool IsWarn
        {
            get
            {
                // Only the pivot's two coordinates are range-checked; height is passed as null.
                return !GameUtility.IsClamp(_aroundCmdData.PointX, _aroundCmdData.PointY, null);
            }
        }

        /// <summary>
        /// 命令结束坐标。
        /// </summary>
        public override Vector3 EndVector3
        {
            get
            {
                Vector3 aroundPoint = Point;
                // An even count ends at the start; an odd count ends mirrored through the pivot,
                // e.g. pivot (0,h,0) and start (3,h,1) give (-3,h,-1), with height unchanged.
                if (_aroundCmdData.HalfAroundNum % 2 == 0)
                {
                    return _startVector3;
                }
                return 2f * aroundPoint - _startVector3;
            }
        }

        /// <summary>
        /// 命令结束时刻（毫秒）。
        /// </summary>
        public override int EndTime
        {
            get
            {
                // E.g. 4 half turns of 2000 ms each end 8000 ms after the start.
                int time = _aroundCmdData.HalfAroundNum * _aroundCmdData.HalfAroundTime;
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
                // The editor marker sits on the pivot.
                return Point;
            }
        }

        /// <summary>
        /// 命令数据。
        /// </summary>
        public override BaseCmdData CmdData
        {
            get
            {
                return _aroundCmdData;
            }
        }

        /// <summary>
        /// 构造绕圈命令。
        /// </summary>
        /// <param name="ownerDroneID">拥有绕圈命令的无人机ID。</param>
        /// <param name="cmdID">命令ID。</param>
        /// <param name="startTime">命令起始时间（毫秒）。</param>
        /// <param name="startVector3">命令起始位置。</param>
        /// <param name="aroundCmdData">命令数据。</param>
        public AroundCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3, AroundCmdData aroundCmdData) : base(ownerDroneID, cmdID, startTime, startVector3)
        {
            _aroundCmdData = aroundCmdData;
        }

        /// <summary>
        /// 构造绕圈命令。
        /// </summary>
        /// <param name="ownerDroneID">拥有绕圈命令的无人机ID。</param>
        /// <param name="cmdID">命令ID。</param>
        /// <param name="startTime">命令起始时间（毫秒）。</param>
        /// <param name="startVector3">命令起始位置。</param>
        /// <param name="cmdData">命令数据。</param>
        public AroundCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3, BaseCmdData cmdData) : base(ownerDroneID, cmdID, startTime, startVector3)
        {
            _aroundCmdData = (AroundCmdData)cmdData;
        }

        /// <summary>
        /// 根据时间获取坐标点。时间以命令起始时刻为基点。
        /// </summary>
        /// <param name="time">时间点（毫秒）。</param>
        /// <returns></returns>
        public override Vector3 GetVector3(int time)
        {
            // A zero-radius orbit returns the end point, which is then the start point itself.
            if (time >= EndTime || IsStill)
            {
                return EndVector3;
            }
            // Sweep fraction is elapsed time over DelayTime, while EndTime above uses the
            // half-turn time times the count.
            float t = (time - _startTime) * 1f / _aroundCmdData.DelayTime;
            return RotateAround(_startVector3, Point, Vector3.up, TotalAngle * t);
        }

        /// <summary>
        /// 设置起始坐标，适合第2、3段的坐标修改。
        /// </summary>
        /// <param name="startVector3">起始位置。</param>
        /// <param name="isDeltaMove">是否是起点方向的增量变化。</param>
        public override void SetStartVector3(Vector3 startVector3, bool isDeltaMove = false)
        {
            // Both operands are evaluated; the pivot moves only when unlocked and on a delta move.
            if (!_aroundCmdData.IsLocked & isDeltaMove)
            {
                Vector3 delta = startVector3 - _startVector3;
                // The offset is taken before the base call stores the new start; Point also reads
                // the old start height, but only its x and z are written back.
                Vector3 newAroundPoint = Point + delta;

                _aroundCmdData.PointX = GameUtility.ToCommandVector(newAroundPoint.x);
                _aroundCmdData.PointY = GameUtility.ToCommandVector(newAroundPoint.z);
            }
            base.SetStartVector3(startVector3, isDeltaMove);
        }

        /// <summary>
        /// 设置起始坐标，不考虑锁定状态，一定处理强制设置。
        /// </summary>
        /// <param name="newStartVector3">起始位置。</param>
        public override void SetForceStartVector3(Vector3 newStartVector3)
        {
            // Same pivot shift as the delta path, with IsLocked ignored.
            Vector3 delta = newStartVector3 - _startVector3;
            Vector3 newAroundPoint = Point + delta;

            _aroundCmdData.PointX = GameUtility.ToCommandVector(newAroundPoint.x);
            _aroundCmdData.PointY = GameUtility.ToCommandVector(newAroundPoint.z);
            base.SetForceStartVector3(newStartVector3);
        }
    }
}
