/*
 * Kinds of ordinary design shape. The values are saved in case files (BaseShapeContent.shapeType)
 * and follow the order of the ProtoInclude tags 101-106, so they must not change.
 */
namespace SolraDor
{
    /// <summary>
    /// 模型类型
    /// </summary>
    public enum ShapeType
    {
        /// <summary>
        /// 平面
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "Plane")]
        Plane = 0,
        /// <summary>
        /// 立方体
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "Box")]
        Box = 1,
        /// <summary>
        /// 圆柱
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "Cylinder")]
        Cylinder = 2,
        /// <summary>
        /// 圆锥
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "Cone")]
        Cone = 3,
        /// <summary>
        /// 圆台
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "Frustum")]
        Frustum = 4,
        /// <summary>
        /// 球体
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "Sphere")]
        Sphere = 5
    }
}
