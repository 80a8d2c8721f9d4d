/*
 * Drives playback of the current ProcedurePreview from a slider, play and pause buttons, speed
 * step buttons and a loop toggle. The UI handlers only forward requests to the preview. The
 * preview then calls OnTimeUpdate, OnPlayOrPause, SetTimeScale and SetLoop to update the display.
 * OnEndEnter builds the initial state from the preview each time the form opens. A separate strip
 * draws a list of periods as coloured bars. Bar width and position are scaled to the show's
 * EndTime, and the bars are pooled across calls.
 */
using System;
using System.Collections.Generic;
using GameFramework.Event;
using SyriLia.Common;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SolraDor
{
    public class TimeForm : FormBase
    {
        /// <summary>
        /// Format for the speed label: 1.5 shows as "1.5X" and 2 as "2.0X".
        /// </summary>
        public const string TIME_SCALE_FORMAT = "0.0";

        /// <summary>
        /// Smallest bar width on the period strip, so a one-second period in a long show stays
        /// visible.
        /// </summary>
        public const float MinWidth = 2f;

        private Slider _timeSlider;
        private Text _timeTxt;
        private Button _playBtn;
        private Button _pauseBtn;
        private Button _timeScaleSubBtn;
        private Button _timeScaleAddBtn;
        private Text _timeScaleTxt;
        private Toggle _loopTog;

        private Transform _tempTimeline;
        private Text _tempTitle;
        private Transform _tempTime;
        private Image _keyItem;
        private Text _tempTimeTxt;

        private readonly List<GameObject> _keyItems = new List<GameObject>();

        /// <summary>
        /// Speed steps from the DataRowTimeScale table, in row order. They are loaded on the first
        /// open and kept when the form reopens.
        /// </summary>
        private float[] _timeScales;

        /// <summary>
        /// Position of the current speed in _timeScales. Only SetTimeScale sets it, and it is -1
        /// when the speed is not in the table.
        /// </summary>
        private int _timeScaleIndex;
        /// <summary>
        /// Last colour slot used on the strip. ShowKeys resets it to 0.
        /// </summary>
        private int _colorIndex = -1;

        private string _tempTitleFormat;
        private ProcedurePreview _procedurePreview;

        public static readonly Color[] Colors = new[]
        {
            Color.white,
            Color.blue,
            Color.cyan,
            Color.green,
            Color.grey,
            Color.yellow,
            Color.magenta,
            Color.red,
        };

        #region FromBase
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);

            // The label's authored text is kept as a format string. The two timeline methods pass
            // it to string.Format with the check label and the drone number.
            _tempTitleFormat = _tempTitle.text;
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // The cast throws unless the running procedure is a ProcedurePreview.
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

            _timeSlider.onValueChanged.AddListener(OnValueChangedTimeSliderHandler);
            _playBtn.onClick.AddListener(OnClickPlayBtnHandler);
            _pauseBtn.onClick.AddListener(OnClickPauseBtnHandler);
            _timeScaleSubBtn.onClick.AddListener(OnClickTimeScaleSubBtnHandler);
            _timeScaleAddBtn.onClick.AddListener(OnClickTimeScaleAddBtnHandler);
            _loopTog.onValueChanged.AddListener(OnValueChangedLoopTogHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            _timeSlider.onValueChanged.RemoveAllListeners();
            _playBtn.onClick.RemoveAllListeners();
            _pauseBtn.onClick.RemoveAllListeners();
            _timeScaleSubBtn.onClick.RemoveAllListeners();
            _timeScaleAddBtn.onClick.RemoveAllListeners();
        }
        #endregion

        #region UI事件
        private void OnValueChangedTimeSliderHandler(float value)
        {
            var time = Mathf.RoundToInt(value);
            _procedurePreview.SetCurTime(time);
        }

        private void OnClickPlayBtnHandler()
        {
            _procedurePreview.SetPlayOrPause(true);
        }

        private void OnClickPauseBtnHandler()
        {
            _procedurePreview.SetPlayOrPause(false);
        }

        private void OnClickTimeScaleSubBtnHandler()
        {
            // Both step buttons read _timeScaleIndex but never change it. The index and the label
            // move only when the preview calls SetTimeScale back. At the first step the press is
            // ignored.
            var subIndex = _timeScaleIndex - 1;
            if (subIndex < 0)
            {
                return;
            }

            _procedurePreview.SetTimeScale(_timeScales[subIndex]);
        }

        private void OnClickTimeScaleAddBtnHandler()
        {
            // Example with a table of [0.5, 1, 2] at speed 1: the index is 1, so this requests 2.
            // At speed 2 the press is ignored. When the current speed is not in the table, the
            // index is -1 and this requests the first entry.
            var addIndex = _timeScaleIndex + 1;
            if (addIndex >= _timeScales.Length)
            {
                return;
            }

            _procedurePreview.SetTimeScale(_timeScales[addIndex]);
        }

        private void OnValueChangedLoopTogHandler(bool value)
        {
            _procedurePreview.SetLoop(value);
        }

        #endregion

        #region Preview事件

        public void OnTimeUpdate()
        {
            var curTimeScale = _procedurePreview.CurTime;
            var endTimeScale = _procedurePreview.EndTime;

            _timeTxt.text = $"{curTimeScale}/{endTimeScale}";
            // Set without notify, so the slider does not send the time back through SetCurTime.
            _timeSlider.SetValueWithoutNotify(curTimeScale);
        }

        public void OnPlayOrPause(bool isPlay)
        {
            _playBtn.SetActive(!isPlay);
            _pauseBtn.SetActive(isPlay);
        }

        public void SetTimeScale(float timeScale)
        {
            _timeScaleTxt.text = timeScale.ToString(TIME_SCALE_FORMAT) + "X";
            // Uses an exact float match, so a speed missing from the table gives -1.
            _timeScaleIndex = Array.IndexOf(_timeScales, timeScale);
        }

        public void SetLoop(bool isLoop)
        {
            _loopTog.SetIsOnWithoutNotify(isLoop);
        }

        public void SetTempTimeActive(bool value)
        {
            _tempTimeline.SetActive(value);
        }

        public void ShowSpeedTimeline(string speedCheckStr, int identity, List<Tuple<int, int>> timeLines)
        {
            _tempTimeline.SetActive(true);
            _tempTimeTxt.text = _procedurePreview.EndTime.ToString();
            _tempTitle.text = string.Format(_tempTitleFormat, speedCheckStr, identity);
            ShowKeys(timeLines);
        }

        public void ShowCollideTimeline(string collideCheckStr, int? identity,
            List<Tuple<int, int>> timeLines)
        {
            _tempTimeline.SetActive(true);
            _tempTimeTxt.text = _procedurePreview.EndTime.ToString();
            // A null identity, as sent for the whole-show collision list, is formatted as an empty
            // string in the title.
            _tempTitle.text = string.Format(_tempTitleFormat, collideCheckStr, identity);
            ShowKeys(timeLines);
        }
        #endregion

        private void OnEndEnter()
        {
            // The table is read only once per form instance, because _timeScales persists across
            // reopens.
            if (_timeScales == null)
            {
                InitTimeScales();
            }

            var curTime = _procedurePreview.CurTime;
            var endTime = _procedurePreview.EndTime;
            var isPlay = _procedurePreview.IsPlay;
            var timeScale = _procedurePreview.TimeScale;

            _timeSlider.minValue = 0;
            // The slider covers 0 to EndTime in whole seconds and starts at the current time. The
            // period strip stays hidden until a check asks for it.
            _timeSlider.maxValue = endTime;
            _timeSlider.wholeNumbers = true;
            _timeSlider.SetValueWithoutNotify(curTime);
            _timeTxt.text = $"{curTime}/{endTime}";

            _playBtn.SetActive(!isPlay);
            _pauseBtn.SetActive(isPlay);
            SetTimeScale(timeScale);
            _loopTog.SetIsOnWithoutNotify(_procedurePreview.IsLoop);
            _tempTimeline.SetActive(false);
        }

        private void InitTimeScales()
        {
            var timeScaleArr = GameEntry.DataTableComponent.GetDataTable<DataRowTimeScale>().GetAllDataRows();
            _timeScales = new float[timeScaleArr.Length];

            for (int i = 0; i < timeScaleArr.Length; i++)
            {
                _timeScales[i] = timeScaleArr[i].Value;
            }
        }

        private void ShowKeys(IReadOnlyList<Tuple<int, int>> times)
        {
            // Reset here because GetColorIndex increments first, so the first bar gets Colors[1].
            _colorIndex = 0;
            // Every pooled bar is hidden first, so a null or shorter list leaves no old bars
            // showing.
            _keyItems.ForEach(keyItem =>    
            {
                keyItem.SetActive(false);
            });

            if (times == null)
            {
                return;
            }

            var timesCount = times.Count;
            // The pool only grows. Spare bars stay hidden for later calls.
            if (timesCount > _keyItems.Count)
            {
                var addCount = timesCount - _keyItems.Count;
                for (int i = 0; i < addCount; i++)
                {
                    _keyItems.Add(SpawnItem());
                }
            }

            for (int i = 0; i < timesCount; i++)
            {
                _keyItems[i].SetActive(true);
                (int startTime, int endTime) = times[i];
                Show(_keyItems[i], startTime, endTime);
            }
        }

        /// <summary>
        /// After a reset the calls return 1 through 7, then wrap to 0 (white) on the eighth call,
        /// then 1 again.
        /// </summary>
        private int GetColorIndex()
        {
            _colorIndex++;
            if (_colorIndex < Colors.Length)
            {
                return _colorIndex;
            }

            return _colorIndex = 0;
        }

        private GameObject SpawnItem()
        {
            // Copies the template bar under the strip. The copy stays hidden until ShowKeys
            // activates it.
            var keyItem = Instantiate(_keyItem, _tempTime).gameObject;
            keyItem.SetActive(false);
            return keyItem;
        }

        private void Show(GameObject keyItem, int startTime, int endTime)
        {
            var endTimeScale = _procedurePreview.EndTime;
            // Both ends of a period are inclusive, hence the +1. Example: strip width 800, EndTime
            // 400, period 10..19. That gives 2 units per second, width 20 and x = 10/400*800 = 20.
            // A one-second period would be 2 wide, which is exactly MinWidth.
            var duration = (endTime - startTime) + 1;
            var clipWidth =  _tempTime.GetComponent<RectTransform>().sizeDelta.x / endTimeScale; 
            // 限制最小宽度
            clipWidth = Math.Max(MinWidth, clipWidth * duration);
            
            var rect = keyItem.GetComponent<RectTransform>();
            var backSize = _tempTime.GetComponent<RectTransform>().sizeDelta;
            rect.sizeDelta = new Vector2(clipWidth, rect.sizeDelta.y);
            // The x offset is the start time's share of the show multiplied by the strip width.
            rect.anchoredPosition = new Vector2(startTime * 1f / endTimeScale * backSize.x, 0);
            keyItem.GetComponent<Image>().color = Colors[GetColorIndex()];
        }
    }
}
