/*
 * Climbs or descends straight up or down from the start point to the target height in the data,
 * keeping x and z. The end point and the stillness test are worked out from the current start
 * point on every read. Moving the start sideways therefore carries the whole path along.
 * SetStartVector3 is not overridden, so the stored target height stays put when the start moves.
 */
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// 起飞命令,xz方向不变,是我们需要计算的,如果为0,则为y=0
    /// </summary>
    public sealed class TakeoffCmd : OrdinaryCmd
    {
        /// <summary>
        /// Data record holding the target height (in command units) and the duration DelayTime.
        /// </summary>
        private TakeOffCmdData _takeOffCmdData = null;

        /// <summary>
        /// 起飞命令数据。
        /// </summary>
        public TakeOffCmdData TakeOffCmdData
        {
            get { return _takeOffCmdData; }
            set { _takeOffCmdData = value; }
        }

        /// <summary>
        /// 命令数据。
        /// </summary>
        public override BaseCmdData CmdData
        {
            get
            {
                return _takeOffCmdData;
            }
        }

        /// <summary>
        /// 是否静止命令。
        /// </summary>
        public override bool IsStill
        {
            get
            {
                // The target height is converted from command units; the command counts as still
                // when it matches the start height within Mathf.Approximately.
                float targetHeight = GameUtility.ToUnityVector(_takeOffCmdData.TargetHeight);
                return Mathf.Approximately(targetHeight, _startVector3.y);
            }
        }

        /// <summary>
        /// 是否警告命令。
        /// </summary>
        public override bool IsWarn
        {
            get
            {
                // Only the height is range-checked; x and z are passed as null.
                return !GameUtility.IsClamp(null, null, _takeOffCmdData.TargetHeight);
            }
        }


        /// <summary>
        /// 命令结束坐标。
        /// </summary>
        public override Vector3 EndVector3
        {
            get
            {
                float height = GameUtility.ToUnityVector(_takeOffCmdData.TargetHeight);
                // x and z are copied from the start, so the motion is purely vertical.
                return new Vector3(_startVector3.x, height, _startVector3.z);
            }
        }

        /// <summary>
        /// 构造起飞命令。
        /// </summary>
        /// <param name="ownerDroneID">命令所属无人机编号。</param>
        /// <param name="cmdID">命令编号。</param>
        /// <param name="startTime">命令起始时刻。</param>
        /// <param name="startVector3">命令起始位置。</param>
        /// <param name="takeOffCmdData">命令数据。</param>
        public TakeoffCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3, TakeOffCmdData takeOffCmdData) : base(ownerDroneID, cmdID, startTime, startVector3)
        {
            _takeOffCmdData = takeOffCmdData;
        }

        /// <summary>
        /// 构造起飞命令。
        /// </summary>
        /// <param name="ownerDroneID">命令所属无人机编号。</param>
        /// <param name="cmdID">命令编号。</param>
        /// <param name="startTime">命令起始时刻。</param>
        /// <param name="startVector3">命令起始位置。</param>
        /// <param name="cmdData">命令数据。</param>
        public TakeoffCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3, BaseCmdData cmdData) : base(ownerDroneID, cmdID, startTime, startVector3)
        {
            _takeOffCmdData = (TakeOffCmdData)cmdData;
        }

        /// <summary>
        /// 根据时间获取坐标点。时间以命令起始时刻为基点。
        /// </summary>
        /// <param name="time">时间点（毫秒）。</param>
        /// <returns></returns>
        public override Vector3 GetVector3(int time)
        {
            // A still command returns the end point at every time, including before its start.
            if (time >= EndTime || IsStill)
            {
                return EndVector3;
            }
            // Vector3.Lerp clamps t to 0..1; e.g. start y 0, target 10, DelayTime 4000 and 1000 ms
            // elapsed give t 0.25 and y 2.5.
            return Vector3.Lerp(_startVector3, EndVector3, (time - _startTime) * 1f / _takeOffCmdData.DelayTime);
        }
    }
}
