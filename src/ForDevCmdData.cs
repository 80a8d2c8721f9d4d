/*
 * Turns a drone's light commands into a time-ordered list of fixed colours and answers which
 * colour is showing at a given time. GetValue flattens the commands into parallel time and colour
 * arrays. GetColor32 counts how many commands have started and reports that colour only when the
 * count differs from the previous call, so each instance holds playback state for its caller.
 */
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace SolraDor
{
    public class ForDevCmdData
    {
        private readonly int[] _timeline;

        private readonly Color32[] _color32s;

        private readonly int _endTime;
        public int EndTime => _endTime;

        /// <summary>
        /// Index from the last GetColor32 call, shared by both overloads; it starts at -1 so that a
        /// first call normally reports a colour.
        /// </summary>
        private int _lastIndex = -1;
        private int tempIndex;

        public ForDevCmdData([NotNull] DevCommand[] devCommands)
        {
            (_timeline, _color32s) = GetValue(devCommands);
            // With no commands the end time is 0, so every query resolves to black.
            _endTime = _timeline.Length == 0 ? 0 : _timeline.Last();
        }

        public Color32? GetColor32(int time, bool focus = false)
        {
            tempIndex = GetIndex(time);
            // Returns null while the active command is unchanged since the last call; focus forces
            // the colour to be returned anyway.
            if (!focus && tempIndex == _lastIndex)
                return null;
            _lastIndex = tempIndex;
            // Index 0 means no command has started yet, which shows black; otherwise the colour of
            // the latest started command is shown.
            return tempIndex <= 0 ? (Color32) Color.black : _color32s[tempIndex - 1];
        }

        public Color32? GetColor32(float time, bool focus = false)
        {
            tempIndex = GetIndex(time);
            if (!focus && tempIndex == _lastIndex)
                return null;
            _lastIndex = tempIndex;
            return tempIndex <= 0 ? (Color32) Color.black : _color32s[tempIndex - 1];
        }

        /// <summary>
        /// Counts started commands on an ascending timeline: with times [10, 20, 30], time 15 gives
        /// 1 (the first colour), time 5 gives 0, and time 30 or more gives 3.
        /// </summary>
        private int GetIndex(int time)
        {
            if (time <= 0)
                return 0;
            if (time >= _endTime)
                return _timeline.Length;
            for (var index = 0; index < _timeline.Length; index++)
            {
                if (time < _timeline[index])
                    return index;
            }

            return -1;
        }

        private int GetIndex(float time)
        {
            if (time <= 0)
                return 0;
            if (time >= _endTime)
                return _timeline.Length;
            for (var index = 0; index < _timeline.Length; index++)
            {
                if (time >= _timeline[index]) continue;
                return index;
            }

            return -1;
        }

        private static (int[], Color32[]) GetValue([NotNull] DevCommand[] devCommands)
        {
            var times = new int[devCommands.Length];
            var color32s = new Color32[devCommands.Length];
            var index = 0;
            foreach (var item in devCommands)
            {
                times[index] = item.time;
                color32s[index] = GetColor32(item);
                index++;
            }

            return (times, color32s);
        }

        /// <summary>
        /// Each command fixes a single colour. The three r, g, b payload types use their fields at
        /// full alpha, HSVGradient goes through CommandUtility.HSVToRGB, and any other type or
        /// mismatched payload gives black.
        /// </summary>
        private static Color32 GetColor32([NotNull] DevCommand devCommand)
        {
            var color = Color.black;
            switch (devCommand.taskType)
            {
                case TaskType.ExternalDev when devCommand.taskData is ExternalDevData externalDevData:
                    color = (Color32) new Color32(externalDevData.r, externalDevData.g, externalDevData.b, 255);
                    break;
                case TaskType.IntDev when devCommand.taskData is IntDevData intDevData:
                    color = (Color32) new Color32(intDevData.r, intDevData.g, intDevData.b, 255);
                    break;
                case TaskType.RGBGradient when devCommand.taskData is RGBGradientData rgbGradientData:
                    color = (Color32) new Color32(rgbGradientData.r, rgbGradientData.g, rgbGradientData.b, 255);
                    break;
                case TaskType.HSVGradient when devCommand.taskData is HSVGradientData hsvGradientData:
                    color = CommandUtility.HSVToRGB(hsvGradientData.h, hsvGradientData.s, hsvGradientData.v);
                    break;
            }

            return (Color32) color;
        }
    }
}
