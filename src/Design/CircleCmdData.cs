/*
 * Holds a circle command: an integer centre, the time per half circle, the number of half circles,
 * the plane angle, the direction and a lock flag. DelayTime is not passed in; it is derived as
 * half-circle time times half-circle count, and both setters keep it in step.
 */
using UnityEngine;

namespace SolraDor.Design
{
    public sealed class CircleCmdData : BaseCmdData
    {
        private int _centerX;
        private int _centerY;
        private int _centerZ;

        /// <summary>
        /// Together these fix the total duration. Example: 1500 per half circle and 4 half circles
        /// give DelayTime 6000.
        /// </summary>
        private int _halfCircleTime;
        private int _halfCircleNum;

        private float _planeAngle;
        private bool _isClockwise;
        /// <summary>
        /// Defaults to false in the constructor and is copied and compared like the other fields.
        /// </summary>
        private bool _isLocked;

        public int CenterX
        {
            get => _centerX;
            set => _centerX = value;
        }

        public int CenterY
        {
            get => _centerY;
            set => _centerY = value;
        }

        public int CenterZ
        {
            get => _centerZ;
            set => _centerZ = value;
        }

        public int HalfCircleTime
        {
            get => _halfCircleTime;
            set
            {
                _halfCircleTime = value;
                // Recomputed on every write so the duration follows the new value. A value written
                // straight to DelayTime lasts only until the next write here or to HalfCircleNum.
                _delayTime = _halfCircleTime * _halfCircleNum;
            }
        }

        public int HalfCircleNum
        {
            get => _halfCircleNum;
            set
            {
                _halfCircleNum = value;
                _delayTime = _halfCircleTime * _halfCircleNum;
            }
        }

        public float PlaneAngle
        {
            get => _planeAngle;
            set => _planeAngle = value;
        }

        public bool IsClockwise
        {
            get => _isClockwise;
            set => _isClockwise = value;
        }

        public bool IsLocked
        {
            get => _isLocked;
            set => _isLocked = value;
        }

        /// <summary>
        /// The base constructor receives halfCircleTime * halfCircleNum, so DelayTime starts
        /// consistent with the two fields.
        /// </summary>
        public CircleCmdData(int centerX, int centerY, int centerZ, int halfCircleTime, int halfCircleNum,
            float planeAngle, bool isClockwise, bool isLocked = false) : base(halfCircleTime * halfCircleNum,
            CmdType.Circle)
        {
            _centerX = centerX;
            _centerY = centerY;
            _centerZ = centerZ;

            _halfCircleTime = halfCircleTime;
            _halfCircleNum = halfCircleNum;

            _planeAngle = planeAngle;
            _isClockwise = isClockwise;
            _isLocked = isLocked;
        }

        /// <summary>
        /// Rebuilds DelayTime from the half-circle fields rather than copying _delayTime.
        /// </summary>
        public override BaseCmdData Clone()
        {
            return new CircleCmdData(_centerX, _centerY, _centerZ, _halfCircleTime, _halfCircleNum, _planeAngle,
                _isClockwise, _isLocked);
        }

        public override bool IsEquals(BaseCmdData cmdData)
        {
            if (cmdData is CircleCmdData tmpCmdData)
            {
                if (_delayTime != cmdData.DelayTime) return false;
                if (_cmdType != cmdData.CmdType) return false;
                if (_centerX != tmpCmdData.CenterX) return false;
                if (_centerY != tmpCmdData.CenterY) return false;
                if (_centerZ != tmpCmdData.CenterZ) return false;
                if (_halfCircleTime != tmpCmdData.HalfCircleTime) return false;
                if (_halfCircleNum != tmpCmdData.HalfCircleNum) return false;
                // PlaneAngle is a float and is compared with Mathf.Approximately; every other
                // field must match exactly.
                if (!Mathf.Approximately(_planeAngle, tmpCmdData.PlaneAngle)) return false;
                if (_isClockwise != tmpCmdData.IsClockwise) return false;
                if (_isLocked != tmpCmdData.IsLocked) return false;

                return true;
            }

            return false;
        }
    }
}
