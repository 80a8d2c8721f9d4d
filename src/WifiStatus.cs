/*
 * State of the Wi-Fi network the controller joins: None before any check, WifiNo when the network
 * is not found, WifiOn when connected and WifiOff when found but not connected.
 */
namespace SolraDor{
	public enum WifiStatus {
		None,
		WifiNo,
		WifiOn,
		WifiOff,
	}
}
