/*
 * Frames the USB ground radio station reports. The values equal the matching SerialMsgPackType
 * head codes, so a frame's kind converts by cast.
 */
namespace SolraDor{
	public enum USBCmd {
		Setting = 0x5400,
		User = 0x5402,
		Anchor = 0x5500,
		Tag = 0x5501,
		Node0 = 0x5502,
		Node1 = 0x5503,
		Node2 = 0x5504,
		Node3 = 0x5505,
	}
}
