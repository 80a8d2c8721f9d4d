/*
 * Pivot of a generated shape mesh: the point of the shape that ends up at the mesh origin. The
 * values equal ShapePivot's, which design shapes cast to this enum.
 */
namespace SyriLia
{
    /// <summary>
    /// 网格基点
    /// </summary>
    public enum MeshPivot
    {
        /// <summary>
        /// 中心
        /// </summary>
        Center = 0,
        /// <summary>
        /// 顶部
        /// </summary>
        Top = 1,
        /// <summary>
        /// 底部
        /// </summary>
        Bottom = 2,
        /// <summary>
        /// 左侧
        /// </summary>
        Left = 3,
        /// <summary>
        /// 右侧
        /// </summary>
        Right = 4,
        /// <summary>
        /// 前方
        /// </summary>
        Front = 5,
        /// <summary>
        /// 后方
        /// </summary>
        Back = 6
    }
}
