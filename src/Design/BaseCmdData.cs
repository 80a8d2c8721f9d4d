/*
 * Abstract settings shared by every command kind: a duration in DelayTime and a fixed CmdType,
 * with Clone and IsEquals left to each subclass.
 */
namespace SolraDor.Design
{
    public abstract class BaseCmdData
    {
        protected int _delayTime;

        /// <summary>
        /// Readonly, so the kind is set once by the subclass constructor.
        /// </summary>
        protected readonly CmdType _cmdType;

        public int DelayTime
        {
            get => _delayTime;
            set => _delayTime = value;
        }

        public CmdType CmdType => _cmdType;

        protected BaseCmdData(int delayTime, CmdType cmdType)
        {
            _delayTime = delayTime;
            _cmdType = cmdType;
        }

        public abstract BaseCmdData Clone();

        public abstract bool IsEquals(BaseCmdData cmdData);
    }
}
