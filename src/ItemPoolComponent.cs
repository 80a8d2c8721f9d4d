/*
 * Hands out scene objects for many kinds of items and takes them back for reuse, so that repeated
 * building and clearing does not create and destroy objects each time. Most kinds follow one
 * pattern: a Spawn method asks a GameFramework object pool for an idle object, and if there is
 * none it calls the caller's instantiate function and registers the new object as already in use.
 * An UnSpawn method puts the object under a dedicated root transform and returns it to its pool,
 * and a small ObjectBase wrapper shows or hides the item on those transitions and destroys its
 * GameObject when the pool releases it. Key points and specific shape points use a plain stack and
 * list instead of a pool. InitComponent must run before any other member, because it fetches the
 * shared object pool component and builds every root and pool; OnDestroy tears them down.
 */
using System;
using UnityEngine;
using GameFramework;
using GameFramework.ObjectPool;
using UnityGameFramework.Runtime;
using System.Collections.Generic;
using SyriLia.Common;

namespace SolraDor
{
    /// <summary>
    /// Owns one root transform and one pool, or one stack and list, per item kind, all created by
    /// InitComponent. Every Spawn, CanSpawn and UnSpawn method reads those fields, so calling any
    /// of them before InitComponent meets a null field and throws.
    /// </summary>
    public class ItemPoolComponent : GameFrameworkComponent
    {
        public const string TILE_ITEM_ROOT_NAME = "TileItemRoot";
        public const string TILE_ITEM_POOL_NAME = "TileItemPool";
        /// <summary>
        /// Passed to the tile pool as its capacity; it is the only per-kind setting besides the
        /// pool name, and the same pattern repeats for every pooled kind below.
        /// </summary>
        public const int TILE_ITEM_INSTANCE_POOL_CAPACITY = 400;
        /// <summary>
        /// Parent for idle tile items, created under this component so returned tiles gather in one
        /// place in the hierarchy.
        /// </summary>
        private Transform _tileItemRoot;
        /// <summary>
        /// Single-spawn pool: each registered tile wrapper can be handed out to only one user at a
        /// time until it is returned.
        /// </summary>
        private IObjectPool<TileItemObject> _tileItemObjectPool;

        /// <summary>
        /// True only when the pool holds at least one idle tile; false does not block
        /// SpawnTileItem, which then builds a new tile instead.
        /// </summary>
        public bool CanSpawnTileItem()
        {
            return _tileItemObjectPool.CanSpawn();
        }

        /// <summary>
        /// 生成TileItem
        /// </summary>
        public GroundComponent.TileItem SpawnTileItem(Func<GameObject> instantiateFunc)
        {
            // Spawn returns null when no idle tile exists, which is the signal to build a new one
            // below rather than an error.
            TileItemObject tileItemObject = _tileItemObjectPool.Spawn();

            if (tileItemObject != null)
            { 
                // An idle wrapper was found; its Target is the TileItem it was created around, and
                // the wrapper's OnSpawn hook has already made it active again.
                return (GroundComponent.TileItem) tileItemObject.Target;
            }
            else
            {
                // The caller's function supplies a fresh GameObject, so this component never needs
                // to know the tile prefab or where it goes.
                GroundComponent.TileItem tileItem = instantiateFunc().GetComponentSafely<GroundComponent.TileItem>();
                // Registered with spawned set to true, so the pool counts the new tile as in use
                // at once; it becomes reusable only after UnSpawnTileItem. Example: the first
                // spawn on an empty pool builds tile A, a second spawn while A is out builds tile
                // B, and once A is returned a third spawn hands A back instead of building.
                _tileItemObjectPool.Register(TileItemObject.Generate(tileItem), true);
                return tileItem;
            }
        }

        /// <summary>
        /// 回收TileItem
        /// </summary>
        public void UnSpawnTileItem(GroundComponent.TileItem tileItem)
        {
            // Reparenting before the return moves the tile out from under whatever parent the
            // caller used, so destroying that parent later does not also destroy a pooled tile.
            tileItem.transform.SetParent(_tileItemRoot);
            // The pool finds the wrapper by its target, so the argument must be a tile that
            // SpawnTileItem handed out; the wrapper's OnUnspawn then hides it.
            _tileItemObjectPool.Unspawn(tileItem);
        }

        /// <summary>
        /// Builds the tile root and pool; called only from InitComponent, after
        /// _objectPoolComponent has been set.
        /// </summary>
        private void InitTileItemObjectPool()
        {
            _tileItemRoot = new GameObject(TILE_ITEM_ROOT_NAME).transform;
            _tileItemRoot.SetParent(transform);
            // The pool is created through the shared object pool component, which also destroys it
            // in OnDestroy.
            _tileItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<TileItemObject>(TILE_ITEM_POOL_NAME, TILE_ITEM_INSTANCE_POOL_CAPACITY);
        }

        /// <summary>
        /// Wrapper that lets the GameFramework pool manage a TileItem: it shows the tile when
        /// handed out, hides it when returned and destroys it when released.
        /// </summary>
        public sealed class TileItemObject : ObjectBase
        {
            public static TileItemObject Generate(GroundComponent.TileItem tileItem)
            {
                // The wrapper itself comes from GameFramework's reference pool, so wrapper
                // instances are reused as well as the tiles they wrap.
                TileItemObject tileItemObject = ReferencePool.Acquire<TileItemObject>();
                tileItemObject.Initialize(tileItem);
                return tileItemObject;
            }


            /// <summary>
            /// Base call first, so the pool's own bookkeeping is done before the tile is shown.
            /// </summary>
            protected override void OnSpawn()
            {
                base.OnSpawn();
                var tileItem = Target as GroundComponent.TileItem;
                // The type test guards against a Target that is not a TileItem; in that case the
                // spawn still succeeds but nothing is shown.
                if (tileItem != null) tileItem.SetActive(true);
            }
            protected override void OnUnspawn()
            {
                base.OnUnspawn();
                var tileItem = Target as GroundComponent.TileItem;
                if (tileItem != null) tileItem.SetActive(false);
            }

            /// <summary>
            /// Runs when the pool lets the object go, including at shutdown; the flag is not read,
            /// so the GameObject is destroyed in both cases.
            /// </summary>
            protected override void Release(bool isShutdown)
            {
                var tileItem = Target as GroundComponent.TileItem;
                if (tileItem != null) tileItem.gameObject.DestroySafely();
            }
        }


        public const string BLOCK_ITEM_ROOT_NAME = "BlockItemRoot";
        public const string BLOCK_ITEM_POOL_NAME = "BlockItemPool";
        /// <summary>
        /// Four times the tile capacity; block items follow exactly the same spawn, return and
        /// release pattern as tiles.
        /// </summary>
        public const int BLOCK_ITEM_INSTANCE_POOL_CAPACITY = 1600;
        private Transform _blockItemRoot;
        private IObjectPool<BlockItemObject> _blockItemObjectPool;

        /// <summary>
        /// True only when an idle block is waiting; otherwise SpawnBlockItem instantiates a new
        /// one.
        /// </summary>
        public bool CanSpawnBlockItem()
        {
            return _blockItemObjectPool.CanSpawn();
        }

        /// <summary>
        /// 生成BlockItem
        /// </summary>
        public GroundComponent.BlockItem SpawnBlockItem(Func<GameObject> instantiateFunc)
        {
            // A null result means every registered block is in use or none exists yet.
            BlockItemObject blockItemObject = _blockItemObjectPool.Spawn();

            if (blockItemObject != null)
            {
                return (GroundComponent.BlockItem) blockItemObject.Target;
            }
            else
            {
                GroundComponent.BlockItem blockItem = instantiateFunc().GetComponentSafely<GroundComponent.BlockItem>();
                // The new block is counted as in use immediately and joins the reusable set only
                // after UnSpawnBlockItem.
                _blockItemObjectPool.Register(BlockItemObject.Generate(blockItem), true);
                return blockItem;
            }
        }

        /// <summary>
        /// 回收BlockItem
        /// </summary>
        public void UnSpawnBlockItem(GroundComponent.BlockItem blockItem)
        {
            // Blocks are moved under their own root before being returned so they leave the
            // caller's hierarchy.
            blockItem.transform.SetParent(_blockItemRoot);
            _blockItemObjectPool.Unspawn(blockItem);
        }

        private void InitBlockItemObjectPool()
        {
            _blockItemRoot = new GameObject(BLOCK_ITEM_ROOT_NAME).transform;
            _blockItemRoot.SetParent(transform);
            _blockItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<BlockItemObject>(BLOCK_ITEM_POOL_NAME, BLOCK_ITEM_INSTANCE_POOL_CAPACITY);
        }

        /// <summary>
        /// Pool wrapper for BlockItem that toggles its visibility on spawn and return and destroys
        /// it on release.
        /// </summary>
        public sealed class BlockItemObject : ObjectBase
        {
            public static BlockItemObject Generate(GroundComponent.BlockItem blockItem)
            {
                BlockItemObject blockItemObject = ReferencePool.Acquire<BlockItemObject>();
                blockItemObject.Initialize(blockItem);
                return blockItemObject;
            }


            protected override void OnSpawn()
            {
                base.OnSpawn();
                var blockItem = Target as GroundComponent.BlockItem;
                if (blockItem != null) blockItem.SetActive(true);
            }

            protected override void OnUnspawn()
            {
                base.OnUnspawn();
                var blockItem = Target as GroundComponent.BlockItem;
                if (blockItem != null) blockItem.SetActive(false);
            }

            protected override void Release(bool isShutdown)
            {
                var blockItem = Target as GroundComponent.BlockItem;
                if (blockItem != null) blockItem.gameObject.DestroySafely();
            }
        }

        



        public const string LABEL_ITEM_ROOT_NAME = "LabelItemRoot";
        public const string LABEL_ITEM_POOL_NAME = "LabelItemPool";
        /// <summary>
        /// Capacity handed to the label pool; labels use the same pooled pattern as tiles and
        /// blocks.
        /// </summary>
        public const int LABEL_INSTANCE_POOL_CAPACITY = 100;
        private Transform _labelItemRoot;
        private IObjectPool<LabelItemObject> _labelItemObjectPool;

        public bool CanSpawnLabelItem()
        {
            return _labelItemObjectPool.CanSpawn();
        }
        
        /// <summary>
        /// Reuses an idle label when the pool has one, else builds one through instantiateFunc and
        /// registers it as in use.
        /// </summary>
        public DesignPathComponent.LabelItem SpawnLabelItem(Func<GameObject> instantiateFunc)
        {
            LabelItemObject labelItemObject = _labelItemObjectPool.Spawn();

            if (labelItemObject != null)
            {
                return (DesignPathComponent.LabelItem) labelItemObject.Target;
            }
            else
            {
                DesignPathComponent.LabelItem labelItem = instantiateFunc().GetComponentSafely<DesignPathComponent.LabelItem>();
                _labelItemObjectPool.Register(LabelItemObject.Generate(labelItem), true);
                return labelItem;
            }
        }

        /// <summary>
        /// The label must be one that SpawnLabelItem returned, because the pool looks it up by
        /// target.
        /// </summary>
        public void UnSpawnLabelItem(DesignPathComponent.LabelItem labelItem)
        {
            labelItem.transform.SetParent(_labelItemRoot);
            _labelItemObjectPool.Unspawn(labelItem);
        }

        private void InitLabelItemObjectPool()
        {
            _labelItemRoot = new GameObject(LABEL_ITEM_ROOT_NAME).transform;
            _labelItemRoot.SetParent(transform);
            _labelItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<LabelItemObject>(LABEL_ITEM_POOL_NAME, LABEL_INSTANCE_POOL_CAPACITY);
        }


        /// <summary>
        /// Pool wrapper for LabelItem that shows it on spawn, hides it on return and destroys it on
        /// release.
        /// </summary>
        public class LabelItemObject : ObjectBase
        {
            public static LabelItemObject Generate(DesignPathComponent.LabelItem labelItem)
            {
                LabelItemObject labelItemObject = ReferencePool.Acquire<LabelItemObject>();
                labelItemObject.Initialize(labelItem);
                return labelItemObject;
            }


            protected override void OnSpawn()
            {
                base.OnSpawn();
                var labelItem = Target as DesignPathComponent.LabelItem;
                if (labelItem != null) labelItem.SetActive(true);
            }

            protected override void OnUnspawn()
            {
                base.OnUnspawn();
                var labelItem = Target as DesignPathComponent.LabelItem;
                if (labelItem != null) labelItem.SetActive(false);
            }

            protected override void Release(bool isShutdown)
            {
                var labelItem = Target as DesignPathComponent.LabelItem;
                if (labelItem != null) labelItem.gameObject.DestroySafely();
            }
        }

        


        public const string KEY_POINT_ITEM_ROOT_NAME = "KeyPointItemRoot";
        public const string KEY_POINT_POOL_NAME = "KeyPointPool";
        public const int KEY_POINT_INSTANCE_POOL_CAPACITY = 200;
        private Transform _keyPointItemRoot;
        /// <summary>
        /// Idle key point items, reused last-in first-out; this kind bypasses the GameFramework
        /// pool entirely.
        /// </summary>
        private Stack<KeyPointComponent.KeyPointItem> _unspawnKeyPointItemStack;
        /// <summary>
        /// Every key point currently handed out, kept so OnDestroy can destroy items that were
        /// never returned.
        /// </summary>
        private List<KeyPointComponent.KeyPointItem> _spawnKeyPointItemList;

        /// <summary>
        /// Counts only idle items in the stack; there is no capacity limit, so spawning always
        /// succeeds whatever this returns.
        /// </summary>
        public bool CanSpawnKeyPointItem()
        {
            return _unspawnKeyPointItemStack.Count > 0;
        }
        
        /// <summary>
        /// The item is added to the in-use list on both paths, so the list and stack together
        /// always hold every key point this component has handed out or taken back.
        /// </summary>
        public KeyPointComponent.KeyPointItem SpawnKeyPointItem(Func<GameObject> instantiateFunc)
        {
            // Reuse path: the most recently returned item comes back first. It is shown here
            // directly, since no pool wrapper does it.
            if (_unspawnKeyPointItemStack.Count > 0)
            {
                var keyPointItem = _unspawnKeyPointItemStack.Pop();
                _spawnKeyPointItemList.Add(keyPointItem);
                keyPointItem.SetActive(true);
                return keyPointItem;
            }

            // Build path for an empty stack; unlike the pooled kinds, nothing registers the item
            // anywhere except the in-use list.
            KeyPointComponent.KeyPointItem temKeyPointItem = instantiateFunc().GetComponentSafely<KeyPointComponent.KeyPointItem>();
            _spawnKeyPointItemList.Add(temKeyPointItem);
            temKeyPointItem.SetActive(true);
            return temKeyPointItem;
        }

        /// <summary>
        /// Each item must be returned once: a second call for the same item would push it onto the
        /// stack twice, and two later spawns would then hand out the same object.
        /// </summary>
        public void UnSpawnKeyPointItem(KeyPointComponent.KeyPointItem keyPointItem)
        {
            keyPointItem.transform.SetParent(_keyPointItemRoot);
            // Hidden here by hand, which the pooled kinds leave to their wrapper's OnUnspawn.
            keyPointItem.SetActive(false);

            // Remove on the list is a linear search, so each return costs time in proportion to
            // the number of key points in use.
            _spawnKeyPointItemList.Remove(keyPointItem);
            _unspawnKeyPointItemStack.Push(keyPointItem);
        }

        /// <summary>
        /// Called only from InitComponent. Creates the root for idle key points and the two
        /// collections.
        /// </summary>
        private void InitKeyPointItemObjectPool()
        {
            _keyPointItemRoot = new GameObject(KEY_POINT_ITEM_ROOT_NAME).transform;
            _keyPointItemRoot.SetParent(transform);
            // The capacity only sizes the stack and list up front; both grow past 200 if more key
            // points are returned or in use.
            _unspawnKeyPointItemStack = new Stack<KeyPointComponent.KeyPointItem>(KEY_POINT_INSTANCE_POOL_CAPACITY);
            _spawnKeyPointItemList = new List<KeyPointComponent.KeyPointItem>(KEY_POINT_INSTANCE_POOL_CAPACITY);
        }



        // 原始项
        public const string ORIGINAL_ITEM_ROOT_NAME = "OriginalItemRoot";
        /// <summary>
        /// Name of the pool for AutoSortForm.OriginalItem objects, which follows the same pooled
        /// pattern as tiles.
        /// </summary>
        public const string ORIGINAL_ITEM_POOL_NAME = "OriginalItemPool";
        public const int ORIGINAL_ITEM_INSTANCE_POOL_CAPACITY = 200;
        private Transform _originalItemRoot;
        private IObjectPool<OriginalItemObject> _originalItemObjectPool;

        public bool CanSpawnOriginalItem()
        {
            return _originalItemObjectPool.CanSpawn();
        }

        /// <summary>
        /// Reuses an idle original item or builds one through instantiateFunc and registers it as
        /// in use.
        /// </summary>
        public AutoSortForm.OriginalItem SpawnOriginalItem(Func<GameObject> instantiateFunc)
        {
            OriginalItemObject originalItemObject = _originalItemObjectPool.Spawn();
            if (originalItemObject != null)
            {
                return (AutoSortForm.OriginalItem) originalItemObject.Target;
            }
            else
            {
                AutoSortForm.OriginalItem originalItem = instantiateFunc().GetComponentSafely<AutoSortForm.OriginalItem>();
                _originalItemObjectPool.Register(OriginalItemObject.Generate(originalItem), true);
                return originalItem;
            }
        }

        /// <summary>
        /// Returns the item to its pool without reparenting it, so it stays wherever the caller
        /// placed it and is only hidden by the wrapper.
        /// </summary>
        public void UnSpawnOriginalItem(AutoSortForm.OriginalItem originalItem)
        {
            _originalItemObjectPool.Unspawn(originalItem);
        }


        /// <summary>
        /// Builds the original item root and pool; the pool uses the capacity of 200 defined above.
        /// </summary>
        private void InitOriginalItemObjectPool()
        {
            _originalItemRoot = new GameObject(ORIGINAL_ITEM_ROOT_NAME).transform;
            _originalItemRoot.SetParent(transform);
            _originalItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<OriginalItemObject>(ORIGINAL_ITEM_POOL_NAME,
                ORIGINAL_ITEM_INSTANCE_POOL_CAPACITY);
        }

        /// <summary>
        /// Pool wrapper for AutoSortForm.OriginalItem: shows it on spawn, hides it on return and
        /// destroys it on release.
        /// </summary>
        public sealed class OriginalItemObject : ObjectBase
        {
            public static OriginalItemObject Generate(AutoSortForm.OriginalItem originalItem)
            {
                OriginalItemObject originalItemObject = ReferencePool.Acquire<OriginalItemObject>();
                originalItemObject.Initialize(originalItem);
                return originalItemObject;
            }


            protected override void OnSpawn()
            {
                base.OnSpawn();
                var originalItem = Target as AutoSortForm.OriginalItem;
                if (originalItem != null) originalItem.SetActive(true);
            }

            protected override void OnUnspawn()
            {
                base.OnUnspawn();
                var originalItem = Target as AutoSortForm.OriginalItem;
                if (originalItem != null) originalItem.SetActive(false);
            }

            protected override void Release(bool isShutdown)
            {
                var originalItem = Target as AutoSortForm.OriginalItem;
                if (originalItem != null) originalItem.gameObject.DestroySafely();
            }
        }



        // 无人机项
        public const string REAL_DRONE_ITEM_ROOT_NAME = "RealDroneItemRoot";
        /// <summary>
        /// Name of the pool for AutoSortForm.RealDroneItem objects.
        /// </summary>
        public const string REAL_DRONE_ITEM_POOL_NAME = "RealDroneItemPool";
        public const int REAL_DRONE_ITEM_INSTANCE_CAPACITY = 200;
        private Transform _realDroneItemRoot;
        private IObjectPool<RealDroneItemObject> _realDroneItemObjectPool;

        public bool CanSpawnRealDroneItem()
        {
            return _realDroneItemObjectPool.CanSpawn();
        }

        /// <summary>
        /// Same spawn pattern as the other pooled kinds: an idle drone item from the pool, or a new
        /// one built and registered as in use.
        /// </summary>
        public AutoSortForm.RealDroneItem SpawnRealDroneItem(Func<GameObject> instantiateFunc)
        {
            RealDroneItemObject realDroneItemObject = _realDroneItemObjectPool.Spawn();
            if (realDroneItemObject != null)
            {
                return (AutoSortForm.RealDroneItem) realDroneItemObject.Target;
            }
            else
            {
                // The local is named originalItem, but it holds the RealDroneItem built by
                // instantiateFunc.
                AutoSortForm.RealDroneItem originalItem = instantiateFunc().GetComponentSafely<AutoSortForm.RealDroneItem>();
                _realDroneItemObjectPool.Register(RealDroneItemObject.Generate(originalItem), true);
                return originalItem;
            }
        }

        /// <summary>
        /// Like UnSpawnOriginalItem, the item is returned without being moved under its root.
        /// </summary>
        public void UnSpawnRealDroneItem(AutoSortForm.RealDroneItem realDroneItem)
        {
            _realDroneItemObjectPool.Unspawn(realDroneItem);
        }

        private void InitRealDroneItemObjectPool()
        {
            _realDroneItemRoot = new GameObject(REAL_DRONE_ITEM_ROOT_NAME).transform;
            _realDroneItemRoot.SetParent(transform);
            _realDroneItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<RealDroneItemObject>(REAL_DRONE_ITEM_POOL_NAME,
                REAL_DRONE_ITEM_INSTANCE_CAPACITY);
        }

        /// <summary>
        /// Pool wrapper for AutoSortForm.RealDroneItem that toggles its visibility and destroys it
        /// on release.
        /// </summary>
        public sealed class RealDroneItemObject : ObjectBase
        {
            public static RealDroneItemObject Generate(AutoSortForm.RealDroneItem realDroneItem)
            {
                RealDroneItemObject realDroneItemObject = ReferencePool.Acquire<RealDroneItemObject>();
                realDroneItemObject.Initialize(realDroneItem);
                return realDroneItemObject;
            }


            protected override void OnSpawn()
            {
                base.OnSpawn();
                var realDroneItem = Target as AutoSortForm.RealDroneItem;
                if (realDroneItem != null) realDroneItem.SetActive(true);
            }

            protected override void OnUnspawn()
            {
                base.OnUnspawn();
                var realDroneItem = Target as AutoSortForm.RealDroneItem;
                if (realDroneItem != null) realDroneItem.SetActive(false);
            }

            protected override void Release(bool isShutdown)
            {
                var realDroneItem = Target as AutoSortForm.RealDroneItem;
                if (realDroneItem != null) realDroneItem.gameObject.DestroySafely();
            }
        }


        // 形状项
        public const string SHAPE_ITEM_ROOT_NAME = "ShapeItemRoot";
        /// <summary>
        /// Each shape type gets its own root under the shape root, and its own pool below, so idle
        /// shapes of different types are kept apart.
        /// </summary>
        public const string BOX_SHAPE_ITEM_ROOT_NAME = "BoxShapeRoot";
        public const string CONE_SHAPE_ITEM_ROOT_NAME = "ConeShapeRoot";
        public const string CYLINDER_SHAPE_ITEM_ROOT_NAME = "CylinderShapeRoot";
        public const string FRUSTUM_SHAPE_ITEM_ROOT_NAME = "FrustumShapeRoot";
        public const string PLANE_SHAPE_ITEM_ROOT_NAME = "PlaneShapeRoot";

        public const string SPHERE_SHAPE_ITEM_ROOT_NAME = "SphereShapeRoot";

        public const string BOX_SHAPE_ITEM_POOL_NAME = "BoxShapePool";
        public const string CONE_SHAPE_ITEM_POOL_NAME = "ConeShapePool";
        public const string CYLINDER_SHAPE_ITEM_POOL_NAME = "CylinderShapePool";
        public const string FRUSTUM_SHAPE_ITEM_POOL_NAME = "FrustumShapePool";
        public const string PLANE_SHAPE_ITEM_POOL_NAME = "PlaneShapePool";
        /// <summary>
        /// Pool names must differ because all six shape pools hold the same wrapper type,
        /// ShapeItemObject; the name is what tells them apart in the object pool component.
        /// </summary>
        public const string SPHERE_SHAPE_ITEM_POOL_NAME = "ShpereShapePool";

        /// <summary>
        /// Shared capacity for each of the six shape pools.
        /// </summary>
        public const int SHAPE_ITEM_INSTANCE_POOL_CAPACITY = 20;

        private Transform _shapeItemRoot;
        private Transform _boxShapeRoot;
        private Transform _coneShapeRoot;
        private Transform _cylinderShapeRoot;
        private Transform _frustumShapeRoot;
        private Transform _planeShapeRoot;
        private Transform _sphereShapeRoot;
        /// <summary>
        /// One pool per ShapeType; every switch below maps the same six enum values to these
        /// fields.
        /// </summary>
        private IObjectPool<ShapeItemObject> _boxShapeItemObjectPool;
        private IObjectPool<ShapeItemObject> _coneShapeItemObjectPool;
        private IObjectPool<ShapeItemObject> _cylinderShapeItemObjectPool;
        private IObjectPool<ShapeItemObject> _frustumShapeItemObjectPool;
        private IObjectPool<ShapeItemObject> _planeShapeItemObjectPool;
        private IObjectPool<ShapeItemObject> _sphereShapeItemObjectPool;

        /// <summary>
        /// Chooses the pool by shape type; a value outside the six known types throws
        /// ArgumentOutOfRangeException instead of returning false.
        /// </summary>
        public bool CanSpawnShapeItem(ShapeType shapeType)
        {
            switch (shapeType)
            {
                case ShapeType.Plane:
                    return _planeShapeItemObjectPool.CanSpawn();
                case ShapeType.Box:
                    return _boxShapeItemObjectPool.CanSpawn();
                case ShapeType.Cylinder:
                    return _cylinderShapeItemObjectPool.CanSpawn();
                case ShapeType.Cone:
                    return _coneShapeItemObjectPool.CanSpawn();
                case ShapeType.Frustum:
                    return _frustumShapeItemObjectPool.CanSpawn();
                case ShapeType.Sphere:
                    return _sphereShapeItemObjectPool.CanSpawn();
                default:
                    throw new ArgumentOutOfRangeException(nameof(shapeType), shapeType, null);
            }
        }

        /// <summary>
        /// The shape type picks the pool to spawn from and is also passed to instantiateFunc, so
        /// one callback can build the right prefab for each type.
        /// </summary>
        public ShapeItemComponent.ShapeItem SpawnShapeItem(ShapeType shapeType, Func<ShapeType, GameObject> instantiateFunc)
        {
            ShapeItemObject shapeItemObject = null;

            // A spawn from the Box pool only ever returns an item that was registered there, so
            // the caller gets back the same type of shape it asked for.
            switch (shapeType)
            {
                case ShapeType.Plane:
                    shapeItemObject = _planeShapeItemObjectPool.Spawn();
                    break;
                case ShapeType.Box:
                    shapeItemObject = _boxShapeItemObjectPool.Spawn();
                    break;
                case ShapeType.Cylinder:
                    shapeItemObject = _cylinderShapeItemObjectPool.Spawn();
                    break;
                case ShapeType.Cone:
                    shapeItemObject = _coneShapeItemObjectPool.Spawn();
                    break;
                case ShapeType.Frustum:
                    shapeItemObject = _frustumShapeItemObjectPool.Spawn();
                    break;
                case ShapeType.Sphere:
                    shapeItemObject = _sphereShapeItemObjectPool.Spawn();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(shapeType), shapeType, null);
            }

            // Non-null means an idle shape of the requested type was reused; its wrapper has
            // already shown it and called its own OnSpawn.
            if (shapeItemObject != null)
            {
                return (ShapeItemComponent.ShapeItem)shapeItemObject.Target;
            }
            else
            {
                // Build path: the new shape must carry a ShapeItem component, because that
                // component is what gets pooled and returned.
                ShapeItemComponent.ShapeItem shapeItem = instantiateFunc(shapeType).GetComponentSafely<ShapeItemComponent.ShapeItem>();

                // Registers the new shape in the pool that matches its type. It is counted as in
                // use and becomes reusable only after UnSpawnShapeItem is called with the same
                // type.
                switch (shapeType)
                {
                    case ShapeType.Plane:
                        _planeShapeItemObjectPool.Register(ShapeItemObject.Generate(shapeItem), true);
                        break;
                    case ShapeType.Box:
                        _boxShapeItemObjectPool.Register(ShapeItemObject.Generate(shapeItem), true);
                        break;
                    case ShapeType.Cylinder:
                        _cylinderShapeItemObjectPool.Register(ShapeItemObject.Generate(shapeItem), true);
                        break;
                    case ShapeType.Cone:
                        _coneShapeItemObjectPool.Register(ShapeItemObject.Generate(shapeItem), true);
                        break;
                    case ShapeType.Frustum:
                        _frustumShapeItemObjectPool.Register(ShapeItemObject.Generate(shapeItem), true);
                        break;
                    case ShapeType.Sphere:
                        _sphereShapeItemObjectPool.Register(ShapeItemObject.Generate(shapeItem), true);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(shapeType), shapeType, null);
                }

                return shapeItem;
            }
        }

        /// <summary>
        /// The type passed here must be the type used at spawn, because each pool only knows the
        /// shapes registered in it. Example: a shape spawned as Cone must be returned with Cone,
        /// which parents it under the cone root and returns it to the cone pool.
        /// </summary>
        public void UnSpawnShapeItem(ShapeType shapeType, ShapeItemComponent.ShapeItem shapeItem)
        {
            switch (shapeType)
            {
                case ShapeType.Plane:
                    shapeItem.transform.SetParent(_planeShapeRoot);
                    _planeShapeItemObjectPool.Unspawn(shapeItem);
                    break;
                case ShapeType.Box:
                    shapeItem.transform.SetParent(_boxShapeRoot);
                    _boxShapeItemObjectPool.Unspawn(shapeItem);
                    break;
                case ShapeType.Cylinder:
                    shapeItem.transform.SetParent(_cylinderShapeRoot);
                    _cylinderShapeItemObjectPool.Unspawn(shapeItem);
                    break;
                case ShapeType.Cone:
                    shapeItem.transform.SetParent(_coneShapeRoot);
                    _coneShapeItemObjectPool.Unspawn(shapeItem);
                    break;
                case ShapeType.Frustum:
                    shapeItem.transform.SetParent(_frustumShapeRoot);
                    _frustumShapeItemObjectPool.Unspawn(shapeItem);
                    break;
                case ShapeType.Sphere:
                    shapeItem.transform.SetParent(_sphereShapeRoot);
                    _sphereShapeItemObjectPool.Unspawn(shapeItem);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(shapeType), shapeType, null);
            }
        }

        /// <summary>
        /// Builds the shape root, one child root per type and the six pools. Called only from
        /// InitComponent.
        /// </summary>
        private void InitShapeItemObjectPool()
        {
            _shapeItemRoot = new GameObject(SHAPE_ITEM_ROOT_NAME).transform;
            _shapeItemRoot.SetParent(transform);
            _boxShapeRoot = new GameObject(BOX_SHAPE_ITEM_ROOT_NAME).transform;
            _boxShapeRoot.SetParent(_shapeItemRoot);
            _coneShapeRoot = new GameObject(CONE_SHAPE_ITEM_ROOT_NAME).transform;
            _coneShapeRoot.SetParent(_shapeItemRoot);
            _cylinderShapeRoot = new GameObject(CYLINDER_SHAPE_ITEM_ROOT_NAME).transform;
            _cylinderShapeRoot.SetParent(_shapeItemRoot);
            _frustumShapeRoot = new GameObject(FRUSTUM_SHAPE_ITEM_ROOT_NAME).transform;
            _frustumShapeRoot.SetParent(_shapeItemRoot);
            _planeShapeRoot = new GameObject(PLANE_SHAPE_ITEM_ROOT_NAME).transform;
            _planeShapeRoot.SetParent(_shapeItemRoot);
            _sphereShapeRoot = new GameObject(SPHERE_SHAPE_ITEM_ROOT_NAME).transform;
            _sphereShapeRoot.SetParent(_shapeItemRoot);
            // Each pool gets capacity 20 whatever its type. The six calls differ only in name and
            // in the field they fill.
            _boxShapeItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<ShapeItemObject>(BOX_SHAPE_ITEM_POOL_NAME, SHAPE_ITEM_INSTANCE_POOL_CAPACITY);
            _coneShapeItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<ShapeItemObject>(CONE_SHAPE_ITEM_POOL_NAME, SHAPE_ITEM_INSTANCE_POOL_CAPACITY);
            _cylinderShapeItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<ShapeItemObject>(CYLINDER_SHAPE_ITEM_POOL_NAME, SHAPE_ITEM_INSTANCE_POOL_CAPACITY);
            _frustumShapeItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<ShapeItemObject>(FRUSTUM_SHAPE_ITEM_POOL_NAME, SHAPE_ITEM_INSTANCE_POOL_CAPACITY);
            _planeShapeItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<ShapeItemObject>(PLANE_SHAPE_ITEM_POOL_NAME, SHAPE_ITEM_INSTANCE_POOL_CAPACITY);
            _sphereShapeItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<ShapeItemObject>(SPHERE_SHAPE_ITEM_POOL_NAME, SHAPE_ITEM_INSTANCE_POOL_CAPACITY);
        }

        /// <summary>
        /// Pool wrapper shared by all six shape pools. Beyond showing and hiding, it also forwards
        /// spawn and return to the shape's own hooks.
        /// </summary>
        public sealed class ShapeItemObject : ObjectBase
        {
            public static ShapeItemObject Generate(ShapeItemComponent.ShapeItem shapeItem)
            {
                ShapeItemObject shapeItemObject = ReferencePool.Acquire<ShapeItemObject>();
                shapeItemObject.Initialize(shapeItem);
                return shapeItemObject;
            }


            /// <summary>
            /// Order matters: the shape is shown first and only then told it was spawned, so its
            /// own OnSpawn runs on an active object.
            /// </summary>
            protected override void OnSpawn()
            {
                base.OnSpawn();
                var shapeItem = Target as ShapeItemComponent.ShapeItem;
                if (shapeItem != null)
                {
                    shapeItem.SetActive(true);
                    shapeItem.OnSpawn();
                }
            }

            /// <summary>
            /// On return the shape is hidden first and then told it was returned, the reverse of
            /// the spawn order.
            /// </summary>
            protected override void OnUnspawn()
            {
                base.OnUnspawn();
                var shapeItem = Target as ShapeItemComponent.ShapeItem;
                if (shapeItem != null)
                {
                    shapeItem.SetActive(false);
                    shapeItem.OnUnspawn();
                }
            }

            /// <summary>
            /// Destroys the shape's GameObject whenever the pool releases it; the shutdown flag
            /// makes no difference.
            /// </summary>
            protected override void Release(bool isShutdown)
            {
                var shapeItem = Target as ShapeItemComponent.ShapeItem;
                if (shapeItem != null) shapeItem.gameObject.DestroySafely();
            }
        }


        // 形状点项
        public const string SHAPE_POINT_ITEM_ROOT_NAME = "ShapePointItemRoot";
        public const string SHAPE_POINT_ITEM_POOL_NAME = "ShapePointItemPool";
        /// <summary>
        /// Capacity for the shape point pool, which follows the pooled pattern with the item's own
        /// spawn and return hooks.
        /// </summary>
        public const int SHAPE_POINT_ITEM_INSTANCE_POOL_CAPACITY = 100;
        private Transform _shapePointItemRoot;
        private IObjectPool<ShapePointItemObject> _shapePointItemObjectPool;

        public bool CanSpawnShapePointItem()
        {
            return _shapePointItemObjectPool.CanSpawn();
        }

        /// <summary>
        /// Reuses an idle shape point or builds one through instantiateFunc; a new one is
        /// registered as in use before it is returned.
        /// </summary>
        public ShapePointItemComponent.ShapePointItem SpawnShapePointItem(Func<GameObject> instantiateFunc)
        {
            ShapePointItemObject shapePointItemObject = _shapePointItemObjectPool.Spawn();

            if (shapePointItemObject != null)
            {
                return (ShapePointItemComponent.ShapePointItem)shapePointItemObject.Target;
            }
            else
            {
                ShapePointItemComponent.ShapePointItem shapeItem =
                    instantiateFunc().GetComponentSafely<ShapePointItemComponent.ShapePointItem>();

                _shapePointItemObjectPool.Register(ShapePointItemObject.Generate(shapeItem), true);

                return shapeItem;
            }
        }

        /// <summary>
        /// Moves the point under its root, then returns it; the wrapper hides it and calls its
        /// OnUnspawn.
        /// </summary>
        public void UnSpawnShapePointItem(ShapePointItemComponent.ShapePointItem shapePointItem)
        {
            shapePointItem.transform.SetParent(_shapePointItemRoot);
            _shapePointItemObjectPool.Unspawn(shapePointItem);
        }

        private void InitShapePointItemObjectPool()
        {
            _shapePointItemRoot = new GameObject(SHAPE_POINT_ITEM_ROOT_NAME).transform;
            _shapePointItemRoot.SetParent(transform);
            _shapePointItemObjectPool =
                _objectPoolComponent.CreateSingleSpawnObjectPool<ShapePointItemObject>(SHAPE_POINT_ITEM_POOL_NAME,
                    SHAPE_POINT_ITEM_INSTANCE_POOL_CAPACITY);
        }

        /// <summary>
        /// Pool wrapper for ShapePointItem: shows it and calls its OnSpawn when handed out, hides
        /// it and calls its OnUnspawn when returned, and destroys it on release.
        /// </summary>
        public sealed class ShapePointItemObject : ObjectBase
        {
            public static ShapePointItemObject Generate(ShapePointItemComponent.ShapePointItem shapePointItem)
            {
                ShapePointItemObject shapePointItemObject = ReferencePool.Acquire<ShapePointItemObject>();
                shapePointItemObject.Initialize(shapePointItem);
                return shapePointItemObject;
            }


            protected override void OnSpawn()
            {
                base.OnSpawn();
                var shapePointItem = Target as ShapePointItemComponent.ShapePointItem;
                if (shapePointItem != null)
                {
                    shapePointItem.SetActive(true);
                    shapePointItem.OnSpawn();
                }
            }

            protected override void OnUnspawn()
            {
                base.OnUnspawn();
                var shapePointItem = Target as ShapePointItemComponent.ShapePointItem;
                if (shapePointItem != null)
                {
                    shapePointItem.SetActive(false);
                    shapePointItem.OnUnspawn();
                }
            }

            protected override void Release(bool isShutdown)
            {
                var shapePointItem = Target as ShapePointItemComponent.ShapePointItem;
                if (shapePointItem != null) shapePointItem.gameObject.DestroySafely();
            }
        }


        // 无人机控制项
        public const string DRONE_ITEM_ROOT_NAME = "DroneItemRoot";
        public const string DRONE_ITEM_POOL_NAME = "DroneItemPool";
        /// <summary>
        /// Capacity for the drone item pool; drone items forward spawn and return to their own
        /// hooks, like shapes.
        /// </summary>
        public const int DRONE_ITEM_INSTANCE_POOL_CAPACITY = 100;
        private Transform _droneItemRoot;
        private IObjectPool<DroneItemObject> _droneItemObjectPool;

        public bool CanSpawnDroneItem()
        {
            return _droneItemObjectPool.CanSpawn();
        }

        /// <summary>
        /// Reuses an idle DroneItem or builds one through instantiateFunc and registers it as in
        /// use.
        /// </summary>
        public DroneItemComponent.DroneItem SpawnDroneItem(Func<GameObject> instantiateFunc)
        {
            DroneItemObject droneItemObject = _droneItemObjectPool.Spawn();

            if (droneItemObject != null)
            {
                return (DroneItemComponent.DroneItem) droneItemObject.Target;
            }
            else
            {
                DroneItemComponent.DroneItem droneItemItem =
                    instantiateFunc().GetComponentSafely<DroneItemComponent.DroneItem>();
                _droneItemObjectPool.Register(DroneItemObject.Generate(droneItemItem), true);
                return droneItemItem;
            }
        }

        /// <summary>
        /// Parents the drone item under its root and returns it to the pool; a drone item that
        /// SpawnDroneItem did not hand out is not known to the pool.
        /// </summary>
        public void UnSpawnDroneItem(DroneItemComponent.DroneItem droneItem)
        {
            droneItem.transform.SetParent(_droneItemRoot);
            _droneItemObjectPool.Unspawn(droneItem);
        }


        private void InitDroneItemObjectPool()
        {
            _droneItemRoot = new GameObject(DRONE_ITEM_ROOT_NAME).transform;
            _droneItemRoot.SetParent(transform);
            _droneItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<DroneItemObject>(DRONE_ITEM_POOL_NAME, DRONE_ITEM_INSTANCE_POOL_CAPACITY);
        }

        /// <summary>
        /// Pool wrapper for DroneItem that pairs visibility changes with the item's own OnSpawn and
        /// OnUnspawn hooks.
        /// </summary>
        public sealed class DroneItemObject : ObjectBase
        {
            public static DroneItemObject Generate(DroneItemComponent.DroneItem droneItem)
            {
                DroneItemObject droneItemObject = ReferencePool.Acquire<DroneItemObject>();
                droneItemObject.Initialize(droneItem);
                return droneItemObject;
            }


            /// <summary>
            /// The item is activated before its OnSpawn runs, so that hook works on a visible
            /// object.
            /// </summary>
            protected override void OnSpawn()
            {
                base.OnSpawn();
                DroneItemComponent.DroneItem droneItem = Target as DroneItemComponent.DroneItem;
                if (droneItem != null)
                {
                    droneItem.SetActive(true);
                    droneItem.OnSpawn();
                }
            }

            protected override void OnUnspawn()
            {
                base.OnUnspawn();
                DroneItemComponent.DroneItem droneItem = Target as DroneItemComponent.DroneItem;
                if (droneItem != null)
                {
                    droneItem.SetActive(false);
                    droneItem.OnUnspawn();
                }
            }

            protected override void Release(bool isShutdown)
            {
                DroneItemComponent.DroneItem droneItem = Target as DroneItemComponent.DroneItem;
                if (droneItem != null) droneItem.gameObject.DestroySafely();
            }
        }




        // 无人机控制 - 倒计时
        public const string DRONE_TIME_ITEM_ROOT_NAME = "DroneTimeItemRoot";
        public const string DRONE_TIME_ITEM_POOL_NAME = "DroneTimeItemPool";
        /// <summary>
        /// Capacity for the drone countdown item pool; these wrappers only toggle visibility and do
        /// not call item hooks.
        /// </summary>
        public const int DRONE_TIME_ITEM_INSTANCE_POOL_CAPACITY = 100;
        private Transform _droneTimeItemRoot;
        private IObjectPool<DroneTimeItemObject> _droneTimeItemObjectPool;

        public bool CanSpawnDroneTimeItem()
        {
            return _droneTimeItemObjectPool.CanSpawn();
        }

        /// <summary>
        /// Reuses an idle countdown item or builds one through instantiateFunc and registers it as
        /// in use.
        /// </summary>
        public DroneTimeItemComponent.DroneTimeItem SpawnDroneTimeItem(Func<GameObject> instantiateFunc)
        {
            DroneTimeItemObject droneTimeItemObject = _droneTimeItemObjectPool.Spawn();

            if (droneTimeItemObject != null)
            {
                return (DroneTimeItemComponent.DroneTimeItem)droneTimeItemObject.Target;
            }
            else
            {
                DroneTimeItemComponent.DroneTimeItem droneTimeItem =
                    instantiateFunc().GetComponentSafely<DroneTimeItemComponent.DroneTimeItem>();
                _droneTimeItemObjectPool.Register(DroneTimeItemObject.Generate(droneTimeItem), true);
                return droneTimeItem;
            }
        }

        /// <summary>
        /// Moves the countdown item under its root before returning it, so it leaves the caller's
        /// hierarchy.
        /// </summary>
        public void UnSpawnDroneTimeItem(DroneTimeItemComponent.DroneTimeItem droneTimeItem)
        {
            droneTimeItem.transform.SetParent(_droneTimeItemRoot);
            _droneTimeItemObjectPool.Unspawn(droneTimeItem);
        }

        private void InitDroneTimeItemObjectPool()
        {
            _droneTimeItemRoot = new GameObject(DRONE_TIME_ITEM_ROOT_NAME).transform;
            _droneTimeItemRoot.SetParent(transform);
            _droneTimeItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<DroneTimeItemObject>(DRONE_TIME_ITEM_POOL_NAME,
                DRONE_TIME_ITEM_INSTANCE_POOL_CAPACITY);
        }

        /// <summary>
        /// Pool wrapper for DroneTimeItem that shows it on spawn, hides it on return and destroys
        /// it on release.
        /// </summary>
        public sealed class DroneTimeItemObject : ObjectBase
        {
            public static DroneTimeItemObject Generate(DroneTimeItemComponent.DroneTimeItem droneTimeItem)
            {
                DroneTimeItemObject droneTimeItemObject = ReferencePool.Acquire<DroneTimeItemObject>();
                droneTimeItemObject.Initialize(droneTimeItem);
                return droneTimeItemObject;
            }


            protected override void OnSpawn()
            {
                base.OnSpawn();
                DroneTimeItemComponent.DroneTimeItem droneTimeItem = Target as DroneTimeItemComponent.DroneTimeItem;
                if (droneTimeItem != null) droneTimeItem.SetActive(true);
            }

            protected override void OnUnspawn()
            {
                base.OnUnspawn();
                DroneTimeItemComponent.DroneTimeItem droneTimeItem = Target as DroneTimeItemComponent.DroneTimeItem;
                if (droneTimeItem != null) droneTimeItem.SetActive(false);
            }

            protected override void Release(bool isShutdown)
            {
                DroneTimeItemComponent.DroneTimeItem droneTimeItem = Target as DroneTimeItemComponent.DroneTimeItem;
                if (droneTimeItem != null) droneTimeItem.gameObject.DestroySafely();
            }
        }



        // 无人机指令
        public const string CMD_ITEM_ROOT_NAME = "CmdItemRoot";
        /// <summary>
        /// Every command type has its own root under the command root, plus one for Bezier points,
        /// which have their own pool and wrapper.
        /// </summary>
        public const string AROUND_CMD_ITEM_ROOT_NAME = "AroundCmdRoot";
        public const string AROUNDH_CMD_ITEM_ROOT_NAME = "AroundHCmdRoot";
        public const string AROUNDD_CMD_ITEM_ROOT_NAME = "AroundDCmdRoot";
        public const string CAL_CMD_ITEM_ROOT_NAME = "CalCmdRoot";
        public const string INTDEV_CMD_ITEM_ROOT_NAME = "IntDevCmdRoot";
        public const string LAND_CMD_ITEM_ROOT_NAME = "LandCmdRoot";
        public const string MOVE3D_CMD_ITEM_ROOT_NAME = "Move3DCmdRoot";
        public const string TAKEOFF_CMD_ITEM_ROOT_NAME = "TakeOffCmdRoot";
        public const string BEZIER_CURVE_CMD_ITEM_ROOT_NAME = "BezierCurveCmdRoot";
        public const string BEZIER_POINT_ITEM_ROOT_NAME = "BezierPointRoot";
        public const string RGB_GRADIENT_CMD_ITEM_ROOT_NAME = "RGBGradientCmdItemRoot";
        public const string HSV_GRADIENT_CMD_ITEM_ROOT_NAME = "HSVGradientCmdItemRoot";
        public const string CIRCLE_CMD_ITEM_ROOT_NAME = "CircleCmdItemRoot";

        public const string AROUND_CMD_ITEM_POOL_NAME = "AroundCmdPool";
        public const string AROUNDH_CMD_ITEM_POOL_NAME = "AroundHCmdPool";
        public const string AROUNDD_CMD_ITEM_POOL_NAME = "AroundDCmdPool";
        public const string CAL_CMD_ITEM_POOL_NAME = "CalCmdPool";
        public const string INTDEV_CMD_ITEM_POOL_NAME = "IntdevCmdPool";
        public const string LAND_CMD_ITEM_POOL_NAME = "LandCmdPool";
        public const string MOVE3D_CMD_ITEM_POOL_NAME = "Move3DCmdPool";
        public const string TAKEOFF_CMD_ITEM_POOL_NAME = "TakeOffCmdPool";
        public const string BEZIER_CURVE_CMD_Item_POOL_NAME = "BezierCurveCmdPool";
        public const string BEZIER_POINT_ITEM_POOL_NAME = "BezierPointPool";
        public const string RGB_GRADIENT_CMD_ITEM_POOL_NAME = "RGBGradientCmdItemPool";
        public const string HSV_GRADIENT_CMD_ITEM_POOL_NAME = "HSVGradientCmdItemPool";
        public const string CIRCLE_CMD_ITEM_POOL_NAME = "CircleCmdItemPool";


        /// <summary>
        /// Capacities differ by command type: IntDev and Move3D pools take 1000, the Around
        /// variants 200 and the rest 50.
        /// </summary>
        public const int AROUND_CMD_INSTANCE_POOL_CAPACITY = 200;
        public const int AROUNDH_CMD_INSTANCE_POOL_CAPACITY = 200;
        public const int AROUNDD_CMD_INSTANCE_POOL_CAPACITY = 200;
        public const int CAL_CMD_INSTANCE_POOL_CAPACITY = 50;
        /// <summary>
        /// One of the two largest capacities, together with Move3D.
        /// </summary>
        public const int INTDEV_CMD_INSTANCE_POOL_CAPACITY = 1000;
        public const int LAND_CMD_INSTANCE_POOL_CAPACITY = 50;
        public const int MOVE3D_CMD_INSTANCE_POOL_CAPACITY = 1000;
        public const int TAKEOFF_CMD_INSTANCE_POOL_CAPACITY = 50;
        public const int BEZIER_CURVE_CMD_INSTANCE_POOL_CAPACITY = 50;
        public const int BEZIER_POINT_INSTANCE_POOL_CAPACITY = 50;
        public const int RGB_GRADIENT_CMD_INSTANCE_POOL_CAPACITY = 50;
        public const int HSV_GRADIENT_CMD_INSTANCE_POOL_CAPACITY = 50;
        public const int CIRCLE_CMD_INSTANCE_POOL_CAPACITY = 50;

        private Transform _cmdItemRoot;
        private Transform _aroundCmdRoot;
        private Transform _aroundHCmdRoot;
        private Transform _aroundDCmdRoot;
        private Transform _calCmdRoot;
        private Transform _intdevCmdRoot;
        private Transform _landCmdRoot;
        private Transform _move3DCmdRoot;
        private Transform _takeOffCmdRoot;
        private Transform _bezierCurveCmdRoot;
        private Transform _bezierPointRoot;
        private Transform _rgbGradientCmdRoot;
        private Transform _hsvGradientCmdRoot;
        private Transform _circleCmdRoot;
        private IObjectPool<CmdItemObject> _aroundCmdItemObjectPool;
        private IObjectPool<CmdItemObject> _aroundHCmdItemObjectPool;
        private IObjectPool<CmdItemObject> _aroundDCmdItemObjectPool;
        private IObjectPool<CmdItemObject> _calCmdItemObjectPool;
        private IObjectPool<CmdItemObject> _intdevCmdItemObjectPool;
        private IObjectPool<CmdItemObject> _landCmdItemObjectPool;
        private IObjectPool<CmdItemObject> _move3DCmdItemObjectPool;
        private IObjectPool<CmdItemObject> _takeOffCmdItemObjectPool;
        private IObjectPool<CmdItemObject> _bezierCurveCmdItemObjectPool;
        /// <summary>
        /// The only command-section pool with its own wrapper type; Bezier points are spawned and
        /// returned through separate methods that take no CmdType.
        /// </summary>
        private IObjectPool<BezierPointObject> _bezierPointObjectPool;
        private IObjectPool<CmdItemObject> _rgbGradientCmdItemObjectPool;
        private IObjectPool<CmdItemObject> _hsvGradientCmdItemObjectPool;
        private IObjectPool<CmdItemObject> _circleCmdItemObjectPool;

        /// <summary>
        /// Picks the pool for the command type; an unlisted CmdType throws rather than returning
        /// false.
        /// </summary>
        public bool CanSpawnCmdItem(CmdType cmdType)
        {
            switch (cmdType)
            {
                case CmdType.Around:
                    return _aroundCmdItemObjectPool.CanSpawn();
                case CmdType.AroundH:
                    return _aroundHCmdItemObjectPool.CanSpawn();
                case CmdType.AroundD:
                    return _aroundDCmdItemObjectPool.CanSpawn();
                case CmdType.Cal:
                    return _calCmdItemObjectPool.CanSpawn();
                case CmdType.IntDev:
                    return _intdevCmdItemObjectPool.CanSpawn();
                case CmdType.Land:
                    return _landCmdItemObjectPool.CanSpawn();
                case CmdType.Move3D:
                    return _move3DCmdItemObjectPool.CanSpawn();
                case CmdType.TakeOff:
                    return _takeOffCmdItemObjectPool.CanSpawn();
                case CmdType.BezierCurve:
                    return _bezierCurveCmdItemObjectPool.CanSpawn();
                case CmdType.RGBGradient:
                    return _rgbGradientCmdItemObjectPool.CanSpawn();
                case CmdType.HSVGradient:
                    return _hsvGradientCmdItemObjectPool.CanSpawn();
                case CmdType.Circle:
                    return _circleCmdItemObjectPool.CanSpawn();
                default:
                    throw new ArgumentOutOfRangeException(nameof(cmdType), cmdType, null);
            }
        }
        /// <summary>
        /// Checks only the Bezier point pool, which CanSpawnCmdItem never looks at.
        /// </summary>
        public bool CanSpawnBezierPoint()
        {
            return _bezierPointObjectPool.CanSpawn();
        }

        /// <summary>
        /// The command type chooses the pool and is passed on to instantiateFunc, so the caller can
        /// build the prefab for that command.
        /// </summary>
        public CmdItemComponent.CmdItem SpawnCmdItem(CmdType cmdType, Func<CmdType, GameObject> instantiateFunc)
        {
            CmdItemObject cmdItemObject = null;

            switch (cmdType)
            {
                case CmdType.Around:
                    cmdItemObject = _aroundCmdItemObjectPool.Spawn();
                    break;
                case CmdType.AroundH:
                    cmdItemObject = _aroundHCmdItemObjectPool.Spawn();
                    break;
                case CmdType.AroundD:
                    cmdItemObject = _aroundDCmdItemObjectPool.Spawn();
                    break;
                case CmdType.Cal:
                    cmdItemObject = _calCmdItemObjectPool.Spawn();
                    break;
                case CmdType.IntDev:
                    cmdItemObject = _intdevCmdItemObjectPool.Spawn();
                    break;
                case CmdType.Land:
                    cmdItemObject = _landCmdItemObjectPool.Spawn();
                    break;
                case CmdType.Move3D:
                    cmdItemObject = _move3DCmdItemObjectPool.Spawn();
                    break;
                case CmdType.TakeOff:
                    cmdItemObject = _takeOffCmdItemObjectPool.Spawn();
                    break;
                case CmdType.BezierCurve:
                    cmdItemObject = _bezierCurveCmdItemObjectPool.Spawn();
                    break;
                case CmdType.RGBGradient:
                    cmdItemObject = _rgbGradientCmdItemObjectPool.Spawn();
                    break;
                case CmdType.HSVGradient:
                    cmdItemObject = _hsvGradientCmdItemObjectPool.Spawn();
                    break;
                case CmdType.Circle:
                    cmdItemObject = _circleCmdItemObjectPool.Spawn();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(cmdType), cmdType, null);
            }

            if (cmdItemObject != null)
            {
                return (CmdItemComponent.CmdItem)cmdItemObject.Target;
            }
            else
            {
                // Build path when the chosen pool has no idle item; the new object must carry a
                // CmdItem component.
                CmdItemComponent.CmdItem cmdItem =
                    instantiateFunc(cmdType).GetComponentSafely<CmdItemComponent.CmdItem>();

                // This switch lists the cases in a different order from the spawn switch but maps
                // each CmdType to the same pool, so a new item always joins the pool it would
                // later be spawned from.
                switch (cmdType)
                {
                    case CmdType.Cal:
                        _calCmdItemObjectPool.Register(CmdItemObject.Generate(cmdItem), true);
                        break;
                    case CmdType.TakeOff:
                        _takeOffCmdItemObjectPool.Register(CmdItemObject.Generate(cmdItem), true);
                        break;
                    case CmdType.Land:
                        _landCmdItemObjectPool.Register(CmdItemObject.Generate(cmdItem), true);
                        break;
                    case CmdType.Move3D:
                        _move3DCmdItemObjectPool.Register(CmdItemObject.Generate(cmdItem), true);
                        break;
                    case CmdType.Around:
                        _aroundCmdItemObjectPool.Register(CmdItemObject.Generate(cmdItem), true);
                        break;
                    case CmdType.AroundH:
                        _aroundHCmdItemObjectPool.Register(CmdItemObject.Generate(cmdItem), true);
                        break;
                    case CmdType.AroundD:
                        _aroundDCmdItemObjectPool.Register(CmdItemObject.Generate(cmdItem), true);
                        break;
                    case CmdType.IntDev:
                        _intdevCmdItemObjectPool.Register(CmdItemObject.Generate(cmdItem), true);
                        break;
                    case CmdType.BezierCurve:
                        _bezierCurveCmdItemObjectPool.Register(CmdItemObject.Generate(cmdItem), true);
                        break;
                    case CmdType.RGBGradient:
                        _rgbGradientCmdItemObjectPool.Register(CmdItemObject.Generate(cmdItem), true);
                        break;
                    case CmdType.HSVGradient:
                        _hsvGradientCmdItemObjectPool.Register(CmdItemObject.Generate(cmdItem), true);
                        break;
                    case CmdType.Circle:
                        _circleCmdItemObjectPool.Register(CmdItemObject.Generate(cmdItem), true);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(cmdType), cmdType, null);
                }

                return cmdItem;
            }
        }

        /// <summary>
        /// Reuses an idle Bezier point or builds one through instantiateFunc and registers it as in
        /// use in the Bezier point pool.
        /// </summary>
        public CmdItemComponent.BezierPoint SpawnBezierPoint(Func<GameObject> instantiateFunc)
        {
            BezierPointObject bezierPointObject = _bezierPointObjectPool.Spawn();

            if (bezierPointObject != null)
            {
                return (CmdItemComponent.BezierPoint)bezierPointObject.Target;
            }
            else
            {
                CmdItemComponent.BezierPoint bezierPoint = instantiateFunc().GetComponentSafely<CmdItemComponent.BezierPoint>();
                _bezierPointObjectPool.Register(BezierPointObject.Generate(bezierPoint), true);
                return bezierPoint;
            }
        }

        /// <summary>
        /// The command type must match the one used at spawn, because the item is returned to that
        /// type's pool and moved under that type's root.
        /// </summary>
        public void UnSpawnCmdItem(CmdType cmdType, CmdItemComponent.CmdItem cmdItem)
        {
            switch (cmdType)
            {
                case CmdType.Cal:
                    cmdItem.transform.SetParent(_calCmdRoot);
                    _calCmdItemObjectPool.Unspawn(cmdItem);
                    break;
                case CmdType.TakeOff:
                    cmdItem.transform.SetParent(_takeOffCmdRoot);
                    _takeOffCmdItemObjectPool.Unspawn(cmdItem);
                    break;
                case CmdType.Land:
                    cmdItem.transform.SetParent(_landCmdRoot);
                    _landCmdItemObjectPool.Unspawn(cmdItem);
                    break;
                case CmdType.Move3D:
                    cmdItem.transform.SetParent(_move3DCmdRoot);
                    _move3DCmdItemObjectPool.Unspawn(cmdItem);
                    break;
                case CmdType.Around:
                    cmdItem.transform.SetParent(_aroundCmdRoot);
                    _aroundCmdItemObjectPool.Unspawn(cmdItem);
                    break;
                case CmdType.AroundH:
                    cmdItem.transform.SetParent(_aroundHCmdRoot);
                    _aroundHCmdItemObjectPool.Unspawn(cmdItem);
                    break;
                case CmdType.AroundD:
                    cmdItem.transform.SetParent(_aroundDCmdRoot);
                    _aroundDCmdItemObjectPool.Unspawn(cmdItem);
                    break;
                case CmdType.IntDev:
                    cmdItem.transform.SetParent(_intdevCmdRoot);
                    _intdevCmdItemObjectPool.Unspawn(cmdItem);
                    break;
                case CmdType.BezierCurve:
                    cmdItem.transform.SetParent(_bezierCurveCmdRoot);
                    _bezierCurveCmdItemObjectPool.Unspawn(cmdItem);
                    break;
                case CmdType.RGBGradient:
                    cmdItem.transform.SetParent(_rgbGradientCmdRoot);
                    _rgbGradientCmdItemObjectPool.Unspawn(cmdItem);
                    break;
                case CmdType.HSVGradient:
                    cmdItem.transform.SetParent(_hsvGradientCmdRoot);
                    _hsvGradientCmdItemObjectPool.Unspawn(cmdItem);
                    break;
                case CmdType.Circle:
                    cmdItem.transform.SetParent(_circleCmdRoot);
                    _circleCmdItemObjectPool.Unspawn(cmdItem);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(cmdType), cmdType, null);
            }
        }
        
        /// <summary>
        /// Moves the point under the Bezier point root and returns it to its own pool, apart from
        /// the command items.
        /// </summary>
        public void UnSpawnBezierPoint(CmdItemComponent.BezierPoint bezierPoint)
        {
            bezierPoint.transform.SetParent(_bezierPointRoot);
            _bezierPointObjectPool.Unspawn(bezierPoint);
        }

        /// <summary>
        /// Builds the command root, thirteen child roots and thirteen pools. Called only from
        /// InitComponent.
        /// </summary>
        private void InitCmdItemObjectPool()
        {
            _cmdItemRoot = new GameObject(CMD_ITEM_ROOT_NAME).transform;
            _cmdItemRoot.SetParent(transform);
            _aroundCmdRoot = new GameObject(AROUND_CMD_ITEM_ROOT_NAME).transform;
            _aroundCmdRoot.SetParent(_cmdItemRoot);
            _aroundHCmdRoot = new GameObject(AROUNDH_CMD_ITEM_ROOT_NAME).transform;
            _aroundHCmdRoot.SetParent(_cmdItemRoot);
            _aroundDCmdRoot = new GameObject(AROUNDD_CMD_ITEM_ROOT_NAME).transform;
            _aroundDCmdRoot.SetParent(_cmdItemRoot);
            _calCmdRoot = new GameObject(CAL_CMD_ITEM_ROOT_NAME).transform;
            _calCmdRoot.SetParent(_cmdItemRoot);
            _intdevCmdRoot = new GameObject(INTDEV_CMD_ITEM_ROOT_NAME).transform;
            _intdevCmdRoot.SetParent(_cmdItemRoot);
            _landCmdRoot = new GameObject(LAND_CMD_ITEM_ROOT_NAME).transform;
            _landCmdRoot.SetParent(_cmdItemRoot);
            _move3DCmdRoot = new GameObject(MOVE3D_CMD_ITEM_ROOT_NAME).transform;
            _move3DCmdRoot.SetParent(_cmdItemRoot);
            _takeOffCmdRoot = new GameObject(TAKEOFF_CMD_ITEM_ROOT_NAME).transform;
            _takeOffCmdRoot.SetParent(_cmdItemRoot);
            _bezierCurveCmdRoot = new GameObject(BEZIER_CURVE_CMD_ITEM_ROOT_NAME).transform;
            _bezierCurveCmdRoot.SetParent(_cmdItemRoot);
            _bezierPointRoot = new GameObject(BEZIER_POINT_ITEM_ROOT_NAME).transform;
            _bezierPointRoot.SetParent(_cmdItemRoot);
            _rgbGradientCmdRoot = new GameObject(RGB_GRADIENT_CMD_ITEM_ROOT_NAME).transform;
            _rgbGradientCmdRoot.SetParent(_cmdItemRoot);
            _hsvGradientCmdRoot = new GameObject(HSV_GRADIENT_CMD_ITEM_ROOT_NAME).transform;
            _hsvGradientCmdRoot.SetParent(_cmdItemRoot);
            _circleCmdRoot = new GameObject(CIRCLE_CMD_ITEM_ROOT_NAME).transform;
            _circleCmdRoot.SetParent(_cmdItemRoot);
            
            // Each pool uses its own name and capacity constant; twelve pools share the
            // CmdItemObject wrapper, so distinct names keep them apart.
            _aroundCmdItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<CmdItemObject>(AROUND_CMD_ITEM_POOL_NAME, AROUND_CMD_INSTANCE_POOL_CAPACITY);
            _aroundHCmdItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<CmdItemObject>(AROUNDH_CMD_ITEM_POOL_NAME, AROUNDH_CMD_INSTANCE_POOL_CAPACITY);
            _aroundDCmdItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<CmdItemObject>(AROUNDD_CMD_ITEM_POOL_NAME, AROUNDD_CMD_INSTANCE_POOL_CAPACITY);
            _calCmdItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<CmdItemObject>(CAL_CMD_ITEM_POOL_NAME, CAL_CMD_INSTANCE_POOL_CAPACITY);
            _intdevCmdItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<CmdItemObject>(INTDEV_CMD_ITEM_POOL_NAME, INTDEV_CMD_INSTANCE_POOL_CAPACITY);
            _landCmdItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<CmdItemObject>(LAND_CMD_ITEM_POOL_NAME, LAND_CMD_INSTANCE_POOL_CAPACITY);
            _move3DCmdItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<CmdItemObject>(MOVE3D_CMD_ITEM_POOL_NAME, MOVE3D_CMD_INSTANCE_POOL_CAPACITY);
            _takeOffCmdItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<CmdItemObject>(TAKEOFF_CMD_ITEM_POOL_NAME, TAKEOFF_CMD_INSTANCE_POOL_CAPACITY);
            _bezierCurveCmdItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<CmdItemObject>(BEZIER_CURVE_CMD_Item_POOL_NAME, BEZIER_CURVE_CMD_INSTANCE_POOL_CAPACITY);
            // The one pool in this group with wrapper type BezierPointObject.
            _bezierPointObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<BezierPointObject>(BEZIER_POINT_ITEM_POOL_NAME, BEZIER_POINT_INSTANCE_POOL_CAPACITY);
            _rgbGradientCmdItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<CmdItemObject>(RGB_GRADIENT_CMD_ITEM_POOL_NAME, RGB_GRADIENT_CMD_INSTANCE_POOL_CAPACITY);
            _hsvGradientCmdItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<CmdItemObject>(HSV_GRADIENT_CMD_ITEM_POOL_NAME, HSV_GRADIENT_CMD_INSTANCE_POOL_CAPACITY);
            _circleCmdItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<CmdItemObject>(CIRCLE_CMD_ITEM_POOL_NAME, CIRCLE_CMD_INSTANCE_POOL_CAPACITY);
        }

        /// <summary>
        /// Pool wrapper shared by every command type: shows the item and calls its OnSpawn on
        /// spawn, hides it and calls its OnUnspawn on return, and destroys it on release.
        /// </summary>
        public sealed class CmdItemObject : ObjectBase
        {
            public static CmdItemObject Generate(CmdItemComponent.CmdItem cmdItem)
            {
                CmdItemObject cmdItemObject = ReferencePool.Acquire<CmdItemObject>();
                cmdItemObject.Initialize(cmdItem);
                return cmdItemObject;
            }


            protected override void OnSpawn()
            {
                base.OnSpawn();
                var cmdItem = Target as CmdItemComponent.CmdItem;
                if (cmdItem != null)
                {
                    cmdItem.SetActive(true);
                    cmdItem.OnSpawn();
                }
            }

            protected override void OnUnspawn()
            {
                base.OnUnspawn();
                var cmdItem = Target as CmdItemComponent.CmdItem;
                if (cmdItem != null)
                {
                    cmdItem.SetActive(false);
                    cmdItem.OnUnspawn();
                }
            }

            protected override void Release(bool isShutdown)
            {
                var cmdItem = Target as CmdItemComponent.CmdItem;
                if (cmdItem != null) cmdItem.gameObject.DestroySafely();
            }
        }

        /// <summary>
        /// Pool wrapper for Bezier points with the same show, hook, hide and destroy sequence as
        /// command items.
        /// </summary>
        public sealed class BezierPointObject : ObjectBase
        {
            public static BezierPointObject Generate(CmdItemComponent.BezierPoint bezierPoint)
            {
                BezierPointObject bezierPointObject = ReferencePool.Acquire<BezierPointObject>();
                bezierPointObject.Initialize(bezierPoint);
                return bezierPointObject;
            }


            protected override void OnSpawn()
            {
                base.OnSpawn();
                var bezierPoint = Target as CmdItemComponent.BezierPoint;
                if (bezierPoint != null)
                {
                    bezierPoint.SetActive(true);
                    bezierPoint.OnSpawn();
                }
            }

            protected override void OnUnspawn()
            {
                base.OnUnspawn();
                var bezierPoint = Target as CmdItemComponent.BezierPoint;
                if (bezierPoint != null)
                {
                    bezierPoint.SetActive(false);
                    bezierPoint.OnUnspawn();
                }
            }

            protected override void Release(bool isShutdown)
            {
                var bezierPoint = Target as CmdItemComponent.BezierPoint;
                if (bezierPoint != null) bezierPoint.gameObject.DestroySafely();
            }
        }

        //特定图形
        public const string SPECIFIC_SHAPE_ITEM_ROOT_NAME = "SpecificShapeItemRoot";
        /// <summary>
        /// CircleRing is at present the only specific shape type handled; every switch below has
        /// that single case.
        /// </summary>
        public const string CIRCLE_RING_SHAPE_ITEM_ROOT_NAME = "CircleRingShapeRoot";
        public const string CIRCLE_RING_SHAPE_ITEM_POOL_NAME = "CircleRingShapePool";
        /// <summary>
        /// Capacity of the circle ring pool.
        /// </summary>
        public const int SPECIFIC_SHAPE_ITEM_INSTANCE_POOL_CAPACITY = 20;

        private Transform _specificShapeItemRoot;
        private Transform _circleRingShapeRoot;
        /// <summary>
        /// The only pool for specific shapes; its wrapper is SpecificShapeItemObject.
        /// </summary>
        private IObjectPool<SpecificShapeItemObject> _circleRingShapeItemObjectPool;

        /// <summary>
        /// Any value other than CircleRing throws ArgumentOutOfRangeException.
        /// </summary>
        public bool CanSpawnSpecificShapeItem(SpecificShapeType specificShapeType)
        {
            switch (specificShapeType)
            {
                case SpecificShapeType.CircleRing:
                    return _circleRingShapeItemObjectPool.CanSpawn();
                default:
                    throw new ArgumentOutOfRangeException("SpecificShapeType", specificShapeType, null);
            }
        }

        /// <summary>
        /// Same two-step pattern as SpawnShapeItem: spawn from the pool for the type, or build
        /// through instantiateFunc and register the new item as in use.
        /// </summary>
        public SpecificShapeItemComponent.SpecificShapeItem SpawnSpecificShapeItem(SpecificShapeType specificShapeType, Func<SpecificShapeType, GameObject> instantiateFunc)
        {
            SpecificShapeItemObject specificShapeItemObject = null;

            switch (specificShapeType)
            {
                case SpecificShapeType.CircleRing:
                    specificShapeItemObject = _circleRingShapeItemObjectPool.Spawn();
                    break;
                default:
                    throw new ArgumentOutOfRangeException("SpecificShapeType", specificShapeType, null);
            }

            if (specificShapeItemObject != null)
            {
                return (SpecificShapeItemComponent.SpecificShapeItem)specificShapeItemObject.Target;
            }
            else
            {
                // The built object must carry a SpecificShapeItem component; the type is passed to
                // instantiateFunc so the caller can pick the prefab.
                SpecificShapeItemComponent.SpecificShapeItem specificShapeItem = instantiateFunc(specificShapeType).GetComponentSafely<SpecificShapeItemComponent.SpecificShapeItem>();

                switch (specificShapeType)
                {
                    case SpecificShapeType.CircleRing:
                        _circleRingShapeItemObjectPool.Register(SpecificShapeItemObject.Generate(specificShapeItem), true);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(specificShapeType), specificShapeType, null);
                }

                return specificShapeItem;
            }
        }

        /// <summary>
        /// Moves the shape under the circle ring root and returns it to its pool; the type must be
        /// the one used at spawn.
        /// </summary>
        public void UnSpawnSpecificShapeItem(SpecificShapeType specificShapeType, SpecificShapeItemComponent.SpecificShapeItem specificShapeItem)
        {
            switch (specificShapeType)
            {
                case SpecificShapeType.CircleRing:
                    specificShapeItem.transform.SetParent(_circleRingShapeRoot);
                    _circleRingShapeItemObjectPool.Unspawn(specificShapeItem);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(specificShapeType), specificShapeType, null);
            }
        }

        /// <summary>
        /// Builds the specific shape root, the circle ring root beneath it and the circle ring
        /// pool.
        /// </summary>
        private void InitSpecificShapeItemObjectPool()
        {
            _specificShapeItemRoot = new GameObject(SPECIFIC_SHAPE_ITEM_ROOT_NAME).transform;
            _specificShapeItemRoot.SetParent(transform);
            _circleRingShapeRoot = new GameObject(CIRCLE_RING_SHAPE_ITEM_ROOT_NAME).transform;
            _circleRingShapeRoot.SetParent(_specificShapeItemRoot);
            _circleRingShapeItemObjectPool = _objectPoolComponent.CreateSingleSpawnObjectPool<SpecificShapeItemObject>(CIRCLE_RING_SHAPE_ITEM_POOL_NAME, SPECIFIC_SHAPE_ITEM_INSTANCE_POOL_CAPACITY);
        }

        /// <summary>
        /// Pool wrapper for SpecificShapeItem that toggles visibility, calls the item's own hooks,
        /// and destroys it on release.
        /// </summary>
        public sealed class SpecificShapeItemObject : ObjectBase
        {
            public static SpecificShapeItemObject Generate(SpecificShapeItemComponent.SpecificShapeItem shapeItem)
            {
                SpecificShapeItemObject shapeItemObject = ReferencePool.Acquire<SpecificShapeItemObject>();
                shapeItemObject.Initialize(shapeItem);
                return shapeItemObject;
            }


            protected override void OnSpawn()
            {
                base.OnSpawn();
                var shapeItem = Target as SpecificShapeItemComponent.SpecificShapeItem;
                if (shapeItem != null)
                {
                    shapeItem.SetActive(true);
                    shapeItem.OnSpawn();
                }
            }

            protected override void OnUnspawn()
            {
                base.OnUnspawn();
                var shapeItem = Target as SpecificShapeItemComponent.SpecificShapeItem;
                if (shapeItem != null)
                {
                    shapeItem.SetActive(false);
                    shapeItem.OnUnspawn();
                }
            }

            protected override void Release(bool isShutdown)
            {
                var shapeItem = Target as SpecificShapeItemComponent.SpecificShapeItem;
                if (shapeItem != null) shapeItem.gameObject.DestroySafely();
            }
        }




        //关键点项
        public const string SPECIFIC_SHAPE_POINT_ITEM_ROOT_NAME = "SpecificShapePointItemRoot";
        /// <summary>
        /// Specific shape points use a stack and list directly, like key points; the pool name
        /// constant is not passed to any pool.
        /// </summary>
        public const string SPECIFIC_SHAPE_POINT_Pool_NAME = "SpecificShapePointPool";
        public const int SPECIFIC_INSTANCE_POOL_CAPACITY = 200;
        private Transform _specificShapePointItemRoot;
        private Stack<SpecificShapePointItemComponent.SpecificShapePointItem> _unspawnSpecificShapePointItemStack;
        private List<SpecificShapePointItemComponent.SpecificShapePointItem> _spawnSpecificShapePointItemList;
        /// <summary>
        /// Shared object pool component, set first in InitComponent and used by every Init method
        /// to create pools and by OnDestroy to destroy them.
        /// </summary>
        private ObjectPoolComponent _objectPoolComponent;

        /// <summary>
        /// True only when a returned point is idle in the stack. There is no limit, so spawning
        /// succeeds even when this is false.
        /// </summary>
        public bool CanSpawnSpecificShapePointItem()
        {
            return _unspawnSpecificShapePointItemStack.Count > 0;
        }

        /// <summary>
        /// Pops and reuses the last returned point or builds a new one; either way it is added to
        /// the in-use list and shown before it is returned.
        /// </summary>
        public SpecificShapePointItemComponent.SpecificShapePointItem SpawnSpecificShapePointItem(Func<GameObject> instantiateFunc)
        {
            if (_unspawnSpecificShapePointItemStack.Count > 0)
            {
                var keyPointItem = _unspawnSpecificShapePointItemStack.Pop();
                _spawnSpecificShapePointItemList.Add(keyPointItem);
                keyPointItem.SetActive(true);
                return keyPointItem;
            }

            SpecificShapePointItemComponent.SpecificShapePointItem temSpecificShapePointItem =
                instantiateFunc().GetComponentSafely<SpecificShapePointItemComponent.SpecificShapePointItem>();
            _spawnSpecificShapePointItemList.Add(temSpecificShapePointItem);
            temSpecificShapePointItem.SetActive(true);
            return temSpecificShapePointItem;
        }

        /// <summary>
        /// Same return steps as key points: reparent, hide, drop from the in-use list and push onto
        /// the idle stack. Each point should be returned once.
        /// </summary>
        public void UnSpawnSpecificShapePointItem(SpecificShapePointItemComponent.SpecificShapePointItem specificShapePointItem)
        {
            specificShapePointItem.transform.SetParent(_specificShapePointItemRoot);
            specificShapePointItem.SetActive(false);

            _spawnSpecificShapePointItemList.Remove(specificShapePointItem);
            _unspawnSpecificShapePointItemStack.Push(specificShapePointItem);
        }

        /// <summary>
        /// The capacity only sizes the stack and list up front; both can grow past it.
        /// </summary>
        private void InitSpecificShapePointItemObjectPool()
        {
            _specificShapePointItemRoot = new GameObject(SPECIFIC_SHAPE_POINT_ITEM_ROOT_NAME).transform;
            _specificShapePointItemRoot.SetParent(transform);
            _unspawnSpecificShapePointItemStack = new Stack<SpecificShapePointItemComponent.SpecificShapePointItem>(SPECIFIC_INSTANCE_POOL_CAPACITY);
            _spawnSpecificShapePointItemList = new List<SpecificShapePointItemComponent.SpecificShapePointItem>(SPECIFIC_INSTANCE_POOL_CAPACITY);
        }


        /// <summary>
        /// Must be called once before any spawn, return or capacity check. Every root and pool is
        /// created here, and OnDestroy expects them to exist.
        /// </summary>
        public void InitComponent()
        {
            // Set before the Init calls, because each of them creates its pool through this field.
            _objectPoolComponent = GameEntry.ObjectPoolComponent;

            // Each Init call adds its own root under this component's transform, so the order here
            // only sets the order of those roots in the hierarchy.
            InitTileItemObjectPool();
            InitBlockItemObjectPool();
            InitLabelItemObjectPool();
            InitKeyPointItemObjectPool();
            InitOriginalItemObjectPool();
            InitRealDroneItemObjectPool();
            InitShapeItemObjectPool();
            InitShapePointItemObjectPool();
            InitDroneItemObjectPool();
            InitDroneTimeItemObjectPool();
            InitCmdItemObjectPool();
            InitSpecificShapeItemObjectPool();
            InitSpecificShapePointItemObjectPool();
        }

        /// <summary>
        /// Unity calls this when the component's GameObject is destroyed. Pools are destroyed
        /// through the shared component and the stack-based kinds are destroyed here by hand.
        /// </summary>
        private void OnDestroy()
        {
            // Destroying a pool releases its wrapped objects, and each wrapper's Release destroys
            // the item's GameObject.
            _objectPoolComponent.DestroyObjectPool(_tileItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_blockItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_labelItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_originalItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_realDroneItemObjectPool);

            // Key points have no pool, so idle ones are popped and destroyed one by one until the
            // stack is empty.
            while (_unspawnKeyPointItemStack.Count > 0)
            {
                _unspawnKeyPointItemStack.Pop().gameObject.DestroySafely();
            }
            // Key points still in use are destroyed too, so nothing a caller holds survives this
            // component.
            foreach (KeyPointComponent.KeyPointItem keyPointItem in _spawnKeyPointItemList)
            {
                keyPointItem.gameObject.DestroySafely();
            }
            // Clears the list so it holds no references to destroyed objects.
            _spawnKeyPointItemList.Clear();

            // The six shape pools are destroyed one by one, since each was created separately.
            _objectPoolComponent.DestroyObjectPool(_boxShapeItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_coneShapeItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_cylinderShapeItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_frustumShapeItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_planeShapeItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_sphereShapeItemObjectPool);

            _objectPoolComponent.DestroyObjectPool(_shapePointItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_droneItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_droneTimeItemObjectPool);

            // Destroys the command pools and the Bezier point pool listed here; each release
            // destroys the wrapped GameObject.
            _objectPoolComponent.DestroyObjectPool(_aroundCmdItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_aroundHCmdItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_aroundDCmdItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_calCmdItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_intdevCmdItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_landCmdItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_move3DCmdItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_takeOffCmdItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_bezierCurveCmdItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_bezierPointObjectPool);
            _objectPoolComponent.DestroyObjectPool(_circleCmdItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_rgbGradientCmdItemObjectPool);
            _objectPoolComponent.DestroyObjectPool(_hsvGradientCmdItemObjectPool);

            _objectPoolComponent.DestroyObjectPool(_circleRingShapeItemObjectPool);

            // Same manual teardown as key points, first for idle specific shape points and then
            // for those still in use.
            while (_unspawnSpecificShapePointItemStack.Count > 0)
            {
                _unspawnSpecificShapePointItemStack.Pop().gameObject.DestroySafely();
            }
            foreach (SpecificShapePointItemComponent.SpecificShapePointItem keyPointItem in _spawnSpecificShapePointItemList)
            {
                keyPointItem.gameObject.DestroySafely();
            }
            // Empties the in-use list after its items have been destroyed.
            _spawnSpecificShapePointItemList.Clear();
        }
    }
}
