/*
 * State the UWB relay reports in its status replies, as the int it sends. None is 0, so a status
 * not yet received is not Normal.
 */
namespace SolraDor{
	public enum UWBStatus {
		None = 0,
		Normal = 1,
		Abnormal = 2,
	}
}
