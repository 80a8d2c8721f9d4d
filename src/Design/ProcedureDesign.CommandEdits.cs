/*
 * Applies edits from the command editor to the drone show design. Each public setter reads the
 * command's stored data, clamps the raw input into the allowed range, and returns early when
 * nothing would change. Otherwise it calls the overload of the same name that takes a record flag,
 * passing true. Some of those calls also pass `_isDeltaMove`. Packing and unpacking update four
 * things in a fixed order: the selection (through `_pickController`), the command model
 * (`_cmdController`), the UI (`_uiController`) and the undo container (`_desRecordContainer`).
 * Copy sends command IDs to `_clipboardController`, and paste overwrites a pack's data. Every
 * applied change sets the dirty flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameFramework.Event;
using GameFramework.Procedure;
using SyriLia.UndoRedoes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityGameFramework.Runtime;
using Vectrosity;

namespace SolraDor.Design
{
    public partial class ProcedureDesign : ProcedureBase
    {
        /// <summary>
        /// Changes a command's lock state. When isRecord is false the change is still applied and
        /// marked dirty, but no undo entry is added.
        /// </summary>
        public void SetIsLocked(string cmdID, bool isLocked, bool isRecord)
        {
            BaseCmdData cmdData = _cmdController.GetCmdData(cmdID);
            // Only the six command data types listed have a lock flag. Any other command type
            // throws ArgumentOutOfRangeException, so callers must pass a lockable command.
            bool srcValue = cmdData switch
                            {
                                Move3DCmdData cd => cd.IsLocked,
                                AroundCmdData cd => cd.IsLocked,
                                AroundHCmdData cd => cd.IsLocked,
                                AroundDCmdData cd => cd.IsLocked,
                                BezierCurveCmdData cd => cd.IsLocked,
                                CircleCmdData cd => cd.IsLocked,
                                _ => throw new ArgumentOutOfRangeException()
                            };
            // Returning early on an unchanged value means no dirty flag and no empty undo entry.
            if (srcValue == isLocked)
            {
                return;
            }

            // The model changes before the dirty flag is set, and both happen before recording.
            // The record stores the old and new values so the change can be reversed.
            _cmdController.SetIsLocked(cmdID, isLocked);
            SetIsDirty(true);

            if (isRecord)
            {
                // srcValue was read before the change, so the record keeps the state the command
                // had before this call.
                SetIsLockedRecord record = new(this, cmdID, srcValue, isLocked);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// The range comes from the cal-specific query, not the ordinary delay range. The value is
        /// then applied through the same ordinary delay setter that the other delay setters use.
        /// </summary>
        public void SetCalDelayTime(string cmdID, int delayTime)
        {
            (int min, int max) = _cmdController.GetRangeOfCalDelayTime(cmdID);
            // Clamping happens before the equality test. For example, with a range of (0, 100), an
            // input of 150 becomes 100; if 100 is already stored, the method returns and nothing
            // is recorded.
            delayTime = Mathf.Clamp(delayTime, min, max);
            // The cast throws InvalidCastException if cmdID does not refer to cal command data.
            if (((CalCmdData)_cmdController.GetCmdData(cmdID)).DelayTime == delayTime)
            {
                return;
            }

            SetOrdinaryDelayTime(cmdID, delayTime, true);
        }

        /// <summary>
        /// Take-off delay uses the ordinary delay range. The cast assumes the command holds
        /// TakeOffCmdData.
        /// </summary>
        public void SetTakeOffDelayTime(string cmdID, int delayTime)
        {
            (int min, int max) = _cmdController.GetRangeOfOrdinaryDelayTime(cmdID);
            delayTime = Mathf.Clamp(delayTime, min, max);
            if (((TakeOffCmdData)_cmdController.GetCmdData(cmdID)).DelayTime == delayTime)
            {
                return;
            }

            SetOrdinaryDelayTime(cmdID, delayTime, true);
        }

        public void SetTakeOffHeight(string cmdID, int height)
        {
            // Take-off height uses the height bounds MinHVector..MaxHVector, the same bounds that
            // clamp every Z or height value in this file.
            height = Mathf.Clamp(height, _constantComponent.MinHVector, _constantComponent.MaxHVector);
            if (((TakeOffCmdData)_cmdController.GetCmdData(cmdID)).TargetHeight == height)
            {
                return;
            }

            // `_isDeltaMove` is forwarded with the height. The flag is decided by the current
            // editor state, not by the caller.
            SetTakeOffHeight(cmdID, height, _isDeltaMove, true);
        }

        /// <summary>
        /// Same clamp, compare and forward pattern as the other delay setters, checked against
        /// LandCmdData.
        /// </summary>
        public void SetLandDelayTime(string cmdID, int delayTime)
        {
            (int min, int max) = _cmdController.GetRangeOfOrdinaryDelayTime(cmdID);
            delayTime = Mathf.Clamp(delayTime, min, max);
            if (((LandCmdData)_cmdController.GetCmdData(cmdID)).DelayTime == delayTime)
            {
                return;
            }

            SetOrdinaryDelayTime(cmdID, delayTime, true);
        }

        /// <summary>
        /// Same delay pattern, checked against Move3DCmdData.
        /// </summary>
        public void SetMove3DDelayTime(string cmdID, int delayTime)
        {
            (int min, int max) = _cmdController.GetRangeOfOrdinaryDelayTime(cmdID);
            delayTime = Mathf.Clamp(delayTime, min, max);
            if (((Move3DCmdData)_cmdController.GetCmdData(cmdID)).DelayTime == delayTime)
            {
                return;
            }

            SetOrdinaryDelayTime(cmdID, delayTime, true);
        }

        /// <summary>
        /// Each axis is optional; a null axis keeps its stored value. X and Y are clamped to
        /// MinVector..MaxVector and Z to MinHVector..MaxHVector. Example: stored (10, 20, 5) and a
        /// call with only targetY = 25 gives (10, 25, 5), which is sent as one vector in one undo
        /// entry.
        /// </summary>
        public void SetMove3DTarget(string cmdID, int? targetX = null, int? targetY = null, int? targetZ = null)
        {
            // Stays true unless at least one supplied axis differs from the stored value after
            // clamping.
            bool isEqual = true;
            Move3DCmdData cmdData = (Move3DCmdData)_cmdController.GetCmdData(cmdID);
            // Starting from the stored target is what lets omitted axes pass through unchanged.
            Vector3Int target = new(cmdData.TargetX, cmdData.TargetY, cmdData.TargetZ);

            if (targetX != null)
            {
                int clampedX = targetX.Value;
                // An out-of-range input that clamps to the value already stored does not set
                // isEqual to false.
                clampedX = Mathf.Clamp(clampedX, _constantComponent.MinVector, _constantComponent.MaxVector);
                if (target.x != clampedX)
                {
                    isEqual = false;
                    target.x = clampedX;
                }
            }

            if (targetY != null)
            {
                int clampedY = targetY.Value;
                clampedY = Mathf.Clamp(clampedY, _constantComponent.MinVector, _constantComponent.MaxVector);
                if (target.y != clampedY)
                {
                    isEqual = false;
                    target.y = clampedY;
                }
            }

            if (targetZ != null)
            {
                int clampedZ = targetZ.Value;
                // Z is the height axis, so it uses the height bounds rather than the horizontal
                // ones.
                clampedZ = Mathf.Clamp(clampedZ, _constantComponent.MinHVector, _constantComponent.MaxHVector);
                if (target.z != clampedZ)
                {
                    isEqual = false;
                    target.z = clampedZ;
                }
            }

            // Also reached when all three arguments are null.
            if (isEqual)
            {
                return;
            }

            // The whole vector goes out even if only one axis changed.
            SetMove3DTarget(cmdID, target, _isDeltaMove, true);
        }

        /// <summary>
        /// Half time is clamped to the range that `_cmdController` reports for this specific
        /// command.
        /// </summary>
        public void SetAroundHalfTime(string cmdID, int halfTime)
        {
            (int min, int max) = _cmdController.GetRangeOfHalfTime(cmdID);
            halfTime = Mathf.Clamp(halfTime, min, max);
            // The cast assumes AroundCmdData; that type stores the value as HalfAroundTime.
            if (((AroundCmdData)_cmdController.GetCmdData(cmdID)).HalfAroundTime == halfTime)
            {
                return;
            }

            SetAroundHalfTime(cmdID, halfTime, true);
        }

        /// <summary>
        /// Sets the 2D orbit point. Each coordinate is optional and clamped to
        /// MinVector..MaxVector, and the pair is sent as one vector only if a coordinate changed.
        /// </summary>
        public void SetAroundPoint(string cmdID, int? pointX = null, int? pointY = null)
        {
            bool isEqual = true;
            AroundCmdData cmdData = (AroundCmdData)_cmdController.GetCmdData(cmdID);
            // Starts from the stored point so that a null coordinate keeps its value.
            Vector2Int point = new(cmdData.PointX, cmdData.PointY);

            if (pointX != null)
            {
                int clampedX = pointX.Value;
                clampedX = Mathf.Clamp(clampedX, _constantComponent.MinVector, _constantComponent.MaxVector);
                if (point.x != clampedX)
                {
                    isEqual = false;
                    point.x = clampedX;
                }
            }

            if (pointY != null)
            {
                int clampedY = pointY.Value;
                clampedY = Mathf.Clamp(clampedY, _constantComponent.MinVector, _constantComponent.MaxVector);
                if (point.y != clampedY)
                {
                    isEqual = false;
                    point.y = clampedY;
                }
            }

            if (isEqual)
            {
                return;
            }

            SetAroundPoint(cmdID, point, _isDeltaMove, true);
        }

        /// <summary>
        /// The half count range comes from `_cmdController`. Unlike half time, the change is
        /// forwarded together with `_isDeltaMove`.
        /// </summary>
        public void SetAroundHalfNum(string cmdID, int halfNum)
        {
            (int min, int max) = _cmdController.GetRangeOfHalfNum(cmdID);
            halfNum = Mathf.Clamp(halfNum, min, max);
            if (((AroundCmdData)_cmdController.GetCmdData(cmdID)).HalfAroundNum == halfNum)
            {
                return;
            }

            SetAroundHalfNum(cmdID, halfNum, _isDeltaMove, true);
        }

        /// <summary>
        /// A boolean needs no clamping; only a real flip is forwarded and recorded.
        /// </summary>
        public void SetAroundIsClockwise(string cmdID, bool isClockwise)
        {
            if (((AroundCmdData)_cmdController.GetCmdData(cmdID)).IsClockwise == isClockwise)
            {
                return;
            }

            SetAroundIsClockwise(cmdID, isClockwise, true);
        }

        /// <summary>
        /// Same delay pattern, checked against AroundHCmdData.
        /// </summary>
        public void SetAroundHDelayTime(string cmdID, int delayTime)
        {
            (int min, int max) = _cmdController.GetRangeOfOrdinaryDelayTime(cmdID);
            delayTime = Mathf.Clamp(delayTime, min, max);
            if (((AroundHCmdData)_cmdController.GetCmdData(cmdID)).DelayTime == delayTime)
            {
                return;
            }

            SetOrdinaryDelayTime(cmdID, delayTime, true);
        }

        /// <summary>
        /// X and Y share the horizontal bounds and height uses the height bounds. All three are
        /// compared together, so any mix of changes becomes one forwarded call and one undo entry.
        /// </summary>
        public void SetAroundHPoint(string cmdID, int? pointX = null, int? pointY = null, int? height = null)
        {
            bool isEqual = true;
            AroundHCmdData cmdData = (AroundHCmdData)_cmdController.GetCmdData(cmdID);
            Vector2Int point = new(cmdData.PointX, cmdData.PointY);
            // The stored height is the starting point, so omitting the height argument keeps it.
            int targetHeight = cmdData.TargetHeight;

            if (pointX != null)
            {
                int clampedX = pointX.Value;
                clampedX = Mathf.Clamp(clampedX, _constantComponent.MinVector, _constantComponent.MaxVector);
                if (point.x != clampedX)
                {
                    isEqual = false;
                    point.x = clampedX;
                }
            }

            if (pointY != null)
            {
                int clampedY = pointY.Value;
                clampedY = Mathf.Clamp(clampedY, _constantComponent.MinVector, _constantComponent.MaxVector);
                if (point.y != clampedY)
                {
                    isEqual = false;
                    point.y = clampedY;
                }
            }

            if (height != null)
            {
                int clampedHeight = height.Value;
                clampedHeight = Mathf.Clamp(clampedHeight, _constantComponent.MinHVector, _constantComponent.MaxHVector);
                if (targetHeight != clampedHeight)
                {
                    isEqual = false;
                    targetHeight = clampedHeight;
                }
            }

            if (isEqual)
            {
                return;
            }

            // Point and height travel together with `_isDeltaMove`.
            SetAroundHPoint(cmdID, point, targetHeight, _isDeltaMove, true);
        }

        /// <summary>
        /// Forwards only a real change. No `_isDeltaMove` is passed for this command type.
        /// </summary>
        public void SetAroundHIsClockwise(string cmdID, bool isClockwise)
        {
            if (((AroundHCmdData)_cmdController.GetCmdData(cmdID)).IsClockwise == isClockwise)
            {
                return;
            }

            SetAroundHIsClockwise(cmdID, isClockwise, true);
        }

        /// <summary>
        /// Same delay pattern, checked against AroundDCmdData.
        /// </summary>
        public void SetAroundDDelayTime(string cmdID, int delayTime)
        {
            (int min, int max) = _cmdController.GetRangeOfOrdinaryDelayTime(cmdID);
            delayTime = Mathf.Clamp(delayTime, min, max);
            if (((AroundDCmdData)_cmdController.GetCmdData(cmdID)).DelayTime == delayTime)
            {
                return;
            }

            SetOrdinaryDelayTime(cmdID, delayTime, true);
        }

        /// <summary>
        /// Same per-field clamping and single combined call as SetAroundHPoint, applied to
        /// AroundDCmdData.
        /// </summary>
        public void SetAroundDPoint(string cmdID, int? pointX = null, int? pointY = null, int? height = null)
        {
            bool isEqual = true;
            AroundDCmdData cmdData = (AroundDCmdData)_cmdController.GetCmdData(cmdID);
            Vector2Int point = new(cmdData.PointX, cmdData.PointY);
            int targetHeight = cmdData.TargetHeight;

            if (pointX != null)
            {
                int clampedX = pointX.Value;
                clampedX = Mathf.Clamp(clampedX, _constantComponent.MinVector, _constantComponent.MaxVector);
                if (point.x != clampedX)
                {
                    isEqual = false;
                    point.x = clampedX;
                }
            }

            if (pointY != null)
            {
                int clampedY = pointY.Value;
                clampedY = Mathf.Clamp(clampedY, _constantComponent.MinVector, _constantComponent.MaxVector);
                if (point.y != clampedY)
                {
                    isEqual = false;
                    point.y = clampedY;
                }
            }

            if (height != null)
            {
                int clampedHeight = height.Value;
                clampedHeight = Mathf.Clamp(clampedHeight, _constantComponent.MinHVector, _constantComponent.MaxHVector);
                if (targetHeight != clampedHeight)
                {
                    isEqual = false;
                    targetHeight = clampedHeight;
                }
            }

            if (isEqual)
            {
                return;
            }

            SetAroundDPoint(cmdID, point, targetHeight, _isDeltaMove, true);
        }

        public void SetAroundDegree(string cmdID, int degree)
        {
            // Degree is clamped to MinDegree..MaxDegree before the comparison, so an out-of-range
            // input that clamps to the stored degree changes nothing.
            degree = Mathf.Clamp(degree, _constantComponent.MinDegree, _constantComponent.MaxDegree);
            if (((AroundDCmdData)_cmdController.GetCmdData(cmdID)).Degree == degree)
            {
                return;
            }

            SetAroundDegree(cmdID, degree, _isDeltaMove, true);
        }

        public void SetAroundDIsClockwise(string cmdID, bool isClockwise)
        {
            if (((AroundDCmdData)_cmdController.GetCmdData(cmdID)).IsClockwise == isClockwise)
            {
                return;
            }

            // Unlike the other clockwise setters, this one also forwards `_isDeltaMove`.
            SetAroundDIsClockwise(cmdID, isClockwise, _isDeltaMove, true);
        }

        /// <summary>
        /// Converts a Unity-space position to command integer coordinates with
        /// GameUtility.ToCommandVector3Int, then sends it to the point setter. The equality check
        /// happens after conversion, so small moves that round to the same integers are ignored.
        /// </summary>
        public void SetBezierPointPosition(string cmdID, BezierPointType bezierPointType, Vector3 position)
        {
            Vector3Int positionInt = GameUtility.ToCommandVector3Int(position);
            switch (bezierPointType)
            {
                // Both point-1 kinds go to the same setter, which picks the field to compare from
                // the command's own curve type.
                case BezierPointType.Bezier3Point1:
                case BezierPointType.Bezier4Point1:
                {
                    SetBezierCurvePoint1(cmdID, positionInt);
                }
                    break;

                case BezierPointType.Bezier4Point2:
                {
                    SetBezierCurvePoint2(cmdID, positionInt);
                }
                    break;

                // Any other point kind throws.
                default:
                    throw new ArgumentOutOfRangeException(nameof(bezierPointType), bezierPointType, null);
            }
        }

        /// <summary>
        /// Same delay pattern, checked against BezierCurveCmdData.
        /// </summary>
        public void SetBezierCurveTime(string cmdID, int delayTime)
        {
            (int min, int max) = _cmdController.GetRangeOfOrdinaryDelayTime(cmdID);
            delayTime = Mathf.Clamp(delayTime, min, max);
            if (((BezierCurveCmdData)_cmdController.GetCmdData(cmdID)).DelayTime == delayTime)
            {
                return;
            }

            SetOrdinaryDelayTime(cmdID, delayTime, true);
        }

        /// <summary>
        /// Curve end point, using the same per-axis clamping as the Move3D target: X and Y
        /// horizontal, Z by height.
        /// </summary>
        public void SetBezierCurveTarget(string cmdID, int? targetX = null, int? targetY = null, int? targetZ = null)
        {
            bool isEqual = true;
            BezierCurveCmdData cmdData = (BezierCurveCmdData)_cmdController.GetCmdData(cmdID);
            Vector3Int target = new(cmdData.TargetX, cmdData.TargetY, cmdData.TargetZ);

            if (targetX != null)
            {
                int clampedX = targetX.Value;
                clampedX = Mathf.Clamp(clampedX, _constantComponent.MinVector, _constantComponent.MaxVector);
                if (target.x != clampedX)
                {
                    isEqual = false;
                    target.x = clampedX;
                }
            }

            if (targetY != null)
            {
                int clampedY = targetY.Value;
                clampedY = Mathf.Clamp(clampedY, _constantComponent.MinVector, _constantComponent.MaxVector);
                if (target.y != clampedY)
                {
                    isEqual = false;
                    target.y = clampedY;
                }
            }

            if (targetZ != null)
            {
                int clampedZ = targetZ.Value;
                clampedZ = Mathf.Clamp(clampedZ, _constantComponent.MinHVector, _constantComponent.MaxHVector);
                if (target.z != clampedZ)
                {
                    isEqual = false;
                    target.z = clampedZ;
                }
            }

            if (isEqual)
            {
                return;
            }

            SetBezierCurveTarget(cmdID, target, _isDeltaMove, true);
        }

        public void SetBezierCurveType(string cmdID, BezierCurveType bezierCurveType)
        {
            if (((BezierCurveCmdData)_cmdController.GetCmdData(cmdID)).BezierCurveType == bezierCurveType)
            {
                return;
            }

            // Changing the curve type also forwards `_isDeltaMove`.
            SetBezierCurveType(cmdID, bezierCurveType, _isDeltaMove, true);
        }

        /// <summary>
        /// Compares the new point with the point-1 fields of the curve's current type. No clamping
        /// happens here, so the value is used exactly as passed.
        /// </summary>
        public void SetBezierCurvePoint1(string cmdID, Vector3Int point1)
        {
            BezierCurveCmd bezierCurveCmd = (BezierCurveCmd)_cmdController.GetOrdinaryCmd(cmdID);
            BezierCurveCmdData cmdData = bezierCurveCmd.BezierCurveCmdData;

            switch (cmdData.BezierCurveType)
            {
                case BezierCurveType.Bezier3:
                {
                    // A three-point curve has only one control point, so symmetry is not
                    // considered.
                    if (new Vector3Int(cmdData.Bezier3Point1X, cmdData.Bezier3Point1Y, cmdData.Bezier3Point1Z) == point1)
                    {
                        return;
                    }

                    SetBezierCurvePoint1(cmdID, point1, true);
                }
                    break;

                case BezierCurveType.Bezier4:
                {
                    if (new Vector3Int(cmdData.Bezier4Point1X, cmdData.Bezier4Point1Y, cmdData.Bezier4Point1Z) == point1)
                    {
                        return;
                    }

                    // When the four-point curve is symmetric, point 2 is recomputed from the new
                    // point 1 and the curve's start and end. Both points are then set in one call,
                    // so one undo step restores both.
                    if (cmdData.ISSymmetry)
                    {
                        Vector3 start = bezierCurveCmd.StartVector3;
                        Vector3 point = GameUtility.ToUnityVector3(point1);
                        Vector3 end = bezierCurveCmd.EndVector3;

                        // GetSymmetryPoint receives the start, the moved control point and the
                        // end, in that order.
                        Vector3 point2 = BezierUtility.GetSymmetryPoint(start, point, end);
                        SetBezierCurvePoint(cmdID, point1, GameUtility.ToCommandVector3Int(point2), true);
                    }
                    else
                    {
                        SetBezierCurvePoint1(cmdID, point1, true);
                    }
                }
                    break;

                default:
                    // An unknown curve type throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Compares only the four-point point-2 fields and does not check the curve type. It relies
        /// on point 2 existing only on four-point curves.
        /// </summary>
        public void SetBezierCurvePoint2(string cmdID, Vector3Int point2)
        {
            BezierCurveCmd bezierCurveCmd = (BezierCurveCmd)_cmdController.GetOrdinaryCmd(cmdID);
            BezierCurveCmdData cmdData = bezierCurveCmd.BezierCurveCmdData;

            if (new Vector3Int(cmdData.Bezier4Point2X, cmdData.Bezier4Point2Y, cmdData.Bezier4Point2Z) == point2)
            {
                return;
            }

            if (cmdData.ISSymmetry)
            {
                // Start and end are swapped relative to SetBezierCurvePoint1. Point 1 is therefore
                // derived from point 2 with the roles mirrored, the same way point 2 is derived
                // from point 1.
                Vector3 start = bezierCurveCmd.EndVector3;
                Vector3 point = GameUtility.ToUnityVector3(point2);
                Vector3 end = bezierCurveCmd.StartVector3;

                Vector3 point1 = BezierUtility.GetSymmetryPoint(start, point, end);
                // Sets the derived point 1 and the new point 2 together in one recorded change.
                SetBezierCurvePoint(cmdID, GameUtility.ToCommandVector3Int(point1), point2, true);
            }
            else
            {
                SetBezierCurvePoint2(cmdID, point2, true);
            }
        }

        /// <summary>
        /// The colour-delay range is used. The comparison reads DelayTime from the base command
        /// data without a cast, so this works for any command type.
        /// </summary>
        public void SetColorDelayTime(string cmdID, int delayTime)
        {
            (int min, int max) = _cmdController.GetRangeOfColorDelayTime(cmdID);
            delayTime = Mathf.Clamp(delayTime, min, max);
            if (_cmdController.GetCmdData(cmdID).DelayTime == delayTime)
            {
                return;
            }

            SetColorDelayTime(cmdID, delayTime, true);
        }

        public void SetIntDevR(string cmdID, int r)
        {
            // Clamping to 0..255 before the byte cast keeps the cast from wrapping. For example,
            // 300 becomes 255 and -5 becomes 0.
            byte rByte = (byte)Mathf.Clamp(r, byte.MinValue, byte.MaxValue);
            IntDevCmdData cmdData = (IntDevCmdData)_cmdController.GetCmdData(cmdID);
            if (cmdData.R == rByte)
            {
                return;
            }

            // Only red comes from the input; green and blue are taken from the stored data. Alpha
            // is always 255.
            Color32 color32 = new(rByte, cmdData.G, cmdData.B, 255);
            SetIntDevColor(cmdID, color32, true);
        }

        public void SetIntDevG(string cmdID, int g)
        {
            byte gByte = (byte)Mathf.Clamp(g, byte.MinValue, byte.MaxValue);
            IntDevCmdData cmdData = (IntDevCmdData)_cmdController.GetCmdData(cmdID);
            if (cmdData.G == gByte)
            {
                return;
            }

            Color32 color32 = new(cmdData.R, gByte, cmdData.B, 255);
            SetIntDevColor(cmdID, color32, true);
        }

        public void SetIntDevB(string cmdID, int b)
        {
            byte bByte = (byte)Mathf.Clamp(b, byte.MinValue, byte.MaxValue);
            IntDevCmdData cmdData = (IntDevCmdData)_cmdController.GetCmdData(cmdID);
            if (cmdData.B == bByte)
            {
                return;
            }

            Color32 color32 = new(cmdData.R, cmdData.G, bByte, 255);
            SetIntDevColor(cmdID, color32, true);
        }

        /// <summary>
        /// Only R, G and B are compared, so a colour that differs only in alpha returns early.
        /// Color32 channels are already bytes, so no clamp is needed.
        /// </summary>
        public void SetIntDevColor(string cmdID, Color32 color32)
        {
            IntDevCmdData cmdData = (IntDevCmdData)_cmdController.GetCmdData(cmdID);
            if (cmdData.R == color32.r && cmdData.G == color32.g && cmdData.B == color32.b)
            {
                return;
            }

            SetIntDevColor(cmdID, color32, true);
        }

        /// <summary>
        /// Same channel-clamping pattern as the IntDev setters, applied to RGBGradientCmdData.
        /// </summary>
        public void SetRGBGradientR(string cmdID, int r)
        {
            byte rByte = (byte)Mathf.Clamp(r, byte.MinValue, byte.MaxValue);
            RGBGradientCmdData cmdData = (RGBGradientCmdData)_cmdController.GetCmdData(cmdID);
            if (cmdData.R == rByte)
            {
                return;
            }

            // Green and blue are kept from storage and alpha is fixed at 255.
            Color32 color32 = new(rByte, cmdData.G, cmdData.B, 255);
            SetRGBGradientColor(cmdID, color32, true);
        }

        public void SetRGBGradientG(string cmdID, int g)
        {
            byte gByte = (byte)Mathf.Clamp(g, byte.MinValue, byte.MaxValue);
            RGBGradientCmdData cmdData = (RGBGradientCmdData)_cmdController.GetCmdData(cmdID);
            if (cmdData.G == gByte)
            {
                return;
            }

            Color32 color32 = new(cmdData.R, gByte, cmdData.B, 255);
            SetRGBGradientColor(cmdID, color32, true);
        }

        public void SetRGBGradientB(string cmdID, int b)
        {
            byte bByte = (byte)Mathf.Clamp(b, byte.MinValue, byte.MaxValue);
            RGBGradientCmdData cmdData = (RGBGradientCmdData)_cmdController.GetCmdData(cmdID);
            if (cmdData.B == bByte)
            {
                return;
            }

            Color32 color32 = new(cmdData.R, cmdData.G, bByte, 255);
            SetRGBGradientColor(cmdID, color32, true);
        }

        /// <summary>
        /// Whole-colour setter for gradients. As with IntDev, alpha is ignored in the comparison.
        /// </summary>
        public void SetRGBGradientColor(string cmdID, Color32 color32)
        {
            RGBGradientCmdData cmdData = (RGBGradientCmdData)_cmdController.GetCmdData(cmdID);
            if (cmdData.R == color32.r && cmdData.G == color32.g && cmdData.B == color32.b)
            {
                return;
            }

            SetRGBGradientColor(cmdID, color32, true);
        }

        public void SetHSVGradientH(string cmdID, int h)
        {
            // Hue is clamped to 0..360, while saturation and value below are clamped to 0..100.
            // For example, h = 400 becomes 360; if 360 is stored, nothing happens.
            h = Mathf.Clamp(h, 0, 360);
            HSVGradientCmdData cmdData = (HSVGradientCmdData)_cmdController.GetCmdData(cmdID);
            if (cmdData.H == h)
            {
                return;
            }

            (int h, int s, int v) hsv = (h, cmdData.S, cmdData.V);
            // The other two components come from storage, so only one component changes per call.
            SetHSVGradientColor(cmdID, hsv, true);
        }

        public void SetHSVGradientS(string cmdID, int s)
        {
            s = Mathf.Clamp(s, 0, 100);
            HSVGradientCmdData cmdData = (HSVGradientCmdData)_cmdController.GetCmdData(cmdID);
            if (cmdData.S == s)
            {
                return;
            }

            (int h, int s, int v) hsv = (cmdData.H, s, cmdData.V);
            // Hue and value are kept from storage.
            SetHSVGradientColor(cmdID, hsv, true);
        }

        public void SetHSVGradientV(string cmdID, int v)
        {
            v = Mathf.Clamp(v, 0, 100);
            HSVGradientCmdData cmdData = (HSVGradientCmdData)_cmdController.GetCmdData(cmdID);
            if (cmdData.V == v)
            {
                return;
            }

            (int h, int s, int v) hsv = (cmdData.H, cmdData.S, v);
            // Hue and saturation are kept from storage.
            SetHSVGradientColor(cmdID, hsv, true);
        }

        /// <summary>
        /// The whole-triple setter does no clamping; components are compared and forwarded as
        /// passed.
        /// </summary>
        public void SetHSVGradientColor(string cmdID, (int h, int s, int v) hsv)
        {
            HSVGradientCmdData cmdData = (HSVGradientCmdData)_cmdController.GetCmdData(cmdID);
            if (cmdData.H == hsv.h && cmdData.S == hsv.s && cmdData.V == hsv.v)
            {
                return;
            }

            SetHSVGradientColor(cmdID, hsv, true);
        }

        /// <summary>
        /// Uses the same half-time range query as the orbit command, compared against
        /// HalfCircleTime.
        /// </summary>
        public void SetCircleHalfTime(string cmdID, int halfTime)
        {
            (int min, int max) = _cmdController.GetRangeOfHalfTime(cmdID);
            halfTime = Mathf.Clamp(halfTime, min, max);
            if (((CircleCmdData)_cmdController.GetCmdData(cmdID)).HalfCircleTime == halfTime)
            {
                return;
            }

            SetCircleHalfTime(cmdID, halfTime, true);
        }

        /// <summary>
        /// Circle centre uses the same per-axis rule as the other 3D targets: X and Y horizontal, Z
        /// by height. All changed axes are sent in one call.
        /// </summary>
        public void SetCircleCenter(string cmdID, int? centerX = null, int? centerY = null, int? centerZ = null)
        {
            bool isEqual = true;
            CircleCmdData cmdData = (CircleCmdData)_cmdController.GetCmdData(cmdID);
            Vector3Int center = new(cmdData.CenterX, cmdData.CenterY, cmdData.CenterZ);

            if (centerX != null)
            {
                int clampedX = centerX.Value;
                clampedX = Mathf.Clamp(clampedX, _constantComponent.MinVector, _constantComponent.MaxVector);
                if (center.x != clampedX)
                {
                    isEqual = false;
                    center.x = clampedX;
                }
            }

            if (centerY != null)
            {
                int clampedY = centerY.Value;
                clampedY = Mathf.Clamp(clampedY, _constantComponent.MinVector, _constantComponent.MaxVector);
                if (center.y != clampedY)
                {
                    isEqual = false;
                    center.y = clampedY;
                }
            }

            if (centerZ != null)
            {
                int clampedZ = centerZ.Value;
                clampedZ = Mathf.Clamp(clampedZ, _constantComponent.MinHVector, _constantComponent.MaxHVector);
                if (center.z != clampedZ)
                {
                    isEqual = false;
                    center.z = clampedZ;
                }
            }

            if (isEqual)
            {
                return;
            }

            SetCircleCenter(cmdID, center, _isDeltaMove, true);
        }

        /// <summary>
        /// The half count is clamped with the shared half-num range and forwarded with
        /// `_isDeltaMove`.
        /// </summary>
        public void SetHalfCircleNum(string cmdID, int halfNum)
        {
            (int min, int max) = _cmdController.GetRangeOfHalfNum(cmdID);
            halfNum = Mathf.Clamp(halfNum, min, max);
            if (((CircleCmdData)_cmdController.GetCmdData(cmdID)).HalfCircleNum == halfNum)
            {
                return;
            }

            SetHalfCircleNum(cmdID, halfNum, _isDeltaMove, true);
        }

        public void SetCirclePlaneAngle(string cmdID, float planeAngle)
        {
            // A float angle is compared with Mathf.Approximately, so near-equal inputs are treated
            // as no change. No range clamp is applied.
            if (Mathf.Approximately(((CircleCmdData)_cmdController.GetCmdData(cmdID)).PlaneAngle, planeAngle))
            {
                return;
            }

            SetCirclePlaneAngle(cmdID, planeAngle, true);
        }

        public void SetCircleIsClockwise(string cmdID, bool isClockwise)
        {
            if (((CircleCmdData)_cmdController.GetCmdData(cmdID)).IsClockwise == isClockwise)
            {
                return;
            }

            SetCircleIsClockwise(cmdID, isClockwise, true);
        }

        /// <summary>
        /// Does nothing unless the option allows packaging. Otherwise it creates a fresh pack ID
        /// and a pack named from the localized default, and packages the option's owner drone and
        /// sorted IDs with recording on.
        /// </summary>
        public void PackageCmds(CmdAndPackOption cmdAndPackOption)
        {
            if (!cmdAndPackOption.CanPackage)
            {
                return;
            }

            string newPackID = _cmdController.NewPackID();
            PackData newPackData = new(_localizationComponent.GetString("Package.DefaultName"));
            PackageCmds(newPackID, newPackData, cmdAndPackOption.OwnerDroneID, cmdAndPackOption.SortedIDs, true);
        }

        /// <summary>
        /// The order matters. When recording, selected members are first dropped from the
        /// selection. The model packs, then the UI, then the new pack is selected. The optional
        /// selectAction runs before the dirty flag, the tip and the undo entry.
        /// </summary>
        public void PackageCmds(string newPackID, PackData newPackData, int ownerDroneID, string[] sortedCmdIDs, bool isRecord, Action? selectAction = null)
        {
            ReduceCmdsOutPackRecord? reduceCmdsOutPackRecord = null;

            if (isRecord)
            {
                List<string> selectedCmdIDList = _pickController.SelectedCmdIDList;
                // Keeps only selected IDs and preserves the order of sortedCmdIDs.
                string[] reduceCmdIDs = sortedCmdIDs.Where(cmdID => selectedCmdIDList.Contains(cmdID)).ToArray();
                // If none of the packed commands were selected, the sub-record stays null and is
                // stored as null.
                if (reduceCmdIDs.Length > 0)
                {
                    reduceCmdsOutPackRecord = _pickController.GetReduceCmdsOutPackRecord(reduceCmdIDs);
                    // Redo applies the selection change now; the same record object is later
                    // nested in the pack record.
                    reduceCmdsOutPackRecord.Redo();
                }
            }

            // The command model is packaged before the UI is told about the new pack.
            _cmdController.PackageCmds(newPackID, newPackData, ownerDroneID, sortedCmdIDs);

            _uiController.PackageCmds(ownerDroneID, newPackID);

            SingleSelectPackRecord? singleSelectPackRecord = null;
            if (isRecord)
            {
                // The new pack becomes the selection only when recording. Without recording, any
                // selection comes from selectAction.
                singleSelectPackRecord = _pickController.GetSingleSelectPackRecord(newPackID);
                singleSelectPackRecord.Redo();
            }

            selectAction?.Invoke();

            SetIsDirty(true);

            string tipMsg = LocalizationExtension.GetString(_localizationComponent, MessageType.PackCmdsSuccessful, null);
            _uiController.ShowTipMsg(tipMsg);

            if (isRecord)
            {
                // The record holds the pack ID, a clone of the pack data, the owner, the member
                // order and both selection sub-records, either of which may be null.
                PackageCmdsRecord record = new(
                    this,
                    newPackID,
                    newPackData.Clone(),
                    ownerDroneID,
                    sortedCmdIDs,
                    reduceCmdsOutPackRecord,
                    singleSelectPackRecord
                );
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Only the first pack ID in the option is unpacked.
        /// </summary>
        public void UnpackCmds(CmdAndPackOption cmdAndPackOption)
        {
            if (!cmdAndPackOption.CanUnpack)
            {
                return;
            }

            UnpackCmds(cmdAndPackOption.PackIDs[0], true);
        }

        /// <summary>
        /// The owner and member IDs are read before the pack is dissolved, so the record and the
        /// selection step still have them. srcPackData is cloned only when recording; otherwise it
        /// stays null.
        /// </summary>
        public void UnpackCmds(string packID, bool isRecord, Action? selectAction = null)
        {
            Pack pack = _cmdController.GetPack(packID);
            PackData? srcPackData = null;
            int ownerDroneID = pack.OwnerDroneID;
            // ToArray takes a snapshot of the member list at this moment.
            string[] increaseCmdIDs = pack.OrdinaryCmdIDList.ToArray();
            ReducePacksRecord? reducePacksRecord = null;
            if (isRecord)
            {
                srcPackData = pack.PackData.Clone();
                // A selected pack is removed from the selection before it disappears. The record
                // is null if the pack was not selected.
                if (_pickController.IsSelectedPack(packID))
                {
                    reducePacksRecord = _pickController.GetReducePacksRecord(new[] { packID });
                    reducePacksRecord.Redo();
                }
            }

            // Unpacking runs the UI first and the model second, the reverse of the packing order.
            _uiController.UnpackCmds(ownerDroneID, packID);

            _cmdController.UnpackCmds(packID);

            IncreaseCmdsOutPackRecord? increaseCmdsOutPackRecord = null;
            if (isRecord)
            {
                // When recording, the freed commands are added to the selection individually.
                increaseCmdsOutPackRecord = _pickController.GetIncreaseCmdsOutPackRecord(increaseCmdIDs);
                increaseCmdsOutPackRecord.Redo();
            }

            selectAction?.Invoke();

            SetIsDirty(true);

            string tipMsg = LocalizationExtension.GetString(GameEntry.LocalizationComponent, MessageType.UnpackCmdsSuccessful, null);
            _uiController.ShowTipMsg(tipMsg);

            if (isRecord)
            {
                // The record keeps the original pack data, the owner, the freed IDs and both
                // selection sub-records so the pack can be rebuilt on undo.
                UnpackCmdsRecord record = new(this, packID, srcPackData, ownerDroneID, increaseCmdIDs, reducePacksRecord, increaseCmdsOutPackRecord);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// An empty ID list does nothing and shows no tip. Copying changes no design data, so it
        /// neither sets the dirty flag nor records.
        /// </summary>
        public void CopyCmds(CmdAndPackOption cmdAndPackOption)
        {
            string[] sortedCmdIDs = cmdAndPackOption.SortedIDs;
            if (sortedCmdIDs.Length > 0)
            {
                _clipboardController.CopyToClipboard(sortedCmdIDs);
                string tipMsg = LocalizationExtension.GetString(GameEntry.LocalizationComponent, MessageType.CopyCmdSuccessful, null);
                _uiController.ShowTipMsg(tipMsg);
            }
        }

        /// <summary>
        /// Same behaviour for IDs that come from a command-in-pack option.
        /// </summary>
        public void CopyCmds(CmdInPackOption cmdInPackOption)
        {
            string[] sortedCmdIDs = cmdInPackOption.SortedCmdIDs;
            if (sortedCmdIDs.Length > 0)
            {
                _clipboardController.CopyToClipboard(sortedCmdIDs);
                string tipMsg = LocalizationExtension.GetString(GameEntry.LocalizationComponent, MessageType.CopyCmdSuccessful, null);
                _uiController.ShowTipMsg(tipMsg);
            }
        }

        /// <summary>
        /// No equality check is made, so pasting identical data still marks the design dirty, shows
        /// a tip and records.
        /// </summary>
        public void PasteValue(string packID, PackData newPackData, bool isRecord)
        {
            // The current data is cloned before the overwrite so the record keeps the previous
            // value.
            PackData srcPackData = _cmdController.GetPack(packID).PackData.Clone();

            _cmdController.SetPackData(packID, newPackData);

            SetIsDirty(true);
            string tipMsg = LocalizationExtension.GetString(_localizationComponent, MessageType.PasteCmdValueSuccessful, null);
            _uiController.ShowTipMsg(tipMsg);

            if (isRecord)
            {
                // The record stores a clone of the pasted data rather than the caller's
                // newPackData instance.
                PackData pasteClone = newPackData.Clone();
                PasteValueRecord record = new(this, packID, srcPackData, pasteClone);
                _desRecordContainer.Record(record);
            }
        }
    }
}
