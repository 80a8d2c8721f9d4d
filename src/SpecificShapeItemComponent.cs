/*
 * Keeps every specific design shape (the circle ring) on screen in step with its data, as
 * ShapeItemComponent does for the ordinary shapes. InitComponent creates the root and empty caches.
 * The load coroutines build or reuse a ring mesh for each shape's dimensions, spawn a pooled
 * SpecificShapeItem, fill it from a SpecificShapeItemData and register it by shape ID, and the
 * unload coroutine returns items to the pool. The public setters look an item up by ID and forward
 * to it, doing nothing for unknown IDs. Each item owns its own material copy, label, highlighter
 * and collider, shows the GL axis only while selected and active, and hands left-button pointer
 * and drag input to the current design procedure's pointer controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HighlightingSystem;
using SyriLia;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityGameFramework.Runtime;
using Object = UnityEngine.Object;

namespace SolraDor
{
    public class SpecificShapeItemComponent : GameFrameworkComponent
    {
        public const string SPECIFIC_SHAPE_ITEM_ROOT_NAME = "SpecificShapeItemRoot";
        public const string CIRCLE_RING_SHAPE_ITEM_ROOT_NAME = "CircleRingShapeRoot";

        /// <summary>
        /// Per-frame budgets, as in ShapeItemComponent: a pooled spawn costs 1 and a fresh
        /// instantiation 5, and the loader yields once the total reaches LoadShapeItemCountEachFrame.
        /// </summary>
        public const int LoadShapeItemCountEachFrame = 100;
        public const int UnloadShapeItemCountEachFrame = 100;

        private LocalizationComponent _localizationComponent;
        private ConstantComponent _constantComponent;
        private ItemPoolComponent _itemPoolComponent;
        private LoadedComponent _loadedComponent;

        private Transform _specificShapeItemRoot;
        private Transform _circleRingShapeRoot;

        /// <summary>
        /// Ring meshes by dimensions; entries are only added, and rings of equal size share one mesh.
        /// </summary>
        private List<CircleRingShapeMesh> _circleRingMeshes;

        private Dictionary<int, SpecificShapeItem> _shapeItemDic;

        private GameObject InstantiateShapeGo(SpecificShapeType specificShapeType)
        {
            return specificShapeType switch
            {
                SpecificShapeType.CircleRing => Object.Instantiate(_loadedComponent.CircleRingShapePrefab, _circleRingShapeRoot),
                _ => throw new ArgumentOutOfRangeException(nameof(specificShapeType), specificShapeType, null),
            };
        }

        private Mesh GenerateShapeMesh(Design.BaseSpecificShape shape)
        {
            switch (shape)
            {
                case Design.CircleRingShape circleRingShape:
                    foreach (var item in _circleRingMeshes)
                    {
                        if (Mathf.Approximately(item.Height, circleRingShape.Height)
                            && Mathf.Approximately(item.InnerRadius, circleRingShape.InnerRadius)
                            && Mathf.Approximately(item.OuterRadius, circleRingShape.OuterRadius))
                        {
                            return item.ShapeMesh;
                        }
                    }

                    var shapeMesh = new CircleRingShapeMesh(circleRingShape.Height, circleRingShape.InnerRadius, circleRingShape.OuterRadius);
                    _circleRingMeshes.Add(shapeMesh);
                    return shapeMesh.ShapeMesh;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private Transform GetParent(SpecificShapeType specificShapeType)
        {
            return specificShapeType switch
            {
                SpecificShapeType.CircleRing => _circleRingShapeRoot,
                _ => throw new ArgumentOutOfRangeException(),
            };
        }

        public void InitComponent()
        {
            _localizationComponent = GameEntry.LocalizationComponent;
            _constantComponent = GameEntry.ConstantComponent;
            _itemPoolComponent = GameEntry.ItemPoolComponent;
            _loadedComponent = GameEntry.LoadedComponent;

            _specificShapeItemRoot = new GameObject(SPECIFIC_SHAPE_ITEM_ROOT_NAME).transform;
            _specificShapeItemRoot.SetParent(transform);

            _circleRingShapeRoot = new GameObject(CIRCLE_RING_SHAPE_ITEM_ROOT_NAME).transform;
            _circleRingShapeRoot.SetParent(_specificShapeItemRoot);

            _circleRingMeshes = new List<CircleRingShapeMesh>();
            _shapeItemDic = new Dictionary<int, SpecificShapeItem>();
        }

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
        /// Maps local mesh points through the item's rotation, scale and position; null when the ID
        /// is not loaded.
        /// </summary>
        public Func<Vector3, Vector3> TransformPointFunc(int shapeID)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                return shapeItem.TransformPoint;
            }

            return null;
        }

        public void DeselectShapeOnly(int deselectShapeID)
        {
            if (_shapeItemDic.TryGetValue(deselectShapeID, out var shapeItem))
            {
                shapeItem.ConstantOffImmediate();
                shapeItem.Deselect();
            }
        }

        public void SelectShapeOnly(int selectShapeID)
        {
            if (_shapeItemDic.TryGetValue(selectShapeID, out var shapeItem))
            {
                shapeItem.ConstantOnImmediate(_constantComponent.GoSelectedColor);
                shapeItem.Select();
            }
        }

        /// <summary>
        /// Position and axes of the ring's mesh; normal is the ring's up axis, the normal of its
        /// plane. An unknown ID gives four zero vectors.
        /// </summary>
        public (Vector3 pos, Vector3 forward, Vector3 right, Vector3 normal) GetVector3s(int shapeID)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                return shapeItem.GetVector3s();
            }

            return default;
        }

        /// <summary>
        /// Loads one shape, its SelfActive from shape.IsShow and its GroupActive from showShape,
        /// and yields once at the end.
        /// </summary>
        public IEnumerator LoadShapeItemCor(int shapeID, Design.BaseSpecificShape shape, bool showShape)
        {
            LoadShapeItem(shapeID, shape, shape.IsShow, showShape);
            yield return null;
        }

        /// <summary>
        /// Bulk loader spread over frames; everything loaded here starts group-hidden until a later
        /// SetShapeGroupActive call, as in ShapeItemComponent.
        /// </summary>
        public IEnumerator LoadAllShapeItemsCor((int shapeID, Design.BaseSpecificShape baseShape)[] tuples)
        {
            var loadedCount = 0;

            foreach (var (shapeID, shape) in tuples)
            {
                var isPooling = _itemPoolComponent.CanSpawnSpecificShapeItem(shape.SpecificShapeType);
                LoadShapeItem(shapeID, shape, true, false);
                loadedCount += isPooling ? 1 : 5;
                if (loadedCount >= LoadShapeItemCountEachFrame)
                {
                    loadedCount = 0;
                    yield return null;
                }
            }

            yield return null;
        }

        public IEnumerator UnloadShapeItemsCor(params int[] shapeIDs)
        {
            var unloadedCount = 0;

            foreach (var shapeID in shapeIDs)
            {
                if (_shapeItemDic.Remove(shapeID, out var shapeItem))
                {
                    _itemPoolComponent.UnSpawnSpecificShapeItem(shapeItem.SpecificShapeType, shapeItem);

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
        /// Alpha is an integer percentage, 100 fully opaque.
        /// </summary>
        public void SetShapeAlpha(int shapeID, int alpha)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                shapeItem.SetAlpha(alpha);
            }
        }

        private void LoadShapeItem(int shapeID, Design.BaseSpecificShape shape, bool selfActive, bool groupActive)
        {
            var shapeMesh = GenerateShapeMesh(shape);
            var shapeItemData = new SpecificShapeItemData
            {
                ShapeID = shapeID,
                ShapeName = _localizationComponent.GetEntityString(shape.SpecificShapeType),
                EntityPos = shape.Position,
                Scale = shape.Scale,
                EulerAngle = shape.EulerAngle,
                Alpha = shape.Alpha,
                SelfActive = selfActive,
                GroupActive = groupActive,
                SpecificShapeType = shape.SpecificShapeType,
            };

            var shapeItem = _itemPoolComponent.SpawnSpecificShapeItem(shape.SpecificShapeType, InstantiateShapeGo);
            shapeItem.transform.SetParent(GetParent(shape.SpecificShapeType));
            shapeItem.SetShapeItemData(shapeItemData);
            shapeItem.SetMesh(shapeMesh);
            _shapeItemDic[shapeID] = shapeItem;
        }

        /// <summary>
        /// One pooled specific shape object. Position lives on this root, while rotation, scale and
        /// mesh live on the "VFX" child, so the label is never rotated or scaled with the shape.
        /// </summary>
        public sealed class SpecificShapeItem : ItemObject, IPointerEnterHandler, IPointerDownHandler, IInitializePotentialDragHandler,
                                                IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerExitHandler
        {
            private const string VFX_NAME = "VFX";

            private static readonly Color32 SHAPE_COLOR = new Color32(0, 174, 255, 255);

            private Transform _vfxTransform;
            private TextMesh _textMesh;
            private Highlighter _highlighter;
            private Material _material;
            private bool _isSelected;

            private SpecificShapeItemData _specificShapeItemData;

            private Design.PointerEntityController _pointerEntityController;
            private GLAxisComponent _glAxisComponent;

            public int ShapeID => _specificShapeItemData.ShapeID;
            public Vector3 EntityPos => _specificShapeItemData.EntityPos;
            public Vector3 RuntimePosition => transform.position;
            public Func<Vector3, Vector3> TransformPoint => _vfxTransform.TransformPoint;
            public SpecificShapeType SpecificShapeType => _specificShapeItemData.SpecificShapeType;
            public SpecificShapeItemData SpecificShapeItemData => _specificShapeItemData;

            /// <summary>
            /// Builds the child hierarchy once per instance, as ShapeItem does: the label and the
            /// mesh object on the shape layer, with its renderer, own material copy and collider.
            /// </summary>
            private void Awake()
            {
                var vfx = new GameObject("VFX_p").transform;
                vfx.SetParent(transform, false);

                // The prefab must contain a TextMesh, as ShapeItem's prefabs do.
                _textMesh = GetComponentInChildren<TextMesh>();
                _textMesh.GetComponentSafely<LookAtCameraComponent>();
                _textMesh.transform.SetParent(vfx);

                var vfxGo = new GameObject(VFX_NAME) { layer = Constant.Layer.ShapeLayerID };
                vfxGo.transform.SetParent(vfx, false);
                vfxGo.AddComponent<MeshFilter>();
                var meshRenderer = vfxGo.AddComponent<MeshRenderer>();
                meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                meshRenderer.receiveShadows = false;
                meshRenderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
                meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
                meshRenderer.allowOcclusionWhenDynamic = false;
                meshRenderer.material = GameEntry.LoadedComponent.ShapeMaterial;
                _material = meshRenderer.material;
                _material.color = SHAPE_COLOR;
                vfxGo.AddComponent<MeshCollider>();
                _vfxTransform = vfxGo.transform;

                _highlighter = vfx.GetComponentSafely<Highlighter>();
                _highlighter.forceRender = true;

                _glAxisComponent = GameEntry.GLAxisComponent;
            }

            public override void SetSelfActive(bool isActive)
            {
                base.SetSelfActive(isActive);
                _specificShapeItemData.SelfActive = isActive;
                RefreshGLAxis();
            }

            public override void SetGroupActive(bool isActive)
            {
                base.SetGroupActive(isActive);
                _specificShapeItemData.GroupActive = isActive;
                RefreshGLAxis();
            }

            /// <summary>
            /// Fetches the pointer controller from the current procedure, which must be the design
            /// procedure.
            /// </summary>
            public void OnSpawn()
            {
                var design = (Design.ProcedureDesign)GameEntry.ProcedureComponent.CurrentProcedure;
                _pointerEntityController = design.PointerEntityController;
            }

            public void OnUnspawn()
            {
                _highlighter.ConstantOffImmediate();
            }

            public void SetShapeItemData(SpecificShapeItemData specificShapeItemData)
            {
                _specificShapeItemData = specificShapeItemData;
                transform.position = specificShapeItemData.EntityPos;
                _vfxTransform.localScale = specificShapeItemData.Scale;
                _vfxTransform.localEulerAngles = specificShapeItemData.EulerAngle;
                _textMesh.text = string.Empty;
                _isSelected = false;
                SetAlpha(specificShapeItemData.Alpha);
                SetSelfActive(specificShapeItemData.SelfActive);
                SetGroupActive(specificShapeItemData.GroupActive);
            }

            public void Select()
            {
                _textMesh.text = _specificShapeItemData.ShapeName;
                _isSelected = true;
                if (IsActive)
                {
                    ShowGLAxis();
                }
            }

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
            /// Same render queue rule as ShapeItem: 2900 once alpha drops to 0.8 or below, 2450
            /// once it rises above.
            /// </summary>
            public void SetAlpha(int alpha)
            {
                var color = _material.color;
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
                _highlighter.SetDirty();

                _specificShapeItemData.Alpha = alpha;
            }

            public void SetPosition(Vector3Int posInt)
            {
                var vector3 = GameUtility.ToUnityVector3(posInt);
                transform.position = vector3;
                _specificShapeItemData.EntityPos = vector3;
                RefreshGLAxis();
            }

            public void SetAngle(Vector3Int angleInt)
            {
                var angle = angleInt.ToLeftHand().ToVector3();
                _vfxTransform.eulerAngles = angle;
                _specificShapeItemData.EulerAngle = angle;
                RefreshGLAxis();
            }

            public void SetScale(Vector3 scale)
            {
                scale = scale.ToLeftHand();
                _vfxTransform.localScale = scale;
                _specificShapeItemData.Scale = scale;
                RefreshGLAxis();
            }

            public void SetMesh(Mesh mesh)
            {
                _vfxTransform.GetComponent<MeshFilter>().sharedMesh = mesh;
                _vfxTransform.GetComponent<MeshCollider>().sharedMesh = mesh;
            }

            /// <summary>
            /// The mesh child's world position and axes; Height is its up axis, the ring's normal.
            /// </summary>
            public (Vector3 Position, Vector3 Forward, Vector3 Right, Vector3 Height) GetVector3s()
            {
                var t = _vfxTransform;
                return (t.position, t.forward, t.right, t.up);
            }

            /// <summary>
            /// Moves only the root, during a drag; the data and GL axis are left as they are.
            /// </summary>
            public void UpdatePosition(Vector3 position)
            {
                transform.position = position;
            }

            #region Private

            private void RefreshGLAxis()
            {
                if (IsActive && _isSelected)
                {
                    ShowGLAxis();
                }
                else
                {
                    HideGLAxis();
                }
            }

            private void ShowGLAxis()
            {
                var (pos, forward, right, up) = GetVector3s();
                _glAxisComponent.ShowShapeGLAxis(_specificShapeItemData.ShapeID, pos, forward, right, up);
            }

            private void HideGLAxis()
            {
                _glAxisComponent.HideShapeGLAxis(_specificShapeItemData.ShapeID);
            }

            #endregion

            #region Interface Implementation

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
                if (eventData.button == PointerEventData.InputButton.Left)
                {
                    _pointerEntityController.PointerDown(this);
                }
            }

            public void OnInitializePotentialDrag(PointerEventData eventData)
            {
                if (eventData.button == PointerEventData.InputButton.Left)
                {
                    _pointerEntityController.InitializePotentialDrag(this);
                }
            }

            public void OnBeginDrag(PointerEventData eventData)
            {
                if (eventData.button == PointerEventData.InputButton.Left)
                {
                    _pointerEntityController.BeginDrag(this);
                }
            }

            public void OnDrag(PointerEventData eventData)
            {
                if (eventData.button == PointerEventData.InputButton.Left)
                {
                    _pointerEntityController.Drag(this);
                }
            }

            public void OnEndDrag(PointerEventData eventData)
            {
                _pointerEntityController.EndDrag(this);
            }

            #endregion
        }

        /// <summary>
        /// Mutable state shared by reference between the loader and one item; the item writes
        /// position, angles, scale, alpha and activity back into it as they change.
        /// </summary>
        public class SpecificShapeItemData
        {
            public int ShapeID { get; set; }
            public string ShapeName { get; set; }
            public Vector3 EntityPos { get; set; }
            public Vector3 Scale { get; set; }
            public Vector3 EulerAngle { get; set; }
            public int Alpha { get; set; }
            public bool SelfActive { get; set; } = true;
            public bool GroupActive { get; set; } = true;
            public SpecificShapeType SpecificShapeType { get; set; }
        }
    }
}
