/*
 * Lays out a grid floor one batch per frame so large grids don't stall a single frame.
 * InitComponent must run first, since it creates the three root transforms and the lists that
 * every other member uses. LoadItemsCor is the entry point. It clears the previous floor, places
 * one tile per grid cell, then optionally places marker blocks at twice that density, with the
 * four corner cells left out. It then records the grid size and moves four labelled poles to the
 * grid's corners. The fence plane, the poles and their trigger objects are created lazily once and
 * kept; unloading only hides or disables them, while tiles and blocks go back to the item pool.
 */
using GameFramework.ObjectPool;
using SyriLia.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolraDor
{
    public class GroundComponent: UnityGameFramework.Runtime.GameFrameworkComponent
    {
        /// <summary>
        /// Each grid cell is split into this many block cells per axis, so a block cell is
        /// 1/PART_OF_EACH_BLOCK units wide.
        /// </summary>
        public const int PART_OF_EACH_BLOCK = 2; // 每一份表示 50像素
        /// <summary>
        /// Multiplies the block scale; at 1 a block fills its block cell exactly.
        /// </summary>
        public const float FACTOR_OF_MARK_BLOCK = 1f;
        public const string TILE_ITEM_ROOT_NAME = "TileItemRoot";
        public const string BLOCK_ITEM_ROOT_NAME = "BlockItemRoot";
        public const string ELECTRIC_FENCE_NAME = "ElectricFence";
        public const string POLE_ROOT_NAME = "PoleRoot";

        /// <summary>
        /// Per-frame budgets for the coroutines below: how many pooled items may be reused, newly
        /// instantiated, or returned before yielding a frame.
        /// </summary>
        public const int LoadTileItemCountEachFrame = 250;
        public const int InstanceTileItemCountEachFrame = 100;
        public const int UnloadTileItemCountEachFrame = 150;

        public const int LoadBlockItemCountEachFrame = 250;
        public const int InstanceBlockItemCountEachFrame = 50;
        public const int UnloadBlockItemCountEachFrame = 150;

        private ItemPoolComponent _itemPoolComponent;
        private LoadedComponent _loadedComponent;
        private Transform _tileItemRoot; // 地砖的父节点
        private Transform _blockItemRoot; // 标志块
        private int _gridX; // 网格列数
        private int _gridZ; // 网格行数
        /// <summary>
        /// Filled in row-major order, Z outer and X inner. GetValidPosition indexes the block list
        /// in the same order.
        /// </summary>
        private List<TileItem> _tileItems; // 网格内的基础地砖
        private List<BlockItem> _blockItems; // 网格内的标识地砖
        private Transform _electricFenceTransform;// 电子围栏 （使用一个 Plane对象拉伸出 电子围栏的颜色 wireframe类型的shader 线框居中）
        private Transform _poleItemRoot; // 围栏上的基站杆
        /// <summary>
        /// The four poles and their triggers stay null until the first ShowBaseStationPoles call,
        /// which is why SetShowTrigger and UnloadGroundCor check for null.
        /// </summary>
        private Transform _poleA0;
        private Transform _poleA1;
        private Transform _poleA2;
        private Transform _poleA3;
        private TriggerObj _poleA0TriggerObj;
        private TriggerObj _poleA1TriggerObj;
        private TriggerObj _poleA2TriggerObj;
        private TriggerObj _poleA3TriggerObj;


        public int GridX => _gridX;
        public int GridZ => _gridZ;

        /// <summary>
        /// Returns every current tile to the pool before placing new ones, so calling it again
        /// replaces the floor rather than adding to it.
        /// </summary>
        private IEnumerator LoadTileItemsCor(int gridX, int gridZ)
        {
            yield return UnloadAllTileItemsCor();
            int loadedCount = 0;
            int instanceCount = 0;
            for (int gridZIndex = 0; gridZIndex < gridZ; gridZIndex++)
            {
                // Cell n is centred at n + 0.5, so gridZ rows span 0 to gridZ along Z.
                float posZ = gridZIndex * 1f + 0.5f /*地砖中心偏移*/;
                for (int gridXIndex = 0; gridXIndex < gridX; gridXIndex++)
                {
                    float posX = gridXIndex * 1f + 0.5f /*地砖中心偏移*/;
                    // Availability is checked before spawning, because the spawn itself changes
                    // what the pool holds. False means this item counts as a fresh instantiation
                    // through InstantiateTileGo, and true means it counts as a reuse.
                    var itemCanLoad = _itemPoolComponent.CanSpawnTileItem();
                    TileItem tileItem = _itemPoolComponent.SpawnTileItem(InstantiateTileGo);
                    tileItem.transform.SetParent(_tileItemRoot);
                    tileItem.SetValue(gridXIndex, gridZIndex, posX, posZ);
                    _tileItems.Add(tileItem);
                    if (!itemCanLoad)
                    {
                        instanceCount++;
                    }
                    else
                    {
                        loadedCount++;
                    }

                    // Yields after 250 reuses. Once any instantiation has been counted, a pending
                    // reuse count forces a yield. Otherwise instantiations yield every 100.
                    // Example: with 300 reusable tiles, the frame ends at tile 250; the next 50
                    // are reuses; tile 301 is new, so loadedCount 50 forces a yield; new tiles
                    // then yield when instanceCount reaches 100.
                    if (loadedCount >= LoadTileItemCountEachFrame)
                    {
                        loadedCount = 0;
                        yield return null;
                    }
                    else
                    {
                        if (instanceCount > 0)
                        {
                            if (loadedCount > 0)
                            {
                                loadedCount = 0;
                                yield return null;
                            }
                            else if (instanceCount >= InstanceTileItemCountEachFrame)
                            {
                                instanceCount = 0;
                                yield return null;
                            }
                        }
                    }
                }
            }
        }

        // 判断点位是否可用的
        private IEnumerator LoadBlockItemsCor(int gridX, int gridZ)
        {
            // Clears earlier blocks first so the list and pool stay in step across reloads.
            yield return UnloadAllBlockItemsCor();
            // The root stays active while blocks are parented and placed, and is hidden at the
            // end. SetBlockActive is how the blocks are shown afterwards.
            _blockItemRoot.SetActive(true);
            // Example: (1,1) / 2 * 1 gives (0.5, 0.5), one block cell.
            var size = Vector2.one / PART_OF_EACH_BLOCK * FACTOR_OF_MARK_BLOCK;
            int loadedCount = 0;
            int instanceCount = 0;
            // 按照 50 像素物体形成的 方块
            int widthBlockCount = gridX * PART_OF_EACH_BLOCK;
            int heightBlockCount = gridZ * PART_OF_EACH_BLOCK;
            for (int gridZIndex = 0; gridZIndex < heightBlockCount; gridZIndex++)
            {
                // Block row i sits at (i + 0.5) / 2. Example: with gridZ 2 there are 4 rows,
                // centred at 0.25, 0.75, 1.25 and 1.75.
                float posZ = 1f / PART_OF_EACH_BLOCK * (gridZIndex + 0.5f) /*地砖中心偏移,地砖是50像素的两倍大小，所以刚好是中心点*/;
                for (int gridXIndex = 0; gridXIndex < widthBlockCount; gridXIndex++)
                {
                    // Skips only the four cells that are both in the first or last column and the
                    // first or last row. Example: a 3x2 grid gives 6x4 = 24 block cells, of which
                    // 20 are placed.
                    if ((gridXIndex == 0 || gridXIndex == (widthBlockCount - 1))
                        && (gridZIndex == 0 || gridZIndex == (heightBlockCount - 1))) // 去除四个角
                    {
                        continue;
                    }
                    float posX = 1f / PART_OF_EACH_BLOCK * (gridXIndex + 0.5f) /*地砖中心偏移*/;
                    var itemCanLoad = _itemPoolComponent.CanSpawnBlockItem();
                    BlockItem blockItem = _itemPoolComponent.SpawnBlockItem(InstantiateMarkBlockGo);
                    blockItem.transform.SetParent(_blockItemRoot);
                    blockItem.SetValue(gridXIndex, gridZIndex, posX, posZ);
                    _blockItems.Add(blockItem);
                    // Only newly instantiated blocks are scaled here. Reused blocks keep the scale
                    // they got when first created, and that size depends only on constants.
                    if (!itemCanLoad)
                    {
                        instanceCount++;
                        blockItem.SetScale(size);
                    }
                    else
                    {
                        loadedCount++;
                    }

                    // Same budget scheme as the tile loop, using the block limits.
                    if (loadedCount >= LoadBlockItemCountEachFrame)
                    {
                        loadedCount = 0;
                        yield return null;
                    }
                    else
                    {
                        if (instanceCount > 0)
                        {
                            if (loadedCount > 0)
                            {
                                loadedCount = 0;
                                yield return null;
                            }
                            else if (instanceCount >= InstanceBlockItemCountEachFrame)
                            {
                                instanceCount = 0;
                                yield return null;
                            }
                        }
                    }
                }
            }
            _blockItemRoot.SetActive(false);
        }


        // 不会销毁 TileItemRoot gameObject
        private IEnumerator UnloadAllTileItemsCor()
        {
            // Yields after every 150 returns. The list is cleared only after all items have gone
            // back to the pool. The final yield means this always takes at least one frame, even
            // when the list is empty.
            int unloadedCount = 0;
            foreach (var item in _tileItems)
            {
                _itemPoolComponent.UnSpawnTileItem(item);
                unloadedCount++;
                if (unloadedCount < UnloadTileItemCountEachFrame)
                {
                    continue;
                }
                else
                {
                    unloadedCount = 0;
                    yield return null;
                }
            }
            _tileItems.Clear();
            yield return null;
        }

        /// <summary>
        /// Same batching as the tile unload, using the block limit.
        /// </summary>
        private IEnumerator UnloadAllBlockItemsCor()
        {
            int unloadedCount = 0;
            foreach (var item in _blockItems)
            {
                _itemPoolComponent.UnSpawnBlockItem(item);
                unloadedCount++;
                if (unloadedCount < UnloadBlockItemCountEachFrame)
                {
                    continue;
                }
                else
                {
                    unloadedCount = 0;
                    yield return null;
                }
            }
            _blockItems.Clear();
            yield return null;
        }

        public sealed class TileItem : MonoBehaviour
        {
            /// <summary>
            /// Tiles sit at y = -0.15, below the marker blocks placed at y = 0.
            /// </summary>
            public void SetValue(int gridXIndex, int gridYIndex, float posX, float posZ)
            {
                this.gameObject.name = string.Format("Block_{0}_{1}", gridXIndex, gridYIndex);
                transform.position = new Vector3(posX, Constant.Y_GROUND_BLOCK, posZ);
            }
        }

        public sealed class BlockItem : MonoBehaviour
        {
            private float _posX;
            private float _posZ;

            /// <summary>
            /// Built from the stored values, so it reports where SetValue placed the block
            /// regardless of later transform changes.
            /// </summary>
            public Vector3 Position { get { return new Vector3(_posX, 0, _posZ); } }

            public void SetValue(int x, int z, float posX,float posZ)
            {
                _posX = posX;
                _posZ = posZ;
                this.gameObject.name = string.Format("Block_{0}_{1}", x, z);
                transform.position = new Vector3(posX, 0, posZ);
            }
            public void SetScale(Vector2 scale)
            {
                // Plane scale maps x to X and y to Z. The transform's Y scale is not passed here.
                transform.SetLocalScale(x: scale.x, z: scale.y);
            }
        }

        /// <summary>
        /// Factory the pool calls when it has no free tile. The new object is already parented
        /// under the tile root.
        /// </summary>
        private GameObject InstantiateTileGo()
        {
            return Instantiate(_loadedComponent.GroundBlockPrefab, _tileItemRoot);
        }

        private GameObject InstantiateMarkBlockGo()
        {
            return Instantiate(_loadedComponent.MarkBlockPrefab, _blockItemRoot);
        }

        /// <summary>
        /// 生成电子围栏
        /// </summary>
        private Transform GenerateElectricFence()
        {
            // A plane primitive given the fence material. It starts at a tenth of its size at the
            // component's origin until ShowElectricFence sizes and places it.
            var electricGo = GameObject.CreatePrimitive(PrimitiveType.Plane);
            electricGo.transform.name = ELECTRIC_FENCE_NAME;
            electricGo.SetParent(transform, false);
            electricGo.transform.localScale = Vector3.one * 0.1f;
            electricGo.transform.localPosition = Vector3.zero;
            electricGo.GetComponent<MeshRenderer>().sharedMaterial = _loadedComponent.ElectricFenceMaterial;
            return electricGo.transform;
        }

        /// <summary>
        /// 基站杆控制
        /// </summary>
        private void ShowBaseStationPoles()
        {
            // Each pole is instantiated, labelled and given a trigger range only when its field is
            // still null. Later calls just reposition the existing poles.
            _poleItemRoot.SetActive(true);
            if (_poleA0 == null)
            {
                var go = Instantiate(_loadedComponent.BaseStationPolePrefab, _poleItemRoot);
                _poleA0 = go.transform;
                var textMesh = _poleA0.GetComponentInChildren<TextMesh>();
                textMesh.text = "A0";
                // The label gets a LookAtCameraComponent through GetComponentSafely. The return
                // value is not kept.
                textMesh.GetComponentSafely<SyriLia.Common.LookAtCameraComponent>();
                _poleA0TriggerObj = _poleA0.GetComponentInChildren<TriggerObj>();
                _poleA0TriggerObj.SetRange(0.5f);
            }
            // All four triggers are turned off first. Each is then switched back on right after
            // its pole is moved, so no trigger is enabled at an old position during repositioning.
            _poleA0TriggerObj.SetEnable(false);
            if (_poleA1 == null)
            {
                var go = Instantiate(_loadedComponent.BaseStationPolePrefab, _poleItemRoot);
                _poleA1 = go.transform;
                var textMesh = _poleA1.GetComponentInChildren<TextMesh>();
                textMesh.text = "A1";
                textMesh.GetComponentSafely<SyriLia.Common.LookAtCameraComponent>();
                _poleA1TriggerObj = _poleA1.GetComponentInChildren<TriggerObj>();
                _poleA1TriggerObj.SetRange(0.5f);
            }
            _poleA1TriggerObj.SetEnable(false);
            if (_poleA2 == null)
            {
                var go = Instantiate(_loadedComponent.BaseStationPolePrefab, _poleItemRoot);
                _poleA2 = go.transform;
                var textMesh = _poleA2.GetComponentInChildren<TextMesh>();
                textMesh.text = "A2";
                textMesh.GetComponentSafely<SyriLia.Common.LookAtCameraComponent>();
                _poleA2TriggerObj = _poleA2.GetComponentInChildren<TriggerObj>();
                _poleA2TriggerObj.SetRange(0.5f);
            }
            _poleA2TriggerObj.SetEnable(false);
            if (_poleA3 == null)
            {
                var go = Instantiate(_loadedComponent.BaseStationPolePrefab, _poleItemRoot);
                _poleA3 = go.transform;
                var textMesh = _poleA3.GetComponentInChildren<TextMesh>();
                textMesh.text = "A3";
                textMesh.GetComponentSafely<SyriLia.Common.LookAtCameraComponent>();
                _poleA3TriggerObj = _poleA3.GetComponentInChildren<TriggerObj>();
                _poleA3TriggerObj.SetRange(0.5f);
            }
            _poleA3TriggerObj.SetEnable(false);
            // Poles go to the tile area's corners: (0,0), (0,gridZ), (gridX,gridZ) and (gridX,0).
            // They use _gridX and _gridZ, which LoadItemsCor assigns just before calling this.
            _poleA0.position = new Vector3(0,0.7f, 0);
            _poleA0TriggerObj.SetEnable(true);
            _poleA1.position = new Vector3(0,0.7f,_gridZ);
            _poleA1TriggerObj.SetEnable(true);
            _poleA2.position = new Vector3(_gridX, 0.7f,_gridZ);
            _poleA2TriggerObj.SetEnable(true);
            _poleA3.position = new Vector3(_gridX, 0.7f, 0);
            _poleA3TriggerObj.SetEnable(true);
        }

        public void InitComponent()
        {
            _itemPoolComponent = GameEntry.ItemPoolComponent;
            _loadedComponent = GameEntry.LoadedComponent;
            // The roots are parented to this component's transform, so they move with it.
            _tileItemRoot = new GameObject(TILE_ITEM_ROOT_NAME).transform;
            _tileItemRoot.SetParent(transform);
            _blockItemRoot = new GameObject(BLOCK_ITEM_ROOT_NAME).transform;
            _blockItemRoot.SetParent(transform);
            _tileItems = new List<TileItem>();
            _blockItems = new List<BlockItem>();
            _poleItemRoot = new GameObject(POLE_ROOT_NAME).transform;
            _poleItemRoot.SetParent(transform);
        }

        public void ShowElectricFence(int minX, int maxX, int minY, int maxY)
        {
            if(_electricFenceTransform == null)
            {
                _electricFenceTransform = GenerateElectricFence();
            }
            // Inputs are scaled by 0.01, the scale by a further 0.1 because the plane is 10 units
            // wide, and the fence is centred on the midpoint. Example: minX 0
            // and maxX 500 give local scale X 0.5 and world X 2.5. The scale is set in local space
            // but the position in world space.
            float scaleX = (maxX - minX) * 0.01f * 0.1f;
            float scaleY = (maxY - minY) * 0.01f * 0.1f;
            float posX = (maxX + minX) * 0.01f * 0.5f;
            float posY = (maxY + minY) * 0.01f * 0.5f;
            _electricFenceTransform.SetActive(true);
            _electricFenceTransform.SetLocalScaleX(scaleX);
            _electricFenceTransform.SetLocalScaleZ(scaleY);
            _electricFenceTransform.SetPositionX(posX);
            _electricFenceTransform.SetPositionZ(posY);
        }

        public void HideElectricFence()
        {
            // Creates the fence if it was never made, so hiding always leaves an inactive fence
            // object behind.
            if (_electricFenceTransform == null)
            {
                _electricFenceTransform = GenerateElectricFence();
            }
            _electricFenceTransform.SetActive(false);
        }

        public Vector3? GetValidPosition(int index)
        {
            // Returns null when the index is at or past the end of the block list. Indices follow
            // the load order without the four skipped corners.
            if(_blockItems.Count <= index) return null;
            return _blockItems[index].transform.position;
        }

        public void SetGround(int envID)
        {
            var newGround = _loadedComponent.GetGround(envID);
            // Overwrites the tile prefab's shared material in place by copying the environment
            // material's properties into it. Every tile renderer using that material changes at
            // once, without touching each tile.
            var material = _loadedComponent.GroundBlockPrefab.GetComponent<MeshRenderer>().sharedMaterial;
            if (material != null)
            {
                material.CopyPropertiesFromMaterial(newGround);
            }
        }

        public void SetBlockActive(bool isActive)
        {
            _blockItemRoot.SetActive(isActive);
        }

        public void SetShowTrigger(bool showTrigger)
        {
            if(_poleA0TriggerObj != null)
            {
                _poleA0TriggerObj.SetShowMeshRender(showTrigger);
            }
            if (_poleA1TriggerObj != null)
            {
                _poleA1TriggerObj.SetShowMeshRender(showTrigger);
            }
            if (_poleA2TriggerObj != null)
            {
                _poleA2TriggerObj.SetShowMeshRender(showTrigger);
            }
            if (_poleA3TriggerObj != null)
            {
                _poleA3TriggerObj.SetShowMeshRender(showTrigger);
            }
        }

        /// <summary>
        /// Tiles load fully before blocks. When loadBlockItems is false, any blocks from an earlier
        /// load stay as they were. The grid size is recorded only after loading finishes, so GridX
        /// and GridZ report the previous size until then.
        /// </summary>
        public IEnumerator LoadItemsCor(int gridX, int gridZ, bool loadBlockItems=true)
        {
            yield return LoadTileItemsCor(gridX, gridZ);
            if(loadBlockItems)
                yield return LoadBlockItemsCor(gridX, gridZ);
            _gridX = gridX;
            _gridZ = gridZ;
            ShowBaseStationPoles();
        }

        /// <summary>
        /// Tiles and blocks return to the pool. The fence and poles are only hidden, and the pole
        /// triggers disabled, so a later load reuses them.
        /// </summary>
        public IEnumerator UnloadGroundCor()
        {
            yield return UnloadAllTileItemsCor();
            yield return UnloadAllBlockItemsCor();
            HideElectricFence();
            _poleItemRoot.SetActive(false);
            if (_poleA0TriggerObj != null)
            {
                _poleA0TriggerObj.SetEnable(false);
            }
            if (_poleA1TriggerObj != null)
            {
                _poleA1TriggerObj.SetEnable(false);
            }
            if (_poleA2TriggerObj != null)
            {
                _poleA2TriggerObj.SetEnable(false);
            }
            if (_poleA3TriggerObj != null)
            {
                _poleA3TriggerObj.SetEnable(false);
            }
        }
    }
}
