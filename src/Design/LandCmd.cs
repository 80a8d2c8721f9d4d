/*
 * Lowers a drone straight down from its start point to ground level y = 0, keeping x and z. The
 * data record is read only for DelayTime, the length of the descent. No target position is read
 * from the data. The base class's start-point handling therefore covers any shift with no extra
 * work.
 */
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// 降落
    /// </summary>
    public sealed class LandCmd : OrdinaryCmd
    {
        /// <summary>
        /// Data record; GetVector3 reads only DelayTime from it.
        /// </summary>
        private LandCmdData _landCmdData = null;

        /// <summary>
        /// 降落命令数据。Land命令仅仅是用来修改y坐标
        /// </summary>
        public LandCmdData LandCmdData
        {
            get { return _landCmdData; }
            set { _landCmdData = value; }
        }

        /// <summary>
        /// 命令数据。
        /// </summary>
        public override BaseCmdData CmdData
        {
            get
            {
                return _landCmdData;
            }
        }

        /// <summary>
        /// 是否静止命令。
        /// </summary>
        public override bool IsStill
        {
            get
            {
                // Already on the ground, within Mathf.Approximately, means there is nothing to
                // descend.
                return Mathf.Approximately(_startVector3.y, 0);
            }
        }

        /// <summary>
        /// 命令结束坐标。
        /// </summary>
        public override Vector3 EndVector3
        {
            get
            {
                // The ground is fixed at y 0 whatever the start height.
                return new Vector3(_startVector3.x, 0f, _startVector3.z);
            }
        }

        /// <summary>
        /// 构造降落命令。
        /// </summary>
        /// <param name="ownerDroneID">命令所属无人机编号。</param>
        /// <param name="cmdID">命令编号。</param>
        /// <param name="startTime">命令起始时刻。</param>
        /// <param name="startVector3">命令起始位置。</param>
        /// <param name="landCmdData">命令数据。</param>
        public LandCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3, LandCmdData landCmdData) : base(ownerDroneID, cmdID, startTime, startVector3)
        {
            _landCmdData = landCmdData;
        }

        /// <summary>
        /// 构造降落命令。
        /// </summary>
        /// <param name="ownerDroneID">命令所属无人机编号。</param>
        /// <param name="cmdID">命令编号。</param>
        /// <param name="startTime">命令起始时刻。</param>
        /// <param name="startVector3">命令起始位置。</param>
        /// <param name="cmdData">命令数据。</param>
        public LandCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3, BaseCmdData cmdData) : base(ownerDroneID, cmdID, startTime, startVector3)
        {
            _landCmdData = (LandCmdData)cmdData;
        }

        /// <summary>
        /// 根据时间获取坐标点。时间以命令起始时刻为基点。
        /// </summary>
        /// <param name="time">时间点（毫秒）。</param>
        /// <returns></returns>
        public override Vector3 GetVector3(int time)
        {
            // Returns the ground point once the end time is reached, or at any time when the drone
            // is already down.
            if (time >= EndTime || IsStill)
            {
                return EndVector3;
            }
            // E.g. start y 8, DelayTime 4000 and 3000 ms elapsed give t 0.75 and y 2; Lerp clamps
            // t, so earlier times give the start point.
            return Vector3.Lerp(_startVector3, EndVector3, (time - _startTime) * 1f / _landCmdData.DelayTime);
        }
    }
}
