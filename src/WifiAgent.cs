/*
 * Owns the two Wi-Fi sockets for the drone link. The TCP socket carries all commands and raises
 * every callback, while the UDP socket is built from the same address with no callbacks. Start
 * builds and starts both and registers their Update and Close with MonoProcessor; Close stops them
 * and removes the same registrations. The Send methods forward to the TCP socket, so they need
 * Start to have run first.
 */
using System;
using SyriLia.Commun;
using System.Net;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Processor;

namespace SolraDor
{
	public class WifiAgent
	{
		/// <summary>
		/// wifi地址
		/// </summary>
		private readonly IPAddress _wifiAddress;

		/// <summary>
		/// 广播socket
		/// </summary>
		private WifiUdpSocket _wifiUdpSocket;

		/// <summary>
		/// 单播socket
		/// </summary>
		private WifiTcpSocket _wifiTcpSocket;

		/// <summary>
		/// 网络状态改变
		/// </summary>
		public Action<bool> OnNetworkStatusChanged;

		public Action<int> OnDisconnected;

		public Action<int, SignalQuality, int> OnSigQuality;

		public Action<int, Color32, bool> OnSendRGBCmdCompleted;

		public Action<FormationInfo> OnReceived;

		public Action<SendFrmStatus> OnSendFrmCompleted;

		public Action StartCheck;

		public Action<int, bool> OnSendClearCmdCompleted;

		public Action<int, bool> OnSendStartTaskCmdCompleted;

		public Action<int, bool> OnSendLandTaskCmdCompleted;

		public Action OnStartSendFormation;

		public Action<int, ushort, ushort> OnAddChecksum;

		public WifiAgent(IPAddress wifiAddress)
		{
			_wifiAddress = wifiAddress;
		}

		public void Start()
		{
			// Network status is reported before the sockets exist, and this delegate is invoked
			// directly, so it has to be assigned before Start.
			OnNetworkStatusChanged(true);
			// The callbacks are copied into the socket at this point, so delegates assigned to
			// this agent after Start never reach it.
			_wifiTcpSocket = new WifiTcpSocket(_wifiAddress)
			{
				OnDisconnected = OnDisconnected,
				OnSigQuality = OnSigQuality,
				OnSendRGBCmdCompleted = OnSendRGBCmdCompleted,
				OnReceived = OnReceived,
				OnSendFrmCompleted = OnSendFrmCompleted,
				StartCheck = StartCheck,
				OnSendClearCmdCompleted = OnSendClearCmdCompleted,
				OnSendStartTaskCmdCompleted = OnSendStartTaskCmdCompleted,
				OnSendLandTaskCmdCompleted = OnSendLandTaskCmdCompleted,
				OnStartSendFormation = OnStartSendFormation,
				OnAddChecksum = OnAddChecksum
			};
			_wifiTcpSocket.Start();

			_wifiUdpSocket = new WifiUdpSocket(_wifiAddress);
			_wifiUdpSocket.Start();

			// Both socket methods are handed to MonoProcessor as method-group delegates tied to
			// the socket instance.
			MonoProcessor.AddUpdate(_wifiTcpSocket.Update);
			MonoProcessor.AddQuit(_wifiTcpSocket.Close);

			MonoProcessor.AddUpdate(_wifiUdpSocket.Update);
			MonoProcessor.AddQuit(_wifiUdpSocket.Close);
		}

		public void Close()
		{
			_wifiTcpSocket?.Close();
			_wifiUdpSocket?.Close();

			// Removal matches by delegate equality, so the method groups built here equal the ones
			// added in Start for the same socket instance.
			if (_wifiTcpSocket != null)
			{
				MonoProcessor.RemoveUpdate(_wifiTcpSocket.Update);
				MonoProcessor.RemoveQuit(_wifiTcpSocket.Close);
			}

			if (_wifiUdpSocket != null)
			{
				MonoProcessor.RemoveUpdate(_wifiUdpSocket.Update);
				MonoProcessor.RemoveQuit(_wifiUdpSocket.Close);
			}
		}

		public void SendStartCmd(uint timing)
		{
			// The timing goes through unchanged; WifiCommun applies its offset before calling.
			_wifiTcpSocket.SendStartCmd(timing);
		}

		public void SendLandCmd(int droneId)
		{
			_wifiTcpSocket.SendLandCmd(droneId);
		}

		public void SendLandCmd()
		{
			_wifiTcpSocket.SendLandCmd();
		}

		public void SendTakeOffCmd()
		{
			_wifiTcpSocket.SendTakeOffCmd();
		}

		/// <summary>
		/// Each tuple holds one drone's task and device commands, its id, and whether the drone
		/// takes the new task-item format.
		/// </summary>
		public void SendCommands(List<(TaskCommand[] taskCommands, DevCommand[] devCommands, int droneId, bool useNewTaskItem)> packList)
		{
			_wifiTcpSocket.SendCommands(packList);
		}

		public void SendLightCmd(int droneId, Color32 color)
		{
			_wifiTcpSocket.SendLightCmd(droneId, color);
		}

		public void SendReadTaskCmd(int droneID)
		{
			_wifiTcpSocket.SendReadTaskCmd(droneID);
		}

		public void SendWriteTaskCmd(int droneID, string caseID)
		{
			_wifiTcpSocket.SendWriteTaskCmd(droneID, caseID);
		}

		public void SendOpenAllYawCmd()
		{
			_wifiTcpSocket.SendOpenAllYawCmd();
		}

		public void SendCloseAllYawCmd()
		{
			_wifiTcpSocket.SendCloseAllYawCmd();
		}
	}
}
