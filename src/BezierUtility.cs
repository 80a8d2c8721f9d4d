/*
 * Evaluates Bezier curves of degree 2, of degree 3 or of any degree, samples them into point lists
 * with a polyline length, and raises a quadratic curve to a cubic. It also does plane geometry for
 * curve handles and circles. Plane work runs through GetTransformMatrix, which builds an affine
 * matrix from three points: Convert3DPointTo2D applies that matrix and drops z, and
 * Convert2DPointTo3D applies its inverse with z set to 0. The circle helpers take a reference
 * point straight below or above the centre at y = 0, turn it by a plane angle about the
 * centre-to-point axis, and derive a normal from two planes built in turn. SplitCircle uses the
 * same steps to lay out four cubic segments.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace SolraDor
{
    public static class BezierUtility
    {
        #region 贝塞尔曲线计算

        // 传入 3个关键点与当前所需插值片段，返回该点的坐标
        public static Vector3 GetPointOnBezier3(Vector3 point1, Vector3 point2, Vector3 point3, float t)
        {
            // Quadratic Bernstein form (1-t)²P1 + 2(1-t)tP2 + t²P3. At t = 0 it returns point1, at
            // t = 1 it returns point3, and t is not clamped.
            var m1 = 1 - t;
            var m1Pow = m1 * m1;
            
            var t2 = t * t;
            
            return m1Pow * point1 + 2 * m1 * t * point2 + t2 * point3;
        }

        // 传入 4个关键点与当前所需插值片段，返回该点的坐标
        public static Vector3 GetPointOnBezier4(Vector3 point1, Vector3 point2, Vector3 point3, Vector3 point4, float t)
        {
            // Cubic Bernstein form. At t = 0.5 the four weights are 0.125, 0.375, 0.375 and 0.125.
            var m1 = 1 - t;
            var m1Pow = m1 * m1;
            var m1Pow3 = m1Pow * m1;
            
            var t2 = t * t;
            var t3 = t2 * t;
            
            return  m1Pow3 * point1 + 3 * m1Pow * t * point2 + 3 * m1 * t2 * point3 + t3 * point4;
        }
        
        /// <summary>
        /// General Bezier of degree points.Length - 1, built from binomial weights. Fewer than 3
        /// points throws.
        /// </summary>
        public static Vector3 GetBezierNPoint(float t, params Vector3[] points)
        {
            if (points.Length < 3)
            {
                throw new InvalidOperationException(
                    $"参数 '{nameof(points)}' 必须包含至少 3 个点。");
            }
            var n = points.Length - 1;
            return CalculateWeightedSum(t, n, points);
        }
        private static Vector3 CalculateWeightedSum(float t, int n, Vector3[] points)
        {
            var resultVec = Vector3.zero;
            for (var i = 0; i <= n; i++)
            {
                resultVec += points[i] * GetBezierWeight(i, n, t);
            }
            return resultVec;
        }
        private static float GetBezierWeight(int i, int n, float t)
        {
            // Binomial coefficient times t^i times (1-t)^(n-i), computed with int factorials. For
            // n = 2, i = 1 and t = 0.5, the weight is 0.5 × 0.5 × 2 / 1 = 0.5.
            return Mathf.Pow(t, i) * Mathf.Pow(1 - t, n - i) * Factorial(n) / (Factorial(i) * Factorial(n - i));
        }

        /// <summary>
        /// 求一个数的阶乘
        /// </summary>
        private static int Factorial(int k)
        {
            return k <= 1 ? 1 : k * Factorial(k - 1);
        }

        /// <summary>
        /// Samples the curve at t = i/pointCount and adds both exact end points, so the default of
        /// 50 gives 51 points. The float is the summed distance between neighbouring points, a
        /// chord approximation of the arc length. A pointCount of 1 or less returns just the two
        /// ends.
        /// </summary>
        public static (Vector3[], float) GetBezier3Data(Vector3 point1, Vector3 point2, Vector3 point3, int pointCount = 50)
        {
            var points=new List<Vector3> { point1 };
            var totalLength = 0f;
            for (var i = 1; i < pointCount; i++)
            {
                var t = (float) i / pointCount;
                var point = GetPointOnBezier3(point1, point2, point3, t);
                totalLength += Vector3.Distance(point, points[points.Count - 1]);
                points.Add(point);
            }
            totalLength += Vector3.Distance(point3, points[points.Count - 1]);
            points.Add(point3);
            return (points.ToArray(),totalLength);
        }
        /// <summary>
        /// Cubic counterpart of GetBezier3Data, with the same sampling and length rule.
        /// </summary>
        public static (Vector3[], float) GetBezier4Data(Vector3 point1, Vector3 point2, Vector3 point3, Vector3 point4, int pointCount = 50)
        {
            var points=new List<Vector3> { point1 };
            var totalLength = 0f;
            for (var i = 1; i < pointCount; i++)
            {
                var t = (float) i / pointCount;
                var point = GetPointOnBezier4(point1, point2, point3, point4, t);
                totalLength += Vector3.Distance(point, points[points.Count - 1]);
                points.Add(point);
            }
            totalLength += Vector3.Distance(point4, points[points.Count - 1]);
            points.Add(point4);
            return (points.ToArray(),totalLength);
        }
        
        /// <summary>
        /// Degree elevation: a cubic with control points P1/3 + 2P2/3 and 2P2/3 + P3/3 between the
        /// same ends traces the same curve as the quadratic. With P1 (0,0,0), P2 (3,3,0) and P3
        /// (6,0,0), the controls are (2,2,0) and (4,2,0).
        /// </summary>
        public static (Vector3, Vector3) UpgradeToCubicBezier(Vector3 point1, Vector3 point2, Vector3 point3)
        {
            var upPoint2 = 0.33333334f * point1 + 0.6666667f * point2;
            var downPoint2 = 0.6666667f * point2 + 0.33333334f * point3;
            return (upPoint2,downPoint2);
        }
        // 传入 3个关键点 算出三阶贝塞尔的 中间两插值点   二阶贝塞尔变成三阶贝塞尔
        public static (Vector3Int, Vector3Int) UpgradeToCubicBezier(Vector3Int point1Int, Vector3Int point2Int, Vector3Int point3Int)
        {
            // Converts through GameUtility, runs the float overload, and converts the two results
            // back.
            var point1 = GameUtility.ToUnityVector3(point1Int);
            var point2 = GameUtility.ToUnityVector3(point2Int);
            var point3 = GameUtility.ToUnityVector3(point3Int);
            var (upPoint2,downPoint2) = UpgradeToCubicBezier(point1, point2, point3);
            return (GameUtility.ToCommandVector3Int(upPoint2),GameUtility.ToCommandVector3Int(downPoint2));
        }
        

        // 传入3个关键点，返回围成平面中和第三个点对称的第四个点
        public static Vector3 GetSymmetryPoint(Vector3 startPoint, Vector3 controlPoint1, Vector3 endPoint)
        {
            
            // 如果三点共线，则对称点为线段镜像节点
            if (IsCollinear(startPoint, controlPoint1, endPoint))
            {
                // In the collinear case the result is endPoint minus the start-to-control offset.
                // With start (0,0,0), control (1,0,0) and end (3,0,0), the result is (2,0,0).
                var difference = controlPoint1 - startPoint;
                return endPoint - difference;
            }
            
            // 如果三点不共线，则计算出 3D坐标 转为2D坐标的矩阵
            var localMatrix = GetTransformMatrix(startPoint, controlPoint1, endPoint);
            
            // 将3D坐标转为2D坐标 投影到 由三点创造出的平面上
            var startPoint2D = Convert3DPointTo2D(startPoint, localMatrix);
            var endPoint2D = Convert3DPointTo2D(endPoint, localMatrix);
        
            var controlPoint12D = Convert3DPointTo2D(controlPoint1, localMatrix);
            
            // 相对于第一个点在平面上的坐标 算出另一个点的坐标并转回3D坐标，实现对称效果
            var symmetryPoint = Convert2DPointTo3D(
                startPoint2D - controlPoint12D + endPoint2D,
                localMatrix);
            
            return symmetryPoint;
        }
        public static Vector3Int GetSymmetryPoint(Vector3Int startPointInt, Vector3Int controlPoint1Int, Vector3Int endPointInt)
        {
            var startPoint = GameUtility.ToUnityVector3(startPointInt);
            var controlPoint1 = GameUtility.ToUnityVector3(controlPoint1Int);
            var endPoint = GameUtility.ToUnityVector3(endPointInt);
            var result = GetSymmetryPoint(startPoint, controlPoint1, endPoint);
            return GameUtility.ToCommandVector3Int(result);
        }
        
        // 检查三点是否共线，确保它们不能构成平面
        private static bool IsCollinear(Vector3 point1, Vector3 point2, Vector3 point3)
        {
            // A zero cross product of two edge vectors means the points lie on one line or two of
            // them coincide. Unity's Vector3 equality tolerates tiny differences, so nearly
            // collinear points also count.
            return Vector3.Cross(point1 - point2, point1 - point3) == Vector3.zero;
        }
        
        /// <summary>
        /// 根据一个变换矩阵 将3D坐标转为2D坐标 可以将点转到 矩阵所建立的平面上
        /// </summary>
        private static Vector2 Convert3DPointTo2D(Vector3 point3D, Matrix4x4 localMatrix)
        {
            // MultiplyPoint3x4 ignores the matrix's bottom row, and the implicit Vector3 to
            // Vector2 conversion then drops z.
            return localMatrix.MultiplyPoint3x4(point3D);
        }

        /// <summary>
        /// 将二维点逆变换为三维点
        /// </summary>
        public static Vector3 Convert2DPointTo3D(Vector2 point2D, Matrix4x4 localMatrix)
        {
            // Inverts the matrix on every call, and the Vector2 widens to a Vector3 with z = 0.
            return localMatrix.inverse.MultiplyPoint3x4(point2D);
        }
        
        // 获取两点和圆心围成的平面角度
        public static float GetCircleAngle(Vector3 center, Vector3 point, Vector3 normal)
        {
            // The reference point shares the centre's x and z at y = 0. If it lines up with the
            // centre and the point, for example when the centre itself sits at y = 0 or the point
            // is straight above the centre, its z is moved by 1 so the planes below are defined.
            var yAxisCenter = new Vector3(center.x, 0, center.z);
            if (IsCollinear(yAxisCenter, center, point))
            {
                yAxisCenter.z = center.z + 1;
            }
            var tmpPlane = new Plane(center, point, yAxisCenter);
            // The second plane contains the centre-to-point line and is perpendicular to the first
            // plane. The result is the signed angle from this plane's normal to the given normal,
            // turning about the centre-to-point direction.
            tmpPlane = new Plane(center, point, center + tmpPlane.normal);
            var pointToCenter = point - center;
            return Vector3.SignedAngle(tmpPlane.normal, normal, pointToCenter);
        }
        // 根据圆心和 当与yAxis所在平面的角度差值 计算出正确的法向量
        public static Vector3 GetCircleNormal(Vector3 center, Vector3 point, float planeAngle)
        {
            // Reverses GetCircleAngle: the same reference point is turned by planeAngle about the
            // centre-to-point axis before the two planes are built, and the second plane's normal
            // is returned.
            var yAxisCenter = new Vector3(center.x, 0, center.z);
            if (IsCollinear(yAxisCenter, center, point))
            {
                yAxisCenter.z = center.z + 1;
            }
            yAxisCenter = Quaternion.AngleAxis(planeAngle, point - center) * (yAxisCenter - center) + center;
            var tmpPlane = new Plane(center, point, yAxisCenter);
            yAxisCenter = center + tmpPlane.normal;
            tmpPlane = new Plane(center, point, yAxisCenter);
            return tmpPlane.normal;
        }
        
        // 翻转平面
        public static float GetFlipPlaneAngle(float planeAngle)
        {
            // Wraps the angle into 0..360, then subtracts 180, so the output lies in -180..180.
            // For example, -90 becomes 270 and then 90, and 30 becomes -150. The loops take time
            // proportional to how far the input lies outside the range.
            for (;planeAngle < 0; planeAngle += 360f) { }
            for (;planeAngle >= 360f; planeAngle -= 360f) { }
            return planeAngle - 180;
        }
        
        
        // 也就是将圆沿着法向量旋转planeAngle，计算出正确的旋转后的法向量
        // 并返回以法向量所在的平面分割出的数组
        public static Bezier3D[] SplitCircle(Vector3 center, Vector3 pointOnCircle, float planeAngle)
        {
            // 半径
            var radius = Vector3.Distance(center, pointOnCircle);
            // 控制点
            var controlPointLength = 0.55191505f * radius;
        
            // The handle length 0.55191505 × radius above is the common factor for approximating a
            // quarter circle with one cubic Bezier. The reference point here is built and turned
            // exactly as in GetCircleNormal, and the first plane's normal, placed at the centre,
            // becomes the third point of the local frame.
            var yAxisCenter = new Vector3(center.x, 0, center.z);
            if (IsCollinear(yAxisCenter, center, pointOnCircle))
            {
                yAxisCenter.z = center.z + 1;
            }
            yAxisCenter = Quaternion.AngleAxis(planeAngle, pointOnCircle - center) * (yAxisCenter - center) + center;
            var tmpPlane = new Plane(center, pointOnCircle, yAxisCenter);
            yAxisCenter = center + tmpPlane.normal;
        
            // 求本地矩阵
            var localMatrix = GetTransformMatrix(center, pointOnCircle, yAxisCenter);
        
            // 2D坐标点
            var up = new Vector2(0, radius);
            // Quarter points in the local plane, with the centre at the origin.
            var right = new Vector2(radius, 0);
            var down = new Vector2(0, -radius);
            var left = new Vector2(-radius, 0);
            // 8个控制点
            var bezier2Ds = GetBezierPoints(up, right, down, left, controlPointLength);
            // Segment end points in 3D, in the order right, down, left, up.
            var bezier3Ds = new[]
            {
                Convert2DPointTo3D(right, localMatrix),
                Convert2DPointTo3D(down, localMatrix),
                Convert2DPointTo3D(left, localMatrix),
                Convert2DPointTo3D(up, localMatrix),
            };
            var beziers = bezier2Ds
                .Select(point2D => Convert2DPointTo3D(point2D, localMatrix))
                .ToArray();
            // Each segment runs from one end point to the next, using the pair of handles
            // GetBezierPoints lists for it. The four segments share their ends and close the loop:
            // right to down, down to left, left to up, and up to right.
            var bezier3Down = new Bezier3D
            {
                startPoint = bezier3Ds[0],
                controlPoint1 = beziers[0],
                controlPoint2 = beziers[1],
                endPoint = bezier3Ds[1],
            };
            var bezier3Left = new Bezier3D
            {
                startPoint = bezier3Ds[1],
                controlPoint1 = beziers[2],
                controlPoint2 = beziers[3],
                endPoint = bezier3Ds[2],
            };
            var bezier3Up = new Bezier3D
            {
                startPoint = bezier3Ds[2],
                controlPoint1 = beziers[4],
                controlPoint2 = beziers[5],
                endPoint = bezier3Ds[3],
            };
            var bezier3Right = new Bezier3D
            {
                startPoint = bezier3Ds[3],
                controlPoint1 = beziers[6],
                controlPoint2 = beziers[7],
                endPoint = bezier3Ds[0],
            };
            return new[]
            {
                bezier3Down,
                bezier3Left,
                bezier3Up,
                bezier3Right
            };
        }
        /// <summary>
        /// Handle points, each offset by diff perpendicular to its quarter point's radius, returned
        /// two per segment in the order SplitCircle uses. With radius 1 and diff d, the first pair
        /// is (1, -d) and (d, -1).
        /// </summary>
        private static Vector2[] GetBezierPoints(Vector2 up, Vector2 right, Vector2 down, Vector2 left,float diff)
        {
            var upRight = new Vector2(up.x + diff, up.y);
            var rightUp = new Vector2(right.x, right.y + diff);
            var rightDown = new Vector2(right.x, right.y - diff);

            var downRight = new Vector2(down.x + diff, down.y);
            var downLeft = new Vector2(down.x - diff, down.y);
            
            var leftDown = new Vector2(left.x, left.y - diff);
            var leftUp = new Vector2(left.x, left.y + diff);
            
            var upLeft = new Vector2(up.x - diff, up.y);
            
            return new[]
            {
                rightDown,
                downRight,
                downLeft,
                leftDown,
                leftUp,
                upLeft,
                upRight,
                rightUp,
            };
        }
        
        /// <summary>
        /// Builds an orthonormal frame from three points: tangent along point01→point02, normal
        /// perpendicular to the triangle, binormal = tangent × normal, and origin at point01.
        /// Collinear points give a zero normal.
        /// </summary>
        private static void CalculateBasisVectors(Vector3 point01, Vector3 point02, Vector3 point03,
            out Vector3 normal,
            out Vector3 tangent,
            out Vector3 binormal,
            out Vector3 pointA)
        {
            // 计算方向向量
            var direction01 = point02 - point01;
            var direction02 = point03 - point01;

            // 计算法向量、切线和正交向量
            normal = Vector3.Cross(direction01, direction02).normalized;
            tangent = direction01.normalized;
            binormal = Vector3.Cross(tangent, normal.normalized);

            // 以第一个点作为平面原点
            pointA = point01;
        }
        
        /// <summary>
        /// Constant that, applied after the inverse in GetTransformMatrix, maps the four
        /// homogeneous basis vectors to points: e1 to (0,0,0), e2 to (1,0,0), e3 to (0,1,0) and e4
        /// to (0,0,1).
        /// </summary>
        private static readonly Matrix4x4 TransformationMatrix = new Matrix4x4
        {
            m00 = 0, m01 = 1, m02 = 0, m03 = 0,
            m10 = 0, m11 = 0, m12 = 1, m13 = 0,
            m20 = 0, m21 = 0, m22 = 0, m23 = 1,
            m30 = 1, m31 = 1, m32 = 1, m33 = 1
        };

        public static Matrix4x4 GetTransformMatrix(Vector3 point01, Vector3 point02, Vector3 point03)
        {
            CalculateBasisVectors(point01, point02, point03,
                out var normal,
                out var tangent,
                out var binormal,
                out var pointA);
            
            // 建立本地2D平面坐标矩阵，是从当前平面转换到现有3维坐标系需要的矩阵
            var A2 = pointA + tangent;
            var A3 = pointA + binormal;
            var A4 = pointA + normal;
            // Columns are the origin and the origin plus each axis, all with w = 1, so the inverse
            // sends those four points to the basis vectors. TransformationMatrix then makes pointA
            // the origin, tangent the local x axis, binormal the local y axis and normal the local
            // z axis. A 2D point (x, y) therefore maps back to pointA + x·tangent + y·binormal.
            var localMatrix = new Matrix4x4
            {
                m00 = pointA.x, m01 = A2.x, m02 = A3.x, m03 = A4.x,
                m10 = pointA.y, m11 = A2.y, m12 = A3.y, m13 = A4.y,
                m20 = pointA.z, m21 = A2.z, m22 = A3.z, m23 = A4.z,
                m30 = 1, m31 = 1, m32 = 1, m33 = 1
            };
            
            // 使用逆矩阵并考虑平移，从当前坐标系转换到平面坐标系
            localMatrix = TransformationMatrix * localMatrix.inverse;
            return localMatrix;
        }
        
        #endregion
    }
}
