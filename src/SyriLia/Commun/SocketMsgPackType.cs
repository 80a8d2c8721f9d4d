/*
 * Kinds of frame on the UDP and TCP links. Each value is the frame's one-byte head code:
 * Repeater frames come from the UWB relay and Wifi frames from the drones. None matches no frame.
 */
namespace SyriLia.Commun
{
    public enum SocketMsgPackType
    {
        None = 0,
        Repeater = 0x66,
        Wifi = 0xFA,
    }
}
