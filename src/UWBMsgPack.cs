/*
 * Frames incoming drone packets with a three-stage state machine. The first stage reads a one-byte
 * head code. The second reads a head whose length depends on that byte. The third reads a body
 * sized from the head bytes plus a checksum tail. Whoever fills the buffers calls InitHead after
 * HeadCode, InitBody after Head, then fills Body, using the index properties as write positions;
 * ResetData goes back to waiting for a head code.
 */
using SyriLia.Commun;
using ReceivedStep_ = SyriLia.Commun.ReceivedStep;

namespace SolraDor
{
	public class UWBMsgPack : IReceivedMsgPack
	{
		/// <summary>
		/// 编队信息中的协议头
		/// </summary>
		private const byte FormationHeadCode = 0xFA;
		/// <summary>
		/// 飞机应答信息中的协议头
		/// </summary>
		private const byte UWBResponseHeadCode = 0x66;
		/// <summary>
		/// 任务指令和设备指令
		/// </summary>
		private const byte RoleHeadCode = 0x55;
		/// <summary>
		/// 过滤上报的ROLE
		/// </summary>
		private const int IGNORE_ROLE_LEN = 896;

		public ReceivedStep_ ReceivedStep { get; private set; }

		public byte[] HeadCode { get; }

		/// <summary>
		/// 协议头字节长度
		/// </summary>
		public int HeadCodeLen { get; }

		/// <summary>
		/// 协议头字节索引
		/// </summary>
		public int HeadCodeIndex { get; set; }

		/// <summary>
		/// 协议头
		/// </summary>
		public byte[] Head { get; private set; }

		/// <summary>
		/// 协议头长度
		/// </summary>
		public int HeadLen { get; private set; }

		/// <summary>
		/// 写入协议头索引
		/// </summary>
		public int HeadIndex { get; set; }

		/// <summary>
		/// 协议主体
		/// </summary>
		public byte[] Body { get; private set; }

		/// <summary>
		/// 协议内容长度
		/// </summary>
		public int BodyLen { get; private set; }

		/// <summary>
		/// 写入协议主体的索引
		/// </summary>
		public int BodyIndex { get; set; }

		/// <summary>
		/// 校验码长度
		/// </summary>
		public int CheckCodeLen { get; private set; }

		/// <summary>
		/// Starts in the head-code stage with a one-byte buffer, so each packet is recognised by a
		/// single leading byte.
		/// </summary>
		public UWBMsgPack()
		{
			ReceivedStep = ReceivedStep_.HeadCode;
			HeadCodeLen = 1;
			HeadCode = new byte[HeadCodeLen];
			HeadCodeIndex = 0;
		}

		/// <summary>
		/// 初始化数据头
		/// </summary>
		public void InitHead()
		{
			ReceivedStep = ReceivedStep_.Head;
			var headCode = HeadCode[0];
            switch (headCode)
            {
				//应答报文
                case UWBResponseHeadCode:
	                HeadLen = 2;
	                CheckCodeLen = 1;
	                break;
				//过滤上报的角色
                case RoleHeadCode:
	                HeadLen = 3;
	                CheckCodeLen = 1;
	                break;
                //编队信息头
                case FormationHeadCode:
	                HeadLen = 4;
	                CheckCodeLen = 2;
	                break;
			}

			// Head and HeadIndex are recreated for every packet, because ResetData only rewinds
			// the head-code stage.
			Head = new byte[HeadLen];
			HeadIndex = 0;
		}

		/// <summary>
		/// 初始化数据体
		/// </summary>
		public bool InitBody()
		{
			ReceivedStep = ReceivedStep_.Body;
			var headCode = HeadCode[0];
			switch (headCode)
			{
				case UWBResponseHeadCode:
					// Head[0] counts the body together with its one-byte checksum, so the body is
					// exactly Head[0] bytes; e.g. Head[0] = 10 gives BodyLen 10.
					BodyLen = Head[0] + CheckCodeLen - 1;
					break;
				case RoleHeadCode:
					// A zero first head byte selects a fixed length of 896 − 5 = 891 bytes.
					if (Head[0] == 0)
						BodyLen = IGNORE_ROLE_LEN - 5;
					else
					{
						// Otherwise Head[1] and Head[2] form a length from which 4 is subtracted;
						// a value of 4 or less gives BodyLen ≤ 0, and the packet is dropped below.
						BodyLen = ByteUtility.ToInt(new[] { Head[1], Head[2] }) - 1 - 3;
					}
					break;
				// Formation bodies add the two-byte checksum to Head[0]; e.g. Head[0] = 20 gives
				// BodyLen 22.
				case FormationHeadCode:
					//fa的body长度不一样。
					BodyLen = Head[0] + CheckCodeLen;
					break;
				default: 
					ResetData();
					break;
			}

			// Rejecting non-positive lengths keeps new byte[] from throwing on a negative size and
			// avoids waiting on an empty body.
			if (BodyLen <= 0)
			{
				ResetData();
				return false;
			}

			Body = new byte[BodyLen];
			BodyIndex = 0;
			return true;
		}

		/// <summary>
		/// 重置接收协议的位置
		/// </summary>
		public void ResetData()
		{
			ReceivedStep = ReceivedStep_.HeadCode;
			HeadCodeIndex = 0;
		}

		/// <summary>
		/// Only these three bytes start a packet, and they are the only codes InitHead gives a head
		/// length for.
		/// </summary>
		public bool IsConstHeadCode(byte value)
		{
			return value == FormationHeadCode ||
				   value == UWBResponseHeadCode ||
				   value == RoleHeadCode;
		}
	}
}
