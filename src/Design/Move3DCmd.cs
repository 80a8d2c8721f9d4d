/*
 * Flies a straight line from the start point to a target stored in command integers. EndVector3
 * converts the stored target, IsStill compares it to the start axis by axis, and GetVector3 blends
 * between the two over DelayTime. When the start is moved as a delta and the command is unlocked,
 * the target is moved by the same offset. The segment then keeps its length and direction. The
 * forced variant does this whatever the lock state.
 */
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// 移动到某一点,没有目标点的分量就为我们需要计算的分量点
    /// </summary>
    public sealed class Move3DCmd : OrdinaryCmd
    {
        /// <summary>
        /// Data record holding the target coordinates, lock flag and DelayTime.
        /// </summary>
        private Move3DCmdData _move3DCmdData = null;

        /// <summary>
        /// 三维飞行命令数据。
        /// </summary>
        public Move3DCmdData Move3DCmdData
        {
            get { return _move3DCmdData; }
            set { _move3DCmdData = value; }
        }

        /// <summary>
        /// 命令数据。
        /// </summary>
        public override BaseCmdData CmdData
        {
            get
            {
                return _move3DCmdData;
            }
        }

        /// <summary>
        /// 是否静止命令。
        /// </summary>
        public override bool IsStill
        {
            get
            {
                Vector3 endVector3 = EndVector3;
                // Each axis is compared with Mathf.Approximately, so tiny float differences still
                // count as a still command.
                return Mathf.Approximately(_startVector3.x, endVector3.x) && Mathf.Approximately(_startVector3.y, endVector3.y) && Mathf.Approximately(_startVector3.z, endVector3.z);
            }
        }

        /// <summary>
        /// 是否警告命令。
        /// </summary>
        public override bool IsWarn
        {
            get
            {
                // Warns when any target coordinate falls outside the range checked by
                // GameUtility.IsClamp.
                return !GameUtility.IsClamp(_move3DCmdData.TargetX, _move3DCmdData.TargetY, _move3DCmdData.TargetZ);
            }
        }

        /// <summary>
        /// 命令结束坐标。
        /// </summary>
        public override Vector3 EndVector3
        {
            get
            {
                return GameUtility.ToUnityVector3(_move3DCmdData.TargetX, _move3DCmdData.TargetY, _move3DCmdData.TargetZ);
            }
        }

        /// <summary>
        /// 构造三维飞行命令。
        /// </summary>
        /// <param name="ownerDroneID">命令所属无人机编号。</param>
        /// <param name="cmdID">命令编号。</param>
        /// <param name="startTime">命令起始时刻。</param>
        /// <param name="startVector3">命令起始位置。</param>
        /// <param name="move3DCmdData">命令数据。</param>
        public Move3DCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3, Move3DCmdData move3DCmdData) : base(ownerDroneID, cmdID, startTime, startVector3)
        {
            _move3DCmdData = move3DCmdData;
        }

        /// <summary>
        /// 构造三维飞行命令。
        /// </summary>
        /// <param name="ownerDroneID">命令所属无人机编号。</param>
        /// <param name="cmdID">命令编号。</param>
        /// <param name="startTime">命令起始时刻。</param>
        /// <param name="startVector3">命令起始位置。</param>
        /// <param name="cmdData">命令数据。</param>
        public Move3DCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3, BaseCmdData cmdData) : base(ownerDroneID, cmdID, startTime, startVector3)
        {
            _move3DCmdData = (Move3DCmdData)cmdData;
        }

        /// <summary>
        /// 根据时间获取坐标点。时间以命令起始时刻为基点。
        /// </summary>
        /// <param name="time">时间点（毫秒）。</param>
        /// <returns></returns>
        public override Vector3 GetVector3(int time)
        {
            // At or after the end, or when start and target match, the target itself is returned.
            if (time >= EndTime || IsStill)
            {
                return EndVector3;
            }
            // E.g. start (0,0,0), target (10,20,0), DelayTime 2000 and 500 ms elapsed give t 0.25
            // and (2.5,5,0); Lerp clamps t to 0..1.
            return Vector3.Lerp(_startVector3, EndVector3, (time - _startTime) * 1f / _move3DCmdData.DelayTime);
        }



        /// <summary>
        /// 设置起始坐标,适合第2、3段的坐标修改
        /// </summary>
        /// <param name="startVector3">起始位置。</param>
        /// <param name="isDeltaMove">是否是起点方向的增量变化。</param>
        public override void SetStartVector3(Vector3 startVector3, bool isDeltaMove = false)
        {
            // Both operands of & are always evaluated; the target moves only for an unlocked
            // command on a delta move.
            if (!_move3DCmdData.IsLocked & isDeltaMove)
            {
                // Read before the base call, because the offset and EndVector3 rely on the start
                // point that is still stored.
                Vector3 delta = startVector3 - _startVector3;
                Vector3 newTarget = EndVector3 + delta;
                // Rounding to command integers means the stored target can differ slightly from
                // the exact shifted point.
                Vector3Int target = GameUtility.ToCommandVector3Int(newTarget);

                _move3DCmdData.TargetX = target.x;
                _move3DCmdData.TargetY = target.y;
                _move3DCmdData.TargetZ = target.z;
            }
            base.SetStartVector3(startVector3, isDeltaMove);
        }

        /// <summary>
        /// 设置起始坐标，不考虑锁定状态，一定处理强制设置。
        /// </summary>
        /// <param name="newStartVector3">起始位置。</param>
        public override void SetForceStartVector3(Vector3 newStartVector3)
        {
            // Same target translation as the delta path, but IsLocked is not consulted.
            Vector3 delta = newStartVector3 - _startVector3;
            Vector3 newTarget = EndVector3 + delta;
            Vector3Int target = GameUtility.ToCommandVector3Int(newTarget);

            _move3DCmdData.TargetX = target.x;
            _move3DCmdData.TargetY = target.y;
            _move3DCmdData.TargetZ = target.z;
            base.SetForceStartVector3(newStartVector3);
        }
    }
}
