/*
 * Abstract base holding the editable state shared by every shape: its fixed ShapeType, pivot,
 * transform values, display settings, texture, point list and lock flag. The type is readonly and
 * is set only by the constructor, together with the pivot; everything else changes through
 * setters. Subclasses supply Clone.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SolraDor.Design
{
    public abstract class BaseShape
    {
        protected readonly ShapeType _shapeType;

        /// <summary>
        /// Starts at -1 until a mesh ID is assigned.
        /// </summary>
        protected int _meshID = -1;

        protected ShapePivot _shapePivot;

        protected Vector3 _vertexOffset;

        /// <summary>
        /// The constructor does not set scale, position or Euler angles, so they start as
        /// Vector3.zero.
        /// </summary>
        protected Vector3 _scale;

        protected Vector3 _position;

        protected Vector3 _eulerAngle;

        protected int _aisleNum;

        protected Mode _mode;

        /// <summary>
        /// A new shape starts visible, with an alpha of 100.
        /// </summary>
        protected bool _isShow = true;

        protected int _alpha = 100;

        protected bool _hideKeyPoint;

        /// <summary>
        /// The texture and point list start as new empty objects, so a fresh shape has no null
        /// here. The setters, however, accept any value, including null.
        /// </summary>
        protected ShapeTexture _shapeTexture = new ShapeTexture();

        protected List<ShapePoint> _shapePoints = new List<ShapePoint>();

        protected bool _isLocked;

        public abstract BaseShape Clone();

        public ShapeType ShapeType => _shapeType;

        public ShapePivot ShapePivot
        {
            get => _shapePivot;
            set => _shapePivot = value;
        }

        public Vector3 VertexOffset
        {
            get => _vertexOffset;
            set => _vertexOffset = value;
        }

        public int MeshID
        {
            get => _meshID;
            set => _meshID = value;
        }

        public Vector3 Scale
        {
            get => _scale;
            set => _scale = value;
        }

        public Vector3 Position
        {
            get => _position;
            set => _position = value;
        }

        public Vector3 EulerAngle
        {
            get => _eulerAngle;
            set => _eulerAngle = value;
        }

        public int AisleNum
        {
            get => _aisleNum;
            set => _aisleNum = value;
        }

        public Mode Mode
        {
            get => _mode;
            set => _mode = value;
        }

        public bool IsShow
        {
            get => _isShow;
            set => _isShow = value;
        }

        public int Alpha
        {
            get => _alpha;
            set => _alpha = value;
        }

        public bool HideKeyPoint
        {
            get => _hideKeyPoint;
            set => _hideKeyPoint = value;
        }

        public ShapeTexture ShapeTexture
        {
            get => _shapeTexture;
            set => _shapeTexture = value;
        }

        public List<ShapePoint> ShapePoints
        {
            get => _shapePoints;
            set => _shapePoints = value;
        }

        public bool IsLocked
        {
            get => _isLocked;
            set => _isLocked = value;
        }

        /// <summary>
        /// Protected, so shapes are created only through subclasses, which pass their own type and
        /// initial pivot.
        /// </summary>
        protected BaseShape(ShapeType shapeType, ShapePivot shapePivot)
        {
            _shapeType = shapeType;
            _shapePivot = shapePivot;
        }
    }
}
