/*
 * A frame being rebuilt from received bytes, as UdpSocket fills it: a head code whose bytes decide
 * the head length, a head whose bytes decide the body length, then the body. The indexes are the
 * write positions; InitHead and InitBody size the next section and move ReceivedStep on, InitBody
 * returning false when the frame is to be dropped; ResetData waits for a new head code.
 */
namespace SyriLia.Commun
{
    public interface IReceivedMsgPack
    {
        ReceivedStep ReceivedStep { get; }

        byte[] HeadCode { get; }
        int HeadCodeLen { get; }
        int HeadCodeIndex { get; set; }

        byte[] Head { get; }
        int HeadLen { get; }
        int HeadIndex { get; set; }

        byte[] Body { get; }
        int BodyLen { get; }
        int BodyIndex { get; set; }

        void InitHead();
        bool InitBody();
        void ResetData();
        bool IsConstHeadCode(byte value);
    }
}
