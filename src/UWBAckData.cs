/*
 * Wraps UWB replies as IUWBAckData results whose UWBCmd tag is fixed by each constructor: Flag
 * carries an integer flag, Page a page number, and Data a drone count together with a package
 * count.
 */
namespace SolraDor
{
    public class FlagUWBAckData : IUWBAckData
    {
        public UWBCmd UWBCmd { get;}
        public int Flag { get; }

        public FlagUWBAckData(int flag)
        {
            UWBCmd = UWBCmd.Flag;
            Flag = flag;
        }
    }
    
    public class PageUWBAckData : IUWBAckData
    {
        public UWBCmd UWBCmd { get; }
        public int Page { get; }
        public PageUWBAckData(int page)
        {
            UWBCmd = UWBCmd.Page;
            Page = page;
        }
    }
    
    public class DataUWBAckData : IUWBAckData
    {
        public UWBCmd UWBCmd { get; }
        public int DroneNum { get; }
        public int PackageNum { get; }
        /// <summary>
        /// Both counts are stored as given, without any range check.
        /// </summary>
        public DataUWBAckData(int droneNum,int packageNum)
        {
            UWBCmd = UWBCmd.Data;
            DroneNum = droneNum;
            PackageNum = packageNum;
        }
    }
}
