/*
 * Holds a land command, which carries nothing but its duration.
 */
namespace SolraDor.Design
{
    public sealed class LandCmdData : BaseCmdData
    {
        public LandCmdData(int delayTime) : base(delayTime, CmdType.Land)
        {
        }

        public override BaseCmdData Clone()
        {
            return new LandCmdData(_delayTime);
        }

        /// <summary>
        /// Equal only to another LandCmdData with the same DelayTime.
        /// </summary>
        public override bool IsEquals(BaseCmdData cmdData)
        {
            if (cmdData is LandCmdData)
            {
                if (_delayTime != cmdData.DelayTime) return false;
                if (_cmdType != cmdData.CmdType) return false;

                return true;
            }

            return false;
        }
    }
}
