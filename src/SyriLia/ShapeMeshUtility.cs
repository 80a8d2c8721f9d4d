/*
 * Builds corner points for flat rectangles and boxes centred on the origin, and picks a polygon
 * side count for a circle from its circumference. Every point is shifted by subtracting
 * vertexOffset, so points move opposite to the offset's direction.
 */
using UnityEngine;

namespace SyriLia
{
    public static class ShapeMeshUtility
    {
        public static Vector3[] GetPlaneShapePoints(float xSize, float zSize, Vector3 vertexOffset)
        {
            // The corners run (-x,-z), (-x,+z), (+x,+z), (+x,-z) at y = 0. For example, xSize 2,
            // zSize 4 and a zero offset give (-1,0,-2), (-1,0,2), (1,0,2), (1,0,-2).
            Vector3 point0 = new Vector3(-xSize, 0, -zSize) * 0.5f - vertexOffset;
            Vector3 point1 = new Vector3(-xSize, 0, zSize) * 0.5f - vertexOffset;
            Vector3 point2 = new Vector3(xSize, 0, zSize) * 0.5f - vertexOffset;
            Vector3 point3 = new Vector3(xSize, 0, -zSize) * 0.5f - vertexOffset;

            return new Vector3[] { point0, point1, point2, point3 };
        }

        public static Vector3[] GetBoxShapePoints(float xSize, float ySize, float zSize, Vector3 vertexOffset)
        {
            // Indices 0-3 are the bottom face (y = -ySize/2) and 4-7 are the top face. The top
            // face winds the other way: 4 lies above 0, 5 above 3, 6 above 2 and 7 above 1.
            Vector3 point0 = new Vector3(-xSize * 0.5f, -ySize * 0.5f, -zSize * 0.5f) - vertexOffset;
            Vector3 point1 = new Vector3(xSize * 0.5f, -ySize * 0.5f, -zSize * 0.5f) - vertexOffset;
            Vector3 point2 = new Vector3(xSize * 0.5f, -ySize * 0.5f, zSize * 0.5f) - vertexOffset;
            Vector3 point3 = new Vector3(-xSize * 0.5f, -ySize * 0.5f, zSize * 0.5f) - vertexOffset;
            Vector3 point4 = new Vector3(-xSize * 0.5f, ySize * 0.5f, -zSize * 0.5f) - vertexOffset;
            Vector3 point5 = new Vector3(-xSize * 0.5f, ySize * 0.5f, zSize * 0.5f) - vertexOffset;
            Vector3 point6 = new Vector3(xSize * 0.5f, ySize * 0.5f, zSize * 0.5f) - vertexOffset;
            Vector3 point7 = new Vector3(xSize * 0.5f, ySize * 0.5f, -zSize * 0.5f) - vertexOffset;

            return new Vector3[] { point0, point1, point2, point3, point4, point5, point6, point7 };
        }

        public static int GetCircularSideCount(float radius, float arcLen = 0.1f)
        {
            // The circumference is divided by the wanted arc length and rounded. Radius 1 with the
            // default 0.1 gives round(62.83) = 63.
            int sideCount = Mathf.RoundToInt(2 * Mathf.PI * radius / arcLen);
            // The count is clamped to 3..3000, so a zero or negative radius still yields a
            // triangle.
            sideCount = Mathf.Min(Mathf.Max(3, sideCount), 3000);
            return sideCount;
        }
    }
}
