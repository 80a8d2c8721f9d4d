/*
 * Keeps a registry of the scene's drones, keyed by an internal ID, with a DroneData record and a
 * separate display number for each drone. Every change is passed on to two scene components: one
 * holds the drone objects and one holds their timeline entries. IDs come from a running counter,
 * and display numbers are the lowest unused positive integer, so the two values are independent.
 * Single loads build the scene objects first and register the drone only when they finish; batch
 * loads register everything first. Unloading removes the registry entries before tearing anything
 * down, and selection changes also reach the procedure's UI, path and command controllers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SyriLia.UnityTasks;
using UnityEngine;

namespace SolraDor.Design
{
  public class DroneController
  {
    private readonly ProcedureDesign _procedureDesign;
    private readonly DesignPathComponent _designPathComponent;
    private readonly DroneItemComponent _droneItemComponent;
    private readonly DroneTimeItemComponent _droneTimeItemComponent;
    /// <summary>
    /// _numberDic maps drone ID to display number, and _droneNumbers holds the same numbers as a
    /// list for free-number searches; AddNewNumber and RemoveNumber are the only places that keep
    /// the two in step.
    /// </summary>
    private readonly Dictionary<int, int> _numberDic;
    private readonly List<int> _droneNumbers;
    private readonly Dictionary<int, DroneData> _droneDataDic;
    
    /// <summary>
    /// Only UnloadAllDronesCor resets this counter.
    /// </summary>
    private int _droneSerialID = 1;//用于存储当前用绿点创建的无人机数量，无人机id从1开始，依次递增，用来赋值给无人机需要清除
    
    public Dictionary<int, DroneData> DroneDataDic => _droneDataDic;

    public DroneController(ProcedureDesign procedureDesign)
    {
      _procedureDesign = procedureDesign;
      _designPathComponent = GameEntry.DesignPathComponent;
      _droneItemComponent = GameEntry.DroneItemComponent;
      _droneTimeItemComponent = GameEntry.DroneTimeItemComponent;
      _numberDic = new Dictionary<int, int>();
      _droneNumbers = new List<int>();
      _droneDataDic = new Dictionary<int, DroneData>();
    }

    /// <summary>
    /// The map entry is overwritten, but the list only grows, so renumbering must call RemoveNumber
    /// first or the old number stays reserved.
    /// </summary>
    private void AddNewNumber(int droneID, int newNumber)
    {
      _numberDic[droneID] = newNumber;
      _droneNumbers.Add(newNumber);
    }
    
    /// <summary>
    /// Throws KeyNotFoundException for an ID with no number. List.Remove drops only the first
    /// match, so if two drones share a number it stays reserved.
    /// </summary>
    private void RemoveNumber(int droneID)
    {
      var oldNumber = _numberDic[droneID];
      _numberDic.Remove(droneID);
      _droneNumbers.Remove(oldNumber);
    }

    /// <summary>
    /// 从1开始新增，获取_droneSerialID
    /// </summary>
    /// <returns></returns>
    public int NewDroneID()
    {
      // Post-increment returns the current value, then advances: the first call gives 1, the next
      // 2.
      return _droneSerialID++;
    }
    
    /// <summary>
    /// 获取新的无人机编号，默认从1开始依次获取没有被使用过的数字编号
    /// </summary>
    /// <returns></returns>
    public int NewDroneNumber()
    {
      // Linear search for the smallest free number: with {1,2,4} in use it returns 3, with {1,2,3}
      // it returns 4.
      for (int i = 1; i < int.MaxValue; i++)
      {
        if (!_droneNumbers.Contains(i)) return i;
      }

      return -1;//没有可用的编号
    }
    
    public DroneData[] GetAllDroneDatas()
    {
      return _droneDataDic.Values.ToArray();
    }

    public DroneData GetDroneData(int droneID)
    {
      // Throws for an unknown ID, whereas the setters below ignore unknown IDs through
      // TryGetValue.
      return _droneDataDic[droneID];
    }

    /// <summary>
    /// 获取时间轴上无人机的运行位置
    /// </summary>
    /// <param name="droneID"></param>
    /// <returns></returns>
    public Vector3 GetRuntimePos(int droneID)
    {
      return _droneTimeItemComponent.GetRuntimePos(droneID);
    }
    
    public void SetEntityValues(int droneID, Vector3 entityPos, Color32 entityColor, bool triggerEnable)
    {
      _droneTimeItemComponent.SetRunTimeEntityValues(droneID, entityPos, entityColor, triggerEnable);
    }

    public void SetDroneNumber(int droneID, int newNumber)
    {
      if (_droneDataDic.TryGetValue(droneID, out var data))
      {
        data.droneNumber = newNumber;
        // Frees the old number before reserving the new one; if both are equal the net state is
        // unchanged.
        RemoveNumber(droneID);
        AddNewNumber(droneID, newNumber);
        // 让二维图中无人机编号也进行相应的更新
        _droneTimeItemComponent.SetDroneNumber(droneID, newNumber);
      };
    }
    
    public void SetDronePosition(int droneID, Vector3 position)
    {
      if (_droneDataDic.TryGetValue(droneID, out var data))
      {
        data.originalPos = position;
        _droneItemComponent.SetDronePosition(droneID, position);
      };
    }

    public bool CanAddDrone(Vector3 position)
    {
      foreach (var item in _droneDataDic.Values)
      {
        var distance = Vector3.Distance(position, item.originalPos);
        if (distance < Constant.MIN_DRONE_DISTANCE) return false;
      }

      return true;
    }
    
    /// <summary>
    /// 显示所有无人机编号
    /// </summary>
    public void SetAllShowNum(bool showNum)
    {
      // Keys are copied to an array so the loop iterates over a snapshot.
      var droneIDs = _droneDataDic.Keys.ToArray();
      foreach (var droneID in droneIDs)
      {
        _droneTimeItemComponent.SetShowNum(droneID, showNum);
      }
    }

    /// <summary>
    /// 显示无人机实物
    /// </summary>
    public void SetAllShowDrone(bool showDrone)
    {
      var droneIDs = _droneDataDic.Keys.ToArray();
      foreach (var droneID in droneIDs)
      {
        _droneItemComponent.SetGroupActive(droneID, showDrone);
      }
    }

    /// <summary>
    /// 设置所有无人机运行时的脚本点是否显示
    /// </summary>
    public void SetShowTrigger(bool showTrigger)
    {
      var droneIDStrArray = _droneDataDic.Keys.ToArray();
      foreach (var droneID in droneIDStrArray)
      {
        _droneTimeItemComponent.SetShowTrigger(droneID, showTrigger);
      }
    }
    
    /// <summary>
    /// 仅让无人机取消选中，不影响其它关联
    /// </summary>
    /// <param name="droneID"></param>
    public void DeselectDroneOnly(int droneID)
    {
      // -1 means no drone is selected, so nothing is touched.
      if (droneID == -1) return;
      _droneItemComponent.DeselectDroneOnly(droneID);
      _procedureDesign.UIController.DeselectDrone(droneID);
      
      // 隐藏无人机路径
      var showAllPath = _procedureDesign.ShowAllPath;
      var showOnePath = _procedureDesign.ShowOnePath;
      // The path is hidden only in single-path mode; when all paths are shown it stays visible.
      if (!showAllPath && showOnePath)
      {
        _designPathComponent.SetPathActive(droneID, false);
      }

      _procedureDesign.CmdController.SetBezierPointSelfActive(droneID, false);
    }

    /// <summary>
    /// 仅让无人机选中，不影响其它关联
    /// </summary>
    /// <param name="droneID"></param>
    public void SelectDroneOnly(int droneID)
    {
      if (droneID == -1) return;
      _droneItemComponent.SelectDroneOnly(droneID);
      _procedureDesign.UIController.SelectDrone(droneID);

      // 显示无人机路径
      var showAllPath = _procedureDesign.ShowAllPath;
      var showOnePath = _procedureDesign.ShowOnePath;
      if (!showAllPath && showOnePath)
      {
        _designPathComponent.SetPathActive(droneID, true);
      }
      _procedureDesign.CmdController.SetBezierPointSelfActive(droneID, true);
    }

    /// <summary>
    /// 通过已存在的无人机数据拷贝添加无人机
    /// </summary>
    /// <param name="droneCopied"></param>
    /// <param name="showDrone">选中无人机实物显示</param>
    /// <param name="showTrigger">选中无人机临时脚本点显示</param>
    /// <param name="showNum">选中无人机编号显示</param>
    public UnityTask LoadDroneTask(DroneCopied droneCopied, bool showDrone, bool showTrigger, bool showNum)
    {
      // The copy keeps its own droneID instead of drawing one from NewDroneID. If that ID is
      // already registered, the dictionary entry is overwritten and the number list gains a second
      // entry.
      var newDroneData = droneCopied.DroneData;
      var newDroneID = newDroneData.droneID;

      // Steps run in order: drone object, then timeline entry, then registration. Until the task
      // completes, the drone is absent from DroneDataDic and its number is unreserved, so
      // NewDroneNumber can hand the same number out.
      return UnityTask.Run(() => _droneItemComponent.LoadDroneItemCor(newDroneID, newDroneData, showDrone))
        .ContinueWith(_ => _droneTimeItemComponent.LoadDroneTimeItemCor(newDroneID, newDroneData, showTrigger, showNum))
        .ContinueWith(_ =>
        {
          AddNewNumber(newDroneID, newDroneData.droneNumber);
          _droneDataDic[newDroneID] = newDroneData;
        });
    }
    
    /// <summary>
    /// 通过指令数据添加无人机
    /// </summary>
    /// <param name="newDroneID"></param>
    /// <param name="itemContent"></param>
    /// <param name="showDrone">选中无人机实物显示</param>
    /// <param name="showTrigger">选中无人机临时脚本点显示</param>
    /// <param name="showNum">选中无人机编号显示</param>
    public UnityTask LoadDroneTask(int newDroneID, ItemContent itemContent, bool showDrone, bool showTrigger, bool showNum)
    {
      // The stored coordinates become the original position, and the stored item number becomes
      // the display number.
      var originalPos = new Vector3(itemContent.x, itemContent.y, itemContent.z);
      var droneNumber = itemContent.itemNumber;
      var newDroneData = new DroneData { droneID = newDroneID, droneNumber = droneNumber, originalPos = originalPos };
      
      return UnityTask.Run(() => _droneItemComponent.LoadDroneItemCor(newDroneID, newDroneData, showDrone))
        .ContinueWith(_ => _droneTimeItemComponent.LoadDroneTimeItemCor(newDroneID, newDroneData, showTrigger, showNum))
        .ContinueWith(_ =>
        {
          AddNewNumber(newDroneID, newDroneData.droneNumber);
          _droneDataDic[newDroneID] = newDroneData;
        });
    }
    
    /// <summary>
    /// 通过指令数据批量添加无人机
    /// </summary>
    /// <param name="itemContentTuples"></param>
    public IEnumerator LoadDronesCor((int droneID, ItemContent itemContent)[] itemContentTuples)
    {
      // Each batch drone is registered before any scene object exists, and every drone is passed
      // true for all three flags.
      var droneItemTuples = new List<(int droneID, DroneData, bool)>();
      var droneTimeTuples = new List<(int droneID, DroneData, bool)>();
      foreach (var (droneID, itemContent) in itemContentTuples)
      {
        var originalPos = new Vector3(itemContent.x, itemContent.y, itemContent.z);
        var droneNumber = itemContent.itemNumber;
        var newDroneData = new DroneData { droneID = droneID, droneNumber = droneNumber, originalPos = originalPos };
        droneItemTuples.Add((droneID, newDroneData, true));
        droneTimeTuples.Add((droneID, newDroneData, true));
        AddNewNumber(droneID, newDroneData.droneNumber);
        _droneDataDic[droneID] = newDroneData;
      }
      // All drone objects are loaded as one batch before any timeline entry.
      yield return _droneItemComponent.LoadDroneItemsCor(droneItemTuples.ToArray());
      yield return _droneTimeItemComponent.LoadDroneTimeItemsCor(droneTimeTuples.ToArray());
    }

    public IEnumerator UnloadDroneCor(int droneID)
    {
      // If the ID has no number, RemoveNumber throws and the coroutine stops before the scene
      // objects are unloaded.
      RemoveNumber(droneID);
      _droneDataDic.Remove(droneID);
      yield return _droneItemComponent.UnloadDroneItemCor(droneID);
      yield return _droneTimeItemComponent.UnloadDroneTimeItemCor(droneID);
    }
    
    public IEnumerator UnloadAllDronesCor()
    {
      // IDs restart at 1 after a full clear, so IDs issued earlier can be reused.
      _droneSerialID = 1;
      _numberDic.Clear();
      _droneNumbers.Clear();
      _droneDataDic.Clear();
      yield return _droneItemComponent.UnloadAllDroneItemsCor();
      yield return _droneTimeItemComponent.UnloadAllDroneTimeItemsCor();
    }
  }
}
