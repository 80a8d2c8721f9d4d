/*
 * Acknowledgement record with no payload, whose only content is the UnFormInfo command tag.
 */
namespace SolraDor
{
    public class UnFormInfoUWBAckData: IUWBAckData
    {
        public UWBCmd UWBCmd { get; } = UWBCmd.UnFormInfo;
    }
}
