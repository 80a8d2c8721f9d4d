/*
 * Wires WifiAgent's callbacks to the ProcedureController and tracks which drones have reported. It
 * also keeps the latest timing for take-off and runs the checksum check after a formation upload.
 * When an upload starts, expected checksums are cleared; OnAddChecksum stores each drone's
 * expected pair. StartCheck turns checking on and starts the timer, and later formation packets
 * feed each drone's reported checksum to that timer. On completion the reported and expected
 * values are compared and a success or resend is reported; an empty expected set ends the check
 * early.
 */
using System;
using SyriLia.Commun;
using System.Net;
using System.Collections.Generic;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
	/// <summary>
	/// 与无人机进行WIFI-UWB链接
	/// </summary>
	public class WifiCommun : ICommun
	{
		/// <summary>
		/// 网络代理（负责连接和网络数据包交换）
		/// </summary>
		private readonly WifiAgent _wifiAgent;

		/// <summary>
		/// 校验码定时器
		/// </summary>
		private CheckCodeTimer _checksumTimer;

		/// <summary>
		/// 群灯管理器
		/// </summary>
		private LightRGBManager _lightRGBManager;

		/// <summary>
		/// 连接的无人机设备
		/// </summary>
		private readonly List<int> _connectedDrones;

		/// <summary>
		/// 授时
		/// </summary>
		private uint _timing;

		/// <summary>
		/// 是否需要校验
		/// </summary>
		private bool _checksum;

		/// <summary>
		/// 设备无人机校验和
		/// </summary>
		private readonly Dictionary<int, (uint checksum, uint crcChecksum)> _droneChecksumDic;

		/// <summary>
		/// Receives every status, result and checksum outcome; most agent callbacks below pass
		/// straight through to it.
		/// </summary>
		private readonly ProcedureController _procedureController;

		/// <summary>
		/// Set by SendCommands and handed back unchanged to OnSendFrmFail when a check fails.
		/// </summary>
		private int _resendTaskTimes;

		public WifiCommun(ProcedureController procedureController, IPAddress wifiAddress)
		{
			_procedureController = procedureController;
			_connectedDrones = new List<int>();
			_droneChecksumDic = new Dictionary<int, (uint, uint)>();
			_wifiAgent = new WifiAgent(wifiAddress)
			{
				OnNetworkStatusChanged = procedureController.OnNetworkStatusChanged,
				OnDisconnected = droneId =>
				{
					// Only drones already seen in a formation packet are reported, so a repeated
					// or unknown disconnect raises no second callback.
					if (_connectedDrones.Contains(droneId))
					{
						_connectedDrones.Remove(droneId);
						procedureController.OnDisconnected(droneId);
					}
				},
				OnSigQuality = procedureController.OnSigQuaCallback,
				OnReceived = formationInfo =>
				{
					var droneId = formationInfo.id;
					// A drone counts as connected from its first formation packet onward; the land
					// and light commands check this list.
					if(!_connectedDrones.Contains(droneId))
						_connectedDrones.Add(droneId);
					//将接收到的无人机姿态信息传递回ProcedureController
					procedureController.OnReceived(formationInfo);
					// Each packet overwrites the timing, so SendStartCmd uses the value from the
					// most recent packet of any drone.
					_timing = formationInfo.intTiming;
					if (_checksum)
					{
						//如果校验和队列为空，则表示开启了校验和但是还未收到下发任务指令的回包
						if (_droneChecksumDic.Count == 0)
						{
							// Ends the check at once rather than waiting for the timer.
							OnChecksumEmpty();
							return;
						}
						// Packets from drones with no expected checksum are ignored, so they never
						// affect the result.
						if (_droneChecksumDic.ContainsKey(droneId))
						{
							_checksumTimer.Receive(droneId, formationInfo.check, formationInfo.useCrcCheckCode);
						}
					}
				},
				OnSendRGBCmdCompleted = procedureController.OnSendRGBCmdCompleted,
				OnSendFrmCompleted = procedureController.OnSendFrmCompleted,
				StartCheck = () =>
				{
					var checkMsg = GameEntry.LocalizationComponent.GetString(MessageType.IsCheckingChecksum);
					GameEntry.UIComponent.ShowLoading(checkMsg);
					// _checksumTimer is created in InitTimer, so this callback relies on Start
					// having run.
					_checksum = true;
					_checksumTimer.RegisterTimer();
				},
				OnSendClearCmdCompleted = procedureController.OnSendClearCmdCompleted,
				OnSendStartTaskCmdCompleted = procedureController.OnSendStartTaskCmdCompleted,
				OnSendLandTaskCmdCompleted = procedureController.OnSendLandTaskCmdCompleted,
				OnStartSendFormation = () =>
				{
					// Clearing the expectations and stopping the timer at the start of each upload
					// keeps checksums from an earlier upload out of the next comparison.
					_droneChecksumDic.Clear();
					_checksum = false;
					_checksumTimer.DeregisterTimer();
				},
				OnAddChecksum = (droneId, checkCode, crcCheckCode) =>
				{
					// Indexer assignment overwrites a repeated drone id instead of throwing, so
					// the latest value wins; the ushort codes widen to uint.
					_droneChecksumDic[droneId] = (checkCode, crcCheckCode);
				}
			};
		}

		public void Start()
		{
			// The timer and light manager must exist before the agent starts raising callbacks
			// that use them.
			InitTimer();
			_wifiAgent.Start();
		}

		public void Close()
		{
			_wifiAgent.Close();
			if(_checksumTimer != null)
			{
				_checksumTimer.Unsubscribe();
				_checksumTimer.DeregisterTimer();
			}
			_lightRGBManager?.Clear();
		}

		public bool SendStartCmd()
		{
			// Zero means no formation packet has supplied a timing yet, or the last one reported
			// zero, so take-off is refused.
			if (_timing == 0)
			{
				GameEntry.UIComponent.ShowConfirmDialog(MessageType.UnopenedOrNotCalCompleted);
				return false;
			}
			var info = GameEntry.LocalizationComponent.GetString(MessageType.SendTakeOffCmd);
			TipShowForm.Instance.AddTipMessage(info);
			// All three sends carry the same target time, so duplicate copies reaching a drone
			// name one instant; e.g. a last timing of 50000 sends 50300.
			for (int i = 0; i < 3; i++)
			{
				//修正指令时间，无人机内部误差在200ms左右
				_wifiAgent.SendStartCmd(_timing + 300);
			}
			return true;
		}

		public void SendLandCmd(int droneId)
		{
			var info = GameEntry.LocalizationComponent.GetString(MessageType.SendLandCmd);
			TipShowForm.Instance.AddTipMessage(info);
			if (_connectedDrones.Contains(droneId))
			{
				_wifiAgent.SendLandCmd(droneId);
			}
			else
			{
				Log.Error($"Send land command failure, can not find droneId {droneId} of the device.");
			}
		}

		public void SendEfenceLandCmd(int droneId)
		{
			var info = GameEntry.LocalizationComponent.GetString(MessageType.SendEfenceLandCmd);
			TipShowForm.Instance.AddTipMessage(info);
			if (_connectedDrones.Contains(droneId))
			{
				// Uses the same land command as SendLandCmd; only the tip text differs.
				_wifiAgent.SendLandCmd(droneId);
			}
			else
			{
				Log.Error($"Send land command failure, can not find droneId {droneId} of the device.");
			}
		}

		public void SendLandAllCmd()
		{
			var info = GameEntry.LocalizationComponent.GetString(MessageType.SendLandCmd);
			TipShowForm.Instance.AddTipMessage(info);
			// Sent without consulting _connectedDrones, unlike the single-drone land commands.
			_wifiAgent.SendLandCmd();
		}

		public void SendTakeOffAllCmd()
		{
			TipShowForm.Instance.AddTipMessage("Send take off all command.");
			_wifiAgent.SendTakeOffCmd();
		}

		public void StartLightRGBCmd(int droneId)
		{
			_lightRGBManager.Execute(droneId);
		}

		public void SendOneLightRGBCmd(int droneID, Color32 color32)
		{
			_wifiAgent.SendLightCmd(droneID, color32);
		}

		public void SendLightRGBCmd(int[] droneIDs, Color32 color32)
		{
			// Unlike the LightRGBManager path, these sends do not check _connectedDrones.
			foreach (var droneID in droneIDs)
			{
				_wifiAgent.SendLightCmd(droneID, color32);
			}
		}

		public void SendCommands(List<(TaskCommand[] taskCommands, DevCommand[] devCommands, int droneId, bool useNewTaskItem)> packList, int resendTaskTimes)
		{
			// Kept for OnChecksumCompleted, which passes it to OnSendFrmFail if any drone
			// mismatches.
			_resendTaskTimes = resendTaskTimes;
			var sendFrmMsg = GameEntry.LocalizationComponent.GetString(MessageType.IsSendingFrmTask, resendTaskTimes);
			GameEntry.UIComponent.ShowLoading(sendFrmMsg);
			_wifiAgent.SendCommands(packList);
		}

		public void OneKeyCal()
		{
		}

		public void SendReadTaskCmd(int[] droneIDs)
		{
			foreach (var droneID in droneIDs)
			{
				_wifiAgent.SendReadTaskCmd(droneID);
			}
		}

		public void SendWriteTaskCmd(int[] droneIDs, string caseID)
		{
			foreach (var droneID in droneIDs)
			{
				_wifiAgent.SendWriteTaskCmd(droneID, caseID);
			}
		}

		public void SendOpenAllYawCmd()
		{
			_wifiAgent.SendOpenAllYawCmd();
		}

		public void SendCloseAllYawCmd()
		{
			_wifiAgent.SendCloseAllYawCmd();
		}

		/// <summary>
		/// 初始化所有的定时器
		/// </summary>
		private void InitTimer()
		{
			var checksumInr = GameEntry.ConstantComponent.ChecksumInr;
			_checksumTimer = new CheckCodeTimer(checksumInr, checksumInr, TimerType.Foreground);
			// The timer reports either the collected checksums by drone or an empty result; both
			// handlers end the loading view and stop checking.
			_checksumTimer.Subscribe(OnChecksumCompleted, OnChecksumEmpty);

			_lightRGBManager = new LightRGBManager();
			_lightRGBManager.Subscribe((droneId, color) =>
			{
				// Light steps from the manager reach only drones that have reported; any other id
				// is logged.
				if (_connectedDrones.Contains(droneId))
				{
					_wifiAgent.SendLightCmd(droneId, color);
				}
				else
				{
					Log.Error($"向无人机{droneId}发送灯光命令失败，原因：未找到该无人机设备的连接");
				}
			});
		}

		/// <summary>
		/// 校验码校验超时
		/// </summary>
		/// <param name="checksumDic">从无人机设备收到的校验和(有序)</param>
		private void OnChecksumCompleted(Dictionary<int, (uint, bool)> checksumDic)
		{
			GameEntry.UIComponent.EndLoading();
			_checksum = false;
			_checksumTimer.DeregisterTimer();
			var isEqual = true;
			// Only drones with an expected checksum are judged; one that never replied is logged
			// and skipped without setting isEqual to false.
			foreach (var droneChecksumKVP in _droneChecksumDic)//【服务器下发数据】
			{
				if (!checksumDic.TryGetValue(droneChecksumKVP.Key, out var receiveValue))//【飞机回传数据】
				{
					Log.Error($" 没有收到飞机:{droneChecksumKVP.Key}的编队信息！");
					continue;
				}

				var (checkCode, crcCheckCode) = droneChecksumKVP.Value;
				var (checkSum, isUseCRC) = receiveValue;

				// A drone reporting CRC use may match either the CRC code or the plain code;
				// otherwise only the plain code counts. E.g. with expected (100, 200), a report of
				// (200, true) passes, (200, false) fails and (100, either) passes.
				if ((isUseCRC && crcCheckCode == checkSum) || checkCode == checkSum)
				{
					_procedureController.OnChecksumCompleted(droneChecksumKVP.Key, true);
				}
				else
				{
					isEqual = false;
					_procedureController.OnChecksumCompleted(droneChecksumKVP.Key, false);
				}
			}
			// After each drone has had its own result, one success or one resend request is raised
			// for the whole batch.
			if (isEqual)
			{
				_procedureController.OnSendFrmCompleted(SendFrmStatus.Completed);
			}
			else
			{
				_procedureController.OnSendFrmFail(_resendTaskTimes);
			}
		}

		/// <summary>
		/// 下发编队任务命令结束，校验和为空
		/// </summary>
		private void OnChecksumEmpty()
		{
			// Reports ChecksumEmpty and then tears down the check the same way completion does, so
			// a later StartCheck begins from a clean state.
			Log.Error("The check sum is empty.");
			_procedureController.OnSendFrmCompleted(SendFrmStatus.ChecksumEmpty);
			GameEntry.UIComponent.EndLoading();
			_checksum = false;
			_checksumTimer.DeregisterTimer();
		}
	}
}
