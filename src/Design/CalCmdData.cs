/*
 * Holds the settings of a Cal command, which carries only DelayTime and its fixed type.
 */
namespace SolraDor.Design
{
    public sealed class CalCmdData : BaseCmdData
    {
        public CalCmdData(int delayTime) : base(delayTime, CmdType.Cal)
        {
        }

        public override BaseCmdData Clone()
        {
            return new CalCmdData(_delayTime);
        }

        /// <summary>
        /// Equal only to another CalCmdData with the same DelayTime; the CmdType check always
        /// passes between two instances of this class.
        /// </summary>
        public override bool IsEquals(BaseCmdData cmdData)
        {
            if (cmdData is CalCmdData)
            {
                if (_delayTime != cmdData.DelayTime) return false;
                if (_cmdType != cmdData.CmdType) return false;

                return true;
            }

            return false;
        }
    }
}
