/*
 * Abstract base for every show step. It keeps the owning drone, the step's ID, the pack the step
 * belongs to and its start time, and derives the end time from the step data's DelayTime.
 * Subclasses supply the data object and the position at which the step's entity is shown.
 */
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// 基类命令。
    /// </summary>
    public abstract class BaseCmd
    {
        /// <summary>
        /// 归属于哪个无人机ID。
        /// </summary>
        protected readonly int _ownerDroneID;

        /// <summary>
        /// 命令ID。
        /// </summary>
        protected readonly string _cmdID;

        /// <summary>
        /// 获取所属Pack命令的ID。
        /// </summary>
        protected string _ownerPackID;
        
        /// <summary>
        /// 开始时间。
        /// </summary>
        protected int _startTime;

        /// <summary>
        /// Command entity floating position.
        /// </summary>
        public abstract Vector3 CmdEntityPos { get; }
        
        /// <summary>
        /// Get command data.
        /// </summary>
        public abstract BaseCmdData CmdData { get; }

        #region getor and setor

        /// <summary>
        /// 归属于哪个无人机ID。
        /// </summary>
        public int OwnerDroneID => _ownerDroneID;

        /// <summary>
        /// 命令ID。
        /// </summary>
        public string CmdID => _cmdID;

        /// <summary>
        /// 获取或设置所属Pack命令的ID。
        /// </summary>
        public string OwnerPackID
        {
            // This and StartTime are the only base fields that change after construction; the ID
            // and the drone are readonly.
            get => _ownerPackID;
            set => _ownerPackID = value;
        }

        /// <summary>
        /// 开始时间。
        /// </summary>
        public int StartTime
        {
            get => _startTime;
            // EndTime is computed on every read, so moving StartTime shifts the end by the same
            // amount. For example, start 20 with DelayTime 15 ends at 35.
            set => _startTime = value;
        }

        /// <summary>
        /// 结束时间。
        /// </summary>
        public virtual int EndTime => _startTime + CmdData.DelayTime;

        #endregion

        /// <summary>
        /// 构造方法。
        /// </summary>
        protected BaseCmd(string cmdID, int startTime)
        {
            // This overload leaves _ownerDroneID at its default of 0.
            _cmdID = cmdID;
            _startTime = startTime;
        }

        /// <summary>
        /// 构造方法。
        /// </summary>
        protected BaseCmd(int ownerDroneID, string cmdID, int startTime)
        {
            _ownerDroneID = ownerDroneID;
            _cmdID = cmdID;
            _startTime = startTime;
        }
    }
}
