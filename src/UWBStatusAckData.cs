/*
 * Acknowledgement record tagged with the UWBStatus command, carrying an integer status set once at
 * construction.
 */
namespace SolraDor
{
    public class UWBStatusAckData: IUWBAckData
    {
        public UWBCmd UWBCmd { get; }

        public int Status { get; }

        public UWBStatusAckData(int status)
        {
            UWBCmd = UWBCmd.UWBStatus;
            Status = status;
        }
    }
}
