/*
 * Keeps every design shape on screen in step with its data. InitComponent creates one root
 * transform per shape kind and empty caches. The load coroutines then build or reuse a mesh for
 * each shape's dimensions and pivot, spawn a pooled ShapeItem, fill it from a ShapeItemData and
 * register it by shape ID, and the unload coroutine returns items to the pool. The public setters
 * look an item up by ID and forward to it, doing nothing for unknown IDs. Each ShapeItem owns its
 * own material copy, label, highlighter and collider, shows the GL axis only while selected and
 * active, and hands left-button pointer and drag input to the current design procedure's pointer
 * controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameFramework.ObjectPool;
using HighlightingSystem;
using SyriLia;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityGameFramework.Runtime;
using Object = UnityEngine.Object;

namespace SolraDor
{
    public class ShapeItemComponent : GameFrameworkComponent
    {
        /// <summary>
        /// Names of the scene objects InitComponent creates; each shape kind gets its own child
        /// root under SHAPE_ITEM_ROOT_NAME, so spawned items are grouped by kind in the hierarchy.
        /// </summary>
        public const string SHAPE_ITEM_ROOT_NAME      = "ShapeItemRoot";
        public const string BOX_SHAPE_ITEM_ROOT_NAME  = "BoxShapeRoot";
        public const string CONE_SHAPE_ITEM_ROOT_NAME     = "ConeShapeRoot";
        public const string CYLINDER_SHAPE_ITEM_ROOT_NAME = "CylinderShapeRoot";
        public const string FRUSTUM_SHAPE_ITEM_ROOT_NAME  = "FrustumShapeRoot";
        public const string PLANE_SHAPE_ITEM_ROOT_NAME    = "PlaneShapeRoot";
        public const string SPHERE_SHAPE_ITEM_ROOT_NAME   = "SphereShapeRoot";

        /// <summary>
        /// Per-frame work budget for LoadAllShapeItemsCor: a pooled spawn costs 1 and a fresh
        /// instantiation costs 5, and the coroutine yields once the running total reaches this
        /// value.
        /// </summary>
        public const int LoadShapeItemCountEachFrame       = 100;
        public const int InstanceShapeItemCountEachFrame   = 20;
        /// <summary>
        /// UnloadShapeItemsCor yields after this many items have actually been returned to the pool
        /// in one frame.
        /// </summary>
        public const int UnloadShapeItemCountEachFrame     = 100;

        private LocalizationComponent _localizationComponent;
        private ConstantComponent _constantComponent;
        private ItemPoolComponent _itemPoolComponent;
        private LoadedComponent _loadedComponent;
        
        private Transform _shapeItemRoot;
        private Transform _boxShapeRoot;
        private Transform _coneShapeRoot;
        private Transform _cylinderShapeRoot;
        private Transform _frustumShapeRoot;
        private Transform _planeShapeRoot;
        private Transform _sphereShapeRoot;

        /// <summary>
        /// Mesh cache per shape kind. Entries are only ever added, and items with equal dimensions
        /// and pivot get the same Mesh instance, so one mesh may be shared by many items at once.
        /// </summary>
        private Dictionary<ShapeType, List<BaseShapeMesh>> _shapeMeshDic;

        /// <summary>
        /// Live items by shape ID. An ID is added by the load coroutines and removed only by
        /// UnloadShapeItemsCor.
        /// </summary>
        private Dictionary<int, ShapeItem> _shapeItemDic;

        /// <summary>
        /// Factory handed to the item pool's SpawnShapeItem, so the pool can create a new shape
        /// object from the matching prefab under that kind's root; an unknown kind throws.
        /// </summary>
        private GameObject InstantiateShapeGo(ShapeType shapeType)
        {
            var (prefab, parent) = shapeType switch
            {
                ShapeType.Box      => (_loadedComponent.BoxShapePrefab,      _boxShapeRoot),
                ShapeType.Cone     => (_loadedComponent.ConeShapePrefab,     _coneShapeRoot),
                ShapeType.Cylinder => (_loadedComponent.CylinderShapePrefab, _cylinderShapeRoot),
                ShapeType.Plane    => (_loadedComponent.PlaneShapePrefab,    _planeShapeRoot),
                ShapeType.Sphere   => (_loadedComponent.SphereShapePrefab,   _sphereShapeRoot),
                ShapeType.Frustum  => (_loadedComponent.FrustumShapePrefab,  _frustumShapeRoot),
                _                  => throw new ArgumentOutOfRangeException(nameof(shapeType), shapeType, null),
            };
            return Object.Instantiate(prefab, parent);
        }

        /// <summary>
        /// Both the ShapeType value and the runtime class must match; a shape whose ShapeType says
        /// Box but whose class is not BoxShape falls to the default arm and throws.
        /// </summary>
        private (Vector3 offset, Mesh shapeMesh) GenerateShapeMesh(Design.BaseShape shape)
        {
            return shape.ShapeType switch {
                ShapeType.Plane    when shape is Design.PlaneShape    planeShape    => GeneratePlaneShapeMesh(planeShape),
                ShapeType.Box      when shape is Design.BoxShape      boxShape      => GenerateBoxShapeMesh(boxShape),
                ShapeType.Cylinder when shape is Design.CylinderShape cylinderShape => GenerateCylinderShapeMesh(cylinderShape),
                ShapeType.Cone     when shape is Design.ConeShape     coneShape     => GenerateConeShapeMesh(coneShape),
                ShapeType.Frustum  when shape is Design.FrustumShape  frustumShape  => GenerateFrustumShapeMesh(frustumShape),
                ShapeType.Sphere   when shape is Design.SphereShape   sphereShape   => GenerateSphereShapeMesh(sphereShape),
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        /// <summary>
        /// Returns a cached mesh when one with the same pivot and approximately equal sizes exists,
        /// otherwise builds one and caches it. The returned offset is written back to the shape by
        /// callers, so a cache hit yields the same offset a fresh build would.
        /// </summary>
        private (Vector3 offset, Mesh shapeMesh) GeneratePlaneShapeMesh(Design.PlaneShape planeShape)
        {
            // Creates the list on first use, because the dictionary starts empty and the loop
            // below indexes it directly.
            if (!_shapeMeshDic.ContainsKey(ShapeType.Plane))
            {
                _shapeMeshDic[ShapeType.Plane] = new List<BaseShapeMesh>();
            }

            // Linear scan. The first approximate match wins, so a lookup costs time proportional
            // to the number of distinct plane sizes seen so far.
            foreach (var item in _shapeMeshDic[ShapeType.Plane])
            {
                if (item is PlaneShapeMesh planeShapeMesh && IsEquals(planeShapeMesh, planeShape))
                {
                    return (item.VertexOffset, item.ShapeMesh);
                }
            }

            var x = planeShape.XSize;
            var z = planeShape.ZSize;
            var pivot = (MeshPivot)planeShape.ShapePivot;
            
            // This is the only generator that passes true as the last constructor argument; the
            // other kinds pass false.
            var shapeMeshData = new PlaneShapeMesh(x, z, pivot, true);
            _shapeMeshDic[ShapeType.Plane].Add(shapeMeshData);
            return (shapeMeshData.VertexOffset, shapeMeshData.ShapeMesh);
        }
        
        /// <summary>
        /// Same cache-then-build pattern as the plane generator, keyed by pivot plus X, Y and Z
        /// size.
        /// </summary>
        private (Vector3 offset, Mesh shapeMesh) GenerateBoxShapeMesh(Design.BoxShape boxShape)
        {
            if (!_shapeMeshDic.ContainsKey(ShapeType.Box))
            {
                _shapeMeshDic[ShapeType.Box] = new List<BaseShapeMesh>();
            }

            foreach (var item in _shapeMeshDic[ShapeType.Box])
            {
                if (item is BoxShapeMesh boxShapeMesh && IsEquals(boxShapeMesh, boxShape))
                {
                    return (item.VertexOffset, item.ShapeMesh);
                }
            }

            var x = boxShape.XSize;
            var y = boxShape.YSize;
            var z = boxShape.ZSize;
            var pivot = (MeshPivot)boxShape.ShapePivot;
            
            var shapeMeshData = new BoxShapeMesh(x, y, z, pivot, false);
            _shapeMeshDic[ShapeType.Box].Add(shapeMeshData);
            return (shapeMeshData.VertexOffset, shapeMeshData.ShapeMesh);
        }
        
        /// <summary>
        /// Same cache-then-build pattern, keyed by pivot, height and radius.
        /// </summary>
        private (Vector3 offset, Mesh shapeMesh) GenerateCylinderShapeMesh(Design.CylinderShape cylinderShape)
        {
            if (!_shapeMeshDic.ContainsKey(ShapeType.Cylinder))
            {
                _shapeMeshDic[ShapeType.Cylinder] = new List<BaseShapeMesh>();
            }

            foreach (var item in _shapeMeshDic[ShapeType.Cylinder])
            {
                if (item is CylinderShapeMesh cylinderShapeMesh && IsEquals(cylinderShapeMesh, cylinderShape))
                {
                    return (item.VertexOffset, item.ShapeMesh);
                }
            }

            var height = cylinderShape.Height;
            var radius = cylinderShape.Radius;
            var pivot  = (MeshPivot)cylinderShape.ShapePivot;
            
            var shapeMeshData = new CylinderShapeMesh(height, radius, pivot, false);
            _shapeMeshDic[ShapeType.Cylinder].Add(shapeMeshData);
            return (shapeMeshData.VertexOffset, shapeMeshData.ShapeMesh);
        }

        /// <summary>
        /// Same cache-then-build pattern, keyed by pivot, height and radius, matching only against
        /// cone meshes.
        /// </summary>
        private (Vector3 offset, Mesh shapeMesh) GenerateConeShapeMesh(Design.ConeShape coneShape)
        {
            if (!_shapeMeshDic.ContainsKey(ShapeType.Cone))
            {
                _shapeMeshDic[ShapeType.Cone] = new List<BaseShapeMesh>();
            }

            foreach (var item in _shapeMeshDic[ShapeType.Cone])
            {
                if (item is ConeShapeMesh coneShapeMesh && IsEquals(coneShapeMesh, coneShape))
                {
                    return (item.VertexOffset, item.ShapeMesh);
                }
            }

            var height = coneShape.Height;
            var radius = coneShape.Radius;
            var pivot  = (MeshPivot)coneShape.ShapePivot;
            
            var shapeMeshData = new ConeShapeMesh(height, radius, pivot, false);
            _shapeMeshDic[ShapeType.Cone].Add(shapeMeshData);
            return (shapeMeshData.VertexOffset, shapeMeshData.ShapeMesh);
        }

        /// <summary>
        /// Same cache-then-build pattern, keyed by pivot, height and both radii; a cone-like
        /// frustum is still cached separately from a cone.
        /// </summary>
        private (Vector3 offset, Mesh shapeMesh) GenerateFrustumShapeMesh(Design.FrustumShape frustumShape)
        {
            if (!_shapeMeshDic.ContainsKey(ShapeType.Frustum))
            {
                _shapeMeshDic[ShapeType.Frustum] = new List<BaseShapeMesh>();
            }

            foreach (var item in _shapeMeshDic[ShapeType.Frustum])
            {
                if (item is FrustumShapeMesh frustumShapeMesh && IsEquals(frustumShapeMesh, frustumShape))
                {
                    return (item.VertexOffset, item.ShapeMesh);
                }
            }

            var height       = frustumShape.Height;
            var topRadius    = frustumShape.TopRadius;
            var bottomRadius = frustumShape.BottomRadius;
            var pivot        = (MeshPivot)frustumShape.ShapePivot;
            
            var shapeMeshData = new FrustumShapeMesh(height, topRadius, bottomRadius, pivot, false);
            _shapeMeshDic[ShapeType.Frustum].Add(shapeMeshData);
            return (shapeMeshData.VertexOffset, shapeMeshData.ShapeMesh);
        }

        /// <summary>
        /// Same cache-then-build pattern, keyed by pivot and radius only.
        /// </summary>
        private (Vector3 offset, Mesh shapeMesh) GenerateSphereShapeMesh(Design.SphereShape sphereShape)
        {
            if (!_shapeMeshDic.ContainsKey(ShapeType.Sphere))
            {
                _shapeMeshDic[ShapeType.Sphere] = new List<BaseShapeMesh>();
            }

            foreach (var item in _shapeMeshDic[ShapeType.Sphere])
            {
                if (item is SphereShapeMesh sphereShapeMesh && IsEquals(sphereShapeMesh, sphereShape))
                {
                    return (item.VertexOffset, item.ShapeMesh);
                }
            }

            var radius = sphereShape.Radius;
            var pivot  = (MeshPivot)sphereShape.ShapePivot;
            
            var shapeMeshData = new SphereShapeMesh(radius, pivot, false);
            _shapeMeshDic[ShapeType.Sphere].Add(shapeMeshData);
            return (shapeMeshData.VertexOffset, shapeMeshData.ShapeMesh);
        }

        /// <summary>
        /// Pivot must match exactly. Sizes use Mathf.Approximately, so float noise from editing
        /// still hits the cache: an XSize of 2.0000001 matches a cached 2.0.
        /// </summary>
        private static bool IsEquals(PlaneShapeMesh planeShapeMesh, Design.PlaneShape planeShape)
        {
            if (planeShapeMesh.MeshPivot != (MeshPivot)planeShape.ShapePivot)
            {
                return false;
            }
            
            if (!Mathf.Approximately(planeShapeMesh.XSize, planeShape.XSize))
            {
                return false;
            }
            
            if (!Mathf.Approximately(planeShapeMesh.ZSize, planeShape.ZSize))
            {
                return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// Checks the pivot first, then each axis; any one mismatch means a new mesh is built.
        /// </summary>
        private static bool IsEquals(BoxShapeMesh boxShapeMesh, Design.BoxShape boxShape)
        {
            if (boxShapeMesh.MeshPivot != (MeshPivot)boxShape.ShapePivot)
            {
                return false;
            }
            
            if (!Mathf.Approximately(boxShapeMesh.XSize, boxShape.XSize))
            {
                return false;
            }
            
            if (!Mathf.Approximately(boxShapeMesh.YSize, boxShape.YSize))
            {
                return false;
            }
            
            if (!Mathf.Approximately(boxShapeMesh.ZSize, boxShape.ZSize))
            {
                return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// Compares pivot, height and radius; the arguments are never modified.
        /// </summary>
        private static bool IsEquals(CylinderShapeMesh cylinderShapeMesh, Design.CylinderShape cylinderShape)
        {
            if (cylinderShapeMesh.MeshPivot != (MeshPivot)cylinderShape.ShapePivot)
            {
                return false;
            }
            
            if (!Mathf.Approximately(cylinderShapeMesh.Height, cylinderShape.Height))
            {
                return false;
            }
            
            if (!Mathf.Approximately(cylinderShapeMesh.Radius, cylinderShape.Radius))
            {
                return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// Compares pivot, height and radius, identical in shape to the cylinder check.
        /// </summary>
        private static bool IsEquals(ConeShapeMesh coneShapeMesh, Design.ConeShape coneShape)
        {
            if (coneShapeMesh.MeshPivot != (MeshPivot)coneShape.ShapePivot)
            {
                return false;
            }
            
            if (!Mathf.Approximately(coneShapeMesh.Height, coneShape.Height))
            {
                return false;
            }
            
            if (!Mathf.Approximately(coneShapeMesh.Radius, coneShape.Radius))
            {
                return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// Compares pivot, height, top radius and bottom radius; swapping the two radii counts as a
        /// different mesh.
        /// </summary>
        private static bool IsEquals(FrustumShapeMesh frustumShapeMesh, Design.FrustumShape frustumShape)
        {
            if (frustumShapeMesh.MeshPivot != (MeshPivot)frustumShape.ShapePivot)
            {
                return false;
            }

            if (!Mathf.Approximately(frustumShapeMesh.Height, frustumShape.Height))
            {
                return false;
            }
            
            if (!Mathf.Approximately(frustumShapeMesh.TopRadius, frustumShape.TopRadius))
            {
                return false;
            }
            
            if (!Mathf.Approximately(frustumShapeMesh.BottomRadius, frustumShape.BottomRadius))
            {
                return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// Compares pivot and radius; a sphere has no other size in its key.
        /// </summary>
        private static bool IsEquals(SphereShapeMesh sphereShapeMesh, Design.SphereShape sphereShape)
        {
            if (sphereShapeMesh.MeshPivot != (MeshPivot)sphereShape.ShapePivot)
            {
                return false;
            }
            
            if (!Mathf.Approximately(sphereShapeMesh.Radius, sphereShape.Radius))
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Must run before any other member is used, since every other method dereferences the
        /// roots, the caches or the game components captured here.
        /// </summary>
        public void InitComponent()
        {
            _localizationComponent = GameEntry.LocalizationComponent;
            _constantComponent     = GameEntry.ConstantComponent;
            _itemPoolComponent     = GameEntry.ItemPoolComponent;
            _loadedComponent       = GameEntry.LoadedComponent;
            
            // Roots are parented under this component's own transform, so the whole shape
            // hierarchy moves and is destroyed with it.
            _shapeItemRoot       = new GameObject(SHAPE_ITEM_ROOT_NAME).transform;
            _shapeItemRoot.SetParent(transform);

            _boxShapeRoot         = new GameObject(BOX_SHAPE_ITEM_ROOT_NAME).transform;
            _boxShapeRoot.SetParent(_shapeItemRoot);

            _coneShapeRoot        = new GameObject(CONE_SHAPE_ITEM_ROOT_NAME).transform;
            _coneShapeRoot.SetParent(_shapeItemRoot);

            _cylinderShapeRoot    = new GameObject(CYLINDER_SHAPE_ITEM_ROOT_NAME).transform;
            _cylinderShapeRoot.SetParent(_shapeItemRoot);
            
            _frustumShapeRoot     = new GameObject(FRUSTUM_SHAPE_ITEM_ROOT_NAME).transform;
            _frustumShapeRoot.SetParent(_shapeItemRoot);
            
            _planeShapeRoot       = new GameObject(PLANE_SHAPE_ITEM_ROOT_NAME).transform;
            _planeShapeRoot.SetParent(_shapeItemRoot);
            
            _sphereShapeRoot      = new GameObject(SPHERE_SHAPE_ITEM_ROOT_NAME).transform;
            _sphereShapeRoot.SetParent(_shapeItemRoot);

            // Both collections start empty; the mesh cache fills lazily per shape kind as shapes
            // are first loaded.
            _shapeMeshDic         = new Dictionary<ShapeType, List<BaseShapeMesh>>();

            _shapeItemDic         = new Dictionary<int, ShapeItem>();
        }

        /// <summary>
        /// Forwards to the item's group flag; an unknown ID is silently ignored, as in every setter
        /// below.
        /// </summary>
        public void SetShapeGroupActive(int shapeID, bool isActive)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                shapeItem.SetGroupActive(isActive);
            }
        }
        
        public void SetShapeSelfActive(int shapeID, bool isActive)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                shapeItem.SetSelfActive(isActive);
            }
        }
        
        /// <summary>
        /// Returns a delegate bound to the item's mesh transform, so the point mapping includes the
        /// shape's rotation and scale. Returns null when the ID is not loaded, so callers must
        /// check before invoking.
        /// </summary>
        public Func<Vector3, Vector3> TransformPointFunc(int shapeID)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                return shapeItem.TransformPoint;
            }

            return null;
        }
        
        public Func<Vector3, Vector3> InverseTransformPointFunc(int shapeID)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                return shapeItem.InverseTransformPoint;
            }

            return null;
        }

        /// <summary>
        /// Removes the highlight before clearing the selection state; together they undo everything
        /// SelectShapeOnly applies.
        /// </summary>
        public void DeselectShapeOnly(int deselectShapeID)
        {
            if (_shapeItemDic.TryGetValue(deselectShapeID, out var shapeItem))
            {
                shapeItem.ConstantOffImmediate();
                shapeItem.Deselect();
            }
        }
        
        /// <summary>
        /// Highlights with the selection colour from the constant component, then Select sets the
        /// label text and, if the item is active, shows its GL axis.
        /// </summary>
        public void SelectShapeOnly(int selectShapeID)
        {
            if (_shapeItemDic.TryGetValue(selectShapeID, out var shapeItem))
            {
                shapeItem.ConstantOnImmediate(_constantComponent.GoSelectedColor);
                shapeItem.Select();
            }
        }

        /// <summary>
        /// For an unknown ID this returns default, meaning all four vectors are zero rather than an
        /// error.
        /// </summary>
        public (Vector3 pos, Vector3 forward, Vector3 right, Vector3 up) GetVector3s(int shapeID)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                return shapeItem.GetVector3s();
            }

            return default;
        }

        /// <summary>
        /// Loads one shape. Generating the mesh first is needed because the offset is stored into
        /// the shape before the item is built. The coroutine yields once at the end, so a caller
        /// waiting on it resumes the next frame.
        /// </summary>
        public IEnumerator LoadShapeItemCor(int shapeID, Design.BaseShape shape, bool showShape)
        {
            var (offset, shapeMesh) = GenerateShapeMesh(shape);
            // Writes back into the caller's shape object, so the design data carries the mesh's
            // vertex offset.
            shape.VertexOffset = offset;

            // The label text comes from localization by shape kind, not from the individual shape.
            var name = _localizationComponent.GetEntityString(shape.ShapeType);
            
            // Unlike the bulk loader, this path sets SelfActive from shape.IsShow and GroupActive
            // from the showShape argument.
            var shapeItemData = new ShapeItemData
            {
                ShapeID      = shapeID, 
                ShapeName    = name, 
                EntityPos    = shape.Position, 
                Scale        = shape.Scale, 
                EulerAngle   = shape.EulerAngle, 
                Alpha        = shape.Alpha, 
                SelfActive   = shape.IsShow, 
                GroupActive  = showShape, 
                ShapeTexture = shape.ShapeTexture.Clone(), 
                ShapeType    = shape.ShapeType,
            };

            // The pool either reuses an unspawned item of this kind or calls InstantiateShapeGo to
            // create one.
            var shapeItem = _itemPoolComponent.SpawnShapeItem(shape.ShapeType, InstantiateShapeGo);
            
            // Reparents explicitly, so a reused item ends up under the root of its kind however it
            // was created.
            var parent = shape.ShapeType switch
            {
                ShapeType.Plane    => _planeShapeRoot,
                ShapeType.Box      => _boxShapeRoot,
                ShapeType.Cylinder => _cylinderShapeRoot,
                ShapeType.Cone     => _coneShapeRoot,
                ShapeType.Frustum  => _frustumShapeRoot,
                ShapeType.Sphere   => _sphereShapeRoot,
                _                  => throw new ArgumentOutOfRangeException()
            };
            
            shapeItem.transform.SetParent(parent);
            
            // SetShapeItemData reads the design's shape controller for the texture, so the item's
            // OnSpawn must already have assigned it.
            shapeItem.SetShapeItemData(shapeItemData);
            shapeItem.SetMesh(shapeMesh);
            
            // A duplicate ID overwrites the stored entry; the earlier item is no longer reachable
            // through this dictionary and is not unspawned here.
            _shapeItemDic[shapeID] = shapeItem;
            
            yield return null;
        }

        /// <summary>
        /// Bulk loader that spreads work over frames. The cost is 1 for a pooled item and 5 for an
        /// instantiated one, with a yield at 100: 100 pooled items or 20 new ones fit in a frame,
        /// and 90 pooled plus 2 new reach exactly 100 and yield.
        /// </summary>
        public IEnumerator LoadAllShapeItemsCor((int shapeID, Design.BaseShape baseShape)[] tuples)
        {
            var loadedCount = 0;
            
            foreach (var (shapeID, shape) in tuples)
            {
                var (offset, shapeMesh) = GenerateShapeMesh(shape);
                shape.VertexOffset = offset;

                var name = _localizationComponent.GetEntityString(shape.ShapeType);
                
                // GroupActive is forced to false, so everything loaded here starts hidden until a
                // later SetShapeGroupActive call. SelfActive is not set here and keeps the
                // ShapeItemData default of true.
                var shapeItemData = new ShapeItemData
                {
                    ShapeID      = shapeID, 
                    ShapeName    = name, 
                    EntityPos    = shape.Position, 
                    Scale        = shape.Scale, 
                    EulerAngle   = shape.EulerAngle, 
                    Alpha        = shape.Alpha, 
                    ShapeTexture = shape.ShapeTexture.Clone(), 
                    ShapeType    = shape.ShapeType,
                    GroupActive  = false,
                };
                
                // Queried before spawning because the spawn itself changes what the pool holds;
                // the answer decides whether this item costs 1 or 5 of the frame budget.
                var isPooling = _itemPoolComponent.CanSpawnShapeItem(shape.ShapeType);
                
                var shapeItem = _itemPoolComponent.SpawnShapeItem(shape.ShapeType, InstantiateShapeGo);
                
                var parent = shape.ShapeType switch
                {
                    ShapeType.Plane    => _planeShapeRoot,
                    ShapeType.Box      => _boxShapeRoot,
                    ShapeType.Cylinder => _cylinderShapeRoot,
                    ShapeType.Cone     => _coneShapeRoot,
                    ShapeType.Frustum  => _frustumShapeRoot,
                    ShapeType.Sphere   => _sphereShapeRoot,
                    _                  => throw new ArgumentOutOfRangeException()
                };
                
                shapeItem.transform.SetParent(parent);
                shapeItem.SetShapeItemData(shapeItemData);
                shapeItem.SetMesh(shapeMesh);
                // As in the single loader, a repeated ID overwrites the earlier entry.
                _shapeItemDic[shapeID] = shapeItem;
                
                if (isPooling)
                {
                    loadedCount++;
                }
                else
                {
                    loadedCount += 5;
                }

                if (loadedCount >= LoadShapeItemCountEachFrame)
                {
                    // The counter resets instead of subtracting 100, so any overshoot (for example
                    // 99 + 5 = 104) is dropped rather than carried into the next frame.
                    loadedCount = 0;
                    yield return null;
                }
            }
            
            // A final yield always happens, even for an empty array, so the coroutine takes at
            // least one frame.
            yield return null;
        }

        /// <summary>
        /// IDs that are not loaded are skipped and do not count toward the per-frame budget. Each
        /// removed item goes back to the pool of its own recorded ShapeType.
        /// </summary>
        public IEnumerator UnloadShapeItemsCor(params int[] shapeIDs)
        {
            var unloadedCount = 0;
            
            foreach (var shapeID in shapeIDs)
            {
                // Removal comes before unspawning, so a lookup by this ID fails from this point on
                // even if the pool later reuses the object.
                if (_shapeItemDic.Remove(shapeID, out var shapeItem))
                {
                    _itemPoolComponent.UnSpawnShapeItem(shapeItem.ShapeType, shapeItem);
                    
                    unloadedCount++;

                    if (unloadedCount >= UnloadShapeItemCountEachFrame)
                    {
                        unloadedCount = 0;
                        yield return null;
                    }
                }
            }
            
            yield return null;
        }

        /// <summary>
        /// Reads the shape's current pivot and sizes, so the caller must update the shape before
        /// calling. It swaps in a cached or new mesh and stores the new vertex offset back into the
        /// shape; the ref parameter is never reassigned.
        /// </summary>
        public void SetShapePivot(int shapeID, ref Design.BaseShape shape)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                var (offset, shapeMesh) = GenerateShapeMesh(shape);
                shapeItem.SetMesh(shapeMesh);
                shape.VertexOffset = offset;
            }
        }

        /// <summary>
        /// Integer design coordinates are converted to a Unity vector by the item; the shape root
        /// moves, which carries the label along with it.
        /// </summary>
        public void SetShapePosition(int shapeID, Vector3Int posInt)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                shapeItem.SetPosition(posInt);
            }
        }

        public void SetShapeAngle(int shapeID, Vector3Int angleInt)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                shapeItem.SetAngle(angleInt);
            }
        }

        public void SetShapeScale(int shapeID, Vector3 scale)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                shapeItem.SetScale(scale);
            }
        }

        /// <summary>
        /// Alpha is an integer percentage; the item multiplies it by 0.01, so 100 is fully opaque.
        /// </summary>
        public void SetShapeAlpha(int shapeID, int alpha)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                shapeItem.SetAlpha(alpha);
            }
        }

        /// <summary>
        /// Tiling and offset below affect only this item, because each item renders with its own
        /// material copy.
        /// </summary>
        public void SetTiling(int shapeID, float tilingX, float TilingY)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                shapeItem.SetTiling(tilingX, TilingY);
            }
        }

        public void SetOffset(int shapeID, float offsetX, float offsetY)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                shapeItem.SetOffset(offsetX, offsetY);
            }
        }

        /// <summary>
        /// A null texture is accepted and switches the item to its untextured tint.
        /// </summary>
        public void SetTexture(int shapeID, Texture2D texture2D)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                shapeItem.SetTexture(texture2D);
            }
        }

        /// <summary>
        /// One pooled shape object. Position lives on this root, while rotation, scale and mesh
        /// live on the "VFX" child, so the label sibling is never rotated or scaled with the shape.
        /// </summary>
        public sealed class ShapeItem : ItemObject, IPointerEnterHandler, IPointerDownHandler, IInitializePotentialDragHandler,
                                        IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerExitHandler
        {
            private const string VFX_NAME = "VFX";
            
            /// <summary>
            /// Tint used when no texture is set; white is used with a texture so the image is shown
            /// without a colour cast.
            /// </summary>
            private static readonly Color32 SHAPE_NON_TEXTURE_COLOR = new Color32(0, 174, 255, 255);
            private static readonly Color32 SHAPE_TEXTURE_COLOR = new Color32(255, 255, 255, 255);
            /// <summary>
            /// Cached property ID, so material calls avoid a string lookup each time.
            /// </summary>
            private static readonly int MainTex = Shader.PropertyToID("_MainTex");
            
            private Transform _vfxTransform;
            private TextMesh _textMesh;
            private Highlighter _highlighter;
            private Material _material;
            /// <summary>
            /// Selection state that, together with the base class's IsActive, decides whether the
            /// GL axis is shown.
            /// </summary>
            private bool _isSelected;

            public int ShapeID => _shapeItemData.ShapeID;
            public Vector3 EntityPos => _shapeItemData.EntityPos;
            public Vector3 RuntimePosition => transform.position;
            /// <summary>
            /// Bound to the mesh child, so points are mapped through the shape's rotation and scale
            /// as well as its position.
            /// </summary>
            public Func<Vector3, Vector3> TransformPoint => _vfxTransform.TransformPoint;
            public Func<Vector3, Vector3> InverseTransformPoint => _vfxTransform.InverseTransformPoint;

            public ShapeType ShapeType => _shapeItemData.ShapeType;
            
            private ShapeItemData _shapeItemData;

            private Design.PointerEntityController _pointerEntityController;
            private Design.ShapeController _shapeController;
            private GLAxisComponent _glAxisComponent;

            /// <summary>
            /// Builds the child hierarchy once per instance; pooled reuse keeps it, so none of this
            /// repeats on spawn.
            /// </summary>
            private void Awake()
            {
                var vfx = new GameObject("VFX_p").transform;
                vfx.SetParent(transform, false);

                // The prefab must contain a TextMesh, which is moved under the intermediate child
                // so it follows the root's position only.
                _textMesh = GetComponentInChildren<TextMesh>();
                _textMesh.GetComponentSafely<LookAtCameraComponent>();
                _textMesh.transform.SetParent(vfx);

                // The mesh object is placed on the shape layer and given the components that
                // render it and let it be hit.
                var vfxTransform = new GameObject(VFX_NAME) {layer = Constant.Layer.ShapeLayerID};
                vfxTransform.SetParent(vfx, false);
                vfxTransform.AddComponent<MeshFilter>();
                var meshRenderer = vfxTransform.AddComponent<MeshRenderer>();
                // Shadows, probes and dynamic occlusion are turned off for every shape renderer.
                meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                meshRenderer.receiveShadows = false;
                meshRenderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
                meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
                meshRenderer.allowOcclusionWhenDynamic = false;
                meshRenderer.material = GameEntry.LoadedComponent.ShapeMaterial;
                // Reading Renderer.material gives this renderer its own material instance, so
                // colour, alpha, render queue and texture changes below never affect other shapes.
                _material = meshRenderer.material;
                // The collider is what lets pointer events reach this object; events on the child
                // bubble up to the handlers on this root.
                vfxTransform.AddComponent<MeshCollider>();
                _vfxTransform = vfxTransform.transform;
                
                // The highlighter sits on the intermediate child, so it covers the shape mesh
                // under it; forceRender is turned on for it.
                _highlighter = vfx.GetComponentSafely<Highlighter>();
                _highlighter.forceRender = true;
                
                _glAxisComponent = GameEntry.GLAxisComponent;
            }

            // 仅用于定点显示和隐藏时调用GLAxis
            public override void SetSelfActive(bool isActive)
            {
                // The data flag is updated as well, so the stored state matches what is shown.
                base.SetSelfActive(isActive);
                
                // Needs _shapeItemData to be non-null, which is why SetShapeItemData assigns the
                // data before calling this.
                _shapeItemData.SelfActive = isActive;
                
                // The axis is shown only when the item is both active and selected; any other
                // combination hides it, so hiding an unselected item also sends a hide.
                if (IsActive && _isSelected)
                {
                    ShowGLAxis();
                }
                else
                {
                    HideGLAxis();
                }
            }
            
            // 仅用于其他实体显示和隐藏时调用GLAxis
            public override void SetGroupActive(bool isActive)
            {
                // Mirrors SetSelfActive for the group flag, with the same axis rule.
                base.SetGroupActive(isActive);
                
                _shapeItemData.GroupActive = isActive;
                
                if (IsActive && _isSelected)
                {
                    ShowGLAxis();
                }
                else
                {
                    HideGLAxis();
                }
            }

            /// <summary>
            /// Fetches controllers from the current procedure, which must be the design procedure
            /// or the cast throws. These fields must be set before SetShapeItemData or any pointer
            /// event runs.
            /// </summary>
            public void OnSpawn()
            {
                var design = (Design.ProcedureDesign)GameEntry.ProcedureComponent.CurrentProcedure;
                _pointerEntityController = design.PointerEntityController;
                _shapeController = design.ShapeController;
            }

            /// <summary>
            /// Clears the highlight, so a reused item does not come back still glowing.
            /// </summary>
            public void OnUnspawn()
            {
                _highlighter.ConstantOffImmediate();
            }

            /// <summary>
            /// Applies a full data set in a fixed order. The data is stored first because
            /// SetTexture and the activity setters read it back. The label is cleared, so a reused
            /// item shows no name until selected.
            /// </summary>
            public void SetShapeItemData(ShapeItemData shapeItemData)
            {
                _shapeItemData = shapeItemData;
                transform.position = shapeItemData.EntityPos;
                _vfxTransform.localScale = shapeItemData.Scale;
                _vfxTransform.localEulerAngles = shapeItemData.EulerAngle;
                _textMesh.text = string.Empty;
                _isSelected = false;
                
                var texture = shapeItemData.ShapeTexture;
                SetTiling(texture.TilingX, texture.TilingY);
                SetOffset(texture.OffsetX, texture.OffsetY);
                // Uses the shape controller captured in OnSpawn to turn the texture ID into a
                // texture.
                SetTexture(_shapeController.GetTexture2D(texture.TextureID));
                // Called again after SetTexture already applied the same alpha; with the old and
                // new values equal, the render queue stays unchanged this time.
                SetAlpha(shapeItemData.Alpha);
                
                // Self before group; each call recomputes axis visibility from the flags as they
                // stand, so the group call decides the final state.
                SetSelfActive(shapeItemData.SelfActive);
                SetGroupActive(shapeItemData.GroupActive);
            }

            /// <summary>
            /// The name is shown even when the item is hidden, but the axis only when it is active.
            /// </summary>
            public void Select()
            {
                _textMesh.text = _shapeItemData.ShapeName;
                _isSelected = true;
                if (IsActive)
                {
                    ShowGLAxis();
                }
            }
            
            /// <summary>
            /// Hides the axis only when active; an inactive item already had its axis hidden when
            /// it was deactivated.
            /// </summary>
            public void Deselect()
            {
                _textMesh.text = string.Empty;
                _isSelected = false;
                if (IsActive)
                {
                    HideGLAxis();
                }
            }

            public void ConstantOnImmediate(Color color)
            {
                _highlighter.ConstantOnImmediate(color);
            }
            
            public void ConstantOffImmediate()
            {
                _highlighter.ConstantOffImmediate();
            }

            /// <summary>
            /// Moves the render queue only when alpha crosses 0.8: going from 1.0 to 0.5 sets 2900,
            /// and going back above 0.8 sets 2450. Changes that stay on one side, such as 0.5 to
            /// 0.6, leave the queue as it is.
            /// </summary>
            public void SetAlpha(int alpha)
            {
                var color = _material.color;
                // Compares against the material's current alpha, which SetTexture keeps when it
                // assigns a tint.
                var oldAlpha = color.a;
                var newAlpha = alpha * 0.01f;
                if (oldAlpha <= 0.8f && newAlpha > 0.8f)
                {
                    _material.renderQueue = 2450;
                }
                else if (oldAlpha > 0.8f && newAlpha <= 0.8f)
                {
                    _material.renderQueue = 2900;
                }
                color.a = newAlpha;
                _material.color = color;

                // The integer is stored, so later SetTexture calls can restore it.
                _shapeItemData.Alpha = alpha;
            }

            /// <summary>
            /// Refreshes the axis when selected and active, so it follows the moved shape.
            /// </summary>
            public void SetPosition(Vector3Int posInt)
            {
                var vector3 = GameUtility.ToUnityVector3(posInt);
                transform.position = vector3;
                _shapeItemData.EntityPos = vector3;
                if (IsActive && _isSelected)
                {
                    ShowGLAxis();
                }
            }

            /// <summary>
            /// Sets world euler angles on the mesh child, while SetShapeItemData sets local ones.
            /// </summary>
            public void SetAngle(Vector3Int angleInt)
            {
                var angle = angleInt.ToLeftHand().ToVector3();
                _vfxTransform.eulerAngles = angle;
                _shapeItemData.EulerAngle = angle;
                if (IsActive && _isSelected)
                {
                    ShowGLAxis();
                }
            }

            /// <summary>
            /// The converted scale is what gets stored, so the data holds the same value the
            /// transform uses.
            /// </summary>
            public void SetScale(Vector3 scale)
            {
                scale = scale.ToLeftHand();
                _vfxTransform.localScale = scale;
                _shapeItemData.Scale = scale;
                if (IsActive && _isSelected)
                {
                    ShowGLAxis();
                }
            }

            /// <summary>
            /// The mesh renderer and collider get the same mesh, so hit testing always matches what
            /// is drawn. The mesh may be shared with other items through the cache.
            /// </summary>
            public void SetMesh(Mesh mesh)
            {
                _vfxTransform.GetComponent<MeshFilter>().sharedMesh = mesh;
                _vfxTransform.GetComponent<MeshCollider>().sharedMesh = mesh;
            }

            /// <summary>
            /// Read from the mesh child, so the axes reflect the shape's rotation, and the position
            /// is that child's world position.
            /// </summary>
            public (Vector3 pos, Vector3 forward, Vector3 right, Vector3 up) GetVector3s()
            {
                var t = _vfxTransform;
                return (t.position, t.forward, t.right, t.up);
            }

            /// <summary>
            /// Moves only the root; unlike SetPosition it neither records the position in the data
            /// nor refreshes the GL axis.
            /// </summary>
            public void UpdatePosition(Vector3 position)
            {
                transform.position = position;
            }

            public void SetTiling(float tilingX, float TilingY)
            {
                _material.SetTextureScale(MainTex, new Vector2(tilingX, TilingY));
            }
            
            public void SetOffset(float offsetX, float offsetY)
            {
                _material.SetTextureOffset(MainTex, new Vector2(offsetX, offsetY));
            }
            
            /// <summary>
            /// Assigning the tint keeps the current alpha, so SetAlpha is called next to restore the
            /// stored percentage and adjust the render queue. The highlighter is marked dirty after
            /// the material changes.
            /// </summary>
            public void SetTexture(Texture2D texture2D)
            {
                _material.SetTexture(MainTex, texture2D);
                var tint = (Color)(texture2D == null ? SHAPE_NON_TEXTURE_COLOR : SHAPE_TEXTURE_COLOR);
                tint.a = _material.color.a;
                _material.color = tint;
                SetAlpha(_shapeItemData.Alpha);
                _highlighter.SetDirty();
            }

            #region Private

            /// <summary>
            /// Sends the mesh child's current position and axes to the GL axis component under this
            /// shape's ID.
            /// </summary>
            private void ShowGLAxis()
            {
                var (pos, forward, right, up) = GetVector3s();
                _glAxisComponent.ShowShapeGLAxis(_shapeItemData.ShapeID, pos, forward, right, up);
            }

            private void HideGLAxis()
            {
                _glAxisComponent.HideShapeGLAxis(_shapeItemData.ShapeID);
            }
                
            #endregion


            #region Interface Implementation

            /// <summary>
            /// Enter and exit are forwarded for any button; the press and drag handlers below act
            /// only on the left button.
            /// </summary>
            public void OnPointerEnter(PointerEventData eventData)
            {
                _pointerEntityController.PointerEnter(this);
            }
            
            public void OnPointerExit(PointerEventData eventData)
            {
                _pointerEntityController.PointerExit(this);
            }
            
            public void OnPointerDown(PointerEventData eventData)
            {
            // Right and middle presses are ignored here, so they never reach the pointer
            // controller.
            if (eventData.button == PointerEventData.InputButton.Left)
            _pointerEntityController.PointerDown(this);
            }

            /// <summary>
            /// Drag setup is forwarded only for the left button, like the press.
            /// </summary>
            public void OnInitializePotentialDrag(PointerEventData eventData)
            {
                if (eventData.button == PointerEventData.InputButton.Left)
                {
                    _pointerEntityController.InitializePotentialDrag(this);
                }
            }

            /// <summary>
            /// Only a left-button drag begins a controller drag; other buttons are dropped here.
            /// </summary>
            public void OnBeginDrag(PointerEventData eventData)
            {
                if (eventData.button == PointerEventData.InputButton.Left)
                {
                    _pointerEntityController.BeginDrag(this);
                }
            }

            /// <summary>
            /// Drag updates are filtered the same way as the drag start, so other buttons never
            /// move a shape.
            /// </summary>
            public void OnDrag(PointerEventData eventData)
            {
                if (eventData.button == PointerEventData.InputButton.Left)
                {
                    _pointerEntityController.Drag(this);
                }
            }

            /// <summary>
            /// Unlike the other drag handlers this one has no button filter, so the controller gets
            /// an end for any button.
            /// </summary>
            public void OnEndDrag(PointerEventData eventData)
            {
                _pointerEntityController.EndDrag(this);
            }

            #endregion
        }

        /// <summary>
        /// Mutable state holder shared by reference between the loader and one item; the item
        /// writes position, angles, scale, alpha and activity back into it as they change.
        /// </summary>
        public class ShapeItemData
        {
            /// <summary>
            /// Both activity flags start true, so a loader that leaves one unset gets a visible
            /// default for it.
            /// </summary>
            private bool _selfActive = true;
            private bool _groupActive = true;

            private Vector3 _entityPos;
            private int _shapeID;
            private string _shapeName;
            private Vector3 _scale;
            private Vector3 _eulerAngle;
            private int _alpha;
            private Design.ShapeTexture _shapeTexture;
            private ShapeType _shapeType;

            public Vector3 EntityPos
            {
                get => _entityPos;
                set => _entityPos = value;
            }
            
            public bool SelfActive
            {
                get => _selfActive;
                set => _selfActive = value;
            }
            
            public bool GroupActive
            {
                get => _groupActive;
                set => _groupActive = value;
            }
            
            public int ShapeID
            {
                get => _shapeID;
                set => _shapeID = value;
            }

            public string ShapeName
            {
                get => _shapeName;
                set => _shapeName = value;
            }

            public Vector3 Scale
            {
                get => _scale;
                set => _scale = value;
            }

            public Vector3 EulerAngle
            {
                get => _eulerAngle;
                set => _eulerAngle = value;
            }

            public int Alpha
            {
                get => _alpha;
                set => _alpha = value;
            }

            public Design.ShapeTexture ShapeTexture
            {
                get => _shapeTexture;
                set => _shapeTexture = value;
            }

            public ShapeType ShapeType
            {
                get => _shapeType;
                set => _shapeType = value;
            }
        }
    }
}
