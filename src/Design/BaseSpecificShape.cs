/*
 * Defines the state shared by special shapes that sit beside the BaseShape family, and one
 * concrete ring shape. BaseSpecificShape keeps the type, mesh ID, transform, visibility, alpha and
 * lock state. Subclasses add their own dimensions and implement Clone so that the whole state is
 * copied. CircleRingShape takes all its parameters, ArcNum included, in its constructor.
 */
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// New instances start shown, with alpha 100, unlocked, and with _meshID at -1 until an ID is
    /// assigned.
    /// </summary>
    public abstract class BaseSpecificShape
    {
        protected readonly SpecificShapeType _specificShapeType;
        protected int _meshID = -1;
        protected Vector3 _scale;
        protected Vector3 _position;
        protected Vector3 _eulerAngle;
        protected bool _isShow = true;
        protected int _alpha = 100;
        protected bool _isLocked;

        public SpecificShapeType SpecificShapeType { get { return _specificShapeType; } }

        public int MeshID
        {
            get { return _meshID; }
            set { _meshID = value; }
        }

        public Vector3 Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        public Vector3 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Vector3 EulerAngle
        {
            get { return _eulerAngle; }
            set { _eulerAngle = value; }
        }

        public bool IsShow
        {
            get { return _isShow; }
            set { _isShow = value; }
        }

        public int Alpha
        {
            get { return _alpha; }
            set { _alpha = value; }
        }

        public bool IsLocked
        {
            get { return _isLocked; }
            set { _isLocked = value; }
        }

        protected BaseSpecificShape(SpecificShapeType specificShapeType)
        {
            _specificShapeType = specificShapeType;
        }

        /// <summary>
        /// The base offers no copy helper, so each subclass must copy both its own fields and these
        /// base fields.
        /// </summary>
        public abstract BaseSpecificShape Clone();
    }


    /// <summary>
    /// Height, InnerRadius and OuterRadius are fixed after construction and never checked against
    /// each other; only ArcNum can be changed later.
    /// </summary>
    public sealed class CircleRingShape : BaseSpecificShape
    {
        private readonly float _height;
        private readonly float _innerRadius;
        private readonly float _outerRadius;
        private int _arcNum;

        public float Height { get { return _height; } }
        public float InnerRadius { get { return _innerRadius; } }
        public float OuterRadius { get { return _outerRadius; } }

        public int ArcNum
        {
            get { return _arcNum; }
            set { _arcNum = value; }
        }

        public CircleRingShape(float height, float innerRadius, float outerRadius, int arcNum) : base(SpecificShapeType.CircleRing)
        {
            _height = height;
            _innerRadius = innerRadius;
            _outerRadius = outerRadius;
            _arcNum = arcNum;
        }

        /// <summary>
        /// Every field copied here is a value type, so the clone shares no mutable object with the
        /// original.
        /// </summary>
        public override BaseSpecificShape Clone()
        {
            return new CircleRingShape(_height, _innerRadius, _outerRadius, _arcNum){
                _scale = _scale, _meshID = _meshID, _position = _position, _eulerAngle = _eulerAngle, _isShow = _isShow,
                _alpha = _alpha, _isLocked = _isLocked
            };
        }
    }
}
