/*
 * Shows one preview drone entity per entry of a ForData's task commands, and keeps the shown
 * drones' logic keyed by an identity counted from 1. Showing and hiding go through TaskSingleton's
 * batched entity tasks. Their continuations log failures, return each task info to ReferencePool
 * and update the dictionary. InitComponent must run first, because it creates that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameFramework;
using SyriLia.UnityTasks;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class PreviewDroneComponent : GameFrameworkComponent
    {
        private Dictionary<int, PreviewDroneLogic> _droneEntityDic;

        public int DroneCount => _droneEntityDic.Count;

        /// <summary>
        /// Exposes the live dictionary, so changes made through it affect DroneCount and
        /// HideAllDroneTask.
        /// </summary>
        public Dictionary<int, PreviewDroneLogic> DroneEntityDic => _droneEntityDic;
        
        public void InitComponent()
        {
            _droneEntityDic = new Dictionary<int, PreviewDroneLogic>();
        }

        public UnityTask ShowDroneTask(ForData forData , float collideCheckValue ,bool showRange, bool showNum)
        {
            List<PreviewDroneData> previewEntityDataList = new List<PreviewDroneData>();
            
            // Identities follow the dictionary's enumeration order, while Index keeps each
            // original key. Identities restart at 1 on every call, so a second call without hiding
            // first overwrites entries 1..n and leaves any higher ones in place.
            var identity = 1;           //entity标识符从1开始
            foreach (var kv in forData.ForTaskCmdDataDic)
            {
                var index = kv.Key;
                var forTaskCmdData = kv.Value;
                var previewDroneData = new PreviewDroneData(EntityUtility.GenerateSerialID(), 501)
                {
                    Identity = identity,
                    Index = index,
                    Position = forTaskCmdData.StartVector3,
                    Color = Color.black,
                    CollideRange = collideCheckValue,
                    ShowRange = showRange,
                    ShowNum = showNum,
                };

                identity ++;
                previewEntityDataList.Add(previewDroneData);
            }

            return InternalShowEntitiesTask(previewEntityDataList.ToArray());
        }

        /// <summary>
        /// 隐藏无人机并清除对应数据
        /// </summary>
        /// <returns></returns>
        public UnityTask HideAllDroneTask()
        {
            // IDs are gathered before the task starts, so drones added afterwards are not hidden.
            var array = _droneEntityDic.Values
                .Select(entity => entity.ID)
                .ToArray();
            
            return TaskSingleton.Instance
                .HideEntities(array, 50)
                .ContinueWith((t) =>
                {
                    // On fault or cancel the dictionary is left as it was. On completion it is
                    // emptied, even when some entities failed to hide.
                    if (t.IsFaulted)
                    {
                        Log.Error($"Hide entities failure, message: {t.Exception}.");
                        return;
                    }

                    if (t.IsCanceled)
                    {
                        Log.Error("Hide entities timeout.");
                        return;
                    }

                    var hideEntityTaskInfos = t.Result;
                    foreach (var hideEntityTaskInfo in hideEntityTaskInfos)
                    {
                        if (!hideEntityTaskInfo.IsSuccess)
                        {
                            Log.Error("Hide entity " + hideEntityTaskInfo.EntityAssetName + " failure.");
                        }

                        // Task infos go back to the pool, so no reference to them may be kept past
                        // this loop.
                        ReferencePool.Release(hideEntityTaskInfo);
                    }
                    _droneEntityDic.Clear();
                });
        }
        
        private UnityTask InternalShowEntitiesTask(params PreviewDroneData[] previewDroneDataArray)
        {
            var assetName = EntityUtility.GetAssetName(501);
            var logicType = typeof(PreviewDroneLogic);
            var showEntityTuples = previewDroneDataArray.Select(data =>
            {
                // The drone data is passed as user data and comes back on each task info, where it
                // is cast back to find its identity.
                return Tuple.Create(data.ID, logicType, assetName, "PreviewDrone", Constant.AssetPriority.DroneAsset, data as object);
            }).ToArray();

            return TaskSingleton.Instance
                .ShowEntities(showEntityTuples, 20)
                .ContinueWith((t) =>
                {
                    if (t.IsFaulted)
                    {
                        Log.Error($"Show entities failure, message: {t.Exception}.");
                        return;
                    }

                    if (t.IsCanceled)
                    {
                        Log.Error("Show Entities timeout.");
                        return;
                    }

                    var showEntityTaskInfos = t.Result;
                    foreach (var showEntityTaskInfo in showEntityTaskInfos)
                    {
                        // Only drones shown successfully are added. Failures are logged and left
                        // out, so DroneCount can be lower than the number requested.
                        if (!showEntityTaskInfo.IsSuccess)
                        {
                            Log.Error("Show entity " + showEntityTaskInfo.EntityAssetName + " failure, message: " + showEntityTaskInfo.ErrorMessage + ".");
                        }
                        else
                        {
                            var data = showEntityTaskInfo.UserData as PreviewDroneData;
                            var logic = showEntityTaskInfo.Entity.Logic as PreviewDroneLogic;
                            _droneEntityDic[data.Identity] = logic;
                            logic.SetEntityData(data);
                        }

                        ReferencePool.Release(showEntityTaskInfo);
                    }
                });
        }
    }
}
