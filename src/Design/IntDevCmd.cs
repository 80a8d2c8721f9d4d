/*
 * A lighting step tied to a parent movement command. It stores its data and parent, and takes its
 * entity position from where the parent is at the step's offset. EndColor32 reads the colour
 * straight from the data.
 */
using UnityEngine;

namespace SolraDor.Design
{
    public sealed class IntDevCmd : BaseCmd
    {
        /// <summary>
        /// 数据。
        /// </summary>
        private IntDevCmdData _intDevCmdData;
        
        /// <summary>
        /// 父命令。只在发送时候使用。
        /// </summary>
        private readonly OrdinaryCmd _parentCmd;

        /// <summary>
        /// Get or set data.
        /// </summary>
        public IntDevCmdData IntDevCmdData
        {
            get => _intDevCmdData;
            // The data can be swapped after construction. CmdData, EndColor32 and the entity
            // position all read the new object.
            set => _intDevCmdData = value;
        }
        
        /// <summary>
        /// Get parent command.
        /// </summary>
        public OrdinaryCmd ParentCmd => _parentCmd;

        /// <summary>
        /// 颜色。
        /// </summary>
        public Color32 EndColor32 => _intDevCmdData.Color32;

        /// <summary>
        /// Command entity floating position.
        /// </summary>
        public override Vector3 CmdEntityPos
        {
            get
            {
                // The position uses the parent's start plus this step's DelayTime, not this step's
                // own StartTime. For example, a parent start of 100 and a delay of 30 sample the
                // parent path at 130. The parent must be non-null.
                var time = _parentCmd.StartTime + _intDevCmdData.DelayTime;
                return _parentCmd.GetVector3(time);
            }
        }
        
        /// <summary>
        /// Get command data.
        /// </summary>
        public override BaseCmdData CmdData => _intDevCmdData;

        /// <summary>
        /// 设置新属性。
        /// </summary>
        /// <param name="ownerDroneID"></param>
        /// <param name="cmdID"></param>
        /// <param name="startTime"></param>
        /// <param name="intDevCmdData"></param>
        /// <param name="parentCmd"></param>
        public IntDevCmd(int ownerDroneID, string cmdID, int startTime, IntDevCmdData intDevCmdData,
            OrdinaryCmd parentCmd) :
            base(ownerDroneID, cmdID, startTime)
        {
            _intDevCmdData = intDevCmdData;
            _parentCmd = parentCmd;
        }
    }
}
