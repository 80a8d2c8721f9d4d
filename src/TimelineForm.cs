/*
 * Timeline panel for the design procedure: a full-length slider and a start-to-end sub-slider for
 * the current time, minute, second and tenth fields for the start and end bounds, and an audio
 * area for the bound track with a position slider, play and pause, and volume. User edits flow one
 * way into ProcedureDesign or AudioController. Display updates come back through the public
 * Reload, Set and To...View methods, which write to the controls without notify so they don't echo
 * back as new edits. Times are integers in tenths of a second, as the min * 600 + sec * 10 + ssec
 * arithmetic shows.
 */
using SolraDor.Design;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SolraDor
{
    public class TimelineForm : FormBase
    {
        private Slider _timeSlider;
        private Text _timeTxt;
        /// <summary>
        /// Each of the start and end bounds is split across three fields: minutes, seconds and
        /// tenths, with a separator text between seconds and tenths.
        /// </summary>
        private InputField _startMinInput;
        private InputField _startSecInput;
        private Text _startSepSign;
        private InputField _startSSecInput;
        private Slider _childTimeSlider;
        private InputField _endMinInput;
        private InputField _endSecInput;
        private Text _endSepSign;
        private InputField _endSSecInput;
        private Text _childTimeTxt;
        private Text _curTimeTxt;

        private Button _audioModeBtn;
        private Button _desModeBtn;
        private Button _audioBtn;
        private Text _nameTxt;
        private Transform _noName;
        private Transform _audioTime;
        private Slider _audioTimeSlider;
        private Text _audioTimeTxt;
        private Button _playBtn;
        private Button _pauseBtn;
        private Slider _volumeSlider;
        private Text _volumeTxt;

        private ProcedureDesign _procedureDesign;

        private UIController _uiController;
        private AudioController _audioController;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The separator from GameUtility.NumberDecimalSeparator is placed between the seconds
            // and tenths fields of both bounds.
            var sepSign = GameUtility.NumberDecimalSeparator;
            _startSepSign.text = sepSign;
            _endSepSign.text = sepSign;
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The cast throws InvalidCastException if the active procedure is not a
            // ProcedureDesign.
            var procedureDesign = (ProcedureDesign) GameEntry.ProcedureComponent.CurrentProcedure;
            OnOpenForm(procedureDesign);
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
            _startMinInput.onEndEdit.AddListener(OnEndEditStartMinInputHandler);
            _startSecInput.onEndEdit.AddListener(OnEndEditStartSecInputHandler);
            _startSSecInput.onEndEdit.AddListener(OnEndEditStartSSecInputHandler);
            _childTimeSlider.onValueChanged.AddListener(OnValueChangedChildTimeSliderHandler);
            _endMinInput.onEndEdit.AddListener(OnEndEditEndMinInputHandler);
            _endSecInput.onEndEdit.AddListener(OnEndEditEndSecInputHandler);
            _endSSecInput.onEndEdit.AddListener(OnEndEditEndSSecInputHandler);

            _audioModeBtn.onClick.AddListener(OnClickAudioModeBtnHandler);
            _desModeBtn.onClick.AddListener(OnClickDesModeBtnHandler);
            _audioBtn.onClick.AddListener(OnClickAudioBtnHandler);
            _playBtn.onClick.AddListener(OnClickPlayBtnHandler);
            _pauseBtn.onClick.AddListener(OnClickPauseBtnHandler);
            _volumeSlider.onValueChanged.AddListener(OnValueChangedVolumeSliderHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);
            _timeSlider.onValueChanged.RemoveAllListeners();
            _startMinInput.onEndEdit.RemoveAllListeners();
            _startSecInput.onEndEdit.RemoveAllListeners();
            _startSSecInput.onEndEdit.RemoveAllListeners();
            _childTimeSlider.onValueChanged.RemoveAllListeners();
            _endMinInput.onEndEdit.RemoveAllListeners();
            _endSecInput.onEndEdit.RemoveAllListeners();
            _endSSecInput.onEndEdit.RemoveAllListeners();

            _audioModeBtn.onClick.RemoveAllListeners();
            _desModeBtn.onClick.RemoveAllListeners();
            _audioBtn.onClick.RemoveAllListeners();
            _playBtn.onClick.RemoveAllListeners();
            _pauseBtn.onClick.RemoveAllListeners();
            _volumeSlider.onValueChanged.RemoveAllListeners();
        }

        private void OnOpenForm(ProcedureDesign procedureDesign)
        {
            _procedureDesign = procedureDesign;
            _uiController = procedureDesign.UIController;
            _audioController = procedureDesign.AudioController;
            var curTime = procedureDesign.CurTime;
            var totalTime = procedureDesign.TotalTime;

            var startTime = procedureDesign.StartTime;
            var endTime = procedureDesign.EndTime;
            // Fills the sliders and inputs from the procedure's times, then sets the audio name
            // from whichever track is bound.
            ReloadTimeline(curTime, totalTime, startTime, endTime);
            var audioInfo = _audioController.BindAudio;
            InitAudio(audioInfo);
        }

        private void InitAudio(Audio audioInfo)
        {
            // With no bound audio the placeholder is shown and the name text is left as it was.
            if (audioInfo == null)
            {
                _noName.SetActive(true);
                return;
            }

            _noName.SetActive(false);
            _nameTxt.text = audioInfo.name;
        }

        private void SetStartTimeInput(int startTime)
        {
            // The first tuple element is discarded. Minutes and seconds are zero-padded to two
            // digits and the tenth to one, all written without notify.
            var (_, min, sec, ssec) = GameUtility.GetStdTimeTuple(startTime);
            _startMinInput.SetTextWithoutNotify(min.ToString("00"));
            _startSecInput.SetTextWithoutNotify(sec.ToString("00"));
            _startSSecInput.SetTextWithoutNotify(ssec.ToString("0"));
        }

        private void SetEndTimeInput(int endTime)
        {
            var (_, min, sec, ssec) = GameUtility.GetStdTimeTuple(endTime);
            _endMinInput.SetTextWithoutNotify(min.ToString("00"));
            _endSecInput.SetTextWithoutNotify(sec.ToString("00"));
            _endSSecInput.SetTextWithoutNotify(ssec.ToString("0"));
        }

        private void OnValueChangedTimeSliderHandler(float value)
        {
            // The slider is first put back to the procedure's stored time, so its shown position
            // follows the procedure state rather than the drag. The dragged value, truncated to
            // int, is then passed on.
            var curTime = _procedureDesign.CurTime;
            _timeSlider.SetValueWithoutNotify(curTime);
            _procedureDesign.SetCurTime((int) value, true);
        }

        private void OnEndEditStartMinInputHandler(string value)
        {
            // An unparsable minute entry is ignored entirely. Otherwise minutes of 60 or more
            // become 0, and the other two fields are read as currently shown. Example: 1, 23 and 4
            // give 1*600 + 23*10 + 4 = 834 tenths.
            if (!GameUtility.TryToIntWithCur(value, out var min)) return;
            if (min >= 60) min = 0;
            GameUtility.TryToIntWithCur(_startSecInput.text, out var sec);
            GameUtility.TryToIntWithCur(_startSSecInput.text, out var ssec);
            var startTime = min * 600 + sec * 10 + ssec;
            _procedureDesign.SetStartTime(startTime);
        }

        private void OnEndEditStartSecInputHandler(string value)
        {
            if (!GameUtility.TryToIntWithCur(value, out var sec)) return;
            // Same recomposition as the minute handler, with seconds of 60 or more reset to 0. For
            // example, 75 seconds with 1 min and 4 tenths gives 604.
            if (sec >= 60) sec = 0;
            GameUtility.TryToIntWithCur(_startMinInput.text, out var min);
            GameUtility.TryToIntWithCur(_startSSecInput.text, out var ssec);
            var startTime = min * 600 + sec * 10 + ssec;
            _procedureDesign.SetStartTime(startTime);
        }

        private void OnEndEditStartSSecInputHandler(string value)
        {
            if (!GameUtility.TryToIntWithCur(value, out var ssec)) return;
            // The tenth field has a single digit, so 10 or more resets to 0.
            if (ssec >= 10) ssec = 0;
            GameUtility.TryToIntWithCur(_startMinInput.text, out var min);
            GameUtility.TryToIntWithCur(_startSecInput.text, out var sec);
            var startTime = min * 600 + sec * 10 + ssec;
            _procedureDesign.SetStartTime(startTime);
        }

        private void OnValueChangedChildTimeSliderHandler(float value)
        {
            // Sub-slider values lie between the start and end times, and the cast drops any
            // fraction, so 834.7 becomes 834.
            var curTime = (int) value;
            _procedureDesign.SetCurTime(curTime, true);
        }

        /// <summary>
        /// The end-time handlers mirror the start-time ones field for field. They differ only in
        /// which inputs they read and in calling SetEndTime.
        /// </summary>
        private void OnEndEditEndMinInputHandler(string value)
        {
            if (!GameUtility.TryToIntWithCur(value, out var min)) return;
            if (min >= 60) min = 0;
            GameUtility.TryToIntWithCur(_endSecInput.text, out var sec);
            GameUtility.TryToIntWithCur(_endSSecInput.text, out var ssec);
            var endTime = min * 600 + sec * 10 + ssec;
            _procedureDesign.SetEndTime(endTime);
        }

        private void OnEndEditEndSecInputHandler(string value)
        {
            if (!GameUtility.TryToIntWithCur(value, out var sec)) return;
            if (sec >= 60) sec = 0;
            GameUtility.TryToIntWithCur(_endMinInput.text, out var min);
            GameUtility.TryToIntWithCur(_endSSecInput.text, out var ssec);
            var endTime = min * 600 + sec * 10 + ssec;
            _procedureDesign.SetEndTime(endTime);
        }

        private void OnEndEditEndSSecInputHandler(string value)
        {
            if (!GameUtility.TryToIntWithCur(value, out var ssec)) return;
            if (ssec >= 10) ssec = 0;
            GameUtility.TryToIntWithCur(_endMinInput.text, out var min);
            GameUtility.TryToIntWithCur(_endSecInput.text, out var sec);
            var endTime = min * 600 + sec * 10 + ssec;
            _procedureDesign.SetEndTime(endTime);
        }

        /// <summary>
        /// These two buttons only change the procedure's operation. The visible swap between them
        /// is done by ToAudioView and ToDesignView.
        /// </summary>
        private void OnClickAudioModeBtnHandler() => _procedureDesign.SetOperation(Operation.AudioEdit);

        private void OnClickDesModeBtnHandler() => _procedureDesign.SetOperation(Operation.None);

        private void OnClickAudioBtnHandler() => _uiController.OpenAudioListForm();

        /// <summary>
        /// This listener is attached in ReloadAudioTimeline rather than in AddListeners. FloorToInt
        /// turns 12.9 into 12 before it becomes the current time.
        /// </summary>
        private void OnValueChangedAudioTimeSliderHandler(float value)
        {
            var curTime = Mathf.FloorToInt(value);
            _procedureDesign.SetCurTime(curTime, true);
        }

        /// <summary>
        /// Play and pause only ask the audio controller. The buttons themselves are swapped by
        /// SetAudioPlayOrPause, not here.
        /// </summary>
        private void OnClickPlayBtnHandler()
        {
            _audioController.SetAudioPlayOrPause(true);
        }

        public void OnClickPauseBtnHandler()
        {
            _audioController.SetAudioPlayOrPause(false);
        }

        /// <summary>
        /// Passes the slider value unchanged. SetVolume multiplies the same value by 100 for its
        /// percent label.
        /// </summary>
        private void OnValueChangedVolumeSliderHandler(float value)
        {
            _audioController.SetAudioVolume(value);
        }

        public void ReloadTimeline(int curTime, int totalTime, int startTime, int endTime)
        {
            // Listeners come off before min and max change, because uGUI clamps the value when the
            // range changes and raises onValueChanged, which would feed a clamped time back into
            // SetCurTime. Only this one handler is added back afterwards.
            _timeSlider.onValueChanged.RemoveAllListeners();
            _timeSlider.minValue = 0;
            _timeSlider.maxValue = totalTime;
            _timeSlider.SetValueWithoutNotify(curTime);
            _timeSlider.onValueChanged.AddListener(OnValueChangedTimeSliderHandler);
            _timeTxt.text = GameUtility.GetStdTimeStr(curTime) + "/" + GameUtility.GetStdTimeStr(totalTime);
            _curTimeTxt.text = string.Format("{0:F1}s", curTime.ToUnityTime());

            SetStartTimeInput(startTime);
            // The sub-slider covers just the start-to-end window, so its scale differs from the
            // main slider's 0-to-total range.
            _childTimeSlider.onValueChanged.RemoveAllListeners();
            _childTimeSlider.minValue = startTime;
            _childTimeSlider.maxValue = endTime;
            _childTimeSlider.SetValueWithoutNotify(curTime);
            _childTimeSlider.onValueChanged.AddListener(OnValueChangedChildTimeSliderHandler);
            SetEndTimeInput(endTime);
            _childTimeTxt.text = GameUtility.GetStdTimeStr(curTime) + "/" + GameUtility.GetStdTimeStr(endTime);
        }

        public void ReloadAudioTimeline(int audioTime)
        {
            _audioTimeSlider.onValueChanged.RemoveAllListeners();
            // Uses whole numbers only, resets the position to 0 and shows the play button, so
            // every reload begins the track display at its start in the paused look.
            _audioTimeSlider.wholeNumbers = true;
            _audioTimeSlider.maxValue = audioTime;
            _audioTimeSlider.SetValueWithoutNotify(0);
            _audioTimeSlider.onValueChanged.AddListener(OnValueChangedAudioTimeSliderHandler);
            _audioTimeTxt.text = GameUtility.GetStdTimeStr(0) + "|" + GameUtility.GetStdTimeStr(audioTime);
            _playBtn.SetActive(true);
            _pauseBtn.SetActive(false);
        }

        public void ToDesignView()
        {
            _audioModeBtn.SetActive(true);
            _desModeBtn.SetActive(false);
            _audioBtn.SetActive(false);
            _audioTime.SetActive(false);
        }

        public void ToAudioView()
        {
            _audioModeBtn.SetActive(false);
            _desModeBtn.SetActive(true);
            _audioBtn.SetActive(true);

            var audioInfo = _audioController.BindAudio;
            if (audioInfo != null)
            {
                _noName.SetActive(false);
                _nameTxt.text = audioInfo.name;
                _audioTime.SetActive(true);
                // The track length goes through GetStdTime, the same conversion SetAudioTime
                // applies, so the slider range and the clamp use one unit.
                var std_audioTime = GameUtility.GetStdTime(audioInfo.time);
                ReloadAudioTimeline(std_audioTime);
                SetVolume(audioInfo.volume);
            }
            else
            {
                _noName.SetActive(true);
                _audioTime.SetActive(false);
            }
        }

        public void SetAudioTime(int time)
        {
            // Requires a bound track, since BindAudio.time is read without a null check. Positions
            // past the end clamp to it: a total of 1200 and a time of 1350 show 1200.
            int totalAudioTime = GameUtility.GetStdTime(_audioController.BindAudio.time);
            time = Mathf.Min(time, totalAudioTime);
            _audioTimeTxt.text = GameUtility.GetStdTimeStr(time) + "|" + GameUtility.GetStdTimeStr(totalAudioTime);
            _audioTimeSlider.SetValueWithoutNotify(time);
        }

        public void SetVolume(float volume)
        {
            _volumeSlider.SetValueWithoutNotify(volume);
            // Floors the percentage, so 0.755 shows 75%. The slider is written without notify,
            // which keeps this from calling SetAudioVolume again.
            var value = Mathf.FloorToInt(volume * 100);
            _volumeTxt.text = $"{value}%";
        }

        public void SetAudioPlayOrPause(bool isPlay)
        {
            // Exactly one button is visible: pause while playing, play otherwise.
            _playBtn.SetActive(!isPlay);
            _pauseBtn.SetActive(isPlay);
        }
    }
}
