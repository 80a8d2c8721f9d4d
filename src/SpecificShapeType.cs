/*
 * Kinds of specific design shape, saved in case files (BaseSpecificShapeContent). SpecificShapeForm
 * names the enum E_SpecificShapeType, hence the alias below.
 */
global using E_SpecificShapeType = SolraDor.SpecificShapeType;

namespace SolraDor
{
    /// <summary>
    /// 特殊模型类型
    /// </summary>
    public enum SpecificShapeType
    {
        /// <summary>
        /// 圆环
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "CircleRing")]
        CircleRing = 0
    }
}
