/*
 * Commands on the UDP link to the UWB relay. The values are the command byte of the relay's
 * frames (MKLinkPilotUtility builds and reads them), so they are wire constants. UWBFormInfo tags
 * a drone's formation info that the relay forwards in the drones' own framing.
 */
namespace SolraDor{
	public enum UWBCmd {
		None = 0,
		Flag = 1,
		DroneId = 2,
		Page = 3,
		Data = 4,
		UWBStatus = 5,
		UWBMode = 6,
		FormInfo = 7,
		UnFormInfo = 8,
		UWBFormInfo = 9,
	}
}
