/*
 * Shows the current case's imported source audio and its clipped audio in two tabbed lists of
 * pooled items, and lets the user import more audio. Both lists are rebuilt on open: source audio
 * comes from DesignCaseComponent and clips from the procedure's AudioController. In each list, the
 * item whose audio ID equals the bound audio's ID is shown switched on. Items report toggles back
 * through ItemToggleHandler, which keeps at most one item switched on per list. Closing with no
 * audio bound resets the procedure's operation to None.
 */
using SolraDor.Design;
using SyriLia.Common;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SolraDor
{
    public class AudioListForm : FormBase
    {
        //关闭按钮
        private UnityEngine.UI.Button _closeBtn;

        //原音框选项卡Toggle
        private UnityEngine.UI.Toggle _orgTog;
        //片段选项卡Toggle
        private UnityEngine.UI.Toggle _clipTog;
        //原音框添加按钮
        private UnityEngine.UI.Button _addBtn;

        //原音框选项卡显示视图
        private Transform _orgAudioView;
        //片段选项卡显示视图
        private Transform _clipAudioView;

        //原音框项预制体
        private Transform _orgItemPrefab;
        //片段项预制体
        private Transform _clipItemPrefab;

        /// <summary>
        /// One item pool per list. Each pool only grows and is reused across refreshes and
        /// reopenings.
        /// </summary>
        private List<AudioListViewItem.OrgAudioItem> _orgAudioItems;
        private List<AudioListViewItem.ClipAudioItem> _clipAudioItems;

        //设计模块流程
        private ProcedureDesign _procedureDesign;
        //设计模块界面控制
        private UIController _uiController;
        //设计模块音源控制
        private AudioController _audioController;

        private DesignCaseComponent _designCaseComponent;

        protected override float showFadeTime => 0.2f;

        protected override float hideFadeTime => 0.2f;

        protected override void OnInit(object userData)
        {
            // OnInit runs once per form instance, so the pools are created here rather than on
            // each open.
            _orgAudioItems = new List<AudioListViewItem.OrgAudioItem>();
            _clipAudioItems = new List<AudioListViewItem.ClipAudioItem>();

            base.OnInit(userData);
        }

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

            _closeBtn.onClick.AddListener(OnClickCloseBtnHandler);
            _orgTog.onValueChanged.AddListener(OnValueChangedOrgTogHandler);
            _clipTog.onValueChanged.AddListener(OnValueChangedClipTogHandler);
            _addBtn.onClick.AddListener(OnClickAddBtnHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            _closeBtn.onClick.RemoveAllListeners();
            _orgTog.onValueChanged.RemoveAllListeners();
            _clipTog.onValueChanged.RemoveAllListeners();
            _addBtn.onClick.RemoveAllListeners();
        }

        private void OnOpenForm(ProcedureDesign procedureDesign)
        {
            _procedureDesign = procedureDesign;
            _uiController = procedureDesign.UIController;
            _audioController = procedureDesign.AudioController;
            _designCaseComponent = GameEntry.DesignCaseComponent;

            RefreshOrgAudioItems();
            RefreshClipAudioItems();
        }

        private void OnClickCloseBtnHandler()
        {
            _uiController.CloseAudioListForm();

            // If an audio is bound, the current operation is left as it was; otherwise it is reset
            // to None.
            if (_audioController.BindAudio == null)
            {
                _procedureDesign.SetOperation(Operation.None);
            }
        }

        private void OnValueChangedOrgTogHandler(bool value)
        {
            // Each tab's toggle shows or hides only its own view; the other view changes only
            // through its own toggle's event.
            _orgAudioView.SetActive(value);
        }

        private void OnValueChangedClipTogHandler(bool value)
        {
            _clipAudioView.SetActive(value);
        }

        private void OnClickAddBtnHandler()
        {
            _audioController.ImportAudio((success) =>
            {
                if (success)
                {
                    // Setting isOn raises onValueChanged, which shows the source view; only the
                    // source list is refreshed afterwards.
                    _orgTog.isOn = true;
                    RefreshOrgAudioItems();
                }
            });
        }

        /// <summary>
        /// 刷新原音框项
        /// </summary>
        public void RefreshOrgAudioItems()
        {
            _orgAudioItems.ForEach(item =>
            {
                item.SetActive(false);
            });

            List<Audio> orgAudioList = _designCaseComponent.GetOrgAudioList();

            // With no list, every item stays hidden by the loop above.
            if (orgAudioList == null) return;

            if (orgAudioList.Count > _orgAudioItems.Count)
            {
                int count = orgAudioList.Count - _orgAudioItems.Count;

                for (int i = 0; i < count; i++)
                {
                    //添加原音框项
                    var item = Instantiate(_orgItemPrefab, _orgItemPrefab.parent).GetComponentSafely<AudioListViewItem.OrgAudioItem>();
                    // Init is called only when an item is created; reused items keep the procedure
                    // and form they were given then.
                    item.Init(_procedureDesign, this);
                    _orgAudioItems.Add(item);
                }
            }

            // This is null when nothing is bound, so no item with a non-null ID is shown as on.
            string bindAudioID = _audioController.BindAudio?.audioID;

            int index = 0;
            foreach (var audio in orgAudioList)
            {
                var orgAudioItem = _orgAudioItems[index];
                orgAudioItem.SetActive(true);

                bool isOn = audio.audioID == bindAudioID;
                // Numbers start at 1 and follow the order of the list.
                orgAudioItem.SetValue(index + 1, audio, isOn);

                index++;
            }
        }

        /// <summary>
        /// 刷新片段项
        /// </summary>
        public void RefreshClipAudioItems()
        {
            _clipAudioItems.ForEach(item =>
            {
                item.SetActive(false);
            });

            List<Audio> clipAudioList = _audioController.ClipAudioList;

            // As with source audio, a null clip list leaves every clip item hidden.
            if (clipAudioList == null) return;

            if (clipAudioList.Count > _clipAudioItems.Count)
            {
                int count = clipAudioList.Count - _clipAudioItems.Count;

                for (int i = 0; i < count; i++)
                {
                    //添加片段项
                    var item = Instantiate(_clipItemPrefab, _clipItemPrefab.parent).GetComponentSafely<AudioListViewItem.ClipAudioItem>();
                    item.Init(_procedureDesign, this);
                    _clipAudioItems.Add(item);
                }
            }

            // Clip items use the same bound-audio match as source items, so a bound clip shows as
            // on in this list.
            string bindAudioID = _audioController.BindAudio?.audioID;

            int index = 0;
            foreach (var audio in clipAudioList)
            {
                var clipAudioItem = _clipAudioItems[index];
                clipAudioItem.SetActive(true);

                bool isOn = audio.audioID == bindAudioID;
                clipAudioItem.SetValue(index + 1, audio, isOn);

                index++;
            }
        }

        /// <summary>
        /// 项开关回调
        /// </summary>
        /// <param name="item"></param>
        /// <param name="value"></param>
        public void ItemToggleHandler(AudioListViewItem.BaseAudioItem item, bool value)
        {
            // Contains compares the base-type argument with each pooled item, so the item is
            // matched to the list it was created for. An item in neither list is ignored.
            if (_orgAudioItems.Contains(item))
            {
                // Switching an item on clears every item in the same list, then turns the sender
                // back on, giving one selection per list. Switching off changes nothing else, and
                // the other list is never touched.
                if (value)
                {
                    _orgAudioItems.ForEach(audItem =>
                    {
                        audItem.ToggleItem(false);
                    });

                    item.ToggleItem(true);
                }
            }
            else if (_clipAudioItems.Contains(item))
            {
                if (value)
                {
                    _clipAudioItems.ForEach(audItem =>
                    {
                        audItem.ToggleItem(false);
                    });

                    item.ToggleItem(true);
                }
            }
        }
    }
}
