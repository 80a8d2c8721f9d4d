/*
 * Applies design-step edits to shapes, shape points and drones. Each edit clamps its input and
 * reads the old value. It returns early if nothing would change, writes the controller and then
 * the UI, and marks the project dirty. Only when isRecord is true does it push an old/new record
 * onto _desRecordContainer. Adds and removes run load or unload tasks between StartLoading and
 * EndLoading, and touch the UI, selection, dirty flag, tip and record only in the task's
 * continuation. A recorded add or remove applies its selection change with Redo and keeps that
 * selection record inside its own record.
 */
using DG.Tweening;
using GameFramework.Procedure;
using ProtoBuf;
using SyriLia.UndoRedoes;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    public partial class ProcedureDesign : ProcedureBase
    {
        #region shape

        public void SetFrustumShape(int shapeID, int arcNum, int heightNum, bool isRecord = true)
        {
            // Both counts are clamped to the key-point range from _constantComponent before the
            // comparison below. An out-of-range request that clamps to the current values
            // therefore ends as a no-op with no record.
            arcNum = Mathf.Clamp(arcNum, _constantComponent.KeyPointMinNum, _constantComponent.KeyPointMaxNum);
            heightNum = Mathf.Clamp(heightNum, _constantComponent.KeyPointMinNum, _constantComponent.KeyPointMaxNum);

            // The caller must pass the ID of a frustum shape, since the first item of the datum
            // tuple is cast to FrustumShape and read directly.
            FrustumShape frustumShape = (FrustumShape)_shapeController.GetShapeDatum(shapeID).Item1;
            (int oldArcNum, int oldHeightNum) = (frustumShape.ArcNum, frustumShape.HeightNum);

            // Returns only when both counts are unchanged. A change to either one rewrites both
            // and records both pairs.
            if (oldArcNum == arcNum && oldHeightNum == heightNum) return;

            _shapeController.SetFrustumShape(shapeID, arcNum, heightNum);

            _uiController.SetFrustumShape(shapeID, arcNum, heightNum);

            SetIsDirty(true);

            // With isRecord false the change is still applied and marked dirty, but it leaves no
            // undo step.
            if (isRecord)
            {
                // The record holds both pairs together, e.g. arc 8→12 with height 4→4, so the two
                // counts are stored as one step.
                SetFrustumShapeRecord record = new SetFrustumShapeRecord(this, shapeID, oldArcNum, oldHeightNum, arcNum, heightNum);
                _desRecordContainer.Record(record);
            }
        }


        public void SetSphereShape(int shapeID, int lon, int lat, bool isRecord = true)
        {
            // Longitude and latitude share the frustum's key-point range. For example, if the
            // minimum were 3, a request of 1 would be stored as 3.
            lon = Mathf.Clamp(lon, _constantComponent.KeyPointMinNum, _constantComponent.KeyPointMaxNum);
            lat = Mathf.Clamp(lat, _constantComponent.KeyPointMinNum, _constantComponent.KeyPointMaxNum);

            // Requires a sphere shape's ID, as the first datum item is cast to SphereShape.
            SphereShape sphereShape = (SphereShape)_shapeController.GetShapeDatum(shapeID).Item1;
            (int oldLon, int oldLat) = (sphereShape.Longitude, sphereShape.Latitude);

            if (oldLon == lon && oldLat == lat) return;

            _shapeController.SetSphereShape(shapeID, lon, lat);

            _uiController.SetSphereShape(shapeID, lon, lat);

            SetIsDirty(true);

            if (isRecord)
            {
                SetSphereShapeRecord record = new SetSphereShapeRecord(this, shapeID, oldLon, oldLat, lon, lat);
                _desRecordContainer.Record(record);
            }
        }

        public void SetCircleRingShape(int shapeID, int arcNum, bool isRecord = true)
        {
            arcNum = Mathf.Clamp(arcNum, _constantComponent.KeyPointMinNum, _constantComponent.KeyPointMaxNum);

            // Unlike the frustum and sphere setters, the ring is read from the datum's second
            // item. That is the slot RemoveSpecificShape also reads, so the ID must belong to a
            // circle ring held there.
            int oldArcNum = ((CircleRingShape)_shapeController.GetShapeDatum(shapeID).Item2).ArcNum;

            if (oldArcNum == arcNum) return;

            _shapeController.SetCircleRingShape(shapeID, arcNum);

            _uiController.SetCircleRingShape(shapeID, arcNum);

            SetIsDirty(true);

            if (isRecord)
            {
                SetCircleRingShapeRecord record = new SetCircleRingShapeRecord(this, shapeID, oldArcNum, arcNum);
                _desRecordContainer.Record(record);
            }
        }

        public void SetShapeAlpha(int shapeID, int alpha, bool isRecord = true)
        {
            // Alpha is kept within 0..100. A request of 130 is stored as 100, and a second request
            // of 130 is then a no-op.
            alpha = Mathf.Clamp(alpha, 0, 100);
            int oldAlpha = _shapeController.GetShapeAlpha(shapeID);

            if (oldAlpha == alpha) return;

            _shapeController.SetShapeAlpha(shapeID, alpha);

            _uiController.SetShapeAlpha(shapeID, alpha);

            SetIsDirty(true);

            if (isRecord)
            {
                SetShapeAlphaRecord record = new SetShapeAlphaRecord(this, shapeID, oldAlpha, alpha);
                _desRecordContainer.Record(record);
            }
        }

        public void SetHideKeyPoint(int shapeID, bool hideKeyPoint, bool isRecord = true)
        {
            // Returns when the flag already matches. This guarantees that below, the old value is
            // the opposite of the new one.
            if (_shapeController.GetShapeDatum(shapeID).Item1.HideKeyPoint == hideKeyPoint) return;

            _shapeController.SetShapeHideKeyPoint(shapeID, hideKeyPoint);

            _uiController.SetHideKeyPoint(shapeID, hideKeyPoint);

            SetIsDirty(true);

            if (isRecord)
            {
                // The old value is written as !hideKeyPoint, which is valid only because of the
                // early return above.
                SetHideKeyPointRecord record = new SetHideKeyPointRecord(this, shapeID, !hideKeyPoint, hideKeyPoint);
                _desRecordContainer.Record(record);
            }
        }

        public void SetShapeTiling(int shapeID, float tilingX, float tilingY, bool isRecord = true)
        {
            // Each tiling axis is clamped to -100..100 on its own, e.g. (250, -0.5) becomes (100,
            // -0.5).
            tilingX = Mathf.Clamp(tilingX, -100f, 100f);
            tilingY = Mathf.Clamp(tilingY, -100f, 100f);

            ShapeTexture shapeTexture = _shapeController.GetShapeDatum(shapeID).Item1.ShapeTexture;

            (float oldTilingX, float oldTilingY) = (shapeTexture.TilingX, shapeTexture.TilingY);

            // Floats are compared with Mathf.Approximately. A change smaller than its tolerance on
            // both axes counts as no change and is neither applied nor recorded.
            if (Mathf.Approximately(oldTilingX, tilingX) && Mathf.Approximately(oldTilingY, tilingY)) return;

            _shapeController.SetShapeTiling(shapeID, tilingX, tilingY);
            _uiController.SetShapeTiling(shapeID, tilingX, tilingY);

            SetIsDirty(true);

            if (isRecord)
            {
                SetShapeTilingRecord record = new SetShapeTilingRecord(this, shapeID, oldTilingX, oldTilingY, tilingX, tilingY);
                _desRecordContainer.Record(record);
            }
        }

        public void SetShapeOffset(int shapeID, float offsetX, float offsetY, bool isRecord = true)
        {
            // Offsets use the same -100..100 range per axis as tiling.
            offsetX = Mathf.Clamp(offsetX, -100f, 100f);
            offsetY = Mathf.Clamp(offsetY, -100f, 100f);

            ShapeTexture shapeTexture = _shapeController.GetShapeDatum(shapeID).Item1.ShapeTexture;

            (float oldOffsetX, float oldOffsetY) = (shapeTexture.OffsetX, shapeTexture.OffsetY);

            // Both axes must be approximately equal for the call to stop, so moving only one axis
            // still rewrites and records both.
            if (Mathf.Approximately(oldOffsetX, offsetX) && Mathf.Approximately(oldOffsetY, offsetY)) return;

            _shapeController.SetShapeOffset(shapeID, offsetX, offsetY);
            _uiController.SetShapeOffset(shapeID, offsetX, offsetY);

            SetIsDirty(true);

            if (isRecord)
            {
                SetShapeOffsetRecord record = new SetShapeOffsetRecord(this, shapeID, oldOffsetX, oldOffsetY, offsetX, offsetY);
                _desRecordContainer.Record(record);
            }
        }

        public void SetShapeTexture(int shapeID, string textureID, bool isRecord = true)
        {
            string oldTextureID = _shapeController.GetShapeDatum(shapeID).Item1.ShapeTexture.TextureID;

            // Texture IDs use ordinary string equality. Setting the same ID again does nothing and
            // records nothing.
            if (oldTextureID == textureID) return;

            _shapeController.SetShapeTexture(shapeID, textureID);
            _uiController.SetShapeTexture(shapeID, textureID);

            SetIsDirty(true);

            if (isRecord)
            {
                SetShapeTextureRecord record = new SetShapeTextureRecord(this, shapeID, oldTextureID, textureID);
                _desRecordContainer.Record(record);
            }
        }

        public void SetShapeIsLock(int shapeID, bool isLocked, bool isRecord)
        {
            // The lock state only changes the shape data. Unlike the other shape setters, no UI
            // call is made here.
            bool oldIsLocked = _shapeController.GetShapeIsLocked(shapeID);
            if (oldIsLocked == isLocked) return;

            _shapeController.SetIsLocked(shapeID, isLocked);

            SetIsDirty(true);

            if (isRecord)
            {
                SetShapeIsLockRecord record = new SetShapeIsLockRecord(this, shapeID, oldIsLocked, isLocked);
                _desRecordContainer.Record(record);
            }
        }

        public void AddShapePoint(int ownerShapeID, Vector3 shapePointPos)
        {
            // Builds point data at the given position for the owner shape, then adds it through
            // the recorded path.
            ShapePoint shapePoint = _shapeController.NewShapePointData(ownerShapeID, shapePointPos);
            AddShapePoint(ownerShapeID, shapePoint, true);
        }

        public void AddShapePoint(int ownerShapeID, ShapePoint shapePoint, bool isRecord, Action selectAction = null)
        {
            // The loading notice stays up until the add task's continuation calls EndLoading.
            StartLoading(MessageType.IsLoading);

            _shapeController.AddShapePointTask(ownerShapeID, shapePoint).ContinueWith(_ =>
            {
                EndLoading();

                // The shape's point count in the UI is recomputed only after the point has been
                // loaded.
                _uiController.ResetPointCount(ownerShapeID);

                IRecord selectRecord = null;

                if (isRecord)
                {
                    // For a recorded add, the new point becomes the single selection. The select
                    // record is applied now and also handed to the add record, so both form one
                    // step.
                    selectRecord = _pickController.GetSingleSelectShapePointRecord(ownerShapeID, shapePoint.ShapePointID);
                    selectRecord.Redo();
                }

                // Runs after the single-select above, so any selection it makes is the one left in
                // place.
                selectAction?.Invoke();

                SetIsDirty(true);

                if (isRecord)
                {
                    // The record receives a clone of the point together with the select record
                    // applied above.
                    AddShapePointRecord addSPRec = new AddShapePointRecord(this, ownerShapeID, shapePoint.Clone(), selectRecord);
                    _desRecordContainer.Record(addSPRec);
                }
            });
        }

        public void DuplicateShapePoint(ShapePointOption shapePointOption)
        {
            // Stops without a message when the option forbids duplicating.
            if (!shapePointOption.CanDuplicate)
                return;

            (int ownerShapeID, int shapePointID) = (shapePointOption.OwnerShapeID, shapePointOption.ShapePointID);

            DuplicateShapePoint(ownerShapeID, shapePointID);
        }

        void DuplicateShapePoint(int ownerShapeID, int shapePointID)
        {
            // The clone comes from the controller under the same owner shape. It then goes through
            // the recorded add path, so it is selected and undoable like a newly placed point.
            ShapePoint shapePoint = _shapeController.CloneShapePointData(ownerShapeID, shapePointID);
            AddShapePoint(ownerShapeID, shapePoint, true);
        }


        public void RemoveShapePoint(ShapePointOption shapePointOption)
        {
            // Stops without a message when the option forbids deleting.
            if (!shapePointOption.CanDelete)
                return;

            (int ownerShapeID, int shapePointID) = (shapePointOption.OwnerShapeID, shapePointOption.ShapePointID);
            RemoveShapePoint(ownerShapeID, shapePointID, true);
        }


        public void RemoveShapePoint(int ownerShapeID, int shapePointID, bool isRecord)
        {
            // Both stay null when isRecord is false, and in that case the record below is never
            // built.
            ShapePoint cloneShapePoint = null;
            IRecord deselectRecord = null;

            if (isRecord)
            {
                // The point data is cloned before anything changes, so the record keeps its state
                // from before removal.
                cloneShapePoint = _shapeController.GetShapePointData(ownerShapeID, shapePointID).Clone();

                // Only a selected point is deselected. Its deselect record is applied before the
                // unload starts and is stored in the remove record.
                if (_pickController.IsSelectedShapePoint(shapePointID))
                {
                    deselectRecord = _pickController.GetDeselectShapePointRecord(shapePointID);
                    deselectRecord.Redo();
                }
            }

            StartLoading(MessageType.IsLoading);

            // The point is moved to 10000 on each axis before the unload task starts, so until the
            // task finishes it no longer sits at its old place.
            _shapeController.SetShapePointPos(ownerShapeID, shapePointID, Vector3Int.one * 10000);

            _shapeController.UnloadShapePointTask(ownerShapeID, shapePointID).ContinueWith(_ =>
            {
                EndLoading();

                // The point count is recomputed only once the unload has finished.
                _uiController.ResetPointCount(ownerShapeID);

                SetIsDirty(true);

                if (isRecord)
                {
                    RemoveShapePointRecord removeSPRec = new RemoveShapePointRecord(this, ownerShapeID, cloneShapePoint, deselectRecord);
                    _desRecordContainer.Record(removeSPRec);
                }
            });
        }

        // Add New Shape
        public void AddShape(ShapeType shapeType)
        {
            // The limit check uses >=. With a maximum of 50 and 50 shapes, the dialog reports 50
            // and nothing is created.
            int maxCount = _constantComponent.MaxShapeCount;
            if (_shapeController.ShapeCount >= maxCount)
            {
                _uiComponent.ShowConfirmDialog(MessageType.AddShapeFail01, maxCount, null);
                return;
            }

            Vector3 pos = GetShapeDefaultPosition();

            (int newID, BaseShape shape) = _shapeController.NewShapeData(shapeType, pos);

            // Shapes created from the menu are always recorded; other callers can choose isRecord
            // through the overload below.
            AddShape(newID, shape, true);
        }


        public void AddShape(int newShapeID, BaseShape shape, bool isRecord, Action selectAction = null)
        {
            StartLoading(MessageType.IsLoading);

            _shapeController.LoadShapeTask(newShapeID, shape).ContinueWith(_ =>
            {
                EndLoading();

                // The list name is the localized string for the shape type, so every shape of one
                // type gets the same label.
                string shapeName = _localizationComponent.GetString(shape.ShapeType);
                // _showShape is the current show-shapes setting. It is passed along with the
                // shape's own IsShow and IsLocked flags.
                _uiController.AddShape(newShapeID, shapeName, _showShape, shape.IsShow, shape.IsLocked);

                IRecord selectRecord = null;

                if (isRecord)
                {
                    // A recorded add makes the new shape the only selection. This select record is
                    // stored inside the AddShapeRecord.
                    selectRecord = _pickController.GetSingleSelectShapeRecord(newShapeID);
                    selectRecord.Redo();
                }

                selectAction?.Invoke();

                SetIsDirty(true);

                // The success tip is shown on every add, recorded or not.
                string msg = _localizationComponent.GetString(MessageType.AddShapeSuccessful);
                _uiController.ShowTipMsg(msg);

                if (isRecord)
                {
                    // The record gets a clone of the shape data and the select record applied
                    // above.
                    AddShapeRecord record = new AddShapeRecord(this, newShapeID, shape.Clone(), selectRecord);
                    _desRecordContainer.Record(record);
                }
            });
        }


        public void DuplicateShape(int newShapeID, BaseShape cloneShape, bool isRecord, Action selectAction = null)
        {
            // Runs the same steps as AddShape on cloned data. It differs only in the duplicate tip
            // and in building a DuplicateShapeRecord.
            StartLoading(MessageType.IsLoading);

            _shapeController.LoadShapeTask(newShapeID, cloneShape).ContinueWith(_ =>
            {
                EndLoading();

                string cloneShapeName = _localizationComponent.GetString(cloneShape.ShapeType);
                _uiController.AddShape(newShapeID, cloneShapeName, _showShape, cloneShape.IsShow, cloneShape.IsLocked);

                IRecord selectRecord = null;

                if (isRecord)
                {
                    selectRecord = _pickController.GetSingleSelectShapeRecord(newShapeID);
                    selectRecord.Redo();
                }

                selectAction?.Invoke();

                SetIsDirty(true);

                string msg = _localizationComponent.GetString(MessageType.DupShapeSuccessful);
                _uiController.ShowTipMsg(msg);

                if (isRecord)
                {
                    DuplicateShapeRecord record = new DuplicateShapeRecord(this, newShapeID, cloneShape.Clone(), selectRecord);
                    _desRecordContainer.Record(record);
                }
            });
        }


        public void RemoveShape(int shapeID, bool isRecord)
        {
            BaseShape cloneShape = null;
            IRecord deselectRecord = null;

            if (isRecord)
            {
                // Item1 holds the ordinary shape. Specific shapes are removed by
                // RemoveSpecificShape, which clones Item2 instead.
                cloneShape = _shapeController.GetShapeDatum(shapeID).Item1.Clone();

                // Deselection happens before the unload, and only if the shape is currently
                // selected.
                if (_pickController.IsSelectedShape(shapeID))
                {
                    deselectRecord = _pickController.GetDeselectShapeRecord(shapeID);
                    deselectRecord.Redo();
                }
            }

            StartLoading(MessageType.IsLoading);

            _shapeController.UnloadShapeTask(shapeID).ContinueWith(_ =>
            {
                EndLoading();

                // The shape's UI entry is removed only after the unload task completes.
                _uiController.RemoveShape(shapeID);

                SetIsDirty(true);

                string msg = _localizationComponent.GetString(MessageType.DelShapeSuccessful);
                _uiController.ShowTipMsg(msg);


                if (isRecord)
                {
                    RemoveShapeRecord record = new RemoveShapeRecord(this, shapeID, cloneShape, deselectRecord);
                    _desRecordContainer.Record(record);
                }
            });
        }

        // Specific Shape
        public void AddSpecificShape(SpecificShapeType specificShapeType)
        {
            // Specific shapes count against the same MaxShapeCount as ordinary shapes.
            int maxCount = _constantComponent.MaxShapeCount;
            if (_shapeController.ShapeCount >= maxCount)
            {
                _uiComponent.ShowConfirmDialog(MessageType.AddShapeFail01, maxCount, null);
                return;
            }

            Vector3 pos = GetShapeDefaultPosition();

            (int newID, BaseSpecificShape specificShape) = _shapeController.NewSpecificShapeData(specificShapeType, pos);

            AddSpecificShape(newID, specificShape, true);
        }

        public void AddSpecificShape(int newShapeID, BaseSpecificShape specificShape, bool isRecord, Action selectAction = null)
        {
            StartLoading(MessageType.IsLoading);

            _shapeController.LoadSpecificShapeTask(newShapeID, specificShape).ContinueWith(_ =>
            {
                EndLoading();

                // Specific shapes are named by their SpecificShapeType rather than ShapeType.
                string shapeName = _localizationComponent.GetString(specificShape.SpecificShapeType);
                _uiController.AddShape(newShapeID, shapeName, _showShape, specificShape.IsShow, specificShape.IsLocked);

                IRecord selectRecord = null;

                if (isRecord)
                {
                    selectRecord = _pickController.GetSingleSelectShapeRecord(newShapeID);
                    selectRecord.Redo();
                }

                selectAction?.Invoke();

                SetIsDirty(true);

                string msg = _localizationComponent.GetString(MessageType.AddShapeSuccessful);
                _uiController.ShowTipMsg(msg);

                if (isRecord)
                {
                    AddSpecificShapeRecord record = new AddSpecificShapeRecord(this, newShapeID, specificShape.Clone(), selectRecord);
                    _desRecordContainer.Record(record);
                }
            });
        }

        public void DuplicateSpecificShape(int newSpecificShapeID, BaseSpecificShape cloneSpecificShape, bool isRecord, Action selectAction = null)
        {
            // Mirrors AddSpecificShape for cloned data, with the duplicate tip and a
            // DuplicateSpecificShapeRecord.
            StartLoading(MessageType.IsLoading);

            _shapeController.LoadSpecificShapeTask(newSpecificShapeID, cloneSpecificShape).ContinueWith(_ =>
            {
                EndLoading();

                string cloneShapeName = _localizationComponent.GetString(cloneSpecificShape.SpecificShapeType);
                _uiController.AddShape(newSpecificShapeID, cloneShapeName, _showShape, cloneSpecificShape.IsShow, cloneSpecificShape.IsLocked);

                IRecord selectRecord = null;

                if (isRecord)
                {
                    selectRecord = _pickController.GetSingleSelectShapeRecord(newSpecificShapeID);
                    selectRecord.Redo();
                }

                selectAction?.Invoke();

                SetIsDirty(true);

                string msg = _localizationComponent.GetString(MessageType.DupShapeSuccessful);
                _uiController.ShowTipMsg(msg);

                if (isRecord)
                {
                    DuplicateSpecificShapeRecord record = new DuplicateSpecificShapeRecord(this, newSpecificShapeID, cloneSpecificShape.Clone(), selectRecord);
                    _desRecordContainer.Record(record);
                }
            });
        }

        public void RemoveSpecificShape(int specificShapeID, bool isRecord)
        {
            BaseSpecificShape cloneSpecificShape = null;
            IRecord deselectRecord = null;

            if (isRecord)
            {
                // Reads the specific shape from the datum's second item, the slot that ordinary
                // shapes leave to Item1.
                cloneSpecificShape = _shapeController.GetShapeDatum(specificShapeID).Item2.Clone();

                if (_pickController.IsSelectedShape(specificShapeID))
                {
                    deselectRecord = _pickController.GetDeselectShapeRecord(specificShapeID);
                    deselectRecord.Redo();
                }
            }

            StartLoading(MessageType.IsLoading);

            _shapeController.UnloadShapeTask(specificShapeID).ContinueWith(_ =>
            {
                EndLoading();

                _uiController.RemoveShape(specificShapeID);

                SetIsDirty(true);

                string msg = _localizationComponent.GetString(MessageType.DelShapeSuccessful);
                _uiController.ShowTipMsg(msg);

                if (isRecord)
                {
                    RemoveSpecificShapeRecord record = new RemoveSpecificShapeRecord(this, specificShapeID, cloneSpecificShape, deselectRecord);
                    _desRecordContainer.Record(record);
                }
            });
        }

        public void DuplicateShape(ShapeOption shapeOption)
        {
            if (!shapeOption.CanDuplicate)
                return;

            int oldShapeID = shapeOption.ShapeID;
            DuplicateShape(oldShapeID);
        }

        public void RemoveShape(ShapeOption shapeOption)
        {
            if (!shapeOption.CanDelete)
                return;

            int shapeID = shapeOption.ShapeID;

            // A shape ID may be ordinary or specific. This check picks the matching removal, so
            // the right datum item is cloned for the record.
            if (_shapeController.IsSpecificShape(shapeID))
            {
                RemoveSpecificShape(shapeID, true);
                return;
            }

            RemoveShape(shapeID, true);
        }

        Vector3 GetShapeDefaultPosition()
        {
            // New shapes appear at the ground centre of the _gridX by _gridZ grid, lifted to a
            // height of 1.5.
            Vector3 pos = GameUtility.GetGroundCenter(_gridX, _gridZ);
            pos.y = 1.5f;
            return pos;
        }

        void DuplicateShape(int shapeID)
        {
            // Duplicates count against the same limit as new shapes, and hitting it shows the same
            // dialog.
            int maxCount = _constantComponent.MaxShapeCount;
            if (_shapeController.ShapeCount >= maxCount)
            {
                _uiComponent.ShowConfirmDialog(MessageType.AddShapeFail01, maxCount, null);
                return;
            }

            (int newShapeID, BaseShape cloneShape, BaseSpecificShape cloneSpecificShape) = _shapeController.CloneShape(shapeID);
            // CloneShape fills at most one of the two clones. If neither is set, nothing is added
            // and no tip is shown.
            if (cloneShape != null)
            {
                DuplicateShape(newShapeID, cloneShape, true);
                return;
            }

            if (cloneSpecificShape != null)
            {
                DuplicateSpecificShape(newShapeID, cloneSpecificShape, true);
            }

        }
        #endregion


        #region Cmd



        public void SetDroneNumber(int droneID, int newNumber, bool isRecord)
        {
            // Drone numbers are kept within 1..1000, e.g. 0 becomes 1 and 1500 becomes 1000.
            newNumber = Mathf.Clamp(newNumber, 1, 1000);

            int oldNumber = _droneController.GetDroneData(droneID).droneNumber;

            if (oldNumber == newNumber) return;

            _droneController.SetDroneNumber(droneID, newNumber);

            _uiController.SetDroneNumber(droneID, newNumber);

            SetIsDirty(true);

            // Unlike the shape setters, a number change also shows a tip, even when it is not
            // recorded.
            string msg = _localizationComponent.GetString(MessageType.ModifyNumberSuccessful);
            _uiController.ShowTipMsg(msg);

            if (isRecord)
            {
                SetDroneNumberRecord record = new SetDroneNumberRecord(this, droneID, oldNumber, newNumber);
                _desRecordContainer.Record(record);
            }
        }


        public void DroneMoveTo(int droneID, Vector3 to)
        {
            // Moves made this way are always recorded. They use the current _isDeltaMove setting
            // for the command update.
            SetDronePosition(droneID, to, _isDeltaMove, true);
        }

        public void SetDronePosition(int droneID, Vector3 position, bool isDeltaMove, bool isRecord)
        {
            // A position the drone controller rejects is ignored with no message, record or dirty
            // flag.
            bool canAdd = _droneController.CanAddDrone(position);

            if (!canAdd)
                return;

            // The old original position is read before the write, so the record can hold both the
            // old and new positions.
            Vector3 oldPosition = _droneController.GetDroneData(droneID).originalPos;

            _droneController.SetDronePosition(droneID, position);

            // Drone data and commands are both updated before the entity values, path and command
            // entities are rebuilt for _curTime.
            _cmdController.SetDronePosition(droneID, position, isDeltaMove);

            ResetDroneEntityValues(droneID, _curTime);

            ReloadPathAndCmdEntityActive(droneID, _curTime);

            _uiController.SetDroneStartPos(position);
            // The start-position field shows the position just set. The runtime field shows what
            // the controller reports for the drone after the rebuild.
            _uiController.SetDroneRuntimePos(_droneController.GetRuntimePos(droneID));

            // Warnings in the drone and command trees are refreshed for this drone after the move.
            _uiController.DroneTreeFormResetWarn(droneID);
            _uiController.CmdTreeFormResetAllWarn(droneID);

            // Pack warnings are refreshed only when exactly one pack is selected. With none or
            // several selected, the pack tree is left as it is.
            string[] selectedPackIDList = _pickController.SelectedPackIDList.ToArray();
            if (selectedPackIDList.Length == 1)
            {
                _uiController.PackTreeFormResetAllWarn(selectedPackIDList[0]);
            }

            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetDronePositionRecord(this, droneID, oldPosition, position, isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }


        #endregion



        #region drone

        // Add New Drone
        public void AddDrone()
        {
            // Nothing happens when TryGetValidPos finds no valid position.
            if (!TryGetValidPos(out Vector3 validPos))
                return;

            int newDroneID = _droneController.NewDroneID();

            // The new item content gets the next drone number from the controller and the valid
            // position found above.
            ItemContent newItemContent = DataUtility.GenerateItemContent(_droneController.NewDroneNumber(), validPos);

            AddDrone(newDroneID, newItemContent, true);
        }


        public void ImportDrone()
        {
            if (!TryGetValidPos(out Vector3 validPos))
                return;

            string title = _localizationComponent.GetString("Other.Windows.DialogTitle.ImportItem");
            string[] filter = new[] { "Item" };

            // An empty or null path ends the import with no drone added.
            string inputFilePath = FileDialogForWindows.OpenFileDialog(title, filter);
            if (!string.IsNullOrEmpty(inputFilePath))
            {
                using (FileStream inputFileStream = File.OpenRead(inputFilePath))
                {
                    // The file is read as an ItemContent with protobuf-net, carrying its own
                    // number, position and commands.
                    ItemContent newItemContent = Serializer.Deserialize<ItemContent>(inputFileStream);

                    int newDroneID = _droneController.NewDroneID();

                    // The drone first loads at the position stored in the file. onCompleted then
                    // moves it to validPos as an unrecorded delta move. Because onCompleted runs
                    // before the add record is built, the recorded copy already holds the moved
                    // position.
                    AddDrone(newDroneID, newItemContent, true, null, () =>
                    {
                        SetDronePosition(newDroneID, validPos, true, false);
                    });
                }
            }

        }


        public void AddDrone(DroneCopied droneCopied, Action selectAction = null)
        {
            // This path never records and never changes selection itself. The copied DroneData
            // supplies the ID used after loading.
            StartLoading(MessageType.IsLoading);

            // Drone entities load first. The first continuation returns the command-loading work,
            // and the second continuation follows it.
            _droneController.LoadDroneTask(droneCopied, _showDrone, _showTrigger, _showNum).ContinueWith(_ =>
            {
                return _cmdController.LoadCmdItemsCor(droneCopied, _showCmd);
            }).ContinueWith(_ =>
            {
                EndLoading();

                DroneData cloneDroneData = droneCopied.DroneData;

                int cloneDroneID = cloneDroneData.droneID;

                // Total time only grows. With _totalTime at 60, a loaded total of 75 raises it to
                // 75, while 50 leaves it at 60.
                int newTotalTime = _cmdController.GetTotalTime();
                if (newTotalTime > _totalTime)
                {
                    SetTotalTime(newTotalTime);
                }

                // Entity values and the activity of the path and command entities are set for
                // _curTime, so the drone matches the current point in the timeline.
                ResetDroneEntityValues(cloneDroneID, _curTime);

                ReloadPathAndCmdEntityActive(cloneDroneID, _curTime);

                // The warning state is read after the commands are loaded and then passed to the
                // drone tree entry.
                bool isWarn = _cmdController.GetIsWarn(cloneDroneID);

                _uiController.AddDrone(cloneDroneData, isWarn);

                selectAction?.Invoke();

                SetIsDirty(true);

                string msg = _localizationComponent.GetString(MessageType.AddDroneSuccessful);

                _uiController.ShowTipMsg(msg);
            });
        }



        public void AddDrone(int newDroneID, ItemContent newItemContent, bool isRecord, Action selectAction = null, Action onCompleted = null)
        {
            // This is the main add path for new and imported drones. selectAction runs after any
            // single-select and before onCompleted, and both run before SetIsDirty and the record.
            StartLoading(MessageType.IsLoading);

            _droneController.LoadDroneTask(newDroneID, newItemContent, _showDrone, _showTrigger, _showNum).ContinueWith(_ =>
            {
                return _cmdController.LoadCmdItemsCor(newDroneID, newItemContent, _showCmd);
            }).ContinueWith(_ =>
            {
                EndLoading();

                // Drone data is read once loading has finished, before the total time and entity
                // refresh.
                DroneData newDroneData = _droneController.GetDroneData(newDroneID);

                int newTotalTime = _cmdController.GetTotalTime();
                if (newTotalTime > _totalTime)
                {
                    SetTotalTime(newTotalTime);
                }

                ResetDroneEntityValues(newDroneID, _curTime);

                ReloadPathAndCmdEntityActive(newDroneID, _curTime);

                bool isWarn = _cmdController.GetIsWarn(newDroneID);

                _uiController.AddDrone(newDroneData, isWarn);

                IRecord selectRecord = null;

                if (isRecord)
                {
                    // A recorded add makes the new drone the only selection and stores that select
                    // record in the AddDroneRecord.
                    selectRecord = _pickController.GetSingleSelectDroneRecord(newDroneID);
                    selectRecord.Redo();
                }

                selectAction?.Invoke();

                onCompleted?.Invoke();

                SetIsDirty(true);

                string msg = _localizationComponent.GetString(MessageType.AddDroneSuccessful);
                _uiController.ShowTipMsg(msg);

                if (isRecord)
                {
                    // The record captures GetDroneCopied after selectAction and onCompleted have
                    // run, so it reflects any change they made.
                    AddDroneRecord record = new AddDroneRecord(this, GetDroneCopied(newDroneID), selectRecord);
                    _desRecordContainer.Record(record);
                }
            });
        }



        public void DuplicateDrone(DroneCopied droneCopied, Action selectAction = null)
        {
            // Same as AddDrone(DroneCopied) apart from the duplicate tip. It never records and
            // never selects.
            StartLoading(MessageType.IsLoading);

            _droneController.LoadDroneTask(droneCopied, _showDrone, _showTrigger, _showNum).ContinueWith(_ =>
            {
                return _cmdController.LoadCmdItemsCor(droneCopied, _showCmd);
            }).ContinueWith(_ =>
            {
                EndLoading();

                DroneData cloneDroneData = droneCopied.DroneData;

                int cloneDroneID = cloneDroneData.droneID;

                int newTotalTime = _cmdController.GetTotalTime();
                if (newTotalTime > _totalTime)
                {
                    SetTotalTime(newTotalTime);
                }

                ResetDroneEntityValues(cloneDroneID, _curTime);

                ReloadPathAndCmdEntityActive(cloneDroneID, _curTime);

                bool isWarn = _cmdController.GetIsWarn(cloneDroneID);

                _uiController.AddDrone(cloneDroneData, isWarn);

                selectAction?.Invoke();

                SetIsDirty(true);

                string msg = _localizationComponent.GetString(MessageType.DupDroneSuccessful);

                _uiController.ShowTipMsg(msg);
            });
        }



        public void DuplicateDrone(DroneOption droneOption)
        {
            // Stops without a message when the option forbids duplicating. Otherwise it hands the
            // old ID to DuplicateDrone(int).
            if (!droneOption.CanDuplicate)
                return;

            int oldDroneID = droneOption.DroneID;
            DuplicateDrone(oldDroneID);
        }


        public void ExportDrone(DroneOption droneOption)
        {
            // Unlike duplicate and remove, no permission check is made on the option before
            // exporting.
            int droneID = droneOption.DroneID;

            var droneData = _droneController.GetDroneData(droneID);

            Vector3 oriPos = droneData.originalPos;
            // The exported position is originalPos, the drone's start position, together with its
            // number.
            var itemContent = new ItemContent()
            {
                itemNumber = droneData.droneNumber,
                x = oriPos.x,
                y = oriPos.y,
                z = oriPos.z
            };


            (BaseCmdContent[] cmdContents, PackageContent[] packContents) = GetCmdAndPackContents(droneData.droneID);

            // The command and pack contents for this drone are attached, so the file carries
            // everything ImportDrone loads.
            itemContent.cmdContents = cmdContents;
            itemContent.packageContents = packContents;

            string title = _localizationComponent.GetString("Other.Windows.DialogTitle.ExportItem");
            string[] filter = new[] { "Item" };
            // The default file name is Drone_ plus the number, e.g. number 7 gives Drone_7.
            string fileName = string.Format("Drone_{0}", droneData.droneNumber);

            // The save dialog starts in Application.dataPath. An empty or null path means nothing
            // is written.
            string outputFilePath = FileDialogForWindows.SaveFileDialog(title, Application.dataPath, fileName, filter);

            if (!string.IsNullOrEmpty(outputFilePath))
            {
                // File.Create replaces any existing file at the chosen path.
                using (FileStream outputFileStream = File.Create(outputFilePath))
                {
                    Serializer.Serialize(outputFileStream, itemContent);

                    // The tip names the file without folder or extension, taken from the stream's
                    // full path.
                    string exportFileName = Path.GetFileNameWithoutExtension(outputFileStream.Name);

                    string msg = _localizationComponent.GetString(MessageType.ExportItemSuccessful, exportFileName);

                    _uiController.ShowTipMsg(msg);
                }
            }

        }


        public void DuplicateDrone(int newDroneID, ItemContent newItemContent, bool isRecord, Action selectAction = null)
        {
            // This recorded duplicate from item content follows AddDrone's load chain. Here the
            // drone data is read after the entity refresh, while AddDrone reads it before.
            StartLoading(MessageType.IsLoading);

            _droneController.LoadDroneTask(newDroneID, newItemContent, _showDrone, _showTrigger, _showNum).ContinueWith(_ =>
            {
                return _cmdController.LoadCmdItemsCor(newDroneID, newItemContent, _showCmd);
            }).ContinueWith(_ =>
            {
                EndLoading();

                int newTotalTime = _cmdController.GetTotalTime();
                if (newTotalTime > _totalTime)
                {
                    SetTotalTime(newTotalTime);
                }

                ResetDroneEntityValues(newDroneID, _curTime);

                ReloadPathAndCmdEntityActive(newDroneID, _curTime);

                DroneData cloneDroneData = _droneController.GetDroneData(newDroneID);

                bool isWarn = _cmdController.GetIsWarn(newDroneID);

                _uiController.AddDrone(cloneDroneData, isWarn);

                IRecord selectRecord = null;

                if (isRecord)
                {
                    selectRecord = _pickController.GetSingleSelectDroneRecord(newDroneID);
                    // A recorded duplicate becomes the single selection, and its select record
                    // goes into the DuplicateDroneRecord.
                    selectRecord.Redo();
                }

                selectAction?.Invoke();

                SetIsDirty(true);

                string msg = _localizationComponent.GetString(MessageType.DupDroneSuccessful);
                _uiController.ShowTipMsg(msg);

                if (isRecord)
                {
                    // The record copies the drone's data and commands from after loading and
                    // selection.
                    DuplicateDroneRecord record = new DuplicateDroneRecord(this, GetDroneCopied(newDroneID), selectRecord);
                    _desRecordContainer.Record(record);
                }
            });
        }


        public void RemoveDrone(DroneOption droneOption)
        {
            // Stops without a message when the option forbids deleting. Otherwise it removes the
            // drone with a record through the ID overload.
            if (!droneOption.CanDelete)
                return;

            int droneID = droneOption.DroneID;
            RemoveDrone(droneID, true);
        }
        #endregion
    }
}
