/*
 * Four-component vector with double precision, for values that a float Vector4 would round.
 */
namespace SyriLia.Common
{
    /// <summary>
    /// 双精度四维向量
    /// </summary>
    public struct Vector4Double
    {
        public static Vector4Double Zero => default;

        public double x;
        public double y;
        public double z;
        public double w;
    }
}
