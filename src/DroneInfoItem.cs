/*
 * Shows one drone's state at the preview's current time. SetTime finds the step at that time and
 * fills in the task name, the 1-based step number, the position and the colour. It also marks the
 * speed and collision state. Init must run first, because it stores the drone's task and device
 * data, the labels and the preview. The speed limit and collision list set separately decide
 * whether the tip and button of each check are shown. Those buttons send the offending periods to
 * the preview's timeline.
 */
using System.Collections.Generic;
using SyriLia.Common;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SolraDor
{
    public class DroneInfoItem : MonoBehaviour
    {

        /// <summary>
        /// Green means within the limit or no collision; red means overspeed or a collision at the
        /// current time.
        /// </summary>
        public static readonly Color32 NormalColor = new Color32(0, 200, 0, 255);

        public static readonly Color32 AbnormalColor = new Color32(255, 0, 0, 255);

        private Text _numberTxt;
        private Text _taskTxt;
        private Text _stepTxt;
        private Text _posTxt;
        private Image _colorImg;
        private Image _speedImg;
        private Button _speedBtn;
        private Text _speedTxt;
        private Image _speedTip;
        private Image _collideImg;
        private Text _collideTxt;
        private Button _collideBtn;
        private Image _collideTip;

        /// <summary>
        /// 0-based position derived from the 1-based number, used as the key into the collision
        /// timelines.
        /// </summary>
        public int Index => _identity - 1;

        private int _identity;
        private ForTaskCmdData _forTaskCmdData;
        private ForDevCmdData _forDevCmdData;
        private List<Tuple<int, int>> _collideTimeline;
        private string _speedCheckStr;
        private string _collideCheckStr;
        private ProcedurePreview _procedurePreview;
        private void OnDestroy()
        {
            RemoveListeners();
        }

        public void Init(int identity, ForTaskCmdData forTaskCmdData, ForDevCmdData forDevCmdData, string speedCheckStr, string collideCheckStr, ProcedurePreview procedurePreview)
        {
            // Listeners are rebound on every Init. The SetTime(0) below has an effect only if the
            // row is already active.
            transform.RecursionSetValue(this);
            RemoveListeners();
            AddListeners();
            _identity = identity;
            _forTaskCmdData = forTaskCmdData;
            _forDevCmdData = forDevCmdData;
            _speedCheckStr = speedCheckStr;
            _collideCheckStr = collideCheckStr;
            _procedurePreview = procedurePreview;

            _numberTxt.text = _identity.ToString();
            SetTime(0);
        }

        public void OnTimeUpdate(int time)
        {
            SetTime(time);
        }

        public void SetSpeedCheckValue(float checkSpeedValue)
        {
            // The tip and button appear when any step's average speed is strictly above the given
            // limit.
            var hasOverSpeed = HasOverSpeed(checkSpeedValue);
            _speedTip.SetActive(hasOverSpeed);
            _speedBtn.SetActive(hasOverSpeed);
            SetTime(_procedurePreview.CurTime);
        }

        public void SetCollideTimeline(CollideTimeline collideTimeline)
        {
            _collideTimeline = collideTimeline?.Times;
            // A null or empty list counts as no collision.
            var hasCollide = _collideTimeline?.Count > 0;
            _collideTip.SetActive(hasCollide);
            _collideBtn.SetActive(hasCollide);
            SetTime(_procedurePreview.CurTime);
        }

        private void OnClickSpeedBtnHandler()
        {
            // Uses the same strict comparison as HasOverSpeed, but against the preview's current
            // limit. It yields one (StartTime, EndTime) pair for each step above the limit.
            var timeline = _forTaskCmdData.ForTaskCmdItemDataArray
                .Where(forTaskCmdItemData => forTaskCmdItemData.AvgSpeed > _procedurePreview.SpeedCheckValue)
                .Select(forTaskCmdItemData => Tuple.Create(forTaskCmdItemData.StartTime, forTaskCmdItemData.EndTime)).ToList();

            _procedurePreview.ShowSpeedTimeline(_speedCheckStr, _identity, timeline);
        }

        private void OnClickCollideBtnHandler()
        {
            _procedurePreview.ShowCollideTimeline(_collideCheckStr, _identity, _collideTimeline);
        }
        private void AddListeners()
        {
            _speedBtn.onClick.AddListener(OnClickSpeedBtnHandler);
            _collideBtn.onClick.AddListener(OnClickCollideBtnHandler);
        }

        private void RemoveListeners()
        { 
            _speedBtn.onClick.RemoveAllListeners(); 
            _collideBtn.onClick.RemoveAllListeners();
        }

        private void SetTime(int time)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            // Index of the step at this time. It is shown 1-based, so index 0 reads as step 1.
            var index = _forTaskCmdData.GetForTaskCmdItemDataIndex(time);
            var forTaskCmdItemData = _forTaskCmdData.ForTaskCmdItemDataArray[index];
            CheckSpeedValue(forTaskCmdItemData.AvgSpeed);
            
            CheckCollideValue(time);

            _taskTxt.text = GameEntry.LocalizationComponent.GetString(forTaskCmdItemData.TaskType);
            _stepTxt.text = (index + 1).ToString();
            _posTxt.text = ToString(_forTaskCmdData.GetVector3(time));
            // A null colour leaves the swatch at its previous colour.
            var color = _forDevCmdData.GetColor32(time, true);
            if (color != null)
            {
                _colorImg.color = color.Value;
            }
        }

        private void CheckSpeedValue(float value)
        {
            var checkValue = _procedurePreview.SpeedCheckValue;
            // A limit of 0 or below turns the check off and leaves the speed text and colour
            // unchanged.
            if (checkValue <= 0)
            {
                return;
            }

            if (value > checkValue)
            {
                // Example: with a limit of 5, an average of 6.2 shows as 6.20m/s in red and 4
                // shows as 4.00m/s in green, using the usual two-decimal "F" format.
                _speedTxt.text = value.ToString("F") + "m/s";
                _speedImg.color = AbnormalColor;
            }
            else
            {
                _speedTxt.text = value.ToString("F") + "m/s";
                _speedImg.color = NormalColor;
            }
        }

        private void CheckCollideValue(int time)
        {
            // Both ends are inclusive. For a period (10, 20), times 10 and 20 both count as a
            // collision.
            var collideItem = _collideTimeline?.FirstOrDefault(timeline => timeline.Item1 <= time && timeline.Item2 >= time);
            if (collideItem != null)
            {
                _collideImg.color = AbnormalColor;
                _collideTxt.text = GameEntry.LocalizationComponent.GetString("Other.HasCollision");
            }
            else
            {
                _collideImg.color = NormalColor;
                _collideTxt.text = GameEntry.LocalizationComponent.GetString("Other.NoCollision");
            }
        }
        
        private bool HasOverSpeed(float checkSpeedValue)
        {
            if (_forTaskCmdData == null || _forTaskCmdData.ForTaskCmdItemDataArray.Length == 0)
            {
                return false;
            }

            return _forTaskCmdData.ForTaskCmdItemDataArray.Any(forTaskCmdItemData => forTaskCmdItemData.AvgSpeed > checkSpeedValue);
        }

        private static string ToString(Vector3 pos)
        {
            // Prints x, z and y to one decimal, with Unity's vertical y last: (1.23, 4.5, 6.78)
            // shows as (1.2,6.8,4.5).
            return $"({pos.x:F1},{pos.z:F1},{pos.y:F1})";
        }
    }
}
