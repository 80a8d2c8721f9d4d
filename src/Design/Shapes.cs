/*
 * Holds the editable parameters of six primitive shapes, plus the per-point and texture data they
 * carry, and makes independent copies of them. Each shape passes its ShapeType and pivot up to
 * BaseShape. It keeps its dimensions in readonly fields set once by the constructor and exposes
 * its segment counts as settable properties. Clone rebuilds a shape through its constructor, then
 * copies the remaining state in an object initializer, cloning the texture and every ShapePoint so
 * that edits to the copy never reach the original's texture or point objects. ShapePoint and
 * ShapeTexture hold no link back to a shape and are copied field by field.
 */
using System.Linq;
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// Flat shape sized by XSize and ZSize; the sizes can change only by building a new PlaneShape,
    /// while LenNum and WidthNum may be changed at any time and stay 0 until set.
    /// </summary>
    public sealed class PlaneShape : BaseShape
    {
        /// <summary>
        /// Readonly, so a plane's extent is fixed for its whole life; a different size means
        /// constructing a replacement shape.
        /// </summary>
        private readonly float _xSize;
        private readonly float _zSize;
        private int _lenNum;
        private int _widthNum;

        public float XSize { get { return _xSize; } }
        public float ZSize { get { return _zSize; } }

        public int LenNum
        {
            get { return _lenNum; }
            set { _lenNum = value; }
        }

        public int WidthNum
        {
            get { return _widthNum; }
            set { _widthNum = value; }
        }

        /// <summary>
        /// Leaves LenNum and WidthNum at 0; callers set them afterwards through the properties, and
        /// Clone carries them over.
        /// </summary>
        public PlaneShape(float xSize, float zSize, ShapePivot shapePivot) : base(ShapeType.Plane, shapePivot)
        {
            _xSize = xSize;
            _zSize = zSize;
        }

        /// <summary>
        /// The initializer runs after the constructor, so every value it assigns overwrites what
        /// the base constructor set up. Each subclass lists the base fields itself, so a field
        /// added to BaseShape must be added to every Clone here or copies will keep its default.
        /// _isLocked is copied too, so a clone of a locked plane is also locked.
        /// </summary>
        public override BaseShape Clone()
        {
            return new PlaneShape(_xSize, _zSize, _shapePivot){
                _vertexOffset = _vertexOffset, _meshID = _meshID, _scale = _scale, _position = _position,
                _eulerAngle = _eulerAngle, _aisleNum = _aisleNum, _mode = _mode, _lenNum = _lenNum, _widthNum = _widthNum,
                _isShow = _isShow, _alpha = _alpha, _hideKeyPoint = _hideKeyPoint, _shapeTexture = _shapeTexture.Clone(),
                _shapePoints = _shapePoints.Select(p => p.Clone()).ToList(), _isLocked = _isLocked
            };
        }
    }

    /// <summary>
    /// Box with three readonly dimensions and three settable counts, LenNum, WidthNum and
    /// HeightNum, each 0 until set.
    /// </summary>
    public sealed class BoxShape : BaseShape
    {
        private readonly float _xSize;
        private readonly float _ySize;
        private readonly float _zSize;
        private int _lenNum;
        private int _widthNum;
        private int _heightNum;

        public float XSize { get { return _xSize; } }
        public float YSize { get { return _ySize; } }
        public float ZSize { get { return _zSize; } }

        public int LenNum
        {
            get { return _lenNum; }
            set { _lenNum = value; }
        }

        public int WidthNum
        {
            get { return _widthNum; }
            set { _widthNum = value; }
        }

        public int HeightNum
        {
            get { return _heightNum; }
            set { _heightNum = value; }
        }

        public BoxShape(float xSize, float ySize, float zSize, ShapePivot shapePivot) : base(ShapeType.Box, shapePivot)
        {
            _xSize = xSize;
            _ySize = ySize;
            _zSize = zSize;
        }

        /// <summary>
        /// Same copy pattern as PlaneShape.Clone plus _heightNum; the point list is a new List of
        /// cloned points, so adding or removing points on the copy leaves the original's list
        /// unchanged.
        /// </summary>
        public override BaseShape Clone()
        {
            return new BoxShape(_xSize, _ySize, _zSize, _shapePivot){
                _vertexOffset = _vertexOffset, _meshID = _meshID, _scale = _scale, _position = _position,
                _eulerAngle = _eulerAngle, _aisleNum = _aisleNum, _mode = _mode, _lenNum = _lenNum, _widthNum = _widthNum,
                _heightNum = _heightNum, _isShow = _isShow, _alpha = _alpha, _hideKeyPoint = _hideKeyPoint,
                _shapeTexture = _shapeTexture.Clone(), _shapePoints = _shapePoints.Select(p => p.Clone()).ToList(),
                _isLocked = _isLocked
            };
        }
    }

    /// <summary>
    /// Cylinder described by Height and Radius, both fixed at construction, with ArcNum and
    /// HeightNum as settable counts that start at 0.
    /// </summary>
    public sealed class CylinderShape : BaseShape
    {
        private readonly float _height;
        private readonly float _radius;
        private int _arcNum;
        private int _heightNum;

        public float Height { get { return _height; } }
        public float Radius { get { return _radius; } }

        public int ArcNum
        {
            get { return _arcNum; }
            set { _arcNum = value; }
        }

        public int HeightNum
        {
            get { return _heightNum; }
            set { _heightNum = value; }
        }

        public CylinderShape(float height, float radius, ShapePivot shapePivot) : base(ShapeType.Cylinder, shapePivot)
        {
            _height = height;
            _radius = radius;
        }

        /// <summary>
        /// Copies the two counts along with the shared base state; height and radius come through
        /// the constructor instead, because they are readonly.
        /// </summary>
        public override BaseShape Clone()
        {
            return new CylinderShape(_height, _radius, _shapePivot){
                _vertexOffset = _vertexOffset, _meshID = _meshID, _scale = _scale, _position = _position,
                _eulerAngle = _eulerAngle, _aisleNum = _aisleNum, _mode = _mode, _arcNum = _arcNum, _heightNum = _heightNum,
                _isShow = _isShow, _alpha = _alpha, _hideKeyPoint = _hideKeyPoint, _shapeTexture = _shapeTexture.Clone(),
                _shapePoints = _shapePoints.Select(p => p.Clone()).ToList(), _isLocked = _isLocked
            };
        }
    }

    /// <summary>
    /// Takes exactly the same parameters as CylinderShape and differs only in the ShapeType passed
    /// to the base, so the two can be told apart only by that type or by their class.
    /// </summary>
    public sealed class ConeShape : BaseShape
    {
        private readonly float _height;
        private readonly float _radius;
        private int _arcNum;
        private int _heightNum;

        public float Height { get { return _height; } }
        public float Radius { get { return _radius; } }

        public int ArcNum
        {
            get { return _arcNum; }
            set { _arcNum = value; }
        }

        public int HeightNum
        {
            get { return _heightNum; }
            set { _heightNum = value; }
        }

        public ConeShape(float height, float radius, ShapePivot shapePivot) : base(ShapeType.Cone, shapePivot)
        {
            _height = height;
            _radius = radius;
        }

        /// <summary>
        /// Mirrors CylinderShape.Clone field for field; a change to one should normally be made to
        /// the other as well.
        /// </summary>
        public override BaseShape Clone()
        {
            return new ConeShape(_height, _radius, _shapePivot){
                _vertexOffset = _vertexOffset, _meshID = _meshID, _scale = _scale, _position = _position,
                _eulerAngle = _eulerAngle, _aisleNum = _aisleNum, _mode = _mode, _arcNum = _arcNum, _heightNum = _heightNum,
                _isShow = _isShow, _alpha = _alpha, _hideKeyPoint = _hideKeyPoint, _shapeTexture = _shapeTexture.Clone(),
                _shapePoints = _shapePoints.Select(p => p.Clone()).ToList(), _isLocked = _isLocked
            };
        }
    }

    /// <summary>
    /// Extends the cylinder parameters with separate top and bottom radii; the constructor stores
    /// them as given and never compares or reorders them.
    /// </summary>
    public sealed class FrustumShape : BaseShape
    {
        private readonly float _height;
        private readonly float _topRadius;
        private readonly float _bottomRadius;
        private int _arcNum;
        private int _heightNum;

        public float Height { get { return _height; } }
        public float TopRadius { get { return _topRadius; } }
        public float BottomRadius { get { return _bottomRadius; } }

        public int ArcNum
        {
            get { return _arcNum; }
            set { _arcNum = value; }
        }

        public int HeightNum
        {
            get { return _heightNum; }
            set { _heightNum = value; }
        }

        public FrustumShape(float height, float topRadius, float bottomRadius, ShapePivot shapePivot) : base(ShapeType.Frustum, shapePivot)
        {
            _height = height;
            _topRadius = topRadius;
            _bottomRadius = bottomRadius;
        }

        /// <summary>
        /// Passes both radii back through the constructor in the same order, top then bottom, so a
        /// clone never swaps them.
        /// </summary>
        public override BaseShape Clone()
        {
            return new FrustumShape(_height, _topRadius, _bottomRadius, _shapePivot){
                _vertexOffset = _vertexOffset, _meshID = _meshID, _scale = _scale, _position = _position,
                _eulerAngle = _eulerAngle, _aisleNum = _aisleNum, _mode = _mode, _arcNum = _arcNum, _heightNum = _heightNum,
                _isShow = _isShow, _alpha = _alpha, _hideKeyPoint = _hideKeyPoint, _shapeTexture = _shapeTexture.Clone(),
                _shapePoints = _shapePoints.Select(p => p.Clone()).ToList(), _isLocked = _isLocked
            };
        }
    }

    /// <summary>
    /// Sphere with one readonly Radius; Longitude and Latitude are settable counts, 0 until set.
    /// </summary>
    public sealed class SphereShape : BaseShape
    {
        private readonly float _radius;
        private int _longitude;
        private int _latitude;

        public float Radius { get { return _radius; } }

        public int Longitude
        {
            get { return _longitude; }
            set { _longitude = value; }
        }

        public int Latitude
        {
            get { return _latitude; }
            set { _latitude = value; }
        }

        public SphereShape(float radius, ShapePivot shapePivot) : base(ShapeType.Sphere, shapePivot)
        {
            _radius = radius;
        }

        /// <summary>
        /// Copies Longitude and Latitude with the base state; the radius goes through the
        /// constructor because it is readonly.
        /// </summary>
        public override BaseShape Clone()
        {
            return new SphereShape(_radius, _shapePivot){
                _vertexOffset = _vertexOffset, _meshID = _meshID, _scale = _scale, _position = _position,
                _eulerAngle = _eulerAngle, _aisleNum = _aisleNum, _mode = _mode, _longitude = _longitude, _latitude = _latitude,
                _isShow = _isShow, _alpha = _alpha, _hideKeyPoint = _hideKeyPoint, _shapeTexture = _shapeTexture.Clone(),
                _shapePoints = _shapePoints.Select(p => p.Clone()).ToList(), _isLocked = _isLocked
            };
        }
    }

    /// <summary>
    /// Stores a point's ID and two positions, Position and PosInLocal, as independent values:
    /// setting one never updates the other, so callers must keep them consistent themselves.
    /// </summary>
    public class ShapePoint
    {
        private int _shapePointID;
        private Vector3 _position;
        private Vector3 _posInLocal;

        public int ShapePointID
        {
            get { return _shapePointID; }
            set { _shapePointID = value; }
        }

        public Vector3 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Vector3 PosInLocal
        {
            get { return _posInLocal; }
            set { _posInLocal = value; }
        }

        /// <summary>
        /// Copies all three fields; Vector3 is a struct, so the clone's positions are separate
        /// values and later edits to either point do not affect the other.
        /// </summary>
        public ShapePoint Clone()
        {
            return new ShapePoint(){
                _shapePointID = _shapePointID, _position = _position, _posInLocal = _posInLocal
            };
        }
    }

    /// <summary>
    /// Texture reference plus tiling and offset; tiling starts at 1 and offset at 0, so a fresh
    /// instance shows the texture once with no shift.
    /// </summary>
    public class ShapeTexture
    {
        private string _textureID;
        private float _tilingX = 1f;
        private float _tilingY = 1f;
        private float _offsetX;
        private float _offsetY;

        public string TextureID
        {
            get { return _textureID; }
            set { _textureID = value; }
        }

        public float TilingX
        {
            get { return _tilingX; }
            set { _tilingX = value; }
        }

        public float TilingY
        {
            get { return _tilingY; }
            set { _tilingY = value; }
        }

        public float OffsetX
        {
            get { return _offsetX; }
            set { _offsetX = value; }
        }

        public float OffsetY
        {
            get { return _offsetY; }
            set { _offsetY = value; }
        }

        /// <summary>
        /// TextureID is shared as the same string, which cannot be changed in place, so sharing it
        /// does not tie the two textures together; the four floats are copied.
        /// </summary>
        public ShapeTexture Clone()
        {
            return new ShapeTexture(){
                _textureID = _textureID, _tilingX = _tilingX, _tilingY = _tilingY, _offsetX = _offsetX, _offsetY = _offsetY
            };
        }
    }
}
