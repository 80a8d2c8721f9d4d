/*
 * A settings panel that lets the user step two check values, a speed and a collision distance,
 * through preset lists read from two data tables, and shows hover tips giving each list's range.
 * OnInit fills both tips once, OnOpen binds the current preview procedure, builds the preset
 * arrays on first use and shows the procedure's current values. The step buttons never move the
 * stored index themselves; they only send the neighbouring preset to the procedure. The shown text
 * and index change only when SetCheckSpeed or SetCheckCollide is called.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using UnityGameFramework.Runtime;

using SyriLia.Common;

namespace SolraDor
{
    public class CheckForm : FormBase
    {
        /// <summary>
        /// Tint of a tip icon while the pointer is outside it; HighlightedColor is used while
        /// hovering.
        /// </summary>
        public static readonly Color32 NormalColor = new Color32(94, 94, 94, 255);
        public static readonly Color32 HighlightedColor = new Color32(10, 214, 170, 255);

        private Button _closeBtn;
        private Button _speedSubBtn;
        private Button _speedAddBtn;
        private Text _speedTxt;
        private Image _speedTip;
        private Transform _speedMsg;
        private Button _collideSubBtn;
        private Button _collideAddBtn;
        private Text _collideTxt;
        private Image _collideTip;
        private Transform _collideMsg;
        private Toggle _showCollideTog;

        /// <summary>
        /// Preset speeds in table row order, null until the first open, then built once and kept
        /// for later openings.
        /// </summary>
        private float[] _checkSpeeds = null;
        /// <summary>
        /// Position of the shown speed in _checkSpeeds, or -1 when that value is not one of the
        /// presets.
        /// </summary>
        private int _checkSpeedIndex = 0;
        private float[] _checkCollides = null;
        private int _checkCollideIndex = 0;

        private ProcedurePreview _procedurePreview = null;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);

            var dataTableComponent = GameEntry.DataTableComponent;

            // The tip's prefab text serves as a format string, with {0} and {1} replaced by the
            // minimum and maximum.
            var text = _speedMsg.GetComponentInChildren<UnityEngine.UI.Text>();

            var msgText = text.text;

            var allDataRows = dataTableComponent.GetDataTable<DataRowCheckSpeed>().GetAllDataRows();

            // The first and last rows are taken as the range ends, so the table rows are expected
            // in ascending order.
            var minValue = string.Format("{0:F1} m/s", allDataRows.FirstOrDefault().Value);
            var maxValue = string.Format("{0:F1} m/s", allDataRows.LastOrDefault().Value);

            text.text = string.Format(msgText, minValue, maxValue);

            // The tip is widened to the measured text width plus 30 units of padding.
            var width = GameUtility.GetWidth(text, text.text) + 30f;

            _speedMsg.GetComponent<RectTransform>().SetSizeDelta(width);

            text = _collideMsg.GetComponentInChildren<UnityEngine.UI.Text>();

            msgText = text.text;

            var collideDataRows = dataTableComponent.GetDataTable<DataRowCheckCollide>().GetAllDataRows();

            minValue = string.Format("{0:F1} m", collideDataRows.FirstOrDefault().Value);
            maxValue = string.Format("{0:F1} m", collideDataRows.LastOrDefault().Value);

            text.text = string.Format(msgText, minValue, maxValue);

            width = GameUtility.GetWidth(text, text.text) + 30f;

            _collideMsg.GetComponent<RectTransform>().SetSizeDelta(width);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // A direct cast, so opening this form while another procedure is current throws
            // InvalidCastException.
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
            _speedSubBtn.onClick.AddListener(OnClickSpeedSubBtnHandler);
            _speedAddBtn.onClick.AddListener(OnClickSpeedAddBtnHandler);
            _speedTip.AddEventTriggerHandler(UnityEngine.EventSystems.EventTriggerType.PointerEnter, OnPointerEnterSpeedTipHandler);
            _speedTip.AddEventTriggerHandler(UnityEngine.EventSystems.EventTriggerType.PointerExit, OnPointerExitSpeedTipHandler);
            _collideSubBtn.onClick.AddListener(OnClickCollideSubBtnHandler);
            _collideAddBtn.onClick.AddListener(OnClickCollideAddBtnHandler);
            _collideTip.AddEventTriggerHandler(UnityEngine.EventSystems.EventTriggerType.PointerEnter, OnPointerEnterCollideTipHandler);
            _collideTip.AddEventTriggerHandler(UnityEngine.EventSystems.EventTriggerType.PointerExit, OnPointerExitCollideTipHandler);
            _showCollideTog.onValueChanged.AddListener(OnValueChangedShowCollideTogHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            _closeBtn.onClick.RemoveAllListeners();
            _speedSubBtn.onClick.RemoveAllListeners();
            _speedAddBtn.onClick.RemoveAllListeners();
            // Clears the hover handlers for both PointerEnter and PointerExit.
            _speedTip.RemoveAllEventTriggerHandlers();
            _collideSubBtn.onClick.RemoveAllListeners();
            _collideAddBtn.onClick.RemoveAllListeners();
            _collideTip.RemoveAllEventTriggerHandlers();
            _showCollideTog.onValueChanged.RemoveAllListeners();
        }

        public void SetCheckSpeed(float checkSpeed)
        {
            // Exact float match against the presets, so a value that is not in the table gives -1.
            _checkSpeedIndex = Array.IndexOf(_checkSpeeds, checkSpeed);
            _speedTxt.text = string.Format("{0:F1}m/s", checkSpeed);
        }

        public void SetCheckCollide(float checkCollide)
        {
            _checkCollideIndex = Array.IndexOf(_checkCollides, checkCollide);
            _collideTxt.text = string.Format("{0:F1}m", checkCollide);
        }

        public void SetShowRange(bool value)
        {
            // Set without notify, so pushing the state in from the procedure does not fire the
            // toggle listener and call back into the procedure.
            _showCollideTog.SetIsOnWithoutNotify(value);
        }

        private void OnClickCloseBtnHandler()
        {
            // Once the form has closed, the procedure's reference to it is cleared.
            GameEntry.UIComponent.CloseUIFormSafely(UIFormID.CheckForm, (CloseUIFormSyncTaskInfo taskInfo) =>
            {
                _procedurePreview.CheckForm = null;
            });
        }

        private void OnClickSpeedSubBtnHandler()
        {
            // With index 0 this gives -1 and nothing happens. With index -1 (value not a preset)
            // it gives -2, so the minus button does nothing.
            var index = _checkSpeedIndex - 1;

            if (index < 0)
            {
                return;
            }
            _procedurePreview.SetCheckSpeedValue(_checkSpeeds[index]);
        }

        private void OnClickSpeedAddBtnHandler()
        {
            // With 5 presets and index 4, this gives 5 and the click is ignored. With index -1, it
            // gives 0, so the plus button jumps to the first preset.
            var index = _checkSpeedIndex + 1;

            if (index >= _checkSpeeds.Length)
            {
                return;
            }
            _procedurePreview.SetCheckSpeedValue(_checkSpeeds[index]);
        }

        private void OnPointerEnterSpeedTipHandler(UnityEngine.EventSystems.BaseEventData eventData)
        {
            // Hovering highlights the icon and shows the range message; leaving reverses both.
            _speedTip.color = HighlightedColor;
            _speedMsg.SetActive(true);
        }

        private void OnPointerExitSpeedTipHandler(UnityEngine.EventSystems.BaseEventData eventData)
        {
            _speedTip.color = NormalColor;
            _speedMsg.SetActive(false);
        }

        private void OnClickCollideSubBtnHandler()
        {
            // Same bounds rule as the speed buttons: stepping stops at either end of
            // _checkCollides.
            var index = _checkCollideIndex - 1;

            if (index < 0)
            {
                return;
            }
            _procedurePreview.SetCheckCollideValue(_checkCollides[index]);
        }

        private void OnClickCollideAddBtnHandler()
        {
            var index = _checkCollideIndex + 1;

            if (index >= _checkCollides.Length)
            {
                return;
            }
            _procedurePreview.SetCheckCollideValue(_checkCollides[index]);
        }

        private void OnPointerEnterCollideTipHandler(UnityEngine.EventSystems.BaseEventData eventData)
        {
            _collideTip.color = HighlightedColor;
            _collideMsg.SetActive(true);
        }

        private void OnPointerExitCollideTipHandler(UnityEngine.EventSystems.BaseEventData eventData)
        {
            _collideTip.color = NormalColor;
            _collideMsg.SetActive(false);
        }

        private void OnValueChangedShowCollideTogHandler(bool value)
        {
            // Forwards only user changes; SetShowRange above updates the toggle silently.
            _procedurePreview.SetShowRange(value);
        }

        private void OnEndEnter()
        {
            // The tables are read only on the first open of this instance, so later openings reuse
            // the same arrays.
            if (_checkSpeeds == null)
            {
                InitCheckSpeeds();
            }

            if (_checkCollides == null)
            {
                InitCheckCollides();
            }
            // Must follow array creation, because the index lookup in SetCheckSpeed searches
            // _checkSpeeds.
            SetCheckSpeed(_procedurePreview.SpeedCheckValue);
            SetCheckCollide(_procedurePreview.CollideCheckValue);
            SetShowRange(_procedurePreview.ShowRange);
        }

        private void InitCheckSpeeds()
        {
            var allDataRows = GameEntry.DataTableComponent.GetDataTable<DataRowCheckSpeed>().GetAllDataRows();
            // One entry per row, copied in row order, so index order matches the table and the
            // tip's range ends.
            _checkSpeeds = new float[allDataRows.Length];
            for (var i = 0; i < allDataRows.Length; ++i)
            {
                _checkSpeeds[i] = allDataRows[i].Value;
            }
        }

        private void InitCheckCollides()
        {
            var allDataRows = GameEntry.DataTableComponent.GetDataTable<DataRowCheckCollide>().GetAllDataRows();
            _checkCollides = new float[allDataRows.Length];
            for (var i = 0; i < allDataRows.Length; ++i)
            {
                _checkCollides[i] = allDataRows[i].Value;
            }
        }
    }
}
