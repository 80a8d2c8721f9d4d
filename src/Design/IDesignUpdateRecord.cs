/*
 * Reversible edits to single settings of a show command. Each record holds the _cmdID of the
 * command and the value it had before and after one change. Undo passes the pre value and Redo the
 * post value to the same ProcedureDesign setter, always with false as the last argument. A record
 * therefore keeps no state of its own and can be replayed in either direction any number of times.
 * Records with an isDeltaMove flag store it once and pass it unchanged in both directions;
 * failures reach OnException, which logs the message under a fixed label, and OnRemove does
 * nothing.
 */
using System;
using SyriLia.UndoRedoes;
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// Undo and redo for the flicker switch of an RGB gradient. Both flags are captured when the
    /// record is built, so with preFlicker true and postFlicker false, Undo sends true and Redo
    /// sends false to SetRGBGradientFlicker.
    /// </summary>
    public sealed class SetRGBGradientFlickerRecord : IRecord
    {
        /// <summary>
        /// Shared editor that applies every value; the field is readonly, so the record only calls
        /// it and never replaces it.
        /// </summary>
        private readonly ProcedureDesign _procedureDesign;
        /// <summary>
        /// Passed unchanged to both Undo and Redo, so both directions act on the same command.
        /// </summary>
        private readonly string _cmdID;
        private readonly bool _preFlicker;
        private readonly bool _postFlicker;

        public SetRGBGradientFlickerRecord(ProcedureDesign procedureDesign, string cmdID, bool preFlicker, bool postFlicker)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preFlicker = preFlicker;
            _postFlicker = postFlicker;
        }

        /// <summary>
        /// Restores the value from before the edit; false is passed as the last argument in both
        /// directions, never true.
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetRGBGradientFlicker(_cmdID, _preFlicker, false);
        }

        public void Redo()
        {
            _procedureDesign.SetRGBGradientFlicker(_cmdID, _postFlicker, false);
        }

        public void OnRemove()
        {
        }

        /// <summary>
        /// Only ex.Message is logged, not the stack trace or exception type, under the label 'set
        /// rgb gradient flicker'.
        /// </summary>
        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set rgb gradient flicker' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for the ordinary delay time of a command. With preDelayTime 500 and
    /// postDelayTime 800, Undo sends 500 and Redo sends 800 to SetOrdinaryDelayTime, whatever the
    /// current value is.
    /// </summary>
    public sealed class SetOrdinaryDelayTimeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly int _preDelayTime;
        private readonly int _postDelayTime;

        public SetOrdinaryDelayTimeRecord(ProcedureDesign procedureDesign, string cmdID, int preDelayTime, int postDelayTime)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preDelayTime = preDelayTime;
            _postDelayTime = postDelayTime;
        }

        /// <summary>
        /// Sends the absolute pre value rather than subtracting a difference, so two Undo calls in
        /// a row send the same 500 twice instead of stepping back further.
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetOrdinaryDelayTime(_cmdID, _preDelayTime, false);
        }

        public void Redo()
        {
            _procedureDesign.SetOrdinaryDelayTime(_cmdID, _postDelayTime, false);
        }

        /// <summary>
        /// Empty: the record holds only readonly values and a reference it was handed, so there is
        /// nothing for it to release when the history drops it.
        /// </summary>
        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set ordinary delay time' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for how many times an RGB gradient flickers. The record checks no range and
    /// replays whatever counts it was given, including zero or negative ones.
    /// </summary>
    public sealed class SetRGBGradientFlickerCountRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly int _preFlickerCount;
        private readonly int _postFlickerCount;

        public SetRGBGradientFlickerCountRecord(ProcedureDesign procedureDesign, string cmdID, int preFlickerCount, int postFlickerCount)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preFlickerCount = preFlickerCount;
            _postFlickerCount = postFlickerCount;
        }

        public void Undo()
        {
            _procedureDesign.SetRGBGradientFlickerCount(_cmdID, _preFlickerCount, false);
        }

        public void Redo()
        {
            _procedureDesign.SetRGBGradientFlickerCount(_cmdID, _postFlickerCount, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set rgb gradient flicker count' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for an RGB gradient color. Color32 is a struct, so the record holds its own
    /// copies of both colors, and later changes to the caller's variables do not affect it.
    /// </summary>
    public sealed class SetRGBGradientColorRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly Color32 _preColor32;
        private readonly Color32 _postColor32;

        public SetRGBGradientColorRecord(ProcedureDesign procedureDesign, string cmdID, Color32 preColor32, Color32 postColor32)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preColor32 = preColor32;
            _postColor32 = postColor32;
        }

        public void Undo()
        {
            _procedureDesign.SetRGBGradientColor(_cmdID, _preColor32, false);
        }

        public void Redo()
        {
            _procedureDesign.SetRGBGradientColor(_cmdID, _postColor32, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set rgb gradient color' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for the HSV gradient's flicker switch, replayed through SetHSVGradientFlicker
    /// with the same before and after pattern as the RGB record.
    /// </summary>
    public sealed class SetHSVGradientFlickerRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly bool _preFlicker;
        private readonly bool _postFlicker;

        public SetHSVGradientFlickerRecord(ProcedureDesign procedureDesign, string cmdID, bool preFlicker, bool postFlicker)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preFlicker = preFlicker;
            _postFlicker = postFlicker;
        }

        public void Undo()
        {
            _procedureDesign.SetHSVGradientFlicker(_cmdID, _preFlicker, false);
        }

        public void Redo()
        {
            _procedureDesign.SetHSVGradientFlicker(_cmdID, _postFlicker, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set hsv gradient flicker' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for the HSV gradient flicker count; as with the RGB count, values are replayed
    /// as given without checks.
    /// </summary>
    public sealed class SetHSVGradientFlickerCountRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly int _preFlickerCount;
        private readonly int _postFlickerCount;

        public SetHSVGradientFlickerCountRecord(ProcedureDesign procedureDesign, string cmdID, int preFlickerCount, int postFlickerCount)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preFlickerCount = preFlickerCount;
            _postFlickerCount = postFlickerCount;
        }

        public void Undo()
        {
            _procedureDesign.SetHSVGradientFlickerCount(_cmdID, _preFlickerCount, false);
        }

        public void Redo()
        {
            _procedureDesign.SetHSVGradientFlickerCount(_cmdID, _postFlickerCount, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set hsv gradient flicker count' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for an HSV gradient color held as an (h, s, v) value tuple. The tuple is
    /// copied on construction, so with preHSV (0, 100, 100), Undo sends exactly that triple back,
    /// all three parts in one call.
    /// </summary>
    public sealed class SetHSVGradientColorRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly (int h, int s, int v) _preHSV;
        private readonly (int h, int s, int v) _postHSV;

        public SetHSVGradientColorRecord(ProcedureDesign procedureDesign, string cmdID, (int h, int s, int v) preHSV, (int h, int s, int v) postHSV)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preHSV = preHSV;
            _postHSV = postHSV;
        }

        public void Undo()
        {
            _procedureDesign.SetHSVGradientColor(_cmdID, _preHSV, false);
        }

        public void Redo()
        {
            _procedureDesign.SetHSVGradientColor(_cmdID, _postHSV, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set hsv gradient color' failure, message: '{ex.Message}'.");
        }
    }
    
    /// <summary>
    /// Undo and redo for the half time of a circle command, an int replayed as given.
    /// </summary>
    public sealed class SetCircleHalfTimeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly int _preHalfTime;
        private readonly int _postHalfTime;

        public SetCircleHalfTimeRecord(ProcedureDesign procedureDesign, string cmdID, int preHalfTime, int postHalfTime)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preHalfTime = preHalfTime;
            _postHalfTime = postHalfTime;
        }

        public void Undo()
        {
            _procedureDesign.SetCircleHalfTime(_cmdID, _preHalfTime, false);
        }

        public void Redo()
        {
            _procedureDesign.SetCircleHalfTime(_cmdID, _postHalfTime, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set circle half time' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for a circle command's center. The isDeltaMove flag recorded with the edit is
    /// passed with both the pre and the post center, so both directions use the same mode.
    /// </summary>
    public sealed class SetCircleCenterRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly Vector3Int _preCenter;
        private readonly Vector3Int _postCenter;
        private readonly bool _isDeltaMove;

        public SetCircleCenterRecord(ProcedureDesign procedureDesign, string cmdID, Vector3Int preCenter, Vector3Int postCenter
            , bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preCenter = preCenter;
            _postCenter = postCenter;
            _isDeltaMove = isDeltaMove;
        }

        public void Undo()
        {
            _procedureDesign.SetCircleCenter(_cmdID, _preCenter, _isDeltaMove, false);
        }

        public void Redo()
        {
            _procedureDesign.SetCircleCenter(_cmdID, _postCenter, _isDeltaMove, false);
        }

        public void OnRemove()
        {
        }

        /// <summary>
        /// The logged label is 'set circle cmd point', so search logs for that text, not the class
        /// name.
        /// </summary>
        public void OnException(System.Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set circle cmd point' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for the number of half circles; like SetCircleCenterRecord, it also stores
    /// isDeltaMove and replays it in both directions.
    /// </summary>
    public sealed class SetHalfCircleNumRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly int _preHalfNum;
        private readonly int _postHalfNum;
        private readonly bool _isDeltaMove;

        public SetHalfCircleNumRecord(ProcedureDesign procedureDesign, string cmdID, int preHalfNum, int postHalfNum, bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preHalfNum = preHalfNum;
            _postHalfNum = postHalfNum;
            _isDeltaMove = isDeltaMove;
        }

        public void Undo()
        {
            _procedureDesign.SetHalfCircleNum(_cmdID, _preHalfNum, _isDeltaMove, false);
        }

        public void Redo()
        {
            _procedureDesign.SetHalfCircleNum(_cmdID, _postHalfNum, _isDeltaMove, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(System.Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set circle half num' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for the circle's clockwise flag. If pre and post are equal, both directions
    /// resend the same value.
    /// </summary>
    public sealed class SetCircleIsClockwiseRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly bool _preIsClockwise;
        private readonly bool _postIsClockwise;

        public SetCircleIsClockwiseRecord(ProcedureDesign procedureDesign, string cmdID, bool preIsClockwise, bool postIsClockwise)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preIsClockwise = preIsClockwise;
            _postIsClockwise = postIsClockwise;
        }

        public void Undo()
        {
            _procedureDesign.SetCircleIsClockwise(_cmdID, _preIsClockwise, false);
        }

        public void Redo()
        {
            _procedureDesign.SetCircleIsClockwise(_cmdID, _postIsClockwise, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set circle is clockwise' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for the circle plane angle as a float. The exact stored floats are sent back,
    /// so no rounding happens in the record.
    /// </summary>
    public sealed class SetCirclePlaneAngleRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly float _prePlaneAngle;
        private readonly float _postPlaneAngle;

        public SetCirclePlaneAngleRecord(ProcedureDesign procedureDesign, string cmdID, float prePlaneAngle, float postPlaneAngle)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _prePlaneAngle = prePlaneAngle;
            _postPlaneAngle = postPlaneAngle;
        }

        public void Undo()
        {
            _procedureDesign.SetCirclePlaneAngle(_cmdID, _prePlaneAngle, false);
        }

        public void Redo()
        {
            _procedureDesign.SetCirclePlaneAngle(_cmdID, _postPlaneAngle, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set circle plane angle' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for the delay time of a color command, replayed through SetColorDelayTime and
    /// logged under 'set color cmd delay time'.
    /// </summary>
    public sealed class SetColorDelayTimeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly int _preDelayTime;
        private readonly int _postDelayTime;

        public SetColorDelayTimeRecord(ProcedureDesign procedureDesign, string cmdID, int preDelayTime, int postDelayTime)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preDelayTime = preDelayTime;
            _postDelayTime = postDelayTime;
        }

        public void Undo()
        {
            _procedureDesign.SetColorDelayTime(_cmdID, _preDelayTime, false);
        }

        public void Redo()
        {
            _procedureDesign.SetColorDelayTime(_cmdID, _postDelayTime, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set color cmd delay time' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for take-off height, stored as an int together with the isDeltaMove flag that
    /// both directions reuse.
    /// </summary>
    public sealed class SetTakeOffHeightRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly int _preHeight;
        private readonly int _postHeight;
        private readonly bool _isDeltaMove;

        public SetTakeOffHeightRecord(ProcedureDesign procedureDesign, string cmdID, int preHeight, int postHeight, bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preHeight = preHeight;
            _postHeight = postHeight;
            _isDeltaMove = isDeltaMove;
        }

        public void Undo()
        {
            _procedureDesign.SetTakeOffHeight(_cmdID, _preHeight, _isDeltaMove ,false);
        }

        public void Redo()
        {
            _procedureDesign.SetTakeOffHeight(_cmdID, _postHeight, _isDeltaMove, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set take off cmd height' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for a 3D move target. With preTarget (0, 0, 0) and postTarget (5, 20, 0), Undo
    /// sends (0, 0, 0) and Redo sends (5, 20, 0), each with the recorded isDeltaMove.
    /// </summary>
    public sealed class SetMove3DTargetRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly Vector3Int _preTarget;
        private readonly Vector3Int _postTarget;
        private readonly bool _isDeltaMove;

        public SetMove3DTargetRecord(ProcedureDesign procedureDesign, string cmdID, Vector3Int preTarget, Vector3Int postTarget, bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preTarget = preTarget;
            _postTarget = postTarget;
            _isDeltaMove = isDeltaMove;
        }

        public void Undo()
        {
            _procedureDesign.SetMove3DTarget(_cmdID, _preTarget, _isDeltaMove, false);
        }

        public void Redo()
        {
            _procedureDesign.SetMove3DTarget(_cmdID, _postTarget, _isDeltaMove, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set move3D cmd target' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for the half time of an around command, an int replayed as given through
    /// SetAroundHalfTime.
    /// </summary>
    public sealed class SetAroundHalfTimeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly int _preHalfTime;
        private readonly int _postHalfTime;

        public SetAroundHalfTimeRecord(ProcedureDesign procedureDesign, string cmdID, int preHalfTime, int postHalfTime)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preHalfTime = preHalfTime;
            _postHalfTime = postHalfTime;
        }

        public void Undo()
        {
            _procedureDesign.SetAroundHalfTime(_cmdID, _preHalfTime, false);
        }

        public void Redo()
        {
            _procedureDesign.SetAroundHalfTime(_cmdID, _postHalfTime, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set around half time' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for the point of an around command. It is a Vector2Int with two coordinates
    /// only, unlike the Vector3Int circle center and move target.
    /// </summary>
    public sealed class SetAroundPointRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly Vector2Int _prePoint;
        private readonly Vector2Int _postPoint;
        private readonly bool _isDeltaMove;

        public SetAroundPointRecord(ProcedureDesign procedureDesign, string cmdID, Vector2Int prePoint, Vector2Int postPoint
            , bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _prePoint = prePoint;
            _postPoint = postPoint;
            _isDeltaMove = isDeltaMove;
        }

        public void Undo()
        {
            _procedureDesign.SetAroundPoint(_cmdID, _prePoint, _isDeltaMove, false);
        }

        public void Redo()
        {
            _procedureDesign.SetAroundPoint(_cmdID, _postPoint, _isDeltaMove, false);
        }

        public void OnRemove()
        {
        }

        /// <summary>
        /// Logs under the label 'set around cmd point'.
        /// </summary>
        public void OnException(System.Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set around cmd point' failure, message: '{ex.Message}'.");
        }
    }
}
