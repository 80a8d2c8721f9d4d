/*
 * Extension methods on the framework's UIComponent that turn a UIFormID into a data-table row,
 * then into an asset path through AssetUtility.GetUIFormAsset, and use that path to query, open or
 * close screens. Every open first refuses a single-instance screen that is already open or
 * loading. It then queues the load on a singleton: TaskSingleton for awaitable opens,
 * SyncTaskSingleton for callback opens and all closes. A close checks SyncTaskSingleton for a load
 * in flight and queues itself behind it. The dialog and loading helpers reuse an open
 * MsgDialogForm or LoadingForm, or open it and apply the content in the completion callback.
 * Failures are logged and never thrown from here.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using GameFramework;
using GameFramework.UI;
using JetBrains.Annotations;
using SyriLia.Common;
using SyriLia.UnityTasks;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public static class UIExtension
    {
        /// <summary>
        /// Fades the group's alpha to the target over the given duration and returns the tween,
        /// which is set to auto-kill once it completes.
        /// </summary>
        public static Tween FadeToAlpha([NotNull] this CanvasGroup canvasGroup, float alpha, float duration)
        {
            // Without this kill, an earlier fade still running on the same group would keep
            // writing alpha alongside the new one.
            canvasGroup.DOKill();

            return canvasGroup.DOFade(alpha, duration).SetAutoKill();
        }

        #region UI
        /// <summary>
        /// With no group name it asks the whole component; otherwise it asks only that group. It
        /// also returns false, with an error logged, when the row or the group is missing, so false
        /// does not only mean "not open".
        /// </summary>
        public static bool HasUIForm(this UIComponent uiComponent, UIFormID uiFormId, string uiGroupName = null)
        {
            var drUiForm = GetDataRowUIForm((int)uiFormId);
            if (drUiForm == null)
            {
                Log.Error("Can not get data row '{0}'.", uiFormId);
                return false;
            }

            var uiFormAssetName = AssetUtility.GetUIFormAsset(drUiForm.AssetName);
            if (uiGroupName.IsNullOrEmpty())
            {
                return uiComponent.HasUIForm(uiFormAssetName);
            }

            var uiGroup = uiComponent.GetUIGroup(uiGroupName);
            if (uiGroup == null)
            {
                Log.Error("Can not get group '" + uiGroupName + "'.");
                return false;
            }

            return uiGroup.HasUIForm(uiFormAssetName);
        }

        /// <summary>
        /// Returns null when the row is missing; otherwise it returns whatever the component finds
        /// for the resolved asset path.
        /// </summary>
        public static UIForm GetUIForm(this UIComponent uiComponent, UIFormID uiFormId)
        {
            var drUiForm = GetDataRowUIForm((int)uiFormId);
            if (drUiForm == null)
            {
                Log.Error("Can not get data row '{0}'.", uiFormId);
                return null;
            }

            var uiFormAssetName = AssetUtility.GetUIFormAsset(drUiForm.AssetName);
            return uiComponent.GetUIForm(uiFormAssetName);
        }

        /// <summary>
        /// <para>同步任务：依次打开一组界面任务。一个界面失败，其余界面仍能继续打开。</para>
        /// <para>等界面加载任务数量收集完成后，再启动加载任务。</para>
        /// </summary>
        public static UnityTask<UIFormLogic[]> OpenUIFormsOneByOneTask(this UIComponent uiComponent,
            params UIFormID[] uiFormIDs)
        {
            // The first pass builds (asset path, group name, pause-covered flag) triples. Ids with
            // no row, and single-instance screens already loading or open, are logged and dropped
            // so the rest still open. Example: ids [A, B, C] where B is already open give two
            // triples, so the result holds at most two logics.
            var taskInfos = new List<Tuple<string, string, bool>>();
            var dataTable = GameEntry.DataTableComponent.GetDataTable<DataRowUIForm>();
            for (var i = 0; i < uiFormIDs.Length; i++)
            {
                var uiFormId = uiFormIDs[i];
                var drUIForm = dataTable.GetDataRow((int)uiFormId);
                if (drUIForm == null)
                {
                    Log.Error("Open ui form {0} failure, can not find data row.", uiFormId);
                    continue;
                }

                var uiFormAssetName = AssetUtility.GetUIFormAsset(drUIForm.AssetName);
                if (!drUIForm.AllowMultiInstance)
                {
                    if (uiComponent.IsLoadingUIForm(uiFormAssetName))
                    {
                        Log.Error("UI form {0} is loading.", uiFormId);
                        continue;
                    }

                    if (uiComponent.HasUIForm(uiFormAssetName))
                    {
                        Log.Error("UI form {0} is exist.", uiFormId);
                        continue;
                    }
                }

                var uiGroupName = drUIForm.UIGroupName;
                var pauseCoveredUIForm = drUIForm.PauseCoveredUIForm;
                taskInfos.Add(Tuple.Create(uiFormAssetName, uiGroupName, pauseCoveredUIForm));
            }

            var logics = new List<UIFormLogic>();
            // If every id was dropped, an already-completed task with an empty array is returned
            // and the queue is never touched.
            if (taskInfos.IsNullOrEmpty()) return UnityTask.FromResult(logics.ToArray());

            // On a fault or a cancel the continuation returns the still-empty list, so the caller
            // gets an empty array rather than an exception.
            return LazyMonoSingleton<TaskSingleton>.Instance.OpenUIFormsOneByOne(taskInfos, Constant.AssetPriority.UIFormAsset).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    Log.Error("Open ui forms failure, message: {0}.", t.Exception);
                    return logics.ToArray();
                }

                if (t.IsCanceled)
                {
                    Log.Error("Open ui forms timeout.");
                    return logics.ToArray();
                }

                var taskInfoArray = t.Result;

                // Failed entries are logged and skipped. The returned array can therefore be
                // shorter than the input, and its indexes need not match the ids passed in.
                foreach (var taskInfo in taskInfoArray)
                {
                    var uiFormAssetName = taskInfo.UIFormAssetName;
                    if (!taskInfo.IsSuccess)
                    {
                        Log.Error("Open ui form " + uiFormAssetName + " failure, message : " + taskInfo.ErrorMessage +
                                  ".");
                    }
                    else
                    {
                        logics.Add(taskInfo.UIForm.Logic);
                    }

                    // Each task info goes back to the reference pool after its logic has been
                    // read, whether it succeeded or not, and must not be touched after this.
                    ReferencePool.Release(taskInfo);
                }

                return logics.ToArray();
            });
        }

        /// <summary>
        /// <para>同步任务：打开一个界面任务，界面一旦异常，就终止当前协程队列</para>
        /// <para>使用场合：游戏加载，地图加载等</para>
        /// </summary>
        public static void OpenUIForm(this UIComponent uiComponent, UIFormID uiFormID,
            Action<UIFormLogic> onComplete = null)
        {
            // This is a fire-and-forget open through SyncTaskSingleton. onComplete runs only on
            // success and gets the form's logic. It is never called on a failed load or on the
            // early returns below (missing row, already loading, already open).
            var drUIForm = GetDataRowUIForm((int)uiFormID);
            if (drUIForm == null)
            {
                Log.Error("Open ui form {0} failure, can not find data row.", uiFormID);
                return;
            }

            var uiFormAssetName = AssetUtility.GetUIFormAsset(drUIForm.AssetName);
            // A row that allows multiple instances skips both checks and always starts a new load.
            if (!drUIForm.AllowMultiInstance)
            {
                if (uiComponent.IsLoadingUIForm(uiFormAssetName))
                {
                    Log.Error("UI form {0} is loading.", uiFormID);
                    return;
                }

                if (uiComponent.HasUIForm(uiFormAssetName))
                {
                    Log.Error("UI form {0} is exist.", uiFormID);
                    return;
                }
            }

            var uiGroup = drUIForm.UIGroupName;
            var pauseCoveredUIForm = drUIForm.PauseCoveredUIForm;
            LazyMonoSingleton<SyncTaskSingleton>.Instance.OpenUIForm(uiFormAssetName, uiGroup, Constant.AssetPriority.UIFormAsset, pauseCoveredUIForm,
                taskInfo =>
            {
                if (taskInfo.IsSuccess)
                    onComplete?.Invoke(taskInfo.UIForm.Logic);
                else
                    Log.Error("Open ui form " + uiFormAssetName + " failure, message: " + taskInfo.ErrorMessage + ".");
            });
        }

        /// <summary>
        /// <para>异步任务：打开一个界面任务，界面一旦异常，就终止当前协程队列</para>
        /// <para>使用场合：游戏加载，地图加载等</para>
        /// </summary>
        public static UnityTask<UIFormLogic> OpenUIFormTask(this UIComponent uiComponent, UIFormID uiFormID,
            Action<int> onStart = null)
        {
            // Every early failure resolves to a completed task holding null instead of a faulted
            // task, so awaiting callers must check for null. onStart is handed straight to the
            // queue.
            var drUIForm = GetDataRowUIForm((int)uiFormID);
            if (drUIForm == null)
            {
                Log.Error("Open ui form {0} failure, can not find data row.", uiFormID);
                return UnityTask.FromResult<UIFormLogic>(null);
            }

            var uiFormAssetName = AssetUtility.GetUIFormAsset(drUIForm.AssetName);
            if (!drUIForm.AllowMultiInstance)
            {
                if (uiComponent.IsLoadingUIForm(uiFormAssetName))
                {
                    Log.Error("UI form {0} is loading.", uiFormID);
                    return UnityTask.FromResult<UIFormLogic>(null);
                }

                if (uiComponent.HasUIForm(uiFormAssetName))
                {
                    Log.Error("UI form {0} is exist.", uiFormID);
                    return UnityTask.FromResult<UIFormLogic>(null);
                }
            }

            var uiGroup = drUIForm.UIGroupName;
            var pauseCoveredUIForm = drUIForm.PauseCoveredUIForm;
            // The continuation produces a nested task (the form's logic, or null after a fault,
            // cancel or failed load), and Unwrap flattens it into a single UnityTask<UIFormLogic>.
            return LazyMonoSingleton<TaskSingleton>.Instance
                .OpenUIForm(uiFormAssetName, uiGroup, Constant.AssetPriority.UIFormAsset, pauseCoveredUIForm, onStart)
                .ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        Log.Error("Open ui form {0} failure, message: {1}.", uiFormID, t.Exception);
                    }
                    else if (t.IsCanceled)
                    {
                        Log.Error("Open ui form {0} is cancelled.", uiFormID);
                    }
                    else
                    {
                        var taskInfo = t.Result;
                        if (!taskInfo.IsSuccess)
                        {
                            Log.Error("Open ui form {0} failure, message: {1}.", uiFormID, taskInfo.ErrorMessage);
                            ReferencePool.Release(taskInfo);
                            return UnityTask.FromResult<UIFormLogic>(null);
                        }

                        // The logic is read before the task info is released to the pool.
                        var uiFormLogic = taskInfo.UIForm.Logic;
                        ReferencePool.Release(taskInfo);
                        return UnityTask.FromResult(uiFormLogic);
                    }

                    return UnityTask.FromResult<UIFormLogic>(null);
                })
                .Unwrap();
        }

        /// <summary>
        /// 关闭界面（延迟到正在队列中的界面加载执行完后执行）
        /// </summary>
        public static void CloseUIFormSafely(this UIComponent uiComponent, UIFormID uiFormId,
            Action<CloseUIFormSyncTaskInfo> onComplete = null)
        {
            // If SyncTaskSingleton has a serial id for a load of this asset in flight, the close
            // is queued by that id and runs after the load finishes. Otherwise an open instance is
            // closed through the same queue. When the screen is neither loading nor open, nothing
            // happens and onComplete is never called.
            var drUiForm = GetDataRowUIForm((int)uiFormId);
            if (drUiForm == null)
            {
                Log.Error("Can not get data row '{0}'.", uiFormId);
                return;
            }

            var uiFormAssetName = AssetUtility.GetUIFormAsset(drUiForm.AssetName);
            if (LazyMonoSingleton<SyncTaskSingleton>.Instance.TryGetIsLoadingUIFormSerialId(uiFormAssetName,
                out var serialId))
            {
                //正在加载，关闭界面时加入加载队列，等待加载完界面后再关闭
                LazyMonoSingleton<SyncTaskSingleton>.Instance.CloseUIForm(serialId, onComplete);
            }
            else
            {
                //不是在加载则直接关闭界面
                var uiFormInstObj = uiComponent.GetUIForm(uiFormAssetName);
                if (uiFormInstObj != null) 
                    LazyMonoSingleton<SyncTaskSingleton>.Instance.CloseUIForm(uiFormInstObj, onComplete);
            }
        }

        /// <summary>
        /// <para>异步任务：关闭一组界面，全部关闭完成后任务完成。</para>
        /// <para>Ids whose form is not open are skipped; each task info goes back to the pool.</para>
        /// </summary>
        public static UnityTask CloseUIFormsTask(this UIComponent uiComponent, params UIFormID[] uiFormIDs)
        {
            var uiForms = new List<UIForm>();
            foreach (var uiFormId in uiFormIDs)
            {
                var uiForm = uiComponent.GetUIForm(uiFormId);
                if (uiForm != null) uiForms.Add(uiForm);
            }

            return LazyMonoSingleton<TaskSingleton>.Instance.CloseUIForms(uiForms).ContinueWith(t =>
            {
                if (t.IsFaulted || t.IsCanceled)
                {
                    Log.Error("Close ui forms failure, message: {0}.", t.Exception);
                    return;
                }

                foreach (var taskInfo in t.Result) ReferencePool.Release(taskInfo);
            });
        }

        public static bool HasOrIsLoadingUIFrom(this UIComponent uiComponent, UIFormID uiFormId)
        {
            // Returns true when an instance is open or SyncTaskSingleton has a load of it in
            // flight. It also returns false when the row is missing.
            var uiForm = GetDataRowUIForm((int)uiFormId);
            if (uiForm == null)
            {
                Log.Error("Can not get data row '{0}'.", uiFormId);
                return false;
            }

            var uiFormAssetName = AssetUtility.GetUIFormAsset(uiForm.AssetName);
            if (uiComponent.HasUIForm(uiFormAssetName))
                return true;

            if (LazyMonoSingleton<SyncTaskSingleton>.Instance.TryGetIsLoadingUIFormSerialId(uiFormAssetName,
                out _))
                return true;

            return false;
        }
        #endregion

        #region Dialog
        public static void ShowConfirmDialog([NotNull] this UIComponent uiComponent, MessageType messageType, object arg = null,
            Action confirmAction = null)
        {
            // Each dialog helper formats the localized message with arg. It then wraps the
            // parameterless callbacks in lambdas that ignore the dialog's argument and tolerate
            // null actions.
            var content = GameEntry.LocalizationComponent.GetString(messageType, arg);
            var dialogParams = new DialogParams
            {
                dialogType = DialogType.Warn,
                dialogMode = DialogMode.Confirm,
                content = content,
                confirmAction = _ => confirmAction?.Invoke()
            };
            uiComponent.ShowDialog(dialogParams);
        }

        public static void ShowConfirmCancelDialog([NotNull] this UIComponent uiComponent, MessageType messageType,
            object arg = null,
            Action confirmAction = null, Action cancelAction = null)
        {
            var content = GameEntry.LocalizationComponent.GetString(messageType, arg);
            var dialogParams = new DialogParams
            {
                dialogType = DialogType.Warn,
                dialogMode = DialogMode.ConfirmCancel,
                content = content,
                confirmAction = _ => confirmAction?.Invoke(),
                cancelAction = _ => cancelAction?.Invoke()
            };
            uiComponent.ShowDialog(dialogParams);
        }

        /// <summary>
        /// Unlike the other three helpers, the yes/no dialog uses DialogType.Error.
        /// </summary>
        public static void ShowYesNoDialog([NotNull] this UIComponent uiComponent, MessageType messageType, object arg = null,
            Action yesAction = null,
            Action noAction = null)
        {
            var content = GameEntry.LocalizationComponent.GetString(messageType, arg);
            var dialogParams = new DialogParams
            {
                dialogType = DialogType.Error,
                dialogMode = DialogMode.YesNo,
                content = content,
                yesAction = _ => yesAction?.Invoke(),
                noAction = _ => noAction?.Invoke()
            };
            uiComponent.ShowDialog(dialogParams);
        }

        public static void ShowYesNoCancelDialog([NotNull] this UIComponent uiComponent, MessageType messageType,
            object arg = null, Action yesAction = null,
            Action noAction = null, Action cancelAction = null)
        {
            var content = GameEntry.LocalizationComponent.GetString(messageType, arg);
            var dialogParams = new DialogParams
            {
                dialogType = DialogType.Warn,
                dialogMode = DialogMode.YesNoCancel,
                content = content,
                yesAction = _ => yesAction?.Invoke(),
                noAction = _ => noAction?.Invoke(),
                cancelAction = _ => cancelAction?.Invoke()
            };
            uiComponent.ShowDialog(dialogParams);
        }

        /// <summary>
        /// When a MsgDialogForm is already open, the new params go into that same form instead of a
        /// second one. Otherwise the form is opened and the params are applied once the load
        /// succeeds. If OpenUIForm returns early, for example because the form is still loading,
        /// these params are never shown.
        /// </summary>
        public static void ShowDialog([NotNull] this UIComponent uiComponent, DialogParams dialogParams)
        {
            var uiFormInst = uiComponent.GetUIForm(UIFormID.MsgDialogForm);
            if (uiFormInst != null && uiFormInst.Logic is MsgDialogForm msgDialogForm)
            {
                msgDialogForm.ShowDialog(dialogParams);
                return;
            }

            uiComponent.OpenUIForm(UIFormID.MsgDialogForm,
                uiFormLogic =>
                {
                    if (uiFormLogic is MsgDialogForm openedDialogForm) openedDialogForm.ShowDialog(dialogParams);
                });
        }
        #endregion

        #region UICanvasLoading
        /// <summary>
        /// Follows the same pattern as ShowDialog. The message is set on an open LoadingForm
        /// directly, or applied after the form finishes opening.
        /// </summary>
        public static void ShowLoading([NotNull] this UIComponent uiComponent, string message)
        {
            var uiFormInst = uiComponent.GetUIForm(UIFormID.LoadingForm);
            if (uiFormInst != null && uiFormInst.Logic is LoadingForm loadingForm)
            {
                loadingForm.ShowMessage(message);
                return;
            }

            uiComponent.OpenUIForm(UIFormID.LoadingForm, uiFormLogic =>
            {
                if (uiFormLogic is LoadingForm openedLoadingForm) openedLoadingForm.ShowMessage(message);
            });
        }

        /// <summary>
        /// Going through CloseUIFormSafely means a loading screen that is still being opened gets
        /// closed once its load completes, rather than staying on screen.
        /// </summary>
        public static void EndLoading([NotNull] this UIComponent uiComponent)
        {
            uiComponent.CloseUIFormSafely(UIFormID.LoadingForm);
        }
        #endregion

        /// <summary>
        /// This is the shared row lookup behind most methods above. It logs the id by its enum name
        /// and returns null for a missing row.
        /// </summary>
        private static DataRowUIForm GetDataRowUIForm(int id)
        {
            var dataRowUiForm = GameEntry.DataTableComponent.GetDataTable<DataRowUIForm>();
            var drUIForm = dataRowUiForm.GetDataRow(id);
            if (drUIForm != null) return drUIForm;

            Log.Error("Can not load UI form '{0}' from data table.", ((UIFormID)id).ToString());
            return null;
        }
    }
}
