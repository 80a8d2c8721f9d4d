/*
 * Pivot of a design shape, saved in case files (BaseShapeContent.shapePivot). The values run from
 * 0 without gaps, because ShapeForm's dropdown index is cast straight to this enum, and equal
 * MeshPivot's, because shapes cast their pivot to MeshPivot to build their mesh.
 */
namespace SolraDor
{
    /// <summary>
    /// 旋转基点类型
    /// </summary>
    public enum ShapePivot
    {
        /// <summary>
        /// 中心
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "Center")]
        Center = 0,
        /// <summary>
        /// 顶部
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "Top")]
        Top = 1,
        /// <summary>
        /// 底部
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "Bottom")]
        Bottom = 2,
        /// <summary>
        /// 左侧
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "Left")]
        Left = 3,
        /// <summary>
        /// 右侧
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "Right")]
        Right = 4,
        /// <summary>
        /// 前方
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "Front")]
        Front = 5,
        /// <summary>
        /// 后方
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "Back")]
        Back = 6
    }
}
