/*
 * The section of a frame a parser is filling, in wire order: head code, head, body, checksum.
 */
namespace SyriLia.Commun
{
    public enum ReceivedStep
    {
        HeadCode,
        Head,
        Body,
        Checksum,
    }
}
