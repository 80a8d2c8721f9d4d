/*
 * Turns saved shape content records into live shape objects for the editor. ContentToShape handles
 * the general shapes and ContentToSpecificShape handles the special ones. Each switches on the
 * record's type tag, checks that the runtime content class matches that tag, and builds the shape
 * with its size, pivot and mesh counts. It then copies the shared transform, display and lock
 * fields. General shapes also get their texture settings and control points through the private
 * helpers further down. Nothing is cached or shared, so each call returns a fresh, independent
 * object.
 */
using System;
using System.Linq;
using SolraDor.Design;
using UnityEngine;

namespace SolraDor
{
    /// <summary>
    /// Static and stateless; callers can use it from anywhere without setup.
    /// </summary>
    public static class ShapeDataUtility
    {
        /// <summary>
        /// A null shapeContent throws a NullReferenceException when its shapeType is read. A type
        /// tag that has no case, or that disagrees with the runtime class, throws
        /// ArgumentOutOfRangeException. For example, a CylinderShapeContent tagged Cone fails the
        /// ConeShapeContent test and jumps to default.
        /// </summary>
        public static BaseShape ContentToShape(BaseShapeContent shapeContent)
        {
            BaseShape baseShape;

            // The tag picks the case, but the pattern test inside it decides whether that case can
            // succeed. Both must agree, so adding a shape needs a new enum value, content class
            // and case.
            switch (shapeContent.shapeType)
            {
                case ShapeType.Plane:
                    // On a match the case breaks out of the switch; otherwise goto default turns
                    // the mismatch into the same exception as an unknown tag.
                    if (shapeContent is PlaneShapeContent planePropContent)
                    {
                        float xSize = planePropContent.xSize;
                        float zSize = planePropContent.zSize;
                        ShapePivot shapePivot = planePropContent.shapePivot;
                        int lenNum = planePropContent.lenNum;
                        int widthNum = planePropContent.widthNum;
                        // The mesh counts are set after the constructor runs, through the
                        // initializer, so they replace any values the constructor chose.
                        baseShape = new PlaneShape(xSize, zSize, shapePivot) { LenNum = lenNum, WidthNum = widthNum };
                        break;
                    }

                    goto default;
                case ShapeType.Box:
                    if (shapeContent is BoxShapeContent boxPropContent)
                    {
                        float xSize = boxPropContent.xSize;
                        float ySize = boxPropContent.ySize;
                        float zSize = boxPropContent.zSize;
                        ShapePivot shapePivot = boxPropContent.shapePivot;
                        int lenNum = boxPropContent.lenNum;
                        int widthNum = boxPropContent.widthNum;
                        int heightNum = boxPropContent.heightNum;
                        baseShape = new BoxShape(xSize, ySize, zSize, shapePivot)
                        {
                            LenNum = lenNum,
                            WidthNum = widthNum,
                            HeightNum = heightNum
                        };
                        break;
                    }

                    goto default;
                case ShapeType.Cylinder:
                    if (shapeContent is CylinderShapeContent cylinderPropContent)
                    {
                        float height = cylinderPropContent.height;
                        float radius = cylinderPropContent.radius;
                        ShapePivot shapePivot = cylinderPropContent.shapePivot;
                        int arcNum = cylinderPropContent.arcNum;
                        int heightNum = cylinderPropContent.heightNum;
                        baseShape = new CylinderShape(height, radius, shapePivot)
                        {
                            ArcNum = arcNum,
                            HeightNum = heightNum
                        };
                        break;
                    }

                    goto default;
                case ShapeType.Cone:
                    if (shapeContent is ConeShapeContent conePropContent)
                    {
                        float height = conePropContent.height;
                        float radius = conePropContent.radius;
                        ShapePivot shapePivot = conePropContent.shapePivot;
                        int arcNum = conePropContent.arcNum;
                        int heightNum = conePropContent.heightNum;
                        baseShape = new ConeShape(height, radius, shapePivot)
                        {
                            ArcNum = arcNum,
                            HeightNum = heightNum
                        };
                        break;
                    }

                    goto default;
                case ShapeType.Frustum:
                    if (shapeContent is FrustumShapeContent frustumPropContent)
                    {
                        float height = frustumPropContent.height;
                        float topRadius = frustumPropContent.topRadius;
                        float bottomRadius = frustumPropContent.bottomRadius;
                        ShapePivot shapePivot = frustumPropContent.shapePivot;
                        int arcNum = frustumPropContent.arcNum;
                        int heightNum = frustumPropContent.heightNum;
                        baseShape = new FrustumShape(height, topRadius, bottomRadius, shapePivot)
                        {
                            ArcNum = arcNum,
                            HeightNum = heightNum
                        };
                        break;
                    }

                    goto default;
                case ShapeType.Sphere:
                    if (shapeContent is SphereShapeContent spherePropContent)
                    {
                        float radius = spherePropContent.radius;
                        ShapePivot shapePivot = spherePropContent.shapePivot;
                        int longitude = spherePropContent.longitude;
                        int latitude = spherePropContent.latitude;
                        baseShape = new SphereShape(radius, shapePivot)
                        {
                            Longitude = longitude,
                            Latitude = latitude
                        };
                        break;
                    }

                    goto default;
                default:
                    // The exception carries no parameter name or message, so callers cannot tell
                    // an unknown tag from a mismatched content class.
                    throw new ArgumentOutOfRangeException();
            }

            // These shared properties are set after the specific constructor, so every shape type
            // gets them the same way. For example, scale fields 1, 2, 1 become Scale (1, 2, 1).
            baseShape.Scale = GetScale(shapeContent);
            baseShape.Position = GetPosition(shapeContent);
            baseShape.EulerAngle = GetEulerAngle(shapeContent);
            baseShape.AisleNum = shapeContent.aisleNum;
            baseShape.Mode = shapeContent.mode;
            baseShape.IsShow = shapeContent.isShow;
            baseShape.Alpha = shapeContent.alpha;
            baseShape.HideKeyPoint = shapeContent.hideKeyPoint;
            baseShape.IsLocked = shapeContent.isLocked;
            // A missing texture record still gives the shape a default ShapeTexture instead of
            // null.
            baseShape.ShapeTexture = ContentToShapeTexture(shapeContent.shapeTextureContent);
            // With a null point list, ShapePoints keeps whatever the constructor left there.
            // Otherwise each record is converted in order, and a null element throws inside
            // ContentToShapePoint.
            if (shapeContent.shapePointContents != null)
            {
                baseShape.ShapePoints = shapeContent.shapePointContents.Select(ContentToShapePoint).ToList();
            }

            return baseShape;
        }

        /// <summary>
        /// Works like ContentToShape, but only CircleRing is supported. Any other tag, or a
        /// non-CircleRingShapeContent, throws ArgumentOutOfRangeException.
        /// </summary>
        public static BaseSpecificShape ContentToSpecificShape(BaseSpecificShapeContent content)
        {
            BaseSpecificShape specificShape;

            switch (content.specificShapeType)
            {
                case SpecificShapeType.CircleRing:
                    if (content is CircleRingShapeContent circleRingContent)
                    {
                        var height = circleRingContent.height;
                        var innerRadius = circleRingContent.innerRadius;
                        var outerRadius = circleRingContent.outerRadius;
                        var arcNum = circleRingContent.arcNum;
                        // The arc count goes through the constructor here, unlike the general
                        // shapes, which set it afterwards.
                        specificShape = new CircleRingShape(height, innerRadius, outerRadius, arcNum);
                        break;
                    }

                    goto default;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Specific shapes take only transform, visibility, alpha and lock from the record.
            // They get no aisle number, mode, key-point flag, texture or points.
            specificShape.Scale = new Vector3(content.scaleX, content.scaleY, content.scaleZ);
            specificShape.Position = new Vector3(content.posX, content.posY, content.posZ);
            specificShape.EulerAngle = new Vector3(content.angleX, content.angleY, content.angleZ);
            specificShape.IsShow = content.isShow;
            specificShape.Alpha = content.alpha;
            specificShape.IsLocked = content.isLocked;
            return specificShape;
        }
        
        private static Vector3 GetScale(BaseShapeContent shapeContent)
        {
            return new Vector3(shapeContent.scaleX, shapeContent.scaleY, shapeContent.scaleZ);
        }

        private static Vector3 GetPosition(BaseShapeContent shapeContent)
        {
            return new Vector3(shapeContent.posX, shapeContent.posY, shapeContent.posZ);
        }

        private static Vector3 GetEulerAngle(BaseShapeContent shapeContent)
        {
            return new Vector3(shapeContent.angleX, shapeContent.angleY, shapeContent.angleZ);
        }

        /// <summary>
        /// Maps a null record to a default texture, so callers never have to handle a null
        /// ShapeTexture.
        /// </summary>
        private static ShapeTexture ContentToShapeTexture(ShapeTextureContent content)
        {
            if (content == null)
            {
                return new ShapeTexture();
            }

            return new ShapeTexture()
            {
                TextureID = content.textureID,
                TilingX = content.tilingX,
                TilingY = content.tilingY,
                OffsetX = content.offsetX,
                OffsetY = content.offsetY
            };
        }

        /// <summary>
        /// Copies only the position. Each point keeps every other ShapePoint property at its
        /// default.
        /// </summary>
        private static ShapePoint ContentToShapePoint(ShapePointContent content)
        {
            return new ShapePoint
            {
                Position = new Vector3(content.posX, content.posY, content.posZ)
            };
        }
    }
}
