/*
 * Kinds of frame on the serial link to the ground radio station. Each value is the frame's
 * two-byte head code read big-endian (CommunUtility builds the codes from these values), so the
 * values are wire constants and must not be renumbered. None matches no frame.
 */
namespace SyriLia.Commun
{
    public enum SerialMsgPackType
    {
        None = 0,
        Setting = 0x5400,
        Control = 0x5401,
        User = 0x5402,
        Anchor = 0x5500,
        Tag = 0x5501,
        Node0 = 0x5502,
        Node1 = 0x5503,
        Node2 = 0x5504,
        Node3 = 0x5505,
    }
}
