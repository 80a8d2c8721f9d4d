/*
 * Opens every USB serial dongle whose vendor and product pair matches the configured lists, wraps
 * each in a USBAgent, and routes drone commands to the agent that first reported that drone.
 * Formation upload runs in stages: SendCommands records each drone's expected checksums, waits an
 * estimated transmission time, then turns on checksum mode so incoming drone reports feed the
 * CheckCodeTimer, whose callback compares reported values with expected ones. The agent list, the
 * drone-to-agent pairs, the expected checksum table and the checksum flag are shared by the agent
 * callbacks and the command methods. Start must run first, since it creates the timer and the
 * light manager.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SyriLia.Commun;
using static SyriLia.Commun.SerialCommun;
using SyriLia.UnityTasks;
using UnityEngine;
using UnityGameFramework.Runtime;
using Color = UnityEngine.Color;

namespace SolraDor
{
	public class USBCommun : ICommun
	{
		/// <summary>
		/// Agents in creation order; a position in this list is the index captured by each agent's
		/// callbacks and stored in _connectedDrones.
		/// </summary>
		private readonly List<USBAgent> _usbAgents;
		private CheckCodeTimer _checksumTimer;
		private LightRGBManager _lightRGBManager;
		/// <summary>
		/// Pairs each drone with the agent that reported it first; entries are added on a drone's
		/// first report and removed on disconnect.
		/// </summary>
		private readonly List<(int usbAgentIndex, int droneId)> _connectedDrones = new List<(int usbAgentIndex, int droneId)>();
		/// <summary>
		/// True only from the end of the send wait until checksum completion or the empty case; it
		/// gates forwarding of reports to the timer.
		/// </summary>
		private bool _checksum;
		/// <summary>
		/// Expected plain and CRC checksums per drone, as returned by each agent for the pack it
		/// sent.
		/// </summary>
		private readonly Dictionary<int, (uint checksum, uint crcChecksum)> _droneChecksumDic = new Dictionary<int, (uint checksum, uint crcChecksum)>();
		private int _resendTaskTimes;
		private readonly ProcedureController _procedureController;
		/// <summary>
		/// Counts agents whose open failed; failure is reported only when this equals the number of
		/// agents.
		/// </summary>
		private int _openFailCount;
		private int _closeCount;
		/// <summary>
		/// Set while a formation send wait is pending, so that losing a dongle can cancel it.
		/// </summary>
		private CancellationTokenSource _cancellationTokenSource;

		public USBCommun(ProcedureController procedureController)
		{
			_procedureController = procedureController;
			_usbAgents = new List<USBAgent>();
		}

		public void Start()
		{
			// The vendor and product lists are paired by position: a device matches only if both
			// its vendor and product equal the entries at the same index.
			var vids = GameEntry.ConstantComponent.CommunSerialVID.Split('|');
			var pids = GameEntry.ConstantComponent.CommunSerialPID.Split('|');
			var devices = CommunUtility.GetConnectedDeviceList(SerialDeviceType.USB);
			devices = devices.Where(dev =>
			{
				for (int i = 0; i < vids.Length; i++)
				{
					if (dev.Vendor == vids[i] && dev.Product == pids[i])
					{
						return true;
					}
				}

				return false;
			}).ToArray();
			if (devices.Length == 0)
			{
				_procedureController.OnOpenCompleted(false);
				Log.Error("Not find serial port device.");
				return;
			}

			InitTimer();
			_openFailCount = 0;
			var serialDeltaTime = _procedureController.CurLPMode.SerialDeltaTime;
			for (var i = 0; i < devices.Length; i++)
			{
				// Copies the loop index for the closures; it equals the agent's position in
				// _usbAgents because agents are added in the same order.
				var index = i;
				var usbAgent = new USBAgent(success =>
					{
						// Any one agent opening reports success, so a successful open can be
						// reported once per working dongle.
						if (success)
						{
							_procedureController.OnOpenCompleted(true);
						}
						else
						{
							_openFailCount++;
							// With three agents of which two fail, the count stops at 2 and
							// failure is never reported.
							if (_openFailCount == _usbAgents.Count)
							{
								_procedureController.OnOpenCompleted(false);
							}
						}
					}, status =>
					{
						if (status)
						{
							_procedureController.OnUSBStatusChanged(true);
						}
						else
						{
							_procedureController.OnUSBStatusChanged(false);
							// Losing a dongle cancels a pending send wait, so the continuation in
							// SendCommands reports Cancel.
							_cancellationTokenSource?.Cancel();
						}
					},
					serialDeltaTime)
				{
					OnDisconnected = droneId =>
					{
						var item = _connectedDrones.FirstOrDefault(p => p.droneId == droneId);
						if (item == default)
						{
							return;
						}

						_connectedDrones.Remove(item);
						_procedureController.OnDisconnected(droneId);
					},
					OnSigQuality = _procedureController.OnSigQuaCallback,
					OnReceived = formationInfo =>
					{
						var droneId = formationInfo.id;
						var item = _connectedDrones.FirstOrDefault(p => p.droneId == droneId);
						// A drone is bound to the first agent it arrives on; later reports through
						// another agent do not rebind it.
						if (item == default)
						{
							_connectedDrones.Add((index, droneId));
						}

						_procedureController.OnReceived(formationInfo);
						if (_checksum)
						{
							// Checksum mode with no expected entries, for example when no pack
							// matched a connected drone, ends the upload as ChecksumEmpty.
							if (_droneChecksumDic.Count == 0)
							{
								OnChecksumEmpty();
								return;
							}

							// Only drones that were sent a formation pack are passed to the timer.
							if (_droneChecksumDic.ContainsKey(droneId))
							{
								_checksumTimer.Receive(droneId, formationInfo.check, formationInfo.useCrcCheckCode);
							}
						}
					},
					OnSendRGBCmdCompleted = _procedureController.OnSendRGBCmdCompleted,
					OnOneKeyCalCompleted = _procedureController.OnOneKeyCalCompleted,
					OnUpdateOneKeyCal = (ag0Pos, ag1Pos, ag2Pos, ag3Pos) =>
					{
						_procedureController.OnUpdateOneKeyCal(index, ag0Pos, ag1Pos, ag2Pos, ag3Pos);
					},
					OnUpdateTag = _procedureController.OnUpdateTag
				};
				usbAgent.Start(devices[i].PortName);
				_usbAgents.Add(usbAgent);
			}
		}

		public void Close()
		{
			foreach (var usbAgent in _usbAgents)
			{
				usbAgent.Close();
			}

			// The timer is null when Start found no matching device.
			if (_checksumTimer != null)
			{
				_checksumTimer.Unsubscribe();
				_checksumTimer.DeregisterTimer();
			}
			_lightRGBManager?.Clear();
		}

		public bool SendStartCmd()
		{
			// A Timing of zero on any agent blocks take-off for every agent and shows a dialog
			// instead.
			if (_usbAgents.Any(p => p.Timing == 0))
			{
				GameEntry.UIComponent.ShowConfirmDialog(MessageType.UnopenedOrNotCalCompleted);
				return false;
			}
			var message = GameEntry.LocalizationComponent.GetString(MessageType.SendTakeOffCmd);
			TipShowForm.Instance.AddTipMessage(message);
			// The start command goes out three times to every agent.
			for (var i = 0; i < 3; i++)
			{
				foreach (var usbAgent in _usbAgents)
				{
					usbAgent.SendStartCmd();
				}
			}

			return true;
		}

		public void SendLandCmd(int droneId)
		{
			var message = GameEntry.LocalizationComponent.GetString(MessageType.SendLandCmd);
			TipShowForm.Instance.AddTipMessage(message);
			var connectInfo = _connectedDrones.FirstOrDefault(p => p.droneId == droneId);
			if (connectInfo == default)
			{
				Log.Error($"Send land command failure, can not find droneId {droneId} of the device.");
				return;
			}

			// Routed only to the agent that reported this drone.
			_usbAgents[connectInfo.usbAgentIndex].SendLandCmd(droneId);
		}

		public void SendEfenceLandCmd(int droneId)
		{
			var message = GameEntry.LocalizationComponent.GetString(MessageType.SendEfenceLandCmd);
			TipShowForm.Instance.AddTipMessage(message);
			var connectInfo = _connectedDrones.FirstOrDefault(p => p.droneId == droneId);
			if (connectInfo == default)
			{
				Log.Error($"Send land command failure, can not find droneId {droneId} of the device.");
				return;
			}

			// Uses the same per-drone land call as SendLandCmd; only the tip message differs.
			_usbAgents[connectInfo.usbAgentIndex].SendLandCmd(droneId);
		}

		public void SendLandAllCmd()
		{
			var message = GameEntry.LocalizationComponent.GetString(MessageType.SendLandCmd);
			TipShowForm.Instance.AddTipMessage(message);
			foreach (var usbAgent in _usbAgents)
			{
				usbAgent.SendLandCmd();
			}
		}

		public void SendTakeOffAllCmd()
		{
			TipShowForm.Instance.AddTipMessage("Send take off all command.");
			foreach (var usbAgent in _usbAgents)
			{
				usbAgent.SendTakeOffCmd();
			}
		}

		public void StartLightRGBCmd(int droneId)
		{
			// The manager invokes the callback subscribed in InitTimer, which looks up the drone's
			// agent.
			_lightRGBManager.Execute(droneId);
		}

		public void SendOneLightRGBCmd(int droneID, Color32 color32)
		{
			foreach (var usbAgent in _usbAgents)
			{
				// Sent through every agent, whichever one reaches the drone.
				usbAgent.SendLightCmd(droneID, color32);
			}
		}

		public void SendLightRGBCmd(int[] droneIDs, Color32 color32)
		{
			foreach (var usbAgent in _usbAgents)
			{
				usbAgent.SendAllLightCmd(droneIDs, color32);
			}
		}

		public void SendCommands(List<(TaskCommand[] taskCommands, DevCommand[] devCommands, int droneId, bool useNewTaskItem)> packList, int resendTaskTimes)
		{
			_resendTaskTimes = resendTaskTimes;
			var message = GameEntry.LocalizationComponent.GetString(MessageType.IsSendingFrmTask, resendTaskTimes);
			GameEntry.UIComponent.ShowLoading(message);
			// Clears old expectations and stops any running checksum check, so earlier reports are
			// not compared against this upload.
			StartSendFormation();
			foreach (var pack in packList)
			{
				// Packs for drones not yet reported are skipped and get no checksum entry, so they
				// are never checked.
				var item = _connectedDrones.FirstOrDefault(p => p.droneId == pack.droneId);
				if (item == default)
				{
					continue;
				}

				var (droneId, checksum, crcChecksum) = _usbAgents[item.usbAgentIndex].SendFormationCommand(pack);
				_droneChecksumDic[droneId] = (checksum, crcChecksum);
			}

			// Estimated wait in milliseconds: all commands plus 3 per pack, times SerialDeltaTime.
			// Two packs of 10 and 6 commands at 20 give (16 + 6) × 20 = 440.
			var formationCmdCount =
				(packList.Select(p => p.taskCommands.Length + p.devCommands.Length).Sum() + 3 * packList.Count) *
				_procedureController.CurLPMode.SerialDeltaTime;
			_procedureController.StartSendCommand(formationCmdCount);
			_cancellationTokenSource = new CancellationTokenSource();
			UnityTask.Delay(new System.TimeSpan(0, 0, 0, 0, formationCmdCount), _cancellationTokenSource.Token).ContinueWith(t =>
			{
				// Cleared so that a later dongle loss cannot cancel a wait that has already ended.
				_cancellationTokenSource = null;
				if (t.IsCanceled)
				{
					_procedureController.StopSendCommand();
					GameEntry.UIComponent.EndLoading();
					_procedureController.OnSendFrmCompleted(SendFrmStatus.Cancel);
					return;
				}

				_procedureController.StopSendCommand();
				message = GameEntry.LocalizationComponent.GetString(MessageType.IsCheckingChecksum);
				GameEntry.UIComponent.ShowLoading(message);
				// Only after the wait do drone reports reach the timer; reports during
				// transmission are not compared.
				_checksum = true;
				_checksumTimer.RegisterTimer();
			});
		}

		public void OneKeyCal()
		{
			foreach (var usbAgent in _usbAgents)
			{
				// Agents that are not open are skipped here and in the read, write and yaw
				// commands below.
				if (usbAgent.IsOpened)
				{
					usbAgent.OneKeyCal();
				}
			}
		}

		public void SendReadTaskCmd(int[] droneIDs)
		{
			foreach (var usbAgent in _usbAgents)
			{
				if (usbAgent.IsOpened)
				{
					// Every id is sent through every open agent.
					foreach (var droneID in droneIDs)
					{
						usbAgent.SendReadTaskCmd(droneID);
					}
				}
			}
		}

		public void SendWriteTaskCmd(int[] droneIDs, string caseID)
		{
			foreach (var usbAgent in _usbAgents)
			{
				if (usbAgent.IsOpened)
				{
					foreach (var droneID in droneIDs)
					{
						usbAgent.SendWriteTaskCmd(droneID, caseID);
					}
				}
			}
		}

		public void SendOpenAllYawCmd()
		{
			foreach (var usbAgent in _usbAgents)
			{
				if (usbAgent.IsOpened)
				{
					usbAgent.SendOpenAllYawCmd();
				}
			}
		}

		public void SendCloseAllYawCmd()
		{
			foreach (var usbAgent in _usbAgents)
			{
				if (usbAgent.IsOpened)
				{
					usbAgent.SendCloseAllYawCmd();
				}
			}
		}
		
		private void StartSendFormation()
		{
			_droneChecksumDic.Clear();
			_checksum = false;
			// Relies on InitTimer having created the timer in Start.
			_checksumTimer.DeregisterTimer();
		}
		
		private void InitTimer()
		{
			var interval = GameEntry.ConstantComponent.ChecksumInr;
			_checksumTimer = new CheckCodeTimer(interval, interval, TimerType.Foreground);
			_checksumTimer.Subscribe(OnChecksumCompleted, OnChecksumEmpty);
			_lightRGBManager = new LightRGBManager();
			_lightRGBManager.Subscribe((droneId, color) =>
			{
				var item = _connectedDrones.FirstOrDefault(p => p.droneId == droneId);
				if (item == default)
				{
					Log.Error($"向无人机{droneId}发送灯光命令失败，原因：未找到该无人机设备的连接");
					return;
				}

				_usbAgents[item.usbAgentIndex].SendLightCmd(droneId, color);
			});
		}

		/// <summary>
		/// The argument holds the checksums the drones reported, keyed by drone id.
		/// </summary>
		private void OnChecksumCompleted(Dictionary<int, (uint checksum, bool useCrcChecksum)> checksumDic)
		{
			GameEntry.UIComponent.EndLoading();
			_checksum = false;
			_checksumTimer.DeregisterTimer();
			var isCheckSucceed = true;
			foreach (var kv in _droneChecksumDic)
			{
				// A drone that never reported is logged and skipped, counting as neither pass nor
				// failure.
				if (!checksumDic.TryGetValue(kv.Key, out var checksumInfo))
				{
					Log.Error($" 没有收到飞机:{kv.Key}的编队信息！");
					continue;
				}

				var (checksum, crcChecksum) = kv.Value;
				var (reportedChecksum, isUseCrcCheckChecksum) = checksumInfo;
				// The CRC value counts only when the drone reports using CRC; a plain checksum
				// match always counts. Expected (0x10, 0x20) with a report of (0x20, true) passes;
				// (0x20, false) fails.
				if ((isUseCrcCheckChecksum && crcChecksum == reportedChecksum) || checksum == reportedChecksum)
				{
					_procedureController.OnChecksumCompleted(kv.Key, true);
				}
				else
				{
					isCheckSucceed = false;
					_procedureController.OnChecksumCompleted(kv.Key, false);
				}
			}

			// Completed only when no drone mismatched; otherwise a failure is raised with the
			// resend count from SendCommands.
			if (isCheckSucceed)
			{
				_procedureController.OnSendFrmCompleted(SendFrmStatus.Completed);
			}
			else
			{
				_procedureController.OnSendFrmFail(_resendTaskTimes);
			}
		}

		private void OnChecksumEmpty()
		{
			Log.Error("The check sum is empty.");
			_procedureController.OnSendFrmCompleted(SendFrmStatus.ChecksumEmpty);
			GameEntry.UIComponent.EndLoading();
			_checksum = false;
			_checksumTimer.DeregisterTimer();
		}
	}
}
