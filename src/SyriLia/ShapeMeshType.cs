/*
 * Kinds of generated shape mesh, one per BaseShapeMesh subclass.
 */
namespace SyriLia
{
    /// <summary>
    /// 网格类型
    /// </summary>
    public enum ShapeMeshType
    {
        /// <summary>
        /// 平面
        /// </summary>
        Plane = 0,
        /// <summary>
        /// 立方体
        /// </summary>
        Box = 1,
        /// <summary>
        /// 圆柱
        /// </summary>
        Cylinder = 2,
        /// <summary>
        /// 圆锥
        /// </summary>
        Cone = 3,
        /// <summary>
        /// 圆台
        /// </summary>
        Frustum = 4,
        /// <summary>
        /// 球体
        /// </summary>
        Sphere = 5,
        /// <summary>
        /// 圆环
        /// </summary>
        CircleRing = 6
    }
}
