/*
 * Keeps one reference per open editor panel and routes edits, selections and playback changes from
 * the design procedure to those panels. Each open method asks the UI component for a form. In the
 * callback it stores the typed form and, for the editing panels, hands it the ProcedureDesign
 * through OnOpenForm; each close method asks the component to close the form and clears the
 * reference. Forwarding methods treat those references as the record of which panels are open:
 * most skip a panel whose field is null, while calls to the main, timeline and drone tree panels
 * assume OpenStaticUIFormsTask has already run. CloseAllUIFormsTask closes every tracked panel in
 * one call and then clears all references, and EnterAudioEdit and ExitAudioEdit fade the design
 * panels out and back while audio is cut.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GameFramework;
using SyriLia.UnityTasks;
using UnityEngine;
using UnityGameFramework.Runtime;
using UnityEngine.UI;

namespace SolraDor.Design
{
    /// <summary>
    /// Holds no design data of its own: every public method either opens or closes a form, or
    /// forwards a change to the forms it currently references.
    /// </summary>
    public partial class UIController
    {
        /// <summary>
        /// Passed to each editing panel's OnOpenForm; its ShapeController also decides which of the
        /// two shape panels OpenShapeForm shows.
        /// </summary>
        private readonly ProcedureDesign _procedureDesign;
        /// <summary>
        /// Taken from GameEntry once in the constructor; every open and close request goes through
        /// it.
        /// </summary>
        private readonly UIComponent _uiComponent;
        
        // 静态面板
        private DroneTreeForm _droneTreeForm;

        /// <summary>
        /// These fields double as open flags. Each is set in its open callback and cleared by its
        /// close method, so null means the panel is closed or has not finished opening.
        /// </summary>
        private CmdTreeForm _cmdTreeForm;
        private PackTreeForm _packTreeForm;
        private TimelineForm _timelineForm;
        private CommandForm _commandForm;
        private ShapeForm _shapeForm;
        private PackageForm _packageForm;
        private SpecificShapeForm _specificShapeForm;
        
        // 动态面板
        private PopupForm _popupForm;

        /// <summary>
        /// Set in their open callbacks and, unlike the panels above, cleared inside the close
        /// callbacks, so each stays non-null until the UI component reports the close;
        /// _designMainForm is the exception and is set only by OpenStaticUIFormsTask.
        /// </summary>
        private QuickForm _quickForm;
        private NewCaseForm _newCaseForm;
        private CaseListForm _caseListForm;
        private DesignMainForm _designMainForm;
        private AudioListForm _audioListForm;
        private CutAudioForm _cutAudioForm;
        private EfenceForm _efenceForm;
        
        /// <summary>
        /// Only stores references and opens nothing, so OpenStaticUIFormsTask must finish before
        /// the drone tree, timeline and main form methods are used.
        /// </summary>
        public UIController(ProcedureDesign procedureDesign)
        {
            _procedureDesign = procedureDesign;
            _uiComponent = GameEntry.UIComponent;
        }

        #region PropertyChanged
        
        /// <summary>
        /// Only the pack name is taken from packData and forwarded; no other PackData contents are
        /// passed on here.
        /// </summary>
        public void SetPackData(int ownerDroneID, string packID, PackData packData)
        {
            SetPackName(ownerDroneID, packID, packData.PackName);
        }

        /// <summary>
        /// Updates every open panel that shows the pack. The package form gets the new name
        /// directly, while both tree forms receive only IDs. Closed panels are skipped, so nothing
        /// happens when none are open.
        /// </summary>
        public void SetPackName(int ownerDroneID, string packID, string packName)
        {
            // 处理列车名称变换
            if (_packageForm != null)
            {
                _packageForm.SetPackName(packID, packName);
            }
            
            if (_cmdTreeForm != null)
            {
                _cmdTreeForm.SetPackData(ownerDroneID, packID);
            }

            if (_packTreeForm != null)
            {
                _packTreeForm.SetPackData(packID);
            }
        }

        /// <summary>
        /// Chooses which cmd tree entry to refresh by ownership. A command inside a pack refreshes
        /// its pack entry, and a loose command refreshes itself. For example, ownerPackID "p1"
        /// calls SetPackData(drone, "p1"), while a null or empty ownerPackID calls
        /// SetCmdData(drone, cmdID). The pack tree and the command form are called either way, and
        /// the pack tree gets ownerPackID even when it is empty.
        /// </summary>
        public void SetCmdData(int ownerDroneID, string ownerPackID, string cmdID)
        {
            if (_cmdTreeForm != null)
            {
                if (!string.IsNullOrEmpty(ownerPackID))
                {
                    _cmdTreeForm.SetPackData(ownerDroneID, ownerPackID);
                }
                else
                {
                    _cmdTreeForm.SetCmdData(ownerDroneID, cmdID);
                }
            }

            if (_packTreeForm != null)
            {
                _packTreeForm.SetCmdData(ownerPackID, cmdID);
            }

            if (_commandForm != null)
            {
                _commandForm.SetCmdData(cmdID);
            }
        }

        #endregion
        
        #region DroneTreeForm
        
        /// <summary>
        /// The drone tree methods in this region, except SetShapeIsLocked, dereference
        /// _droneTreeForm without a check, so they need OpenStaticUIFormsTask to have completed and
        /// CloseAllUIFormsTask not to have run since.
        /// </summary>
        public void AddDrone(DroneData droneData, bool isWarn)
        {
            _droneTreeForm.AddDrone(droneData, isWarn);
        }

        public void RemoveDrone(int droneID)
        {
            _droneTreeForm.RemoveDrone(droneID);
        }

        public void AddShape(int shapeID, string shapeName, bool showAllShape, bool showShape, bool isLocked)
        {
            _droneTreeForm.AddShape(shapeID, shapeName, showAllShape, showShape, isLocked);
        }

        public void RemoveShape(int shapeID)
        {
            _droneTreeForm.RemoveShape(shapeID);
        }

        /// <summary>
        /// Sets the all-shapes flag on two panels together, the drone tree and the main form
        /// toggle, so both show the same state; both panels must be open.
        /// </summary>
        public void SetShowAllShape(bool showShape)
        {
            _droneTreeForm.SetShowShape(showShape);
            _designMainForm.SetShowAllShape(showShape);
        }
        
        /// <summary>
        /// Unlike SetShowAllShape, this updates only the drone tree entry for a single shape and
        /// leaves the main form alone.
        /// </summary>
        public void SetShowOneShape(int shapeID, bool showShape)
        {
            _droneTreeForm.SetShowShape(shapeID, showShape);
        }

        public void SelectDrone(int selectDroneID)
        {
            _droneTreeForm.SelectDrone(selectDroneID);
        }
        
        public void SelectShape(int selectShapeID)
        {
            _droneTreeForm.SelectShape(selectShapeID);
        }

        public void DeselectDrone(int deselectDroneID)
        {
            _droneTreeForm.DeselectDrone(deselectDroneID);
        }
        
        public void DeselectShape(int deselectShapeID)
        {
            _droneTreeForm.DeselectShape(deselectShapeID);
        }

        /// <summary>
        /// Clears the warning mark of one drone; DroneTreeFormResetAllWarn below clears every
        /// drone's mark in one call.
        /// </summary>
        public void DroneTreeFormResetWarn(int droneID)
        {
            _droneTreeForm.ResetWarn(droneID);
        }

        public void DroneTreeFormResetAllWarn()
        {
            _droneTreeForm.ResetAllWarn();
        }

        public void SetDroneNumber(int droneID, int newNumber)
        {
            _droneTreeForm.SetDroneNumber(droneID, newNumber);
        }

        /// <summary>
        /// Start and runtime positions are shown only by the drone tree, so no other panel receives
        /// them.
        /// </summary>
        public void SetDroneStartPos(Vector3 position)
        {
            _droneTreeForm.SetStartPos(position);
        }
        
        public void SetDroneRuntimePos(Vector3 runtimePos)
        {
            _droneTreeForm.SetRuntimePos(runtimePos);
        }

        /// <summary>
        /// The previous and next item methods pass only the current ID; the drone tree form picks
        /// the neighbouring item itself.
        /// </summary>
        public void SelectPreDroneItem(int droneID)
        {
            _droneTreeForm.SelectPreDroneItem(droneID);
        }

        public void SelectNextDroneItem(int droneID)
        {
            _droneTreeForm.SelectNextDroneItem(droneID);
        }
        
        public void SelectPreShapeItem(int shapeID)
        {
            _droneTreeForm.SelectPreShapeItem(shapeID);
        }

        public void SelectNextShapeItem(int shapeID)
        {
            _droneTreeForm.SelectNextShapeItem(shapeID);
        }

        /// <summary>
        /// The only drone tree method that checks for null, so it may be called while the static
        /// panels are closed.
        /// </summary>
        public void SetShapeIsLocked(int shapeID, bool isLocked)
        {
            if (_droneTreeForm != null)
            {
                _droneTreeForm.SetShapeIsLocked(shapeID, isLocked);
            }
        }
        
        #endregion
        
        #region CmdTreeForm

        /// <summary>
        /// Returns false from the OpenCmdTreeForm call until the open callback runs, because the
        /// field is set only there.
        /// </summary>
        public bool CmdTreeFormIsOpened()
        {
            return _cmdTreeForm != null;
        }

        /// <summary>
        /// If the loaded form logic is not a CmdTreeForm, the field stays null and OnOpenForm is
        /// not called. The field is stored before OnOpenForm runs, so calls made back into this
        /// controller from OnOpenForm already reach the new panel.
        /// </summary>
        public void OpenCmdTreeForm()
        {
            _uiComponent.OpenUIForm(UIFormID.CmdTreeForm, uiFormLogic =>
            {
                if (uiFormLogic is CmdTreeForm cmdTreeForm)
                {
                    _cmdTreeForm = cmdTreeForm;
                    cmdTreeForm.OnOpenForm(_procedureDesign);
                }
            });
        }

        /// <summary>
        /// The field is cleared at once rather than in a close callback, so forwarding to the cmd
        /// tree stops immediately even if the UI component finishes closing the form later.
        /// </summary>
        public void CloseCmdTreeForm()
        {
            _uiComponent.CloseUIFormSafely(UIFormID.CmdTreeForm);
            _cmdTreeForm = null;
        }

        /// <summary>
        /// The overloads in this region take an int drone ID and go to the cmd tree. The
        /// PackTreeForm region has same-named overloads that take a string pack ID, and overload
        /// resolution picks between them by the type of the first argument.
        /// </summary>
        public void DeselectCmd(int ownerDroneID, string deselectCmdID)
        {
            if (_cmdTreeForm != null)
            {
                _cmdTreeForm.DeselectCmd(ownerDroneID, deselectCmdID);
            }
        }

        public void DeselectPack(int ownerDroneID, string deselectPackID)
        {
            if (_cmdTreeForm != null)
            {
                _cmdTreeForm.DeselectPack(ownerDroneID, deselectPackID);
            }
        }

        public void SelectPacks(int ownerDroneID, IEnumerable<string> selectPackIDs)
        {
            if (_cmdTreeForm != null)
            {
                _cmdTreeForm.SelectPacks(ownerDroneID, selectPackIDs);
            }
        }

        public void SelectCmds(int ownerDroneID, IEnumerable<string> selectCmdIDs)
        {
            if (_cmdTreeForm != null)
            {
                _cmdTreeForm.SelectCmds(ownerDroneID, selectCmdIDs);
            }
        }

        /// <summary>
        /// No null check here: call this only while the cmd tree is open, for example after
        /// CmdTreeFormIsOpened returns true.
        /// </summary>
        public void CmdTreeFormReloadItems(int ownerDroneID)
        {
            _cmdTreeForm.ReloadItems(ownerDroneID);
        }

        public void CmdTreeFormResetItemInfos(int ownerDroneID)
        {
            if (_cmdTreeForm != null)
            {
                _cmdTreeForm.ResetItemInfos(ownerDroneID);
            }
        }

        public void CmdTreeFormResetAllWarn(int ownerDroneID)
        {
            if (_cmdTreeForm != null)
            {
                _cmdTreeForm.ResetAllWarn(ownerDroneID);
            }
        }

        public void PackageCmds(int ownerDroneID, string newPackID)
        {
            if (_cmdTreeForm != null)
            {
                _cmdTreeForm.PackageCmds(ownerDroneID, newPackID);
            }
        }

        public void UnpackCmds(int ownerDroneID, string packID)
        {
            if (_cmdTreeForm != null)
            {
                _cmdTreeForm.UnpackCmds(ownerDroneID, packID);
            }
        }

        public void SetIsLocked(int ownerDroneID, string cmdID, bool isLocked)
        {
            if (_cmdTreeForm != null)
            {
                _cmdTreeForm.SetIsLocked(ownerDroneID, cmdID, isLocked);
            }
        }

        /// <summary>
        /// The cmd tree lists packs and commands side by side, so the current pack selection and
        /// command selection are both passed on.
        /// </summary>
        public void SelectPreItem(int ownerDroneID, string[] selectedPackIDs, string[] selectedCmdIDs)
        {
            if (_cmdTreeForm != null)
            {
                _cmdTreeForm.SelectPreItem(ownerDroneID, selectedPackIDs, selectedCmdIDs);
            }
        }

        public void SelectNextItem(int ownerDroneID, string[] selectedPackIDs, string[] selectedCmdIDs)
        {
            if (_cmdTreeForm != null)
            {
                _cmdTreeForm.SelectNextItem(ownerDroneID, selectedPackIDs, selectedCmdIDs);
            }
        }

        /// <summary>
        /// Because of params, a caller may pass several IDs or an array; with no IDs, an empty
        /// array is forwarded.
        /// </summary>
        public void InsertAfterPack(int ownerDroneID, string packID, params string[] ordinaryCmdAndPackIDs)
        {
            if (_cmdTreeForm != null)
            {
                _cmdTreeForm.InsertAfterPack(ownerDroneID, packID, ordinaryCmdAndPackIDs);
            }
        }

        public void InsertAfterOrdinaryCmd(int ownerDroneID, string cmdID, params string[] ordinaryCmdAndPackIDs)
        {
            if (_cmdTreeForm != null)
            {
                _cmdTreeForm.InsertAfterOrdinaryCmd(ownerDroneID, cmdID, ordinaryCmdAndPackIDs);
            }
        }

        public void InsertAfterColorCmd(int ownerDroneID, string cmdID, params string[] colorCmdIDs)
        {
            if (_cmdTreeForm != null)
            {
                _cmdTreeForm.InsertAfterColorCmd(ownerDroneID, cmdID, colorCmdIDs);
            }
        }

        /// <summary>
        /// For example, RemoveItems(3, "a") reaches the cmd tree, while RemoveItems("p", "a") picks
        /// the string overload below and reaches the pack tree.
        /// </summary>
        public void RemoveItems(int ownerDroneID, params string[] cmdAndPackIDs)
        {
            if (_cmdTreeForm != null)
            {
                _cmdTreeForm.Remove(ownerDroneID, cmdAndPackIDs);
            }
        }

        #endregion

        #region PackTreeForm

        /// <summary>
        /// As with the cmd tree, this becomes true only once the open callback has stored the form.
        /// </summary>
        public bool PackTreeFormIsOpened()
        {
            return _packTreeForm != null;
        }
        
        /// <summary>
        /// Mirrors OpenCmdTreeForm: a result of another type leaves the field null and skips
        /// OnOpenForm.
        /// </summary>
        public void OpenPackTreeForm()
        {
            _uiComponent.OpenUIForm(UIFormID.PackTreeForm, uiFormLogic =>
            {
                if (uiFormLogic is PackTreeForm packTreeForm)
                {
                    _packTreeForm = packTreeForm;
                    packTreeForm.OnOpenForm(_procedureDesign);
                }
            });
        }
        
        /// <summary>
        /// Clears the field immediately, so pack tree forwarding stops before the form is actually
        /// closed.
        /// </summary>
        public void ClosePackTreeForm()
        {
            _uiComponent.CloseUIFormSafely(UIFormID.PackTreeForm);
            _packTreeForm = null;
        }

        /// <summary>
        /// Overload keyed by pack: the first argument is the owning pack ID, so these calls go to
        /// the pack tree rather than the cmd tree.
        /// </summary>
        public void DeselectCmd(string ownerPackID, string deselectCmdID)
        {
            if (_packTreeForm != null)
            {
                _packTreeForm.DeselectCmd(ownerPackID, deselectCmdID);
            }
        }
        
        public void SelectCmds(string ownerPackID, IEnumerable<string> selectCmdIDs)
        {
            if (_packTreeForm != null)
            {
                _packTreeForm.SelectCmds(ownerPackID, selectCmdIDs);
            }
        }

        /// <summary>
        /// Dereferenced without a check, so the pack tree must be open.
        /// </summary>
        public void PackTreeFormReloadItems(string ownerPackID)
        {
            _packTreeForm.ReloadItems(ownerPackID);
        }

        public void PackTreeFormResetAllWarn(string ownerPackID)
        {
            if (_packTreeForm != null)
            {
                _packTreeForm.ResetAllWarn(ownerPackID);
            }
        }

        public void SelectPreItem(string ownerPackID, string[] selectedCmdIDs)
        {
            if (_packTreeForm != null)
            {
                _packTreeForm.SelectPreItem(ownerPackID, selectedCmdIDs);
            }
        }

        public void SelectNextItem(string ownerPackID, string[] selectedCmdIDs)
        {
            if (_packTreeForm != null)
            {
                _packTreeForm.SelectNextItem(ownerPackID, selectedCmdIDs);
            }
        }

        public void InsertAfterColorCmd(string ownerPackID, string colorCmdID, params string[] colorCmdIDs)
        {
            if (_packTreeForm != null)
            {
                _packTreeForm.InsertAfterColorCmd(ownerPackID, colorCmdID, colorCmdIDs);
            }
        }

        /// <summary>
        /// Only the pack tree has an insert-at-first entry; it takes a single ordinary command ID
        /// rather than a params list.
        /// </summary>
        public void InsertAtFirst(string ownerPackID, string ordinaryCmdID)
        {
            if (_packTreeForm != null)
            {
                _packTreeForm.InsertAtFirst(ownerPackID, ordinaryCmdID);
            }
        }

        public void InsertAfterOrdinaryCmd(string ownerPackID, string ordinaryCmdID, params string[] cmdIDs)
        {
            if (_packTreeForm != null)
            {
                _packTreeForm.InsertAfterOrdinaryCmd(ownerPackID, ordinaryCmdID, cmdIDs);
            }
        }

        public void RemoveItems(string ownerPackID, params string[] cmdIDs)
        {
            if (_packTreeForm != null)
            {
                _packTreeForm.Remove(ownerPackID, cmdIDs);
            }
        }

        #endregion
        
        #region Timeline

        /// <summary>
        /// 重载时间轴
        /// </summary>
        public void ReloadTimeline(int curTime, int totalTime, int startTime, int endTime)
        {
            // The timeline methods assume OpenStaticUIFormsTask has set _timelineForm; none of
            // them checks for null.
            _timelineForm.ReloadTimeline(curTime, totalTime, startTime, endTime);
        }

        /// <summary>
        /// Switches the timeline to its audio view; ExitAudioEdit switches it back with
        /// ToDesignView.
        /// </summary>
        public void ToAudioView()
        {
            _timelineForm.ToAudioView();
        }

        public void SetAudioVolume(float volume)
        {
            _timelineForm.SetVolume(volume);
        }
        
        public void SetAudioPlayOrPause(bool isPlay)
        {
            _timelineForm.SetAudioPlayOrPause(isPlay);
        }

        public void SetAudioTime(int time)
        {
            _timelineForm.SetAudioTime(time);
        }

        #endregion
        
        #region CommandForm

        public bool CommandFormIsOpened()
        {
            return _commandForm != null;
        }
        
        /// <summary>
        /// Stores the field before handing over the ProcedureDesign, like the tree panels.
        /// </summary>
        public void OpenCommandForm()
        {
            _uiComponent.OpenUIForm(UIFormID.CommandForm, uiFormLogic =>
            {
                if (uiFormLogic is CommandForm commandForm)
                {
                    _commandForm = commandForm;
                    commandForm.OnOpenForm(_procedureDesign);
                }
            });
        }
        
        /// <summary>
        /// Cleared at once, so SetCmdPosition and SetBezierPointPosition are skipped from here on.
        /// </summary>
        public void CloseCommandForm()
        {
            _uiComponent.CloseUIFormSafely(UIFormID.CommandForm);
            _commandForm = null;
        }

        /// <summary>
        /// Unlike the setters below, this does not check that the command form is open.
        /// </summary>
        public void ReloadCommandForm(string cmdID)
        {
            _commandForm.ReloadCommandForm(cmdID);
        }

        /// <summary>
        /// Skipped with no effect when the command form is closed.
        /// </summary>
        public void SetCmdPosition(string cmdID, Vector3Int posInt)
        {
            if (_commandForm != null)
            {
                _commandForm.SetPosition(cmdID, posInt);
            }
        }

        public void SetBezierPointPosition(string cmdID, BezierPointType bezierPointType, Vector3Int posInt)
        {
            if (_commandForm != null)
            {
                _commandForm.SetBezierPointPosition(cmdID, bezierPointType, posInt);
            }
        }

        #endregion
        
        #region ShapeForm

        /// <summary>
        /// Switches between the two shape panels. The shape controller decides which kind the shape
        /// needs. An already open panel of that kind is reloaded in place; otherwise it is opened.
        /// The other kind is then closed. For example, with the plain shape form open and a shapeID
        /// that IsSpecificShape accepts, the specific shape form opens and the plain one closes.
        /// </summary>
        public void OpenShapeForm(int shapeID)
        {
            if (_procedureDesign.ShapeController.IsSpecificShape(shapeID))
            {
                if (_specificShapeForm != null)
                {
                    _specificShapeForm.ReloadShapeForm(shapeID);
                }
                else
                {
                    // A newly opened form receives only the ProcedureDesign and not shapeID,
                    // whereas an open form is reloaded with shapeID.
                    _uiComponent.OpenUIForm(UIFormID.SpecificShapeForm, uiFormLogic =>
                    {
                        if (uiFormLogic is SpecificShapeForm specificShapeForm)
                        {
                            _specificShapeForm = specificShapeForm;
                            specificShapeForm.OnOpenForm(_procedureDesign);
                        }
                    });
                }

                // Closing the other kind after opening this one means a switch replaces one panel
                // with the other instead of leaving both open.
                if (_shapeForm != null)
                {
                    _uiComponent.CloseUIFormSafely(UIFormID.ShapeForm);
                    _shapeForm = null;
                }
            }
            else
            {
                if (_shapeForm != null)
                {
                    _shapeForm.ReloadShapeForm(shapeID);
                }
                else
                {
                    _uiComponent.OpenUIForm(UIFormID.ShapeForm, uiFormLogic =>
                    {
                        if (uiFormLogic is ShapeForm shapeForm)
                        {
                            _shapeForm = shapeForm;
                            shapeForm.OnOpenForm(_procedureDesign);
                        }
                    });
                }

                if (_specificShapeForm != null)
                {
                    _uiComponent.CloseUIFormSafely(UIFormID.SpecificShapeForm);
                    _specificShapeForm = null;
                }
            }
        }
        
        /// <summary>
        /// Closes whichever shape panels are open and clears their fields, so it also works when
        /// neither is open.
        /// </summary>
        public void CloseShapeForm()
        {
            if (_shapeForm != null)
            {
                _uiComponent.CloseUIFormSafely(UIFormID.ShapeForm);
                _shapeForm = null;
            }
            
            if (_specificShapeForm != null)
            {
                _uiComponent.CloseUIFormSafely(UIFormID.SpecificShapeForm);
                _specificShapeForm = null;
            }
        }

        /// <summary>
        /// Mode, pivot, aisle count and the solid setters below are forwarded only to the plain
        /// shape form; the specific shape form never receives them.
        /// </summary>
        public void SetShapeMode(int shapeID, Mode mode)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetMode(shapeID, mode);
            }
        }

        public void SetShapePivot(int shapeID, ShapePivot shapePivot)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetPivot(shapeID, shapePivot);
            }
        }

        public void SetShapeAisleNum(int shapeID, int aisleNum)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetAisleNum(shapeID, aisleNum);
            }
        }
        /// <summary>
        /// Transform changes go to both shape panels. OpenShapeForm keeps only one of them open at
        /// a time, so usually only one is reached.
        /// </summary>
        public void SetShapePosition(int shapeID, Vector3Int posInt)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetPosition(shapeID, posInt);
            }

            if (_specificShapeForm != null)
            {
                _specificShapeForm.SetPosition(shapeID, posInt);
            }
        }

        public void SetShapeAngle(int shapeID, Vector3Int angleInt)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetAngle(shapeID, angleInt);
            }
            
            if (_specificShapeForm != null)
            {
                _specificShapeForm.SetAngle(shapeID, angleInt);
            }
        }

        public void SetShapeScale(int shapeID, Vector3 scale)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetScale(shapeID, scale);
            }
            
            if (_specificShapeForm != null)
            {
                _specificShapeForm.SetScale(shapeID, scale);
            }
        }

        /// <summary>
        /// Each solid kind has its own setter with its own count parameters, and every one of them
        /// goes only to the plain shape form.
        /// </summary>
        public void SetPlaneShape(int shapeID, int lenNum, int widthNum)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetPlaneShape(shapeID, lenNum, widthNum);
            }
        }

        public void SetBoxShape(int shapeID, int lenNum, int widthNum, int heightNum)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetBoxShape(shapeID, lenNum, widthNum, heightNum);
            }
        }

        public void SetCylinderShape(int shapeID, int arcNum, int heightNum)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetCylinderShape(shapeID, arcNum, heightNum);
            }
        }

        public void SetConeShape(int shapeID, int arcNum, int heightNum)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetConeShape(shapeID, arcNum, heightNum);
            }
        }
        
        public void SetFrustumShape(int shapeID, int arcNum, int heightNum)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetFrustumShape(shapeID, arcNum, heightNum);
            }
        }
        
        public void SetSphereShape(int shapeID, int lon, int lat)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetSphereShape(shapeID, lon, lat);
            }
        }

        /// <summary>
        /// Alpha, like the transform, goes to both shape panels.
        /// </summary>
        public void SetShapeAlpha(int shapeID, int alpha)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetAlpha(shapeID, alpha);
            }
            
            if (_specificShapeForm != null)
            {
                _specificShapeForm.SetAlpha(shapeID, alpha);
            }
        }

        public void SetHideKeyPoint(int shapeID, bool hideKeyPoint)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetHideKeyPoint(shapeID, hideKeyPoint);
            }
        }

        public void SetShapeTiling(int shapeID, float tilingX, float tilingY)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetShapeTiling(shapeID, tilingX, tilingY);
            }
        }
        
        public void SetShapeOffset(int shapeID, float offsetX, float offsetY)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetShapeOffset(shapeID, offsetX, offsetY);
            }
        }

        public void SetShapeTexture(int shapeID, string textureID)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetShapeTexture(shapeID, textureID);
            }
        }

        /// <summary>
        /// Point display goes only to the plain shape form; HideShapePoint takes no ID at all.
        /// </summary>
        public void ShowShapePoint(int ownerShapeID, int shapePointID)
        {
            if (_shapeForm != null)
            {
                _shapeForm.ShowShapePoint(ownerShapeID, shapePointID);
            }
        }
        
        public void HideShapePoint()
        {
            if (_shapeForm != null)
            {
                _shapeForm.HideShapePoint();
            }
        }

        public void SetShapePointPos(int ownerShapeID, int shapePointID, Vector3 position)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetShapePointPos(ownerShapeID, shapePointID, position);
            }
        }
        
        /// <summary>
        /// Integer coordinate overload; the Vector3 version above is chosen for float positions.
        /// </summary>
        public void SetShapePointPos(int ownerShapeID, int shapePointID, Vector3Int posInt)
        {
            if (_shapeForm != null)
            {
                _shapeForm.SetShapePointPos(ownerShapeID, shapePointID, posInt);
            }
        }

        public void ResetPointCount(int shapeID)
        {
            if (_shapeForm != null)
            {
                _shapeForm.ResetPointCount(shapeID);
            }
        }

        /// <summary>
        /// The ring setting goes only to the specific shape form, the opposite of the solid setters
        /// above.
        /// </summary>
        public void SetCircleRingShape(int shapeID, int arcNum)
        {
            if (_specificShapeForm != null)
            {
                _specificShapeForm.SetCircleRingShape(shapeID, arcNum);
            }
        }

        #endregion

        #region PackageForm

        public bool PackageFormIsOpened()
        {
            return _packageForm != null;
        }
        
        public void OpenPackageForm()
        {
            _uiComponent.OpenUIForm(UIFormID.PackageForm, uiFormLogic =>
            {
                if (uiFormLogic is PackageForm packageForm)
                {
                    _packageForm = packageForm;
                    packageForm.OnOpenForm(_procedureDesign);
                }
            });
        }
        
        public void ClosePackageForm()
        {
            _uiComponent.CloseUIFormSafely(UIFormID.PackageForm);
            _packageForm = null;
        }

        /// <summary>
        /// Skipped when the package form is closed.
        /// </summary>
        public void ReloadPackForm(string packID)
        {
            if (_packageForm != null)
            {
                _packageForm.ReloadPackForm(packID);
            }
        }
        
        #endregion

        #region PopupForm

        /// <summary>
        /// The popup gets no ProcedureDesign. Instead, onSuccess receives the form after it is
        /// stored, and the callback is skipped when it is null or when the result is not a
        /// PopupForm.
        /// </summary>
        public void OpenPopupForm(Action<PopupForm> onSuccess)
        {
            _uiComponent.OpenUIForm(UIFormID.PopupForm, uiFormLogic =>
            {
                if (uiFormLogic is PopupForm popupForm)
                {
                    _popupForm = popupForm;
                    onSuccess?.Invoke(popupForm);
                }
            });
        }
        
        /// <summary>
        /// Clears the field only inside the close callback, so the popup counts as open until the
        /// UI component has closed it.
        /// </summary>
        public void ClosePopupForm()
        {
            _uiComponent.CloseUIFormSafely(UIFormID.PopupForm, closeUIFormSyncTaskInfo =>
            {
                _popupForm = null;
            });
        }

        #endregion

        #region QuickForm

        /// <summary>
        /// Stores the form but neither calls OnOpenForm nor offers a callback to the caller.
        /// </summary>
        public void OpenQuickForm()
        {
            _uiComponent.OpenUIForm(UIFormID.QuickForm, uiFormLogic =>
            {
                if (uiFormLogic is QuickForm quickForm)
                {
                    _quickForm = quickForm;
                }
            });
        }
        
        public void CloseQuickForm()
        {
            _uiComponent.CloseUIFormSafely(UIFormID.QuickForm, closeUIFormSyncTaskInfo =>
            {
                _quickForm = null;
            });
        }

        #endregion

        #region NewCaseForm

        /// <summary>
        /// onSuccess is optional; when it is null, the form is only stored.
        /// </summary>
        public void OpenNewCaseForm(Action<NewCaseForm> onSuccess = null)
        {
            _uiComponent.OpenUIForm(UIFormID.NewCaseForm, uiFormLogic =>
            {
                if (uiFormLogic is NewCaseForm newCaseForm)
                {
                    _newCaseForm = newCaseForm;
                    onSuccess?.Invoke(newCaseForm);
                }
            });
        }
        
        /// <summary>
        /// Like the popup, the field is cleared in the close callback rather than at once.
        /// </summary>
        public void CloseNewCaseForm()
        {
            _uiComponent.CloseUIFormSafely(UIFormID.NewCaseForm, closeUIFormSyncTaskInfo =>
            {
                _newCaseForm = null;
            });
        }

        #endregion

        #region CaseListForm

        public void OpenCaseListForm(Action<CaseListForm> onSuccess = null)
        {
            _uiComponent.OpenUIForm(UIFormID.CaseListForm, uiFormLogic =>
            {
                if (uiFormLogic is CaseListForm caseListForm)
                {
                    _caseListForm = caseListForm;
                    onSuccess?.Invoke(caseListForm);
                }
            });
        }
        
        public void CloseCaseListForm()
        {
            _uiComponent.CloseUIFormSafely(UIFormID.CaseListForm, closeUIFormSyncTaskInfo =>
            {
                _caseListForm = null;
            });
        }

        /// <summary>
        /// The case list must be open, because _caseListForm is used without a check.
        /// </summary>
        public void ReloadDesignCaseItems()
        {
            _caseListForm.ReloadItems();
        }

        #endregion

        #region DesignMainForm

        /// <summary>
        /// The main form methods below, except SetIsDirty, use _designMainForm without a null check
        /// and so need the static panels to be open.
        /// </summary>
        public void OnDesignUndoRedoChanged(bool isEnable, bool canUndo, bool canRedo)
        {
            _designMainForm.OnUndoRedoChanged(isEnable, canUndo, canRedo);
        }

        public void SetCaseName(string caseName)
        {
            _designMainForm.SetCaseName(caseName);
        }

        /// <summary>
        /// The one main form call guarded by a null check, so the dirty flag may be set while the
        /// panels are closed.
        /// </summary>
        public void SetIsDirty(bool isDirty)
        {
            if (_designMainForm != null)
            {
                _designMainForm.SetIsDirty(isDirty);
            }
        }
        
        public void SetOperation(string operationStr)
        {
            _designMainForm.SetOperation(operationStr);
        }
        
        public void ShowTipMsg(string message)
        {
            _designMainForm.ShowTipMsg(message);
        }

        public void SetEnv(int envID, bool value)
        {
            _designMainForm.SetEnv(envID, value);
        }

        public void SetGrid(int gridID, bool value)
        {
            _designMainForm.SetGrid(gridID, value);
        }

        public void SetShowAllPath(bool value)
        {
            _designMainForm.SetShowAllPath(value);
        }

        public void SetShowOnePath(bool value)
        {
            _designMainForm.SetShowOnePath(value);
        }

        public void SetPathAll(bool value)
        {
            _designMainForm.SetPathAll(value);
        }

        public void SetPathOne(bool value)
        {
            _designMainForm.SetPathOne(value);
        }

        public void SetPathCur(bool value)
        {
            _designMainForm.SetPathCur(value);
        }

        public void SetPathColor(int pathColorID, bool value)
        {
            _designMainForm.SetPathColor(pathColorID, value);
        }

        public void SetIsDeltaMove(bool value)
        {
            _designMainForm.SetIsDeltaMove(value);
        }

        public void SetShowNum(bool value)
        {
            _designMainForm.SetShowNum(value);
        }

        public void SetShowCmd(bool value)
        {
            _designMainForm.SetShowCmd(value);
        }

        public void SetShowLen(bool value)
        {
            _designMainForm.SetShowLen(value);
        }

        public void SetShowDrone(bool value)
        {
            _designMainForm.SetShowDrone(value);
        }

        public void SetShowTrigger(bool value)
        {
            _designMainForm.SetShowTrigger(value);
        }

        public void SetShowElectricFence(bool value)
        {
            _designMainForm.SetShowElectricFence(value);
        }

        /// <summary>
        /// option and both paste flags are passed on unchanged in a single call.
        /// </summary>
        public void SetEditOptions(BaseOption option, bool canPasteValue, bool canPasteAsNew)
        {
            _designMainForm.SetEditOptions(option, canPasteValue, canPasteAsNew);
        }

        #endregion

        #region AudioListForm

        /// <summary>
        /// Stored without OnOpenForm and without a caller callback, like the quick form.
        /// </summary>
        public void OpenAudioListForm()
        {
            _uiComponent.OpenUIForm(UIFormID.AudioListForm, uiFormLogic =>
            {
                if (uiFormLogic is AudioListForm audioListForm)
                {
                    _audioListForm = audioListForm;
                }
            });
        }
        
        public void CloseAudioListForm()
        {
            _uiComponent.CloseUIFormSafely(UIFormID.AudioListForm, closeUIFormSyncTaskInfo =>
            {
                _audioListForm = null;
            });
        }

        #endregion
        #region CutAudioForm

        /// <summary>
        /// Follows the popup pattern: the form is stored, then onSuccess is called, and the field
        /// is cleared in the close callback.
        /// </summary>
        public void OpenCutAudioForm(Action<CutAudioForm> onSuccess = null)
        {
            _uiComponent.OpenUIForm(UIFormID.CutAudioForm, uiFormLogic =>
            {
                if (uiFormLogic is CutAudioForm cutAudioForm)
                {
                    _cutAudioForm = cutAudioForm;
                    onSuccess?.Invoke(cutAudioForm);
                }
            });
        }
        
        public void CloseCutAudioForm()
        {
            _uiComponent.CloseUIFormSafely(UIFormID.CutAudioForm, closeUIFormSyncTaskInfo =>
            {
                _cutAudioForm = null;
            });
        }
        
        /// <summary>
        /// Audio undo state is kept apart from OnDesignUndoRedoChanged, which goes to the main form
        /// instead.
        /// </summary>
        public void OnAudioUndoRedoChanged(bool isEnable, bool canUndo, bool canRedo)
        {
            if (_cutAudioForm != null)
            {
                _cutAudioForm.OnUndoRedoChanged(isEnable, canUndo, canRedo);
            }
        }

        /// <summary>
        /// All the cut audio setters below are skipped while the cut audio form is closed.
        /// </summary>
        public void SetCutAudioPlayOrPause(bool isPlay)
        {
            if (_cutAudioForm != null)
            {
                _cutAudioForm.SetCutAudioPlayOrPause(isPlay);
            }
        }

        public void SetCutAudioVolume(float volume)
        {
            if (_cutAudioForm != null)
            {
                _cutAudioForm.SetVolume(volume);
            }
        }

        public void SetCutAudioName(string audioName)
        {
            if (_cutAudioForm != null)
            {
                _cutAudioForm.SetAudioName(audioName);
            }
        }

        public void SetCutIsDirty(bool isDirty)
        {
            if (_cutAudioForm != null)
            {
                _cutAudioForm.SetIsDirty(isDirty);
            }
        }

        public void SetAudioCurCutTime(int curCutTime)
        {
            if (_cutAudioForm != null)
            {
                _cutAudioForm.SetCurCutTime(curCutTime);
            }
        }

        public void SetCutStartTime(int startTime)
        {
            if (_cutAudioForm != null)
            {
                _cutAudioForm.SetStartTime(startTime);
            }
        }

        public void SetCutEndTime(int endTime)
        {
            if (_cutAudioForm != null)
            {
                _cutAudioForm.SetEndTime(endTime);
            }
        }

        public void SetIsCutIn(bool isIn)
        {
            if (_cutAudioForm != null)
            {
                _cutAudioForm.SetIsCutIn(isIn);
            }
        }

        public void SetFadeIn(bool isFadeIn)
        {
            if (_cutAudioForm != null)
            {
                _cutAudioForm.SetFadeIn(isFadeIn);
            }
        }

        public void SetFadeInTime(int fadeInTime)
        {
            if (_cutAudioForm != null)
            {
                _cutAudioForm.SetFadeInTime(fadeInTime);
            }
        }
        
        public void SetFadeOut(bool isFadeOut)
        {
            if (_cutAudioForm != null)
            {
                _cutAudioForm.SetFadeOut(isFadeOut);
            }
        }

        public void SetFadeOutTime(int fadeOutTime)
        {
            if (_cutAudioForm != null)
            {
                _cutAudioForm.SetFadeOutTime(fadeOutTime);
            }
        }

        public void ReloadCutAudioView()
        {
            if (_cutAudioForm != null)
            {
                _cutAudioForm.ReloadView();
            }
        }

        /// <summary>
        /// Returns the form's raw image directly; _cutAudioForm must already have been set by the
        /// OpenCutAudioForm callback.
        /// </summary>
        public RawImage GetAudioRawImage()
        {
            return _cutAudioForm.AudioRawImg;
        }
        #endregion
        #region EfenceForm

        /// <summary>
        /// Same pattern as the cut audio form: the field is stored before onSuccess runs.
        /// </summary>
        public void OpenEfenceForm(Action<EfenceForm> onSuccess = null)
        {
            _uiComponent.OpenUIForm(UIFormID.EfenceForm, uiFormLogic =>
            {
                if (uiFormLogic is EfenceForm efenceForm)
                {
                    _efenceForm = efenceForm;
                    onSuccess?.Invoke(efenceForm);
                }
            });
        }
        
        public void CloseEfenceForm()
        {
            _uiComponent.CloseUIFormSafely(UIFormID.EfenceForm, closeUIFormSyncTaskInfo =>
            {
                _efenceForm = null;
            });
        }

        #endregion

        /// <summary>
        /// No field records the grid size form, so the caller keeps it through onSuccess, and
        /// CloseAllUIFormsTask does not close it.
        /// </summary>
        public void OpenGridSizeForm(Action<GridSizeForm> onSuccess = null)
        {
            _uiComponent.OpenUIForm(UIFormID.GridSizeForm, uiFormLogic =>
            {
                if (uiFormLogic is GridSizeForm gridSizeForm)
                {
                    onSuccess?.Invoke(gridSizeForm);
                }
            });
        }
        
        public void CloseGridSizeForm()
        {
            // The close callback is empty because there is no field to clear.
            _uiComponent.CloseUIFormSafely(UIFormID.GridSizeForm, closeUIFormSyncTaskInfo =>
            {
            });
        }

        #region OpenCloseUIForms

        /// <summary>
        /// Opens the main, timeline and drone tree forms one after another, each starting only when
        /// the previous task has finished. Each continuation returns the next task, and Unwrap
        /// flattens the nested task, so the returned task completes only after the drone tree step.
        /// In each step the field is stored before the caller's callback runs. If a result is not
        /// the expected type, that field stays null and that callback is skipped, but the chain
        /// still goes on.
        /// </summary>
        public UnityTask OpenStaticUIFormsTask(Action<DesignMainForm> onOpenDesignMainForm, Action<TimelineForm> onOpenTimelineForm, Action<DroneTreeForm> onOpenDroneTreeForm)
        {
            return _uiComponent.OpenUIFormTask(UIFormID.DesignMainForm).ContinueWith(t =>
            {
                if (t.Result is DesignMainForm designMainForm)
                {
                    _designMainForm = designMainForm;
                    onOpenDesignMainForm?.Invoke(designMainForm);
                }
                
                // Started inside the first continuation, so the timeline is requested only after
                // the main form has opened.
                return _uiComponent.OpenUIFormTask(UIFormID.TimelineForm).ContinueWith(t1 =>
                {
                    if (t1.Result is TimelineForm timelineForm)
                    {
                        _timelineForm = timelineForm;
                        onOpenTimelineForm?.Invoke(timelineForm);
                    }

                    return _uiComponent.OpenUIFormTask(UIFormID.DroneTreeForm).ContinueWith(t2 =>
                    {
                        if (t2.Result is DroneTreeForm droneTreeForm)
                        {
                            _droneTreeForm = droneTreeForm;
                            onOpenDroneTreeForm?.Invoke(droneTreeForm);
                        }
                    });
                }).Unwrap();
            }).Unwrap();
        }

        /// <summary>
        /// Collects the IDs of every panel whose field is set, so forms that are not open are never
        /// asked to close, and closes them all in one CloseUIFormsTask call.
        /// </summary>
        public UnityTask CloseAllUIFormsTask()
        {
            List<UIFormID> formIDs = new List<UIFormID>();
            if (_popupForm != null)
            {
                formIDs.Add(UIFormID.PopupForm);
            }

            if (_quickForm != null)
            {
                formIDs.Add(UIFormID.QuickForm);
            }

            if (_newCaseForm != null)
            {
                formIDs.Add(UIFormID.NewCaseForm);
            }

            if (_caseListForm != null)
            {
                formIDs.Add(UIFormID.CaseListForm);
            }

            if (_designMainForm != null)
            {
                formIDs.Add(UIFormID.DesignMainForm);
            }

            if (_audioListForm != null)
            {
                formIDs.Add(UIFormID.AudioListForm);
            }

            if (_cutAudioForm != null)
            {
                formIDs.Add(UIFormID.CutAudioForm);
            }

            if (_efenceForm != null)
            {
                formIDs.Add(UIFormID.EfenceForm);
            }

            if (_droneTreeForm != null)
            {
                formIDs.Add(UIFormID.DroneTreeForm);
            }

            if (_cmdTreeForm != null)
            {
                formIDs.Add(UIFormID.CmdTreeForm);
            }

            if (_packTreeForm != null)
            {
                formIDs.Add(UIFormID.PackTreeForm);
            }

            if (_timelineForm != null)
            {
                formIDs.Add(UIFormID.TimelineForm);
            }

            if (_commandForm != null)
            {
                formIDs.Add(UIFormID.CommandForm);
            }

            if (_shapeForm != null)
            {
                formIDs.Add(UIFormID.ShapeForm);
            }

            if (_specificShapeForm != null)
            {
                formIDs.Add(UIFormID.SpecificShapeForm);
            }
            
            if (_packageForm != null)
            {
                formIDs.Add(UIFormID.PackageForm);
            }
            
            // Fields are cleared only when the close task completes, so forwarding still reaches
            // the forms while they close; every field is cleared, including those that were
            // already null.
            return _uiComponent.CloseUIFormsTask(formIDs.ToArray()).ContinueWith(_ =>
            {
                _popupForm = null;
                _quickForm = null;
                _newCaseForm = null;
                _caseListForm = null;
                _designMainForm = null;
                _audioListForm = null;
                _cutAudioForm = null;
                _droneTreeForm = null;
                _cmdTreeForm = null;
                _packTreeForm = null;
                _timelineForm = null;
                _commandForm = null;
                _shapeForm = null;
                _specificShapeForm = null;
                _packageForm = null;
                _efenceForm = null;
            });
        }

        #endregion

        /// <summary>
        /// The main form only loses interactivity, so it stays visible and keeps catching raycasts.
        /// The other open design panels also stop blocking raycasts, so clicks pass through them,
        /// and they fade to transparent over 0.2 seconds. The timeline and the specific shape form
        /// are not touched.
        /// </summary>
        public void EnterAudioEdit()
        {
            // Requires the main form to be open, because it is used without a null check.
            _designMainForm.CanvasGroup.interactable = false;
            if (_droneTreeForm != null)
            {
                _droneTreeForm.CanvasGroup.interactable = false;
                _droneTreeForm.CanvasGroup.blocksRaycasts = false;
                // DOFade tweens the CanvasGroup alpha; input is cut off at once, before the fade
                // ends.
                _droneTreeForm.CanvasGroup.DOFade(0.0f, 0.2f);
            }

            if (_cmdTreeForm != null)
            {
                _cmdTreeForm.CanvasGroup.interactable = false;
                _cmdTreeForm.CanvasGroup.blocksRaycasts = false;
                _cmdTreeForm.CanvasGroup.DOFade(0.0f, 0.2f);
            }

            if (_packTreeForm != null)
            {
                _packTreeForm.CanvasGroup.interactable = false;
                _packTreeForm.CanvasGroup.blocksRaycasts = false;
                _packTreeForm.CanvasGroup.DOFade(0.0f, 0.2f);
            }

            if (_shapeForm != null)
            {
                _shapeForm.CanvasGroup.interactable = false;
                _shapeForm.CanvasGroup.blocksRaycasts = false;
                _shapeForm.CanvasGroup.DOFade(0.0f, 0.2f);
            }

            if (_commandForm != null)
            {
                _commandForm.CanvasGroup.interactable = false;
                _commandForm.CanvasGroup.blocksRaycasts = false;
                _commandForm.CanvasGroup.DOFade(0.0f, 0.2f);
            }

            if (_packageForm != null)
            {
                _packageForm.CanvasGroup.interactable = false;
                _packageForm.CanvasGroup.blocksRaycasts = false;
                _packageForm.CanvasGroup.DOFade(0.0f, 0.2f);
            }
        }
        
        /// <summary>
        /// Reverses EnterAudioEdit for the same set of panels. Input is restored at once while
        /// alpha tweens back to 1 over 0.2 seconds, and then the timeline returns to its design
        /// view.
        /// </summary>
        public void ExitAudioEdit()
        {
            _designMainForm.CanvasGroup.interactable = true;
            if (_droneTreeForm != null)
            {
                _droneTreeForm.CanvasGroup.interactable = true;
                _droneTreeForm.CanvasGroup.blocksRaycasts = true;
                _droneTreeForm.CanvasGroup.DOFade(1.0f, 0.2f);
            }

            if (_cmdTreeForm != null)
            {
                _cmdTreeForm.CanvasGroup.interactable = true;
                _cmdTreeForm.CanvasGroup.blocksRaycasts = true;
                _cmdTreeForm.CanvasGroup.DOFade(1.0f, 0.2f);
            }

            if (_packTreeForm != null)
            {
                _packTreeForm.CanvasGroup.interactable = true;
                _packTreeForm.CanvasGroup.blocksRaycasts = true;
                _packTreeForm.CanvasGroup.DOFade(1.0f, 0.2f);
            }

            if (_shapeForm != null)
            {
                _shapeForm.CanvasGroup.interactable = true;
                _shapeForm.CanvasGroup.blocksRaycasts = true;
                _shapeForm.CanvasGroup.DOFade(1.0f, 0.2f);
            }

            if (_commandForm != null)
            {
                _commandForm.CanvasGroup.interactable = true;
                _commandForm.CanvasGroup.blocksRaycasts = true;
                _commandForm.CanvasGroup.DOFade(1.0f, 0.2f);
            }

            if (_packageForm != null)
            {
                _packageForm.CanvasGroup.interactable = true;
                _packageForm.CanvasGroup.blocksRaycasts = true;
                _packageForm.CanvasGroup.DOFade(1.0f, 0.2f);
            }
            
            // Needs the timeline form, which is used without a null check.
            _timelineForm.ToDesignView();
        }
    }
}
