/*
 * Case and insert helpers of the design procedure that the other parts call: the default name of
 * a save-as-new copy and the switch to that copy once it is saved, the loading screen for a task
 * the caller finishes with EndLoading, a save that reports completion, leaving the module for the
 * module menu, and the selection of items just inserted outside packs. Insert2Pick selects the inserted packs and commands through a
 * MultiCmdsAndPacksRecord that it applies and returns, so an insert record can undo the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyriLia.UndoRedoes;
using SyriLia.UnityTasks;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    public partial class ProcedureDesign
    {
        /// <summary>
        /// The open case's name plus the localized copy label, e.g. "Show(Copy)", made unique
        /// among the saved cases.
        /// </summary>
        private string GetSaveAsNewCaseName()
        {
            var copyName = _caseName + _localizationComponent.GetString("Message.Punctuation.LeftParen") +
                           _localizationComponent.GetString("Other.Copy") +
                           _localizationComponent.GetString("Message.Punctuation.RightParen");
            return _designCaseComponent.GetNewCaseName(copyName);
        }

        /// <summary>
        /// Ends the loading screen started by SaveAsNewOnly. On success the editor carries on in
        /// the new copy: its textures are saved, the case ID and name switch to it, the audio
        /// controller takes the copied audios, and the case is clean. On failure the open case is
        /// left as it was.
        /// </summary>
        private void OnSaveAsNewTaskCompleted(Task<(string caseID, (string preAudioID, Audio nowAudio)[] audios)> task, string newCaseName)
        {
            EndLoading();

            if (task.IsFaulted)
            {
                Log.Error($"Save as new case failure, message: {task.Exception.Message}.");
                return;
            }

            var (caseID, audios) = task.Result;
            _designCaseComponent.SaveTexturesTask(caseID, _shapeController.GetAllTexture2Ds()).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    Log.Error($"Save textures fail, message:{t.Exception.Message}");
                }
            });

            _caseID = caseID;
            _caseName = newCaseName;
            _audioController.SetNewAudio(audios);
            _uiController.SetCaseName(newCaseName);
            SetIsDirty(false);

            var msg = _localizationComponent.GetString(MessageType.SaveCaseAsNewSuccessful);
            _uiController.ShowTipMsg(msg);
        }

        /// <summary>
        /// Shows the loading screen while task runs; the caller's continuation calls EndLoading.
        /// A fault is logged here, since those continuations report only the success path.
        /// </summary>
        private void BeginLoading(UnityTask task)
        {
            StartLoading(MessageType.IsLoading);
            task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    Log.Error($"Loading task failure, message: {t.Exception.Message}.");
                }
            });
        }

        private void BeginLoading(Task task)
        {
            StartLoading(MessageType.IsLoading);
        }

        /// <summary>
        /// Saves the case, then runs onSaved once the case file is written (not when the save
        /// fails).
        /// </summary>
        private void SaveCase(Action onSaved)
        {
            SaveCaseOnly(onSaved);
        }

        /// <summary>
        /// Leaves the design module for the module menu (ExitModule): the open case is unloaded,
        /// then the procedure changes scene, as BackModuleMenu does after its confirmation.
        /// </summary>
        private void SwitchModeToStart()
        {
            ClearCaseOnly(() =>
            {
                GameUtility.FromDesignToModuleMenu(_procedureOwner);
                ChangeState<ProcedureChangeScene>(_procedureOwner);
            });
        }

        /// <summary>
        /// After an insert outside packs: when recording, the inserted packs and commands (an
        /// ordinary command with its colour commands) replace the current out-of-pack selection,
        /// and the applied selection record is returned; otherwise nothing is selected here and
        /// null is returned. selectAction runs last in both cases.
        /// </summary>
        private IRecord Insert2Pick((string, BaseCopied)[] tuples, bool isRecord, Action selectAction)
        {
            MultiCmdsAndPacksRecord record = null;
            if (isRecord)
            {
                var selectedCmdIDs = _cmdController.GetSelectedCmdIDsOutPack(_pickController.SelectedCmdIDList);
                var selectedPackIDs = _pickController.SelectedPackIDList.ToArray();
                var insertPackIDList = new List<string>();
                var selectCmdIDList = new List<string>();
                foreach (var (_, copied) in tuples)
                {
                    switch (copied)
                    {
                        case ColorCmdCopied colorCmdCopied:
                            selectCmdIDList.Add(colorCmdCopied.ColorCmdTuple.Item1);
                            break;
                        case OrdinaryCmdCopied ordinaryCmdCopied:
                            selectCmdIDList.Add(ordinaryCmdCopied.OrdinaryCmdTuple.Item1);
                            ordinaryCmdCopied.ColorCmdTupleList?.ForEach(item => selectCmdIDList.Add(item.Item1));
                            break;
                        case PackCopied packCopied:
                            insertPackIDList.Add(packCopied.PackTuple.Item1);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(copied));
                    }
                }

                record = _pickController.GetMultiCmdsAndPacksRecord(selectedCmdIDs, selectedPackIDs,
                    insertPackIDList.ToArray(), selectCmdIDList.ToArray());
                record?.Redo();
            }

            selectAction?.Invoke();
            return record;
        }
    }
}
