/*
 * Holds a take-off command: its duration and the height to reach.
 */
namespace SolraDor.Design
{
    public sealed class TakeOffCmdData : BaseCmdData
    {
        private int _targetHeight;

        public int TargetHeight
        {
            get => _targetHeight;
            set => _targetHeight = value;
        }

        public TakeOffCmdData(int delayTime, int targetHeight) : base(delayTime, CmdType.TakeOff)
        {
            _targetHeight = targetHeight;
        }

        public override BaseCmdData Clone()
        {
            return new TakeOffCmdData(_delayTime, _targetHeight);
        }

        /// <summary>
        /// Equal only to another TakeOffCmdData with the same DelayTime and TargetHeight; the
        /// CmdType check always passes between two instances of this class.
        /// </summary>
        public override bool IsEquals(BaseCmdData cmdData)
        {
            if (cmdData is TakeOffCmdData tmpCmdData)
            {
                if (_delayTime != tmpCmdData.DelayTime) return false;
                if (_cmdType != tmpCmdData.CmdType) return false;
                if (_targetHeight != tmpCmdData.TargetHeight) return false;

                return true;
            }

            return false;
        }
    }
}
