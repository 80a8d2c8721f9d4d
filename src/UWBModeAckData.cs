/*
 * Acknowledgement record with no payload, whose only content is the UWBMode command tag.
 */
namespace SolraDor
{
    public class UWBModeAckData: IUWBAckData
    {
        public UWBCmd UWBCmd { get; } = UWBCmd.UWBMode;
    }
}
