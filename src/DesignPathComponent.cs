/*
 * Keeps one scene object tree per drone ID, holding a line renderer and a label node. ShowPath
 * creates that tree on first use, then clears and refills it from a pooled PathData, which is
 * released back to the reference pool afterwards. Label objects are taken from and returned to the
 * item pool, and every removal path returns them before the tree is destroyed. InitComponent must
 * run before any other public method, because the dictionary and the line material are only
 * created there.
 */
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Resource;
using SyriLia.Common;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class DesignPathComponent : GameFrameworkComponent
    {
        public const float LINE_WIDTH = 0.05f;
        public const float MIN_LABEL_LENGTH = 0.1f;


        /// <summary>
        /// Groups the objects drawn for one drone. The line renderer and the label node are
        /// children of rootNode, so deactivating the root hides both whatever the label node's own
        /// state is.
        /// </summary>
        public class NodeData
        {
            public Transform rootNode;
            public LineRenderer lineRenderer;
            public Transform labelNode;
            public readonly List<LabelItem> labelItems = new List<LabelItem>();

            public void Destroy(float t = 0)
            {
                lineRenderer.DestroyGoSafely(t);
                labelNode.DestroyGoSafely(t);
                rootNode.DestroyGoSafely(t);
            }
        }

        public class PathData : IReference
        {
            public readonly List<Vector3> points = new List<Vector3>();
            /// <summary>
            /// Each entry pairs a world position with a length. ShowPathOnly prints the length as
            /// the label text and skips lengths below MIN_LABEL_LENGTH.
            /// </summary>
            public readonly List<System.Tuple<Vector3, float>> labels = new List<System.Tuple<Vector3, float>>();

            public void Clear()
            {
                points.Clear();
                labels.Clear();
            }
        }

        public sealed class LabelItem : MonoBehaviour
        {
            private TextMesh _textMesh;

            private void Awake()
            {
                // Needs a TextMesh on the same GameObject. The camera-facing component is added
                // once per instance, so pooled items keep it when they are reused.
                _textMesh = GetComponent<TextMesh>();
                gameObject.AddComponent<LookAtCameraComponent>();
            }

            public void SetValue(Vector3 pos, string labelTxt)
            {
                transform.position = pos;
                _textMesh.text = labelTxt;
            }
        }

        private LoadedComponent _loadedComponent;
        private ItemPoolComponent _itemPoolComponent;
        private Material _lineMaterial;
        private Color _pathColor;
        /// <summary>
        /// Keyed by drone ID with one NodeData per drone. Entries are added by ShowPath and removed
        /// by RemovePath or RemoveAllPaths.
        /// </summary>
        private Dictionary<int, NodeData> _nodeDic;

        #region Private

        /// <summary>
        /// Redraws a node from scratch, so nothing from the previous path is kept. Old labels go
        /// back to the pool before new ones are spawned.
        /// </summary>
        private void ShowPathOnly(NodeData nodeData, PathData pathData)
        {
            var lineRenderer = nodeData.lineRenderer;
            lineRenderer.positionCount = 0;
            lineRenderer.SetPositions(System.Array.Empty<Vector3>());

            var labelItems = nodeData.labelItems;
            labelItems.ForEach(_itemPoolComponent.UnSpawnLabelItem);
            labelItems.Clear();

            SimplifyLines(pathData.points.ToArray(), lineRenderer);

            // A label of length 0.05 is skipped, while a label of length 0.1 or more gets a pooled
            // item.
            foreach (var (pos, len) in pathData.labels)
            {
                if (len < MIN_LABEL_LENGTH)
                    continue;

                var labelPrefab = _loadedComponent.PathLabelPrefab;
                // The pool is given a factory that instantiates the prefab under this component.
                // The item is then reparented so the label node's active state controls it.
                var item = _itemPoolComponent.SpawnLabelItem(() => Instantiate(labelPrefab, transform));
                item.transform.SetParent(nodeData.labelNode);
                item.SetValue(pos, GameUtility.GetString(len));

                labelItems.Add(item);
            }

            // Hands pathData back to GameFramework's reference pool, which clears its lists.
            // Callers must not use that PathData after ShowPath returns.
            ReferencePool.Release(pathData);
        }

        /// <summary>
        /// Paths with fewer than five points are drawn as given. Longer ones are reduced by
        /// LineRenderer.Simplify with a 0.01 tolerance.
        /// </summary>
        private static void SimplifyLines(Vector3[] points, LineRenderer lineRenderer)
        {
            lineRenderer.positionCount = points.Length;
            lineRenderer.SetPositions(points);

            if (points.Length < 5)
                return;

            lineRenderer.Simplify(0.01F);
        }

        private NodeData GenerateNodeData(int droneID)
        {
            var nodeData = new NodeData();

            var rootNode = new GameObject($"Path_{droneID}").transform;
            rootNode.SetParent(transform);
            nodeData.rootNode = rootNode;

            var lineRenderer = new GameObject("LineRenderer").GetComponentSafely<LineRenderer>();
            lineRenderer.transform.SetParent(rootNode.transform);
            lineRenderer.startWidth = LINE_WIDTH;
            lineRenderer.endWidth = LINE_WIDTH;
            // All routes share a single material, and colour is set per renderer through its start
            // and end colours.
            lineRenderer.sharedMaterial = _lineMaterial;
            lineRenderer.generateLightingData = true;
            lineRenderer.startColor = _pathColor;
            lineRenderer.endColor = _pathColor;
            nodeData.lineRenderer = lineRenderer;

            var labelNode = new GameObject("LabelNode").transform;
            labelNode.SetParent(rootNode);
            nodeData.labelNode = labelNode;

            return nodeData;
        }

        #endregion

        #region Public

        public void InitComponent()
        {
            _loadedComponent = GameEntry.LoadedComponent;
            _itemPoolComponent = GameEntry.ItemPoolComponent;
            _lineMaterial = MaterialUtility.GenerateColorMaterial();
            _nodeDic = new Dictionary<int, NodeData>();
        }

        public void SetPathColor(Color color)
        {
            // The colour is stored so that nodes created later by GenerateNodeData also get it,
            // and it is applied to existing lines as well.
            _pathColor = color;
            _nodeDic.Values.ForEach(nodeData =>
            {
                nodeData.lineRenderer.startColor = color;
                nodeData.lineRenderer.endColor = color;
            });
        }

        /// <summary>
        /// 显示航线
        /// </summary>
        public void ShowPath(int droneID, PathData pathData, bool showLabel, bool showPath)
        {
            if (!_nodeDic.TryGetValue(droneID, out var nodeData))
            {
                nodeData = GenerateNodeData(droneID);
                _nodeDic[droneID] = nodeData;
            }

            ShowPathOnly(nodeData, pathData);
            // The label node is toggled before the root. Hiding the root still hides labels that
            // are set active here.
            nodeData.labelNode.SetActive(showLabel);
            nodeData.rootNode.SetActive(showPath);
        }

        public void SetLabelActive(bool isActive)
        {
            _nodeDic.Values.ForEach(nodeData =>
            {
                nodeData.labelNode.SetActive(isActive);
            });
        }

        public void SetPathActive(bool isActive)
        {
            _nodeDic.Values.ForEach(nodeData =>
            {
                nodeData.rootNode.SetActive(isActive);
            });
        }

        /// <summary>
        /// An unknown drone ID is ignored rather than creating a node.
        /// </summary>
        public void SetPathActive(int droneID, bool isActive)
        {
            if (_nodeDic.TryGetValue(droneID, out var nodeData))
            {
                nodeData.rootNode.SetActive(isActive);
            }
        }

        public void RemovePath(int droneID)
        {
            if (_nodeDic.TryGetValue(droneID, out var nodeData))
            {
                var lineRenderer = nodeData.lineRenderer;
                lineRenderer.positionCount = 0;
                lineRenderer.SetPositions(System.Array.Empty<Vector3>());

                var labelItems = nodeData.labelItems;
                labelItems.ForEach(_itemPoolComponent.UnSpawnLabelItem);
                labelItems.Clear();

                nodeData.Destroy();
                _nodeDic.Remove(droneID);
            }
        }

        public void RemoveAllPaths()
        {
            _nodeDic.Values.ForEach(nodeData =>
            {
                var lineRenderer = nodeData.lineRenderer;
                lineRenderer.positionCount = 0;
                lineRenderer.SetPositions(System.Array.Empty<Vector3>());

                var labelItems = nodeData.labelItems;
                labelItems.ForEach(_itemPoolComponent.UnSpawnLabelItem);
                labelItems.Clear();

                // Passes MIN_LABEL_LENGTH as the t argument to Destroy, whereas RemovePath uses
                // the default of 0.
                nodeData.Destroy(MIN_LABEL_LENGTH);
            });

            // The dictionary is cleared after the loop, not inside it, because removing entries
            // while enumerating Values would break the enumeration.
            _nodeDic.Clear();
        }

        #endregion
    }
}
