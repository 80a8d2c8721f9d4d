/*
 * Shows every stored case in one list, run-only cases first and then designed ones, numbered from
 * 1 in that order. When the form opens it records the current procedure. Opening, deleting and
 * closing are routed by whether that procedure is a ProcedureController or a ProcedurePreview, and
 * under any other procedure those buttons do nothing. Rows are pooled CaseItem clones of a
 * template: ShowItems recycles them all and then fills as many as there are cases. Only one row
 * can be selected at a time, and only the selected row shows its select button. Importing reads a
 * chosen JSON file through a task and rebuilds the list when the task finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using SyriLia.Common;
using SyriLia.UnityTasks;
using GameFramework.Procedure;

namespace SolraDor
{
    public class ExeCasesForm : FormBase
    {
        /// <summary>
        /// 案例单元类
        /// </summary>
        public class CaseItem : MonoBehaviour
        {
            //界面UI组件
            private Toggle _toggle;
            /// <summary>
            /// These fields are read right after TransformUtility.RecursionSetValue runs in OnInit
            /// and are assigned nowhere else in this class.
            /// </summary>
            private Text _numTxt;
            private Text _nameTxt;
            private Text _typeTxt;
            private Button _delBtn;
            private Button _selectBtn;

            //案例ID
            private string _caseID;
            //案例名称
            private string _caseName;
            //执行案例窗口
            private ExeCasesForm _exeCasesForm;
            //当前执行的流程
            private ProcedureBase _currentProcedure;

            /// <summary>
            /// 初始化
            /// </summary>
            /// <param name="exeCasesForm">执行案例窗口</param>
            public void OnInit(ExeCasesForm exeCasesForm)
            {
                // Must come before the AddListener calls below, which dereference _toggle, _delBtn
                // and _selectBtn.
                TransformUtility.RecursionSetValue(transform, this);
                _exeCasesForm = exeCasesForm;
                // ShowItems calls OnInit only on a newly cloned row and OnRecycle removes nothing,
                // so each pooled row keeps exactly one handler per control across reuses.
                _toggle.onValueChanged.AddListener(OnValueChangeTogHandler);
                _delBtn.onClick.AddListener(OnClickDelBtnHandler);
                _selectBtn.onClick.AddListener(OnClickSelectBtnHandler);
            }

            /// <summary>
            /// 回收
            /// </summary>
            public void OnRecycle()
            {
                // Blanks a row that is being hidden, so it holds no stale case ID or procedure;
                // SetIsOnWithoutNotify keeps ItemToggleHandler from firing during recycling.
                _currentProcedure = null;
                _toggle.SetIsOnWithoutNotify(false);
                _numTxt.text = string.Empty;
                _nameTxt.text = string.Empty;
                _typeTxt.text = string.Empty;
                _selectBtn.SetActive(false);
                _caseID = string.Empty;
                _caseName = string.Empty;
            }

            /// <summary>
            /// 设置值
            /// </summary>
            /// <param name="number">编号</param>
            /// <param name="caseInfo">执行案例信息</param>
            /// <param name="currentProcedure">当前执行的流程</param>
            /// <param name="selected">是否选中</param>
            public void SetValue(int number, ExecuteCaseInfo caseInfo, ProcedureBase currentProcedure, bool selected)
            {
                // number is the row's 1-based position across both lists; for example, with two
                // run-only cases the first designed case shows 3.
                _numTxt.text = number.ToString();
                _nameTxt.text = caseInfo.caseName;
                _typeTxt.text = GameEntry.LocalizationComponent.GetString(CaseType.OnlyExecute);
                _caseID = caseInfo.caseID;
                _caseName = caseInfo.caseName;
                // Set without notifying, so marking the opened case while filling does not call
                // ItemToggleHandler, which would clear the other rows.
                _toggle.SetIsOnWithoutNotify(selected);
                _selectBtn.SetActive(selected);
                _currentProcedure = currentProcedure;
            }

            /// <summary>
            /// 设置值
            /// </summary>
            /// <param name="number">编号</param>
            /// <param name="caseInfo">设计案例信息</param>
            /// <param name="currentProcedure">当前执行的流程</param>
            /// <param name="selected">是否选中</param>
            public void SetValue(int number, DesignCaseInfo caseInfo, ProcedureBase currentProcedure, bool selected)
            {
                // Same steps as the run-only overload apart from the CaseType.Design label; the
                // two overloads have to stay in step.
                _numTxt.text = number.ToString();
                _nameTxt.text = caseInfo.caseName;
                _typeTxt.text = GameEntry.LocalizationComponent.GetString(CaseType.Design);
                _caseID = caseInfo.caseID;
                _caseName = caseInfo.caseName;
                _toggle.SetIsOnWithoutNotify(selected);
                _selectBtn.SetActive(selected);
                _currentProcedure = currentProcedure;
            }

            /// <summary>
            /// 更改案例选中状态
            /// </summary>
            /// <param name="value">是否选中</param>
            public void ToggleItem(bool value)
            {
                // Called from ItemToggleHandler; setting the toggle without notifying keeps this
                // from calling back into that handler.
                _toggle.SetIsOnWithoutNotify(value);
                _selectBtn.SetActive(value);
            }

            /// <summary>
            /// 案例选中状态改变时触发
            /// </summary>
            private void OnValueChangeTogHandler(bool value)
            {
                // Passes on both on and off; the form acts only on on.
                _exeCasesForm.ItemToggleHandler(this, value);
            }

            /// <summary>
            /// 点击删除案例按钮时触发
            /// </summary>
            private void OnClickDelBtnHandler()
            {
                // The deleting procedure decides whether and when to call back; the callback
                // rebuilds the whole list, so the numbering closes the gap left by the removed
                // case.
                switch(_currentProcedure)
                {
                    case ProcedureController procedureController:
                        procedureController.DeleteCase(_caseID, _caseName, () =>
                        {
                            _exeCasesForm.ShowItems();
                        });
                        break;
                    case ProcedurePreview procedurePreview:
                        procedurePreview.DeleteCase(_caseID, _caseName, () =>
                        {
                            _exeCasesForm.ShowItems();
                        });
                        break;
                    default:
                        break;
                }
            }

            /// <summary>
            /// 点击选择案例按钮时触发
            /// </summary>
            protected void OnClickSelectBtnHandler()
            {
                // The select button is visible only on the selected row. The form closes only
                // inside the callback handed to OpenCase, so it stays open until the procedure
                // invokes it.
                switch (_currentProcedure)
                {
                    case ProcedureController procedureController:
                        procedureController.OpenCase(_caseID, () =>
                        {
                            GameEntry.UIComponent.CloseUIFormSafely(UIFormID.ExeCasesForm);
                        });
                        break;
                    case ProcedurePreview procedurePreview:
                        procedurePreview.OpenCase(_caseID, () =>
                        {
                            GameEntry.UIComponent.CloseUIFormSafely(UIFormID.ExeCasesForm);
                        });
                        break;
                    default:
                        break;
                }
            }
        }

        //关闭按钮
        private Button _closeBtn;
        //添加按钮
        private Button _addBtn;
        //案例单元预设体
        private Transform _itemPrefab;
        //案例单元集合
        private List<CaseItem> _caseItems;
        //当前执行的流程
        private ProcedureBase _currentProcedure;

        /// <summary>
        /// Fade-in and fade-out both take 0.2 seconds.
        /// </summary>
        protected override float showFadeTime => 0.2f;

        protected override float hideFadeTime => 0.2f;

        /// <summary>
        /// The pool is created here and not in OnOpen, so rows already cloned are kept between
        /// openings of the same form instance.
        /// </summary>
        protected override void OnInit(object userData)
        {
            _caseItems = new List<CaseItem>();
            base.OnInit(userData);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // A snapshot taken on each opening; every later action uses it, not whatever procedure
            // is current by then.
            _currentProcedure = GameEntry.ProcedureComponent.CurrentProcedure;
            OnEndEnter();
        }

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);
            TransformUtility.RecursionSetValue(root, this);
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);
            _closeBtn.onClick.AddListener(OnClickCloseBtnHandler);
            _addBtn.onClick.AddListener(OnClickAddBtnHandler);
        }

        /// <summary>
        /// RemoveAllListeners clears every handler on the two buttons, not just the ones added in
        /// AddListeners; row listeners are not touched.
        /// </summary>
        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);
            _closeBtn.onClick.RemoveAllListeners();
            _addBtn.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// 点击关闭按钮时触发
        /// </summary>
        private void OnClickCloseBtnHandler()
        {
            // When the procedure already has a case open, the form just closes. Otherwise
            // ExitModule runs first and the form closes in its callback, so closing without an
            // open case leaves the module.
            UIComponent uiComponent = GameEntry.UIComponent;
            switch(_currentProcedure)
            {
                case ProcedureController procedureController:
                    if (procedureController.IsOpened)
                    {
                        uiComponent.CloseUIFormSafely(UIFormID.ExeCasesForm);
                        return;
                    }
                    procedureController.ExitModule(() => 
                    {
                        uiComponent.CloseUIFormSafely(UIFormID.ExeCasesForm);
                    });
                    break;
                case ProcedurePreview procedurePreview:
                    if (procedurePreview.IsOpened)
                    {
                        uiComponent.CloseUIFormSafely(UIFormID.ExeCasesForm);
                        return;
                    }
                    procedurePreview.ExitModule(() =>
                    {
                        uiComponent.CloseUIFormSafely(UIFormID.ExeCasesForm);
                    });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 点击添加按钮时触发
        /// </summary>
        private void OnClickAddBtnHandler()
        {
            ImportCase();
        }

        /// <summary>
        /// 弹出结束时触发
        /// </summary>
        private void OnEndEnter()
        {
            ShowItems();
        }

        /// <summary>
        /// 显示案例单元
        /// </summary>
        private void ShowItems()
        {
            // Recycling first hides and blanks every row, so rows past the new case count stay
            // hidden.
            RecycleAllItems();
            
            List<ExecuteCaseInfo> executeCaseInfoList = GameEntry.ExecuteCaseComponent.ExecuteCaseInfoList;
            List<DesignCaseInfo> designCaseInfoList = GameEntry.DesignCaseComponent.DesignCaseInfoList;
            int count = executeCaseInfoList.Count + designCaseInfoList.Count;
            // The pool only grows. For example, 3 rows and 5 cases clones 2 more, and a later
            // refresh with 2 cases leaves 3 rows hidden. Clones are placed under the template's
            // parent, and the template itself is never in the pool.
            if (count > _caseItems.Count)
            {
                int needNum = count - _caseItems.Count;
                for (int i = 0; i < needNum; i++)
                {
                    CaseItem caseItem = GameObject.Instantiate(_itemPrefab, _itemPrefab.parent).GetComponentSafely<CaseItem>();
                    caseItem.OnInit(this);
                    _caseItems.Add(caseItem);
                }
            }
            // A row is marked when its case ID equals this value; a procedure that matches neither
            // case gets string.Empty here.
            string openedCaseID = GetOpenedCaseID(_currentProcedure);
            int num = 0;
            // num carries on from this loop into the next, which is why designed cases follow
            // run-only ones and indexing stays within the pool just sized to the total.
            foreach (var item in executeCaseInfoList)
            {
                CaseItem caseItem = _caseItems[num];
                caseItem.SetActive(true);
                bool selected = item.caseID == openedCaseID;
                caseItem.SetValue(num + 1, item, _currentProcedure, selected);
                num++;
            }
            foreach (var item in designCaseInfoList)
            {
                CaseItem caseItem = _caseItems[num];
                caseItem.SetActive(true);
                bool selected = item.caseID == openedCaseID;
                caseItem.SetValue(num + 1, item, _currentProcedure, selected);
                num++;
            }
        }

        /// <summary>
        /// 获取打开案例ID
        /// </summary>
        /// <param name="p_currentProcedure">当前执行的流程</param>
        /// <returns>案例ID</returns>
        private string GetOpenedCaseID(ProcedureBase p_currentProcedure)
        {
            switch (p_currentProcedure)
            {
                case ProcedureController procedureController:
                    // Null when ForInfo is null.
                    return procedureController.ForInfo?.caseID;
                case ProcedurePreview procedurePreview:
                    return procedurePreview.CaseID;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// 回收所有案例单元
        /// </summary>
        private void RecycleAllItems()
        {
            // Every pooled row, used or not, is blanked and deactivated.
            _caseItems.ForEach(item =>
            {
                item.OnRecycle();
                item.SetActive(false);
            });
        }

        /// <summary>
        /// 导入案例
        /// </summary>
        private void ImportCase()
        {
            LocalizationComponent localizationComponent = GameEntry.LocalizationComponent;
            string dialogTitle = localizationComponent.GetString("Other.Windows.DialogTitle.ImportCase");
            // The dialog is filtered to "json"; a null or empty path is treated as a cancel and
            // only shows a tip.
            string inputFile = FileDialogForWindows.OpenFileDialog(dialogTitle, "json");
            if (inputFile.IsNullOrEmpty())
            {
                string message = localizationComponent.GetString(MessageType.CancelImportCase);
                TipShowForm.Instance.AddTipMessage(message);
                return;
            }
            string msg = localizationComponent.GetString(MessageType.IsLoading);
            UIComponent uiComponent = GameEntry.UIComponent;
            // The loading overlay is shown before the import task starts, and EndLoading is the
            // first step of the continuation, so it is dismissed on failure as well as on success.
            uiComponent.ShowLoading(msg);
            GameEntry.ExecuteCaseComponent.ImportCaseTask(inputFile).ContinueToForeground(task => 
            {
                uiComponent.EndLoading();
                if (task.IsFaulted)
                {
                    msg = localizationComponent.GetString(MessageType.ImportCaseFail);
                    TipShowForm.Instance.AddTipMessage(msg);
                    // Logs the chosen path and the message of the task's exception; the list is
                    // not refreshed on failure.
                    Log.Error($"Import case '{inputFile}' failure, message: {task.Exception.Message}.");
                    return;
                }
                // The task's result is the imported case's name, used in the success tip;
                // ShowItems rebuilds the list so the new case appears.
                string caseName = task.Result;
                ShowItems();
                msg = localizationComponent.GetString(MessageType.ImportCaseSuccessful, caseName);
                TipShowForm.Instance.AddTipMessage(msg);
            });
        }

        /// <summary>
        /// 单元选中状态切换事件处理器
        /// </summary>
        /// <param name="item">案例单元</param>
        /// <param name="value">选中状态</param>
        private void ItemToggleHandler(CaseItem item, bool value)
        {
            // Rows outside the pool are ignored. Turning a row on clears every row and then sets
            // only the sender, which keeps selection to one row; turning a row off is not handled
            // here.
            if (_caseItems.Contains(item))
            {
                if (value)
                {
                    _caseItems.ForEach(audItem => 
                    {
                        audItem.ToggleItem(false);
                    });
                    item.ToggleItem(true);
                }
            }
        }
    }
}
