/*
 * Places snap markers on shapes and keeps them in step with the shapes. For each shape kind and
 * layout mode, one routine counts the markers, one lists their positions, and one moves markers
 * that already exist. All three walk the surface in the same order, so index i always means the
 * same spot. Markers come from the item pool, sit under a per-shape root, and the roots hang under
 * two group nodes with a dictionary keyed by ID for each, one for ordinary shapes and one for
 * specific shapes. Coroutines spread spawning over frames, reloads resize an existing set, and
 * unloading hands markers back to the pool; InitComponent must run before any other instance
 * method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameFramework.DataTable;
using SolraDor.Design;
using UnityEngine;
using Random = UnityEngine.Random;
using SyriLia;
using SyriLia.Common;
using UnityEngine.Events;

namespace SolraDor
{
    /// <summary>
    /// Framework component holding all marker state. The static methods are pure geometry over
    /// shape parameters and the caller's point mapping; the instance methods manage pooled objects,
    /// the two group nodes and the two ID dictionaries.
    /// </summary>
    public class KeyPointComponent : UnityGameFramework.Runtime.GameFrameworkComponent
    {
        /// <summary>
        /// Bookkeeping for one shape's markers. The root's children are the markers, and the root
        /// is active only when ShapeIsActive and IsActive are both true.
        /// </summary>
        public class KeyPoint
        {
            public Transform KeyPointRoot { get; set; }
            /// <summary>
            /// Markers in placement order: item i always sits on the i-th point of the shape's
            /// surface walk, which is what lets TransformPoint reposition them by index.
            /// </summary>
            public List<KeyPointItem> KeyPointItems { get; set; }
            /// <summary>
            /// ShapeIsActive records the shape's own visibility and IsActive the marker visibility.
            /// Each setter changes one flag and ANDs it with the other. The true defaults are
            /// overwritten by every load path.
            /// </summary>
            public bool ShapeIsActive { get; set; } = true;
            public bool IsActive { get; set; } = true;
        }

        /// <summary>
        /// Empty MonoBehaviour used as the handle type for pooled markers. The lists and the pool
        /// deal in this type, while the visible and pickable parts are the object's mesh, renderer
        /// and collider.
        /// </summary>
        public sealed class KeyPointItem : MonoBehaviour
        {
        }

        /// <summary>
        /// Per-frame spawn budgets. The batch loaders end a frame after 250 spawns for which
        /// CanSpawnKeyPointItem returned true or 100 for which it returned false. The single-shape
        /// loaders and the reloads count only the false case, against 250.
        /// </summary>
        public const int LOAD_COUNT_PRE_FRAME = 250;
        public const int INSTANCE_COUNT_PRE_FRAME = 100;
        /// <summary>
        /// Names of the two group nodes created in InitComponent: ordinary shape roots go under the
        /// first, specific shape roots under the second.
        /// </summary>
        public const string SHAPE_POINT_NODE_NAME = "ShapePointNode";
        public const string SPECIFIC_SHAPE_POINT_NODE_NAME = "SpecificShapePointNode";

        /// <summary>
        /// Collaborators fetched from GameEntry in InitComponent; they stay null until it has run.
        /// </summary>
        private ConstantComponent _constantComponent;
        private LoadedComponent _loadedComponent;
        private ItemPoolComponent _itemPoolComponent;

        /// <summary>
        /// Marker sets keyed by ID, one dictionary for BaseShape and one for BaseSpecificShape. The
        /// same ID may occur in both, and the show, hide and unload methods act on both
        /// dictionaries.
        /// </summary>
        private Dictionary<int, KeyPoint> _shapePointDic;
        private Dictionary<int, KeyPoint> _specificShapePointDic;
        /// <summary>
        /// Group nodes under this component; toggling them hides or shows every marker of that kind
        /// without touching per-shape flags.
        /// </summary>
        private Transform _shapePointNodeTrans;
        private Transform _specificShapePointNodeTrans;

        /// <summary>
        /// One mesh built in InitComponent and assigned as sharedMesh to every marker, so all
        /// markers render the same mesh instance.
        /// </summary>
        private SphereShapeMesh _sphereShapeMesh;

        /// <summary>
        /// Factory handed to the pool for making a fresh marker: mesh, shared material, sphere
        /// collider on the key point layer, parented under this component, reset by LocalIdentity,
        /// then scaled. The loaders later move it under a shape root and set its world position.
        /// </summary>
        private GameObject InstantiatePointGo()
        {
            var go = new GameObject("KeyPoint");
            go.AddComponent<MeshFilter>().sharedMesh = _sphereShapeMesh.ShapeMesh;
            go.AddComponent<MeshRenderer>().sharedMaterial = _loadedComponent.KeyPointMaterial;
            // The collider radius is divided by the display size so that, once the scale below is
            // applied, the pick radius depends only on KeyPointAdsorbSize. For example, AdsorbSize
            // 20 and DisplaySize 10 give a local radius of 1 and a scale of 0.1, so 0.1 after
            // scaling, the same as 20 * 0.005.
            go.AddComponent<SphereCollider>().radius = _constantComponent.KeyPointAdsorbSize * 0.5f / _constantComponent.KeyPointDisplaySize;
            go.layer = Constant.Layer.KeyPointLayerID;
            go.SetParent(transform, false);
            go.LocalIdentity();
            // Scale is KeyPointDisplaySize hundredths on every axis; a display size of 10 gives
            // 0.1.
            go.transform.localScale = _constantComponent.KeyPointDisplaySize * 0.01f * Vector3.one;
            return go;
        }

        /// <summary>
        /// Only CircleRing is handled, with one marker per arc step. Any other type, or a
        /// CircleRing tag on a different class, reaches the throw.
        /// </summary>
        private static int GetKeyPointCount(BaseSpecificShape specificShape)
        {
            switch (specificShape.SpecificShapeType)
            {
                case SpecificShapeType.CircleRing when specificShape is CircleRingShape circleRingShape:
                    return circleRingShape.ArcNum;
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// The pattern match checks the enum and the runtime class together, so a mismatch falls
        /// through to the throw. Each count below must equal the number of points the matching
        /// GetTransformPoints and TransformPoint overloads emit, because TransformPoint writes into
        /// the item list by a running index.
        /// </summary>
        private static int GetKeyPointCount(BaseShape shape)
        {
            switch (shape.ShapeType)
            {
                case ShapeType.Plane when shape is PlaneShape planeShape:
                    return GetKeyPointCount(planeShape);
                case ShapeType.Box when shape is BoxShape boxShape:
                    return GetKeyPointCount(boxShape);
                case ShapeType.Cylinder when shape is CylinderShape cylinderShape:
                    return GetKeyPointCount(cylinderShape);
                case ShapeType.Cone when shape is ConeShape coneShape:
                    return GetKeyPointCount(coneShape);
                case ShapeType.Frustum when shape is FrustumShape frustumShape:
                    return GetKeyPointCount(frustumShape);
                case ShapeType.Sphere when shape is SphereShape sphereShape:
                    return GetKeyPointCount(sphereShape);
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Plane counts follow the grid or the diagonals drawn by the plane point walk.
        /// </summary>
        private static int GetKeyPointCount(PlaneShape planeShape)
        {
            switch (planeShape.Mode)
            {
                // A LenNum by WidthNum grid; for example 4 by 3 gives 12.
                case Mode.Tile:
                    return planeShape.LenNum * planeShape.WidthNum;
                case Mode.SingleDiagonal:
                    return planeShape.AisleNum;
                // The crossing diagonal shares its middle point with the first one when AisleNum
                // is odd, and that point is placed once. AisleNum 5 gives 5 * 2 - 1 = 9; AisleNum
                // 4 gives 8.
                case Mode.DoubleDiagonal:
                    return planeShape.AisleNum * 2 - (planeShape.AisleNum % 2 == 1 ? 1 : 0);
            }

            throw new ArgumentOutOfRangeException();
        }

        private static int GetKeyPointCount(BoxShape boxShape)
        {
            switch (boxShape.Mode)
            {
                case Mode.Tile:
                    // Only lattice points on the box surface are kept, so the interior
                    // (LenNum-2)(WidthNum-2)(HeightNum-2) is subtracted. A 3 x 3 x 3 lattice gives
                    // 27 - 1 = 26; 4 x 4 x 4 gives 64 - 8 = 56.
                    return boxShape.LenNum * boxShape.WidthNum * boxShape.HeightNum - (boxShape.LenNum - 2) * (boxShape.WidthNum - 2) * (boxShape.HeightNum - 2);
                case Mode.SingleDiagonal:
                    // There is one diagonal of AisleNum points on each of the six faces. The top
                    // and bottom diagonals drop both ends because those corners are already placed
                    // by the side faces, giving 6 * AisleNum - 4; AisleNum 3 gives 14.
                    return boxShape.AisleNum * 6 - 4;
                case Mode.DoubleDiagonal:
                    // Each face gets a crossing pair. The left, right, top and bottom faces keep
                    // only inner rows, since their corners come from the front and back pairs,
                    // which gives 12 * AisleNum - 16. An odd AisleNum also loses each face's
                    // shared centre, 6 more, so AisleNum 3 gives 36 - 16 - 6 = 14.
                    return boxShape.AisleNum * 6 * 2 - 16 - (boxShape.AisleNum % 2 == 1 ? 6 : 0);
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Every cylinder layout starts with the two cap centres, hence the leading 2.
        /// </summary>
        private static int GetKeyPointCount(CylinderShape cylinderShape)
        {
            switch (cylinderShape.Mode)
            {
                case Mode.Tile:
                    // HeightNum rows at each of ArcNum angles; ArcNum 8 and HeightNum 3 give 2 +
                    // 24 = 26.
                    return 2 + cylinderShape.ArcNum * cylinderShape.HeightNum;
                case Mode.SingleDiagonal:
                    // A one-turn helix of AisleNum + 1 steps whose last step lies directly above
                    // its first.
                    return 2 + cylinderShape.AisleNum + 1;
                case Mode.DoubleDiagonal:
                    // Each step is paired with its height mirror and the closing step is dropped.
                    // When AisleNum is even, the middle step's mirror coincides with it, so
                    // AisleNum 4 gives 2 + 8 - 1 = 9 and AisleNum 3 gives 2 + 6 = 8.
                    return 2 + cylinderShape.AisleNum * 2 - (cylinderShape.AisleNum % 2 == 1 ? 0 : 1);
            }

            throw new ArgumentOutOfRangeException();
        }

        private static int GetKeyPointCount(ConeShape coneShape)
        {
            switch (coneShape.Mode)
            {
                case Mode.Tile:
                    // The apex ring would have radius zero and is the top centre already, so only
                    // HeightNum - 1 rings are counted. HeightNum 3 with ArcNum 8 gives 2 + 16 =
                    // 18.
                    return 2 + coneShape.ArcNum * (coneShape.HeightNum - 1);
                case Mode.SingleDiagonal:
                    // AisleNum - 1 spiral points, since the apex step is skipped, plus the two
                    // centres.
                    return coneShape.AisleNum + 1;
                case Mode.DoubleDiagonal:
                    // AisleNum - 1 points on each spiral plus the centres, less the crossing point
                    // when AisleNum is odd. AisleNum 5 gives 8 + 2 - 1 = 9.
                    return (coneShape.AisleNum - 1) * 2 + 2 - (coneShape.AisleNum % 2 == 1 ? 1 : 0);
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Same counts as the cylinder, because the frustum walks the same rows and helices and
        /// only interpolates the radius.
        /// </summary>
        private static int GetKeyPointCount(FrustumShape frustumShape)
        {
            switch (frustumShape.Mode)
            {
                case Mode.Tile:
                    return 2 + frustumShape.ArcNum * frustumShape.HeightNum;
                case Mode.SingleDiagonal:
                    return 2 + frustumShape.AisleNum + 1;
                case Mode.DoubleDiagonal:
                    return 2 + frustumShape.AisleNum * 2 - (frustumShape.AisleNum % 2 == 1 ? 0 : 1);
            }

            throw new ArgumentOutOfRangeException();
        }

        private static int GetKeyPointCount(SphereShape sphereShape)
        {
            switch (sphereShape.Mode)
            {
                case Mode.Tile:
                    // Longitude points on each of Latitude - 1 inner rings plus the two poles;
                    // Latitude 4 with Longitude 8 gives 26.
                    return sphereShape.Longitude * (sphereShape.Latitude - 1) + 2;
                case Mode.SingleDiagonal:
                    // AisleNum - 1 inner spiral points plus the two poles.
                    return sphereShape.AisleNum + 1;
                case Mode.DoubleDiagonal:
                    // Each inner point is mirrored across the equator, and when AisleNum is even
                    // the middle step lies on the equator and is placed once. AisleNum 4 gives 10
                    // - 2 - 1 = 7.
                    return (sphereShape.AisleNum + 1) * 2 - 2 - (sphereShape.AisleNum % 2 == 1 ? 0 : 1);
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Computes positions without touching any objects; the batch loader uses the result to
        /// place freshly spawned markers directly.
        /// </summary>
        private static Vector3[] GetTransformPoints(BaseSpecificShape specificShape, Func<Vector3, Vector3> transformPointFunc)
        {
            switch (specificShape.SpecificShapeType)
            {
                case SpecificShapeType.CircleRing when specificShape is CircleRingShape circleRingShape:
                    return GetTransformPoints(circleRingShape, transformPointFunc);
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Points lie on the circle midway between the inner and outer radius, one every 360 /
        /// ArcNum degrees about local up, starting at (0, 0, -r). No VertexOffset is applied for
        /// this shape.
        /// </summary>
        private static Vector3[] GetTransformPoints(CircleRingShape circleRingShape, Func<Vector3, Vector3> transformPointFunc)
        {
            var arcNum = circleRingShape.ArcNum;
            var points = new Vector3[arcNum];
            // u is (0, -Height/2, -r) and p is added back after rotating. Rotation about up keeps
            // the height, so every point ends at local height 0. Inner 1 and outer 3 give r = 2;
            // ArcNum 4 gives four points a quarter-turn apart.
            var p = new Vector3(0, circleRingShape.Height * 0.5f, 0);
            var r = (circleRingShape.InnerRadius + circleRingShape.OuterRadius) * 0.5f;
            var u = new Vector3(0, 0, -r) - p;
            var angleStep = 360f / arcNum;

            for (var i = 0; i < arcNum; i++)
            {
                var t = Quaternion.AngleAxis(angleStep * i, Vector3.up) * u + p;
                points[i] = transformPointFunc(t);
            }

            return points;
        }

        /// <summary>
        /// Each overload below returns points in exactly the order the matching TransformPoint
        /// overload assigns them. Local points are shifted by the shape's VertexOffset before
        /// transformPointFunc maps them, and the result is later written to transform.position, so
        /// the function must return world coordinates.
        /// </summary>
        private static Vector3[] GetTransformPoints(BaseShape shape, Func<Vector3, Vector3> transformPointFunc)
        {
            switch (shape.ShapeType)
            {
                case ShapeType.Plane when shape is PlaneShape planeShape:
                    return GetTransformPoints(planeShape, transformPointFunc);
                case ShapeType.Box when shape is BoxShape boxShape:
                    return GetTransformPoints(boxShape, transformPointFunc);
                case ShapeType.Cylinder when shape is CylinderShape cylinderShape:
                    return GetTransformPoints(cylinderShape, transformPointFunc);
                case ShapeType.Cone when shape is ConeShape coneShape:
                    return GetTransformPoints(coneShape, transformPointFunc);
                case ShapeType.Frustum when shape is FrustumShape frustumShape:
                    return GetTransformPoints(frustumShape, transformPointFunc);
                case ShapeType.Sphere when shape is SphereShape sphereShape:
                    return GetTransformPoints(sphereShape, transformPointFunc);
            }

            throw new ArgumentOutOfRangeException();
        }

        private static Vector3[] GetTransformPoints(PlaneShape planeShape, Func<Vector3, Vector3> transformPointFunc)
        {
            var list = new List<Vector3>();
            switch (planeShape.Mode)
            {
                case Mode.Tile:
                    for (var i = 0; i < planeShape.LenNum; i++)
                    {
                        // i spreads over the full XSize, from -XSize/2 at i = 0 to +XSize/2 at i =
                        // LenNum - 1. The plane lies at local y = 0, and its second axis, ZSize,
                        // is held in the variable named y.
                        var x = planeShape.XSize * i / (planeShape.LenNum - 1) - planeShape.XSize * 0.5f;
                        for (var j = 0; j < planeShape.WidthNum; j++)
                        {
                            var y = planeShape.ZSize * j / (planeShape.WidthNum - 1) - planeShape.ZSize * 0.5f;
                            var t = new Vector3(x, 0, y) - planeShape.VertexOffset;
                            list.Add(transformPointFunc(t));
                        }
                    }

                    break;
                case Mode.DoubleDiagonal:
                case Mode.SingleDiagonal:
                    // Step i runs corner to corner on (x, z). With DoubleDiagonal, z2 walks the
                    // other way to draw the crossing diagonal at the same x.
                    for (var i = 0; i < planeShape.AisleNum; i++)
                    {
                        var x = planeShape.XSize * i / (planeShape.AisleNum - 1) - planeShape.XSize * 0.5f;
                        var z = planeShape.ZSize * i / (planeShape.AisleNum - 1) - planeShape.ZSize * 0.5f;
                        var t = new Vector3(x, 0, z) - planeShape.VertexOffset;
                        list.Add(transformPointFunc(t));
                        if (planeShape.Mode != Mode.DoubleDiagonal) continue;
                        var z2 = planeShape.ZSize * (planeShape.AisleNum - 1 - i) / (planeShape.AisleNum - 1) - planeShape.ZSize * 0.5f;
                        // For odd AisleNum the middle step has z equal to z2; for example AisleNum
                        // 3 at i = 1 gives 0 for both. Skipping it keeps the count at 2 * AisleNum
                        // - 1.
                        if (Mathf.Approximately(z, z2)) continue;
                        t = new Vector3(x, 0, z2) - planeShape.VertexOffset;
                        list.Add(transformPointFunc(t));
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return list.ToArray();
        }

        private static Vector3[] GetTransformPoints(BoxShape boxShape, Func<Vector3, Vector3> transformPointFunc)
        {
            var list = new List<Vector3>();
            switch (boxShape.Mode)
            {
                case Mode.Tile:
                {
                    // Triple loop over the full lattice with k innermost; this order is the one
                    // TransformPoint must repeat.
                    for (var i = 0; i < boxShape.LenNum; i++)
                    {
                        var x = boxShape.XSize * i / (boxShape.LenNum - 1) - boxShape.XSize * 0.5f;
                        for (var j = 0; j < boxShape.WidthNum; j++)
                        {
                            var z = boxShape.ZSize * j / (boxShape.WidthNum - 1) - boxShape.ZSize * 0.5f;
                            for (var k = 0; k < boxShape.HeightNum; k++)
                            {
                                var y = boxShape.YSize * k / (boxShape.HeightNum - 1) - boxShape.YSize * 0.5f;
                                // A point is kept only when at least one index is at its first or
                                // last value, which is exactly the surface shell counted by
                                // GetKeyPointCount.
                                if (i == 0 || j == 0 || k == 0 || i == boxShape.LenNum - 1 || j == boxShape.WidthNum - 1 || k == boxShape.HeightNum - 1)
                                {
                                    var t = new Vector3(x, y, z) - boxShape.VertexOffset;
                                    list.Add(transformPointFunc(t));
                                }
                            }
                        }
                    }
                }
                    break;
                case Mode.DoubleDiagonal:
                case Mode.SingleDiagonal:
                {
                    for (var i = 0; i < boxShape.AisleNum; i++)
                    {
                        // x, y and z rise from the negative to the positive half-size as i grows,
                        // while x2, y2 and z2 fall. Each face pairs two of them and pins the third
                        // axis to the face plane.
                        var x = boxShape.XSize * i / (boxShape.AisleNum - 1) - boxShape.XSize * 0.5f;
                        var x2 = boxShape.XSize * (boxShape.AisleNum - 1 - i) / (boxShape.AisleNum - 1) - boxShape.XSize * 0.5f;
                        var y = boxShape.YSize * i / (boxShape.AisleNum - 1) - boxShape.YSize * 0.5f;
                        var y2 = boxShape.YSize * (boxShape.AisleNum - 1 - i) / (boxShape.AisleNum - 1) - boxShape.YSize * 0.5f;
                        var z = boxShape.ZSize * i / (boxShape.AisleNum - 1) - boxShape.ZSize * 0.5f;
                        var z2 = boxShape.ZSize * (boxShape.AisleNum - 1 - i) / (boxShape.AisleNum - 1) - boxShape.ZSize * 0.5f;

                        // The front face (z = +ZSize/2) pairs x2 with y, and the back face below
                        // pairs x with y. In DoubleDiagonal each face also gets the crossing point
                        // at y2, unless y and y2 meet at the centre.
                        var t = new Vector3(x2, y, boxShape.ZSize * 0.5f) - boxShape.VertexOffset;
                        list.Add(transformPointFunc(t));
                        if (boxShape.Mode == Mode.DoubleDiagonal)
                        {
                            if (!Mathf.Approximately(y, y2))
                            {
                                t = new Vector3(x2, y2, boxShape.ZSize * 0.5f) - boxShape.VertexOffset;
                                list.Add(transformPointFunc(t));
                            }
                        }

                        t = new Vector3(x, y, -boxShape.ZSize * 0.5f) - boxShape.VertexOffset;
                        list.Add(transformPointFunc(t));
                        if (boxShape.Mode == Mode.DoubleDiagonal && !Mathf.Approximately(y, y2))
                        {
                            t = new Vector3(x, y2, -boxShape.ZSize * 0.5f) - boxShape.VertexOffset;
                            list.Add(transformPointFunc(t));
                        }

                        // Left face (x = -XSize/2) and right face (x = +XSize/2). SingleDiagonal
                        // runs them full length. DoubleDiagonal skips their end rows because at i
                        // = 0 and i = AisleNum - 1 those corners equal front and back points
                        // already added.
                        if (boxShape.Mode != Mode.DoubleDiagonal || (i != 0 && i != boxShape.AisleNum - 1))
                        {
                            t = new Vector3(-boxShape.XSize * 0.5f, y, z2) - boxShape.VertexOffset;
                            list.Add(transformPointFunc(t));
                            if (boxShape.Mode == Mode.DoubleDiagonal)
                            {
                                if (!Mathf.Approximately(y, y2))
                                {
                                    t = new Vector3(-boxShape.XSize * 0.5f, y2, z2) - boxShape.VertexOffset;
                                    list.Add(transformPointFunc(t));
                                }
                            }

                            t = new Vector3(boxShape.XSize * 0.5f, y, z) - boxShape.VertexOffset;
                            list.Add(transformPointFunc(t));
                            if (boxShape.Mode == Mode.DoubleDiagonal)
                            {
                                if (!Mathf.Approximately(y, y2))
                                {
                                    t = new Vector3(boxShape.XSize * 0.5f, y2, z) - boxShape.VertexOffset;
                                    list.Add(transformPointFunc(t));
                                }
                            }
                        }

                        // The bottom (y = -YSize/2) and top (y = +YSize/2) faces use only inner
                        // rows in both modes, since their end points coincide with side-face
                        // corners already placed. Their crossing test compares z with z2 because
                        // the height is fixed.
                        if (i != 0 && i != boxShape.AisleNum - 1)
                        {
                            t = new Vector3(x2, -boxShape.YSize * 0.5f, z) - boxShape.VertexOffset;
                            list.Add(transformPointFunc(t));
                            if (boxShape.Mode == Mode.DoubleDiagonal)
                            {
                                if (!Mathf.Approximately(z, z2))
                                {
                                    t = new Vector3(x2, -boxShape.YSize * 0.5f, z2) - boxShape.VertexOffset;
                                    list.Add(transformPointFunc(t));
                                }
                            }

                            t = new Vector3(x, boxShape.YSize * 0.5f, z) - boxShape.VertexOffset;
                            list.Add(transformPointFunc(t));
                            if (boxShape.Mode == Mode.DoubleDiagonal)
                            {
                                if (!Mathf.Approximately(z, z2))
                                {
                                    t = new Vector3(x, boxShape.YSize * 0.5f, z2) - boxShape.VertexOffset;
                                    list.Add(transformPointFunc(t));
                                }
                            }
                        }
                    }
                }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return list.ToArray();
        }

        private static Vector3[] GetTransformPoints(CylinderShape cylinderShape, Func<Vector3, Vector3> transformPointFunc)
        {
            var list = new List<Vector3>();

            // The cap centres come first in every mode, so items 0 and 1 are always the bottom and
            // top centres.
            var t = new Vector3(0, -cylinderShape.Height * 0.5f, 0) - cylinderShape.VertexOffset;
            list.Add(transformPointFunc(t));
            t = new Vector3(0, cylinderShape.Height * 0.5f, 0) - cylinderShape.VertexOffset;
            list.Add(transformPointFunc(t));
            switch (cylinderShape.Mode)
            {
                case Mode.Tile:
                {
                    for (var i = 0; i < cylinderShape.ArcNum; i++)
                    {
                        // The angle step is a full turn divided by ArcNum. Each angle gets a
                        // column of HeightNum points from -Height/2 to +Height/2.
                        var r = i * 1f / cylinderShape.ArcNum * Mathf.PI * 2;
                        var x = Mathf.Cos(r) * cylinderShape.Radius;
                        var z = Mathf.Sin(r) * cylinderShape.Radius;
                        for (var j = 0; j < cylinderShape.HeightNum; j++)
                        {
                            var y = cylinderShape.Height * j / (cylinderShape.HeightNum - 1) - cylinderShape.Height * 0.5f;
                            t = new Vector3(x, y, z) - cylinderShape.VertexOffset;
                            list.Add(transformPointFunc(t));
                        }
                    }
                }
                    break;
                case Mode.DoubleDiagonal:
                case Mode.SingleDiagonal:
                {
                    // i runs through AisleNum inclusive, so the single helix turns once, rising at
                    // a constant rate, and ends at the top directly above its start.
                    for (var i = 0; i <= cylinderShape.AisleNum; i++)
                    {
                        // DoubleDiagonal skips the closing step because step 0 already placed both
                        // the bottom and the top point at angle zero.
                        if (cylinderShape.Mode == Mode.DoubleDiagonal && i == cylinderShape.AisleNum) continue;
                        var r = i * 1f / cylinderShape.AisleNum * Mathf.PI * 2;
                        var x = Mathf.Cos(r) * cylinderShape.Radius;
                        var z = Mathf.Sin(r) * cylinderShape.Radius;
                        var y = cylinderShape.Height * i / cylinderShape.AisleNum - cylinderShape.Height * 0.5f;
                        t = new Vector3(x, y, z) - cylinderShape.VertexOffset;
                        list.Add(transformPointFunc(t));
                        if (cylinderShape.Mode == Mode.DoubleDiagonal)
                        {
                            var y2 = cylinderShape.Height * (cylinderShape.AisleNum - i) / cylinderShape.AisleNum - cylinderShape.Height * 0.5f;
                            // y2 mirrors the height, tracing a second helix that descends at the
                            // same angles. For even AisleNum the step i = AisleNum / 2 gives y =
                            // y2 = 0 and is placed once.
                            if (Mathf.Approximately(y, y2)) continue;
                            t = new Vector3(x, y2, z) - cylinderShape.VertexOffset;
                            list.Add(transformPointFunc(t));
                        }
                    }
                }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return list.ToArray();
        }

        private static Vector3[] GetTransformPoints(ConeShape coneShape, Func<Vector3, Vector3> transformPointFunc)
        {
            var list = new List<Vector3>();

            var t = new Vector3(0, -coneShape.Height * 0.5f, 0) - coneShape.VertexOffset;
            list.Add(transformPointFunc(t));
            t = new Vector3(0, coneShape.Height * 0.5f, 0) - coneShape.VertexOffset;
            list.Add(transformPointFunc(t));
            switch (coneShape.Mode)
            {
                case Mode.Tile:
                {
                    // Rings run from the base (j = 0, full Radius) upward, shrinking linearly.
                    // With HeightNum 3 they sit at -Height/2 with Radius and at 0 with Radius / 2;
                    // the ring that would sit at the apex is left out.
                    for (var j = 0; j < coneShape.HeightNum - 1; j++)
                    {
                        var r = coneShape.Radius * (coneShape.HeightNum - j - 1) / (coneShape.HeightNum - 1);
                        for (var i = 0; i < coneShape.ArcNum; i++)
                        {
                            var e = i * 1f / coneShape.ArcNum * Mathf.PI * 2;
                            var x = Mathf.Cos(e) * r;
                            var z = Mathf.Sin(e) * r;
                            var y = coneShape.Height * j / (coneShape.HeightNum - 1) - coneShape.Height * 0.5f;
                            t = new Vector3(x, y, z) - coneShape.VertexOffset;
                            list.Add(transformPointFunc(t));
                        }
                    }
                }
                    break;
                case Mode.DoubleDiagonal:
                case Mode.SingleDiagonal:
                {
                    // The ascending spiral places step i at height fraction i / (AisleNum - 1),
                    // with the matching cone radius, at i / AisleNum of a turn. Its last step
                    // would be the apex and is skipped.
                    for (var i = 0; i < coneShape.AisleNum; i++)
                    {
                        // lastY starts at float.MaxValue so that on the last step, where no
                        // ascending point exists, the descending point is never taken for a
                        // duplicate.
                        var lastY = float.MaxValue;
                        if (i != coneShape.AisleNum - 1)
                        {
                            var r = coneShape.Radius * (coneShape.AisleNum - i - 1) / (coneShape.AisleNum - 1);
                            var e = i * 1f / coneShape.AisleNum * Mathf.PI * 2;
                            var x = Mathf.Cos(e) * r;
                            var z = Mathf.Sin(e) * r;
                            var y = coneShape.Height * i / (coneShape.AisleNum - 1) - coneShape.Height * 0.5f;
                            lastY = y;
                            t = new Vector3(x, y, z) - coneShape.VertexOffset;
                            list.Add(transformPointFunc(t));
                        }

                        // The descending spiral uses the mirrored fraction (AisleNum - i - 1) /
                        // (AisleNum - 1) and the same angle, starting from i = 1 because i = 0
                        // would be the apex. For odd AisleNum the middle step puts both spirals at
                        // the same height and radius, so the second point is skipped.
                        if (coneShape.Mode == Mode.DoubleDiagonal && i != 0)
                        {
                            var r = coneShape.Radius * i / (coneShape.AisleNum - 1);
                            var e = i * 1f / coneShape.AisleNum * Mathf.PI * 2;
                            var x = Mathf.Cos(e) * r;
                            var z = Mathf.Sin(e) * r;
                            var y = coneShape.Height * (coneShape.AisleNum - i - 1) / (coneShape.AisleNum - 1) - coneShape.Height * 0.5f;
                            if (!Mathf.Approximately(lastY, y))
                            {
                                t = new Vector3(x, y, z) - coneShape.VertexOffset;
                                list.Add(transformPointFunc(t));
                            }
                        }
                    }
                }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return list.ToArray();
        }

        /// <summary>
        /// Walks the same rows and helices as the cylinder, but each point's radius is interpolated
        /// linearly from BottomRadius to TopRadius by the same fraction as its height.
        /// </summary>
        private static Vector3[] GetTransformPoints(FrustumShape frustumShape, Func<Vector3, Vector3> transformPointFunc)
        {
            var list = new List<Vector3>();

            var t = new Vector3(0, -frustumShape.Height * 0.5f, 0) - frustumShape.VertexOffset;
            list.Add(transformPointFunc(t));
            t = new Vector3(0, frustumShape.Height * 0.5f, 0) - frustumShape.VertexOffset;
            list.Add(transformPointFunc(t));
            switch (frustumShape.Mode)
            {
                case Mode.Tile:
                {
                    for (var i = 0; i < frustumShape.ArcNum; i++)
                    {
                        var e = i * 1f / frustumShape.ArcNum * Mathf.PI * 2;
                        for (var j = 0; j < frustumShape.HeightNum; j++)
                        {
                            // For example, BottomRadius 2, TopRadius 1 and HeightNum 3 put the
                            // middle row (j = 1) at radius 1.5 and height 0.
                            var r = frustumShape.BottomRadius + (frustumShape.TopRadius - frustumShape.BottomRadius) * j / (frustumShape.HeightNum - 1);
                            var x = Mathf.Cos(e) * r;
                            var z = Mathf.Sin(e) * r;
                            var y = frustumShape.Height * j / (frustumShape.HeightNum - 1) - frustumShape.Height * 0.5f;
                            t = new Vector3(x, y, z) - frustumShape.VertexOffset;
                            list.Add(transformPointFunc(t));
                        }
                    }
                }
                    break;
                case Mode.DoubleDiagonal:
                case Mode.SingleDiagonal:
                {
                    for (var i = 0; i <= frustumShape.AisleNum; i++)
                    {
                        if (frustumShape.Mode == Mode.DoubleDiagonal && i == frustumShape.AisleNum) continue;
                        var e = i * 1f / frustumShape.AisleNum * Mathf.PI * 2;
                        var r = frustumShape.BottomRadius + (frustumShape.TopRadius - frustumShape.BottomRadius) * i / frustumShape.AisleNum;
                        var x = Mathf.Cos(e) * r;
                        var z = Mathf.Sin(e) * r;
                        var y = frustumShape.Height * i / frustumShape.AisleNum - frustumShape.Height * 0.5f;
                        t = new Vector3(x, y, z) - frustumShape.VertexOffset;
                        list.Add(transformPointFunc(t));
                        if (frustumShape.Mode == Mode.DoubleDiagonal)
                        {
                            var y2 = frustumShape.Height * (frustumShape.AisleNum - i) / frustumShape.AisleNum - frustumShape.Height * 0.5f;
                            if (Mathf.Approximately(y, y2)) continue;
                            // The mirrored point needs its own radius, taken at the mirrored
                            // fraction (AisleNum - i) / AisleNum, so it stays on the slanted
                            // surface.
                            r = frustumShape.BottomRadius + (frustumShape.TopRadius - frustumShape.BottomRadius) * (frustumShape.AisleNum - i) / frustumShape.AisleNum;
                            x = Mathf.Cos(e) * r;
                            z = Mathf.Sin(e) * r;
                            t = new Vector3(x, y2, z) - frustumShape.VertexOffset;
                            list.Add(transformPointFunc(t));
                        }
                    }
                }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return list.ToArray();
        }

        private static Vector3[] GetTransformPoints(SphereShape sphereShape, Func<Vector3, Vector3> transformPointFunc)
        {
            var list = new List<Vector3>();

            // The poles at -Radius and +Radius come first.
            var t = new Vector3(0, -sphereShape.Radius, 0) - sphereShape.VertexOffset;
            list.Add(transformPointFunc(t));
            t = new Vector3(0, sphereShape.Radius, 0) - sphereShape.VertexOffset;
            list.Add(transformPointFunc(t));
            switch (sphereShape.Mode)
            {
                case Mode.Tile:
                {
                    // Ring j sits at polar angle j / Latitude of a half-turn from the top pole, so
                    // j runs from 1 to Latitude - 1 and leaves out the poles. Latitude 4 gives
                    // rings at 45, 90 and 135 degrees.
                    for (var j = 1; j < sphereShape.Latitude; j++)
                    {
                        var h = j * 1f / sphereShape.Latitude * Mathf.PI;
                        var r = Mathf.Cos(h);
                        var s = Mathf.Sin(h);
                        for (var i = 0; i < sphereShape.Longitude; i++)
                        {
                            var o = i * 1f / sphereShape.Longitude * Mathf.PI * 2;
                            var m = Mathf.Cos(o);
                            var n = Mathf.Sin(o);
                            // (s * m, r, s * n) is the unit-sphere point for polar angle h and
                            // azimuth o, scaled by Radius before the offset is subtracted.
                            t = new Vector3(s * m, r, s * n) * sphereShape.Radius - sphereShape.VertexOffset;
                            list.Add(transformPointFunc(t));
                        }
                    }
                }
                    break;
                case Mode.DoubleDiagonal:
                case Mode.SingleDiagonal:
                {
                    // Step i moves down in polar angle while the azimuth (AisleNum - i) / AisleNum
                    // of a turn shrinks, tracing a spiral between the poles.
                    for (var i = 1; i < sphereShape.AisleNum; i++)
                    {
                        var h = i * 1f / sphereShape.AisleNum * Mathf.PI;
                        var r = Mathf.Cos(h);
                        var s = Mathf.Sin(h);
                        var o = (sphereShape.AisleNum - i) * 1f / sphereShape.AisleNum * Mathf.PI * 2;
                        var m = Mathf.Cos(o);
                        var n = Mathf.Sin(o);
                        t = new Vector3(s * m, r, s * n) * sphereShape.Radius - sphereShape.VertexOffset;
                        list.Add(transformPointFunc(t));
                        if (sphereShape.Mode != Mode.DoubleDiagonal) continue;
                        // The mirror reflects the polar angle across the equator, so r2 = -r at
                        // the same azimuth.
                        h = (sphereShape.AisleNum - i) * 1f / sphereShape.AisleNum * Mathf.PI;
                        var r2 = Mathf.Cos(h);
                        var s2 = Mathf.Sin(h);
                        // When AisleNum is even the middle step lies on the equator with r equal
                        // to r2 and is placed once.
                        if (Mathf.Approximately(r, r2)) continue;
                        t = new Vector3(s2 * m, r2, s2 * n) * sphereShape.Radius - sphereShape.VertexOffset;
                        list.Add(transformPointFunc(t));
                    }
                }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return list.ToArray();
        }

        /// <summary>
        /// Moves an existing marker list instead of creating points. List index i receives the i-th
        /// point of the same walk as GetTransformPoints, so the list must hold at least
        /// GetKeyPointCount items or the List indexer throws ArgumentOutOfRangeException.
        /// </summary>
        private static void TransformPoint(BaseSpecificShape specificShape, List<KeyPointItem> keyPointItems, Func<Vector3, Vector3> transformPointFunc)
        {
            switch (specificShape.SpecificShapeType)
            {
                case SpecificShapeType.CircleRing when specificShape is CircleRingShape circleRingShape:
                    TransformPoint(circleRingShape, keyPointItems, transformPointFunc);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Same ring geometry as the CircleRingShape point walk; change both together.
        /// </summary>
        private static void TransformPoint(CircleRingShape circleRingShape, List<KeyPointItem> keyPointItems, Func<Vector3, Vector3> transformPointFunc)
        {
            var arcNum = circleRingShape.ArcNum;
            var p = new Vector3(0, circleRingShape.Height * 0.5f, 0);
            var r = (circleRingShape.InnerRadius + circleRingShape.OuterRadius) * 0.5f;
            var u = new Vector3(0, 0, -r) - p;
            var angleStep = 360f / arcNum;

            for (var i = 0; i < arcNum; i++)
            {
                var t = Quaternion.AngleAxis(angleStep * i, Vector3.up) * u + p;
                keyPointItems[i].transform.position = transformPointFunc(t);
            }
        }

        /// <summary>
        /// Every overload below repeats its GetTransformPoints walk step for step but assigns
        /// through a running index p. A change to one walk must also go into the other and into
        /// GetKeyPointCount. Items beyond the walk's count keep their previous positions.
        /// </summary>
        private static void TransformPoint(BaseShape shape, List<KeyPointItem> keyPointItems, Func<Vector3, Vector3> transformPointFunc)
        {
            switch (shape.ShapeType)
            {
                case ShapeType.Plane when shape is PlaneShape planeShape:
                    TransformPoint(planeShape, keyPointItems, transformPointFunc);
                    break;
                case ShapeType.Box when shape is BoxShape boxShape:
                    TransformPoint(boxShape, keyPointItems, transformPointFunc);
                    break;
                case ShapeType.Cylinder when shape is CylinderShape cylinderShape:
                    TransformPoint(cylinderShape, keyPointItems, transformPointFunc);
                    break;
                case ShapeType.Cone when shape is ConeShape coneShape:
                    TransformPoint(coneShape, keyPointItems, transformPointFunc);
                    break;
                case ShapeType.Frustum when shape is FrustumShape frustumShape:
                    TransformPoint(frustumShape, keyPointItems, transformPointFunc);
                    break;
                case ShapeType.Sphere when shape is SphereShape sphereShape:
                    TransformPoint(sphereShape, keyPointItems, transformPointFunc);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static void TransformPoint(PlaneShape planeShape, List<KeyPointItem> keyPointItems, Func<Vector3, Vector3> transformPointFunc)
        {
            var p = 0;
            switch (planeShape.Mode)
            {
                case Mode.Tile:
                    for (var i = 0; i < planeShape.LenNum; i++)
                    {
                        var x = planeShape.XSize * i / (planeShape.LenNum - 1) - planeShape.XSize * 0.5f;
                        for (var j = 0; j < planeShape.WidthNum; j++)
                        {
                            var y = planeShape.ZSize * j / (planeShape.WidthNum - 1) - planeShape.ZSize * 0.5f;
                            var t = new Vector3(x, 0, y) - planeShape.VertexOffset;
                            keyPointItems[p++].transform.position = transformPointFunc(t);
                        }
                    }

                    break;
                case Mode.DoubleDiagonal:
                case Mode.SingleDiagonal:
                    for (var i = 0; i < planeShape.AisleNum; i++)
                    {
                        var x = planeShape.XSize * i / (planeShape.AisleNum - 1) - planeShape.XSize * 0.5f;
                        var z = planeShape.ZSize * i / (planeShape.AisleNum - 1) - planeShape.ZSize * 0.5f;
                        var t = new Vector3(x, 0, z) - planeShape.VertexOffset;
                        keyPointItems[p++].transform.position = transformPointFunc(t);
                        if (planeShape.Mode != Mode.DoubleDiagonal) continue;
                        var z2 = planeShape.ZSize * (planeShape.AisleNum - 1 - i) / (planeShape.AisleNum - 1) - planeShape.ZSize * 0.5f;
                        // The skip does not advance p, which keeps indices aligned with the count
                        // of 2 * AisleNum - 1.
                        if (Mathf.Approximately(z, z2)) continue;
                        t = new Vector3(x, 0, z2) - planeShape.VertexOffset;
                        keyPointItems[p++].transform.position = transformPointFunc(t);
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Follows the box point walk: for each step the front, back, left/right and bottom/top
        /// faces, with the same end-row and centre skips, so p ends at exactly
        /// GetKeyPointCount(boxShape).
        /// </summary>
        private static void TransformPoint(BoxShape boxShape, List<KeyPointItem> keyPointItems, Func<Vector3, Vector3> transformPointFunc)
        {
            var p = 0;
            switch (boxShape.Mode)
            {
                case Mode.Tile:
                {
                    for (var i = 0; i < boxShape.LenNum; i++)
                    {
                        var x = boxShape.XSize * i / (boxShape.LenNum - 1) - boxShape.XSize * 0.5f;
                        for (var j = 0; j < boxShape.WidthNum; j++)
                        {
                            var z = boxShape.ZSize * j / (boxShape.WidthNum - 1) - boxShape.ZSize * 0.5f;
                            for (var k = 0; k < boxShape.HeightNum; k++)
                            {
                                var y = boxShape.YSize * k / (boxShape.HeightNum - 1) - boxShape.YSize * 0.5f;
                                if (i == 0 || j == 0 || k == 0 || i == boxShape.LenNum - 1 || j == boxShape.WidthNum - 1 || k == boxShape.HeightNum - 1)
                                {
                                    var t = new Vector3(x, y, z) - boxShape.VertexOffset;
                                    keyPointItems[p++].transform.position = transformPointFunc(t);
                                }
                            }
                        }
                    }
                }
                    break;
                case Mode.DoubleDiagonal:
                case Mode.SingleDiagonal:
                {
                    for (var i = 0; i < boxShape.AisleNum; i++)
                    {
                        var x = boxShape.XSize * i / (boxShape.AisleNum - 1) - boxShape.XSize * 0.5f;
                        var x2 = boxShape.XSize * (boxShape.AisleNum - 1 - i) / (boxShape.AisleNum - 1) - boxShape.XSize * 0.5f;
                        var y = boxShape.YSize * i / (boxShape.AisleNum - 1) - boxShape.YSize * 0.5f;
                        var y2 = boxShape.YSize * (boxShape.AisleNum - 1 - i) / (boxShape.AisleNum - 1) - boxShape.YSize * 0.5f;
                        var z = boxShape.ZSize * i / (boxShape.AisleNum - 1) - boxShape.ZSize * 0.5f;
                        var z2 = boxShape.ZSize * (boxShape.AisleNum - 1 - i) / (boxShape.AisleNum - 1) - boxShape.ZSize * 0.5f;

                        var t = new Vector3(x2, y, boxShape.ZSize * 0.5f) - boxShape.VertexOffset;
                        keyPointItems[p++].transform.position = transformPointFunc(t);
                        if (boxShape.Mode == Mode.DoubleDiagonal)
                        {
                            if (!Mathf.Approximately(y, y2))
                            {
                                t = new Vector3(x2, y2, boxShape.ZSize * 0.5f) - boxShape.VertexOffset;
                                keyPointItems[p++].transform.position = transformPointFunc(t);
                            }
                        }

                        t = new Vector3(x, y, -boxShape.ZSize * 0.5f) - boxShape.VertexOffset;
                        keyPointItems[p++].transform.position = transformPointFunc(t);
                        if (boxShape.Mode == Mode.DoubleDiagonal && !Mathf.Approximately(y, y2))
                        {
                            t = new Vector3(x, y2, -boxShape.ZSize * 0.5f) - boxShape.VertexOffset;
                            keyPointItems[p++].transform.position = transformPointFunc(t);
                        }

                        // The same end-row rule as the box point walk; without it p would drift
                        // past the surface count in DoubleDiagonal.
                        if (boxShape.Mode != Mode.DoubleDiagonal || (i != 0 && i != boxShape.AisleNum - 1))
                        {
                            t = new Vector3(-boxShape.XSize * 0.5f, y, z2) - boxShape.VertexOffset;
                            keyPointItems[p++].transform.position = transformPointFunc(t);
                            if (boxShape.Mode == Mode.DoubleDiagonal)
                            {
                                if (!Mathf.Approximately(y, y2))
                                {
                                    t = new Vector3(-boxShape.XSize * 0.5f, y2, z2) - boxShape.VertexOffset;
                                    keyPointItems[p++].transform.position = transformPointFunc(t);
                                }
                            }

                            t = new Vector3(boxShape.XSize * 0.5f, y, z) - boxShape.VertexOffset;
                            keyPointItems[p++].transform.position = transformPointFunc(t);
                            if (boxShape.Mode == Mode.DoubleDiagonal)
                            {
                                if (!Mathf.Approximately(y, y2))
                                {
                                    t = new Vector3(boxShape.XSize * 0.5f, y2, z) - boxShape.VertexOffset;
                                    keyPointItems[p++].transform.position = transformPointFunc(t);
                                }
                            }
                        }

                        // Top and bottom inner rows only, matching the -4 and -16 terms of the box
                        // count.
                        if (i != 0 && i != boxShape.AisleNum - 1)
                        {
                            t = new Vector3(x2, -boxShape.YSize * 0.5f, z) - boxShape.VertexOffset;
                            keyPointItems[p++].transform.position = transformPointFunc(t);
                            if (boxShape.Mode == Mode.DoubleDiagonal)
                            {
                                if (!Mathf.Approximately(z, z2))
                                {
                                    t = new Vector3(x2, -boxShape.YSize * 0.5f, z2) - boxShape.VertexOffset;
                                    keyPointItems[p++].transform.position = transformPointFunc(t);
                                }
                            }

                            t = new Vector3(x, boxShape.YSize * 0.5f, z) - boxShape.VertexOffset;
                            keyPointItems[p++].transform.position = transformPointFunc(t);
                            if (boxShape.Mode == Mode.DoubleDiagonal)
                            {
                                if (!Mathf.Approximately(z, z2))
                                {
                                    t = new Vector3(x, boxShape.YSize * 0.5f, z2) - boxShape.VertexOffset;
                                    keyPointItems[p++].transform.position = transformPointFunc(t);
                                }
                            }
                        }
                    }
                }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Items 0 and 1 receive the cap centres; the rest follow the row or helix order of the
        /// cylinder point walk.
        /// </summary>
        private static void TransformPoint(CylinderShape cylinderShape, List<KeyPointItem> keyPointItems, Func<Vector3, Vector3> transformPointFunc)
        {
            var p = 0;
            var t = new Vector3(0, -cylinderShape.Height * 0.5f, 0) - cylinderShape.VertexOffset;
            keyPointItems[p++].transform.position = transformPointFunc(t);
            t = new Vector3(0, cylinderShape.Height * 0.5f, 0) - cylinderShape.VertexOffset;
            keyPointItems[p++].transform.position = transformPointFunc(t);
            switch (cylinderShape.Mode)
            {
                case Mode.Tile:
                {
                    for (var i = 0; i < cylinderShape.ArcNum; i++)
                    {
                        var r = i * 1f / cylinderShape.ArcNum * Mathf.PI * 2;
                        var x = Mathf.Cos(r) * cylinderShape.Radius;
                        var z = Mathf.Sin(r) * cylinderShape.Radius;
                        for (var j = 0; j < cylinderShape.HeightNum; j++)
                        {
                            var y = cylinderShape.Height * j / (cylinderShape.HeightNum - 1) - cylinderShape.Height * 0.5f;
                            t = new Vector3(x, y, z) - cylinderShape.VertexOffset;
                            keyPointItems[p++].transform.position = transformPointFunc(t);
                        }
                    }
                }
                    break;
                case Mode.DoubleDiagonal:
                case Mode.SingleDiagonal:
                {
                    for (var i = 0; i <= cylinderShape.AisleNum; i++)
                    {
                        // The closing step is skipped in DoubleDiagonal so p matches 2 + 2 *
                        // AisleNum minus the even-middle skip.
                        if (cylinderShape.Mode == Mode.DoubleDiagonal && i == cylinderShape.AisleNum) continue;
                        var r = i * 1f / cylinderShape.AisleNum * Mathf.PI * 2;
                        var x = Mathf.Cos(r) * cylinderShape.Radius;
                        var z = Mathf.Sin(r) * cylinderShape.Radius;
                        var y = cylinderShape.Height * i / cylinderShape.AisleNum - cylinderShape.Height * 0.5f;
                        t = new Vector3(x, y, z) - cylinderShape.VertexOffset;
                        keyPointItems[p++].transform.position = transformPointFunc(t);
                        if (cylinderShape.Mode == Mode.DoubleDiagonal)
                        {
                            var y2 = cylinderShape.Height * (cylinderShape.AisleNum - i) / cylinderShape.AisleNum - cylinderShape.Height * 0.5f;
                            if (Mathf.Approximately(y, y2)) continue;
                            t = new Vector3(x, y2, z) - cylinderShape.VertexOffset;
                            keyPointItems[p++].transform.position = transformPointFunc(t);
                        }
                    }
                }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Items 0 and 1 are the base centre and the apex, then the rings or spirals in the cone
        /// walk's order.
        /// </summary>
        private static void TransformPoint(ConeShape coneShape, List<KeyPointItem> keyPointItems, Func<Vector3, Vector3> transformPointFunc)
        {
            var p = 0;
            var t = new Vector3(0, -coneShape.Height * 0.5f, 0) - coneShape.VertexOffset;
            keyPointItems[p++].transform.position = transformPointFunc(t);
            t = new Vector3(0, coneShape.Height * 0.5f, 0) - coneShape.VertexOffset;
            keyPointItems[p++].transform.position = transformPointFunc(t);
            switch (coneShape.Mode)
            {
                case Mode.Tile:
                {
                    for (var j = 0; j < coneShape.HeightNum - 1; j++)
                    {
                        var r = coneShape.Radius * (coneShape.HeightNum - j - 1) / (coneShape.HeightNum - 1);
                        for (var i = 0; i < coneShape.ArcNum; i++)
                        {
                            var e = i * 1f / coneShape.ArcNum * Mathf.PI * 2;
                            var x = Mathf.Cos(e) * r;
                            var z = Mathf.Sin(e) * r;
                            var y = coneShape.Height * j / (coneShape.HeightNum - 1) - coneShape.Height * 0.5f;
                            t = new Vector3(x, y, z) - coneShape.VertexOffset;
                            keyPointItems[p++].transform.position = transformPointFunc(t);
                        }
                    }
                }
                    break;
                case Mode.DoubleDiagonal:
                case Mode.SingleDiagonal:
                {
                    for (var i = 0; i < coneShape.AisleNum; i++)
                    {
                        var lastY = float.MaxValue;
                        if (i != coneShape.AisleNum - 1)
                        {
                            var r = coneShape.Radius * (coneShape.AisleNum - i - 1) / (coneShape.AisleNum - 1);
                            var e = i * 1f / coneShape.AisleNum * Mathf.PI * 2;
                            var x = Mathf.Cos(e) * r;
                            var z = Mathf.Sin(e) * r;
                            var y = coneShape.Height * i / (coneShape.AisleNum - 1) - coneShape.Height * 0.5f;
                            lastY = y;
                            t = new Vector3(x, y, z) - coneShape.VertexOffset;
                            keyPointItems[p++].transform.position = transformPointFunc(t);
                        }

                        if (coneShape.Mode == Mode.DoubleDiagonal && i != 0)
                        {
                            var r = coneShape.Radius * i / (coneShape.AisleNum - 1);
                            var e = i * 1f / coneShape.AisleNum * Mathf.PI * 2;
                            var x = Mathf.Cos(e) * r;
                            var z = Mathf.Sin(e) * r;
                            var y = coneShape.Height * (coneShape.AisleNum - i - 1) / (coneShape.AisleNum - 1) - coneShape.Height * 0.5f;
                            // The same float.MaxValue guard as the cone point walk: on the last
                            // step the descending point is always placed.
                            if (!Mathf.Approximately(lastY, y))
                            {
                                t = new Vector3(x, y, z) - coneShape.VertexOffset;
                                keyPointItems[p++].transform.position = transformPointFunc(t);
                            }
                        }
                    }
                }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Cap centres, then frustum rows or helices, with the radius interpolated exactly as in
        /// the frustum point walk.
        /// </summary>
        private static void TransformPoint(FrustumShape frustumShape, List<KeyPointItem> keyPointItems, Func<Vector3, Vector3> transformPointFunc)
        {
            var p = 0;
            var t = new Vector3(0, -frustumShape.Height * 0.5f, 0) - frustumShape.VertexOffset;
            keyPointItems[p++].transform.position = transformPointFunc(t);
            t = new Vector3(0, frustumShape.Height * 0.5f, 0) - frustumShape.VertexOffset;
            keyPointItems[p++].transform.position = transformPointFunc(t);
            switch (frustumShape.Mode)
            {
                case Mode.Tile:
                    for (var i = 0; i < frustumShape.ArcNum; i++)
                    {
                        var e = i * 1f / frustumShape.ArcNum * Mathf.PI * 2;
                        for (var j = 0; j < frustumShape.HeightNum; j++)
                        {
                            var r = frustumShape.BottomRadius + (frustumShape.TopRadius - frustumShape.BottomRadius) * j / (frustumShape.HeightNum - 1);
                            var x = Mathf.Cos(e) * r;
                            var z = Mathf.Sin(e) * r;
                            var y = frustumShape.Height * j / (frustumShape.HeightNum - 1) - frustumShape.Height * 0.5f;
                            t = new Vector3(x, y, z) - frustumShape.VertexOffset;
                            keyPointItems[p++].transform.position = transformPointFunc(t);
                        }
                    }

                    break;
                case Mode.DoubleDiagonal:
                case Mode.SingleDiagonal:
                {
                    for (var i = 0; i <= frustumShape.AisleNum; i++)
                    {
                        if (frustumShape.Mode == Mode.DoubleDiagonal && i == frustumShape.AisleNum) continue;
                        var e = i * 1f / frustumShape.AisleNum * Mathf.PI * 2;
                        var r = frustumShape.BottomRadius + (frustumShape.TopRadius - frustumShape.BottomRadius) * i / frustumShape.AisleNum;
                        var x = Mathf.Cos(e) * r;
                        var z = Mathf.Sin(e) * r;
                        var y = frustumShape.Height * i / frustumShape.AisleNum - frustumShape.Height * 0.5f;
                        t = new Vector3(x, y, z) - frustumShape.VertexOffset;
                        keyPointItems[p++].transform.position = transformPointFunc(t);
                        if (frustumShape.Mode == Mode.DoubleDiagonal)
                        {
                            var y2 = frustumShape.Height * (frustumShape.AisleNum - i) / frustumShape.AisleNum - frustumShape.Height * 0.5f;
                            if (Mathf.Approximately(y, y2)) continue;
                            // The mirrored point's radius is taken at the mirrored height
                            // fraction, as in the point walk.
                            r = frustumShape.BottomRadius + (frustumShape.TopRadius - frustumShape.BottomRadius) * (frustumShape.AisleNum - i) / frustumShape.AisleNum;
                            x = Mathf.Cos(e) * r;
                            z = Mathf.Sin(e) * r;
                            t = new Vector3(x, y2, z) - frustumShape.VertexOffset;
                            keyPointItems[p++].transform.position = transformPointFunc(t);
                        }
                    }
                }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Items 0 and 1 are the poles, then rings or the spiral pair in the sphere walk's order.
        /// </summary>
        private static void TransformPoint(SphereShape sphereShape, List<KeyPointItem> keyPointItems, Func<Vector3, Vector3> transformPointFunc)
        {
            var p = 0;
            var t = new Vector3(0, -sphereShape.Radius, 0) - sphereShape.VertexOffset;
            keyPointItems[p++].transform.position = transformPointFunc(t);
            t = new Vector3(0, sphereShape.Radius, 0) - sphereShape.VertexOffset;
            keyPointItems[p++].transform.position = transformPointFunc(t);
            switch (sphereShape.Mode)
            {
                case Mode.Tile:
                {
                    for (var j = 1; j < sphereShape.Latitude; j++)
                    {
                        var h = j * 1f / sphereShape.Latitude * Mathf.PI;
                        var r = Mathf.Cos(h);
                        var s = Mathf.Sin(h);
                        for (var i = 0; i < sphereShape.Longitude; i++)
                        {
                            var o = i * 1f / sphereShape.Longitude * Mathf.PI * 2;
                            var m = Mathf.Cos(o);
                            var n = Mathf.Sin(o);
                            t = new Vector3(s * m, r, s * n) * sphereShape.Radius - sphereShape.VertexOffset;
                            keyPointItems[p++].transform.position = transformPointFunc(t);
                        }
                    }
                }
                    break;
                case Mode.DoubleDiagonal:
                case Mode.SingleDiagonal:
                {
                    for (var i = 1; i < sphereShape.AisleNum; i++)
                    {
                        var h = i * 1f / sphereShape.AisleNum * Mathf.PI;
                        var r = Mathf.Cos(h);
                        var s = Mathf.Sin(h);
                        var o = (sphereShape.AisleNum - i) * 1f / sphereShape.AisleNum * Mathf.PI * 2;
                        var m = Mathf.Cos(o);
                        var n = Mathf.Sin(o);
                        t = new Vector3(s * m, r, s * n) * sphereShape.Radius - sphereShape.VertexOffset;
                        keyPointItems[p++].transform.position = transformPointFunc(t);
                        if (sphereShape.Mode != Mode.DoubleDiagonal) continue;
                        h = (sphereShape.AisleNum - i) * 1f / sphereShape.AisleNum * Mathf.PI;
                        var r2 = Mathf.Cos(h);
                        var s2 = Mathf.Sin(h);
                        // Equator duplicate for even AisleNum; skipping without advancing p keeps
                        // the count at 2 * AisleNum - 1.
                        if (Mathf.Approximately(r, r2)) continue;
                        t = new Vector3(s2 * m, r2, s2 * n) * sphereShape.Radius - sphereShape.VertexOffset;
                        keyPointItems[p++].transform.position = transformPointFunc(t);
                    }
                }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Resolves collaborators, creates the two group nodes under this component, the empty
        /// dictionaries and the shared marker mesh. Every other instance method depends on these.
        /// </summary>
        public void InitComponent()
        {
            _constantComponent = GameEntry.ConstantComponent;
            _loadedComponent = GameEntry.LoadedComponent;
            _itemPoolComponent = GameEntry.ItemPoolComponent;
            _shapePointNodeTrans = new GameObject(SHAPE_POINT_NODE_NAME).transform;
            _shapePointNodeTrans.SetParent(transform);
            _specificShapePointNodeTrans = new GameObject(SPECIFIC_SHAPE_POINT_NODE_NAME).transform;
            _specificShapePointNodeTrans.SetParent(transform);
            _shapePointDic = new Dictionary<int, KeyPoint>();
            _specificShapePointDic = new Dictionary<int, KeyPoint>();
            _sphereShapeMesh = new SphereShapeMesh(0.5f, 6, 4);
        }

        /// <summary>
        /// Hides or shows all markers through the two group nodes. Per-shape flags stay as they
        /// are, so a shape hidden by its own flags stays hidden when the group is shown again.
        /// </summary>
        public void SetGroupActive(bool isActive)
        {
            _shapePointNodeTrans.SetActive(isActive);
            _specificShapePointNodeTrans.SetActive(isActive);
        }

        /// <summary>
        /// Stores the shape flag and activates the root only if the stored marker flag is also on.
        /// IDs present in both dictionaries are updated in both; unknown IDs are ignored.
        /// </summary>
        public void SetShapeSelfActive(int shapeID, bool isActive)
        {
            if (_shapePointDic.TryGetValue(shapeID, out var keyPoint))
            {
                keyPoint.KeyPointRoot.SetActive(isActive && keyPoint.IsActive);
                keyPoint.ShapeIsActive = isActive;
            }

            if (_specificShapePointDic.TryGetValue(shapeID, out var keyPoint2))
            {
                keyPoint2.KeyPointRoot.SetActive(isActive && keyPoint2.IsActive);
                keyPoint2.ShapeIsActive = isActive;
            }
        }

        /// <summary>
        /// Counterpart for the marker flag: the root is active only when this flag and the stored
        /// shape flag are both true.
        /// </summary>
        public void SetKeyPointSelfActive(int shapeID, bool isActive)
        {
            if (_shapePointDic.TryGetValue(shapeID, out var keyPoint))
            {
                keyPoint.KeyPointRoot.SetActive(isActive && keyPoint.ShapeIsActive);
                keyPoint.IsActive = isActive;
            }

            if (_specificShapePointDic.TryGetValue(shapeID, out var keyPoint2))
            {
                keyPoint2.KeyPointRoot.SetActive(isActive && keyPoint2.ShapeIsActive);
                keyPoint2.IsActive = isActive;
            }
        }

        /// <summary>
        /// Loads markers for many shapes over several frames. Phase one creates every root and
        /// computes all positions; phase two spawns one pooled marker per point and registers each
        /// shape once its markers exist. Entries are registered with both flags false and the root
        /// inactive, so nothing shows until SetShapeSelfActive and SetKeyPointSelfActive are both
        /// called with true.
        /// </summary>
        public IEnumerator LoadPointItemsCor((int shapeID, BaseShape shape, Func<Vector3, Vector3> transformPointFunc)[] tuples)
        {
            var list = new List<(Transform keyPointRoot, int shapeID, BaseShape shape, Vector3[] points)>();
            foreach (var (shapeID, shape, transformPointFunc) in tuples)
            {
                var keyPointRoot = new GameObject($"KeyPoint_{shapeID}").transform;
                // Roots start inactive, so markers stay hidden while they are spawned over several
                // frames.
                keyPointRoot.SetActive(false);
                keyPointRoot.SetParent(_shapePointNodeTrans);
                // Positions are computed before any spawning, so transformPointFunc runs for every
                // point up front and the spawning loop only creates and places objects.
                var points = GetTransformPoints(shape, transformPointFunc);
                list.Add((keyPointRoot, shapeID, shape, points));
            }

            var loadedCount = 0;
            var instanceCount = 0;
            foreach (var (keyPointRoot, shapeID, _, points) in list)
            {
                var keyPointItems = new List<KeyPointItem>();
                foreach (var t in points)
                {
                    // The pool is queried before spawning, and the answer chooses which budget
                    // this spawn counts against.
                    var isCreated = _itemPoolComponent.CanSpawnKeyPointItem();
                    var item = _itemPoolComponent.SpawnKeyPointItem(InstantiatePointGo);
                    // Parent first, then world position, so the marker lands on the computed world
                    // point whatever the root's transform.
                    item.transform.SetParent(keyPointRoot);
                    item.transform.position = t;
                    keyPointItems.Add(item);
                    if (isCreated) loadedCount++;
                    else instanceCount++;
                    // Yield after 250 spawns counted in loadedCount or 100 counted in
                    // instanceCount. The middle branch also yields when both counters are non-zero
                    // but resets only loadedCount. Once instanceCount is above zero, every later
                    // spawn counted in loadedCount ends the frame until instanceCount reaches 100
                    // and is reset.
                    if (loadedCount >= LOAD_COUNT_PRE_FRAME)
                    {
                        loadedCount = 0;
                        yield return null;
                    }
                    else if (loadedCount > 0 && instanceCount > 0)
                    {
                        loadedCount = 0;
                        yield return null;
                    }
                    else if (instanceCount >= INSTANCE_COUNT_PRE_FRAME)
                    {
                        instanceCount = 0;
                        yield return null;
                    }
                }

                // Registration happens only after the inner loop, so a shape is absent from the
                // dictionary while its markers are still spawning. Assigning through the indexer
                // replaces any entry already stored under the same ID.
                _shapePointDic[shapeID] = new KeyPoint
                {
                    KeyPointRoot = keyPointRoot, KeyPointItems = keyPointItems, ShapeIsActive = false,
                    IsActive = false
                };
            }

            // One last frame after every shape is registered.
            yield return null;
        }

        /// <summary>
        /// Batch loader for specific shapes, with the same two phases and frame budget as the shape
        /// loader.
        /// </summary>
        public IEnumerator LoadPointItemsCor((int specificShapeID, BaseSpecificShape specificShape, Func<Vector3, Vector3> transformPointFunc)[] tuples)
        {
            var list = new List<(Transform keyPointRoot, int specificShapeID, BaseSpecificShape specificShape, Vector3[] points)>();
            foreach (var (specificShapeID, specificShape, transformPointFunc) in tuples)
            {
                var keyPointRoot = new GameObject($"KeyPoint_{specificShapeID}").transform;
                keyPointRoot.SetActive(false);
                keyPointRoot.SetParent(_specificShapePointNodeTrans);
                var points = GetTransformPoints(specificShape, transformPointFunc);
                list.Add((keyPointRoot, specificShapeID, specificShape, points));
            }

            var loadedCount = 0;
            var instanceCount = 0;
            foreach (var (keyPointRoot, specificShapeID, _, points) in list)
            {
                var keyPointItems = new List<KeyPointItem>();
                foreach (var t in points)
                {
                    var isCreated = _itemPoolComponent.CanSpawnKeyPointItem();
                    var item = _itemPoolComponent.SpawnKeyPointItem(InstantiatePointGo);
                    item.transform.SetParent(keyPointRoot);
                    item.transform.position = t;
                    keyPointItems.Add(item);
                    if (isCreated) loadedCount++;
                    else instanceCount++;
                    if (loadedCount >= LOAD_COUNT_PRE_FRAME)
                    {
                        loadedCount = 0;
                        yield return null;
                    }
                    else if (loadedCount > 0 && instanceCount > 0)
                    {
                        loadedCount = 0;
                        yield return null;
                    }
                    else if (instanceCount >= INSTANCE_COUNT_PRE_FRAME)
                    {
                        instanceCount = 0;
                        yield return null;
                    }
                }

                // IsActive is true here, unlike the shape loader, so SetShapeSelfActive(id, true)
                // alone shows these markers.
                _specificShapePointDic[specificShapeID] = new KeyPoint
                {
                    KeyPointRoot = keyPointRoot, KeyPointItems = keyPointItems, ShapeIsActive = false,
                    IsActive = true
                };
            }

            yield return null;
        }

        /// <summary>
        /// Loads one specific shape: spawns GetKeyPointCount markers under a new root, registers
        /// them, sets the root from IsShow, and only then positions every marker with
        /// TransformPoint. The root is created active, and spawned markers stay unplaced until that
        /// final call. Only spawns for which the pool check returned false count toward the 250
        /// budget.
        /// </summary>
        public IEnumerator LoadPointItemsCor(int specificShapeID, BaseSpecificShape specificShape, Func<Vector3, Vector3> transformPointFunc)
        {
            var keyPointCount = GetKeyPointCount(specificShape);
            var keyPointRoot = new GameObject($"KeyPoint_{specificShapeID}").transform;
            keyPointRoot.SetParent(_specificShapePointNodeTrans);
            var keyPointItems = new List<KeyPointItem>();
            var instanceCount = 0;
            for (var i = 0; i < keyPointCount; i++)
            {
                var isCreated = _itemPoolComponent.CanSpawnKeyPointItem();
                var item = _itemPoolComponent.SpawnKeyPointItem(InstantiatePointGo);
                item.transform.SetParent(keyPointRoot);
                keyPointItems.Add(item);
                if (!isCreated) instanceCount++;
                // A run in which every pool check returned true never yields here.
                if (instanceCount >= LOAD_COUNT_PRE_FRAME)
                {
                    instanceCount = 0;
                    yield return null;
                }
            }

            // ShapeIsActive follows IsShow and IsActive is true, matching the SetActive call that
            // follows, so later setters compute the same state.
            _specificShapePointDic[specificShapeID] = new KeyPoint
            {
                KeyPointRoot = keyPointRoot, KeyPointItems = keyPointItems, ShapeIsActive = specificShape.IsShow,
                IsActive = true
            };
            keyPointRoot.SetActive(specificShape.IsShow);
            // Runs after registration and activation, so the whole list is positioned in one
            // frame.
            TransformPoint(specificShape, keyPointItems, transformPointFunc);
        }

        /// <summary>
        /// Same steps as the specific-shape single loader, except that the marker flag comes from
        /// HideKeyPoint.
        /// </summary>
        public IEnumerator LoadPointItemsCor(int shapeID, BaseShape shape, Func<Vector3, Vector3> transformPointFunc)
        {
            var keyPointCount = GetKeyPointCount(shape);
            var keyPointRoot = new GameObject($"KeyPoint_{shapeID}").transform;
            keyPointRoot.SetParent(_shapePointNodeTrans);
            var keyPointItems = new List<KeyPointItem>();
            var instanceCount = 0;
            for (var i = 0; i < keyPointCount; i++)
            {
                var isCreated = _itemPoolComponent.CanSpawnKeyPointItem();
                var item = _itemPoolComponent.SpawnKeyPointItem(InstantiatePointGo);
                item.transform.SetParent(keyPointRoot);
                keyPointItems.Add(item);
                if (!isCreated) instanceCount++;
                if (instanceCount >= LOAD_COUNT_PRE_FRAME)
                {
                    instanceCount = 0;
                    yield return null;
                }
            }

            _shapePointDic[shapeID] = new KeyPoint
            {
                KeyPointRoot = keyPointRoot, KeyPointItems = keyPointItems, ShapeIsActive = shape.IsShow,
                IsActive = !shape.HideKeyPoint
            };
            // The root shows only when the shape is shown and its markers are not hidden, the AND
            // of the two flags just stored.
            keyPointRoot.SetActive(shape.IsShow && !shape.HideKeyPoint);
            TransformPoint(shape, keyPointItems, transformPointFunc);
        }

        /// <summary>
        /// For each ID, returns every marker to the pool and destroys the root, in both
        /// dictionaries. Unknown IDs are skipped, and an empty argument list does nothing.
        /// </summary>
        public void UnloadKeyPointItems(params int[] shapeIDs)
        {
            foreach (var shapeID in shapeIDs)
            {
                if (_shapePointDic.TryGetValue(shapeID, out var keyPoint))
                {
                    // Markers are unspawned while the root they hang under still exists; the root
                    // is destroyed afterwards.
                    foreach (var item in keyPoint.KeyPointItems) _itemPoolComponent.UnSpawnKeyPointItem(item);
                    keyPoint.KeyPointRoot.DestroyGoSafely();
                    _shapePointDic.Remove(shapeID);
                }

                if (_specificShapePointDic.TryGetValue(shapeID, out var keyPoint2))
                {
                    foreach (var item in keyPoint2.KeyPointItems) _itemPoolComponent.UnSpawnKeyPointItem(item);
                    keyPoint2.KeyPointRoot.DestroyGoSafely();
                    _specificShapePointDic.Remove(shapeID);
                }
            }
        }

        /// <summary>
        /// Resizes a loaded shape's marker list to the current GetKeyPointCount, then repositions
        /// every marker. An unloaded ID does nothing, though the count is computed first and throws
        /// for an unsupported shape. For example, 9 markers and a new count of 7 removes items 0
        /// and 1, and the remaining seven move to the new points.
        /// </summary>
        public IEnumerator ReloadKeyPointItems(int shapeID, BaseShape shape, Func<Vector3, Vector3> transformPointFunc)
        {
            var keyPointCount = GetKeyPointCount(shape);
            if (_shapePointDic.TryGetValue(shapeID, out var keyPoint))
            {
                var itemCount = keyPoint.KeyPointItems.Count;
                if (itemCount > keyPointCount)
                {
                    var count = itemCount - keyPointCount;
                    for (var i = 0; i < count; i++)
                    {
                        // The head of the list is always removed; the survivors keep their order
                        // and are all repositioned below, so which ones go does not affect
                        // placement.
                        var item = keyPoint.KeyPointItems[0];
                        keyPoint.KeyPointItems.RemoveAt(0);
                        _itemPoolComponent.UnSpawnKeyPointItem(item);
                    }
                }
                else if (itemCount < keyPointCount)
                {
                    var count = keyPointCount - itemCount;
                    var instanceCount = 0;
                    for (var i = 0; i < count; i++)
                    {
                        var isCreated = _itemPoolComponent.CanSpawnKeyPointItem();
                        var item = _itemPoolComponent.SpawnKeyPointItem(InstantiatePointGo);
                        // New markers join the existing root at the end of the list; their
                        // positions are set by the TransformPoint call after the loop.
                        item.transform.SetParent(keyPoint.KeyPointRoot);
                        keyPoint.KeyPointItems.Add(item);
                        if (!isCreated) instanceCount++;
                        if (instanceCount >= LOAD_COUNT_PRE_FRAME)
                        {
                            instanceCount = 0;
                            yield return null;
                        }
                    }
                }

                // After resizing, the list holds exactly keyPointCount items, which is what
                // TransformPoint walks.
                TransformPoint(shape, _shapePointDic[shapeID].KeyPointItems, transformPointFunc);
            }
        }

        /// <summary>
        /// Specific-shape counterpart of the shape reload, with the same resize-then-reposition
        /// steps.
        /// </summary>
        public IEnumerator ReloadKeyPointItems(int specificShapeID, BaseSpecificShape specificShape, Func<Vector3, Vector3> transformPointFunc)
        {
            var keyPointCount = GetKeyPointCount(specificShape);
            if (_specificShapePointDic.TryGetValue(specificShapeID, out var keyPoint))
            {
                var itemCount = keyPoint.KeyPointItems.Count;
                if (itemCount > keyPointCount)
                {
                    var count = itemCount - keyPointCount;
                    for (var i = 0; i < count; i++)
                    {
                        var item = keyPoint.KeyPointItems[0];
                        keyPoint.KeyPointItems.RemoveAt(0);
                        _itemPoolComponent.UnSpawnKeyPointItem(item);
                    }
                }
                else if (itemCount < keyPointCount)
                {
                    var count = keyPointCount - itemCount;
                    var instanceCount = 0;
                    for (var i = 0; i < count; i++)
                    {
                        var isCreated = _itemPoolComponent.CanSpawnKeyPointItem();
                        var item = _itemPoolComponent.SpawnKeyPointItem(InstantiatePointGo);
                        item.transform.SetParent(keyPoint.KeyPointRoot);
                        keyPoint.KeyPointItems.Add(item);
                        if (!isCreated) instanceCount++;
                        if (instanceCount >= LOAD_COUNT_PRE_FRAME)
                        {
                            instanceCount = 0;
                            yield return null;
                        }
                    }
                }

                TransformPoint(specificShape, _specificShapePointDic[specificShapeID].KeyPointItems, transformPointFunc);
            }
        }

        /// <summary>
        /// Repositions an already loaded shape's markers without spawning. The dictionary indexer
        /// throws KeyNotFoundException for an ID that is not loaded. If the shape's count has grown
        /// since loading, ReloadKeyPointItems is needed instead, or TransformPoint indexes past the
        /// list.
        /// </summary>
        public void TransformKeyPoints(int shapeID, BaseShape shape, Func<Vector3, Vector3> transformPointFunc)
        {
            var keyPointItems = _shapePointDic[shapeID].KeyPointItems;
            TransformPoint(shape, keyPointItems, transformPointFunc);
        }

        /// <summary>
        /// Specific-shape counterpart: repositions only, with the same loaded-ID and
        /// unchanged-count requirements.
        /// </summary>
        public void TransformKeyPoints(int specificShapeID, BaseSpecificShape specificShape, Func<Vector3, Vector3> transformPointFunc)
        {
            var keyPointItems = _specificShapePointDic[specificShapeID].KeyPointItems;
            TransformPoint(specificShape, keyPointItems, transformPointFunc);
        }
    }
}
