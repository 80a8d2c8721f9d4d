/*
 * Finds every moment two drones come within a given distance. It samples each entry of
 * ForTaskCmdDataDic at every millisecond up to TaskCmdEndTime and tests each pair. Each close
 * moment is recorded three ways as a CollideTimeline: per pair in both directions, per drone for
 * contact with any other, and once for the whole show. CollideTimeline merges consecutive
 * milliseconds into inclusive spans, and SetEnd must run after the last sample to flush the open
 * span. The work grows with the duration in milliseconds times the square of the entry count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace SolraDor
{
    public class CollideCheckData
    {
        private readonly float _distance;
        /// <summary>
        /// key = droneIndex1, value.key = droneIndex2
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, CollideTimeline>> _collideValueDic;
        
        /// <summary>
        /// key = droneIndex
        /// </summary>
        private readonly Dictionary<int, CollideTimeline> _collideTimelineDic;
        
        /// <summary>
        /// Null when no pair ever comes within the distance; otherwise its spans cover every
        /// millisecond with at least one close pair.
        /// </summary>
        private readonly CollideTimeline _timeline;

        public float Distance => _distance;
        public Dictionary<int, Dictionary<int, CollideTimeline>> CollideValueDic => _collideValueDic;
        public Dictionary<int, CollideTimeline> CollideTimelineDic => _collideTimelineDic;
        public CollideTimeline Timeline => _timeline;
        
        /// <summary>
        /// The whole sweep runs inside the constructor, so building one costs the full
        /// millisecond-by-pair scan.
        /// </summary>
        public CollideCheckData([NotNull] ForData forData, float distance)
        {
            _distance = distance;
            (_collideValueDic, _collideTimelineDic, _timeline) = GetValue(forData, distance);
        }
        
        private static
            Tuple<Dictionary<int, Dictionary<int, CollideTimeline>>, Dictionary<int, CollideTimeline>, CollideTimeline>
            GetValue([NotNull] ForData forData, float distance)
        {
            Dictionary<int, Dictionary<int, CollideTimeline>> collideValueDic =
                new Dictionary<int, Dictionary<int, CollideTimeline>>();
            Dictionary<int, CollideTimeline> collideTimelineDic = new Dictionary<int, CollideTimeline>();
            CollideTimeline timeline = null;
            var cmdDic = forData.ForTaskCmdDataDic;
            var cmdMsecDuration = forData.TaskCmdEndTime;
            // The keys are copied once into an array, and the positions i and j in this array, not
            // the keys themselves, become the keys of the result dictionaries.
            int[] keys = cmdDic.Keys.ToArray();
            for (int msec = 0; msec < cmdMsecDuration; msec++)
            {
                // j starts after i, so each unordered pair is tested once per millisecond; with
                // fewer than two entries nothing is tested.
                for (int i = 0; i < keys.Length - 1; i++)
                {
                    var positionA = cmdDic[keys[i]].GetVector3(msec);
                    for (int j = i + 1; j < keys.Length; j++)
                    {
                        var positionB = cmdDic[keys[j]].GetVector3(msec);
                        if(GreaterThanDistance(positionA,positionB,distance)) continue;
                        SetCollideTime(ref collideValueDic, i,j,msec);
                        // A drone close to several others in the same millisecond calls SetTime
                        // repeatedly with the same value, and CollideTimeline ignores the repeats.
                        SetCollideTime(ref collideTimelineDic, i,j,msec);

                        if (timeline == null)
                        {
                            timeline = new CollideTimeline(msec);
                        }
                        else
                        {
                            timeline.SetTime(msec);
                        }
                    }
                }
            }

            // SetEnd closes the span still open after the final millisecond; without it the last
            // span of every timeline would be missing from Times.
            foreach (var spans in collideValueDic.Values.SelectMany(dic => dic.Values.ToArray()).ToList())
            {
                spans.SetEnd();
            }

            foreach (var span in collideTimelineDic.Values.ToList())
            {
                span.SetEnd();
            }
            timeline?.SetEnd();
            
            return Tuple.Create(collideValueDic,collideTimelineDic, timeline);
        }
        
        private static void SetCollideTime(
            ref Dictionary<int, Dictionary<int, CollideTimeline>> collideValueDic, 
            int droneIndex1, int droneIndex2, int time)
        {
            // When the outer lookup fails, secondDic comes back null and a new inner dictionary is
            // created; when only the inner lookup fails, the existing one is reused.
            if (collideValueDic.TryGetValue(droneIndex1, out var secondDic) 
                && secondDic.TryGetValue(droneIndex2,out var timeline))
            {
                timeline.SetTime(time);
            }
            else
            {
                timeline = new CollideTimeline(time);
                if (secondDic == null)
                {
                    secondDic = new Dictionary<int, CollideTimeline>();
                    collideValueDic[droneIndex1] = secondDic;
                }
                secondDic[droneIndex2] = timeline;
            }
            
            // The mirrored entry gets its own CollideTimeline, so [a][b] and [b][a] hold equal
            // spans in separate objects.
            if (collideValueDic.TryGetValue(droneIndex2, out secondDic) 
                && secondDic.TryGetValue(droneIndex1,out timeline))
            {
                timeline.SetTime(time);
            }
            else
            {
                timeline = new CollideTimeline(time);
                if (secondDic == null)
                {
                    secondDic = new Dictionary<int, CollideTimeline>();
                    collideValueDic[droneIndex2] = secondDic;
                }
                secondDic[droneIndex1] = timeline;
            }
        }
        
        private static void SetCollideTime(ref Dictionary<int, CollideTimeline> collideValueDic, 
            int droneIndex1, int droneIndex2, int time)
        {
            if (collideValueDic.TryGetValue(droneIndex1,out var timeline))
            {
                timeline.SetTime(time);
            }
            else
            {
                collideValueDic[droneIndex1] = new CollideTimeline(time);
            }
            
            if (collideValueDic.TryGetValue(droneIndex2,out timeline))
            {
                timeline.SetTime(time);
            }
            else
            {
                collideValueDic[droneIndex2] = new CollideTimeline(time);
            }
        }
        
        /// <summary>
        /// Returns true when the points are farther apart than distance, so exactly distance counts
        /// as close; the per-axis checks reject far pairs before squaring. Example: with distance 1
        /// and difference (0.8, 0.8, 0), each axis passes, but 1.28 &gt; 1, so the pair is not
        /// close.
        /// </summary>
        private static bool GreaterThanDistance(Vector3 a, Vector3 b, float distance)
        {
            var value = a - b;
            if(Mathf.Abs(value.x)>distance) return true;
            if(Mathf.Abs(value.y)>distance) return true;
            if(Mathf.Abs(value.z)>distance) return true;
            
            return Vector3.SqrMagnitude(value) > distance * distance;
        }

    }

    /// <summary>
    /// Collects increasing integer times into inclusive spans. Example: created at 5, then SetTime
    /// 6, 7 and 10, then SetEnd gives Times (5,7) and (10,10).
    /// </summary>
    public class CollideTimeline
    {
        private readonly List<Tuple<int,int>> _times;
        private int _startTime;
        private int _curTime;
        public List<Tuple<int,int>> Times=>_times;

        public CollideTimeline(int time)
        {
            _times = new List<Tuple<int,int>>();
            _startTime= _curTime=time;
        }

        public void SetTime(int time)
        {
            // Times at or before the current one are ignored, so values must arrive in increasing
            // order to be counted.
            if (time <= _curTime) return;
            if (time == _curTime+1)
            {
                _curTime = time;
                return;
            }
            _times.Add(Tuple.Create(_startTime,_curTime));
            _startTime= _curTime=time;
        }

        public void SetEnd()
        {
            _times.Add(Tuple.Create(_startTime,_curTime));
            _startTime = _curTime = -1;
        }
    }
}
