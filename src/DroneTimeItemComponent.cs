/*
 * Keeps a map from drone ID to a pooled marker object, placed under one root transform, and lets
 * callers load, update and unload markers by ID. InitComponent must run before any other call,
 * because it fetches the pool and prefab components and creates the root, the map and the one
 * sphere mesh shared by all markers. The load coroutines spawn a marker, fill a DroneTimeItemData
 * for it and register it in the map, and the batch version yields between frames. The runtime
 * setters look the ID up and do nothing when it is missing. Unloading hands items back to the pool
 * and removes them from the map.
 */
using System.Collections;
using System.Collections.Generic;
using GameFramework.ObjectPool;
using SyriLia.Common;
using UnityEngine;

namespace SolraDor
{
    public class DroneTimeItemComponent : UnityGameFramework.Runtime.GameFrameworkComponent
    {
        public const string DRONE_TIME_ITEM_ROOT_NAME = "DroneTimeItemRoot";

        /// <summary>
        /// Batch loading yields once this many markers in a row were spawned while the pool
        /// reported a free item.
        /// </summary>
        public const int LoadDroneTimeItemCountEachFrame = 100;

        /// <summary>
        /// Batch loading yields once this many markers were created from the prefab, which costs
        /// more than reusing one from the pool.
        /// </summary>
        public const int InstanceDroneTimeItemCountEachFrame = 20;

        /// <summary>
        /// UnloadAllDroneTimeItemsCor yields after returning this many markers to the pool.
        /// </summary>
        public const int UnloadDroneTimeItemCountEachFrame = 100;

        private ItemPoolComponent _itemPoolComponent;

        private LoadedComponent _loadedComponent;

        private Transform _droneTimeItemRoot;

        private Dictionary<int, DroneTimeItem> _droneTimeItemDic;

        private SyriLia.SphereShapeMesh _sphereShapeMesh;

        /// <summary>
        /// Factory handed to the pool's spawn call so it can build a new marker from the loaded
        /// prefab.
        /// </summary>
        private GameObject InstantiateTileGo()
        {
            return Instantiate(_loadedComponent.DroneTimePrefab);
        }

        public void InitComponent()
        {
            _itemPoolComponent = GameEntry.ItemPoolComponent;

            _loadedComponent = GameEntry.LoadedComponent;

            _droneTimeItemRoot = new GameObject(DRONE_TIME_ITEM_ROOT_NAME).transform;

            _droneTimeItemRoot.SetParent(transform);

            _droneTimeItemDic = new Dictionary<int, DroneTimeItem>();

            // Built once and assigned as sharedMesh to every marker, so all markers use this one
            // mesh.
            _sphereShapeMesh = new SyriLia.SphereShapeMesh(0.5f, 12, 8);
        }

        public void SetRunTimeEntityValues(int droneID, Vector3 entityPos, Color32 entityColor, bool triggerEnable)
        {
            if (_droneTimeItemDic.TryGetValue(droneID, out DroneTimeItem droneTimeItem))
            {
                droneTimeItem.SetValue(entityPos, entityColor, triggerEnable);
            }
        }

        /// <summary>
        /// Returns Vector3.zero for an unknown ID, which cannot be told apart from a marker at the
        /// origin.
        /// </summary>
        public Vector3 GetRuntimePos(int droneID)
        {
            if (_droneTimeItemDic.TryGetValue(droneID, out DroneTimeItem droneTimeItem))
            {
                return droneTimeItem.EntityPos;
            }

            return Vector3.zero;
        }

        public void SetDroneNumber(int droneID, int newNumber)
        {
            if (_droneTimeItemDic.TryGetValue(droneID, out DroneTimeItem droneTimeItem))
            {
                droneTimeItem.SetDroneNumber(newNumber);
            }
        }

        /// <summary>
        /// 是否显示数量
        /// </summary>
        /// <param name="droneID"></param>
        /// <param name="showNum"></param>
        public void SetShowNum(int droneID, bool showNum)
        {
            if (_droneTimeItemDic.TryGetValue(droneID, out DroneTimeItem droneTimeItem))
            {
                droneTimeItem.SetShowNum(showNum);
            }
        }

        /// <summary>
        /// 是否显示范围
        /// </summary>
        public void SetShowTrigger(int droneID, bool showTrigger)
        {
            if (_droneTimeItemDic.TryGetValue(droneID, out DroneTimeItem droneTimeItem))
            {
                droneTimeItem.SetShowTrigger(showTrigger);
            }
        }

        /// <summary>
        /// Every marker starts black at the design's original position. A droneID already in the
        /// map has its entry replaced by the new item.
        /// </summary>
        public IEnumerator LoadDroneTimeItemCor(int droneID, SolraDor.Design.DroneData droneData, bool showTrigger,
            bool showNum)
        {
            DroneTimeItemData droneTimeItemData = new DroneTimeItemData
            {
                DroneID = droneID,
                DroneNumber = droneData.droneNumber,
                Color32 = Color.black,
                ShowNum = showNum,
                ShowTrigger = showTrigger,
                EntityPos = droneData.originalPos,
            };

            var droneTimeItem = _itemPoolComponent.SpawnDroneTimeItem(InstantiateTileGo);
            droneTimeItem.transform.SetParent(_droneTimeItemRoot);
            droneTimeItem.SetDroneTimeItemData(droneTimeItemData, _sphereShapeMesh.ShapeMesh);
            _droneTimeItemDic[droneID] = droneTimeItem;
            // Yields once, so a caller chaining many of these spreads them one per frame.
            yield return null;
        }

        public IEnumerator LoadDroneTimeItemsCor((int droneID, Design.DroneData droneData, bool showTrigger)[] droneTimeTuples)
        {
            int loadedCount = 0;
            int instanceCount = 0;
            // For example, with 150 pooled items and a large array, the counter reaches 100 and
            // yields after the 100th marker. With an empty pool, it yields after every 20
            // instantiated markers.
            foreach (var (droneID, droneData, showTrigger) in droneTimeTuples)
            {
                // The tuple's flag fills ShowNum, and ShowTrigger keeps its default of false.
                DroneTimeItemData droneTimeItemData = new DroneTimeItemData
                {
                    DroneID = droneID,
                    DroneNumber = droneData.droneNumber,
                    Color32 = Color.black,
                    ShowNum = showTrigger,
                    EntityPos = droneData.originalPos,
                };

                // Queried before SpawnDroneTimeItem, so it describes the pool as it was before
                // this spawn.
                var isInPool = _itemPoolComponent.CanSpawnDroneTimeItem();
                var droneTimeItem = _itemPoolComponent.SpawnDroneTimeItem(InstantiateTileGo);
                droneTimeItem.transform.SetParent(_droneTimeItemRoot);
                droneTimeItem.SetDroneTimeItemData(droneTimeItemData, _sphereShapeMesh.ShapeMesh);
                _droneTimeItemDic[droneID] = droneTimeItem;
                if (isInPool)
                {
                    loadedCount++;
                }
                else
                {
                    instanceCount++;
                }

                if (loadedCount >= LoadDroneTimeItemCountEachFrame)
                {
                    loadedCount = 0;
                    yield return null;
                }
                else if (loadedCount > 0 && instanceCount > 0)
                {
                    loadedCount = 0;
                    yield return null;
                }
                else if (instanceCount >= InstanceDroneTimeItemCountEachFrame)
                {
                    instanceCount = 0;
                    yield return null;
                }
            }

            // Final yield, so the coroutine always spans at least one frame, even for an empty
            // array.
            yield return null;
        }

        public IEnumerator UnloadDroneTimeItemCor(int droneID)
        {
            // Remove with an out value takes the entry and the item in one lookup. An unknown ID
            // skips the unspawn.
            if (_droneTimeItemDic.Remove(droneID, out var droneTimeItem))
            {
                _itemPoolComponent.UnSpawnDroneTimeItem(droneTimeItem);
            }

            yield return null;
        }

        public IEnumerator UnloadAllDroneTimeItemsCor()
        {
            int unloadedCount = 0;
            // The map is left unchanged while its Values are being enumerated, because changing a
            // Dictionary during enumeration throws. It is cleared only after the loop.
            foreach (var droneTimeItem in _droneTimeItemDic.Values)
            {
                _itemPoolComponent.UnSpawnDroneTimeItem(droneTimeItem);
                unloadedCount++;
                if (unloadedCount >= UnloadDroneTimeItemCountEachFrame)
                {
                    unloadedCount = 0;
                    yield return null;
                }
            }

            _droneTimeItemDic.Clear();

            yield return null;
        }

        /// <summary>
        /// Pooled marker view. It keeps a reference to its DroneTimeItemData, so each setter
        /// updates both the data and the visible object.
        /// </summary>
        public sealed class DroneTimeItem : ItemObject
        {
            private TextMesh _textMesh;

            private Material _material;

            private TriggerObj _triggerObj;

            private DroneTimeItemData _droneTimeItemData;

            public Vector3 EntityPos => _droneTimeItemData.EntityPos;
            
            private void Awake()
            {
                // Renderer.material returns this renderer's own material instance, so colour
                // changes affect only this marker.
                _material = transform.GetComponent<MeshRenderer>().material;
                _textMesh = transform.GetComponentInChildren<TextMesh>();
                _textMesh.transform.GetComponentSafely<LookAtCameraComponent>();
                // The text starts active, and SetDroneTimeItemData then shows or hides it from
                // ShowNum.
                _textMesh.SetActive(true);
            }

            public void SetDroneTimeItemData(DroneTimeItemData droneTimeItemData, Mesh mesh)
            {
                _droneTimeItemData = droneTimeItemData;
                transform.position = droneTimeItemData.EntityPos;
                var number = droneTimeItemData.DroneNumber;
                _textMesh.text = number.ToString();
                _textMesh.SetActive(droneTimeItemData.ShowNum);
                _material.color = droneTimeItemData.Color32;
                // Looked up again each time data is set. The range scales the constant by 0.01, so
                // a TriggerRange of 150 gives 1.5.
                _triggerObj = transform.GetComponentInChildren<TriggerObj>();
                _triggerObj.SetNumber(number);
                _triggerObj.SetRange(GameEntry.ConstantComponent.TriggerRange*0.01F);
                // The trigger stays disabled until SetValue passes triggerEnable.
                _triggerObj.SetEnable(false);
                _triggerObj.SetShowMeshRender(droneTimeItemData.ShowTrigger);
                GetComponent<MeshFilter>().sharedMesh = mesh;
            }

            /// <summary>
            /// 设置飞机编号
            /// </summary>
            public void SetDroneNumber(int newNumber)
            {
                _droneTimeItemData.DroneNumber = newNumber;
                _textMesh.text = newNumber.ToString();
                _triggerObj.SetNumber(newNumber);
            }

            /// <summary>
            /// Position and colour are written to the data and to the transform and material
            /// together, so EntityPos matches what is drawn.
            /// </summary>
            public void SetValue(Vector3 position, Color32 color32, bool triggerEnable)
            {
                _triggerObj.SetEnable(triggerEnable);
                _droneTimeItemData.EntityPos = position;
                _droneTimeItemData.Color32 = color32;
                transform.position = position;
                _material.color = color32;
            }

            public void SetShowNum(bool value)
            {
                _droneTimeItemData.ShowNum = value;
                _textMesh.SetActive(value);
            }

            /// <summary>
            /// Only switches the trigger's mesh renderer, which is separate from the enable state
            /// set in SetValue.
            /// </summary>
            public void SetShowTrigger(bool showTrigger)
            {
                _droneTimeItemData.ShowTrigger = showTrigger;
                _triggerObj.SetShowMeshRender(showTrigger);
            }
        }

        /// <summary>
        /// Mutable holder for one marker's state. The instance built by a load coroutine stays
        /// referenced by its DroneTimeItem and is changed by that marker's setters.
        /// </summary>
        public sealed class DroneTimeItemData
        {
            private Vector3 _entityPos;

            private int _droneID;

            private int _droneNumber;

            private Color32 _color32;

            private bool _showNum;

            private bool _showTrigger;

            public Vector3 EntityPos
            {
                get => _entityPos;
                set => _entityPos = value;
            }

            public int DroneID
            {
                get => _droneID;
                set => _droneID = value;
            }

            public int DroneNumber
            {
                get => _droneNumber;
                set => _droneNumber = value;
            }

            public Color32 Color32
            {
                get => _color32;
                set => _color32 = value;
            }

            public bool ShowNum
            {
                get => _showNum;
                set => _showNum = value;
            }

            public bool ShowTrigger
            {
                get => _showTrigger;
                set => _showTrigger = value;
            }
        }
    }
}
