/*
 * Lists one DroneInfoItem row for each entry of the preview's ForData and keeps the rows in sync
 * with the preview. When the case ID changes, the title and toggle are reset and the row pool
 * grows to the entry count. Every open then refreshes the visible rows with the data, the speed
 * limit and the collision timelines. Later the preview pushes time updates, a new speed limit or
 * new collision data, and only active rows receive them. The close button closes the form and
 * clears the preview's reference to it. The collide button shows the whole-show collision periods
 * through the preview.
 */
using System;
using System.Collections.Generic;
using GameFramework.Event;
using GameFramework.UI;
using SyriLia.Common;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SolraDor
{
    public class DroneInfoForm : FormBase
    {
        private Text _titleTxt;
        private Toggle _showNumTog;
        private Text _item5Txt;
        private Text _item6Txt;
        private Button _closeBtn;
        private Button _collideBtn;

        private Transform _droneInfoPrefab;

        /// <summary>
        /// The authored texts of the title and the two check labels are captured in OnInit. The
        /// title is used as a format string, and the labels are passed to rows and timelines.
        /// </summary>
        private string _titleFormat;
        private List<DroneInfoItem> _droneInfoItems;
        /// <summary>
        /// Case whose rows are currently built. It is cleared on recycle, so the next open
        /// rebuilds.
        /// </summary>
        private string _caseID;
        private string _speedCheckStr;
        private string _collideCheckStr;
        private CollideCheckData _collideCheckData;
        private ProcedurePreview _procedurePreview;

        protected override float showFadeTime => 0.2f;

        protected override float hideFadeTime => 0.2f;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);

            _titleFormat = _titleTxt.text;
            _droneInfoItems = new List<DroneInfoItem>();
            _speedCheckStr = _item5Txt.text;
            _collideCheckStr = _item6Txt.text;
        }
        
        protected override void OnRecycle()
        {
            base.OnRecycle();

            _caseID = string.Empty;
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            _procedurePreview = (ProcedurePreview)GameEntry.ProcedureComponent.CurrentProcedure;

            OnEndEnter();
        }
        
        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);

            root.RecursionSetValue(this);
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);

            _closeBtn.onClick.AddListener(OnClickCloseBtnHandler);
            _showNumTog.onValueChanged.AddListener(OnValueChangedShowNumTogHandler);
            _collideBtn.onClick.AddListener(OnClickCollideBtnHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            _closeBtn.onClick.RemoveAllListeners();
            _showNumTog.onValueChanged.RemoveAllListeners();
        }

        public void SetShowNum(bool value)
        {
            _showNumTog.SetIsOnWithoutNotify(value);
        }

        public void SetCheckSpeedValue(float checkSpeedValue)
        {
            _droneInfoItems.ForEach(item =>
            {
                item.SetSpeedCheckValue(checkSpeedValue);
            });
        }

        public void SetCollideCheckData(CollideCheckData collideCheckData)
        {
            _collideCheckData = collideCheckData;
            // A drone with no entry gets null, which hides its collision tip and button.
            foreach (var tempItem in _droneInfoItems.Where(tempItem => tempItem.IsActive()))
            {
                collideCheckData.CollideTimelineDic.TryGetValue(tempItem.Index, out var collideTimeline);
                tempItem.SetCollideTimeline(collideTimeline);
            }
        }

        public void OnTimeUpdate()
        {
            foreach (var tempItem in _droneInfoItems.Where(tempItem => tempItem.IsActive()))
            {
                tempItem.OnTimeUpdate(_procedurePreview.CurTime);
            }
        }

        private void OnClickCloseBtnHandler()
        {
            GameEntry.UIComponent.CloseUIFormSafely(UIFormID.DroneInfoForm, (closeInfo) =>
            {
                // The preview's reference is cleared only once the close has completed.
                _procedurePreview.DroneInfoForm = null;
            });
        }

        private void OnValueChangedShowNumTogHandler(bool value)
        {
            _procedurePreview.SetShowNum(value);
        }

        private void OnClickCollideBtnHandler()
        {
            if (_collideCheckData.Timeline == null)
            {
                return;
            }

            // Passing null as the identity leaves the drone number empty in the timeline title.
            _procedurePreview.ShowCollideTimeline(_collideCheckStr, null, _collideCheckData.Timeline.Times);
        }
        
        private void OnEndEnter()
        {
            var forData = _procedurePreview.ForData;
            // With no data, every pooled row is hidden and nothing else is refreshed.
            if (forData == null)
            {
                _droneInfoItems.ForEach(item =>
                {
                    item.SetActive(false);
                });
                return;
            }

            var caseID = _procedurePreview.CaseID;
            // The title, toggle and row pool are reset only for a new case. Reopening for the same
            // case keeps the rows and just refreshes them below.
            if (_caseID != caseID)
            {
                _caseID = caseID;
                _titleTxt.text = string.Format(_titleFormat, GameEntry.PreviewDroneComponent.DroneCount);
                _showNumTog.SetIsOnWithoutNotify(_procedurePreview.ShowNum);
                    
                var modelCount = forData.ForItemDic.Count;
                _droneInfoItems.ForEach(item =>
                {
                    item.SetActive(false);
                });
                // The pool only grows. New rows are cloned from the template under its own parent
                // and start hidden.
                if (modelCount > _droneInfoItems.Count)
                {
                    var addCount = modelCount - _droneInfoItems.Count;
                    for (int i = 0; i < addCount; i++)
                    {
                        var droneInfoItem = Instantiate(_droneInfoPrefab, _droneInfoPrefab.parent).GetComponentSafely<DroneInfoItem>();
                        droneInfoItem.SetActive(false);
                        _droneInfoItems.Add(droneInfoItem);
                    }
                }
            }
            
            // Fetched on every open, so collision results are current even when the case is
            // unchanged.
            _collideCheckData = _procedurePreview.GetCheckData();

            int tempIndex = 0;
            // Rows are numbered from 1 in the enumeration order of ForItemDic.Values. A row's
            // Index, which is its identity minus 1, is its key into CollideTimelineDic.
            foreach (var (forTaskCmdData, forDevCmdData) in forData.ForItemDic.Values)
            {
                var droneInfoItem = _droneInfoItems[tempIndex];
                // The row is activated before Init, because SetTime does nothing on an inactive
                // row. Init must also run before the two setters below, which read the preview
                // that Init stores.
                droneInfoItem.SetActive(true);
                var identity = tempIndex + 1;
                droneInfoItem.Init(identity, forTaskCmdData, forDevCmdData, _speedCheckStr, _collideCheckStr, _procedurePreview);
                droneInfoItem.SetSpeedCheckValue(_procedurePreview.SpeedCheckValue);
                _collideCheckData.CollideTimelineDic.TryGetValue(droneInfoItem.Index, out var collideTimeline);
                droneInfoItem.SetCollideTimeline(collideTimeline);
                tempIndex++;
            }
        }
    }
}
