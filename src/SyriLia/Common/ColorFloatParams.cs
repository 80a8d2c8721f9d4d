/*
 * Optional channels for the partial colour setters in Extension: each null channel leaves the
 * target colour's value as it is.
 */
namespace SyriLia.Common
{
    /// <summary>
    /// 可选的颜色通道参数
    /// </summary>
    public struct ColorFloatParams
    {
        public float? r;
        public float? g;
        public float? b;
        public float? a;
    }
}
