/*
 * Flies exactly half a turn around a horizontal pivot while the height changes steadily from the
 * start height to a target height, tracing a helical arc. The data holds pivot x and z and the
 * target height in command units. Point borrows its y from the start, and TotalHeight is the climb
 * measured from the current start. Moving the start shifts the pivot and the target height by the
 * same offset, keeping the arc's radius and climb; on the delta path this is skipped for locked
 * commands.
 */
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// 绕高度飞行
    /// </summary>
    public sealed class AroundHCmd : OrdinaryCmd
    {
        /// <summary>
        /// Data record holding the pivot, target height, direction, lock flag and DelayTime.
        /// </summary>
        private AroundHCmdData _aroundHCmdData = null;

        /// <summary>
        /// 绕高度飞行命令数据。
        /// </summary>
        public AroundHCmdData AroundHCmdData
        {
            get { return _aroundHCmdData; }
            set { _aroundHCmdData = value; }
        }

        /// <summary>
        /// 绕飞点。
        /// </summary>
        public Vector3 Point
        {
            get
            {
                float hx = GameUtility.ToUnityVector(_aroundHCmdData.PointX);
                float hy = GameUtility.ToUnityVector(_aroundHCmdData.PointY);
                // PointY is used as the Unity z; y comes from the start, so rotation about the up
                // axis keeps the horizontal motion flat.
                return new Vector3(hx, _startVector3.y, hy);
            }
        }

        /// <summary>
        /// 总角度。
        /// </summary>
        public float TotalAngle
        {
            get
            {
                // Always a single half turn: 180 degrees, negative when anticlockwise.
                return 180f * (_aroundHCmdData.IsClockwise ? 1 : -1);
            }
        }

        /// <summary>
        /// 总高度差。
        /// </summary>
        public float TotalHeight
        {
            get
            {
                // E.g. target 15 and start y 5 give a climb of 10; a negative value means
                // descending.
                return GameUtility.ToUnityVector(_aroundHCmdData.TargetHeight) - _startVector3.y;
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
                // TotalHeight plus the start height is the target height, so the marker shows the
                // pivot at the height where the arc ends.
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
                return _aroundHCmdData;
            }
        }

        /// <summary>
        /// 是否静止命令。
        /// </summary>
        public override bool IsStill
        {
            get
            {
                float targetHeight = GameUtility.ToUnityVector(_aroundHCmdData.TargetHeight);
                Vector3 aroundPoint = Point;
                // Still only when there is no climb and no radius; the non-short-circuit &
                // evaluates all three tests.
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
                return !GameUtility.IsClamp(_aroundHCmdData.PointX, _aroundHCmdData.PointY, _aroundHCmdData.TargetHeight);
            }
        }

        /// <summary>
        /// 命令结束坐标。
        /// </summary>
        public override Vector3 EndVector3
        {
            get
            {
                float targetHeight = GameUtility.ToUnityVector(_aroundHCmdData.TargetHeight);
                Vector3 aroundPoint = Point;
                // Half a turn always ends opposite the start through the pivot; only the height is
                // then replaced.
                Vector3 endPoint = 2f * aroundPoint - _startVector3;
                endPoint.y = targetHeight;
                return endPoint;
            }
        }

        /// <summary>
        /// 构造绕圈命令。
        /// </summary>
        /// <param name="ownerDroneID">拥有绕圈命令的无人机ID。</param>
        /// <param name="cmdID">命令ID。</param>
        /// <param name="startTime">命令起始时间（毫秒）。</param>
        /// <param name="startVector3">命令起始位置。</param>
        /// <param name="aroundHCmdData">命令数据。</param>
        public AroundHCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3, AroundHCmdData aroundHCmdData) : base(ownerDroneID, cmdID, startTime, startVector3)
        {
            _aroundHCmdData = aroundHCmdData;
        }

        /// <summary>
        /// 构造绕圈命令。
        /// </summary>
        /// <param name="ownerDroneID">拥有绕圈命令的无人机ID。</param>
        /// <param name="cmdID">命令ID。</param>
        /// <param name="startTime">命令起始时间（毫秒）。</param>
        /// <param name="startVector3">命令起始位置。</param>
        /// <param name="cmdData">命令数据。</param>
        public AroundHCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3, BaseCmdData cmdData) : base(ownerDroneID, cmdID, startTime, startVector3)
        {
            _aroundHCmdData = (AroundHCmdData)cmdData;
        }

        /// <summary>
        /// 根据时间获取坐标点。时间以命令起始时刻为基点。
        /// </summary>
        /// <param name="time">时间点（毫秒）。</param>
        /// <returns></returns>
        public override Vector3 GetVector3(int time)
        {
            // For a still command the end point equals the start point.
            if (time >= EndTime || IsStill)
            {
                return EndVector3;
            }
            // DelayTime is the length of the sweep; t runs from 0 at the start time to 1 at
            // DelayTime ms later.
            float t = (time - _startTime) * 1f / _aroundHCmdData.DelayTime;
            Vector3 position = RotateAround(_startVector3, Point, Vector3.up, TotalAngle * t);
            // Height grows linearly with t; e.g. start y 5, target 15 and t 0.5 give y 10, halfway
            // round the arc.
            return new Vector3(position.x, TotalHeight * t + _startVector3.y, position.z);
        }

        /// <summary>
        /// 设置起始坐标，适合第2、3段的坐标修改。
        /// </summary>
        /// <param name="startVector3">起始位置。</param>
        /// <param name="isDeltaMove">是否是起点方向的增量变化。</param>
        public override void SetStartVector3(Vector3 startVector3, bool isDeltaMove = false)
        {
            if (!_aroundHCmdData.IsLocked & isDeltaMove)
            {
                // Both operands are evaluated; the pivot and target move only for an unlocked
                // command on a delta move, and before the base call so the old start is used.
                Vector3 delta = startVector3 - _startVector3;
                Vector3 newP = Point + delta;
                // TotalHeight plus the old start height is the old target height, so this adds
                // delta.y to it; e.g. target 15 with the start raised by 2 gives 17.
                float newHeight = TotalHeight + delta.y + _startVector3.y;

                _aroundHCmdData.PointX = GameUtility.ToCommandVector(newP.x);
                _aroundHCmdData.PointY = GameUtility.ToCommandVector(newP.z);
                _aroundHCmdData.TargetHeight = GameUtility.ToCommandVector(newHeight);
            }
            base.SetStartVector3(startVector3, isDeltaMove);
        }

        /// <summary>
        /// 设置起始坐标，不考虑锁定状态，一定处理强制设置。
        /// </summary>
        /// <param name="newStartVector3">起始位置。</param>
        public override void SetForceStartVector3(Vector3 newStartVector3)
        {
            // Same shift of pivot and target height as the delta path, regardless of IsLocked.
            Vector3 delta = newStartVector3 - _startVector3;
            Vector3 newP = Point + delta;
            float newHeight = TotalHeight + delta.y + _startVector3.y;

            _aroundHCmdData.PointX = GameUtility.ToCommandVector(newP.x);
            _aroundHCmdData.PointY = GameUtility.ToCommandVector(newP.z);
            _aroundHCmdData.TargetHeight = GameUtility.ToCommandVector(newHeight);
            base.SetForceStartVector3(newStartVector3);
        }
    }
}
