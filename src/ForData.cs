/*
 * Builds a precomputed flight path and a light timeline for every drone of a formation command,
 * then answers position and colour queries by drone code and time. Construction converts each item
 * command once through GetValue. Lookups then delegate to ForTaskCmdData for positions and to
 * ForDevCmdData for colours, and those objects keep their own search state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace SolraDor
{
    public class ForData
    {
        private readonly Dictionary<int, Tuple<ForTaskCmdData, ForDevCmdData>> _forItemDic;
        /// <summary>
        /// The aggregate end times use LINQ Max, so they throw when the formation has no items.
        /// </summary>
        public int TaskCmdEndTime => _forItemDic.Values.Select(result => result.Item1).Max(p => p.EndTime);

        public int DevCmdEndTime => _forItemDic.Values.Select(result => result.Item2).Max(p => p.EndTime);

        public int EndTime => _forItemDic.Values.Select(result => Mathf.Max(result.Item1.EndTime, result.Item2.EndTime)).Max();
        /// <summary>
        /// Builds a new dictionary on every read, sharing the same ForTaskCmdData instances as the
        /// internal map.
        /// </summary>
        public Dictionary<int, ForTaskCmdData> ForTaskCmdDataDic => _forItemDic.ToDictionary(k => k.Key, v => v.Value.Item1);
        public Dictionary<int, Tuple<ForTaskCmdData, ForDevCmdData>> ForItemDic => _forItemDic;

        public ForData(FormationCommand formationCommand)
        {
            _forItemDic = GetValue(formationCommand);
        }

        /// <summary>
        /// Throws KeyNotFoundException for a drone code that is not in the formation.
        /// </summary>
        public Vector3 GetVector3(int index, int time)
        {
            return _forItemDic[index].Item1.GetVector3(time);
        }

        public Vector3 GetVector3(int index, float time)
        {
            return _forItemDic[index].Item1.GetVector3(time);
        }

        public Color32? GetColor32(int index, int time)
        {
            return _forItemDic[index].Item2.GetColor32(time);
        }

        public Color32? GetColor32(int index, float time)
        {
            return _forItemDic[index].Item2.GetColor32(time);
        }

        private static Dictionary<int, Tuple<ForTaskCmdData, ForDevCmdData>> GetValue([NotNull] FormationCommand formationCommand)
        {
            var resultDic = new Dictionary<int, Tuple<ForTaskCmdData, ForDevCmdData>>();
            foreach (var (droneCode, taskCommands, devCommands, startPosition) in formationCommand.itemCommands)
            {
                // A start position holds two numbers taken as x and z on the ground plane at y =
                // 0, so (3, 4) becomes (3, 0, 4); with no start position the drone starts at the
                // origin.
                var startVector3 = startPosition == null ? Vector3.zero : new Vector3(startPosition.Item1, 0, startPosition.Item2);
                // Add throws on a repeated drone code, so each drone must appear only once.
                resultDic.Add(droneCode, Tuple.Create(new ForTaskCmdData(taskCommands, startVector3), new ForDevCmdData(devCommands)));
            }

            return resultDic;
        }
    }
}
