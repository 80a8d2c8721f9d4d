/*
 * Exposes the UWBCmd that UWB acknowledgement data carries.
 */
namespace SolraDor
{
    public interface IUWBAckData {
        UWBCmd UWBCmd { get; }
    }
}
