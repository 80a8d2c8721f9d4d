/*
 * Builds invisible, clickable sphere colliders as marker points for special shapes, groups them by
 * shape ID and places them from each shape's geometry. InitComponent must run first, because every
 * later call reads the references, group node, dictionary and shared mesh that it creates.
 * LoadAllPointItemsCor runs LoadPointItemsCor once per tuple, in array order. Each load spawns
 * pooled items under a new root, records them in _shapePointInfoDic and positions them through the
 * caller's point mapping. TransformShapePoints moves a loaded shape's items again, and
 * UnloadPointItems returns them to the pool and destroys the root.
 */
using GameFramework;
using SyriLia;
using SyriLia.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using SolraDor.Design;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class SpecificShapePointItemComponent : GameFrameworkComponent
    {
        /// <summary>
        /// LOAD_COUNT_PRE_FRAME is the number of counted spawns after which LoadPointItemsCor
        /// yields a frame.
        /// </summary>
        public const int LOAD_COUNT_PRE_FRAME = 250, INSTANCE_COUNT_PRE_FRAME = 100;
        public const string GROUP_NODE_NAME = "SpecificShapePointGroup";
        
        public sealed class SpecificShapePointItem : MonoBehaviour { }

        /// <summary>
        /// Record kept per loaded shape: the root that parents its items, the items, and the IsShow
        /// value the shape had at load time.
        /// </summary>
        public class ShapePointInfo
        {
            public Transform ShapePointRoot { get; set; }
            
            public List<SpecificShapePointItem> SpecificShapePointItems { get; set; }

            public bool ShapeIsActive { get; set; } = true;
        }

        #region Fields

        private LoadedComponent _loadedComponent;
        private ItemPoolComponent _itemPoolComponent;
        private Transform _groupTransform;
        /// <summary>
        /// Keyed by shape ID, with one entry per loaded shape until UnloadPointItems removes it; it
        /// stays null until InitComponent runs.
        /// </summary>
        private Dictionary<int, ShapePointInfo> _shapePointInfoDic;
        /// <summary>
        /// One mesh, built in InitComponent, is shared through sharedMesh by every item that
        /// InstantiateGo builds.
        /// </summary>
        private SphereShapeMesh _sphereShapeMesh;

        #endregion
        
        #region 私有方法
        
        /// <summary>
        /// Factory handed to the pool for building new items; it reads _sphereShapeMesh and
        /// _loadedComponent, so calling it before InitComponent throws a NullReferenceException.
        /// </summary>
        private GameObject InstantiateGo()
        {
            GameObject go = new GameObject("SpecificShapePoint");

            MeshFilter meshFilter = go.AddComponent<MeshFilter>();
            meshFilter.sharedMesh = _sphereShapeMesh.ShapeMesh;

            MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = _loadedComponent.ShapePointMaterial; 

            SphereCollider sphereCollider = go.AddComponent<SphereCollider>();
            // With the 0.5 local scale set below, this radius 0.5 gives a world radius of 0.25
            // under an unscaled parent.
            sphereCollider.radius = 0.5f;
            
            go.layer = Constant.Layer.SpecificShapePointLayerID;

            go.SetParent(transform, false);
            go.LocalIdentity();
            
            // The renderer is off, so the point stays invisible while its collider on the layer
            // above can still be hit by raycasts.
            go.GetComponent<MeshRenderer>().enabled = false;

            go.transform.localScale = Vector3.one * 0.5f;

            return go;
        }

        /// <summary>
        /// Handles only the CircleRing type when the object is a CircleRingShape; any other case
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private static void TransformPoint(BaseSpecificShape specificShape, List<SpecificShapePointItem> shapePointItems, Func<Vector3, Vector3> transformPointFunc)
        {
            if (specificShape.SpecificShapeType == SpecificShapeType.CircleRing)
            {
                CircleRingShape circleRingShape = specificShape as CircleRingShape;
                if (circleRingShape != null)
                {
                    // circleRingShape has the static type CircleRingShape, so this call resolves
                    // to the ring overload and does not recurse.
                    TransformPoint(circleRingShape, shapePointItems, transformPointFunc);
                    return;
                }
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Places only the first item, at half the ring's height passed through transformPointFunc;
        /// for Height 2 the function receives (0, 1, 0). An empty list throws from the indexer.
        /// </summary>
        private static void TransformPoint(CircleRingShape circleRingShape, List<SpecificShapePointItem> shapePointItems, Func<Vector3, Vector3> transformPointFunc)
        {
            Vector3 deltaYVec3 = new Vector3(0, circleRingShape.Height * 0.5f, 0);

            shapePointItems[0].transform.position = transformPointFunc(deltaYVec3);
        }

        #endregion

        public void InitComponent()
        {
            _loadedComponent = GameEntry.LoadedComponent;
            _itemPoolComponent = GameEntry.ItemPoolComponent;
            _groupTransform = new GameObject(GROUP_NODE_NAME).transform;
            _groupTransform.SetParent(transform);
            _shapePointInfoDic = new Dictionary<int, ShapePointInfo>();
            _sphereShapeMesh = new SphereShapeMesh(0.5f, 6, 4);
        }

        /// <summary>
        /// Each nested enumerator is yielded, so a Unity coroutine finishes one shape before it
        /// starts the next.
        /// </summary>
        public IEnumerator LoadAllPointItemsCor((int, BaseSpecificShape, Func<Vector3, Vector3>)[] tuples)
        {
            foreach ((int shapeID, BaseSpecificShape shape, Func<Vector3, Vector3>) item in tuples)
            {
                int shapeID = item.Item1;
                BaseSpecificShape shape = item.Item2;
                Func<Vector3, Vector3> transformPointFunc = item.Item3;
                yield return LoadPointItemsCor(shapeID, shape, transformPointFunc);
            }
        }

        public IEnumerator LoadPointItemsCor(int shapeID, BaseSpecificShape specificShape, Func<Vector3, Vector3> transformPointFunc)
        {
            Transform pointRoot = new GameObject($"ShapePoint_{shapeID}").transform;
            pointRoot.SetParent(_groupTransform);

            List<SpecificShapePointItem> shapePointItems = new List<SpecificShapePointItem>();

            int instanceCount = 0;
            for (int i = 0; i < 1; i++)
            {
                // This is checked before the spawn, and only spawns made while it returned false
                // add to instanceCount.
                bool canSpawn = _itemPoolComponent.CanSpawnSpecificShapePointItem();
                SpecificShapePointItem shapePointItem = _itemPoolComponent.SpawnSpecificShapePointItem(InstantiateGo);
                shapePointItem.transform.SetParent(pointRoot);

                shapePointItems.Add(shapePointItem);

                if (!canSpawn)
                {
                    instanceCount++;
                }
                if (instanceCount >= LOAD_COUNT_PRE_FRAME)
                {
                    instanceCount = 0;
                    yield return null;
                }
            }

            // The indexer overwrites an existing entry, so loading a shapeID twice leaves the
            // earlier root and items out of reach of UnloadPointItems.
            _shapePointInfoDic[shapeID] = new ShapePointInfo()
            {
                ShapePointRoot = pointRoot,
                SpecificShapePointItems = shapePointItems,
                ShapeIsActive = specificShape.IsShow,
            };

            // 特殊形状点隐藏
            pointRoot.SetActive(specificShape.IsShow);

            // This runs after the entry is stored, so if it throws for an unsupported shape, the
            // root and items stay registered.
            TransformPoint(specificShape, shapePointItems, transformPointFunc);
            yield return null;
        }

        /// <summary>
        /// An unknown ID throws KeyNotFoundException, and any IDs earlier in the array have already
        /// been unloaded by then.
        /// </summary>
        public void UnloadPointItems(params int[] shapeIDs)
        {
            foreach (int shapeID in shapeIDs)
            {
                ShapePointInfo shapePointInfo = _shapePointInfoDic[shapeID];
                foreach (SpecificShapePointItem shapePointItem in shapePointInfo.SpecificShapePointItems)
                {
                    // Items go back to the pool before their parent root is destroyed, because
                    // Unity destroys children along with their parent.
                    _itemPoolComponent.UnSpawnSpecificShapePointItem(shapePointItem);
                }
                shapePointInfo.ShapePointRoot.DestroyGoSafely();
                _shapePointInfoDic.Remove(shapeID);
            }
        }

        /// <summary>
        /// The shapeID must already be loaded and the shape must be a type that TransformPoint
        /// handles; otherwise an exception is thrown.
        /// </summary>
        public void TransformShapePoints(int shapeID, BaseSpecificShape shape, Func<Vector3, Vector3> transformPointFunc)
        {
            List<SpecificShapePointItem> shapePointItems = _shapePointInfoDic[shapeID].SpecificShapePointItems;
            TransformPoint(shape, shapePointItems, transformPointFunc);
        }

    }
}
