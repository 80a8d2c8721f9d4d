/*
 * Holds a straight 3D move: its duration, the integer target coordinates and a lock flag. Clone
 * copies every field, and IsEquals compares them all exactly.
 */
namespace SolraDor.Design
{
    public sealed class Move3DCmdData : BaseCmdData
    {
        /// <summary>
        /// Integer coordinates; nothing in this class checks their range.
        /// </summary>
        private int _targetX;
        private int _targetY;
        private int _targetZ;

        /// <summary>
        /// Defaults to false when the constructor argument is left out.
        /// </summary>
        private bool _isLocked;

        public int TargetX
        {
            get => _targetX;
            set => _targetX = value;
        }

        public int TargetY
        {
            get => _targetY;
            set => _targetY = value;
        }

        public int TargetZ
        {
            get => _targetZ;
            set => _targetZ = value;
        }

        public bool IsLocked
        {
            get => _isLocked;
            set => _isLocked = value;
        }

        public Move3DCmdData(int delayTime, int targetX, int targetY, int targetZ, bool isLocked = false) : base(
            delayTime, CmdType.Move3D)
        {
            _targetX = targetX;
            _targetY = targetY;
            _targetZ = targetZ;

            _isLocked = isLocked;
        }

        public override BaseCmdData Clone()
        {
            return new Move3DCmdData(_delayTime, _targetX, _targetY, _targetZ, _isLocked);
        }

        /// <summary>
        /// Returns false for null or for any other command data type, since the is pattern fails
        /// for both.
        /// </summary>
        public override bool IsEquals(BaseCmdData cmdData)
        {
            if (cmdData is Move3DCmdData tmpCmdData)
            {
                if (_delayTime != cmdData.DelayTime) return false;
                if (_cmdType != cmdData.CmdType) return false;
                if (_targetX != tmpCmdData.TargetX) return false;
                if (_targetY != tmpCmdData.TargetY) return false;
                if (_targetZ != tmpCmdData.TargetZ) return false;
                if (_isLocked != tmpCmdData.IsLocked) return false;

                return true;
            }

            return false;
        }
    }
}
