/*
 * Turns pointer events on editor items into hover highlighting, selection and drags, and commits
 * each finished drag through the design procedure. Callers use the public PointerEnter,
 * PointerExit, PointerDown, InitializePotentialDrag, BeginDrag, Drag and EndDrag methods, and each
 * one switches on the concrete item type and forwards to a typed overload. On press,
 * InitializePotentialDrag records the start position and, for shapes, commands and curve handles,
 * builds a constraint plane and an optional axis. BeginDrag then sets the dragging flag and an
 * operation, Drag moves the item every frame by the pointer's motion, and EndDrag puts the item
 * back at its start before passing the dragged position to the procedure's Set methods. All item
 * types share the drag fields, so only one drag can run at a time, and ClearController resets
 * them.
 */
using System;
using GameFramework;
using UnityGameFramework.Runtime;
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// Keeps at most one hovered item and one drag. Every public entry point checks the procedure's
    /// operation or the dragging flag before it touches that state.
    /// </summary>
    public class PointerEntityController
    {

        /// <summary>
        /// Owns selection, the current operation and the positions. Every live and committed
        /// position change in this class goes through it.
        /// </summary>
        private readonly ProcedureDesign _procedureDesign;
        private readonly ConstantComponent _constantComponent;
        /// <summary>
        /// Supplies the active gizmo axis for each shape, for each command and for all curve
        /// handles, plus the global or local switch used by shape drags.
        /// </summary>
        private readonly GLAxisComponent _glAxisComponent;
        /// <summary>
        /// Camera.main is read once at construction, so a later change of the main camera is not
        /// picked up.
        /// </summary>
        private readonly Camera _targetCamera;

        /// <summary>
        /// True while an item is hovered. PointerExit and ClearController clear this state.
        /// </summary>
        public bool IsHoverEntity => _hoverItemObject != null;

        /// <summary>
        /// The components are cached from GameEntry here, so they are looked up once only.
        /// </summary>
        public PointerEntityController(ProcedureDesign procedureDesign)
        {
            _procedureDesign = procedureDesign;
            _constantComponent = GameEntry.ConstantComponent;
            _glAxisComponent = GameEntry.GLAxisComponent;
            _targetCamera = Camera.main;
        }

        /// <summary>
        /// Drops hover and drag state. It does not restore any item's colour and does not reset the
        /// procedure's operation.
        /// </summary>
        public void ClearController()
        {
            _isDragging = false;
            _beforePos = _dragPoint = _dragDelta = _singleAxis = Vector3.zero;
            // -1 means no command drag type has been chosen yet.
            _dragType = -1;
            _hoverItemObject = null;
            _blockItem = null;
        }

        /// <summary>
        /// Hover, selection and new drags only run while no operation is active. BeginDrag sets a
        /// Moving operation, so these stay blocked until EndDrag sets None again.
        /// </summary>
        private bool CanPointerItem()
        {
            return _procedureDesign.Operation == Operation.None;
        }

        /// <summary>
        /// Takes an item out of the hover colour. A selected item goes back to the selected colour,
        /// and any other item has its constant colour turned off. Item types not listed here are
        /// left unchanged.
        /// </summary>
        private void CancelHoverItem(ItemObject itemObject)
        {
            var c = _constantComponent.GoSelectedColor;
            switch (itemObject)
            {
                case ShapeItemComponent.ShapeItem shapeItem:
                {
                    var shapeId = shapeItem.ShapeID;
                    if (_procedureDesign.PickController.IsSelectedShape(shapeId))
                    {
                        shapeItem.ConstantOnImmediate(c);
                    }
                    else
                    {
                        shapeItem.ConstantOffImmediate();
                    }

                    break;
                }
                case ShapePointItemComponent.ShapePointItem shapePointItem:
                {
                    var shapePointId = shapePointItem.ShapePointID;
                    if (_procedureDesign.PickController.IsSelectedShapePoint(shapePointId))
                    {
                        shapePointItem.ConstantOnImmediate(c);
                    }
                    else
                    {
                        shapePointItem.ConstantOffImmediate();
                    }

                    break;
                }
                case DroneItemComponent.DroneItem droneItem:
                {
                    var droneId = droneItem.DroneID;
                    if (_procedureDesign.PickController.IsSelectedDrone(droneId))
                    {
                        droneItem.ConstantOnImmediate(c);
                    }
                    else
                    {
                        droneItem.ConstantOffImmediate();
                    }

                    break;
                }
                case CmdItemComponent.CmdItem cmdItem:
                {
                    var cmdId = cmdItem.CmdID;
                    if (_procedureDesign.PickController.IsSelectedCmd(cmdId))
                    {
                        cmdItem.ConstantOnImmediate(c);
                    }
                    else
                    {
                        cmdItem.ConstantOffImmediate();
                    }

                    break;
                }
                // A handle's selection is checked by its command ID together with its
                // BezierPointType.
                case CmdItemComponent.BezierPoint bezierPoint:
                {
                    var cmdId = bezierPoint.CmdID;
                    var bezierPointType = bezierPoint.BezierPointType;
                    if (_procedureDesign.PickController.IsSelectedBezierPoint(cmdId, bezierPointType))
                    {
                        bezierPoint.ConstantOnImmediate(c);
                    }
                    else
                    {
                        bezierPoint.ConstantOffImmediate();
                    }

                    break;
                }
                // Specific shapes use the same shape selection set as ordinary shapes.
                case SpecificShapeItemComponent.SpecificShapeItem specificShapeItem:
                {
                    var shapeId = specificShapeItem.ShapeID;
                    if (_procedureDesign.PickController.IsSelectedShape(shapeId))
                    {
                        specificShapeItem.ConstantOnImmediate(c);
                    }
                    else
                    {
                        specificShapeItem.ConstantOffImmediate();
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Applies the hover colour whether or not the item is selected. Item types not listed here
        /// are ignored.
        /// </summary>
        private void HoverItem(ItemObject itemObject)
        {
            var c = _constantComponent.GoHoverColor;
            switch (itemObject)
            {
                case ShapeItemComponent.ShapeItem shapeItem:
                    shapeItem.ConstantOnImmediate(c);
                    break;
                case ShapePointItemComponent.ShapePointItem shapePointItem:
                    shapePointItem.ConstantOnImmediate(c);
                    break;
                case DroneItemComponent.DroneItem droneItem:
                    droneItem.ConstantOnImmediate(c);
                    break;
                case CmdItemComponent.CmdItem cmdItem:
                    cmdItem.ConstantOnImmediate(c);
                    break;
                case CmdItemComponent.BezierPoint bezierPoint:
                    bezierPoint.ConstantOnImmediate(c);
                    break;
                case SpecificShapeItemComponent.SpecificShapeItem specificShapeItem:
                    specificShapeItem.ConstantOnImmediate(c);
                    break;
            }
        }
        
        /// <summary>
        /// Runs on press, before BeginDrag. It stores the start position and the plane that later
        /// pointer rays are intersected with. If the shape is not selected, nothing is written and
        /// the earlier drag fields stay as they were.
        /// </summary>
        private void InitializePotentialDrag(ShapeItemComponent.ShapeItem shapeItem)
        {
            var shapeId = shapeItem.ShapeID;
            var entityPos = shapeItem.EntityPos;
            if (_procedureDesign.PickController.IsSelectedShape(shapeId))
            {
                _beforePos = entityPos;

                var glAxis = _glAxisComponent.GetShapeGLAxis(shapeId);
                _dragPoint = Vector3.zero;
                _dragDelta = Vector3.zero;

                var forward = Vector3.forward;
                var right = Vector3.right;
                var up = Vector3.up;
                // In local mode the shape's own forward, right and up vectors replace the world
                // axes, so axis and plane drags follow the shape's rotation.
                if (!_glAxisComponent.IsGlobal)
                {
                    var (_, forward1, right1, up1) = shapeItem.GetVector3s();
                    forward = forward1;
                    right = right1;
                    up = up1;
                }

                // Single-axis modes return an axis and a zero normal. Plane modes return the
                // normal of the plane, which is the axis not in it: XY uses forward. XYZ drags in
                // a plane facing the camera. Any other value, None included, throws.
                var (axis, normal) = glAxis switch
                {
                    GLAxis.X => (right, Vector3.zero),
                    GLAxis.Y => (up, Vector3.zero),
                    GLAxis.Z => (forward, Vector3.zero),
                    GLAxis.XY => (Vector3.zero, forward),
                    GLAxis.XZ => (Vector3.zero, up),
                    GLAxis.YZ => (Vector3.zero, right),
                    GLAxis.XYZ => (Vector3.zero, _targetCamera.transform.forward),
                    _ => throw new ArgumentOutOfRangeException()
                };
                // With an axis, GetPlane builds a plane that contains the axis and faces the
                // camera. Otherwise the plane passes through the start position with the chosen
                // normal.
                _plane = axis == Vector3.zero ? new Plane(normal, _beforePos) : GetPlane(_beforePos, axis,
                    _targetCamera);

                // A nonzero value tells Drag to project each frame's motion onto this axis.
                _singleAxis = axis;
            }
        }

        /// <summary>
        /// Shape point drags follow raycasts rather than a plane, so only the start position is
        /// needed for EndDrag.
        /// </summary>
        private void InitializePotentialDrag(ShapePointItemComponent.ShapePointItem shapePointItem)
        {
            var shapePointId = shapePointItem.ShapePointID;
            if (_procedureDesign.PickController.IsSelectedShapePoint(shapePointId))
            {
                _beforePos = shapePointItem.EntityPos;
            }
        }

        /// <summary>
        /// Drones snap to ground blocks by raycast, so like shape points they only need the start
        /// position.
        /// </summary>
        private void InitializePotentialDrag(DroneItemComponent.DroneItem droneItem)
        {
            var droneId = droneItem.DroneID;
            if (_procedureDesign.PickController.IsSelectedDrone(droneId))
            {
                _beforePos = droneItem.EntityPos;
            }
        }

        /// <summary>
        /// Commands always use world axes and ignore the global or local switch. A None axis sets
        /// nothing up, and BeginDrag then refuses to start.
        /// </summary>
        private void InitializePotentialDrag(CmdItemComponent.CmdItem cmdItem)
        {
            var cmdId = cmdItem.CmdID;
            var entityPos = cmdItem.EntityPos;
            if (_procedureDesign.PickController.IsSelectedCmd(cmdId))
            {
                var glAxis = _glAxisComponent.GetCmdGLAxis(cmdId);

                if (glAxis == GLAxis.None)
                    return;

                _beforePos = entityPos;
                _dragPoint = Vector3.zero;
                _dragDelta = Vector3.zero;

                // The third value is stored in _dragType: 1 for an axis, 2 for a plane, 3 for
                // free. Drag(CmdItem) only checks for 3, which switches on snapping to scene
                // geometry.
                var (axis, normal, type) = glAxis switch
                {
                    GLAxis.X => (Vector3.right, Vector3.zero, 1),
                    GLAxis.Y => (Vector3.up, Vector3.zero, 1),
                    GLAxis.Z => (Vector3.forward, Vector3.zero, 1),
                    GLAxis.XY => (Vector3.zero, Vector3.forward, 2),
                    GLAxis.XZ => (Vector3.zero, Vector3.up, 2),
                    GLAxis.YZ => (Vector3.zero, Vector3.right, 2),
                    GLAxis.XYZ => (Vector3.zero, _targetCamera.transform.forward, 3),
                    _ => throw new ArgumentOutOfRangeException()
                };

                _dragType = type;

                _plane = axis == Vector3.zero ? new Plane(normal, _beforePos) : GetPlane(_beforePos, axis,
                    _targetCamera);

                _singleAxis = axis;
            }
        }

        /// <summary>
        /// One axis setting applies to every curve handle, and handles always use world axes.
        /// </summary>
        private void InitializePotentialDrag(CmdItemComponent.BezierPoint bezierPoint)
        {
            var cmdId = bezierPoint.CmdID;
            var bezierPointType = bezierPoint.BezierPointType;
            if (_procedureDesign.PickController.IsSelectedBezierPoint(cmdId, bezierPointType))
            {
                var glAxis = _glAxisComponent.BezierPointGLAxis;

                if (glAxis == GLAxis.None)
                    return;

                _beforePos = bezierPoint.EntityPos;
                _dragPoint = Vector3.zero;
                _dragDelta = Vector3.zero;

                var (axis, normal) = glAxis switch
                {
                    GLAxis.X => (Vector3.right, Vector3.zero),
                    GLAxis.Y => (Vector3.up, Vector3.zero),
                    GLAxis.Z => (Vector3.forward, Vector3.zero),
                    GLAxis.XY => (Vector3.zero, Vector3.forward),
                    GLAxis.XZ => (Vector3.zero, Vector3.up),
                    GLAxis.YZ => (Vector3.zero, Vector3.right),
                    GLAxis.XYZ => (Vector3.zero, _targetCamera.transform.forward),
                    _ => throw new ArgumentOutOfRangeException()
                };

                _plane = axis == Vector3.zero ? new Plane(normal, _beforePos) : GetPlane(_beforePos, axis,
                    _targetCamera);

                _singleAxis = axis;
            }
        }

        /// <summary>
        /// Sets up the same way as an ordinary shape, including the local-axis option.
        /// </summary>
        private void InitializePotentialDrag(SpecificShapeItemComponent.SpecificShapeItem specificShapeItem)
        {
            var shapeId = specificShapeItem.ShapeID;
            var entityPos = specificShapeItem.EntityPos;
            if (_procedureDesign.PickController.IsSelectedShape(shapeId))
            {
                _beforePos = entityPos;

                var glAxis = _glAxisComponent.GetShapeGLAxis(shapeId);
                _dragPoint = Vector3.zero;
                _dragDelta = Vector3.zero;

                var forward = Vector3.forward;
                var right = Vector3.right;
                var up = Vector3.up;
                if (!_glAxisComponent.IsGlobal)
                {
                    var (_, forward1, right1, up1) = specificShapeItem.GetVector3s();
                    forward = forward1;
                    right = right1;
                    up = up1;
                }

                var (axis, normal) = glAxis switch
                {
                    GLAxis.X => (right, Vector3.zero),
                    GLAxis.Y => (up, Vector3.zero),
                    GLAxis.Z => (forward, Vector3.zero),
                    GLAxis.XY => (Vector3.zero, forward),
                    GLAxis.XZ => (Vector3.zero, up),
                    GLAxis.YZ => (Vector3.zero, right),
                    GLAxis.XYZ => (Vector3.zero, _targetCamera.transform.forward),
                    _ => throw new ArgumentOutOfRangeException()
                };
                _plane = axis == Vector3.zero ? new Plane(normal, _beforePos) : GetPlane(_beforePos, axis,
                    _targetCamera);

                _singleAxis = axis;
            }
        }

        /// <summary>
        /// Locked shapes never start a drag. UpdateDragPoint must hit the plane to seed _dragPoint.
        /// Without a hit the drag does not start, because the first delta would otherwise be
        /// measured from the zero point left by InitializePotentialDrag.
        /// </summary>
        private void BeginDrag(ShapeItemComponent.ShapeItem shapeItem)
        {
            var color = _constantComponent.GoDraggingColor;
            var shapeId = shapeItem.ShapeID;

            if (_procedureDesign.ShapeController.GetShapeIsLocked(shapeId))
            {
                return;
            }

            if (_procedureDesign.PickController.IsSelectedShape(shapeId) && UpdateDragPoint())
            {
                _isDragging = true;

                shapeItem.ConstantOnImmediate(color);

                // Once set, this operation makes CanPointerItem false, so hover and selection stop
                // until EndDrag.
                _procedureDesign.SetOperation(Operation.MovingShape);
            }
        }

        /// <summary>
        /// There is no plane check here, because shape point drags raycast the scene directly.
        /// </summary>
        private void BeginDrag(ShapePointItemComponent.ShapePointItem shapePointItem)
        {
            var shapePointId = shapePointItem.ShapePointID;
            var color = _constantComponent.GoDraggingColor;
            if (_procedureDesign.PickController.IsSelectedShapePoint(shapePointId))
            {
                _isDragging = true;

                shapePointItem.ConstantOnImmediate(color);

                _procedureDesign.SetOperation(Operation.MovingShapePoint);
            }
        }

        private void BeginDrag(DroneItemComponent.DroneItem droneItem)
        {
            var color = _constantComponent.GoDraggingColor;
            var droneId = droneItem.DroneID;
            if (_procedureDesign.PickController.IsSelectedDrone(droneId))
            {
                _isDragging = true;

                droneItem.ConstantOnImmediate(color);

                _procedureDesign.SetOperation(Operation.MovingDrone);
            }
        }

        /// <summary>
        /// The axis check comes first: a command with no axis can't be dragged even when it is
        /// selected.
        /// </summary>
        private void BeginDrag(CmdItemComponent.CmdItem cmdItem)
        {
            var cmdId = cmdItem.CmdID;

            if (_glAxisComponent.GetCmdGLAxis(cmdId) == GLAxis.None)
                return;

            var color = _constantComponent.GoDraggingColor;
            if (_procedureDesign.PickController.IsSelectedCmd(cmdId) && UpdateDragPoint())
            {
                _isDragging = true;

                cmdItem.ConstantOnImmediate(color);

                _procedureDesign.SetOperation(Operation.MovingCmd);
            }
        }

        private void BeginDrag(CmdItemComponent.BezierPoint bezierPoint)
        {
            var cmdId = bezierPoint.CmdID;
            var bezierPointType = bezierPoint.BezierPointType;
            var color = _constantComponent.GoDraggingColor;
            if (_procedureDesign.PickController.IsSelectedBezierPoint(cmdId, bezierPointType) && UpdateDragPoint())
            {
                _isDragging = true;

                bezierPoint.ConstantOnImmediate(color);

                _procedureDesign.SetOperation(Operation.MovingBezierPoint);
            }
        }

        private void BeginDrag(SpecificShapeItemComponent.SpecificShapeItem specificShapeItem)
        {
            var color = _constantComponent.GoDraggingColor;
            var shapeId = specificShapeItem.ShapeID;

            if (_procedureDesign.ShapeController.GetShapeIsLocked(shapeId))
            {
                return;
            }

            if (_procedureDesign.PickController.IsSelectedShape(shapeId) && UpdateDragPoint())
            {
                _isDragging = true;

                specificShapeItem.ConstantOnImmediate(color);

                _procedureDesign.SetOperation(Operation.MovingShape);
            }
        }

        /// <summary>
        /// Moves the shape by how far the plane hit point moved since the last call, not to the hit
        /// point itself, so the offset between the pointer and the shape is kept. If the ray misses
        /// the plane, this frame's delta is zero and _dragPoint keeps its last value.
        /// </summary>
        private void Drag(ShapeItemComponent.ShapeItem shapeItem)
        {
            var shapeId = shapeItem.ShapeID;
            if (_procedureDesign.PickController.IsSelectedShape(shapeId))
            {
                var beforePoint = _dragPoint;

                var successUpdate = UpdateDragPoint();
                if (!successUpdate)
                {
                    _dragDelta = Vector3.zero;
                }
                else
                {
                    _dragDelta = _dragPoint - beforePoint;
                }

                // The plane holding an axis allows motion off that axis, so it is removed here.
                // Example: axis (1,0,0) and delta (0.3,0.2,0) give a dot of 0.3, so the delta
                // becomes (0.3,0,0).
                if (_singleAxis != Vector3.zero)
                {
                    var dot =
                        Vector3.Dot(_dragDelta, _singleAxis);
                    var pos = _singleAxis * dot * 1f;
                    _dragDelta = pos;
                }

                // The new position is pushed to the item and to the live model on every frame. The
                // lasting change is made only in EndDrag.
                var position = shapeItem.RuntimePosition + _dragDelta;
                shapeItem.UpdatePosition(position);
                _procedureDesign.UpdateShapePosition(shapeId, position);
            }
        }

        /// <summary>
        /// A shape point snaps to whatever the ray hits within 100 units. On a shape it takes the
        /// exact surface point; on a key point object it takes that object's position. If nothing
        /// is hit, the point stays where it is.
        /// </summary>
        private void Drag(ShapePointItemComponent.ShapePointItem shapePointItem)
        {
            var shapePointId = shapePointItem.ShapePointID;
            if (_procedureDesign.PickController.IsSelectedShapePoint(shapePointId))
            {
                var ray = _targetCamera.ScreenPointToRay(Input.mousePosition);
                var layerMask = (1 << Constant.Layer.ShapeLayerID) | (1 << Constant.Layer.KeyPointLayerID);

                if (Physics.Raycast(ray, out var hitInfo, 100f, layerMask))
                {
                    var pos = hitInfo.transform.gameObject.layer == Constant.Layer.ShapeLayerID
                        ? hitInfo.point
                        : hitInfo.transform.position;
                    shapePointItem.UpdatePosition(pos);
                    _procedureDesign.UpdateShapePointPos(shapePointId, pos);
                }
            }
        }

        /// <summary>
        /// A drone snaps to the ground block hit on the mark layer. The drone and the model update
        /// only when the block under the pointer changes, and _blockItem remembers it for EndDrag.
        /// A miss clears _blockItem, so releasing there commits no move.
        /// </summary>
        private void Drag(DroneItemComponent.DroneItem droneItem)
        {
            var droneId = droneItem.DroneID;
            if (_procedureDesign.PickController.IsSelectedDrone(droneId))
            {
                var ray = _targetCamera.ScreenPointToRay(Input.mousePosition);
                var layerMask = (1 << Constant.Layer.MarkLayerID);

                if (Physics.Raycast(ray, out var hitInfo, 100f, layerMask))
                {
                    var block = hitInfo.transform.GetComponent<GroundComponent.BlockItem>();
                    if (block != _blockItem)
                    {
                        _blockItem = block;

                        var position = block.Position;

                        droneItem.UpdatePosition(position);
                        _procedureDesign.UpdateDronePosition(position);
                    }
                }
                else
                {
                    _blockItem = null;
                }
            }
        }

        /// <summary>
        /// Uses the same delta-and-projection steps as a shape drag, then in free mode may swap the
        /// result for a snapped position.
        /// </summary>
        private void Drag(CmdItemComponent.CmdItem cmdItem)
        {
            var cmdId = cmdItem.CmdID;
            if (_procedureDesign.PickController.IsSelectedCmd(cmdId))
            {
                if (_glAxisComponent.GetCmdGLAxis(cmdId) == GLAxis.None)
                    return;

                var beforePoint = _dragPoint;

                var successUpdate = UpdateDragPoint();
                if (!successUpdate)
                {
                    _dragDelta = Vector3.zero;
                }
                else
                {
                    _dragDelta = _dragPoint - beforePoint;
                }

                if (_singleAxis != Vector3.zero)
                {
                    var dot =
                        Vector3.Dot(_dragDelta, _singleAxis);
                    var pos = _singleAxis * dot * 1f;
                    _dragDelta = pos;
                }

                var position = cmdItem.RuntimePosition + _dragDelta;
                // In free mode, a hit on a shape surface, key point, shape point or specific shape
                // point replaces the plane result. The plane is then rebuilt through the snapped
                // position, facing the camera, so later frames keep working near that depth.
                if (_dragType == 3)
                {
                    var ray = _targetCamera.ScreenPointToRay(Input.mousePosition);
                    var layerMask = (1 << Constant.Layer.ShapeLayerID) | (1 << Constant.Layer.KeyPointLayerID) |
                                    (1 << Constant.Layer.ShapePointLayerID) |
                                    1 << Constant.Layer.SpecificShapePointLayerID;

                    if (Physics.Raycast(ray, out var hitInfo, 100f, layerMask))
                    {
                        position = hitInfo.transform.gameObject.layer == Constant.Layer.ShapeLayerID
                            ? hitInfo.point
                            : hitInfo.transform.position;
                        
                        // If the hit is a flat face of a circle ring, this pulls the position onto
                        // the ring.
                        CheckInCircleRing(hitInfo, ref position);

                        _plane = new Plane(_targetCamera.transform.forward, position);
                    }
                }

                cmdItem.UpdatePosition(position);
                _procedureDesign.UpdateCmdPosition(cmdId, position);
            }
        }

        /// <summary>
        /// Acts only when the hit object has a circle ring SpecificShapeItem among its parents and
        /// the hit normal points exactly along or against the ring's Height vector. The position is
        /// then placed in the hit's direction from the ring centre at distance 0.5 × Scale.x.
        /// Example: centre (0,0,0), Scale.x 4 and hit (3,0,4) give direction (0.6,0,0.8) times 2,
        /// which is (1.2,0,1.6).
        /// </summary>
        private void CheckInCircleRing(RaycastHit hit, ref Vector3 runtimePosition)
        {
            var specificShapeItem = hit.transform.GetComponentInParent<SpecificShapeItemComponent.SpecificShapeItem>();

            if (specificShapeItem == null)
            {
                return;
            }

            if (specificShapeItem.SpecificShapeType != SpecificShapeType.CircleRing)
            {
                return;
            }
                
            // Mathf.Approximately only passes near exact values. Hits on side faces, or with
            // tilted normals, give other dot values and keep the raw hit position.
            var dot = Vector3.Dot(specificShapeItem.GetVector3s().Height, hit.normal);

            //限定点在环的表面上
            if (Mathf.Approximately(dot, 1f))
            {
                var itemData = specificShapeItem.SpecificShapeItemData;
                var center = itemData.EntityPos;
                
                runtimePosition = (hit.point - center).normalized * 0.5f * itemData.Scale.x + center;
            }else if (Mathf.Approximately(dot, -1f))
            {
                var itemData = specificShapeItem.SpecificShapeItemData;
                var center = itemData.EntityPos;
                
                runtimePosition = (hit.point - center).normalized * 0.5f * itemData.Scale.x + center;
            }
        }

        /// <summary>
        /// Uses the same plane-delta and axis projection as a shape drag, without a lock check.
        /// </summary>
        private void Drag(CmdItemComponent.BezierPoint bezierPoint)
        {
            var cmdId = bezierPoint.CmdID;
            var bezierPointType = bezierPoint.BezierPointType;
            if (_procedureDesign.PickController.IsSelectedBezierPoint(cmdId, bezierPointType))
            {
                var beforePoint = _dragPoint;

                var successUpdate = UpdateDragPoint();
                if (!successUpdate)
                {
                    _dragDelta = Vector3.zero;
                }
                else
                {
                    _dragDelta = _dragPoint - beforePoint;
                }

                if (_singleAxis != Vector3.zero)
                {
                    var dot =
                        Vector3.Dot(_dragDelta, _singleAxis);
                    var pos = _singleAxis * dot * 1f;
                    _dragDelta = pos;
                }

                var position = bezierPoint.RuntimePosition + _dragDelta;
                bezierPoint.UpdatePosition(position);
                _procedureDesign.UpdateBezierPointPosition(cmdId, bezierPointType, position);
            }
        }

        /// <summary>
        /// Same as the ordinary shape drag, including the axis projection.
        /// </summary>
        private void Drag(SpecificShapeItemComponent.SpecificShapeItem specificShapeItem)
        {
            var shapeId = specificShapeItem.ShapeID;
            if (_procedureDesign.PickController.IsSelectedShape(shapeId))
            {
                var beforePoint = _dragPoint;

                var successUpdate = UpdateDragPoint();
                if (!successUpdate)
                {
                    _dragDelta = Vector3.zero;
                }
                else
                {
                    _dragDelta = _dragPoint - beforePoint;
                }

                if (_singleAxis != Vector3.zero)
                {
                    var dot =
                        Vector3.Dot(_dragDelta, _singleAxis);
                    var pos = _singleAxis * dot * 1f;
                    _dragDelta = pos;
                }

                var position = specificShapeItem.RuntimePosition + _dragDelta;
                specificShapeItem.UpdatePosition(position);
                _procedureDesign.UpdateShapePosition(shapeId, position);
            }
        }

        /// <summary>
        /// Puts the item and the live model back at _beforePos, then commits the dragged position
        /// with SetShapePosition. The committed change therefore runs from the start position to
        /// the final one, not from a state that is already moved.
        /// </summary>
        private void EndDrag(ShapeItemComponent.ShapeItem shapeItem)
        {
            var shapeId = shapeItem.ShapeID;
            if (_procedureDesign.PickController.IsSelectedShape(shapeId))
            {
                _isDragging = false;

                // Must be read before UpdatePosition below resets the item to _beforePos.
                var runtimePosition = shapeItem.RuntimePosition;
                shapeItem.ConstantOnImmediate(_constantComponent.GoSelectedColor);
                shapeItem.UpdatePosition(_beforePos);
                _procedureDesign.SetOperation(Operation.None);

                _procedureDesign.UpdateShapePosition(shapeId, _beforePos);
                _procedureDesign.SetShapePosition(shapeId, runtimePosition);
            }
        }

        /// <summary>
        /// Uses the same reset-then-commit order as the shape case, with the position read before
        /// the reset.
        /// </summary>
        private void EndDrag(ShapePointItemComponent.ShapePointItem shapePointItem)
        {
            var shapePointId = shapePointItem.ShapePointID;
            if (_procedureDesign.PickController.IsSelectedShapePoint(shapePointId))
            {
                _isDragging = false;

                var runtimePosition = shapePointItem.RuntimePosition;
                shapePointItem.ConstantOnImmediate(_constantComponent.GoSelectedColor);
                shapePointItem.UpdatePosition(_beforePos);
                _procedureDesign.SetOperation(Operation.None);

                _procedureDesign.UpdateShapePointPos(shapePointId, _beforePos);
                _procedureDesign.SetShapePointPos(shapePointId, runtimePosition);
            }
        }

        /// <summary>
        /// The committed target is the last ground block hovered, not the drone's live position.
        /// With no block under the pointer, the drone just returns to its start and DroneMoveTo is
        /// not called.
        /// </summary>
        private void EndDrag(DroneItemComponent.DroneItem droneItem)
        {
            var droneId = droneItem.DroneID;
            if (_procedureDesign.PickController.IsSelectedDrone(droneId))
            {
                _isDragging = false;

                Vector3? runtimePosition = null;
                if (_blockItem != null)
                {
                    runtimePosition = _blockItem.Position;
                    // Cleared here so the next drone drag starts with no remembered block.
                    _blockItem = null;
                }

                droneItem.ConstantOnImmediate(_constantComponent.GoSelectedColor);
                droneItem.UpdatePosition(_beforePos);
                _procedureDesign.SetOperation(Operation.None);

                _procedureDesign.UpdateDronePosition(_beforePos);
                if (runtimePosition != null)
                {
                    _procedureDesign.DroneMoveTo(droneId, runtimePosition.Value);
                }
            }
        }

        /// <summary>
        /// Uses the same reset-then-commit order as shapes, then fixes circle ring angles for the
        /// moved command.
        /// </summary>
        private void EndDrag(CmdItemComponent.CmdItem cmdItem)
        {
            var cmdId = cmdItem.CmdID;
            if (_procedureDesign.PickController.IsSelectedCmd(cmdId))
            {
                if(_glAxisComponent.GetCmdGLAxis(cmdId) == GLAxis.None)
                    return;
                
                _isDragging = false;

                var runtimePosition = cmdItem.RuntimePosition;
                cmdItem.ConstantOnImmediate(_constantComponent.GoSelectedColor);
                cmdItem.UpdatePosition(_beforePos);
                _procedureDesign.SetOperation(Operation.None);

                _procedureDesign.UpdateCmdPosition(cmdId, _beforePos);
                _procedureDesign.SetCmdPosition(cmdId, runtimePosition);

                CheckCircleRingPlaneAngle(cmdItem);
            }
        }

        /// <summary>
        /// For a Circle command on a circle ring, sets its plane angle from its position, the
        /// previous ordinary command's end point and the ring's height vector, but only when both
        /// points lie on the ring's arc. For a Move3D command on a ring, moves the following
        /// ordinary command to the ring's start position and sets its angle, if that command is a
        /// CircleCmd. A shape lookup of -1 means no ring, and nothing changes.
        /// </summary>
        private void CheckCircleRingPlaneAngle(CmdItemComponent.CmdItem cmdItem)
        {
            if(cmdItem.CmdType == CmdType.Circle)
            {
                var position = cmdItem.EntityPos;
                var shapeId = _procedureDesign.ShapeController.GetCircleRingShapeByCirclePoint(position);
                if (shapeId == -1)
                    return;

                var cmdId = cmdItem.CmdID;
                // The previous command's end point is the second point used to decide the arc and
                // the angle.
                var preEndPos = _procedureDesign.CmdController.GetPreOrdinaryCmd(cmdId).EndVector3;

                if (_procedureDesign.ShapeController.IsOnCircleRingArc(shapeId, position, preEndPos))
                {
                    var (_, _, _, height) = GameEntry.SpecificShapeItemComponent.GetVector3s(shapeId);
                    var angle = BezierUtility.GetCircleAngle(position, preEndPos, height);
                    _procedureDesign.SetCirclePlaneAngle(cmdId, angle);
                }
            }else if (cmdItem.CmdType == CmdType.Move3D)
            {
                var position = cmdItem.EntityPos;
                var shapeId = _procedureDesign.ShapeController.GetCircleRingShapeByPoint(position);
                if (shapeId == -1)
                    return;
                
                var cmdId = cmdItem.CmdID;
                
                // Only the next ordinary command is examined, so a CircleCmd further down the list
                // is not affected.
                var circleCmd = _procedureDesign.CmdController.GetNextOrdinaryCmd(cmdId);

                if (circleCmd is CircleCmd)
                {
                    var (startPos, _, _, height) = GameEntry.SpecificShapeItemComponent.GetVector3s(shapeId);

                    // This is a separate committed change to the circle command, made after the
                    // Move3D commit in EndDrag.
                    _procedureDesign.SetCmdPosition(circleCmd.CmdID, startPos);
                    
                    var angle = BezierUtility.GetCircleAngle(circleCmd.CmdEntityPos, position, height);
                    _procedureDesign.SetCirclePlaneAngle(circleCmd.CmdID, angle);
                }
            }
        }

        /// <summary>
        /// Resets the handle to its start before the commit, like the other types. The live model
        /// is reset to the start and the commit receives the dragged position.
        /// </summary>
        private void EndDrag(CmdItemComponent.BezierPoint bezierPoint)
        {
            var cmdId = bezierPoint.CmdID;
            var bezierPointType = bezierPoint.BezierPointType;
            if (_procedureDesign.PickController.IsSelectedBezierPoint(cmdId, bezierPointType))
            {
                _isDragging = false;

                var runtimePosition = bezierPoint.RuntimePosition;
                bezierPoint.ConstantOnImmediate(_constantComponent.GoSelectedColor);
                bezierPoint.UpdatePosition(_beforePos);
                _procedureDesign.SetOperation(Operation.None);

                _procedureDesign.UpdateBezierPointPosition(cmdId, bezierPointType, _beforePos);
                _procedureDesign.SetBezierPointPosition(cmdId, bezierPointType, runtimePosition);
            }
        }

        /// <summary>
        /// Same reset-then-commit order as the ordinary shape case.
        /// </summary>
        private void EndDrag(SpecificShapeItemComponent.SpecificShapeItem specificShapeItem)
        {
            var shapeId = specificShapeItem.ShapeID;
            if (_procedureDesign.PickController.IsSelectedShape(shapeId))
            {
                _isDragging = false;

                var runtimePosition = specificShapeItem.RuntimePosition;
                specificShapeItem.ConstantOnImmediate(_constantComponent.GoSelectedColor);
                specificShapeItem.UpdatePosition(_beforePos);
                _procedureDesign.SetOperation(Operation.None);

                _procedureDesign.UpdateShapePosition(shapeId, _beforePos);
                _procedureDesign.SetShapePosition(shapeId, runtimePosition);
            }
        }

        /// <summary>
        /// Intersects the pointer ray with _plane and stores the hit point. Plane.Raycast returns
        /// false when the ray is parallel to the plane or the plane lies behind the ray origin, and
        /// _dragPoint then keeps its last value.
        /// </summary>
        private bool UpdateDragPoint()
        {
            var ray = _targetCamera.ScreenPointToRay(Input.mousePosition);
            if (_plane.Raycast(ray, out var enter))
            {
                _dragPoint = ray.GetPoint(enter);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a plane that contains the axis and turns as far toward the camera as it can, so
        /// pointer rays meet it at a usable angle. Example: axis (1,0,0) and camera forward (0,0,1)
        /// give right (0,1,0) and normal (0,0,-1), a plane facing the camera that the axis lies in.
        /// </summary>
        private static Plane GetPlane(Vector3 axisOrigin, Vector3 axis, Component targetCamera)
        {
            var cameraFront = targetCamera.transform.forward;
            // If the camera looks straight along the axis, the cross product below would vanish,
            // so the camera's right vector is used instead.
            if (Mathf.Abs(Mathf.Abs(Vector3.Dot(cameraFront, axis)) - 1) < 0.00001f)
            {
                cameraFront = targetCamera.transform.right;
            }

            var targetRight = Vector3.Normalize(Vector3.Cross(cameraFront, axis));
            // A zero-length result, for example from a zero axis, returns a default Plane with a
            // zero normal. Rays then never hit it, so BeginDrag does not start.
            if (targetRight.magnitude < 0.0001f) return new Plane();
            // Crossing back with the axis gives a normal at right angles to the axis, so motion
            // along the axis stays inside the plane.
            var targetFront = Vector3.Normalize(Vector3.Cross(targetRight, axis));

            return new Plane(targetFront, axisOrigin);
        }

        /// <summary>
        /// Returns the ID of the shape hit on the shape layer within 100 units, together with the
        /// hit point. Returns null when nothing is hit or the hit object has no ShapeItem among its
        /// parents.
        /// </summary>
        public (int, Vector3)? GetPointOnShape()
        {
            var ray = _targetCamera.ScreenPointToRay(Input.mousePosition);
            var layerMask = (1 << Constant.Layer.ShapeLayerID);

            if (Physics.Raycast(ray, out var hitInfo, 100f, layerMask))
            {
                var shapeItem = hitInfo.transform.GetComponentInParent<ShapeItemComponent.ShapeItem>();
                if (shapeItem != null)
                    return (shapeItem.ShapeID, hitInfo.point);
            }

            return null;
        }

        /// <summary>
        /// Entering a new item restores the old item's colour first, so only one item shows the
        /// hover colour. Entering the item that is already hovered does nothing.
        /// </summary>
        public void PointerEnter(ItemObject itemObject)
        {
            if (!CanPointerItem() || _isDragging)
                return;

            var originItemObject = _hoverItemObject;
            if (originItemObject != itemObject)
            {
                if (originItemObject != null)
                {
                    CancelHoverItem(originItemObject);
                }

                _hoverItemObject = itemObject;

                HoverItem(itemObject);
            }
        }

        /// <summary>
        /// An exit from an item that is not the current hover is ignored, which covers an exit that
        /// arrives after the next item's enter.
        /// </summary>
        public void PointerExit(ItemObject itemObject)
        {
            if (!CanPointerItem() || _isDragging)
                return;
            
            if (_hoverItemObject == itemObject)
            {
                CancelHoverItem(itemObject);
                _hoverItemObject = null;
            }
        }

        /// <summary>
        /// Selects only the item that is currently hovered, through the SingleSelect calls. Nothing
        /// happens while the shape-point hotkey is held.
        /// </summary>
        public void PointerDown(ItemObject itemObject)
        {
            if (!CanPointerItem() || _isDragging)
                return;

            if (_procedureDesign.PressShapePointHotKey)
                return;

            if (_hoverItemObject == itemObject)
            {
                switch (itemObject)
                {
                    case ShapeItemComponent.ShapeItem shapeItem:
                    {
                        var shapeId = shapeItem.ShapeID;
                        _procedureDesign.PickController.SingleSelectShape(shapeId, true);
                        break;
                    }
                    case ShapePointItemComponent.ShapePointItem shapePointItem:
                    {
                        // Selecting a shape point also needs the ID of the shape that owns it.
                        var ownerShapeId = shapePointItem.OwnerShapeID;
                        var shapePointId = shapePointItem.ShapePointID;
                        _procedureDesign.PickController.SingleSelectShapePoint(ownerShapeId, shapePointId, true);
                        break;
                    }
                    case DroneItemComponent.DroneItem droneItem:
                    {
                        var droneId = droneItem.DroneID;
                        _procedureDesign.PickController.SingleSelectDrone(droneId, true);
                        break;
                    }
                    case CmdItemComponent.CmdItem cmdItem:
                    {
                        var cmdId = cmdItem.CmdID;
                        _procedureDesign.PickController.SingleSelectCmd(cmdId, true);
                        break;
                    }
                    case CmdItemComponent.BezierPoint bezierPoint:
                    {
                        var cmdId = bezierPoint.CmdID;
                        var bezierPointType = bezierPoint.BezierPointType;
                        _procedureDesign.PickController.SingleSelectBezierPoint(cmdId, bezierPointType, true);
                        break;
                    }
                    case SpecificShapeItemComponent.SpecificShapeItem specificShapeItem:
                    {
                        var shapeId = specificShapeItem.ShapeID;
                        _procedureDesign.PickController.SingleSelectShape(shapeId, true);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Must run before BeginDrag for the same item, because BeginDrag and Drag use the plane,
        /// start position and axis stored here. It is blocked by the same operation and hotkey
        /// checks as BeginDrag.
        /// </summary>
        public void InitializePotentialDrag(ItemObject itemObject)
        {
            if (!CanPointerItem())
                return;
            
            if (_procedureDesign.PressShapePointHotKey)
                return;

            switch (itemObject)
            {
                case ShapeItemComponent.ShapeItem shapeItem:
                    InitializePotentialDrag(shapeItem);
                    break;
                case ShapePointItemComponent.ShapePointItem shapePointItem:
                    InitializePotentialDrag(shapePointItem);
                    break;
                case DroneItemComponent.DroneItem droneItem:
                    InitializePotentialDrag(droneItem);
                    break;
                case CmdItemComponent.CmdItem cmdItem:
                    InitializePotentialDrag(cmdItem);
                    break;
                case CmdItemComponent.BezierPoint bezierPoint:
                    InitializePotentialDrag(bezierPoint);
                    break;
                case SpecificShapeItemComponent.SpecificShapeItem specificShapeItem:
                    InitializePotentialDrag(specificShapeItem);
                    break;
            }
        }

        /// <summary>
        /// A typed overload sets _isDragging and an operation only when the item is selected and,
        /// for plane-based types, the plane is hit.
        /// </summary>
        public void BeginDrag(ItemObject itemObject)
        {
            if (!CanPointerItem())
                return;
            
            if (_procedureDesign.PressShapePointHotKey)
                return;

            switch (itemObject)
            {
                case ShapeItemComponent.ShapeItem shapeItem:
                    BeginDrag(shapeItem);
                    break;
                case ShapePointItemComponent.ShapePointItem shapePointItem:
                    BeginDrag(shapePointItem);
                    break;
                case DroneItemComponent.DroneItem droneItem:
                    BeginDrag(droneItem);
                    break;
                case CmdItemComponent.CmdItem cmdItem:
                    BeginDrag(cmdItem);
                    break;
                case CmdItemComponent.BezierPoint bezierPoint:
                    BeginDrag(bezierPoint);
                    break;
                case SpecificShapeItemComponent.SpecificShapeItem specificShapeItem:
                    BeginDrag(specificShapeItem);
                    break;
            }
        }

        /// <summary>
        /// Checks only _isDragging, not CanPointerItem, because the operation set by BeginDrag
        /// would otherwise block every drag frame.
        /// </summary>
        public void Drag(ItemObject itemObject)
        {
            if (!_isDragging)
                return;

            switch (itemObject)
            {
                case ShapeItemComponent.ShapeItem shapeItem:
                    Drag(shapeItem);
                    break;
                case ShapePointItemComponent.ShapePointItem shapePointItem:
                    Drag(shapePointItem);
                    break;
                case DroneItemComponent.DroneItem droneItem:
                    Drag(droneItem);
                    break;
                case CmdItemComponent.CmdItem cmdItem:
                    Drag(cmdItem);
                    break;
                case CmdItemComponent.BezierPoint bezierPoint:
                    Drag(bezierPoint);
                    break;
                case SpecificShapeItemComponent.SpecificShapeItem specificShapeItem:
                    Drag(specificShapeItem);
                    break;
            }
        }

        /// <summary>
        /// Like Drag, this relies on _isDragging alone. Each typed overload clears it and sets the
        /// operation back to None.
        /// </summary>
        public void EndDrag(ItemObject itemObject)
        {
            if (!_isDragging)
                return;

            switch (itemObject)
            {
                case ShapeItemComponent.ShapeItem shapeItem:
                    EndDrag(shapeItem);
                    break;
                case ShapePointItemComponent.ShapePointItem shapePointItem:
                    EndDrag(shapePointItem);
                    break;
                case DroneItemComponent.DroneItem droneItem:
                    EndDrag(droneItem);
                    break;
                case CmdItemComponent.CmdItem cmdItem:
                    EndDrag(cmdItem);
                    break;
                case CmdItemComponent.BezierPoint bezierPoint:
                    EndDrag(bezierPoint);
                    break;
                case SpecificShapeItemComponent.SpecificShapeItem specificShapeItem:
                    EndDrag(specificShapeItem);
                    break;
            }
        }

        #region private field

        /// <summary>
        /// Set by the typed BeginDrag methods and cleared by EndDrag or ClearController. While
        /// true, hover and selection changes are blocked.
        /// </summary>
        private bool _isDragging;

        /// <summary>
        /// Item position at press. EndDrag resets the item and the live model to it before
        /// committing.
        /// </summary>
        private Vector3 _beforePos;
        /// <summary>
        /// Last point where the pointer ray met _plane. Each Drag measures its delta from it.
        /// </summary>
        private Vector3 _dragPoint;
        /// <summary>
        /// Motion applied in the latest Drag call, after axis projection.
        /// </summary>
        private Vector3 _dragDelta;

        /// <summary>
        /// Constraint plane built at press. Free command drags rebuild it at each snapped hit.
        /// </summary>
        private Plane _plane;

        /// <summary>
        /// The single item showing the hover colour, or null when none is hovered.
        /// </summary>
        private ItemObject _hoverItemObject;

        /// <summary>
        /// Zero for plane and free drags. Otherwise the direction each frame's delta is projected
        /// onto.
        /// </summary>
        private Vector3 _singleAxis = Vector3.zero;
        /// <summary>
        /// Set only for command drags: 1 for axis, 2 for plane, 3 for free. Only the value 3 is
        /// read.
        /// </summary>
        private int _dragType = -1;

        /// <summary>
        /// Ground block that was last under the pointer during a drone drag. EndDrag commits the
        /// drone's move to it.
        /// </summary>
        private GroundComponent.BlockItem _blockItem;

        #endregion
    }
}
