/*
 * A flight command that holds the drone at its start point for its whole span, acting as a
 * placeholder between command cycles. It only wraps its data record. End point, end time,
 * stillness and start-point handling are inherited from OrdinaryCmd unchanged.
 */
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// 起始命令,无人机下次命令循环开始时，解析生成的新命令，用于绘制下一次循环的和下一命令类型
    /// </summary>
    public sealed class CalCmd : OrdinaryCmd
    {
        /// <summary>
        /// Data record returned through CmdData; nothing here reads its fields.
        /// </summary>
        private CalCmdData _calCmdData = null;

        /// <summary>
        /// 起始命令数据。
        /// </summary>
        public CalCmdData CalCmdData
        {
            get { return _calCmdData; }
            set { _calCmdData = value; }
        }

        /// <summary>
        /// 命令数据。
        /// </summary>
        public override BaseCmdData CmdData
        {
            get
            {
                return _calCmdData;
            }
        }

        /// <summary>
        /// 构造起始命令。
        /// </summary>
        /// <param name="ownerDroneID">命令所属无人机编号。</param>
        /// <param name="cmdID">命令编号。</param>
        /// <param name="startTime">命令起始时刻。</param>
        /// <param name="startVector3">命令起始位置。</param>
        /// <param name="calCmdData">命令数据。</param>
        public CalCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3, CalCmdData calCmdData) : base(ownerDroneID, cmdID, startTime, startVector3)
        {
            _calCmdData = calCmdData;
        }

        /// <summary>
        /// 构造起始命令。
        /// </summary>
        /// <param name="ownerDroneID">命令所属无人机编号。</param>
        /// <param name="cmdID">命令编号。</param>
        /// <param name="startTime">命令起始时刻。</param>
        /// <param name="startVector3">命令起始位置。</param>
        /// <param name="cmdData">命令数据。</param>
        public CalCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3, BaseCmdData cmdData) : base(ownerDroneID, cmdID, startTime, startVector3)
        {
            // Explicit cast; it throws InvalidCastException if the data is not a CalCmdData.
            _calCmdData = (CalCmdData)cmdData;
        }

        /// <summary>
        /// 根据时间获取坐标点。时间以命令起始时刻为基点。
        /// </summary>
        /// <param name="time">时间点（毫秒）。</param>
        /// <returns></returns>
        public override Vector3 GetVector3(int time)
        {
            // The time is ignored, so every query, before or after the span, returns the start
            // point.
            return _startVector3;
        }
    }
}
