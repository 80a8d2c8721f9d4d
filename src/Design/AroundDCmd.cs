/*
 * Orbits a pivot by any signed angle in degrees while the height changes steadily to a target, so
 * an arc may stop short of or pass beyond a half turn. The pivot x and z and the target height are
 * stored in command units. Point borrows its y from the start, and TotalHeight is measured from
 * the current start. The end point comes from actually rotating the start by the full angle, so it
 * is exact for any Degree. Shifting the start moves the pivot and target height by the same
 * offset, keeping radius, sweep and climb.
 */
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// 指定角度绕某一点飞行
    /// </summary>
    public sealed class AroundDCmd : OrdinaryCmd
    {
        /// <summary>
        /// Data record holding the pivot, Degree, direction, target height, lock flag and
        /// DelayTime.
        /// </summary>
        private AroundDCmdData _aroundDCmdData = null;

        /// <summary>
        /// 指定角度绕某一点飞行命令数据。
        /// </summary>
        public AroundDCmdData AroundDCmdData
        {
            get { return _aroundDCmdData; }
            set { _aroundDCmdData = value; }
        }

        /// <summary>
        /// 绕飞点。
        /// </summary>
        public Vector3 Point
        {
            get
            {
                float x = GameUtility.ToUnityVector(_aroundDCmdData.PointX);
                float y = GameUtility.ToUnityVector(_aroundDCmdData.PointY);
                // PointY is used as the Unity z; y is copied from the start so the rotation stays
                // horizontal.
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
                // Degree carries the sign of the direction: e.g. 90 anticlockwise gives -90.
                return _aroundDCmdData.Degree * (_aroundDCmdData.IsClockwise ? 1 : -1);
            }
        }

        /// <summary>
        /// 总高度差。
        /// </summary>
        public float TotalHeight
        {
            get
            {
                // Climb relative to the current start, e.g. target 6 and start y 10 give -4, a
                // descent.
                return GameUtility.ToUnityVector(_aroundDCmdData.TargetHeight) - _startVector3.y;
            }
        }

        /// <summary>
        /// 命令实体坐标点。
        /// </summary>
        public override Vector3 CmdEntityPos
        {
            get
            {
                Vector3 aroundPoint = Point;
                // Equals the target height, so the marker shows the pivot at the height where the
                // arc ends.
                aroundPoint.y = TotalHeight + _startVector3.y;
                return aroundPoint;
            }
        }

        /// <summary>
        /// 命令数据。
        /// </summary>
        public override BaseCmdData CmdData
        {
            get
            {
                return _aroundDCmdData;
            }
        }

        /// <summary>
        /// 是否静止命令。
        /// </summary>
        public override bool IsStill
        {
            get
            {
                float targetHeight = GameUtility.ToUnityVector(_aroundDCmdData.TargetHeight);
                Vector3 aroundPoint = Point;
                // Still only with no climb and zero radius; all three tests are evaluated.
                return Mathf.Approximately(targetHeight, _startVector3.y) & Mathf.Approximately(aroundPoint.x, _startVector3.x) & Mathf.Approximately(aroundPoint.z, _startVector3.z);
            }
        }

        /// <summary>
        /// 是否警告命令。
        /// </summary>
        public override bool IsWarn
        {
            get
            {
                // Both pivot coordinates and the target height are range-checked.
                return !GameUtility.IsClamp(_aroundDCmdData.PointX, _aroundDCmdData.PointY, _aroundDCmdData.TargetHeight);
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
                // The end point comes from the full rotation through the inherited RotateAround,
                // then its height is replaced with the target height.
                Vector3 endVector3 = RotateAround(_startVector3, aroundPoint, Vector3.up, TotalAngle);
                return new Vector3(endVector3.x, TotalHeight + _startVector3.y, endVector3.z);
            }
        }

        /// <summary>
        /// 构造绕圈命令。
        /// </summary>
        /// <param name="ownerDroneID">拥有绕圈命令的无人机ID。</param>
        /// <param name="cmdID">命令ID。</param>
        /// <param name="startTime">命令起始时间（毫秒）。</param>
        /// <param name="startVector3">命令起始位置。</param>
        /// <param name="aroundDCmdData">命令数据。</param>
        public AroundDCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3, AroundDCmdData aroundDCmdData) : base(ownerDroneID, cmdID, startTime, startVector3)
        {
            _aroundDCmdData = aroundDCmdData;
        }

        /// <summary>
        /// 构造绕圈命令。
        /// </summary>
        /// <param name="ownerDroneID">拥有绕圈命令的无人机ID。</param>
        /// <param name="cmdID">命令ID。</param>
        /// <param name="startTime">命令起始时间（毫秒）。</param>
        /// <param name="startVector3">命令起始位置。</param>
        /// <param name="cmdData">命令数据。</param>
        public AroundDCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3, BaseCmdData cmdData) : base(ownerDroneID, cmdID, startTime, startVector3)
        {
            _aroundDCmdData = (AroundDCmdData)cmdData;
        }

        /// <summary>
        /// 根据时间获取坐标点。时间以命令起始时刻为基点。
        /// </summary>
        /// <param name="time">时间点（毫秒）。</param>
        /// <returns></returns>
        public override Vector3 GetVector3(int time)
        {
            // For a still command this returns the end point, which is then the start point.
            if (time >= EndTime || IsStill)
            {
                return EndVector3;
            }
            // t runs from 0 at the start time to 1 after DelayTime ms, and is applied to both the
            // sweep and the climb.
            float t = (time - _startTime) * 1f / _aroundDCmdData.DelayTime;
            Vector3 position = RotateAround(_startVector3, Point, Vector3.up, TotalAngle * t);
            // Horizontal position comes from a partial rotation, and height from the linear climb;
            // e.g. t 0.25 sweeps a quarter of the angle and a quarter of the climb.
            return new Vector3(position.x, TotalHeight * t + _startVector3.y, position.z);
        }

        /// <summary>
        /// 设置起始坐标，适合第2、3段的坐标修改。
        /// </summary>
        /// <param name="startVector3">起始位置。</param>
        /// <param name="isDeltaMove">是否是起点方向的增量变化。</param>
        public override void SetStartVector3(Vector3 startVector3, bool isDeltaMove = false)
        {
            if (!_aroundDCmdData.IsLocked & isDeltaMove)
            {
                // Taken before the base call, because Point and TotalHeight read the start point
                // that is still stored.
                Vector3 delta = startVector3 - _startVector3;
                Vector3 newP = Point + delta;
                // Equals the old target height plus delta.y, e.g. target 12 with the start lowered
                // by 3 gives 9.
                float newHeight = TotalHeight + delta.y + _startVector3.y;

                _aroundDCmdData.PointX = GameUtility.ToCommandVector(newP.x);
                _aroundDCmdData.PointY = GameUtility.ToCommandVector(newP.z);
                _aroundDCmdData.TargetHeight = GameUtility.ToCommandVector(newHeight);
            }
            base.SetStartVector3(startVector3, isDeltaMove);
        }

        /// <summary>
        /// 设置起始坐标，不考虑锁定状态，一定处理强制设置。
        /// </summary>
        /// <param name="newStartVector3">起始位置。</param>
        public override void SetForceStartVector3(Vector3 newStartVector3)
        {
            // Same shift of pivot and target height as the delta path, with IsLocked ignored.
            Vector3 delta = newStartVector3 - _startVector3;
            Vector3 newP = Point + delta;
            float newHeight = TotalHeight + delta.y + _startVector3.y;

            _aroundDCmdData.PointX = GameUtility.ToCommandVector(newP.x);
            _aroundDCmdData.PointY = GameUtility.ToCommandVector(newP.z);
            _aroundDCmdData.TargetHeight = GameUtility.ToCommandVector(newHeight);
            base.SetForceStartVector3(newStartVector3);
        }
    }
}
