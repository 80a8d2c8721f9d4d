/*
 * Reversible edits to formation shapes keyed by int shapeID: showing or hiding one shape, changing
 * the counts of a cylinder, cone, frustum or sphere, changing alpha, and adding a shape. Each
 * setting record stores both parts of a pair, such as arc and height counts, so one Undo or Redo
 * restores both through a single ProcedureDesign call with false as the last argument.
 * AddShapeRecord keeps a shape to clone and a nested selection record. It undoes selection before
 * removing the shape and redoes it in the callback passed to AddShape.
 */
using System;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
    /// <summary>
    /// Undo and redo for one shape's visibility flag. With preShowShape true and postShowShape
    /// false, Undo sends true and Redo sends false to SetShowOneShape.
    /// </summary>
    public sealed class SetShowOneShapeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        private readonly bool _preShowShape;
        private readonly bool _postShowShape;

        public SetShowOneShapeRecord(ProcedureDesign procedureDesign, int shapeID, bool preShowShape, bool postShowShape)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preShowShape = preShowShape;
            _postShowShape = postShowShape;
        }

        public void Undo()
        {
            _procedureDesign.SetShowOneShape(_shapeID, _preShowShape, false);
        }

        public void Redo()
        {
            _procedureDesign.SetShowOneShape(_shapeID, _postShowShape, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set show one shape record' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for a cylinder's arc and height counts. With pre (12, 4) and post (16, 6),
    /// Undo sends 12 and 4 together and Redo sends 16 and 6, both in one call.
    /// </summary>
    public sealed class SetCylinderShapeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        /// <summary>
        /// Kept in the order SetCylinderShape takes them, arc count then height count; swapping the
        /// constructor arguments would swap them on replay.
        /// </summary>
        private readonly int _preArcNum;
        private readonly int _preHeightNum;
        private readonly int _postArcNum;
        private readonly int _postHeightNum;


        public SetCylinderShapeRecord(ProcedureDesign procedureDesign, int shapeID, int preArcNum, int preHeightNum, int postArcNum, int postHeightNum)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preArcNum = preArcNum;
            _preHeightNum = preHeightNum;
            _postArcNum = postArcNum;
            _postHeightNum = postHeightNum;
        }

        public void Undo()
        {
            _procedureDesign.SetCylinderShape(_shapeID, _preArcNum, _preHeightNum, false);
        }

        public void Redo()
        {
            _procedureDesign.SetCylinderShape(_shapeID, _postArcNum, _postHeightNum, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set cylinder shape record' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// The same arc and height pair as the cylinder record, replayed through SetConeShape.
    /// </summary>
    public sealed class SetConeShapeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        private readonly int _preArcNum;
        private readonly int _preHeightNum;
        private readonly int _postArcNum;
        private readonly int _postHeightNum;

        public SetConeShapeRecord(ProcedureDesign procedureDesign, int shapeID, int preArcNum, int preHeightNum, int postArcNum, int postHeightNum)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preArcNum = preArcNum;
            _preHeightNum = preHeightNum;
            _postArcNum = postArcNum;
            _postHeightNum = postHeightNum;
        }

        public void Undo()
        {
            _procedureDesign.SetConeShape(_shapeID, _preArcNum, _preHeightNum, false);
        }

        public void Redo()
        {
            _procedureDesign.SetConeShape(_shapeID, _postArcNum, _postHeightNum, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set cone shape record' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// The same pair again for a frustum, replayed through SetFrustumShape and logged under 'set
    /// frustum shape record'.
    /// </summary>
    public sealed class SetFrustumShapeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        private readonly int _preArcNum;
        private readonly int _preHeightNum;
        private readonly int _postArcNum;
        private readonly int _postHeightNum;

        public SetFrustumShapeRecord(ProcedureDesign procedureDesign, int shapeID, int preArcNum, int preHeightNum, int postArcNum, int postHeightNum)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preArcNum = preArcNum;
            _preHeightNum = preHeightNum;
            _postArcNum = postArcNum;
            _postHeightNum = postHeightNum;
        }

        public void Undo()
        {
            _procedureDesign.SetFrustumShape(_shapeID, _preArcNum, _preHeightNum, false);
        }

        public void Redo()
        {
            _procedureDesign.SetFrustumShape(_shapeID, _postArcNum, _postHeightNum, false);
        }

        public void OnRemove()
        {
        }

        public
            void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set frustum shape record' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for a sphere, storing a Lon and a Lat int for each side and sending them to
    /// SetSphereShape in that order.
    /// </summary>
    public sealed class SetSphereShapeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        private readonly int _preLon;
        private readonly int _preLat;
        private readonly int _postLon;
        private readonly int _postLat;

        public SetSphereShapeRecord(ProcedureDesign procedureDesign, int shapeID, int preLon, int preLat, int postLon, int postLat)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preLon = preLon;
            _preLat = preLat;
            _postLon = postLon;
            _postLat = postLat;
        }

        public void Undo()
        {
            _procedureDesign.SetSphereShape(_shapeID, _preLon, _preLat, false);
        }

        public void Redo()
        {
            _procedureDesign.SetSphereShape(_shapeID, _postLon, _postLat, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set sphere shape record' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for a shape's alpha, an int replayed as given with no range check in the
    /// record.
    /// </summary>
    public sealed class SetShapeAlphaRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        private readonly int _preAlpha;
        private readonly int _postAlpha;

        public SetShapeAlphaRecord(ProcedureDesign procedureDesign, int shapeID, int preAlpha, int postAlpha)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preAlpha = preAlpha;
            _postAlpha = postAlpha;
        }

        public void Undo()
        {
            _procedureDesign.SetShapeAlpha(_shapeID, _preAlpha, false);
        }

        public void Redo()
        {
            _procedureDesign.SetShapeAlpha(_shapeID, _postAlpha, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'set shape alpha record' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// Undo and redo for adding a shape. shapeID is stored apart from the shape so that Undo can
    /// remove by id, and selectRecord is called without a null check, so it must not be null.
    /// </summary>
    public sealed class AddShapeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        private readonly BaseShape _cloneShape;
        private readonly IRecord _selectRecord;

        public AddShapeRecord(ProcedureDesign procedureDesign, int shapeID, BaseShape cloneShape, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _cloneShape = cloneShape;
            _selectRecord = selectRecord;
        }

        public void Undo()
        {
            // Selection is undone first, then the shape with _shapeID is removed; Redo reverses
            // this by adding first and redoing selection in the AddShape callback.
            _selectRecord.Undo();
            _procedureDesign.RemoveShape(_shapeID, false);
        }

        public void Redo()
        {
            // Each Redo passes a new _cloneShape.Clone() under the same _shapeID. The stored shape
            // is never the one handed to AddShape, so repeated Redo calls start from the same
            // snapshot.
            _procedureDesign.AddShape(_shapeID, _cloneShape.Clone(), false, () => { _selectRecord.Redo(); });
        }

        public void OnRemove()
        {
        }

        /// <summary>
        /// Only ex.Message is logged, under the label 'add shape record'.
        /// </summary>
        public void OnException(Exception ex)
        {
            UnityGameFramework.Runtime.Log.Error($"Execute 'add shape record' failure, message: '{ex.Message}'.");
        }
    }
}
