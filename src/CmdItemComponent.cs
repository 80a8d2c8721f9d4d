/*
 * Shows the commands of a design scene as pooled 3D markers, and gives each curved-path command
 * one or two draggable control-point handles. Each marker and handle keeps a data object that
 * holds its stored position, two visibility flags and identity. The component keeps dictionaries
 * keyed by command ID, and every public method looks commands up there. InitComponent must run
 * first, because it builds the per-type parent transforms, both dictionaries and the two shared
 * meshes that loading needs. Loading and unloading are coroutines that take items from or return
 * them to the item pool, yielding once a weighted count reaches a per-frame budget.
 */
using HighlightingSystem;
using SolraDor.Design;
using SyriLia;
using SyriLia.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// Cmd实体组件
    /// </summary>
    public class CmdItemComponent : GameFrameworkComponent
    {
        // CmdItemComponent room names：
        public const string CMD_ITEM_ROOT_NAME = "CmdItemRoot";

        /// <summary>
        /// Names of the per-command-type parent objects. InitComponent creates one object per name
        /// directly under the CmdItemRoot object, and InstantiateGo and the load coroutines choose
        /// among them by CmdType.
        /// </summary>
        public const string AROUND_CMD_ITEM_ROOT_NAME = "AroundCmdRoot";
        public const string AROUNDH_CMD_ITEM_ROOT_NAME = "AroundHCmdRoot";
        public const string AROUNDD_CMD_ITEM_ROOT_NAME = "AroundDCmdRoot";
        public const string CAL_CMD_ITEM_ROOT_NAME = "CalCmdRoot";
        public const string INTDEV_CMD_ITEM_ROOT_NAME = "IntDevCmdRoot";
        public const string LAND_CMD_ITEM_ROOT_NAME = "LandCmdRoot";
        public const string MOVE3D_CMD_ITEM_ROOT_NAME = "Move3DCmdRoot";
        public const string TAKEOFF_CMD_ITEM_ROOT_NAME = "TakeOffCmdRoot";

        public const string BEZIERCURVE_CMD_ITEM_ROOT_NAME = "BezierCurveCmdRoot";
        /// <summary>
        /// BezierPointRoot is also created directly under CmdItemRoot, so all control-point handles
        /// sit beside the per-type command roots and not under the BezierCurve command root.
        /// </summary>
        public const string BEZIER_POINT_ROOT_NAME = "BezierPointRoot";

        public const string RGB_GRADIENT_CMD_ITEM_ROOT_NAME = "RGBGradientCmdRoot";
        public const string HSV_GRADIENT_CMD_ITEM_ROOT_NAME = "HSVGradientCmdRoot";
        
        public const string CIRCLE_CMD_ITEM_ROOT_NAME = "CircleCmdRoot";
        
        /// <summary>
        /// Draggable control-point handle of a curved-path command. Its stored position lives in
        /// BezierPointData, while UpdatePosition can move the transform on its own. A LineRenderer
        /// draws a control line through the handle, and a Highlighter plus the shared axis gizmo
        /// show selection. Pointer events are passed to the design procedure's pointer controller
        /// with the handle itself as the argument.
        /// </summary>
        public sealed class BezierPoint : ItemObject, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
        {
            /// <summary>
            /// 控制线颜色
            /// </summary>
            public readonly Color32 LINE_COLOR = new Color32(125, 125, 0, 255);
            /// <summary>
            /// Used as both the start and end width in Awake, so the control line keeps one
            /// constant width along its length.
            /// </summary>
            public const float LINE_WIDTH = 0.02f;

            /// <summary>
            /// 贝塞尔点物体
            /// </summary>
            private Highlighter _highlighter;
            /// <summary>
            /// Awake leaves this renderer with no vertices, so a newly created handle draws no line
            /// until SetLineRenderer gives it three points.
            /// </summary>
            private LineRenderer _lineRenderer;
            /// <summary>
            /// 贝塞尔点物体数据
            /// </summary>
            private BezierPointData _bezierPointData;
            /// <summary>
            /// 贝塞尔点物体是否被选中
            /// </summary>
            private bool _isSelected;

            /// <summary>
            /// Fetched from the current design procedure in OnSpawn. Every pointer handler
            /// dereferences it, so OnSpawn must have run before the handle receives any pointer
            /// event.
            /// </summary>
            private PointerEntityController _pointerEntityController;
            /// <summary>
            /// Axis gizmo component fetched once in Awake. Handles show it by position only and
            /// hide it without passing any identity of the handle.
            /// </summary>
            private GLAxisComponent _glAxisComponent;
            /// <summary>
            /// 贝塞尔点所属的指令ID
            /// </summary>
            public string CmdID => _bezierPointData.CmdID;
            /// <summary>
            /// 贝塞尔点实体位置
            /// </summary>
            public Vector3 EntityPos => _bezierPointData.EntityPos;
            /// <summary>
            /// 贝塞尔点实体运行时的实际位置
            /// </summary>
            public Vector3 RuntimePosition => transform.position;
            /// <summary>
            /// 贝塞尔点物体类型
            /// </summary>
            public BezierPointType BezierPointType => _bezierPointData.BezierPointType;
            
            /// <summary>
            /// Runs once per GameObject, not once per spawn. The components, width, colours and
            /// material set here therefore carry over unchanged each time the pool hands the same
            /// handle out again.
            /// </summary>
            private void Awake()
            {
                _highlighter = transform.GetComponentSafely<Highlighter>();
                _lineRenderer = transform.GetComponentSafely<LineRenderer>();
                _lineRenderer.startWidth = LINE_WIDTH;
                _lineRenderer.endWidth = LINE_WIDTH;
                _lineRenderer.material = MaterialUtility.GenerateColorMaterial();
                _lineRenderer.generateLightingData = true;
                _lineRenderer.startColor = LINE_COLOR;
                _lineRenderer.endColor = LINE_COLOR;
                // A vertex count of zero plus an empty position array gives a line with nothing to
                // draw.
                _lineRenderer.positionCount = 0;
                _lineRenderer.SetPositions(Array.Empty<Vector3>());
                _glAxisComponent = GameEntry.GLAxisComponent;
            }

            /// <summary>
            /// After the base class applies the flag, the new value is written into the data object
            /// so it can be read back later. The gizmo is then re-evaluated from the resulting
            /// IsActive: it is shown only when the handle is both active and selected. The hide
            /// branch runs in every other case, but hides the shared gizmo only for a selected handle.
            /// </summary>
            public override void SetSelfActive(bool isActive)
            {
                base.SetSelfActive(isActive);
                _bezierPointData.SelfActive = isActive;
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
            /// Works like SetSelfActive but for the flag that stands for the enclosing group's
            /// visibility. The component sets this flag from the owning marker's IsActive, so
            /// hiding a marker also passes that state on to its handles.
            /// </summary>
            public override void SetGroupActive(bool isActive)
            {
                base.SetGroupActive(isActive);
                _bezierPointData.GroupActive = isActive;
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
            /// Looks up the pointer controller each time this is called. The explicit cast throws
            /// InvalidCastException if the current procedure is not a ProcedureDesign.
            /// </summary>
            public void OnSpawn()
            {
                ProcedureDesign procedureDesign = (ProcedureDesign) GameEntry.ProcedureComponent.CurrentProcedure;
                _pointerEntityController = procedureDesign.PointerEntityController;
            }

            /// <summary>
            /// Turns the selection highlight off and deselects, so that a handle taken again from
            /// the pool does not start out highlighted or selected.
            /// </summary>
            public void OnUnspawn()
            {
                _highlighter.ConstantOffImmediate();
                Deselect();
            }

            /// <summary>
            /// Binds a data object and applies it. The transform moves to the stored position, then
            /// the group flag and the self flag are applied in that order, and each of those calls
            /// also updates the gizmo. This must run before SetLineRenderer, which reads EntityPos
            /// from this data, and before any property that reads _bezierPointData.
            /// </summary>
            public void SetBezierPointData(BezierPointData bezierPointData)
            {
                _bezierPointData = bezierPointData;
                transform.position = bezierPointData.EntityPos;
                SetGroupActive(bezierPointData.GroupActive);
                SetSelfActive(bezierPointData.SelfActive);
            }

            /// <summary>
            /// Sets the selected flag and shows the gizmo at the stored position, but only while
            /// the handle is active. The highlight colour is applied separately by the caller
            /// through ConstantOnImmediate.
            /// </summary>
            public void Selected()
            {
                _isSelected = true;
                if (IsActive)
                {
                    ShowGLAxis();
                }
            }

            /// <summary>
            /// Clears the selected flag and hides the gizmo only while the handle is active. When
            /// the handle is inactive, the visibility setters above have already run their hide
            /// branch.
            /// </summary>
            public void Deselect()
            {
                if (IsActive)
                {
                    HideGLAxis();
                }
                _isSelected = false;
            }
            /// <summary>
            /// Updates both the stored position and the transform, and moves the gizmo along when
            /// the handle is active and selected. Unlike UpdatePosition, this changes EntityPos,
            /// which GetBezierPointPos and SetLineRenderer read.
            /// </summary>
            public void SetPosition(Vector3 position)
            {
                _bezierPointData.EntityPos = position;
                transform.position = position;
                if (IsActive && _isSelected)
                {
                    ShowGLAxis();
                }
            }
            /// <summary>
            /// Replaces the line with a two-segment polyline from startPos, through this handle's
            /// stored position, to endPos. Because the middle vertex comes from EntityPos, call
            /// this after SetPosition whenever both change; otherwise the line bends at the old
            /// position.
            /// </summary>
            public void SetLineRenderer(Vector3 startPos, Vector3 endPos)
            {
                _lineRenderer.positionCount = 3;
                _lineRenderer.SetPositions(new[] { startPos, EntityPos, endPos });
            }


            /// <summary>
            /// Passes straight through to the Highlighter. The component passes the selected colour
            /// configured in ConstantComponent.
            /// </summary>
            public void ConstantOnImmediate(Color color)
            {
                _highlighter.ConstantOnImmediate(color);
            }

            public void ConstantOffImmediate()
            {
                _highlighter.ConstantOffImmediate();
            }

            /// <summary>
            /// Moves only the transform. EntityPos, the data and the gizmo stay as they were, so
            /// RuntimePosition and EntityPos differ until SetPosition is called with the new value.
            /// </summary>
            public void UpdatePosition(Vector3 position)
            {
                transform.position = position;
            }

            /// <summary>
            /// The gizmo is placed at the stored EntityPos, not at the transform. After
            /// UpdatePosition alone, the gizmo therefore stays at the last stored position.
            /// </summary>
            private void ShowGLAxis()
            {
                _glAxisComponent.ShowBezierPointGLAxis(_bezierPointData.EntityPos);
            }

            private void HideGLAxis()
            {
                if (_isSelected)
                {
                    _glAxisComponent.HideBezierPointGLAxis();
                }
            }

            /// <summary>
            /// Enter and exit are passed on for any pointer. The press and drag handlers below pass
            /// on only left-button events, so right and middle presses and drags never reach the
            /// controller.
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
                if (eventData.button == PointerEventData.InputButton.Left)
                {
                    _pointerEntityController.PointerDown(this);
                }
            }

            /// <summary>
            /// The event system calls this when a press may turn into a drag, before BeginDrag. The
            /// controller gets the same left-button-only filtering here as for the drag stages that
            /// follow.
            /// </summary>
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
                if (eventData.button == PointerEventData.InputButton.Left)
                {
                    _pointerEntityController.EndDrag(this);
                }
            }
        }

        /// <summary>
        /// 贝塞尔点物体数据
        /// </summary>
        public class BezierPointData
        {
            /// <summary>
            /// 贝塞尔点物体实体位置
            /// </summary>
            private Vector3 _entityPos;

            /// <summary>
            /// 贝塞尔点物体实体位置
            /// </summary>
            public Vector3 EntityPos
            {
                get { return _entityPos; }
                set { _entityPos = value; }
            }

            /// <summary>
            /// 贝塞尔点物体自身的可见性
            /// </summary>
            public bool SelfActive
            {
                get => _selfActive;
                set => _selfActive = value;
            }

            /// <summary>
            /// 贝塞尔点物体所在层级及所有祖先层级的可见性
            /// </summary>
            public bool GroupActive
            {
                get => _groupActive;
                set => _groupActive = value;
            }

            /// <summary>
            /// Both flags default to true. LoadBezierPoint overrides SelfActive with false, so new
            /// handles stay hidden until SelectCmdOnly turns their self flag on.
            /// </summary>
            private bool _selfActive = true;
            private bool _groupActive = true;

            /// <summary>
            /// 贝塞尔点物体所属的指令ID
            /// </summary>
            private string _cmdID;

            /// <summary>
            /// 贝塞尔点物体所属的指令ID
            /// </summary>
            public string CmdID
            {
                get => _cmdID;
                set => _cmdID = value;
            }

            /// <summary>
            /// 贝塞尔点物体类型
            /// </summary>
            private BezierPointType _bezierPointType;

            /// <summary>
            /// 贝塞尔点物体类型
            /// </summary>
            public BezierPointType BezierPointType
            {
                get => _bezierPointType;
                set => _bezierPointType = value;
            }
        }

        /// <summary>
        /// Marker for one command. It keeps the collider size and visual scale read in Awake, so
        /// selection can enlarge them by a fixed factor and deselection can restore them. It owns a
        /// material of its own for its colour and passes pointer events to the controller in the
        /// same way as the handle.
        /// </summary>
        public sealed class CmdItem : ItemObject, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
        {
            // Box碰撞器的扩展系数
            public const float BOX_COLLIDER_EXTEND_FACTOR = 1.2f;
            // 视觉效果的扩展系数
            public const float VFX_EXTEND_FACTOR = 1.2f;

            private Highlighter _highlighter;

            /// <summary>
            /// 指令物体
            /// </summary>
            private BoxCollider _boxCollider;
            /// <summary>
            /// Taken from MeshRenderer.material in Awake. In Unity that property returns a material
            /// belonging to this renderer alone, so colour changes affect only this marker.
            /// </summary>
            private Material _material;
            /// <summary>
            /// Transform of the first MeshRenderer found in this object or its children. Its
            /// MeshFilter receives the shared mesh in SetCmdItemData, and its local scale is
            /// enlarged on selection.
            /// </summary>
            private Transform _vfxTransform;

            /// <summary>
            /// Original collider size and visual scale, captured once in Awake. Selected and
            /// Deselect always compute from these values, so repeated selection does not compound.
            /// </summary>
            private Vector3 _boxColliderSize;
            private Vector3 _vfxSize;

            /// <summary>
            /// 指令物体数据
            /// </summary>
            private CmdItemData _cmdItemData;
            /// <summary>
            /// 指令物体是否被选中
            /// </summary>
            private bool _isSelected;

            private PointerEntityController _pointerEntityController;
            private GLAxisComponent _glAxisComponent;
            /// <summary>
            /// 指令物体对应的指令ID
            /// </summary>
            public string CmdID => _cmdItemData.CmdID;
            /// <summary>
            /// 指令物体对应的指令类型
            /// </summary>
            public CmdType CmdType => _cmdItemData.CmdType;
            /// <summary>
            /// 指令物体实体位置
            /// </summary>
            public Vector3 EntityPos => _cmdItemData.EntityPos;
            /// <summary>
            /// 指令物体实体运行时的实际位置
            /// </summary>
            public Vector3 RuntimePosition => transform.position;

            /// <summary>
            /// Caches components and original sizes once per GameObject. It sets the inherited
            /// _selfActive flag to false directly, not through SetSelfActive, which would write to
            /// _cmdItemData while no data is bound yet. A newly created marker therefore starts
            /// with its self flag false.
            /// </summary>
            private void Awake()
            {
                _highlighter = transform.GetComponentSafely<Highlighter>();
                _boxCollider = transform.GetComponent<BoxCollider>();
                MeshRenderer meshRenderer = transform.GetComponentInChildren<MeshRenderer>();
                _vfxTransform = meshRenderer.transform;
                _vfxSize = _vfxTransform.localScale;
                _material = meshRenderer.material;
                _boxColliderSize = _boxCollider.size;
                _glAxisComponent = GameEntry.GLAxisComponent;
                _selfActive = false;
            }

            /// <summary>
            /// Records the flag in the data object and re-evaluates the gizmo from IsActive and the
            /// selected flag. The gizmo is keyed by CmdID, so hiding here affects only this
            /// marker's axis.
            /// </summary>
            public override void SetSelfActive(bool isActive)
            {
                base.SetSelfActive(isActive);
                _cmdItemData.SelfActive = isActive;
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
            /// Called from SetCmdItemData with the data's GroupActive value, and from the
            /// component's SetGroupActive. The gizmo is shown or hidden by the same rule as
            /// SetSelfActive.
            /// </summary>
            public override void SetGroupActive(bool isActive)
            {
                base.SetGroupActive(isActive);
                _cmdItemData.GroupActive = isActive;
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
            /// Same lookup as the handle's OnSpawn. The cast throws if the current procedure is not
            /// a ProcedureDesign, and pointer handlers need this to have run first.
            /// </summary>
            public void OnSpawn()
            {
                ProcedureDesign procedureDesign = (ProcedureDesign) GameEntry.ProcedureComponent.CurrentProcedure;
                _pointerEntityController = procedureDesign.PointerEntityController;
            }

            /// <summary>
            /// Removes the selection highlight and deselects, so a marker reused from the pool does
            /// not start out highlighted or selected.
            /// </summary>
            public void OnUnspawn()
            {
                _highlighter.ConstantOffImmediate();
                Deselect();
            }

            /// <summary>
            /// Binds data and mesh. The position is always applied, and the colour only when
            /// present; when Color is null the material colour is left as it is. Only the group
            /// flag is pushed to the base class here, so the data's SelfActive has no effect until
            /// SetSelfActive is called. The mesh is assigned as sharedMesh, so markers of one shape
            /// all use the same Mesh instance.
            /// </summary>
            public void SetCmdItemData(CmdItemData cmdItemData, Mesh mesh)
            {
                _cmdItemData = cmdItemData;
                transform.position = cmdItemData.EntityPos;
                if (cmdItemData.Color.HasValue)
                {
                    _material.color = cmdItemData.Color.Value;
                }

                SetGroupActive(cmdItemData.GroupActive);
                _vfxTransform.GetComponent<MeshFilter>().sharedMesh = mesh;
            }

            /// <summary>
            /// Enlarges the collider and the visual by 1.2 starting from the cached originals. A
            /// collider of size (1, 1, 1) becomes (1.2, 1.2, 1.2), and calling Selected twice still
            /// gives 1.2, not 1.44. The collider check guards only the resize. The selected flag is
            /// then set, and the gizmo is shown if the marker is active.
            /// </summary>
            public void Selected()
            {
                if (_boxCollider != null)
                {
                    _boxCollider.size = _boxColliderSize * BOX_COLLIDER_EXTEND_FACTOR;
                }
                _vfxTransform.localScale = _vfxSize * VFX_EXTEND_FACTOR;
                _isSelected = true;
                if (IsActive)
                {
                    ShowGLAxis();
                }
            }

            /// <summary>
            /// Restores the cached collider size and visual scale, clears the selected flag, and
            /// hides this marker's gizmo if the marker is active.
            /// </summary>
            public void Deselect()
            {
                if (_boxCollider != null)
                {
                    _boxCollider.size = _boxColliderSize;
                }
                _vfxTransform.localScale = _vfxSize;
                _isSelected = false;
                if (IsActive)
                {
                    HideGLAxis();
                }
            }

            /// <summary>
            /// Stores the colour in the data object as well as on the material, so
            /// CmdItemData.Color keeps the last value that was set.
            /// </summary>
            public void SetColor(Color color)
            {
                _cmdItemData.Color = color;
                _material.SetColor(color);
            }

            /// <summary>
            /// Updates the stored position and the transform together, and moves the gizmo along
            /// while the marker is active and selected.
            /// </summary>
            public void SetPosition(Vector3 position)
            {
                _cmdItemData.EntityPos = position;
                transform.position = position;
                if (IsActive && _isSelected)
                {
                    ShowGLAxis();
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
            /// Moves only the transform, leaving EntityPos and the gizmo in place, so
            /// RuntimePosition and EntityPos can differ until SetPosition is called.
            /// </summary>
            public void UpdatePosition(Vector3 position)
            {
                transform.position = position;
            }

            /// <summary>
            /// The gizmo is identified by CmdID, also receives the command type, and is placed at
            /// the stored EntityPos rather than the transform.
            /// </summary>
            private void ShowGLAxis()
            {
                _glAxisComponent.ShowCmdGLAxis(_cmdItemData.CmdID, _cmdItemData.EntityPos, _cmdItemData.CmdType);
            }

            private void HideGLAxis()
            {
                _glAxisComponent.HideCmdGLAxis(_cmdItemData.CmdID);
            }

            /// <summary>
            /// Hover events are passed on for any pointer, while the press and drag handlers below
            /// pass on only left-button events. As with the handle, the controller receives the
            /// marker itself.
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
                if (eventData.button == PointerEventData.InputButton.Left)
                {
                    _pointerEntityController.EndDrag(this);
                }
            }
        }

        /// <summary>
        /// 指令物体数据
        /// </summary>
        public class CmdItemData
        {
            /// <summary>
            /// 指令物体实体位置
            /// </summary>
            private Vector3 _entityPos;
            /// <summary>
            /// 指令ID
            /// </summary>
            private string _cmdID;
            /// <summary>
            /// 指令名称
            /// </summary>
            private string _cmdName;
            /// <summary>
            /// 颜色
            /// </summary>
            private Color? _color;
            /// <summary>
            /// 指令类型
            /// </summary>
            private CmdType _cmdType;

            /// <summary>
            /// 指令物体实体位置
            /// </summary>
            public Vector3 EntityPos
            {
                get { return _entityPos; }
                set { _entityPos = value; }
            }
            /// <summary>
            /// 指令物体自身的可见性
            /// </summary>
            public bool SelfActive
            {
                get => _selfActive;
                set => _selfActive = value;
            }
            /// <summary>
            /// 指令物体所在层级及所有祖先层级的可见性
            /// </summary>
            public bool GroupActive
            {
                get => _groupActive;
                set => _groupActive = value;
            }
            private bool _selfActive = true;
            private bool _groupActive = true;

            /// <summary>
            /// 指令ID
            /// </summary>
            public string CmdID
            {
                get => _cmdID;
                set => _cmdID = value;
            }
            /// <summary>
            /// 指令名称
            /// </summary>
            public string CmdName
            {
                get => _cmdName;
                set => _cmdName = value;
            }
            /// <summary>
            /// 颜色
            /// </summary>
            public Color? Color
            {
                get => _color;
                set => _color = value;
            }
            /// <summary>
            /// 指令类型
            /// </summary>
            public CmdType CmdType
            {
                get => _cmdType;
                set => _cmdType = value;
            }
        }

        /// <summary>
        /// Per-frame budgets for the coroutines. Loading counts 1 for each spawn the pool reports
        /// it can serve and 2 for each other spawn, and yields at 250. Unloading counts 1 per
        /// marker and 1 per handle, and yields at 200.
        /// </summary>
        public const int LoadCmdItemCountEachFrame = 250;
        public const int InstanceCmdItemCountEachFrame = 100;
        public const int UnloadCmdItemCountEachFrame = 200;

        private LocalizationComponent _localizationComponent;
        private ConstantComponent _constantComponent;

        /// <summary>
        /// Pool that hands out markers and handles and takes them back. Markers are requested and
        /// returned by CmdType, with a factory method from this component.
        /// </summary>
        private ItemPoolComponent _itemPoolComponent;
        /// <summary>
        /// Supplies the prefabs that InstantiateGo and InstantiateBezierPointGo instantiate.
        /// </summary>
        private LoadedComponent _loadedComponent;

        /// <summary>
        /// 贝塞尔点节点
        /// </summary>
        private Transform _bezierPointRoot;
        
        /// <summary>
        /// 指令物体根节点
        /// </summary>
        private Transform _cmdItemRoot;
        /// <summary>
        /// 绕点飞指令根节点
        /// </summary>
        private Transform _aroundCmdRoot;
        /// <summary>
        /// 绕点平稳飞指令根节点
        /// </summary>
        private Transform _aroundHCmdRoot;
        /// <summary>
        /// 绕点飞并加减速指令根节点
        /// </summary>
        private Transform _aroundDCmdRoot;

        /// <summary>
        /// 计算指令根节点
        /// </summary>
        private Transform _calCmdRoot;

        /// <summary>
        /// 悬停指令根节点
        /// </summary>
        private Transform _intdevCmdRoot;

        /// <summary>
        /// 降落指令根节点
        /// </summary>
        private Transform _landCmdRoot;
        /// <summary>
        /// 直线飞行器指令根节点
        /// </summary>
        private Transform _move3DCmdRoot;
        /// <summary>
        /// 起飞指令根节点
        /// </summary>
        private Transform _takeOffCmdRoot;

        /// <summary>
        /// 贝塞尔曲线飞行器指令根节点
        /// </summary>
        private Transform _bezierCurveCmdRoot;
        
        /// <summary>
        /// Parent for RGBGradient markers. Like the other per-type roots, InitComponent creates it
        /// under _cmdItemRoot.
        /// </summary>
        private Transform _rgbGradientCmdRoot;
        
        private Transform _hsvGradientCmdRoot;
        private Transform _circleCmdRoot;

        /// <summary>
        /// 指令物体字典
        /// </summary>
        private Dictionary<string, CmdItem> _cmdItemDic;

        /// <summary>
        /// 贝塞尔点物体字典
        /// </summary>
        private Dictionary<string, List<BezierPoint>> _bezierPointDic;

        /// <summary>
        /// Built once in InitComponent and shared by every marker. IntDev, RGBGradient and
        /// HSVGradient markers get the box mesh, and all other command types get the sphere mesh.
        /// </summary>
        private SphereShapeMesh _sphereShapeMesh;
        private BoxShapeMesh _boxShapeMesh;
        
        /// <summary>
        /// Creates the control-point handles of one curved-path command and stores them under
        /// cmdID, replacing any list already there. Integer start, target and control coordinates
        /// are converted to scene positions with GameUtility.ToUnityVector3. Bezier3 gets one
        /// handle and Bezier4 gets two; any other curve type throws ArgumentOutOfRangeException.
        /// Each handle takes GroupActive from showCmd and starts with SelfActive false.
        /// </summary>
        private void LoadBezierPoint(BezierCurveCmdData bezierCurveCmdData, string cmdID, bool showCmd)
        {
            Vector3 exchangeStartPos = GameUtility.ToUnityVector3(new Vector3Int(bezierCurveCmdData.StartX, bezierCurveCmdData.StartY, bezierCurveCmdData.StartZ));
            Vector3 exchangeTargetPos = GameUtility.ToUnityVector3(new Vector3Int(bezierCurveCmdData.TargetX, bezierCurveCmdData.TargetY, bezierCurveCmdData.TargetZ));
            switch (bezierCurveCmdData.BezierCurveType)
            {
                case BezierCurveType.Bezier3:
                    Vector3 exchangeBezier3Point1Pos = GameUtility.ToUnityVector3(new Vector3Int(bezierCurveCmdData.Bezier3Point1X,
                        bezierCurveCmdData.Bezier3Point1Y, bezierCurveCmdData.Bezier3Point1Z));
                    BezierPointData bezier3Point1Data = new BezierPointData
                    {
                        CmdID = cmdID,
                        BezierPointType = BezierPointType.Bezier3Point1,
                        EntityPos = exchangeBezier3Point1Pos,
                        GroupActive = showCmd,
                        SelfActive = false,
                    };
                    // The order is parent, then data, then line. SetBezierPointData sets the
                    // position that SetLineRenderer reads for the middle vertex.
                    BezierPoint bezier3Point1 = _itemPoolComponent.SpawnBezierPoint(InstantiateBezierPointGo);
                    bezier3Point1.transform.SetParent(_bezierPointRoot);
                    bezier3Point1.SetBezierPointData(bezier3Point1Data);
                    // A Bezier3 handle's line runs from the curve start, through the handle, to
                    // the target.
                    bezier3Point1.SetLineRenderer(exchangeStartPos, exchangeTargetPos);
                    // Capacity 2 covers the largest handle count any curve type needs.
                    _bezierPointDic[cmdID] = new List<BezierPoint>(2){bezier3Point1,};
                    break;
                case BezierCurveType.Bezier4:
                    Vector3Int bezier4Point1Pos = new Vector3Int(bezierCurveCmdData.Bezier4Point1X, bezierCurveCmdData.Bezier4Point1Y, bezierCurveCmdData.Bezier4Point1Z);
                    Vector3Int bezier4Point2Pos = new Vector3Int(bezierCurveCmdData.Bezier4Point2X, bezierCurveCmdData.Bezier4Point2Y, bezierCurveCmdData.Bezier4Point2Z);
                    Vector3 exchangeBezier4Point1Pos = GameUtility.ToUnityVector3(bezier4Point1Pos);
                    Vector3 exchangeBezier4Point2Pos = GameUtility.ToUnityVector3(bezier4Point2Pos);
                    BezierPointData bezier4Point1Data = new BezierPointData
                    {
                        CmdID = cmdID,
                        BezierPointType = BezierPointType.Bezier4Point1,
                        EntityPos = exchangeBezier4Point1Pos,
                        GroupActive = showCmd,
                        SelfActive = false,
                    };
                
                    BezierPointData bezier4Point2Data = new BezierPointData
                    {
                        CmdID = cmdID,
                        BezierPointType = BezierPointType.Bezier4Point2,
                        EntityPos = exchangeBezier4Point2Pos,
                        GroupActive = showCmd,
                        SelfActive = false,
                    };
                    BezierPoint spawnBezier4Point1 = _itemPoolComponent.SpawnBezierPoint(InstantiateBezierPointGo);
                    spawnBezier4Point1.transform.SetParent(_bezierPointRoot);
                    spawnBezier4Point1.SetBezierPointData(bezier4Point1Data);
                    // With scene positions S for start, P1, P2 and T for target, the first handle
                    // draws S→P1→P2 and the second draws P1→P2→T. Together they trace the whole
                    // control polygon, with the P1→P2 segment drawn by both.
                    spawnBezier4Point1.SetLineRenderer(exchangeStartPos, exchangeBezier4Point2Pos);
                    BezierPoint spawnBezier4Point2 = _itemPoolComponent.SpawnBezierPoint(InstantiateBezierPointGo);
                    spawnBezier4Point2.transform.SetParent(_bezierPointRoot);
                    spawnBezier4Point2.SetBezierPointData(bezier4Point2Data);
                    spawnBezier4Point2.SetLineRenderer(exchangeBezier4Point1Pos, exchangeTargetPos);
                    _bezierPointDic[cmdID] = new List<BezierPoint>(2){spawnBezier4Point1, spawnBezier4Point2};
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Factory the pool calls to create a marker. It picks the prefab and parent by CmdType and
        /// instantiates the prefab under that parent; unmapped types throw
        /// ArgumentOutOfRangeException. The load coroutines re-parent by their own copy of this
        /// table, so the two tables must list the same types.
        /// </summary>
        private GameObject InstantiateGo(CmdType cmdType)
        {
            (GameObject goPrefab, Transform parent) = cmdType switch
            {
                CmdType.Cal => (_loadedComponent.CalCmdPrefab, _calCmdRoot),
                CmdType.TakeOff => (_loadedComponent.TakeOffCmdPrefab, _takeOffCmdRoot),
                CmdType.Land => (_loadedComponent.LandCmdPrefab, _landCmdRoot),
                CmdType.Move3D => (_loadedComponent.Move3DCmdPrefab, _move3DCmdRoot),
                CmdType.Around => (_loadedComponent.AroundCmdPrefab, _aroundCmdRoot),
                CmdType.AroundH => (_loadedComponent.AroundHCmdPrefab, _aroundHCmdRoot),
                CmdType.AroundD => (_loadedComponent.AroundDCmdPrefab, _aroundDCmdRoot),
                CmdType.IntDev => (_loadedComponent.IntDevCmdPrefab, _intdevCmdRoot),
                CmdType.BezierCurve => (_loadedComponent.BezierCurveCmdPrefab, _bezierCurveCmdRoot),
                CmdType.RGBGradient => (_loadedComponent.RgbGradientCmdPrefab, _rgbGradientCmdRoot),
                CmdType.HSVGradient => (_loadedComponent.HsvGradientCmdPrefab, _hsvGradientCmdRoot),
                CmdType.Circle => (_loadedComponent.CircleCmdPrefab, _circleCmdRoot),
                _ => throw new ArgumentOutOfRangeException(nameof(cmdType), cmdType, null)
            };

            return Instantiate(goPrefab, parent);
        }
        
        /// <summary>
        /// Factory the pool calls to create a handle. The prefab is instantiated directly under
        /// _bezierPointRoot.
        /// </summary>
        private GameObject InstantiateBezierPointGo()
        {
            return Instantiate(_loadedComponent.BezierPointPrefab, _bezierPointRoot);
        }

        

        /// <summary>
        /// Must run before every other public method and coroutine. It fetches the framework
        /// components, then builds the hierarchy: CmdItemRoot goes under this component's
        /// transform, and every per-type root and BezierPointRoot go under CmdItemRoot. It also
        /// creates the two dictionaries and the shared meshes.
        /// </summary>
        public void InitComponent()
        {
            _localizationComponent = GameEntry.LocalizationComponent;
            _constantComponent = GameEntry.ConstantComponent;
            _itemPoolComponent = GameEntry.ItemPoolComponent;
            _loadedComponent = GameEntry.LoadedComponent;
            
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
            _bezierCurveCmdRoot = new GameObject(BEZIERCURVE_CMD_ITEM_ROOT_NAME).transform;
            _bezierCurveCmdRoot.SetParent(_cmdItemRoot);
            _bezierPointRoot = new GameObject(BEZIER_POINT_ROOT_NAME).transform;
            _bezierPointRoot.SetParent(_cmdItemRoot);
            _rgbGradientCmdRoot = new GameObject(RGB_GRADIENT_CMD_ITEM_ROOT_NAME).transform;
            _rgbGradientCmdRoot.SetParent(_cmdItemRoot);
            _hsvGradientCmdRoot = new GameObject(HSV_GRADIENT_CMD_ITEM_ROOT_NAME).transform;
            _hsvGradientCmdRoot.SetParent(_cmdItemRoot);
            _circleCmdRoot = new GameObject(CIRCLE_CMD_ITEM_ROOT_NAME).transform;
            _circleCmdRoot.SetParent(_cmdItemRoot);
            // Both dictionaries are keyed by command ID. Handle lists are created only by
            // LoadBezierPoint, which runs for BezierCurve commands loaded through LoadCmdItemsCor
            // and when SetBezierCurveType rebuilds an existing entry.
            _cmdItemDic = new Dictionary<string, CmdItem>();
            _bezierPointDic = new Dictionary<string, List<BezierPoint>>();
            
            // The two meshes are made once here instead of per marker; SetCmdItemData assigns them
            // as sharedMesh.
            _sphereShapeMesh = new SphereShapeMesh(0.5f, 12, 8);
            _boxShapeMesh = new BoxShapeMesh(1f, 1f, 1f, MeshPivot.Center, false);
        }

        /// <summary>
        /// 设置指令物体组树中当前指令物体自身是否可见，及贝塞尔点
        /// </summary>
        /// <param name="cmdID">要处理的指令物体ID</param>
        /// <param name="isActive">是否可见</param>
        public void SetSelfActive(string cmdID, bool isActive)
        {
            // The indexer throws KeyNotFoundException for an unknown ID, unlike SetEntityPos and
            // SetEntityColor, which ignore one.
            var cmdItem = _cmdItemDic[cmdID];
            cmdItem.SetSelfActive(isActive);
            if (_bezierPointDic.TryGetValue(cmdID, out List<BezierPoint> bezierPointList))
            {
                // The handles' group flag follows the marker's resulting IsActive rather than
                // isActive itself. They therefore follow the marker whichever of its two flags hid
                // it.
                bool isBezierPointsActive = cmdItem.IsActive;
                foreach (BezierPoint bezierPoint in bezierPointList)
                {
                    bezierPoint.SetGroupActive(isBezierPointsActive);
                }
            }
        }

        /// <summary>
        /// 仅设置指令物体对应的贝塞尔点自身是否可见
        /// </summary>
        /// <param name="cmdID">要处理的指令物体ID</param>
        /// <param name="isActive">是否可见</param>
        public void TrySetBezierPointSelfActive(string cmdID, bool isActive)
        {
            // Changes only the handles' own flag, leaving their group flag as it is. It does
            // nothing for a command without handles, which covers every type other than
            // BezierCurve.
            if (_bezierPointDic.TryGetValue(cmdID, out List<BezierPoint> bezierPointList))
            {
                foreach (BezierPoint bezierPoint in bezierPointList)
                {
                    bezierPoint.SetSelfActive(isActive);
                }
            }
        }

        /// <summary>
        /// 设置指令物体组树中当前指令物体的祖先是否可见，及贝塞尔点
        /// </summary>
        /// <param name="cmdID">要处理的指令物体ID</param>
        /// <param name="isActive">是否可见</param>
        public void SetGroupActive(string cmdID, bool isActive)
        {
            // Like SetSelfActive, this throws for an unknown ID. It then passes the marker's
            // resulting IsActive to the handles as their group flag.
            var cmdItem = _cmdItemDic[cmdID];
            cmdItem.SetGroupActive(isActive);
            if (_bezierPointDic.TryGetValue(cmdID, out List<BezierPoint> bezierPointList))
            {
                bool isBezierPointsActive = cmdItem.IsActive;
                foreach (BezierPoint bezierPoint in bezierPointList)
                {
                    bezierPoint.SetGroupActive(isBezierPointsActive);
                }
            }
        }

        /// <summary>
        /// 修改指令物体位置
        /// </summary>
        /// <param name="cmdID">要处理的指令物体ID</param>
        /// <param name="position">要设置的位置</param>
        public void SetEntityPos(string cmdID, Vector3 position)
        {
            // Unknown IDs are ignored. The marker's SetPosition updates both its data and its
            // transform.
            if (_cmdItemDic.TryGetValue(cmdID, out CmdItem cmdItem))
            {
                cmdItem.SetPosition(position);
            }
        }

        /// <summary>
        /// 修改指令物体颜色
        /// </summary>
        /// <param name="cmdID">要处理的指令物体ID</param>
        /// <param name="color">要设置的颜色</param>
        public void SetEntityColor(string cmdID, Color color)
        {
            // Unknown IDs are ignored. The colour is stored in the marker's data and applied to
            // its own material.
            if (_cmdItemDic.TryGetValue(cmdID, out CmdItem cmdItem))
            {
                cmdItem.SetColor(color);
            }
        }

        /// <summary>
        /// 仅取消选中指令对应的指令物体
        /// </summary>
        /// <param name="cmdID">要处理的指令物体ID</param>
        public void DeselectCmdOnly(string cmdID)
        {
            // Turns the highlight off, then restores the sizes and hides the gizmo. The handles'
            // self flag, which SelectCmdOnly turned on, is left as it is.
            if (_cmdItemDic.TryGetValue(cmdID, out CmdItem cmdItem))
            {
                cmdItem.ConstantOffImmediate();
                cmdItem.Deselect();
            }
        }

        /// <summary>
        /// 仅选中指令对应的指令物体
        /// </summary>
        /// <param name="cmdID">要处理的指令物体ID</param>
        public void SelectCmdOnly(string cmdID)
        {
            // Highlights the marker in the configured selection colour, enlarges it and shows its
            // gizmo. It then turns on the self flag of the command's handles so they appear with
            // the marker. It does nothing for an unknown ID.
            if (_cmdItemDic.TryGetValue(cmdID, out CmdItem cmdItem))
            {
                cmdItem.ConstantOnImmediate(_constantComponent.GoSelectedColor);
                cmdItem.Selected();
                TrySetBezierPointSelfActive(cmdID, true);
            }
        }
        
        /// <summary>
        /// 仅取消选中指令对应的贝塞尔点物体
        /// </summary>
        /// <param name="cmdID">要处理的指令物体ID</param>
        /// <param name="bezierPointType">要处理的贝塞尔点类型</param>
        public void DeselectBezierPointOnly(string cmdID, BezierPointType bezierPointType)
        {
            // Acts on the first handle of the requested type. Nothing happens when the command has
            // no handles or none of that type, for example Bezier4Point2 on a Bezier3 command.
            if (_bezierPointDic.TryGetValue(cmdID, out List<BezierPoint> bezierPointList))
            {
                BezierPoint bezierPoint = bezierPointList.FirstOrDefault(bezierPoint => bezierPoint.BezierPointType == bezierPointType);
                if (bezierPoint != null)
                {
                    bezierPoint.ConstantOffImmediate();
                    bezierPoint.Deselect();
                }
            }
        }
        
        /// <summary>
        /// 仅选中指令对应的贝塞尔点物体
        /// </summary>
        /// <param name="cmdID">要处理的指令物体ID</param>
        /// <param name="bezierPointType">要处理的贝塞尔点类型</param>
        public void SelectBezierPointOnly(string cmdID, BezierPointType bezierPointType)
        {
            // Same lookup as DeselectBezierPointOnly. The handle is highlighted in the configured
            // selection colour and its gizmo is shown if it is active.
            if (_bezierPointDic.TryGetValue(cmdID, out List<BezierPoint> bezierPointList))
            {
                BezierPoint bezierPoint = bezierPointList.FirstOrDefault(bezierPoint => bezierPoint.BezierPointType == bezierPointType);
                if (bezierPoint != null)
                {
                    bezierPoint.ConstantOnImmediate(_constantComponent.GoSelectedColor);
                    bezierPoint.Selected();
                }
            }
        }

        /// <summary>
        /// 修改指令对应指令物体的贝塞尔曲线类型
        /// </summary>
        /// <param name="cmdID">要处理的指令物体ID</param>
        /// <param name="bezierCurveCmdData">贝塞尔曲线飞行器指令数据</param>
        public void SetBezierCurveType(string cmdID, BezierCurveCmdData bezierCurveCmdData)
        {
            // Rebuilds handles only for commands that already have a handle entry. The old handles
            // go back to the pool and the list is cleared, then LoadBezierPoint stores a new list
            // under cmdID. The new handles take the marker's current IsActive as their group flag
            // and start with their self flag false, even if the old handles were shown.
            if (_bezierPointDic.TryGetValue(cmdID, out List<BezierPoint> bezierPointList))
            {
                // 销毁之前的贝塞尔点物体
                foreach (BezierPoint bezierPoint in bezierPointList)
                {
                    _itemPoolComponent.UnSpawnBezierPoint(bezierPoint);
                }

                bezierPointList.Clear();
                
                // 创建新的贝塞尔点
                LoadBezierPoint(bezierCurveCmdData, cmdID, _cmdItemDic[cmdID].IsActive);
            }
        }

        /// <summary>
        /// 修改指令对应指令物体的贝塞尔曲线的中间点
        /// </summary>
        /// <param name="cmdID">要处理的指令物体ID</param>
        /// <param name="bezierCurveCmdData">贝塞尔曲线飞行器指令数据</param>
        public void SetBezierCurvePoint(string cmdID, BezierCurveCmdData bezierCurveCmdData)
        {
            // Moves existing handles in place without respawning them, and acts only when the
            // handle list matches the curve type. Bezier3 needs a single Bezier3Point1 handle, and
            // Bezier4 needs exactly two handles. If data says Bezier4 while one Bezier3 handle
            // exists, nothing changes, so SetBezierCurveType must run first when the type changes.
            if (_bezierPointDic.TryGetValue(cmdID, out List<BezierPoint> bezierPointList))
            {
                Vector3 exchangeStartPos = GameUtility.ToUnityVector3(new Vector3Int(bezierCurveCmdData.StartX, bezierCurveCmdData.StartY, bezierCurveCmdData.StartZ));
                Vector3 exchangeTargetPos = GameUtility.ToUnityVector3(new Vector3Int(bezierCurveCmdData.TargetX, bezierCurveCmdData.TargetY, bezierCurveCmdData.TargetZ));

                switch (bezierCurveCmdData.BezierCurveType)
                {
                    case BezierCurveType.Bezier3:
                        Vector3 exchangeBezier3Point1Pos = GameUtility.ToUnityVector3(new Vector3Int(bezierCurveCmdData.Bezier3Point1X,
                            bezierCurveCmdData.Bezier3Point1Y, bezierCurveCmdData.Bezier3Point1Z));
                        if (bezierPointList.Count == 1 && bezierPointList[0].BezierPointType == BezierPointType.Bezier3Point1)
                        {
                            // SetPosition comes before SetLineRenderer because the line's middle
                            // vertex is read from the stored position.
                            bezierPointList[0].SetPosition(exchangeBezier3Point1Pos);
                            bezierPointList[0].SetLineRenderer(exchangeStartPos, exchangeTargetPos);
                        }
                        break;
                    case BezierCurveType.Bezier4:
                        Vector3 exchangeBezier4Point1Pos = GameUtility.ToUnityVector3(new Vector3Int(bezierCurveCmdData.Bezier4Point1X,
                            bezierCurveCmdData.Bezier4Point1Y, bezierCurveCmdData.Bezier4Point1Z));
                        Vector3 exchangeBezier4Point2Pos = GameUtility.ToUnityVector3(new Vector3Int(bezierCurveCmdData.Bezier4Point2X,
                            bezierCurveCmdData.Bezier4Point2Y, bezierCurveCmdData.Bezier4Point2Z));
                        if (bezierPointList.Count == 2)
                        {
                            BezierPoint bezier4Point1 = bezierPointList.FirstOrDefault(bezierPoint => bezierPoint.BezierPointType == BezierPointType.Bezier4Point1);
                            if (bezier4Point1 != null)
                            {
                                bezier4Point1.SetPosition(exchangeBezier4Point1Pos);
                                // The line's end uses the new point 2 computed above, not the
                                // second handle's stored position. Both lines therefore match the
                                // new data even though the second handle moves only afterwards.
                                bezier4Point1.SetLineRenderer(exchangeStartPos, exchangeBezier4Point2Pos);
                            }

                            BezierPoint bezier4Point2 = bezierPointList.FirstOrDefault(bezierPoint => bezierPoint.BezierPointType == BezierPointType.Bezier4Point2);
                            if (bezier4Point2 != null)
                            {
                                bezier4Point2.SetPosition(exchangeBezier4Point2Pos);
                                bezier4Point2.SetLineRenderer(exchangeBezier4Point1Pos, exchangeTargetPos);
                            }
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// 获取指令对应指令物体的贝塞尔曲线的中间点
        /// </summary>
        /// <param name="cmdID">要获取的指令物体ID</param>
        /// <param name="bezierPointType">要获取的贝塞尔点类型</param>
        public Vector3? GetBezierPointPos(string cmdID, BezierPointType bezierPointType)
        {
            // Returns the stored EntityPos, not the transform position, so a handle moved only by
            // UpdatePosition reports its last stored position. Returns null when the command has
            // no handles or none of the requested type.
            if (_bezierPointDic.TryGetValue(cmdID, out List<BezierPoint> bezierPointList))
            {
                BezierPoint bezierPoint = bezierPointList.FirstOrDefault(bezierPoint => bezierPoint.BezierPointType == bezierPointType);
                if (bezierPoint != null)
                {
                    return bezierPoint.EntityPos;
                }
            }
            return null;
        }

        /// <summary>
        /// Spawns and registers a single marker, then yields once. Unlike LoadCmdItemsCor, it
        /// creates no control-point handles, even for a BezierCurve command, and does not query the
        /// pool first.
        /// </summary>
        public IEnumerator LoadCmdItemCor(string cmdID, Vector3 pos, BaseCmdData cmdData, bool showCmd)
        {
            string cmdName = _localizationComponent.GetEntityString(cmdData.CmdType);
            Color? color = null;
            // Only IntDev, RGBGradient and HSVGradient data carry a colour; the two Color32 values
            // convert to Color. For other types Color stays null, and SetCmdItemData then leaves
            // the material colour untouched.
            if (cmdData is IntDevCmdData intDevCmdData)
            {
                color = intDevCmdData.Color32;
            }
            else if (cmdData is RGBGradientCmdData rgbGradientCmdData)
            {
                color = rgbGradientCmdData.Color32;
            }
            else if (cmdData is HSVGradientCmdData hsvGradientCmdData)
            {
                color = hsvGradientCmdData.Color;
            }
            CmdItemData cmdItemData = new CmdItemData()
            {
                CmdID = cmdID,
                CmdName = cmdName,
                Color = color,
                CmdType = cmdData.CmdType,
                EntityPos = pos,
                GroupActive = showCmd,
            };
            
            CmdType cmdType = cmdData.CmdType;
            CmdItem cmdItem = _itemPoolComponent.SpawnCmdItem(cmdType, InstantiateGo);
            // Mirrors the parent table in InstantiateGo and throws ArgumentOutOfRangeException for
            // an unmapped type.
            Transform parent = cmdType switch
            {
                CmdType.Cal => _calCmdRoot,
                CmdType.TakeOff => _takeOffCmdRoot,
                CmdType.Land => _landCmdRoot,
                CmdType.Move3D => _move3DCmdRoot,
                CmdType.Around => _aroundCmdRoot,
                CmdType.AroundH => _aroundHCmdRoot,
                CmdType.AroundD => _aroundDCmdRoot,
                CmdType.IntDev => _intdevCmdRoot,
                CmdType.BezierCurve => _bezierCurveCmdRoot,
                CmdType.RGBGradient => _rgbGradientCmdRoot,
                CmdType.HSVGradient => _hsvGradientCmdRoot,
                CmdType.Circle => _circleCmdRoot,
                _ => throw new ArgumentOutOfRangeException()
            };
            cmdItem.transform.SetParent(parent);

            // Box mesh for the three coloured types, sphere mesh for everything else; the same
            // rule appears in LoadCmdItemsCor.
            Mesh targetMesh = cmdType == CmdType.IntDev || cmdType == CmdType.RGBGradient || cmdType == CmdType.HSVGradient ? _boxShapeMesh.ShapeMesh : _sphereShapeMesh.ShapeMesh;
            cmdItem.SetCmdItemData(cmdItemData, targetMesh);
            // Assignment overwrites any existing entry for the same ID.
            _cmdItemDic[cmdID] = cmdItem;
            yield return null;
        }

        /// <summary>
        /// Loads a batch of markers, spreading the work across frames. Each tuple gives an ID, a
        /// scene position and the command data, and every marker gets showCmd as its group flag.
        /// BezierCurve commands also get their handles. The coroutine yields whenever the weighted
        /// count reaches LoadCmdItemCountEachFrame, and once more at the end, so even an empty
        /// array takes one frame.
        /// </summary>
        public IEnumerator LoadCmdItemsCor((string cmdId, Vector3 pos, BaseCmdData cmdData)[] tuples, bool showCmd)
        {
            int loadedCount = 0;
            foreach ((string cmdId, Vector3 pos, BaseCmdData cmdData) in tuples)
            {
                string cmdName = _localizationComponent.GetEntityString(cmdData.CmdType);
                Color? color = null;
                if (cmdData is IntDevCmdData intDevCmdData)
                {
                    color = intDevCmdData.Color32;
                }
                else if (cmdData is RGBGradientCmdData rgbGradientCmdData)
                {
                    color = rgbGradientCmdData.Color32;
                }
                else if (cmdData is HSVGradientCmdData hsvGradientCmdData)
                {
                    color = hsvGradientCmdData.Color;
                }
                CmdItemData cmdItemData = new CmdItemData()
                {
                    CmdID = cmdId,
                    CmdName = cmdName,
                    Color = color,
                    CmdType = cmdData.CmdType,
                    EntityPos = pos,
                    GroupActive = showCmd,
                };
                
                CmdType cmdType = cmdData.CmdType;
                // Read before the spawn call so that it describes the pool as it was before this
                // item was taken. A true answer weighs 1 in the frame budget and a false answer
                // weighs 2.
                bool canSpawn = _itemPoolComponent.CanSpawnCmdItem(cmdType);
                CmdItem cmdItem = _itemPoolComponent.SpawnCmdItem(cmdType, InstantiateGo);
                Transform parent = cmdType switch
                {
                    CmdType.Cal => _calCmdRoot,
                    CmdType.TakeOff => _takeOffCmdRoot,
                    CmdType.Land => _landCmdRoot,
                    CmdType.Move3D => _move3DCmdRoot,
                    CmdType.Around => _aroundCmdRoot,
                    CmdType.AroundH => _aroundHCmdRoot,
                    CmdType.AroundD => _aroundDCmdRoot,
                    CmdType.IntDev => _intdevCmdRoot,
                    CmdType.BezierCurve => _bezierCurveCmdRoot,
                    CmdType.RGBGradient => _rgbGradientCmdRoot,
                    CmdType.HSVGradient => _hsvGradientCmdRoot,
                    CmdType.Circle => _circleCmdRoot,
                    _ => throw new ArgumentOutOfRangeException()
                };
                cmdItem.transform.SetParent(parent);
                Mesh targetMesh = cmdType == CmdType.IntDev || cmdType == CmdType.RGBGradient || cmdType == CmdType.HSVGradient ? _boxShapeMesh.ShapeMesh : _sphereShapeMesh.ShapeMesh;
                cmdItem.SetCmdItemData(cmdItemData, targetMesh);
                _cmdItemDic[cmdId] = cmdItem;
                // Handles are created only when the type is BezierCurve and the data really is
                // BezierCurveCmdData. Data of another class with that type gets a marker but no
                // handles.
                if (cmdType == CmdType.BezierCurve)
                {
                    if (cmdData is BezierCurveCmdData bezierCurveCmdData)
                    {
                        LoadBezierPoint(bezierCurveCmdData, cmdId, showCmd);
                    }
                }

                // With a budget of 250, a run of spawns the pool can serve yields after every 250
                // markers. A run it cannot serve yields after every 125, since each of those
                // counts 2. Handles created above add nothing to the count.
                if (canSpawn)
                {
                    loadedCount++;
                }
                else
                {
                    loadedCount += 2;
                }

                // The count is reset before yielding, so each frame starts its budget from zero.
                if (loadedCount >= LoadCmdItemCountEachFrame)
                {
                    loadedCount = 0;
                    yield return null;
                }
            }
            yield return null;
        }

        /// <summary>
        /// Unloads the given IDs over several frames. Each removed marker and each of its handles
        /// counts 1 toward UnloadCmdItemCountEachFrame, and IDs not in the dictionary are skipped
        /// without counting. For example, Bezier4 commands cost 3 each, so the budget of 200 is
        /// reached on the 67th such command, at 201.
        /// </summary>
        public IEnumerator UnloadCmdItemsCor(params string[] cmdIDs)
        {
            int unloadedCount = 0;
            foreach (string cmdId in cmdIDs)
            {
                // The Remove overload with an out parameter deletes the entry and returns the
                // marker in one lookup. The marker goes back to the pool under its own CmdType.
                if (_cmdItemDic.Remove(cmdId, out CmdItem cmdItem))
                {
                    _itemPoolComponent.UnSpawnCmdItem(cmdItem.CmdType, cmdItem);
                    unloadedCount++;
                    if (_bezierPointDic.TryGetValue(cmdId, out List<BezierPoint> bezierPointList))
                    {
                        foreach (BezierPoint bezierPoint in bezierPointList)
                        {
                            _itemPoolComponent.UnSpawnBezierPoint(bezierPoint);
                            unloadedCount++;
                        }
                        // The handle entry is removed only after every handle in it has gone back
                        // to the pool.
                        _bezierPointDic.Remove(cmdId);
                    }

                    // The budget is checked only after a successful removal, so a long run of
                    // unknown IDs never yields partway through the loop.
                    if (unloadedCount >= UnloadCmdItemCountEachFrame)
                    {
                        unloadedCount = 0;
                        yield return null;
                    }
                }
            }
            // The final yield runs even when nothing was unloaded, so the coroutine always spans
            // at least one frame.
            yield return null;
        }

        /// <summary>
        /// Returns every marker and then every handle to the pool, clearing each dictionary after
        /// its loop. The count carries over from the marker phase into the handle phase. There the
        /// budget is checked after each whole list, so a frame can go slightly past 200: a count of
        /// 199 plus a two-handle list gives 201.
        /// </summary>
        public IEnumerator UnloadAllCmdItemsCor()
        {
            int unloadedCount = 0;
            // The marker dictionary is enumerated across yields and cleared only after the loop.
            // It must not be changed while this coroutine is suspended, because changing a
            // Dictionary during enumeration makes its enumerator throw InvalidOperationException.
            foreach (CmdItem v in _cmdItemDic.Values)
            {
                _itemPoolComponent.UnSpawnCmdItem(v.CmdType, v);
                if (++unloadedCount >= UnloadCmdItemCountEachFrame)
                {
                    unloadedCount = 0;
                    yield return null;
                }
            }
            _cmdItemDic.Clear();
            // Handle lists are enumerated across yields in the same way, so _bezierPointDic must
            // also stay unchanged until the loop ends.
            foreach (List<BezierPoint> bezierPointList in _bezierPointDic.Values)
            {
                foreach (BezierPoint bezierPoint in bezierPointList)
                {
                    _itemPoolComponent.UnSpawnBezierPoint(bezierPoint);
                    unloadedCount++;
                }
                if (unloadedCount >= UnloadCmdItemCountEachFrame)
                {
                    unloadedCount = 0;
                    yield return null;
                }
            }
            _bezierPointDic.Clear();
            yield return null;
        }
    }
}
