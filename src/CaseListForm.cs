/*
 * Lists the saved design cases as pooled, numbered rows and lets the user open, delete or import a
 * case, or start a new one. ReloadItems reads DesignCaseComponent.DesignCaseInfoList and reuses
 * CaseItem rows, creating more only when the list has grown; rows beyond the list stay hidden.
 * Each row keeps its case ID and name and opens that case on a left press. It deletes the case
 * through ProcedureDesign and then asks the UIController to reload the rows. The row for the case
 * loaded in the procedure has greyed text.
 */
using SolraDor.Design;
using SyriLia.Common;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SolraDor
{
    public class CaseListForm : FormBase
    {
        /// <summary>
        /// One row of the list. Its controls are bound once in Awake, and its case data is set
        /// again on every OnInit because rows are reused for different cases.
        /// </summary>
        public sealed class CaseItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
        {
            //常规时背景颜色
            private readonly static Color32 ITEM_NORMAL_COLOR = new Color32(239, 239, 239, 255);
            //高亮时背景颜色
            private readonly static Color32 ITEM_HOVER_COLOR = new Color32(83, 83, 83, 83);
            //常规文本颜色
            private readonly static Color32 TXT_NORMAL_COLOR = new Color32(99, 99, 99, 255);
            //不可用文本颜色
            private readonly static Color32 TXT_DISABLE_COLOR = new Color32(159, 159, 159, 255);

            //背景图片
            private UnityEngine.UI.Image _colorImg;
            //Case名称文本
            private UnityEngine.UI.Text _nameTxt;
            //Case上次修改时间文本
            private UnityEngine.UI.Text _lastTimeTxt;
            //删除按钮
            private UnityEngine.UI.Button _delBtn;

            //设计模块流程
            private ProcedureDesign _procedureDesign;
            //设计界面控制
            private UIController _uiController;

            /// <summary>
            /// CaseID
            /// </summary>
            private string _caseID;
            /// <summary>
            /// Case名称
            /// </summary>
            private string _caseName;

            private void Awake()
            {
                // _delBtn has no other assignment in this class, so this call has to fill it
                // before the listener is added. Awake runs once per row, so the listener is added
                // once even though the row is reused.
                TransformUtility.RecursionSetValue(transform, this);

                _delBtn.onClick.AddListener(OnClickDelBtnHandler);
            }

            public void OnInit(ProcedureDesign procedureDesign, UIController uiController, int number, DesignCaseInfo designCaseInfo, bool enable)
            {
                _procedureDesign = procedureDesign;
                _uiController = uiController;

                // Places the row in the parent in list order, so row number 1 comes first.
                transform.SetSiblingIndex(number - 1);

                _nameTxt.text = $"{number}.{designCaseInfo.caseName}";
                // GameUtility.GetString turns lastTimeTicks into display text.
                _lastTimeTxt.text = GameUtility.GetString(designCaseInfo.lastTimeTicks);

                // enable changes only the text colour; the pointer handlers and the delete button
                // stay active on a greyed row.
                SetEnable(enable);
                SetColor(ITEM_NORMAL_COLOR);

                // Stored for the click handlers, which act on whichever case the row was last
                // initialised with.
                _caseID = designCaseInfo.caseID;
                _caseName = designCaseInfo.caseName;
            }

            private void OnClickDelBtnHandler()
            {
                // Deletion goes through the procedure. On completion the UIController reloads the
                // whole list instead of this row hiding itself.
                _procedureDesign.DeleteCase(_caseID, _caseName, () =>
                {
                    _uiController.ReloadDesignCaseItems();
                });
            }

            private void SetColor(Color color)
            {
                _colorImg.color = color;
            }

            private void SetEnable(bool enable)
            {
                Color32 color = enable ? TXT_NORMAL_COLOR : TXT_DISABLE_COLOR;

                _nameTxt.color = color;
                _lastTimeTxt.color = color;
            }

            public void OnPointerEnter(PointerEventData eventData)
            {
                SetColor(ITEM_HOVER_COLOR);
            }

            public void OnPointerExit(PointerEventData eventData)
            {
                SetColor(ITEM_NORMAL_COLOR);
            }

            public void OnPointerDown(PointerEventData eventData)
            {
                // Only the left button opens the case; other buttons are ignored. The list closes
                // in the completion callback.
                switch (eventData.button)
                {
                    case PointerEventData.InputButton.Left:
                        _procedureDesign.OpenCase(_caseID, () =>
                        {
                            _uiController.CloseCaseListForm();
                        });
                        break;
                }
            }
        }

        //导入Case按钮
        private UnityEngine.UI.Button _importCaseBtn;
        //新建Case按钮
        private UnityEngine.UI.Button _newCaseBtn;
        //退出按钮
        private UnityEngine.UI.Button _closeBtn;

        //Case项Prefab
        private Transform _itemPrefab;

        //设计模块流程
        private ProcedureDesign _procedureDesign;
        //设计界面控制
        private UIController _uiController;

        /// <summary>
        /// Source of the case list, read again on every reload.
        /// </summary>
        private DesignCaseComponent _designCaseComponent;
        /// <summary>
        /// Case项
        /// </summary>
        private List<CaseItem> _caseItems;

        protected override float showFadeTime => 0.2f;

        protected override float hideFadeTime => 0.2f;

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            var procedure = GameEntry.ProcedureComponent.CurrentProcedure as ProcedureDesign;
            OnOpenForm(procedure);
        }

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);

            TransformUtility.RecursionSetValue(root, this);
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);

            _importCaseBtn.onClick.AddListener(OnClickImportCaseBtnHandler);
            _newCaseBtn.onClick.AddListener(OnClickNewCaseBtnHandler);
            _closeBtn.onClick.AddListener(OnClickCloseBtnHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            _importCaseBtn.onClick.RemoveAllListeners();
            _newCaseBtn.onClick.RemoveAllListeners();
            _closeBtn.onClick.RemoveAllListeners();
        }

        private void OnOpenForm(ProcedureDesign procedureDesign)
        {
            _procedureDesign = procedureDesign;
            _uiController = procedureDesign.UIController;

            // The pool is created on the first open and kept afterwards, so rows made earlier are
            // reused.
            if (_caseItems == null)
            {
                _caseItems = new List<CaseItem>();
            }

            _designCaseComponent = GameEntry.DesignCaseComponent;

            ReloadItems();
        }

        private void OnClickImportCaseBtnHandler()
        {
            // ReloadItems is passed as the completion callback, so the rows are rebuilt once the
            // import finishes.
            _procedureDesign.ImportCase(ReloadItems);
        }

        private void OnClickNewCaseBtnHandler()
        {
            // Closes this list before opening NewCaseForm with no user data.
            _uiController.CloseCaseListForm();
            _uiController.OpenNewCaseForm(null);
        }

        private void OnClickCloseBtnHandler()
        {
            // Same choice as in the new-case form: resume a loaded case, or exit the module and
            // close afterwards.
            if (_procedureDesign.IsLoadedCase)
            {
                //返回之前显示的界面
                _procedureDesign.Resume();
                _uiController.CloseCaseListForm();
            }
            else
            {
                _procedureDesign.ExitModule(() =>
                {
                    _uiController.CloseCaseListForm();
                });
            }
        }

        public void ReloadItems()
        {
            List<DesignCaseInfo> designCaseInfos = _designCaseComponent.DesignCaseInfoList;
            //当前Case的ID
            string curCaseID = _procedureDesign.CaseID;

            // Every pooled row is hidden first, so rows left over from a longer list do not stay
            // visible.
            _caseItems.ForEach(caseItem =>
            {
                caseItem.SetActive(false);
            });

            // The pool only grows. With 3 rows and 5 cases, 2 rows are added. With 5 rows and 3
            // cases, nothing is added or removed, and rows 4 and 5 stay hidden.
            if (designCaseInfos.Count > _caseItems.Count)
            {
                int count = designCaseInfos.Count - _caseItems.Count;

                for (int i = 0; i < count; i++)
                {
                    //添加策略项
                    CaseItem caseItem = Instantiate(_itemPrefab, _itemPrefab.parent).GetComponentSafely<CaseItem>();
                    _caseItems.Add(caseItem);
                }
            }

            int index = 0;
            foreach (var caseInfo in designCaseInfos)
            {
                var caseItem = _caseItems[index];
                caseItem.SetActive(true);
                // Rows are numbered from 1. A row is enabled unless its case ID equals the
                // procedure's CaseID.
                caseItem.OnInit(_procedureDesign, _uiController, index + 1, caseInfo, curCaseID != caseInfo.caseID);

                index++;
            }
        }
    }
}
