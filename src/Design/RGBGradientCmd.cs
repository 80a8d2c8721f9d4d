/*
 * A lighting step that fades or flickers from a start colour to its target colour, and is tied to
 * a parent movement command for its position. Times count tenths of a second, which is why spans
 * are multiplied by 0.1f. GetEndColor32 gives the colour at the end of the span, and GetColor32
 * gives the colour at any moment within it. Both measure the span from a startTime argument to
 * this step's EndTime, not from the step's own StartTime.
 */
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// 灯光渐变命令。
    /// </summary>
    public sealed class RGBGradientCmd : BaseCmd
    {
        /// <summary>
        /// 数据。
        /// </summary>
        private RGBGradientCmdData _rgbGradientCmdData;

        /// <summary>
        /// 父命令。只在发送时候使用。
        /// </summary>
        private readonly OrdinaryCmd _parentCmd;

        /// <summary>
        /// Get or set data.
        /// </summary>
        public RGBGradientCmdData RGBGradientCmdData
        {
            get => _rgbGradientCmdData;
            set => _rgbGradientCmdData = value;
        }
        
        /// <summary>
        /// Get parent command.
        /// </summary>
        public OrdinaryCmd ParentCmd => _parentCmd;

        /// <summary>
        /// 灯光颜色。
        /// </summary>
        public Color32 Color32 => _rgbGradientCmdData.Color32;

        /// <summary>
        /// Command entity floating position.
        /// </summary>
        public override Vector3 CmdEntityPos
        {
            get
            {
                // Same rule as the other colour step: the parent's start plus DelayTime picks the
                // point on the parent's path.
                var time = _parentCmd.StartTime + _rgbGradientCmdData.DelayTime;
                return _parentCmd.GetVector3(time);
            }
        }
        
        /// <summary>
        /// Get command data.
        /// </summary>
        public override BaseCmdData CmdData => _rgbGradientCmdData;

        /// <summary>
        /// 设置新属性。
        /// </summary>
        /// <param name="ownerDroneID"></param>
        /// <param name="cmdID"></param>
        /// <param name="startTime"></param>
        /// <param name="rgbGradientCmdData"></param>
        /// <param name="parentCmd"></param>
        public RGBGradientCmd(int ownerDroneID, string cmdID, int startTime, RGBGradientCmdData rgbGradientCmdData,
            OrdinaryCmd parentCmd) :
            base(ownerDroneID, cmdID, startTime)
        {
            _rgbGradientCmdData = rgbGradientCmdData;
            _parentCmd = parentCmd;
        }

        /// <summary>
        /// 获取终点颜色。
        /// </summary>
        public Color32 GetEndColor32(int startTime)
        {
            // 当开始时间等于结束时间时，认为是静止命令。
            // 静止命令渐变到某颜色，结束时间偏移到数个0.1秒后面。
            if (EndTime == startTime)
            {
                return _rgbGradientCmdData.Color32;
            }

            // Without flicker, the step ends on its target colour.
            if (!_rgbGradientCmdData.Flicker)
            {
                return _rgbGradientCmdData.Color32;
            }

            var flickerCount = _rgbGradientCmdData.FlickerCount;
            // Length of one on or off phase, in seconds, never less than 0.1. For example, a span
            // of 50 tenths with FlickerCount 5 gives 1.0.
            var duration = (EndTime - startTime) * 0.1f / flickerCount;
            if (duration < 0.1f)
            {
                duration = 0.1f;
            }

            var flickerTimes = Mathf.FloorToInt((EndTime - startTime) * 0.1f / duration);
            // An even phase count ends dark. For example, 40 tenths with FlickerCount 4 gives 4
            // phases and black, while 50 tenths with 5 gives 5 phases and the colour.
            if (flickerTimes % 2 == 0)
            {
                return Color.black;
            }

            return _rgbGradientCmdData.Color32;
        }

        /// <summary>
        /// Returns a Color that is either startColor, the target colour, black, or a mix of the
        /// first two, depending on where curTime falls.
        /// </summary>
        public Color GetColor32(Color startColor, int startTime, int curTime)
        {
            // 当开始时间等于结束时间时，认为是静止命令。
            // 静止命令渐变到某颜色，结束时间偏移到数个0.1秒后面。
            if (EndTime == startTime)
            {
                return _rgbGradientCmdData.Color32;
            }

            // At the first moment, the start colour is returned unchanged.
            if (startTime == curTime)
            {
                return startColor;
            }

            Color endColor = _rgbGradientCmdData.Color32;

            if (_rgbGradientCmdData.Flicker)
            {
                var flickerCount = _rgbGradientCmdData.FlickerCount;
                var duration = (EndTime - startTime) * 0.1f / flickerCount;
                if (duration < 0.1f)
                {
                    duration = 0.1f;
                }

                var maxFlickerTimes = Mathf.FloorToInt((EndTime - startTime) * 0.1f / duration);
                // Phases are numbered from 1 and alternate lit, dark, lit, so an even phase number
                // returns black.
                var nowFlickerTimes = Mathf.FloorToInt((curTime - startTime) * 0.1f / duration) + 1;
                if (nowFlickerTimes % 2 == 0)
                {
                    return Color.black;
                }

                // Turns the phase number into a count of lit phases. For example, with a span of
                // 50, FlickerCount 5 and a duration of 1.0, there are 3 lit phases, and 25 tenths
                // in is phase 3, which is the 2nd lit one.
                nowFlickerTimes = (nowFlickerTimes + 1) / 2;
                if (nowFlickerTimes == 1)
                {
                    return startColor;
                }

                // The last lit phase shows the target colour exactly. In the same example, 45
                // tenths in is phase 5, which is lit index 3 of 3.
                maxFlickerTimes = (maxFlickerTimes + 1) / 2;
                if (nowFlickerTimes == maxFlickerTimes)
                {
                    return endColor;
                }

                // The middle lit phases move toward the target in whole-phase steps rather than
                // smoothly; for example, index 2 of 3 gives a percent of about 0.667.
                var percent = nowFlickerTimes * 1f / maxFlickerTimes;
                return CommandUtility.GetColor(startColor, endColor, percent);
            }

            // Without flicker, the percent is the elapsed share of the span. For example,
            // startTime 10, EndTime 30 and curTime 20 give 0.5.
            return CommandUtility.GetColor(startColor, endColor, (curTime - startTime) * 1f / (EndTime - startTime));
        }
    }
}
