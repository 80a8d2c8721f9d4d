/*
 * Works out a drone's light colour during one colour command. The colour either blends straight
 * from a start colour to the target colour, or flickers between lit and black frames while
 * stepping toward the target. The command has no path of its own. Its marker is read from the
 * parent flight command, at the parent's start time plus the colour delay. GetColor needs the
 * caller to pass the start colour and start time, so a caller can chain commands by feeding
 * GetEndColor of one command into the next. EndTime comes from the base class.
 */
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// 颜色渐变命令。
    /// </summary>
    public class HSVGradientCmd : BaseCmd
    {
        /// <summary>
        /// Colour data that can be swapped through the setter; Color, CmdEntityPos, CmdData and
        /// both colour methods read it live on every call.
        /// </summary>
        private HSVGradientCmdData _hsvGradientCmdData = null;
        /// <summary>
        /// Parent flight command, fixed at construction; CmdEntityPos calls into it, so it must be
        /// set before the marker position is read.
        /// </summary>
        private readonly OrdinaryCmd _parentCmd = null;

        public HSVGradientCmdData HSVGradientCmdData
        {
            get
            {
                return _hsvGradientCmdData;
            }
            set
            {
                _hsvGradientCmdData = value;
            }
        }

        public OrdinaryCmd ParentCmd
        {
            get
            {
                return _parentCmd;
            }
        }

        public Color Color
        {
            get
            {
                return _hsvGradientCmdData.Color;
            }
        }
        /// <summary>
        /// 命令点位置。
        /// </summary>
        public override Vector3 CmdEntityPos
        {
            get
            {
                // The delay is added to the parent's start time, not to this command's own start,
                // so the marker sits on the parent's path at the moment the delay has passed.
                int entityTime = _parentCmd.StartTime + _hsvGradientCmdData.DelayTime;
                return _parentCmd.GetVector3(entityTime);
            }
        }

        /// <summary>
        /// 命令数据。
        /// </summary>
        public override BaseCmdData CmdData
        {
            get
            {
                return _hsvGradientCmdData;
            }
        }

        /// <summary>
        /// 构造颜色渐变命令。
        /// </summary>
        /// <param name="ownerDroneID">拥有颜色渐变命令的无人机ID。</param>
        /// <param name="cmdID">命令ID。</param>
        /// <param name="startTime">命令起始时间（毫秒）。</param>
        /// <param name="hsvGradientCmdData">命令数据。</param>
        public HSVGradientCmd(int ownerDroneID, string cmdID, int startTime, HSVGradientCmdData hsvGradientCmdData, OrdinaryCmd parentCmd) : base(ownerDroneID, cmdID, startTime)
        {
            _hsvGradientCmdData = hsvGradientCmdData;
            _parentCmd = parentCmd;
        }

        /// <summary>
        /// 获取命令结束颜色，如果是闪烁命令，则不会考虑基准色，此时的结束时刻灭。
        /// </summary>
        /// <param name="startTime">起始时刻（毫秒）。相对无人机起飞的时刻。</param>
        /// <returns></returns>
        public Color GetEndColor(int startTime)
        {
            if (this.EndTime == startTime)//持续时间为0，则直接返回目标颜色
            {
                return _hsvGradientCmdData.Color;
            }
            // A non-flicker command always ends on the target colour.
            if (!_hsvGradientCmdData.Flicker)//不闪烁则直接返回目标颜色
            {
                return _hsvGradientCmdData.Color;
            }
            int flickerCount = _hsvGradientCmdData.FlickerCount;
            // Flicker period is the duration times 0.1 divided by FlickerCount; e.g. 2000 ms and
            // FlickerCount 4 give 200 / 4 = 50.
            float startFlickerTime = (this.EndTime - startTime) * 0.1f / flickerCount;
            if (startFlickerTime < 0.1f)
            {
                startFlickerTime = 0.1f;
            }
            // Phase count, e.g. 200 / 50 = 4; with an even count the last phase is dark, so the
            // command ends on black.
            int number = Mathf.FloorToInt((this.EndTime - startTime) * 0.1f / startFlickerTime);
            if (number % 2 == 0)//最后一次闪烁为灭。
            {
                return Color.black;
            }
            return _hsvGradientCmdData.Color;
        }

        /// <summary>
        /// 获取颜色渐变命令的当前颜色。相对于无人机飞行的时间。
        /// </summary>
        /// <param name="startColor">起始颜色。</param>
        /// <param name="startTime">起始时刻（毫秒）。相对无人机起飞的时刻。</param>
        /// <param name="curTime">当前时刻（毫秒）。相对无人机起飞的时刻。</param>
        /// <returns></returns>
        public Color GetColor(Color startColor, int startTime, int curTime)
        {
            // This check comes before the start-time check, so a zero-length command always shows
            // the target colour and never the start colour.
            if (this.EndTime == startTime)//持续时间为0，则直接返回目标颜色
            {
                return _hsvGradientCmdData.Color;
            }
            if (startTime == curTime)//起始时间等于当前时间，则返回起始颜色
            {
                return startColor;
            }
            Color endColor = _hsvGradientCmdData.Color;
            if (_hsvGradientCmdData.Flicker)//是否需要闪烁
            {
                int flickerNumber = _hsvGradientCmdData.FlickerCount;
                // Computed the same way as in GetEndColor, so both methods agree on the phase
                // layout.
                float startFlickerTime = (this.EndTime - startTime) * 0.1f / flickerNumber;//每次闪烁时间。
                if (startFlickerTime < 0.1f)//处理闪烁时间
                {
                    startFlickerTime = 0.1f;
                }
                int number1 = Mathf.FloorToInt((this.EndTime - startTime) * 0.1f / startFlickerTime);//总共需要闪烁的次数
                // E.g. period 50 and 730 ms elapsed: 730 * 0.1 / 50 = 1.46, floored to 1, plus 1
                // gives phase 2, which is dark.
                int number2 = Mathf.FloorToInt((curTime - startTime) * 0.1f / startFlickerTime) + 1;//当前闪烁到了第几次？为什么要加1？因为不加的话，0到startFlickerTime之间都会被处理为第0次闪烁

                if (number2 % 2 == 0)//闪烁到偶数次会灭
                {
                    return Color.black;
                }
                // Maps odd phases to the index of the lit flash: phases 1, 3, 5 become 1, 2, 3.
                number2 = (number2 + 1) / 2;
                if (number2 == 1)//首次闪烁返回起始颜色。
                {
                    return startColor;
                }
                // Turns the phase count into a count of lit flashes, e.g. 4 phases give (4 + 1) /
                // 2 = 2.
                number1 = (number1 + 1) / 2;
                if (number2 == number1)//最后一次闪烁返回结束颜色
                {
                    return endColor;
                }
                // The lit flash index over the lit flash count, as a float division; e.g. number2
                // 2 and number1 3 give 2 * 1f / 3.
                float t = number2 * 1f / number1;//计算当前处于总体闪烁变化的系数。
                return CommandUtility.GetColor(startColor, endColor, t);
            }

            // Plain blend: the fraction of the duration that has passed, e.g. 500 ms into 2000 ms
            // gives 0.25, passed to CommandUtility.GetColor.
            return CommandUtility.GetColor(startColor, endColor, (curTime - startTime) * 1f / (this.EndTime - startTime));
        }
    }
}
