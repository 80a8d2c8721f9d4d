/*
 * Turns the Connect<MsgPack> base class's receive, send and disconnect hooks into public
 * delegates. Each passes the connection itself as the first argument, so one handler can serve
 * several connections.
 */
using System;
using SyriLia.Commun;
using UnityEngine;

namespace SolraDor
{
	public class TcpConnect : Connect<MsgPack>
	{
		/// <summary>
		/// Every delegate is optional; leaving one null makes its event a no-op.
		/// </summary>
		public Action<TcpConnect, byte[]> OnReceivedMsg;
		public Action<TcpConnect, Exception> OnReceivedMsgFail;
		public Action<TcpConnect, Tuple<int, byte[]>> OnSendMsgSuccess;
		public Action<TcpConnect, Tuple<int, byte[]>, Exception> OnSendMsgFail;
		public Action<TcpConnect> OnDisconnect;
		protected override void OnReceived(byte[] msg)
		{
			OnReceivedMsg?.Invoke(this, msg);
		}

		protected override void OnReceivedFail(Exception ex)
		{
			OnReceivedMsgFail?.Invoke(this, ex);
		}

		protected override void OnSendSuccess(Tuple<int, byte[]> msgPack)
		{
			OnSendMsgSuccess?.Invoke(this, msgPack);
		}

		protected override void OnSendFail(Tuple<int, byte[]> msgPack, Exception ex)
		{
			OnSendMsgFail?.Invoke(this, msgPack, ex);
		}

		protected override void OnDisconnected()
		{
			OnDisconnect?.Invoke(this);
		}
	}
}
