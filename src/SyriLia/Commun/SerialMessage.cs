/*
 * Outcomes SerialThread queues for SerialCommun: port open and close results, a lost device and
 * failed reads or writes.
 */
namespace SyriLia.Commun
{
    public enum SerialMessage
    {
        Open_Success,
        Open_Failure,
        Close_Success,
        Close_Failure,
        Disconnect,
        Read_Failure,
        Write_Failure,
    }
}
