/*
 * Receive state for one frame: a fixed 5-byte head, a body sized from the head, and fill indexes
 * for both.
 */
namespace SyriLia.Commun
{
    public class MsgPack
    {
        public byte[] headBuff;
        public int headIndex;
        public int bodyLen;
        public byte[] bodyBuff;
        public int bodyIndex;
        public int Len => headLen + bodyLen;

        public int headLen = 5;

        public MsgPack()
        {
            headBuff = new byte[headLen];
        }

        public void InitBodyBuff()
        {
            // Head byte 1 plus 2 gives the body length, so a value of 10 yields a 12-byte body.
            bodyLen = headBuff[1] + 2;
            bodyBuff = new byte[bodyLen];
        }

        public void ResetData()
        {
            headIndex = 0;
            bodyLen = 0;
            bodyBuff = null;
            bodyIndex = 0;
        }
    }
}
