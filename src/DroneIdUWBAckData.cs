/*
 * Acknowledgement record tagged with the DroneId command, carrying a drone count fixed at
 * construction.
 */
namespace SolraDor
{
    public class DroneIdUWBAckData: IUWBAckData
    {
        public UWBCmd UWBCmd { get; }
        public int Count { get; }

        public DroneIdUWBAckData(int droneCount)
        {
            UWBCmd = UWBCmd.DroneId;
            Count = droneCount;
        }
    }
}
