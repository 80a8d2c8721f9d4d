/*
 * Drives a trim panel whose inputs are forwarded to the shared AudioController, while the public
 * setters near the end redraw the panel from the values passed to them. Times are integers in
 * tenths of a second, as the minute, second and tenth fields show. They map linearly onto the
 * waveform width captured in OnInit, so a pointer x becomes floor(x / width * TotalCutTime).
 * Handle drags, slider drags and typed values follow one pattern: live updates go to the
 * controller unflagged, and one closing call passing true covers the finished gesture. In keep
 * mode two outer masks hide what is cut; in drop mode one middle mask covers the dropped span.
 */
using DG.Tweening;
using SolraDor.Design;
using SolraDor.ViewHandler;
using SyriLia.Common;
using SyriLia.UnityTasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SolraDor
{
    /// <summary>
    /// A form for cutting audio clips.
    /// </summary>
    public class CutAudioForm : FormBase
    {
        /// <summary>
        /// Handle gap, in the timeline's local units, below which FoldOrUnfoldTimeTxt pushes the
        /// two time labels out to ±30 (UNFOLD) instead of leaving them at ±3.5 (FOLD) beside their
        /// handles.
        /// </summary>
        private const float HANDLER_DISTANCE = 50;
        private const float HANDLER_FOLD_LEFT_X = -3.5f;
        private const float HANDLER_FOLD_RIGHT_X = 3.5f;
        private const float HANDLER_UNFOLD_LEFT_X = -30;
        private const float HANDLER_UNFOLD_RIGHT_X = 30;

        /// <summary>
        /// Tint of a fade button's background while that fade is on; NORMAL_COLOR is used while it
        /// is off.
        /// </summary>
        private static readonly Color32 SELECTED_COLOR = new Color32(47, 82, 218, 255);
        private static readonly Color32 NORMAL_COLOR = new Color32(255, 255, 255, 255);

        private Button _closeBtn;
        private Toggle _cutTog;
        private Toggle _volumeTog;

        private InputField _nameInput;
        private RectTransform _asterisk;

        private Text _totalTimeTxt;
        private Button _undoBtn;
        private Button _redoBtn;
        private Button _resetBtn;
        private Button _playBtn;
        private Button _pauseBtn;
        private Button _saveBtn;

        private Transform _cutMenu;
        private Transform _fadeIn;
        private Image _fadeInBg;
        private Transform _fadeInTip;
        private Transform _unfadeInOption;
        private Transform _fadeInOption;
        private Text _fadeInTxt;
        private Slider _fadeInSlider;

        private Transform _fadeOut;
        private Image _fadeOutBg;
        private Transform _fadeOutTip;
        private Transform _unfadeOutOption;
        private Transform _fadeOutOption;
        private Text _fadeOutTxt;
        private Slider _fadeOutSlider;

        private Button _selectBtn;
        private Transform _selectIn;
        private Transform _selectOut;
        private InputField _startMinInput;
        private InputField _startSecInput;
        private Text _startSepSign;
        private InputField _startSSecInput;
        private Button _startAddBtn;
        private Button _startSubBtn;
        private InputField _endMinInput;
        private InputField _endSecInput;
        private Text _endSepSign;
        private InputField _endSSecInput;
        private Button _endAddBtn;
        private Button _endSubBtn;
        private Text _timeTxt;

        private Transform _volumeMenu;
        private Slider _volumeSlider;
        private Text _volumeTxt;

        private RectTransform _texPanel;
        private RawImage _audioRawImg;
        private RectTransform _leftMask;
        private RectTransform _rightMask;
        private RectTransform _midMask;
        private RectTransform _leftInMove;
        private RectTransform _rightInMove;
        private RectTransform _leftOutMove;
        private RectTransform _rightOutMove;
        private Text _leftInTimeTxt;
        private Text _rightInTimeTxt;
        private Text _leftOutTimeTxt;
        private Text _rightOutTimeTxt;
        /// <summary>
        /// _curHandle marks the playback position; _realHandle follows the pointer and is shown
        /// only between the waveform's enter and exit events.
        /// </summary>
        private RectTransform _curHandle;
        private RectTransform _realHandle;
        private Text _curTimeTxt;
        private Text _realTimeTxt;

        /// <summary>
        /// Exposes the raw image that spans the whole timeline; its width at init becomes
        /// _totalLen.
        /// </summary>
        public RawImage AudioRawImg
        {
            get { return _audioRawImg; }
        }

        /// <summary>
        /// Width of the waveform image, read once in OnInit. Every time-to-x and x-to-time
        /// conversion uses it, so later resizing of the image is not reflected.
        /// </summary>
        private float _totalLen;

        /// <summary>
        /// Format templates taken from the fade labels' initial text; SetFadeInTime and
        /// SetFadeOutTime fill their {0} with the time in seconds to one decimal.
        /// </summary>
        private string _fadeInStr;
        private string _fadeOutStr;
        /// <summary>
        /// Seconds per fade-slider unit: slider values are fade times divided by this, and are
        /// multiplied by it on the way back.
        /// </summary>
        private float _stepFadeTime;
        /// <summary>
        /// Width of the name field, used to cap how far right the unsaved-changes asterisk may sit.
        /// </summary>
        private float _nameInputWidth;

        private AudioController _audioController;
        private DesignAudioComponent _designAudioComponent;

        /// <summary>
        /// Start and end times captured when a handle drag begins, so the drag's end can replay the
        /// whole change as one flagged call.
        /// </summary>
        private int _preStartTime;
        private int _preEndTime;
        /// <summary>
        /// True while the pointer is over one of the fade-in (or fade-out) options; the delayed
        /// hide of the matching tip checks it and leaves the tip open.
        /// </summary>
        private bool _pointEnterFadeInOpt;
        private bool _pointEnterFadeOutOpt;

        /// <summary>
        /// Show and hide fades of the form both last 0.2 seconds.
        /// </summary>
        protected override float showFadeTime
        {
            get { return 0.2f; }
        }

        protected override float hideFadeTime
        {
            get { return 0.2f; }
        }

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);

            string decimalSeparator = GameUtility.NumberDecimalSeparator;
            // The separator label between the seconds and tenths fields follows
            // GameUtility.NumberDecimalSeparator, so the typed time reads like a local decimal
            // number.
            _startSepSign.text = decimalSeparator;
            _endSepSign.text = decimalSeparator;

            _totalLen = _audioRawImg.GetComponent<RectTransform>().sizeDelta.x;
            _fadeInStr = _fadeInTxt.text;
            _fadeOutStr = _fadeOutTxt.text;

            ConstantComponent constantComponent = GameEntry.ConstantComponent;
            _stepFadeTime = constantComponent.AudioStepFadeTime;
            // Slider bounds are the configured fade limits expressed in steps: with a step of 0.5
            // s and limits of 0.5 s and 3 s, both sliders run from 1 to 6.
            float minFadeTime = constantComponent.AudioMinFadeTime / _stepFadeTime;
            float maxFadeTime = constantComponent.AudioMaxFadeTime / _stepFadeTime;
            _fadeInSlider.minValue = minFadeTime;
            _fadeInSlider.maxValue = maxFadeTime;
            _fadeOutSlider.minValue = minFadeTime;
            _fadeOutSlider.maxValue = maxFadeTime;

            // The keep-mode and drop-mode handles on each side share callbacks, since either pair
            // edits the same start or end time; SetIsCutIn keeps only one pair active.
            MoveHandler lmh = _leftInMove.GetComponentSafely<MoveHandler>();
            lmh.OnChangedHandler += OnLeftMoveChanged;
            lmh.OnBeforeDragHandler += OnLeftMoveBefore;
            lmh.OnEndDragHandler += OnLeftMoveEnd;

            MoveHandler rmh = _rightInMove.GetComponentSafely<MoveHandler>();
            rmh.OnChangedHandler += OnRightMoveChanged;
            rmh.OnBeforeDragHandler += OnRightMoveBefore;
            rmh.OnEndDragHandler += OnRightMoveEnd;

            MoveHandler lomh = _leftOutMove.GetComponentSafely<MoveHandler>();
            lomh.OnChangedHandler += OnLeftMoveChanged;
            lomh.OnBeforeDragHandler += OnLeftMoveBefore;
            lomh.OnEndDragHandler += OnLeftMoveEnd;

            MoveHandler romh = _rightOutMove.GetComponentSafely<MoveHandler>();
            romh.OnChangedHandler += OnRightMoveChanged;
            romh.OnBeforeDragHandler += OnRightMoveBefore;
            romh.OnEndDragHandler += OnRightMoveEnd;

            // The waveform's own handler drives the hover marker and click-to-seek, independent of
            // the handles.
            AudioHandler ah = _audioRawImg.GetComponentSafely<AudioHandler>();
            ah.OnChangedHandler += OnChangedAudioHandler;
            ah.OnEnterHandler += OnEnterAudioHandler;
            ah.OnExitHandler += OnExitAudioHandler;
            ah.OnDownHandler += OnDownAudioHandler;
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // The form expects the design procedure to be current when it opens; with any other
            // procedure this cast throws InvalidCastException.
            ProcedureDesign designProcedure = (ProcedureDesign)GameEntry.ProcedureComponent.CurrentProcedure;
            OnOpenForm(designProcedure);
        }

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);

            // No field of this form is assigned anywhere else in the class, so the width read on
            // the next line, and every other field use, relies on this call having run first.
            TransformUtility.RecursionSetValue(root, this);
            _nameInputWidth = _nameInput.GetComponent<RectTransform>().sizeDelta.x;
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);

            _closeBtn.onClick.AddListener(OnClickCloseBtnHandler);
            _cutTog.onValueChanged.AddListener(OnValueChangedCutTogHandler);
            _volumeTog.onValueChanged.AddListener(OnValueChangedVolumeTogHandler);
            _nameInput.onEndEdit.AddListener(OnEndEditNameInputHandler);
            _undoBtn.onClick.AddListener(OnClickUndoBtnHandler);
            _redoBtn.onClick.AddListener(OnClickRedoBtnHandler);
            _resetBtn.onClick.AddListener(OnClickResetBtnHandler);
            _playBtn.onClick.AddListener(OnClickPlayBtnHandler);
            _pauseBtn.onClick.AddListener(OnClickPauseBtnHandler);
            _saveBtn.onClick.AddListener(OnClickSaveBtnHandler);

            // Fade buttons use EventTrigger pointer events rather than onClick: enter shows the
            // tip, exit hides it after a delay, and pointer down toggles the fade.
            _fadeIn.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterFadeInHandler);
            _fadeIn.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitFadeInHandler);
            _fadeIn.AddEventTriggerHandler(EventTriggerType.PointerDown, OnPointerDownFadeInHandler);

            // Both the on and off option share one pair of handlers, because only one of them is
            // visible at a time and both should hold the tip open.
            _unfadeInOption.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterFadeInOptHandler);
            _unfadeInOption.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitFadeInOptHandler);

            _fadeInOption.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterFadeInOptHandler);
            _fadeInOption.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitFadeInOptHandler);

            _fadeInSlider.onValueChanged.AddListener(OnValueChangedFadeInSliderHandler);
            // InitializePotentialDrag fires before the slider's value moves, so it captures the
            // starting value; EndDrag then replays the change as one flagged call.
            _fadeInSlider.AddEventTriggerHandler(EventTriggerType.InitializePotentialDrag, OnInitializePotentialDragFadeInSliderHandler);
            _fadeInSlider.AddEventTriggerHandler(EventTriggerType.EndDrag, OnEndDragFadeInSliderHandler);

            _fadeOut.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterFadeOutHandler);
            _fadeOut.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitFadeOutHandler);
            _fadeOut.AddEventTriggerHandler(EventTriggerType.PointerDown, OnPointerDownFadeOutHandler);

            _unfadeOutOption.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterFadeOutOptHandler);
            _unfadeOutOption.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitFadeOutOptHandler);

            _fadeOutOption.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterFadeOutOptHandler);
            _fadeOutOption.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitFadeOutOptHandler);

            _fadeOutSlider.onValueChanged.AddListener(OnValueChangedFadeOutSliderHandler);
            _fadeOutSlider.AddEventTriggerHandler(EventTriggerType.InitializePotentialDrag, OnInitializePotentialDragFadeOutSliderHandler);
            _fadeOutSlider.AddEventTriggerHandler(EventTriggerType.EndDrag, OnEndDragFadeOutSliderHandler);

            _selectBtn.onClick.AddListener(OnClickSelectBtnHandler);
            // Time fields react on onEndEdit, so a typed value is applied once editing ends, not
            // on each keystroke.
            _startMinInput.onEndEdit.AddListener(OnEndEditStartMinInputHandler);
            _startSecInput.onEndEdit.AddListener(OnEndEditStartSecInputHandler);
            _startSSecInput.onEndEdit.AddListener(OnEndEditStartSSecInputHandler);
            _startAddBtn.onClick.AddListener(OnClickStartAddBtnHandler);
            _startSubBtn.onClick.AddListener(OnClickStartSubBtnHandler);
            _endMinInput.onEndEdit.AddListener(OnEndEditEndMinInputHandler);
            _endSecInput.onEndEdit.AddListener(OnEndEditEndSecInputHandler);
            _endSSecInput.onEndEdit.AddListener(OnEndEditEndSSecInputHandler);
            _endAddBtn.onClick.AddListener(OnClickEndAddBtnHandler);
            _endSubBtn.onClick.AddListener(OnClickEndSubBtnHandler);

            _volumeSlider.onValueChanged.AddListener(OnValueChangedVolumeSliderHandler);
            _volumeSlider.AddEventTriggerHandler(EventTriggerType.InitializePotentialDrag, OnInitializePotentialDragVolumeSliderHandler);
            _volumeSlider.AddEventTriggerHandler(EventTriggerType.EndDrag, OnEndDragVolumeSliderHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            _closeBtn.onClick.RemoveAllListeners();
            _cutTog.onValueChanged.RemoveAllListeners();
            _volumeTog.onValueChanged.RemoveAllListeners();
            _nameInput.onEndEdit.RemoveAllListeners();
            _undoBtn.onClick.RemoveAllListeners();
            _redoBtn.onClick.RemoveAllListeners();
            _resetBtn.onClick.RemoveAllListeners();
            _playBtn.onClick.RemoveAllListeners();
            _pauseBtn.onClick.RemoveAllListeners();
            _saveBtn.onClick.RemoveAllListeners();

            _selectBtn.onClick.RemoveAllListeners();
            _startMinInput.onEndEdit.RemoveAllListeners();
            _startSecInput.onEndEdit.RemoveAllListeners();
            _startSSecInput.onEndEdit.RemoveAllListeners();
            _startAddBtn.onClick.RemoveAllListeners();
            _startSubBtn.onClick.RemoveAllListeners();
            _endMinInput.onEndEdit.RemoveAllListeners();
            _endSecInput.onEndEdit.RemoveAllListeners();
            _endSSecInput.onEndEdit.RemoveAllListeners();
            _endAddBtn.onClick.RemoveAllListeners();
            _endSubBtn.onClick.RemoveAllListeners();

            _volumeSlider.onValueChanged.RemoveAllListeners();
        }

        private void OnOpenForm(ProcedureDesign procedureDesign)
        {
            // Keeps the controller and audio component for the life of the open form; every later
            // handler reads through these two references.
            _audioController = procedureDesign.AudioController;
            _designAudioComponent = GameEntry.DesignAudioComponent;
            ReloadView();
        }

        public void ReloadView()
        {
            // Everything shown is rebuilt from the controller, so this also serves to refresh the
            // panel after outside changes to the clip.
            Audio clip = _audioController.CutAudio;
            int totalTime = _audioController.TotalCutTime;
            bool isIn = _audioController.IsCutIn;
            bool isPlaying = _designAudioComponent.CutIsPlaying;
            AudioFade audioFade = _audioController.AudioFade;

            // Setting isOn through the property raises onValueChanged when the value changes, so
            // the cut menu is shown through OnValueChangedCutTogHandler.
            _cutTog.isOn = true;
            SetAudioName(clip.name);
            _asterisk.SetActive(false);
            _totalTimeTxt.text = GameUtility.GetStdTimeStr(totalTime);
            // A fresh load starts with undo, redo, reset and save disabled and no asterisk; later
            // state arrives through OnUndoRedoChanged and SetIsDirty.
            _undoBtn.interactable = false;
            _redoBtn.interactable = false;
            _resetBtn.interactable = false;
            _playBtn.SetActive(!isPlaying);
            _pauseBtn.SetActive(isPlaying);
            _saveBtn.interactable = false;
            SetFadeIn(audioFade.IsFadeIn);
            SetFadeInTime(audioFade.FadeInTime);
            SetFadeOut(audioFade.IsFadeOut);
            SetFadeOutTime(audioFade.FadeOutTime);
            SetIsCutIn(isIn);
            // SetTime chooses handles from the controller's IsCutIn, so it places the pair that
            // SetIsCutIn has just made active.
            SetTime(_audioController.StartCutTime, _audioController.EndCutTime, totalTime);
            SetVolume(clip.volume);
            SetCurCutTime(_audioController.CurCutTime);
            // Runs after SetTime because it measures the handle positions SetTime has just placed.
            FoldOrUnfoldTimeTxt(isIn);
            ResetCutTime();

            // Pending tip hides from a previous session may still fire, so both flags are cleared
            // and both tips hidden here.
            _pointEnterFadeInOpt = false;
            _fadeInTip.SetActive(false);
            _pointEnterFadeOutOpt = false;
            _fadeOutTip.SetActive(false);
        }

        private void SetTime(int startTime, int endTime, int totalTime)
        {
            SetStartTimeInput(startTime);
            SetEndTimeInput(endTime);
            // Times become x offsets clamped to 0.._totalLen: with a 400-wide timeline and a total
            // of 600, start 150 gives x = 100 and end 450 gives x = 300.
            float leftX = startTime * 1f / totalTime * _totalLen;
            leftX = Mathf.Clamp(leftX, 0, _totalLen);
            float rightX = endTime * 1f / totalTime * _totalLen;
            rightX = Mathf.Clamp(rightX, 0, _totalLen);
            if (_audioController.IsCutIn)
            {
                SetLeftIn(leftX, startTime);
                SetRightIn(rightX, endTime);
            }
            else
            {
                SetOut(leftX, rightX, startTime, endTime);
            }
        }

        private void SetStartTimeInput(int startTime)
        {
            // Minutes and seconds are shown as two digits and tenths as one, without firing
            // onEndEdit, so filling the fields never loops into the edit handlers; 653 shows as
            // 01, 05 and 3.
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

        private void SetLeftIn(float leftX, int startTime)
        {
            // In keep mode the left mask covers the dropped lead-in from the left edge, so its
            // width equals the handle's x.
            _leftMask.SetSizeDelta(x: leftX);
            _leftInMove.SetAnchoredPosition(x: leftX);
            _leftInTimeTxt.text = GameUtility.GetStdTimeStr(startTime);
        }

        private void SetRightIn(float rightX, int endTime)
        {
            // The right handle is anchored from the right edge: with _totalLen 400 and rightX 300,
            // the mask is 100 wide and the handle sits at -100.
            _rightMask.SetSizeDelta(x: _totalLen - rightX);
            _rightInMove.SetAnchoredPosition(x: rightX - _totalLen);
            _rightInTimeTxt.text = GameUtility.GetStdTimeStr(endTime);
        }

        private void SetOut(float leftX, float rightX, int startTime, int endTime)
        {
            // The middle mask covers the dropped span and is positioned from the panel's center:
            // with _totalLen 400, leftX 0 and rightX 100, it is 100 wide at -150, spanning 0..100
            // from the left edge.
            var width = rightX - leftX;
            _midMask.SetSizeDelta(x: width);
            _midMask.SetAnchoredPosition(x: (leftX + rightX - _totalLen) * 0.5f);
            _leftOutMove.SetAnchoredPosition(x: leftX);
            _leftOutTimeTxt.text = GameUtility.GetStdTimeStr(startTime);
            _rightOutMove.SetAnchoredPosition(x: rightX - _totalLen);
            _rightOutTimeTxt.text = GameUtility.GetStdTimeStr(endTime);
        }

        private void FoldOrUnfoldTimeTxt(bool isIn)
        {
            if (isIn)
            {
                // Handles closer than HANDLER_DISTANCE would overlap their labels, so the labels
                // move further out; farther apart they sit close to their handles.
                if (Mathf.Abs(_leftInMove.localPosition.x - _rightInMove.localPosition.x) < HANDLER_DISTANCE)
                {
                    _leftInTimeTxt.GetComponentSafely<RectTransform>().SetLocalPosition(x: HANDLER_UNFOLD_LEFT_X);
                    _rightInTimeTxt.GetComponentSafely<RectTransform>().SetLocalPosition(x: HANDLER_UNFOLD_RIGHT_X);
                }
                else
                {
                    _leftInTimeTxt.GetComponentSafely<RectTransform>().SetLocalPosition(x: HANDLER_FOLD_LEFT_X);
                    _rightInTimeTxt.GetComponentSafely<RectTransform>().SetLocalPosition(x: HANDLER_FOLD_RIGHT_X);
                }
            }
            else
            {
                // In drop mode the left and right offsets are swapped compared with keep mode, so
                // each label sits on the opposite side of its handle.
                if (Mathf.Abs(_leftOutMove.localPosition.x - _rightOutMove.localPosition.x) < HANDLER_DISTANCE)
                {
                    _leftOutTimeTxt.GetComponentSafely<RectTransform>().SetLocalPosition(x: HANDLER_UNFOLD_RIGHT_X);
                    _rightOutTimeTxt.GetComponentSafely<RectTransform>().SetLocalPosition(x: HANDLER_UNFOLD_LEFT_X);
                }
                else
                {
                    _leftOutTimeTxt.GetComponentSafely<RectTransform>().SetLocalPosition(x: HANDLER_FOLD_RIGHT_X);
                    _rightOutTimeTxt.GetComponentSafely<RectTransform>().SetLocalPosition(x: HANDLER_FOLD_LEFT_X);
                }
            }
        }

        private void ResetCutTime()
        {
            // Shows the length left after the edit. With a total of 600, start 100 and end 250,
            // keep mode gives 250 - 100 = 150, and drop mode gives 100 + (600 - 250) = 450.
            bool isIn = _audioController.IsCutIn;
            int startTime = _audioController.StartCutTime;
            int endTime = _audioController.EndCutTime;
            int totalTime;
            if (isIn)
            {
                totalTime = endTime - startTime;
            }
            else
            {
                totalTime = startTime + (_audioController.TotalCutTime - endTime);
            }
            _timeTxt.text = GameUtility.GetStdTimeStr(totalTime);
        }

        private void OnLeftMoveChanged(float x)
        {
            // Maps the handle's x to a time, rounded down: with width 400 and total 600, x = 100
            // gives 150. The unflagged call moves the start live during the drag.
            float width = _totalLen;
            x = Mathf.Clamp(x, 0, width);
            int time = Mathf.FloorToInt(x / width * _audioController.TotalCutTime);
            _audioController.SetStartCutTime(time);
        }

        private void OnLeftMoveBefore()
        {
            // Remembered before the drag changes anything, so OnLeftMoveEnd can tell whether the
            // start moved at all.
            _preStartTime = _audioController.StartCutTime;
        }

        private void OnLeftMoveEnd()
        {
            // A drag that ends where it began sends nothing. Otherwise the start is first put back
            // to its pre-drag value, so the one call passing true spans the whole change from
            // before the drag to the final value.
            int currentStartTime = _audioController.StartCutTime;
            if (_preStartTime == currentStartTime)
            {
                return;
            }
            _audioController.SetStartCutTime(_preStartTime);
            _audioController.SetStartCutTime(currentStartTime, true);
        }

        private void OnRightMoveChanged(float x)
        {
            // Mirrors OnLeftMoveChanged for the end time, with the same rounding down and
            // clamping.
            float width = _totalLen;
            x = Mathf.Clamp(x, 0, width);
            int time = Mathf.FloorToInt(x / width * _audioController.TotalCutTime);
            _audioController.SetEndCutTime(time);
        }

        private void OnRightMoveBefore()
        {
            _preEndTime = _audioController.EndCutTime;
        }

        private void OnRightMoveEnd()
        {
            // Same replay as OnLeftMoveEnd, applied to the end time.
            int currentEndTime = _audioController.EndCutTime;
            if (_preEndTime == currentEndTime)
            {
                return;
            }
            _audioController.SetEndCutTime(_preEndTime);
            _audioController.SetEndCutTime(currentEndTime, true);
        }

        private void OnChangedAudioHandler(float x)
        {
            // Hover only: moves the pointer marker and its time label without touching the
            // controller.
            float width = _totalLen;
            x = Mathf.Clamp(x, 0, width);
            int time = Mathf.FloorToInt(x / width * _audioController.TotalCutTime);
            _realHandle.SetAnchoredPosition(x: x);
            _realTimeTxt.text = GameUtility.GetStdTimeStr(time);
        }

        private void OnEnterAudioHandler()
        {
            _realHandle.SetActive(true);
        }

        private void OnExitAudioHandler()
        {
            _realHandle.SetActive(false);
        }

        /// <summary>
        /// Clicking the waveform seeks. In keep mode a click before the start or after the end
        /// first stretches the span out to it, then seeks there. In drop mode a click strictly
        /// inside the dropped span is ignored; a click on either boundary still seeks.
        /// </summary>
        private void OnDownAudioHandler(float x)
        {
            float width = _totalLen;
            int startTime = _audioController.StartCutTime;
            int endTime = _audioController.EndCutTime;
            x = Mathf.Clamp(x, 0, width);
            int time = Mathf.FloorToInt(x / width * _audioController.TotalCutTime);
            if (_audioController.IsCutIn)
            {
                if (time < startTime)
                {
                    _audioController.SetStartCutTime(time, true);
                }
                else if (time > endTime)
                {
                    _audioController.SetEndCutTime(time, true);
                }
            }
            else if (time > startTime && time < endTime)
            {
                return;
            }
            _audioController.SetAudioCurCutTime(time, true);
        }

        private void OnClickCloseBtnHandler()
        {
            _audioController.ExitCutAudio();
        }

        private void OnValueChangedCutTogHandler(bool value)
        {
            _cutMenu.SetActive(value);
        }

        private void OnValueChangedVolumeTogHandler(bool value)
        {
            _volumeMenu.SetActive(value);
        }

        private void OnEndEditNameInputHandler(string value)
        {
            // The field is put back to the current name, and only the controller request carries
            // the typed value, so the new name appears only once SetAudioName is called with it.
            var name = _audioController.CutAudio?.name;
            _nameInput.SetTextWithoutNotify(name);

            _audioController.SetCutAudioName(value, true);
        }

        private void OnClickUndoBtnHandler()
        {
            // Toolbar buttons only forward to the controller; the panel itself changes nothing
            // here.
            _audioController.RecordUndo();
        }

        private void OnClickRedoBtnHandler()
        {
            _audioController.RecordRedo();
        }

        private void OnClickResetBtnHandler()
        {
            _audioController.ResetCutAudio();
        }

        private void OnClickPlayBtnHandler()
        {
            _audioController.SetCutAudioPlayOrPause(true);
        }

        private void OnClickPauseBtnHandler()
        {
            _audioController.SetCutAudioPlayOrPause(false);
        }

        private void OnClickSaveBtnHandler()
        {
            _audioController.SaveCutAudio();
        }

        private void OnPointerEnterFadeInHandler(BaseEventData eventData)
        {
            _fadeInTip.SetActive(true);
        }

        private void OnPointerExitFadeInHandler(BaseEventData eventData)
        {
            // After 200 ms the tip hides unless the pointer has reached one of the options, which
            // gives time to move from the button onto the tip.
            UnityTask
                .Delay(200)
                .ContinueWith(_ =>
                {
                    if (_pointEnterFadeInOpt)
                    {
                        return;
                    }
                    _fadeInTip.SetActive(false);
                });
        }

        private void OnPointerDownFadeInHandler(BaseEventData eventData)
        {
            // Pointer down toggles the fade from the controller's current state rather than from
            // what the button shows.
            bool isFadeIn = _audioController.AudioFade.IsFadeIn;
            _audioController.SetAudioFadeIn(!isFadeIn, true);
        }

        private void OnPointerEnterFadeInOptHandler(BaseEventData eventData)
        {
            _pointEnterFadeInOpt = true;
        }

        private void OnPointerExitFadeInOptHandler(BaseEventData eventData)
        {
            // The flag is cleared before the delay, so the tip closes unless the pointer enters an
            // option again within 200 ms.
            _pointEnterFadeInOpt = false;
            UnityTask
                .Delay(200)
                .ContinueWith(_ =>
                {
                    if (_pointEnterFadeInOpt)
                    {
                        return;
                    }
                    _fadeInTip.SetActive(false);
                });
        }

        private void OnValueChangedFadeInSliderHandler(float value)
        {
            // Live updates convert slider steps back to seconds, then to a stored time through
            // GetStdTime, and are sent unflagged.
            int fadeInTime = GameUtility.GetStdTime(value * _stepFadeTime);
            _audioController.SetAudioFadeInTime(fadeInTime);
        }

        /// <summary>
        /// Values captured at the start of a slider drag, so the drag's end can replay the change
        /// as one flagged call.
        /// </summary>
        private float _preFadeInValue;
        private float _preFadeOutValue;
        private float _preVolume;

        private void OnInitializePotentialDragFadeInSliderHandler(BaseEventData eventData)
        {
            _preFadeInValue = _fadeInSlider.value;
        }

        private void OnEndDragFadeInSliderHandler(BaseEventData eventData)
        {
            float value = _fadeInSlider.value;
            // Resets to the starting value before the flagged call, as the handle drags do, so one
            // recorded change spans the whole drag.
            int fadeInTime = GameUtility.GetStdTime(_preFadeInValue * _stepFadeTime);
            _audioController.SetAudioFadeInTime(fadeInTime);
            fadeInTime = GameUtility.GetStdTime(value * _stepFadeTime);
            _audioController.SetAudioFadeInTime(fadeInTime, true);
        }

        private void OnPointerEnterFadeOutHandler(BaseEventData eventData)
        {
            _fadeOutTip.SetActive(true);
        }

        private void OnPointerExitFadeOutHandler(BaseEventData eventData)
        {
            // Same delayed hide as for fade-in, with 100 ms instead of 200.
            UnityTask
                .Delay(100)
                .ContinueWith(_ =>
                {
                    if (_pointEnterFadeOutOpt)
                    {
                        return;
                    }
                    _fadeOutTip.SetActive(false);
                });
        }

        private void OnPointerDownFadeOutHandler(BaseEventData eventData)
        {
            bool isFadeOut = _audioController.AudioFade.IsFadeOut;
            // Toggles fade-out from the controller's state, as the fade-in button does.
            _audioController.SetAudioFadeOut(!isFadeOut, true);
        }

        private void OnPointerEnterFadeOutOptHandler(BaseEventData eventData)
        {
            _pointEnterFadeOutOpt = true;
        }

        private void OnPointerExitFadeOutOptHandler(BaseEventData eventData)
        {
            // Clears the flag first, so the fade-out tip closes unless an option is entered again
            // within 100 ms.
            _pointEnterFadeOutOpt = false;
            UnityTask
                .Delay(100)
                .ContinueWith(_ =>
                {
                    if (_pointEnterFadeOutOpt)
                    {
                        return;
                    }
                    _fadeOutTip.SetActive(false);
                });
        }

        private void OnValueChangedFadeOutSliderHandler(float value)
        {
            // Live fade-out updates are sent unflagged, as for fade-in.
            int fadeOutTime = GameUtility.GetStdTime(value * _stepFadeTime);
            _audioController.SetAudioFadeOutTime(fadeOutTime);
        }

        private void OnInitializePotentialDragFadeOutSliderHandler(BaseEventData eventData)
        {
            _preFadeOutValue = _fadeOutSlider.value;
        }

        private void OnEndDragFadeOutSliderHandler(BaseEventData eventData)
        {
            float value = _fadeOutSlider.value;
            // Same replay as the fade-in drag end: the starting value first, then the final one
            // flagged.
            int fadeOutTime = GameUtility.GetStdTime(_preFadeOutValue * _stepFadeTime);
            _audioController.SetAudioFadeOutTime(fadeOutTime);
            fadeOutTime = GameUtility.GetStdTime(value * _stepFadeTime);
            _audioController.SetAudioFadeOutTime(fadeOutTime, true);
        }

        private void OnClickSelectBtnHandler()
        {
            // Switches between keeping and dropping the selection; the panel's masks and handles
            // change only through SetIsCutIn.
            bool isIn = _audioController.IsCutIn;
            _audioController.SetIsCutIn(!isIn, true);
        }

        private void OnEndEditStartMinInputHandler(string value)
        {
            // Text that does not parse leaves the controller untouched. A minute value of 60 or
            // more is treated as 0.
            if (GameUtility.TryToIntWithCur(value, out var min))
            {
                // All three start fields are first reset to the controller's value, so the other
                // two are read back as stored, not as half-edited text, and this field shows the
                // new value only once SetStartTime redraws it.
                SetStartTimeInput(_audioController.StartCutTime);
                if (min >= 60)
                {
                    min = 0;
                }
                GameUtility.TryToIntWithCur(_startSecInput.text, out var sec);
                GameUtility.TryToIntWithCur(_startSSecInput.text, out var ssec);
                // Recombines the fields into tenths: 1 minute, 5 seconds and 3 tenths give 600 +
                // 50 + 3 = 653.
                var startTime = (min * 60 * 10) + (sec * 10) + ssec;
                _audioController.SetStartCutTime(startTime, true);
            }
        }

        private void OnEndEditStartSecInputHandler(string value)
        {
            // Seconds of 60 or more are treated as 0; otherwise this follows the minute handler.
            if (GameUtility.TryToIntWithCur(value, out var sec))
            {
                SetStartTimeInput(_audioController.StartCutTime);
                if (sec >= 60)
                {
                    sec = 0;
                }
                GameUtility.TryToIntWithCur(_startMinInput.text, out var min);
                GameUtility.TryToIntWithCur(_startSSecInput.text, out var ssec);
                var startTime = (min * 60 * 10) + (sec * 10) + ssec;
                _audioController.SetStartCutTime(startTime, true);
            }
        }

        private void OnEndEditStartSSecInputHandler(string value)
        {
            // Tenths of 10 or more are treated as 0, since this field holds one digit.
            if (GameUtility.TryToIntWithCur(value, out var ssec))
            {
                SetStartTimeInput(_audioController.StartCutTime);
                if (ssec >= 10)
                {
                    ssec = 0;
                }
                GameUtility.TryToIntWithCur(_startMinInput.text, out var min);
                GameUtility.TryToIntWithCur(_startSecInput.text, out var sec);
                var startTime = (min * 60 * 10) + (sec * 10) + ssec;
                _audioController.SetStartCutTime(startTime, true);
            }
        }

        private void OnClickStartAddBtnHandler()
        {
            // Each step moves the start by one unit, a tenth of a second; any limits are left to
            // the controller.
            int startTime = _audioController.StartCutTime + 1;
            _audioController.SetStartCutTime(startTime, true);
        }

        private void OnClickStartSubBtnHandler()
        {
            int startTime = _audioController.StartCutTime - 1;
            _audioController.SetStartCutTime(startTime, true);
        }

        private void OnEndEditEndMinInputHandler(string value)
        {
            // The end-time handlers mirror the start-time ones, resetting the end fields first and
            // applying the same 60 and 10 caps.
            if (GameUtility.TryToIntWithCur(value, out var min))
            {
                SetEndTimeInput(_audioController.EndCutTime);
                if (min >= 60)
                {
                    min = 0;
                }
                GameUtility.TryToIntWithCur(_endSecInput.text, out var sec);
                GameUtility.TryToIntWithCur(_endSSecInput.text, out var ssec);
                var endTime = (min * 60 * 10) + (sec * 10) + ssec;
                _audioController.SetEndCutTime(endTime, true);
            }
        }

        private void OnEndEditEndSecInputHandler(string value)
        {
            if (GameUtility.TryToIntWithCur(value, out var sec))
            {
                SetEndTimeInput(_audioController.EndCutTime);
                if (sec >= 60)
                {
                    sec = 0;
                }
                GameUtility.TryToIntWithCur(_endMinInput.text, out var min);
                GameUtility.TryToIntWithCur(_endSSecInput.text, out var ssec);
                var endTime = (min * 60 * 10) + (sec * 10) + ssec;
                _audioController.SetEndCutTime(endTime, true);
            }
        }

        private void OnEndEditEndSSecInputHandler(string value)
        {
            if (GameUtility.TryToIntWithCur(value, out var ssec))
            {
                SetEndTimeInput(_audioController.EndCutTime);
                if (ssec >= 10)
                {
                    ssec = 0;
                }
                GameUtility.TryToIntWithCur(_endMinInput.text, out var min);
                GameUtility.TryToIntWithCur(_endSecInput.text, out var sec);
                var endTime = (min * 60 * 10) + (sec * 10) + ssec;
                _audioController.SetEndCutTime(endTime, true);
            }
        }

        private void OnClickEndAddBtnHandler()
        {
            // One tenth of a second per click, as for the start.
            int endTime = _audioController.EndCutTime + 1;
            _audioController.SetEndCutTime(endTime, true);
        }

        private void OnClickEndSubBtnHandler()
        {
            int endTime = _audioController.EndCutTime - 1;
            _audioController.SetEndCutTime(endTime, true);
        }

        private void OnValueChangedVolumeSliderHandler(float value)
        {
            // Live volume changes are sent unflagged; the flagged call comes at the end of the
            // drag.
            _audioController.SetCutAudioVolume(value);
        }

        private void OnInitializePotentialDragVolumeSliderHandler(BaseEventData eventData)
        {
            _preVolume = _volumeSlider.value;
        }

        private void OnEndDragVolumeSliderHandler(BaseEventData eventData)
        {
            // Resets to the starting volume, then sends the final one flagged, so one change
            // covers the whole drag.
            float value = _volumeSlider.value;
            _audioController.SetCutAudioVolume(_preVolume);
            _audioController.SetCutAudioVolume(value, true);
        }

        public void OnUndoRedoChanged(bool isEnable, bool canUndo, bool canRedo)
        {
            // isEnable gates both buttons, so both stay off while it is false, whatever the
            // history holds.
            _undoBtn.interactable = isEnable && canUndo;
            _redoBtn.interactable = isEnable && canRedo;
        }

        public void SetCutAudioPlayOrPause(bool isPlay)
        {
            // Exactly one of play and pause is visible: play while stopped, pause while playing.
            _playBtn.SetActive(!isPlay);
            _pauseBtn.SetActive(isPlay);
        }

        public void SetAudioName(string audioName)
        {
            // Sets the text without firing onEndEdit, then places the asterisk after it: text 100
            // wide gives 70, capped at half the field width plus 5, so 105 for a 200-wide field.
            _nameInput.SetTextWithoutNotify(audioName);
            var namePosX = GameUtility.GetWidth(_nameInput.textComponent, _nameInput.text) * 0.5f + 20;
            namePosX = Mathf.Min(namePosX, _nameInputWidth * 0.5f + 5.0f);
            _asterisk.SetAnchoredPosition(x: namePosX);
        }

        public void SetFadeIn(bool isFadeIn)
        {
            // Swaps the visible option and the background tint; the fade time is handled
            // separately by SetFadeInTime.
            _fadeInBg.color = isFadeIn ? SELECTED_COLOR : NORMAL_COLOR;
            _unfadeInOption.SetActive(!isFadeIn);
            _fadeInOption.SetActive(isFadeIn);
        }

        public void SetFadeInTime(int fadeInTime)
        {
            // The label shows seconds to one decimal, and the slider takes the same time in steps
            // without notifying, so redrawing never sends the value back.
            float floatTime = GameUtility.GetFloatTime(fadeInTime);
            _fadeInTxt.text = string.Format(_fadeInStr, floatTime.ToString("F1"));
            _fadeInSlider.SetValueWithoutNotify(floatTime / _stepFadeTime);
        }

        public void SetFadeOut(bool isFadeOut)
        {
            _fadeOutBg.color = isFadeOut ? SELECTED_COLOR : NORMAL_COLOR;
            _unfadeOutOption.SetActive(!isFadeOut);
            _fadeOutOption.SetActive(isFadeOut);
        }

        public void SetFadeOutTime(int fadeOutTime)
        {
            // Same conversion as SetFadeInTime, for the fade-out label and slider.
            float floatTime = GameUtility.GetFloatTime(fadeOutTime);
            _fadeOutTxt.text = string.Format(_fadeOutStr, floatTime.ToString("F1"));
            _fadeOutSlider.SetValueWithoutNotify(floatTime / _stepFadeTime);
        }

        public void SetIsCutIn(bool isIn)
        {
            // Keep mode shows the two outer masks and the inner handle pair; drop mode shows the
            // middle mask and the outer pair. The displayed length is recomputed because its
            // formula depends on the mode.
            _selectIn.SetActive(isIn);
            _selectOut.SetActive(!isIn);

            _leftMask.SetActive(isIn);
            _rightMask.SetActive(isIn);
            _midMask.SetActive(!isIn);

            _leftInMove.SetActive(isIn);
            _rightInMove.SetActive(isIn);
            _leftOutMove.SetActive(!isIn);
            _rightOutMove.SetActive(!isIn);

            ResetCutTime();
        }

        public void SetVolume(float volume)
        {
            _volumeSlider.SetValueWithoutNotify(volume);
            // The label rounds down to a whole percent: 0.756 shows 75%.
            var intVolume = Mathf.FloorToInt(volume * 100.0f);
            _volumeTxt.text = string.Format("{0}%", intVolume);
        }

        public void SetCurCutTime(int curCutTime)
        {
            _curTimeTxt.text = GameUtility.GetStdTimeStr(curCutTime);

            var totalTime = _audioController.TotalCutTime;
            // Places the playback marker on the same linear scale as the handles: 300 of 600 on a
            // 400-wide timeline gives x = 200.
            var posX = curCutTime * 1f / totalTime * _totalLen;
            _curHandle.SetAnchoredPosition(x: posX);
        }

        public void SetStartTime(int startTime)
        {
            float width = _totalLen;
            int totalTime = _audioController.TotalCutTime;
            bool isIn = _audioController.IsCutIn;

            // Unlike SetTime, x is not clamped here, so the time passed in is expected to lie
            // within 0..TotalCutTime for the handle to stay on the timeline.
            float leftX = startTime * width / totalTime;
            SetStartTimeInput(startTime);
            if (isIn)
            {
                SetLeftIn(leftX, startTime);
            }
            else
            {
                // Drop mode redraws the middle mask from both ends, so the controller's current
                // end time is read to go with the new start.
                int endTime = _audioController.EndCutTime;
                float rightX = endTime * width / totalTime;
                SetOut(leftX, rightX, startTime, endTime);
            }
            FoldOrUnfoldTimeTxt(isIn);
            ResetCutTime();
        }

        public void SetEndTime(int endTime)
        {
            float width = _totalLen;
            int totalTime = _audioController.TotalCutTime;
            bool isIn = _audioController.IsCutIn;

            // Mirrors SetStartTime for the end handle, also without clamping.
            float rightX = endTime * width / totalTime;
            SetEndTimeInput(endTime);
            if (isIn)
            {
                SetRightIn(rightX, endTime);
            }
            else
            {
                int startTime = _audioController.StartCutTime;
                float leftX = startTime * width / totalTime;
                SetOut(leftX, rightX, startTime, endTime);
            }
            FoldOrUnfoldTimeTxt(isIn);
            ResetCutTime();
        }

        public void SetIsDirty(bool isDirty)
        {
            // The asterisk, reset and save all follow the single dirty flag, so they are always
            // shown or enabled together.
            _asterisk.SetActive(isDirty);
            _resetBtn.interactable = isDirty;
            _saveBtn.interactable = isDirty;
        }
    }
}
