/*
 * Base for movement steps. It stores the start position and the colour steps attached to the move,
 * and by default acts as a still step whose end equals its start. Subclasses implement GetVector3
 * and may override EndVector3, IsStill, IsWarn and both start setters. The entity position follows
 * EndVector3.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// 运动命令。
    /// </summary>
    public abstract class OrdinaryCmd : BaseCmd
    {
        /// <summary>
        /// 开始位置。
        /// </summary>
        protected Vector3 _startVector3;

        /// <summary>
        /// 颜色命令列表。
        /// </summary>
        protected List<BaseCmd> _colorCmdList;

        #region getor and setor

        /// <summary>
        /// 开始位置。
        /// </summary>
        public Vector3 StartVector3 => _startVector3;

        /// <summary>
        /// 颜色命令列表。
        /// </summary>
        public List<BaseCmd> ColorCmdList
        {
            get => _colorCmdList;
            // The list can be replaced or set to null; the clipboard copy keeps a null list as
            // null.
            set => _colorCmdList = value;
        }

        /// <summary>
        /// 获取是否静止命令。
        /// </summary>
        public virtual bool IsStill => true;

        /// <summary>
        /// 获取是否警示命令。
        /// </summary>
        public virtual bool IsWarn => false;

        /// <summary>
        /// Warn: This property can access twice within a command agency.
        /// </summary>
        public virtual Vector3 EndVector3
        {
            // The default end is the start, which matches IsStill being true in the base.
            get => _startVector3;
        }
        
        /// <summary>
        /// Command entity floating position.
        /// </summary>
        public override Vector3 CmdEntityPos => EndVector3;
        
        #endregion

        /// <summary>
        /// 构造函数。
        /// </summary>
        protected OrdinaryCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3) :
            base(ownerDroneID, cmdID, startTime)
        {
            _startVector3 = startVector3;
        }

        public virtual void SetStartVector3(Vector3 startVector3, bool isDeltaMove)
        {
            // The base ignores isDeltaMove and just replaces the start; overrides can act on the
            // flag.
            _startVector3 = startVector3;
        }

        public virtual void SetForceStartVector3(Vector3 newStartVector3)
        {
            // In the base this does the same as SetStartVector3. Both are virtual, so subclasses
            // can make them differ.
            _startVector3 = newStartVector3;
        }
        
        /// <summary>
        /// Calculate where the rotation from target to.
        /// </summary>
        public static Vector3 RotateAround(Vector3 target, Vector3 point, Vector3 axis, float angle)
        {
            // Rotates the offset from point, then adds point back. For example, target (1,0,0)
            // rotated around the origin on Vector3.up by 90 gives (0,0,-1) in Unity's left-handed
            // frame.
            var rotation = Quaternion.AngleAxis(angle, axis);
            var direction = target - point;
            return rotation * direction + point;
        }

        /// <summary>
        /// Get position in 'time' per 0.1 second.
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public abstract Vector3 GetVector3(int time);
    }
}
