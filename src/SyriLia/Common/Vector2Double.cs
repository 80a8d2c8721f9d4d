/*
 * Two-component vector with double precision, for values that a float Vector2 would round.
 */
namespace SyriLia.Common
{
    /// <summary>
    /// 双精度二维向量
    /// </summary>
    public struct Vector2Double
    {
        public static Vector2Double Zero => new Vector2Double(0, 0);

        public double x;
        public double y;

        public Vector2Double(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
