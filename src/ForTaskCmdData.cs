/*
 * Chains a drone's flight commands into consecutive segments and answers where the drone is at a
 * given time, which segment applies and which task type runs. GetValue builds each
 * ForTaskCmdItemData from the end time and end position of the segment before it, starting at time
 * 0 from the given start position. Queries clamp to the start or end of the span. Otherwise they
 * scan the ascending end times for the first segment ending at or after the requested time.
 */
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace SolraDor
{
    public class ForTaskCmdData
    {
        private readonly Vector3 _startVector3;
        public Vector3 StartVector3 => _startVector3;

        private readonly int[] _timeline;

        private readonly int _endTime;
        public int EndTime => _endTime;

        private readonly ForTaskCmdItemData[] _forTaskCmdItemDataArray;
        public ForTaskCmdItemData[] ForTaskCmdItemDataArray => _forTaskCmdItemDataArray;

        private readonly Vector3 _endVector3;

        public ForTaskCmdData([NotNull] TaskCommand[] taskCommands, Vector3 startVector3)
        {
            _startVector3 = startVector3;
            (_timeline, _forTaskCmdItemDataArray) = GetValue(taskCommands, startVector3);
            // Last throws on an empty command array, so a drone needs at least one flight command.
            _endTime = _timeline.Last();
            _endVector3 = _forTaskCmdItemDataArray.Last().EndVector3;
        }

        /// <summary>
        /// Scratch field written by the lookups below; it carries no meaning between calls.
        /// </summary>
        private int tempIndex;

        public Vector3 GetVector3(int time)
        {
            if (time <= 0)
                return _startVector3;
            if (time >= _endTime)
                return _endVector3;
            tempIndex = 0;
            // With segment end times [10, 25], time 10 picks segment 0 and time 11 picks segment
            // 1; segment 1's sample for 11 is its first step away from the position at 10.
            for (var index = 0; index < _timeline.Length; index++)
            {
                if (time <= _timeline[index])
                {
                    tempIndex = index;
                    break;
                }
            }

            return _forTaskCmdItemDataArray[tempIndex].GetVector3(time);
        }

        public Vector3 GetVector3(float time)
        {
            if (time <= 0)
                return _startVector3;
            if (time >= _endTime)
                return _endVector3;
            tempIndex = 0;
            for (var index = 0; index < _timeline.Length; index++)
            {
                // Uses the same boundary rule as the integer overload: a time equal to an end time
                // belongs to the segment ending there, so 10.5 with ends [10, 25] picks segment 1.
                if (time > _timeline[index]) continue;
                tempIndex = index;
                break;
            }

            return _forTaskCmdItemDataArray[tempIndex].GetVector3(time);
        }

        public ForTaskCmdItemData GetForTaskCmdItemData(int time)
        {
            if (time <= 0)
                return _forTaskCmdItemDataArray[0];
            if (time >= _endTime)
                return _forTaskCmdItemDataArray[^1];
            tempIndex = 0;
            for (var index = 0; index < _timeline.Length; index++)
            {
                if (time <= _timeline[index])
                {
                    tempIndex = index;
                    break;
                }
            }

            return _forTaskCmdItemDataArray[tempIndex];
        }

        /// <summary>
        /// 根据时间轴获取指令数据的下标（time在指令开始时候会返回他自己,在指令中间返回的是下一个）
        /// </summary>
        public int GetForTaskCmdItemDataIndex(int time)
        {
            // Only negative times clamp here; time 0 goes through the scan and normally yields the
            // first segment.
            if (time < 0)
                return 0;
            if (time >= _endTime)
                return _forTaskCmdItemDataArray.Length - 1;
            tempIndex = 0;
            for (var index = 0; index < _timeline.Length; index++)
            {
                if (time <= _timeline[index])
                {
                    tempIndex = index;
                    break;
                }
            }

            return tempIndex;
        }

        public TaskType GetTaskType(int time)
        {
            // Outside the command span the type is fixed rather than read: Cal before the start
            // and Land from the end time on, whatever the first and last commands are.
            if (time <= 0)
                return TaskType.Cal;
            if (time >= _endTime)
                return TaskType.Land;
            var tempIndex = 0;
            for (var index = 0; index < _timeline.Length; index++)
            {
                if (time <= _timeline[index])
                {
                    tempIndex = index;
                    break;
                }
            }

            return _forTaskCmdItemDataArray[tempIndex].TaskType;
        }

        public TaskType GetTaskType(float time)
        {
            if (time <= 0)
                return TaskType.Cal;
            if (time >= _endTime)
                return TaskType.Land;
            var tempIndex = 0;
            for (var index = 0; index < _timeline.Length; index++)
            {
                if (time > _timeline[index]) continue;
                tempIndex = index;
                break;
            }

            return _forTaskCmdItemDataArray[tempIndex].TaskType;
        }

        private static (int[], ForTaskCmdItemData[]) GetValue([NotNull] TaskCommand[] taskCommandArray, Vector3 startVector3)
        {
            var times = new int[taskCommandArray.Length];
            var forTaskCmdItemDataArray = new ForTaskCmdItemData[taskCommandArray.Length];
            var index = 0;
            // Each segment starts where and when the previous one ended, so positions stay
            // continuous across commands.
            var lastVector3 = startVector3;
            var lastTime = 0;
            foreach (var taskCommand in taskCommandArray)
            {
                var forTaskCmdItemData = new ForTaskCmdItemData(taskCommand, lastTime, lastVector3);
                times[index] = taskCommand.time;
                forTaskCmdItemDataArray[index] = forTaskCmdItemData;
                lastVector3 = forTaskCmdItemData.EndVector3;
                lastTime = taskCommand.time;
                index++;
            }

            return (times, forTaskCmdItemDataArray);
        }
    }
}
