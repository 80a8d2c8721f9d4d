/*
 * Wraps decoded USB replies as IUSBAckData results, with each constructor fixing the USBCmd tag
 * for its payload: Anchor for a Block array, Node0 for a FormationInfo array and Setting for one
 * OneKeyCalInfo.
 */
namespace SolraDor
{
    public class AnchorUSBAckData : IUSBAckData
    {
        public USBCmd USBCmd { get; }
        /// <summary>
        /// Holds the caller's array itself; readonly prevents reassignment but not changes to its
        /// elements.
        /// </summary>
        public readonly Block[] Blocks;

        public AnchorUSBAckData(Block[] blocks)
        {
            USBCmd = USBCmd.Anchor;
            Blocks = blocks;
        }
    }
    
    public class FormInfoUSBAckData : IUSBAckData
    {
        public USBCmd USBCmd { get; }
        public FormationInfo[] FormationInfos { get; }

        public FormInfoUSBAckData(FormationInfo[] formationInfos)
        {
            USBCmd = USBCmd.Node0;
            FormationInfos = formationInfos;
        }
    }
    
    public class OneKeyCalAckData : IUSBAckData
    {
        public USBCmd USBCmd { get; } 
        public OneKeyCalInfo OneKeyCalInfo { get; } 
        public OneKeyCalAckData(OneKeyCalInfo oneKeyCalInfo)
        {
            USBCmd = USBCmd.Setting;
            OneKeyCalInfo = oneKeyCalInfo;
        }
    }
}
