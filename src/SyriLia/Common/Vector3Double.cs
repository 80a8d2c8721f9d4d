/*
 * Three-component vector with double precision, for values that a float Vector3 would round.
 */
namespace SyriLia.Common
{
    /// <summary>
    /// 双精度三维向量
    /// </summary>
    public struct Vector3Double
    {
        public static Vector3Double Zero => new Vector3Double(0, 0, 0);

        public double x;
        public double y;
        public double z;

        public Vector3Double(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
