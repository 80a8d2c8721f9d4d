/*
 * Reversible edits to drones: setting a drone's number or position by int droneID, and adding,
 * duplicating or removing a whole drone. The setting records replay a stored before or after value
 * through ProcedureDesign. The add, duplicate and remove records keep a DroneCopied snapshot plus
 * a nested selection record, and pair each drone change with a selection change. Undo of an add
 * undoes the selection before removing the drone; Redo adds the drone and redoes the selection
 * inside the callback handed to the add call.
 */
using System;
using SyriLia.UndoRedoes;
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// Undo and redo for a drone's number, keyed by the int droneID rather than a command id; the
    /// number is replayed as given.
    /// </summary>
    public sealed class SetDroneNumberRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _droneID;
        private readonly int _preNumber;
        private readonly int _postNumber;

        public SetDroneNumberRecord(ProcedureDesign procedureDesign, int droneID, int preNumber, int postNumber)
        {
            _procedureDesign = procedureDesign;
            _droneID = droneID;
            _preNumber = preNumber;
            _postNumber = postNumber;
        }

        public void Undo()
        {
            _procedureDesign.SetDroneNumber(_droneID, _preNumber, false);
        }

        public void Redo()
        {
            _procedureDesign.SetDroneNumber(_droneID, _postNumber, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set drone number record' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Positions are float Vector3 values, unlike the int vectors of command targets, and are
    /// replayed with the recorded isDeltaMove flag.
    /// </summary>
    public sealed class SetDronePositionRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _droneID;
        private readonly Vector3 _prePosition;
        private readonly Vector3 _postPosition;
        private readonly bool _isDeltaMove;

        public SetDronePositionRecord(ProcedureDesign procedureDesign, int droneID, Vector3 prePosition, Vector3 postPosition
            , bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _droneID = droneID;
            _prePosition = prePosition;
            _postPosition = postPosition;
            _isDeltaMove = isDeltaMove;
        }

        public void Undo()
        {
            _procedureDesign.SetDronePosition(_droneID, _prePosition, _isDeltaMove, false);
        }

        public void Redo()
        {
            _procedureDesign.SetDronePosition(_droneID, _postPosition, _isDeltaMove, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set drone position record' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for adding a drone; selectRecord is called without a null check, so it must
    /// not be null.
    /// </summary>
    public sealed class AddDroneRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly DroneCopied _droneCopied;
        private readonly IRecord _selectRecord;

        public AddDroneRecord(ProcedureDesign procedureDesign, DroneCopied droneCopied, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _droneCopied = droneCopied;
            _selectRecord = selectRecord;
        }

        public void Undo()
        {
            // Selection is undone before the drone is removed. This is the reverse of Redo, where
            // the drone is added first and selection follows in the callback.
            _selectRecord.Undo();
            _procedureDesign.RemoveDrone(_droneCopied.DroneData.droneID, false);
        }

        public void Redo()
        {
            // A fresh Clone() is handed to AddDrone each time, so the stored snapshot is never the
            // object passed in and can back any number of Redo calls.
            DroneCopied cloneValue = (DroneCopied)_droneCopied.Clone();
            _procedureDesign.AddDrone(cloneValue, () => { _selectRecord.Redo(); });
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'add drone record' failure, message: '{ex.Message}'.");
        }
    }

    public sealed class DuplicateDroneRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly DroneCopied _droneCopied;
        private readonly IRecord _selectRecord;

        public DuplicateDroneRecord(ProcedureDesign procedureDesign, DroneCopied droneCopied, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _droneCopied = droneCopied;
            _selectRecord = selectRecord;
        }

        public void Undo()
        {
            _selectRecord.Undo();
            _procedureDesign.RemoveDrone(_droneCopied.DroneData.droneID, false);
        }

        public void Redo()
        {
            // Unlike AddDroneRecord, the stored snapshot itself is passed to DuplicateDrone, not a
            // clone.
            _procedureDesign.DuplicateDrone(_droneCopied, () => { _selectRecord.Redo(); });
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'duplicate drone record' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for removing a drone. deselectRecord may be null; the ?. calls then skip the
    /// selection step, and only the drone is re-added or removed.
    /// </summary>
    public sealed class RemoveDroneRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly DroneCopied _droneCopied;
        private readonly IRecord _deselectRecord;

        public RemoveDroneRecord(ProcedureDesign procedureDesign, DroneCopied droneCopied, IRecord deselectRecord)
        {
            _procedureDesign = procedureDesign;
            _droneCopied = droneCopied;
            _deselectRecord = deselectRecord;
        }

        public void Undo()
        {
            DroneCopied cloneValue = (DroneCopied)_droneCopied.Clone();
            _procedureDesign.AddDrone(cloneValue, () => { _deselectRecord?.Undo(); });
        }

        public void Redo()
        {
            // Deselection is redone before removal, mirroring Undo, which re-adds a clone first
            // and undoes the deselection in the AddDrone callback.
            _deselectRecord?.Redo();
            _procedureDesign.RemoveDrone(_droneCopied.DroneData.droneID, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'remove drone record' failure, message: '{ex.Message}'.");
        }
    }
}
