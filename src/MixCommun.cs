/*
 * Combines one WiFi agent with one serial agent for each matching USB device, so the rest of the
 * program can drive drones through a single ICommun. A drone is added to the shared `_cnctDrones`
 * table when formation info arrives from it on either link, and it is removed once both links have
 * reported it lost. Per-drone commands go over WiFi when that link is up, otherwise to the USB
 * agent that last heard the drone. Sending a formation splits the packs by link and records the
 * checksum each drone should report. Once both links finish sending, the checksum timer is armed
 * and incoming formation info feeds it until it completes or reports empty. `Start` must run
 * before any other member, because it builds the timers and the agents.
 */
using static SyriLia.Commun.SerialCommun;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Net;
using GameFramework;
using UnityGameFramework.Runtime;
using SyriLia.UnityTasks;
using SyriLia.Commun;
using DG.Tweening;
using System.Net.Sockets;

namespace SolraDor
{
    public class MixCommun : ICommun
    {
        /// <summary>
        /// Link record for one drone. A record stays in `_cnctDrones` only while at least one of
        /// `wifiCnct` or `usbCnct` is true. `usbAgentIndex` is a position in `_usbAgents` and only
        /// means something while `usbCnct` is set.
        /// </summary>
        private class CnctDrone
        {
            public int droneId;
            public bool wifiCnct;
            public bool usbCnct;
            public int usbAgentIndex;
        }
        private readonly WifiAgent _wifiAgent;
        private readonly List<USBAgent> _usbAgents;
        private ConnectTimer _connectTimer;
        private CheckCodeTimer _checksumTimer;
        private LightRGBManager _lightRGBManager;
        private readonly List<CnctDrone> _cnctDrones;
        private bool _checksum;
        /// <summary>
        /// Expected (plain, CRC) check codes for each drone in the current formation send. USB
        /// sends fill it by communId, and WiFi fills it by droneId through `OnWifiAddChecksum`.
        /// `StartSendFormation` clears it at the start of each send.
        /// </summary>
        private readonly Dictionary<int, (uint, uint)> _droneChecksumDic;
        /// <summary>
        /// These two flags gate the checksum phase. Whichever link finishes second sees the other
        /// flag already true and arms `_checksumTimer`.
        /// </summary>
        private bool _wifiSendFrmCompleted;
        private bool _usbSendFrmCompleted;
        private int _resendTaskTimes;
        private readonly ProcedureController _procedureController;
        /// <summary>
        /// Counts USB agents whose open failed. Failure is reported to the controller only when
        /// this count equals the number of agents.
        /// </summary>
        private int _openFailCount;
        private int _closeCount;
        /// <summary>
        /// Only wires callbacks and opens nothing. Some WiFi events go straight to the controller,
        /// while disconnect, receive, send completion and checksum events pass through this class
        /// so it can update the link table and checksum state.
        /// </summary>
        public MixCommun(ProcedureController procedureController,  IPAddress wifiAddress)
        {
            this._procedureController = procedureController;
            _cnctDrones = new List<CnctDrone>();
            _droneChecksumDic = new Dictionary<int, (uint, uint)>();
            _usbAgents = new List<USBAgent>();
            _wifiAgent = new WifiAgent(wifiAddress)
            {
                OnNetworkStatusChanged = procedureController.OnNetworkStatusChanged,
                OnDisconnected = OnWifiDisconnected,
                OnSigQuality = procedureController.OnWifiSigQuaCallback,
                OnReceived = OnWifiReceived,
                OnSendRGBCmdCompleted = procedureController.OnSendRGBCmdCompleted,
                OnSendFrmCompleted = OnWifiSendFrmCompleted,
                OnAddChecksum = OnWifiAddChecksum,
                StartCheck = OnWifiStartCheck,
                OnSendClearCmdCompleted = procedureController.OnSendClearCmdCompleted,
                OnSendStartTaskCmdCompleted = procedureController.OnSendStartTaskCmdCompleted,
                OnSendLandTaskCmdCompleted = procedureController.OnSendLandTaskCmdCompleted,
            };
        }

        public void Start()
        {
            // The timers must exist before any agent starts, because the receive handlers call
            // `_connectTimer` and `_checksumTimer`.
            InitTimer();
            _wifiAgent.Start();

            // The VID and PID lists are paired by position. A device matches only when its vendor
            // equals `vids[i]` and its product equals `pids[i]` at the same `i`. For example, with
            // "A|B" and "1|2", (A,1) and (B,2) match but (A,2) does not.
            string[] vids = GameEntry.ConstantComponent.CommunSerialVID.Split('|');
            string[] pids = GameEntry.ConstantComponent.CommunSerialPID.Split('|');
            var deviceInfo = CommunUtility.GetConnectedDeviceList(SerialDeviceType.USB);
            deviceInfo = deviceInfo.Where(dev =>
            {
                for (int i=0; i< vids.Length; i++)
                {
                    if (dev.Vendor == vids[i] && dev.Product == pids[i])
                    {
                        return true;
                    }
                }
                return false;
            }).ToArray();

            // With no matching device, open is reported as failed, but the WiFi agent started
            // above keeps running.
            if (deviceInfo.Length == 0)
            {
                _procedureController.OnOpenCompleted(false);
                Log.Error("Not find serial port device.");
                return;
            }
            _openFailCount = 0;
            var deltaTime = _procedureController.CurLPMode.SerialDeltaTime;
            for (int i =0; i < deviceInfo.Length; i++)
            {
                // Copies the loop variable so each agent's callbacks capture their own index. A
                // closure over `i` would see the final loop value.
                int index = i;
                // The open callback reports success as soon as any single agent opens. Failure is
                // reported only after every agent has failed.
                USBAgent agent = new USBAgent(success =>
                {
                    if (success)
                    {
                        _procedureController.OnOpenCompleted(true);
                        return;
                    }
                    _openFailCount++;
                    if (_openFailCount == _usbAgents.Count)
                    {
                        _procedureController.OnOpenCompleted(false);
                    }
                }, status =>
                {
                    if (status)
                    {
                        _procedureController.OnUSBStatusChanged(true);
                        return;
                    }
                    _closeCount++;
                    if (_closeCount == _usbAgents.Count)
                    {
                        _procedureController.OnUSBStatusChanged(false);
                    }
                }, deltaTime)
                {
                    OnDisconnected = OnUsbDisconnected,
                    OnSigQuality = _procedureController.OnUsbSigQuaCallback,
                    OnReceived = formationInfo=>
                    {
                        OnUsbReceived(index, formationInfo);
                    },
                    OnSendRGBCmdCompleted = _procedureController.OnSendRGBCmdCompleted,
                    OnOneKeyCalCompleted = _procedureController.OnOneKeyCalCompleted,
                    OnUpdateOneKeyCal = (ag0pos, ag1pos, ag2pos, ag3pos) =>
                    {
                        _procedureController.OnUpdateOneKeyCal(index, ag0pos, ag1pos, ag2pos, ag3pos);
                    },
                    OnUpdateTag = _procedureController.OnUpdateTag
                };
                // Agents are added in device order, so `index` equals the agent's position in
                // `_usbAgents`. `usbAgentIndex` relies on this to look agents up.
                agent.Start(deviceInfo[i].PortName);
                _usbAgents.Add(agent);
            }
        }
        /// <summary>
        /// Assumes `Start` has run, since the timers and light manager are created in `InitTimer`.
        /// Timers are unsubscribed and deregistered before the agents close.
        /// </summary>
        public void Close()
        {
            _wifiAgent.Close();
            _connectTimer.Unsubscribe();
            _connectTimer.DeregisterTimer();
            _checksumTimer.Unsubscribe();
            _checksumTimer.DeregisterTimer();
            _lightRGBManager.Clear();
            foreach (var agent in _usbAgents)
            {
                agent.Close();
            }
        }
        public bool SendStartCmd()
        {
            // If any USB agent has `Timing` equal to 0, takeoff is refused for all drones and a
            // dialog is shown. The start command is sent only over USB.
            if (_usbAgents.Any(p => p.Timing == 0))
            {
                GameEntry.UIComponent.ShowConfirmDialog(MessageType.UnopenedOrNotCalCompleted);
                return false;
            }

            var msg = GameEntry.LocalizationComponent.GetString(MessageType.SendTakeOffCmd);
            TipShowForm.Instance.AddTipMessage(msg);

            foreach (var agent in _usbAgents)
            {
                agent.SendStartCmd();
            }

            return true;
        }

        public void SendLandCmd(int droneId)
        {
            var msg = GameEntry.LocalizationComponent.GetString(MessageType.SendLandCmd);
            TipShowForm.Instance.AddTipMessage(msg);
            // Routing rule used by the per-drone commands: WiFi wins over USB. A drone with no
            // record gets only a log entry.
            var model = _cnctDrones.FirstOrDefault(p => p.droneId == droneId);
            if (model != null)
            {
                if (model.wifiCnct)
                {
                    _wifiAgent.SendLandCmd(droneId);
                }
                else if (model.usbCnct)
                {
                    _usbAgents[model.usbAgentIndex].SendLandCmd(droneId);
                }
            }
            else
            {
                Log.Error($"Send land command failure, can not find droneId {droneId} of the device.");
            }
        }

        /// <summary>
        /// Differs from `SendLandCmd` only in the tip text; it sends the same land command over the
        /// same route.
        /// </summary>
        public void SendEfenceLandCmd(int droneId)
        {
            var msg = GameEntry.LocalizationComponent.GetString(MessageType.SendEfenceLandCmd);
            TipShowForm.Instance.AddTipMessage(msg);
            var model = _cnctDrones.FirstOrDefault(p => p.droneId == droneId);
            if (model != null)
            {
                if (model.wifiCnct)
                {
                    _wifiAgent.SendLandCmd(droneId);
                }
                else if (model.usbCnct)
                {
                    _usbAgents[model.usbAgentIndex].SendLandCmd(droneId);
                }
            }
            else
            {
                Log.Error($"Send land command failure, can not find droneId {droneId} of the device.");
            }
        }

        /// <summary>
        /// Broadcast with no table lookup: every USB agent and the WiFi agent get an untargeted
        /// land command.
        /// </summary>
        public void SendLandAllCmd()
        {
            var msg = GameEntry.LocalizationComponent.GetString(MessageType.SendLandCmd);
            TipShowForm.Instance.AddTipMessage(msg);
            foreach (var agent in _usbAgents)
            {
                agent.SendLandCmd();
            }

            _wifiAgent.SendLandCmd();
        }

        public void SendTakeOffAllCmd()
        {
            TipShowForm.Instance.AddTipMessage("Send take off all command.");

            foreach (var agent in _usbAgents)
            {
                agent.SendTakeOffCmd();
            }
            _wifiAgent.SendTakeOffCmd();
        }

        public void StartLightRGBCmd(int droneId)
        {
            _lightRGBManager.Execute(droneId);
        }

        /// <summary>
        /// Unlike the array overload, an unknown drone is silently ignored. A drone not on WiFi
        /// gets the light command from every USB agent, not only from its `usbAgentIndex` agent.
        /// </summary>
        public void SendOneLightRGBCmd(int droneID, Color32 color32)
        {
            var isWifi = _cnctDrones.FirstOrDefault(drone => drone.droneId == droneID);
            if (isWifi == null)
            {
                return;
            }
            if (isWifi.wifiCnct)
            {
                _wifiAgent.SendLightCmd(droneID, color32);
            }
            else
            {
                foreach (var agent in _usbAgents)
                {
                    agent.SendLightCmd(droneID, color32);
                }
            }
        }

        public void SendLightRGBCmd(int[] droneIDs, Color32 color32)
        {
            // WiFi drones are lit one by one. The whole id list, WiFi drones included, is then
            // passed to every USB agent.
            foreach (int droneId in droneIDs)
            {
                var isWifi = _cnctDrones.FirstOrDefault(drone => drone.droneId == droneId)?.wifiCnct == true;
                if (isWifi)
                {
                    _wifiAgent.SendLightCmd(droneId, color32);
                }
            }
            foreach (var agent in _usbAgents)
            {
                agent.SendAllLightCmd(droneIDs, color32);
            }
        }

        /// <summary>
        /// Each pack is (task commands, device commands, droneId, useNewTaskItem). Packs for drones
        /// missing from `_cnctDrones` are dropped without any expected checksum, so they take no
        /// part in the check.
        /// </summary>
        public void SendCommands(List<(TaskCommand[], DevCommand[], int, bool)> packList, int resendTaskTimes)
        {
            _resendTaskTimes = resendTaskTimes;
            string message =  GameEntry.LocalizationComponent.GetString(MessageType.IsSendingFrmTask, resendTaskTimes);
            GameEntry.UIComponent.ShowLoading(message);
            // Resets the flags and the expected checksums before any send, so a reply left over
            // from an earlier send cannot satisfy this one.
            StartSendFormation();
            var wifiPackList = new List<(TaskCommand[], DevCommand[], int, bool)>();
            var usbPackList = new List<Tuple<int, (TaskCommand[], DevCommand[], int, bool)>>();
            foreach (var pack in packList)
            {
                int droneId = pack.Item3;
                var model = _cnctDrones.FirstOrDefault(p => p.droneId == droneId);
                if (model != null)
                {
                    if (model.wifiCnct)
                    {
                        wifiPackList.Add(pack);
                    }
                    else if (model.usbCnct)
                    {
                        usbPackList.Add(new Tuple<int, (TaskCommand[], DevCommand[], int, bool)>(model.usbAgentIndex, pack));
                    }
                }
            }
            // A link with nothing to send is marked done at once, so the other link's completion
            // alone can start checking.
            if (wifiPackList.Count == 0)
            {
                _wifiSendFrmCompleted = true;
            }
            else
            {
                _wifiAgent.SendCommands(wifiPackList);
            }           
            if (usbPackList.Count == 0)
            {
                _usbSendFrmCompleted = true;
                if (_wifiSendFrmCompleted)
                {
                    message = GameEntry.LocalizationComponent.GetString(MessageType.IsCheckingChecksum);
                    GameEntry.UIComponent.ShowLoading(message);
                    _checksum = true;
                    _checksumTimer.RegisterTimer();
                }
            }
            else
            {
                foreach (var packTuple in usbPackList)
                {
                    (int usbAgentIndex, (TaskCommand[] taskCmds, DevCommand[] devCmds, int droneId, bool useNewTaskItem)) = packTuple;
                    // The USB agent returns the id and codes it used, and these are stored under
                    // the returned communId. Replies are looked up by formation droneId, so the
                    // two have to agree.
                    var (communId, checkCode, crcCheckCode) = _usbAgents[usbAgentIndex].SendFormationCommand((taskCmds, devCmds, droneId, useNewTaskItem));
                    _droneChecksumDic[communId] = (checkCode, crcCheckCode);
                }
                // The wait time is (total commands + 3 per pack) × SerialDeltaTime. For example,
                // packs with 10+2 and 5+0 commands give (17 + 6) × 20 = 460 ms when
                // SerialDeltaTime is 20.
                int deltaTime = (usbPackList.Select(p => p.Item2.Item1.Length + p.Item2.Item2.Length).Sum() + 3 * usbPackList.Count) * _procedureController.CurLPMode.SerialDeltaTime;
                _procedureController.StartSendCommand(deltaTime);
                // After the wait, USB is treated as sent; no completion signal from the agents is
                // awaited. If WiFi is still sending, its completion callback starts the check
                // instead.
                UnityTask.Delay(new TimeSpan(0, 0, 0, 0, deltaTime)).ContinueWith(_ =>
                {
                    _procedureController.StopSendCommand();
                    _usbSendFrmCompleted = true;
                    if (_wifiSendFrmCompleted)
                    {
                        message = GameEntry.LocalizationComponent.GetString(MessageType.IsCheckingChecksum);
                        GameEntry.UIComponent.ShowLoading(message);
                        _checksum = true;
                        _checksumTimer.RegisterTimer();
                    }
                });                
            }
        }

        /// <summary>
        /// Calibration is sent only to agents that report `IsOpened`.
        /// </summary>
        public void OneKeyCal()
        {
            foreach (var agent in _usbAgents)
            {
                if (agent.IsOpened)
                {
                    agent.OneKeyCal();
                }
            }
        }

        public void SendReadTaskCmd(int[] droneIDs)
        {
            foreach (var droneId in droneIDs)
            {
                var model = _cnctDrones.FirstOrDefault(drone => drone.droneId == droneId);
                if (model == null)
                {
                    continue;
                }
                if (model.wifiCnct)
                {
                    _wifiAgent.SendReadTaskCmd(droneId);
                }
                else if (model.usbCnct)
                {
                    // A drone on USB gets the read request from every USB agent, not only the one
                    // at its `usbAgentIndex`.
                    foreach (var agent in _usbAgents)
                    {
                        agent.SendReadTaskCmd(droneId);
                    }
                }
            }
        }

        public void SendWriteTaskCmd(int[] droneIDs, string caseID)
        {
            foreach (var droneId in droneIDs)
            {
                var model = _cnctDrones.FirstOrDefault(drone => drone.droneId == droneId);
                if (model == null)
                {
                    continue;
                }
                if (model.wifiCnct)
                {
                    _wifiAgent.SendWriteTaskCmd(droneId, caseID);
                }
                else if (model.usbCnct)
                {
                    // Same fan-out as the read command: every USB agent sends the write for a
                    // USB-only drone.
                    foreach (var agent in _usbAgents)
                    {
                        agent.SendWriteTaskCmd(droneId, caseID);
                    }
                }
            }
        }

        /// <summary>
        /// Yaw commands are untargeted broadcasts on WiFi and on every USB agent.
        /// </summary>
        public void SendOpenAllYawCmd()
        {          
            _wifiAgent.SendOpenAllYawCmd();
            foreach (var agent in _usbAgents)
            {
                agent.SendOpenAllYawCmd();
            }
        }

        public void SendCloseAllYawCmd()
        {        
            _wifiAgent.SendCloseAllYawCmd();
            foreach (var agent in _usbAgents)
            {
                agent.SendCloseAllYawCmd();
            }
        }

        private void InitTimer()
        {
            int uwbHz = GameEntry.ConstantComponent.UwbHZ;
            int wifiHz = GameEntry.ConstantComponent.WifiHZ;
            // Uses the larger of the two constants as the connect timer's first argument. For
            // example, UwbHZ 10 and WifiHZ 20 give 20.
            int hz = uwbHz >= wifiHz ? uwbHz : wifiHz;
            int connectInr = GameEntry.ConstantComponent.ConnectInr;

            _connectTimer = new ConnectTimer(hz, connectInr, 0, TimerType.Foreground);
            _connectTimer.Subscribe(null, _procedureController.OnSigQuaCallback);
            int checksumInr = GameEntry.ConstantComponent.ChecksumInr;
            // `OnChecksumCompleted` receives the collected replies, and `OnChecksumEmpty` runs
            // when the timer reports no replies.
            _checksumTimer = new CheckCodeTimer(checksumInr, checksumInr, TimerType.Foreground);
            _checksumTimer.Subscribe(OnChecksumCompleted, OnChecksumEmpty);
            _lightRGBManager = new LightRGBManager();
            // Each light step from the manager is routed to one drone using the same WiFi-first
            // rule as `SendLandCmd`, and an unknown drone is logged.
            _lightRGBManager.Subscribe((droneId, color) =>
            {
                var model = _cnctDrones.FirstOrDefault(p => p.droneId == droneId);
                if (model != null)
                {
                    if (model.wifiCnct)
                    {
                        _wifiAgent.SendLightCmd(droneId, color);
                    }
                    else if (model.usbCnct)
                    {
                        _usbAgents[model.usbAgentIndex].SendLightCmd(droneId, color);
                    }
                }
                else
                {
                    Log.Error($"向无人机{droneId}发送灯光命令失败，原因：未找到该无人机设备的连接");
                }
            });
        }
        /// <summary>
        /// Compares every expected entry with the reply collected for it. A drone with no reply is
        /// logged and skipped without clearing `success`. Any mismatch ends in `OnSendFrmFail` with
        /// the current resend count.
        /// </summary>
        private void OnChecksumCompleted(Dictionary<int, (uint, bool)> checksumDic)
        {
            GameEntry.UIComponent.EndLoading();
            _checksum = false;
            _checksumTimer.DeregisterTimer();
            bool success = true;
            foreach (var kv in _droneChecksumDic)
            {
                if (!checksumDic.TryGetValue(kv.Key, out var tuple))
                {
                    Log.Error($" 没有收到飞机:{kv.Key}的编队信息！");
                    continue;
                }
                (uint checkCode, uint crcCheckCode) = kv.Value;
                (uint recCheckCode,bool isCRCCode) = tuple;
                // `&&` binds tighter than `||`, so this reads (CRC reply and CRC match) or plain
                // match. For example, with expected plain 18 and CRC 52, a reply of 52 flagged CRC
                // passes, while 52 without the flag fails.
                if (isCRCCode && crcCheckCode == recCheckCode || checkCode == recCheckCode)
                {
                    _procedureController.OnChecksumCompleted(kv.Key, true);
                }
                else
                {
                    success = false;
                    _procedureController.OnChecksumCompleted(kv.Key, false);
                }
            }
            if (success)
            {
                _procedureController.OnSendFrmCompleted(SendFrmStatus.Completed);
            }
            else
            {
                _procedureController.OnSendFrmFail(_resendTaskTimes);
            }
        }
        /// <summary>
        /// Reached from the timer, or from a receive handler when checking is active but no
        /// expected checksums were recorded. It closes the checksum phase the same way a completed
        /// check does.
        /// </summary>
        private void OnChecksumEmpty()
        {
            Log.Error("The check sum is empty.");
            _procedureController.OnSendFrmCompleted(SendFrmStatus.ChecksumEmpty);
            GameEntry.UIComponent.EndLoading();
            _checksum = false;
            _checksumTimer.DeregisterTimer();
        }
        private void StartSendFormation()
        {
            _droneChecksumDic.Clear();
            _checksum = false;
            // Deregisters any running checksum timer so a previous send's check cannot complete
            // during this one.
            _checksumTimer.DeregisterTimer();
            _wifiSendFrmCompleted = false;
            _usbSendFrmCompleted = false;
        }
        /// <summary>
        /// Clears only the USB flag. The record is removed and the controller is told only when
        /// WiFi is also down.
        /// </summary>
        private void OnUsbDisconnected(int droneId)
        {
            var cnctDrone = _cnctDrones.FirstOrDefault(p => p.droneId == droneId);
            if (cnctDrone == null)
            {
                return;
            }
            cnctDrone.usbCnct = false;
            if (!cnctDrone.wifiCnct)
            {
                _cnctDrones.Remove(cnctDrone);
                _procedureController.OnDisconnected(droneId);
            }
        }
        /// <summary>
        /// Mirror of `OnUsbDisconnected`: the drone counts as disconnected only after both links
        /// are gone.
        /// </summary>
        private void OnWifiDisconnected(int droneId)
        {
            var cnctDrone = _cnctDrones.FirstOrDefault(p => p.droneId == droneId);
            if (cnctDrone == null)
            {
                return;
            }
            cnctDrone.wifiCnct = false;
            if (!cnctDrone.usbCnct)
            {
                _cnctDrones.Remove(cnctDrone);
                _procedureController.OnDisconnected(droneId);
            }

        }
        /// <summary>
        /// Any reply registers the drone on USB or refreshes it. A later reply through another
        /// agent overwrites `usbAgentIndex`, so routing follows the agent that heard the drone most
        /// recently.
        /// </summary>
        private void OnUsbReceived(int usbAgentIndex, FormationInfo formationInfo)
        {
            int droneId = formationInfo.id;
            var cnctDrone = _cnctDrones.FirstOrDefault(p => p.droneId == droneId);
            if (cnctDrone == null)
            {
                cnctDrone = new CnctDrone
                {
                    droneId = droneId,
                    usbCnct = true,
                    wifiCnct = false,
                    usbAgentIndex = usbAgentIndex,
                };
                _cnctDrones.Add(cnctDrone);
            }
            else
            {
                cnctDrone.usbCnct = true;
                cnctDrone.usbAgentIndex = usbAgentIndex;
            }
             
            // Every reply first feeds the connect timer and the controller, whatever the checksum
            // state.
            _connectTimer.Receive(formationInfo.id);
            _procedureController.OnReceived(formationInfo);
            if (_checksum)
            {
                // If checking is active with no expected entries, the first reply on either link
                // ends the phase as empty.
                if (_droneChecksumDic.Count == 0)
                {
                    OnChecksumEmpty();
                    return;
                }
                // Replies from drones that were not part of this send are not passed to the
                // checksum timer.
                if (_droneChecksumDic.ContainsKey(droneId))
                {
                    _checksumTimer.Receive(droneId, formationInfo.check, formationInfo.useCrcCheckCode);
                }               
            }
        }
        /// <summary>
        /// Same flow as `OnUsbReceived`, except `usbAgentIndex` is left untouched. A drone known on
        /// both links keeps its USB route for when WiFi drops.
        /// </summary>
        private void OnWifiReceived(FormationInfo formationInfo)
        {
            int droneId = formationInfo.id;
            var cnctDrone = _cnctDrones.FirstOrDefault(p => p.droneId == droneId);
            if (cnctDrone == null)
            {
                cnctDrone = new CnctDrone
                {
                    droneId = droneId,
                    usbCnct = false,
                    wifiCnct = true,
                };
                _cnctDrones.Add(cnctDrone);
            }
            else
            {            
                cnctDrone.wifiCnct = true;
            }
            _connectTimer.Receive(formationInfo.id);
            _procedureController.OnReceived(formationInfo);
            if (_checksum)
            {
                if (_droneChecksumDic.Count == 0)
                {
                    OnChecksumEmpty();
                    return;
                }
                if (_droneChecksumDic.ContainsKey(droneId))
                {
                    _checksumTimer.Receive(droneId, formationInfo.check, formationInfo.useCrcCheckCode);
                }               
            }
        }
        /// <summary>
        /// Marks WiFi as sent and starts the check only if the USB wait has already finished.
        /// Otherwise the USB delay continuation starts it.
        /// </summary>
        private void OnWifiSendFrmCompleted(SendFrmStatus status)
        {
            _wifiSendFrmCompleted = true;
            if (_usbSendFrmCompleted)
            {
                string message = GameEntry.LocalizationComponent.GetString(MessageType.IsCheckingChecksum);
                GameEntry.UIComponent.ShowLoading(message);
                _checksum = true;
                _checksumTimer.RegisterTimer();
            }
        }
        /// <summary>
        /// Same as `OnWifiSendFrmCompleted`, reached through the agent's `StartCheck` callback.
        /// </summary>
        private void OnWifiStartCheck()
        {
            _wifiSendFrmCompleted = true;
            if (_usbSendFrmCompleted)
            {
                string message = GameEntry.LocalizationComponent.GetString(MessageType.IsCheckingChecksum);
                GameEntry.UIComponent.ShowLoading(message);
                _checksum = true;
                _checksumTimer.RegisterTimer();
            }
        }
        /// <summary>
        /// The WiFi side reports its expected codes here as `ushort` values, which are widened to
        /// `uint` and keyed by droneId.
        /// </summary>
        private void OnWifiAddChecksum(int droneId, ushort checkCode, ushort crcCheckCode)
        {
            _droneChecksumDic[droneId] = (checkCode,crcCheckCode);
        }                       
    }
}
