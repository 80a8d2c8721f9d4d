/*
 * Optional components for the partial vector setters in Extension: each null component leaves the
 * target's value as it is. Vector2 targets read x and y, Vector3 targets also z, Vector4 all four.
 */
namespace SyriLia.Common
{
    /// <summary>
    /// 可选的向量分量参数
    /// </summary>
    public struct VectorFloatParams
    {
        public float? x;
        public float? y;
        public float? z;
        public float? w;
    }
}
