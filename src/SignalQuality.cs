/*
 * Link quality shown for a drone or a Wi-Fi network, from None (no signal) up to High.
 */
namespace SolraDor{
	public enum SignalQuality {
		None,
		Low,
		Medium,
		High,
	}
}
