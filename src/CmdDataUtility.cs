/*
 * Converts drone commands and formation shapes between editable content objects and runtime data
 * or command objects, and makes shifted copies of commands. Flight content goes through
 * ContentToCmdData, and GenerateOrdinaryCmd then picks the command class from cmdType.
 * GenerateCmdContent runs the other way: it reads an OrdinaryCmd's data and its color command list
 * back into content. Color commands are built separately by GenerateColorCmd and attached to a
 * parent command. The copy methods and AppendDeltaVector3 move a command's points by an offset,
 * turning float positions into integer command coordinates with ToCommandVector3Int; no method
 * keeps state between calls.
 */
using System.Linq;
using GameFramework;
using SolraDor.Design;
using UnityEngine;

namespace SolraDor
{
    /// <summary>
    /// Every method builds new objects from its arguments, except AppendDeltaVector3, which writes
    /// into the data it is given.
    /// </summary>
    public static class CmdDataUtility
    {
        /// <summary>
        /// Builds a runtime flight command for one drone from editable content. The content is
        /// converted to data first, so content whose runtime class does not match its cmdType fails
        /// inside ContentToCmdData before any command is made. Color command types are rejected
        /// here even though ContentToCmdData can convert them; those go through GenerateColorCmd
        /// instead.
        /// </summary>
        public static OrdinaryCmd GenerateOrdinaryCmd(int ownerDroneID, string cmdID, int startTime, Vector3 startVector3, BaseCmdContent cmdContent)
        {
            // Throws ArgumentOutOfRangeException when cmdType and the content's class disagree, or
            // when cmdType has no case.
            BaseCmdData cmdData = ContentToCmdData(cmdContent);

            // The switch keys on cmdType rather than on the data class, so cmdType decides which
            // command class wraps the data; the two agree because ContentToCmdData has already
            // checked them.
            switch (cmdContent.cmdType)
            {
                case CmdType.Cal:
                    return new CalCmd(ownerDroneID, cmdID, startTime, startVector3, cmdData);
                case CmdType.TakeOff:
                    return new TakeoffCmd(ownerDroneID, cmdID, startTime, startVector3, cmdData);
                case CmdType.Land:
                    return new LandCmd(ownerDroneID, cmdID, startTime, startVector3, cmdData);
                case CmdType.Move3D:
                    return new Move3DCmd(ownerDroneID, cmdID, startTime, startVector3, cmdData);
                case CmdType.Around:
                    return new AroundCmd(ownerDroneID, cmdID, startTime, startVector3, cmdData);
                case CmdType.AroundH:
                    return new AroundHCmd(ownerDroneID, cmdID, startTime, startVector3, cmdData);
                case CmdType.AroundD:
                    return new AroundDCmd(ownerDroneID, cmdID, startTime, startVector3, cmdData);
                case CmdType.BezierCurve:
                    return new BezierCurveCmd(ownerDroneID, cmdID, startTime, startVector3, cmdData);
                case CmdType.Circle:
                    return new CircleCmd(ownerDroneID, cmdID, startTime, startVector3, cmdData);
                // Color types reach this throw only after their data has been built, so a caller
                // passing color content gets the exception and no command is created.
                case CmdType.IntDev:
                case CmdType.RGBGradient:
                case CmdType.HSVGradient:
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds a color command attached to parentCmd, choosing the class by the content's
        /// runtime type rather than by cmdType. Content of any other class yields null instead of
        /// an exception, so callers must check the result.
        /// </summary>
        public static BaseCmd GenerateColorCmd(int ownerDroneID, string cmdID, int startTime, BaseCmdContent colorCmdContent, OrdinaryCmd parentCmd)
        {
            if (colorCmdContent is IntDevCmdContent)
            {
                var content = (IntDevCmdContent)colorCmdContent;

                // A plain color set copies only the delay and the three channels; it has no
                // flicker fields.
                IntDevCmdData cmdData = new IntDevCmdData(content.delayTime, content.r, content.g, content.b);
                return new IntDevCmd(ownerDroneID, cmdID, startTime, cmdData, parentCmd);
            }

            if (colorCmdContent is RGBGradientContent)
            {
                var content = (RGBGradientContent)colorCmdContent;

                // Gradient data also carries flicker and flickerCount, which are copied as given
                // with no range checks.
                RGBGradientCmdData cmdData = new RGBGradientCmdData(content.delayTime, content.r, content.g, content.b, content.flicker, content.flickerCount);
                return new RGBGradientCmd(ownerDroneID, cmdID, startTime, cmdData, parentCmd);
            }

            if (colorCmdContent is HSVGradientContent)
            {
                var content = (HSVGradientContent)colorCmdContent;

                HSVGradientCmdData cmdData = new HSVGradientCmdData(content.delayTime, content.h, content.s, content.v, content.flicker, content.flickerCount);
                return new HSVGradientCmd(ownerDroneID, cmdID, startTime, cmdData, parentCmd);
            }

            // Null content also ends here, because every is-check is false for null.
            return null;
        }

        /// <summary>
        /// Maps editable content to the matching data object. Each case first confirms with a type
        /// pattern that the content's class matches cmdType. On a mismatch it jumps to default and
        /// throws, so mislabeled content is never read as the wrong class. Color types are handled
        /// here too; GenerateColorCmdCopied does the same work but chooses by runtime type.
        /// </summary>
        public static BaseCmdData ContentToCmdData(BaseCmdContent cmdContent)
        {
            // Reading cmdType from null content throws NullReferenceException before any case
            // runs.
            switch (cmdContent.cmdType)
            {
                case CmdType.Cal:
                    if (!(cmdContent is CalCmdContent calCmdContent))
                    {
                        // goto default sends every mismatch to the single throw at the bottom.
                        goto default;
                    }

                    return new CalCmdData(calCmdContent.delayTime);
                case CmdType.TakeOff:
                    if (!(cmdContent is TakeOffCmdContent takeOffCmdContent))
                    {
                        goto default;
                    }

                    // Take-off keeps its delay and target height as given.
                    return new TakeOffCmdData(takeOffCmdContent.delayTime, takeOffCmdContent.targetHeight);
                case CmdType.Land:
                    if (!(cmdContent is LandCmdContent landCmdContent))
                    {
                        goto default;
                    }

                    return new LandCmdData(landCmdContent.delayTime);
                case CmdType.Move3D:
                    if (!(cmdContent is Move3DCmdContent move3DCmdContent))
                    {
                        goto default;
                    }

                    // The target is copied as given; this step adds no offset from the drone's
                    // start.
                    return new Move3DCmdData(move3DCmdContent.delayTime, move3DCmdContent.targetX, move3DCmdContent.targetY, move3DCmdContent.targetZ,
                        move3DCmdContent.isLocked);
                case CmdType.Around:
                    if (!(cmdContent is AroundCmdContent aroundCmdContent))
                    {
                        goto default;
                    }

                    // Unlike the other flight types, no delayTime is passed to the Around data
                    // constructor.
                    return new AroundCmdData(aroundCmdContent.pointX, aroundCmdContent.pointY, aroundCmdContent.halfAroundTime, aroundCmdContent.halfAroundNum,
                        aroundCmdContent.isClockwise, aroundCmdContent.isLocked);
                case CmdType.AroundH:
                    if (!(cmdContent is AroundHCmdContent aroundHCmdContent))
                    {
                        goto default;
                    }

                    // AroundH and AroundD carry a delay and a target height as well as the orbit
                    // point; AroundD also carries degree.
                    return new AroundHCmdData(aroundHCmdContent.delayTime, aroundHCmdContent.pointX, aroundHCmdContent.pointY, aroundHCmdContent.targetHeight,
                        aroundHCmdContent.isClockwise, aroundHCmdContent.isLocked);
                case CmdType.AroundD:
                    if (!(cmdContent is AroundDCmdContent aroundDCmdContent))
                    {
                        goto default;
                    }

                    return new AroundDCmdData(aroundDCmdContent.delayTime, aroundDCmdContent.pointX, aroundDCmdContent.pointY, aroundDCmdContent.targetHeight,
                        aroundDCmdContent.isClockwise, aroundDCmdContent.degree, aroundDCmdContent.isLocked);
                case CmdType.BezierCurve:
                    if (!(cmdContent is BezierCurveCmdContent bezierCurveCmdContent))
                    {
                        goto default;
                    }

                    // The three zeros fill the start coordinates, which the content does not hold.
                    // GenerateBezierCurveCmdCopied and AppendDeltaVector3 know a start position
                    // and write it in.
                    return new BezierCurveCmdData(
                        bezierCurveCmdContent.delayTime, 0, 0, 0, bezierCurveCmdContent.targetX, bezierCurveCmdContent.targetY, bezierCurveCmdContent.targetZ, bezierCurveCmdContent.bezierCurveType,
                        bezierCurveCmdContent.bezier3Point1X, bezierCurveCmdContent.bezier3Point1Y, bezierCurveCmdContent.bezier3Point1Z,
                        bezierCurveCmdContent.bezier4Point1X, bezierCurveCmdContent.bezier4Point1Y, bezierCurveCmdContent.bezier4Point1Z,
                        bezierCurveCmdContent.bezier4Point2X, bezierCurveCmdContent.bezier4Point2Y, bezierCurveCmdContent.bezier4Point2Z
                        , bezierCurveCmdContent.isSymmetry, bezierCurveCmdContent.isLocked
                    );
                case CmdType.Circle:
                    if (!(cmdContent is CircleCmdContent circleCmdContent))
                    {
                        goto default;
                    }

                    // Like Around data, Circle data is built without a delayTime; the center's
                    // three integers are passed as given.
                    return new CircleCmdData(circleCmdContent.centerX, circleCmdContent.centerY, circleCmdContent.centerZ, circleCmdContent.halfCircleTime,
                        circleCmdContent.halfCircleNum, circleCmdContent.planeAngle, circleCmdContent.isClockwise, circleCmdContent.isLocked);
                case CmdType.IntDev:
                    if (!(cmdContent is IntDevCmdContent intDevCmdContent))
                    {
                        goto default;
                    }

                    // This color data matches what GenerateColorCmd and GenerateColorCmdCopied
                    // build from the same fields.
                    return new IntDevCmdData(intDevCmdContent.delayTime, intDevCmdContent.r, intDevCmdContent.g, intDevCmdContent.b);
                case CmdType.RGBGradient:
                    if (!(cmdContent is RGBGradientContent rgbGradientContent))
                    {
                        goto default;
                    }

                    // Flicker values pass through without checks, as they do in GenerateColorCmd.
                    return new RGBGradientCmdData(rgbGradientContent.delayTime, rgbGradientContent.r, rgbGradientContent.g, rgbGradientContent.b,
                        rgbGradientContent.flicker, rgbGradientContent.flickerCount);
                case CmdType.HSVGradient:
                    if (!(cmdContent is HSVGradientContent hsvGradientContent))
                    {
                        goto default;
                    }

                    return new HSVGradientCmdData(hsvGradientContent.delayTime, hsvGradientContent.h, hsvGradientContent.s, hsvGradientContent.v,
                        hsvGradientContent.flicker, hsvGradientContent.flickerCount);
                default:
                    // Also covers any cmdType value not listed above.
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Reverses ContentToCmdData for a flight command by reading the command's data and its
        /// color list back into content. Each case checks that the command object's class matches
        /// the data's CmdType. A mismatch throws, and so does a color type used as the command
        /// type. delayTime and cmdType are written once, after the switch, for every case.
        /// </summary>
        public static BaseCmdContent GenerateCmdContent(OrdinaryCmd ordinaryCmd)
        {
            // Turns one color command's data into content by runtime type. Data of any other class
            // gives null, which is then stored as a null entry in colorCmdContents.
            BaseCmdContent getColorCmdContent(BaseCmdData colorCmdData)
            {
                if (colorCmdData is IntDevCmdData)
                {
                    return new IntDevCmdContent
                    {
                        delayTime = colorCmdData.DelayTime,
                        cmdType = colorCmdData.CmdType,
                        r = ((IntDevCmdData)colorCmdData).R,
                        g = ((IntDevCmdData)colorCmdData).G,
                        b = ((IntDevCmdData)colorCmdData).B,
                    };
                }
                else if (colorCmdData is RGBGradientCmdData)
                {
                    return new RGBGradientContent
                    {
                        delayTime = colorCmdData.DelayTime,
                        cmdType = colorCmdData.CmdType,
                        r = ((RGBGradientCmdData)colorCmdData).R,
                        g = ((RGBGradientCmdData)colorCmdData).G,
                        b = ((RGBGradientCmdData)colorCmdData).B,
                        flicker = ((RGBGradientCmdData)colorCmdData).Flicker,
                        flickerCount = ((RGBGradientCmdData)colorCmdData).FlickerCount
                    };
                }
                else if (colorCmdData is HSVGradientCmdData)
                {
                    return new HSVGradientContent
                    {
                        delayTime = colorCmdData.DelayTime,
                        cmdType = colorCmdData.CmdType,
                        h = ((HSVGradientCmdData)colorCmdData).H,
                        s = ((HSVGradientCmdData)colorCmdData).S,
                        v = ((HSVGradientCmdData)colorCmdData).V,
                        flicker = ((HSVGradientCmdData)colorCmdData).Flicker,
                        flickerCount = ((HSVGradientCmdData)colorCmdData).FlickerCount
                    };
                }
                else
                {
                    return null;
                }
            }

            BaseCmdContent cmdContent;
            // The case is chosen from the data's CmdType, not from the command's class; the
            // pattern checks below then require the class to agree.
            CmdType cmdType = ordinaryCmd.CmdData.CmdType;
            switch (cmdType)
            {
                // Cal and Land have no fields beyond delay and type, so they need no class check
                // or cast.
                case CmdType.Cal:

                    cmdContent = new CalCmdContent();
                    break;
                case CmdType.TakeOff:

                    if (!(ordinaryCmd is TakeoffCmd takeoffCmd))
                    {
                        goto default;
                    }

                    // Only targetHeight belongs to take-off alone; delay and type are filled after
                    // the switch.
                    cmdContent = new TakeOffCmdContent
                    {
                        targetHeight = takeoffCmd.TakeOffCmdData.TargetHeight
                    };
                    break;
                case CmdType.Land:
                    cmdContent = new LandCmdContent();
                    break;
                case CmdType.Move3D:

                    if (!(ordinaryCmd is Move3DCmd move3DCmd))
                    {
                        goto default;
                    }

                    Move3DCmdData move3DCmdData = move3DCmd.Move3DCmdData;
                    cmdContent = new Move3DCmdContent
                    {
                        targetX = move3DCmdData.TargetX,
                        targetY = move3DCmdData.TargetY,
                        targetZ = move3DCmdData.TargetZ,
                        isLocked = move3DCmdData.IsLocked,
                    };
                    break;
                case CmdType.Around:

                    if (!(ordinaryCmd is AroundCmd aroundCmd))
                    {
                        goto default;
                    }

                    AroundCmdData aroundCmdData = aroundCmd.AroundCmdData;
                    // Around content still gets a delayTime, taken from CmdData.DelayTime after
                    // the switch, although ContentToCmdData passes no delay back into Around data.
                    cmdContent = new AroundCmdContent
                    {
                        pointX = aroundCmdData.PointX,
                        pointY = aroundCmdData.PointY,
                        halfAroundTime = aroundCmdData.HalfAroundTime,
                        halfAroundNum = aroundCmdData.HalfAroundNum,
                        isClockwise = aroundCmdData.IsClockwise,
                        isLocked = aroundCmdData.IsLocked,
                    };
                    break;
                case CmdType.AroundH:

                    if (!(ordinaryCmd is AroundHCmd aroundHCmd))
                    {
                        goto default;
                    }

                    AroundHCmdData aroundHCmdData = aroundHCmd.AroundHCmdData;
                    cmdContent = new AroundHCmdContent
                    {
                        pointX = aroundHCmdData.PointX,
                        pointY = aroundHCmdData.PointY,
                        targetHeight = aroundHCmdData.TargetHeight,
                        isClockwise = aroundHCmdData.IsClockwise,
                        isLocked = aroundHCmdData.IsLocked,
                    };
                    break;
                case CmdType.AroundD:

                    if (!(ordinaryCmd is AroundDCmd aroundDCmd))
                    {
                        goto default;
                    }

                    AroundDCmdData aroundDCmdData = aroundDCmd.AroundDCmdData;
                    cmdContent = new AroundDCmdContent
                    {
                        pointX = aroundDCmdData.PointX,
                        pointY = aroundDCmdData.PointY,
                        targetHeight = aroundDCmdData.TargetHeight,
                        isClockwise = aroundDCmdData.IsClockwise,
                        degree = aroundDCmdData.Degree,
                        isLocked = aroundDCmdData.IsLocked,
                    };
                    break;
                case CmdType.BezierCurve:

                    if (!(ordinaryCmd is BezierCurveCmd bezierCurveCmd))
                    {
                        goto default;
                    }

                    BezierCurveCmdData bezierCurveCmdData = bezierCurveCmd.BezierCurveCmdData;
                    // All stored fields are copied first, including the cubic handles, so a
                    // Bezier4 curve keeps its stored handles unchanged.
                    BezierCurveCmdContent bezierCurveCmdContent = new BezierCurveCmdContent
                    {
                        targetX = bezierCurveCmdData.TargetX,
                        targetY = bezierCurveCmdData.TargetY,
                        targetZ = bezierCurveCmdData.TargetZ,
                        bezierCurveType = bezierCurveCmdData.BezierCurveType,
                        bezier3Point1X = bezierCurveCmdData.Bezier3Point1X,
                        bezier3Point1Y = bezierCurveCmdData.Bezier3Point1Y,
                        bezier3Point1Z = bezierCurveCmdData.Bezier3Point1Z,
                        bezier4Point1X = bezierCurveCmdData.Bezier4Point1X,
                        bezier4Point1Y = bezierCurveCmdData.Bezier4Point1Y,
                        bezier4Point1Z = bezierCurveCmdData.Bezier4Point1Z,
                        bezier4Point2X = bezierCurveCmdData.Bezier4Point2X,
                        bezier4Point2Y = bezierCurveCmdData.Bezier4Point2Y,
                        bezier4Point2Z = bezierCurveCmdData.Bezier4Point2Z,
                        isSymmetry = bezierCurveCmdData.ISSymmetry,
                        isLocked = bezierCurveCmdData.IsLocked,
                    };
                    // upgrade bezier curve from quadratic to cubic
                    if (bezierCurveCmdData.BezierCurveType == BezierCurveType.Bezier3)
                    {
                        // For a quadratic curve, the cubic handles in the content are replaced by
                        // handles computed from the start, the quadratic control point and the
                        // end. These three points come from the command object, not from the data
                        // fields. The curve type stays Bezier3. Only the content changes; the
                        // command's data keeps its own handle fields.
                        Vector3 startVector3 = bezierCurveCmd.StartVector3;
                        Vector3 targetPoint = bezierCurveCmd.Bezier3Point1;
                        Vector3 endVector3 = bezierCurveCmd.EndVector3;
                        (Vector3 upgradeCubicHandle1, Vector3 upgradeCubicHandle2) = BezierUtility.UpgradeToCubicBezier(startVector3, targetPoint, endVector3);
                        // The handles are turned into integer command coordinates before they are
                        // stored, like every other coordinate in content.
                        Vector3Int upgradeCubicHandle1Int = upgradeCubicHandle1.ToCommandVector3Int();
                        Vector3Int upgradeCubicHandle2Int = upgradeCubicHandle2.ToCommandVector3Int();
                        bezierCurveCmdContent.bezier4Point1X = upgradeCubicHandle1Int.x;
                        bezierCurveCmdContent.bezier4Point1Y = upgradeCubicHandle1Int.y;
                        bezierCurveCmdContent.bezier4Point1Z = upgradeCubicHandle1Int.z;
                        bezierCurveCmdContent.bezier4Point2X = upgradeCubicHandle2Int.x;
                        bezierCurveCmdContent.bezier4Point2Y = upgradeCubicHandle2Int.y;
                        bezierCurveCmdContent.bezier4Point2Z = upgradeCubicHandle2Int.z;
                    }
                    cmdContent = bezierCurveCmdContent;
                    break;
                case CmdType.Circle:

                    if (!(ordinaryCmd is CircleCmd circleCmd))
                    {
                        goto default;
                    }

                    CircleCmdData circleCmdData = circleCmd.CircleCmdData;
                    cmdContent = new CircleCmdContent
                    {
                        centerX = circleCmdData.CenterX,
                        centerY = circleCmdData.CenterY,
                        centerZ = circleCmdData.CenterZ,
                        halfCircleTime = circleCmdData.HalfCircleTime,
                        halfCircleNum = circleCmdData.HalfCircleNum,
                        planeAngle = circleCmdData.PlaneAngle,
                        isClockwise = circleCmdData.IsClockwise,
                        isLocked = circleCmdData.IsLocked,
                    };
                    break;
                case CmdType.IntDev:
                case CmdType.RGBGradient:
                case CmdType.HSVGradient:
                default:
                    throw new System.ArgumentOutOfRangeException();
            }

            // Shared fields are set after the switch so every case gets them. Default throws
            // before reaching this line, so cmdContent is always assigned here.
            cmdContent.delayTime = ordinaryCmd.CmdData.DelayTime;
            cmdContent.cmdType = cmdType;
            var colorCmds = ordinaryCmd.ColorCmdList;

            // With a null color list, the color arrays on the content are left untouched; with an
            // empty list, both become empty arrays.
            if (colorCmds != null)
            {
                // Entries keep the list's order, one per color command, so index i in
                // colorCmdContents matches ColorCmdList[i].
                cmdContent.colorCmdContents = new BaseCmdContent[colorCmds.Count];
                for (int i = 0; i < colorCmds.Count; i++)
                {
                    // Only each color command's data is read, so its own start time and parent are
                    // not carried into content.
                    BaseCmdData colorCmdData = colorCmds[i].CmdData;
                    cmdContent.colorCmdContents[i] = getColorCmdContent(colorCmdData);
                }

                // intDevCmdContents is a filtered second array that holds only the plain color
                // sets, in their original order; OfType also drops any null entries left by
                // unknown color data. Example: a list of [IntDev, RGBGradient, IntDev] gives
                // colorCmdContents of length 3 and intDevCmdContents of length 2.
                cmdContent.intDevCmdContents = cmdContent.colorCmdContents.OfType<IntDevCmdContent>().ToArray();
            }

            return cmdContent;
        }

        /// <summary>
        /// Converts a formation shape into content. The case is chosen by ShapeType and checked
        /// against the shape's class, and a mismatch throws. The switch copies the size and count
        /// fields of each type. After it come the fields every shape shares: pivot, transform,
        /// display flags, texture and points.
        /// </summary>
        public static BaseShapeContent GenerateShapeContent(BaseShape shape)
        {
            // Copies the texture id together with its tiling and offset, as given.
            ShapeTextureContent TexToContent(ShapeTexture shapeTexture)
            {
                return new ShapeTextureContent
                {
                    textureID = shapeTexture.TextureID,
                    tilingX = shapeTexture.TilingX,
                    tilingY = shapeTexture.TilingY,
                    offsetX = shapeTexture.OffsetX,
                    offsetY = shapeTexture.OffsetY
                };
            }

            // Only the position of each point is stored.
            ShapePointContent PointToContent(ShapePoint shapePoint)
            {
                return new ShapePointContent
                {
                    posX = shapePoint.Position.x,
                    posY = shapePoint.Position.y,
                    posZ = shapePoint.Position.z
                };
            }

            BaseShapeContent content;
            switch (shape.ShapeType)
            {
                case ShapeType.Plane:
                    if (!(shape is PlaneShape planeShape))
                    {
                        goto default;
                    }

                    content = new PlaneShapeContent
                    {
                        xSize = planeShape.XSize,
                        zSize = planeShape.ZSize,
                        lenNum = planeShape.LenNum,
                        widthNum = planeShape.WidthNum,
                    };
                    break;
                case ShapeType.Box:
                    if (!(shape is BoxShape boxShape))
                    {
                        goto default;
                    }

                    content = new BoxShapeContent
                    {
                        xSize = boxShape.XSize,
                        ySize = boxShape.YSize,
                        zSize = boxShape.ZSize,
                        lenNum = boxShape.LenNum,
                        widthNum = boxShape.WidthNum,
                        heightNum = boxShape.HeightNum,
                    };
                    break;
                case ShapeType.Cylinder:
                    if (!(shape is CylinderShape cylinderShape))
                    {
                        goto default;
                    }

                    content = new CylinderShapeContent
                    {
                        height = cylinderShape.Height,
                        radius = cylinderShape.Radius,
                        arcNum = cylinderShape.ArcNum,
                        heightNum = cylinderShape.HeightNum,
                    };
                    break;
                case ShapeType.Cone:
                    if (!(shape is ConeShape coneShape))
                    {
                        goto default;
                    }

                    content = new ConeShapeContent
                    {
                        height = coneShape.Height,
                        radius = coneShape.Radius,
                        arcNum = coneShape.ArcNum,
                        heightNum = coneShape.HeightNum,
                    };
                    break;
                case ShapeType.Frustum:
                    if (!(shape is FrustumShape frustumShape))
                    {
                        goto default;
                    }

                    content = new FrustumShapeContent
                    {
                        height = frustumShape.Height,
                        topRadius = frustumShape.TopRadius,
                        bottomRadius = frustumShape.BottomRadius,
                        arcNum = frustumShape.ArcNum,
                        heightNum = frustumShape.HeightNum,
                    };
                    break;
                case ShapeType.Sphere:
                    if (!(shape is SphereShape sphereShape))
                    {
                        goto default;
                    }

                    content = new SphereShapeContent
                    {
                        radius = sphereShape.Radius,
                        longitude = sphereShape.Longitude,
                        latitude = sphereShape.Latitude,
                    };
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }

            // The common fields are written here once for every shape type. Default throws before
            // this line, so content is always set.
            content.shapeType = shape.ShapeType;
            content.shapePivot = shape.ShapePivot;
            content.posX = shape.Position.x;
            content.posY = shape.Position.y;
            content.posZ = shape.Position.z;
            content.angleX = shape.EulerAngle.x;
            content.angleY = shape.EulerAngle.y;
            content.angleZ = shape.EulerAngle.z;
            content.scaleX = shape.Scale.x;
            content.scaleY = shape.Scale.y;
            content.scaleZ = shape.Scale.z;
            content.mode = shape.Mode;
            content.aisleNum = shape.AisleNum;
            content.isShow = shape.IsShow;
            content.alpha = shape.Alpha;
            content.hideKeyPoint = shape.HideKeyPoint;
            content.isLocked = shape.IsLocked;
            content.shapeTextureContent = TexToContent(shape.ShapeTexture);
            // Points become a new array in the order the shape's list enumerates them, so later
            // changes to that list do not alter the content array.
            content.shapePointContents = shape.ShapePoints.Select(PointToContent).ToArray();
            return content;
        }

        /// <summary>
        /// Converts a special shape to content. CircleRing is the only kind handled, and any other
        /// class throws ArgumentOutOfRangeException naming the argument. Unlike
        /// GenerateShapeContent, this method chooses the kind by class alone and copies no pivot,
        /// mode, texture or point fields.
        /// </summary>
        public static BaseSpecificShapeContent GenerateSpecificShapeContent(BaseSpecificShape specificShape)
        {
            CircleRingShapeContent content;
            if (specificShape is CircleRingShape circleRingShape)
            {
                content = new CircleRingShapeContent
                {
                    height = circleRingShape.Height,
                    innerRadius = circleRingShape.InnerRadius,
                    outerRadius = circleRingShape.OuterRadius,
                    arcNum = circleRingShape.ArcNum,
                };
            }
            else
            {
                throw new System.ArgumentOutOfRangeException(nameof(specificShape));
            }

            // The shared transform and display fields follow the same layout as in
            // GenerateShapeContent.
            content.specificShapeType = specificShape.SpecificShapeType;
            content.posX = specificShape.Position.x;
            content.posY = specificShape.Position.y;
            content.posZ = specificShape.Position.z;
            content.angleX = specificShape.EulerAngle.x;
            content.angleY = specificShape.EulerAngle.y;
            content.angleZ = specificShape.EulerAngle.z;
            content.scaleX = specificShape.Scale.x;
            content.scaleY = specificShape.Scale.y;
            content.scaleZ = specificShape.Scale.z;
            content.isShow = specificShape.IsShow;
            content.alpha = specificShape.Alpha;
            content.isLocked = specificShape.IsLocked;
            return content;
        }

        /// <summary>
        /// Pairs a color command's id with fresh data built from content, chosen by runtime type.
        /// GenerateColorCmd returns null for unknown content, but this method throws and attaches
        /// the content itself to the exception.
        /// </summary>
        public static ColorCmdCopied GenerateColorCmdCopied(string colorCmdID, BaseCmdContent cmdContent)
        {
            BaseCmdData cmdData;
            switch (cmdContent)
            {
                case IntDevCmdContent intDevCmdContent:
                    cmdData = new IntDevCmdData(intDevCmdContent.delayTime, intDevCmdContent.r, intDevCmdContent.g, intDevCmdContent.b);
                    break;
                case RGBGradientContent rgbGradientContent:
                    cmdData = new RGBGradientCmdData(rgbGradientContent.delayTime, rgbGradientContent.r, rgbGradientContent.g, rgbGradientContent.b,
                        rgbGradientContent.flicker, rgbGradientContent.flickerCount);
                    break;
                case HSVGradientContent hsvGradientContent:
                    cmdData = new HSVGradientCmdData(hsvGradientContent.delayTime, hsvGradientContent.h, hsvGradientContent.s, hsvGradientContent.v,
                        hsvGradientContent.flicker, hsvGradientContent.flickerCount);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(cmdContent), cmdContent, null);
            }

            // The tuple holds only the id and the data; no owner, start time or parent command is
            // stored.
            return new ColorCmdCopied
            {
                ColorCmdTuple = (colorCmdID, cmdData)
            };
        }

        /// <summary>
        /// Builds copied Move3D data whose target is startVector3 plus deltaVector3, turned into
        /// integer command coordinates; the content's own target is not read. Example: start (2, 5,
        /// 1) plus delta (0, 0, 3) gives (2, 5, 4) before conversion. The delay and lock flag come
        /// from the content, and the delta is returned in DeltaVector3.
        /// </summary>
        public static OrdinaryCmdCopied GenerateMove3DCmdCopied(string ordinaryCmdID, Vector3 startVector3, Vector3 deltaVector3, Move3DCmdContent move3DCmdContent)
        {
            Vector3Int newTargetVector3Int = (startVector3 + deltaVector3).ToCommandVector3Int();
            BaseCmdData newCmdData = new Move3DCmdData(move3DCmdContent.delayTime, newTargetVector3Int.x, newTargetVector3Int.y, newTargetVector3Int.z,
                move3DCmdContent.isLocked);
            return new OrdinaryCmdCopied
            {
                OrdinaryCmdTuple = (ordinaryCmdID, newCmdData),
                DeltaVector3 = deltaVector3
            };
        }

        /// <summary>
        /// The Around copy keeps only the horizontal position of the shifted point: x goes to
        /// PointX and z goes to PointY, each converted on its own with ToCommandVector, and the
        /// height is dropped. Example: shifted point (4, 10, -2) gives PointX from 4 and PointY
        /// from -2.
        /// </summary>
        public static OrdinaryCmdCopied GenerateAroundCmdCopied(string ordinaryCmdID, Vector3 startVector3, Vector3 deltaVector3, AroundCmdContent aroundCmdContent)
        {
            Vector3 newTargetVector3 = startVector3 + deltaVector3;
            int pointX = newTargetVector3.x.ToCommandVector();
            int pointY = newTargetVector3.z.ToCommandVector();
            BaseCmdData newCmdData = new AroundCmdData(pointX, pointY, aroundCmdContent.halfAroundTime, aroundCmdContent.halfAroundNum, aroundCmdContent.isClockwise,
                aroundCmdContent.isLocked);
            return new OrdinaryCmdCopied
            {
                OrdinaryCmdTuple = (ordinaryCmdID, newCmdData),
                DeltaVector3 = deltaVector3
            };
        }

        /// <summary>
        /// The shifted point maps x to PointX, z to PointY and y to TargetHeight, so both the orbit
        /// point and the height move with the delta; the content's own point and height are not
        /// read.
        /// </summary>
        public static OrdinaryCmdCopied GenerateAroundHCmdCopied(string ordinaryCmdID, Vector3 startVector3, Vector3 deltaVector3, AroundHCmdContent aroundHCmdContent)
        {
            Vector3Int newTargetVector3Int = (startVector3 + deltaVector3).ToCommandVector3Int();
            int pointX = newTargetVector3Int.x;
            int pointY = newTargetVector3Int.y;
            int targetHeight = newTargetVector3Int.z;
            BaseCmdData newCmdData = new AroundHCmdData(aroundHCmdContent.delayTime, pointX, pointY, targetHeight, aroundHCmdContent.isClockwise,
                aroundHCmdContent.isLocked);
            return new OrdinaryCmdCopied
            {
                OrdinaryCmdTuple = (ordinaryCmdID, newCmdData),
                DeltaVector3 = deltaVector3
            };
        }

        /// <summary>
        /// Uses the same mapping as the AroundH copy and adds the content's degree, direction,
        /// delay and lock flag.
        /// </summary>
        public static OrdinaryCmdCopied GenerateAroundDCmdCopied(string ordinaryCmdID, Vector3 startVector3, Vector3 deltaVector3, AroundDCmdContent aroundDCmdContent)
        {
            Vector3Int newTargetVector3Int = (startVector3 + deltaVector3).ToCommandVector3Int();
            int pointX = newTargetVector3Int.x;
            int pointY = newTargetVector3Int.y;
            int targetHeight = newTargetVector3Int.z;
            BaseCmdData newCmdData = new AroundDCmdData(aroundDCmdContent.delayTime, pointX, pointY, targetHeight, aroundDCmdContent.isClockwise, aroundDCmdContent.degree,
                aroundDCmdContent.isLocked);
            return new OrdinaryCmdCopied
            {
                OrdinaryCmdTuple = (ordinaryCmdID, newCmdData),
                DeltaVector3 = deltaVector3
            };
        }

        /// <summary>
        /// Unlike the other copy methods, this one takes no delta. The content's target is read as
        /// an offset from the start, and that offset is returned as DeltaVector3. Every point in
        /// the content is shifted by the start, so the copied curve keeps its shape and begins at
        /// startVector3.
        /// </summary>
        public static OrdinaryCmdCopied GenerateBezierCurveCmdCopied(string ordinaryCmdID, Vector3 startVector3, BezierCurveCmdContent bezierCurveCmdContent)
        {
            // delta vector3
            int targetX = bezierCurveCmdContent.targetX;
            int targetY = bezierCurveCmdContent.targetY;
            int targetZ = bezierCurveCmdContent.targetZ;
            // The integer target is turned back into a Unity vector to report how far the copy
            // moves from its start.
            Vector3 deltaVector3 = new Vector3Int(targetX, targetY, targetZ).ToUnityVector3();

            // new BezierCurveCmdData
            int delayTime = bezierCurveCmdContent.delayTime;
            // The start is turned into command integers first, so all the sums below are integer
            // additions. Example: a start that converts to (10, 0, 20) with a content target of
            // (5, 3, -5) gives an absolute target of (15, 3, 15).
            Vector3Int startVector3Int = startVector3.ToCommandVector3Int();
            targetX = startVector3Int.x + bezierCurveCmdContent.targetX;
            targetY = startVector3Int.y + bezierCurveCmdContent.targetY;
            targetZ = startVector3Int.z + bezierCurveCmdContent.targetZ;
            BezierCurveType bezierCurveType = bezierCurveCmdContent.bezierCurveType;
            // The quadratic point and both cubic handles are shifted whatever the curve type is.
            int bezier3Point1X = startVector3Int.x + bezierCurveCmdContent.bezier3Point1X;
            int bezier3Point1Y = startVector3Int.y + bezierCurveCmdContent.bezier3Point1Y;
            int bezier3Point1Z = startVector3Int.z + bezierCurveCmdContent.bezier3Point1Z;

            int bezier4Point1X = startVector3Int.x + bezierCurveCmdContent.bezier4Point1X;
            int bezier4Point1Y = startVector3Int.y + bezierCurveCmdContent.bezier4Point1Y;
            int bezier4Point1Z = startVector3Int.z + bezierCurveCmdContent.bezier4Point1Z;
            int bezier4Point2X = startVector3Int.x + bezierCurveCmdContent.bezier4Point2X;
            int bezier4Point2Y = startVector3Int.y + bezierCurveCmdContent.bezier4Point2Y;
            int bezier4Point2Z = startVector3Int.z + bezierCurveCmdContent.bezier4Point2Z;

            // The copy is always unlocked: false is passed in place of the content's isLocked,
            // unlike in every other copy method.
            BaseCmdData newCmdData = new BezierCurveCmdData(delayTime, startVector3Int.x, startVector3Int.y, startVector3Int.z, targetX, targetY, targetZ, bezierCurveType,
                bezier3Point1X, bezier3Point1Y, bezier3Point1Z,
                bezier4Point1X, bezier4Point1Y, bezier4Point1Z, bezier4Point2X, bezier4Point2Y, bezier4Point2Z,
                bezierCurveCmdContent.isSymmetry, false);
            return new OrdinaryCmdCopied
            {
                OrdinaryCmdTuple = (ordinaryCmdID, newCmdData),
                DeltaVector3 = deltaVector3
            };
        }

        /// <summary>
        /// The circle center becomes the shifted point on all three axes; half-circle time, count,
        /// plane angle, direction and lock come from the content.
        /// </summary>
        public static OrdinaryCmdCopied GenerateCircleCmdCopied(string ordinaryCmdID, Vector3 startVector3, Vector3 deltaVector3, CircleCmdContent circleCmdContent)
        {
            Vector3Int newCenterVector3Int = (startVector3 + deltaVector3).ToCommandVector3Int();
            BaseCmdData newCmdData = new CircleCmdData(newCenterVector3Int.x, newCenterVector3Int.y, newCenterVector3Int.z, circleCmdContent.halfCircleTime,
                circleCmdContent.halfCircleNum, circleCmdContent.planeAngle, circleCmdContent.isClockwise, circleCmdContent.isLocked);
            return new OrdinaryCmdCopied
            {
                OrdinaryCmdTuple = (ordinaryCmdID, newCmdData),
                DeltaVector3 = deltaVector3
            };
        }

        /// <summary>
        /// Moves a command's data to follow preOrdinaryCmd by setting its target, orbit point or
        /// center from the previous command's end plus deltaVector3. The new integer coordinates
        /// are written into the matched data object. Cal, take-off and land data carry no position
        /// and are left unchanged. Any other data class throws.
        /// </summary>
        public static void AppendDeltaVector3(OrdinaryCmd preOrdinaryCmd, Vector3 deltaVector3, ref BaseCmdData cmdData)
        {
            // Computed once for all cases, even those that do not use it. Example: a previous end
            // of (3, 8, 1) with delta (1, 0, 0) gives (4, 8, 1) before conversion.
            Vector3Int newTargetVector3Int = (preOrdinaryCmd.EndVector3 + deltaVector3).ToCommandVector3Int();

            switch (cmdData)
            {
                // These data types hold no coordinates, so the shift has nothing to change.
                case CalCmdData _:
                case TakeOffCmdData _:
                case LandCmdData _:
                    break;
                case Move3DCmdData move3DCmdData:
                    move3DCmdData.TargetX = newTargetVector3Int.x;
                    move3DCmdData.TargetY = newTargetVector3Int.y;
                    move3DCmdData.TargetZ = newTargetVector3Int.z;
                    break;
                case AroundCmdData aroundCmdData:
                    aroundCmdData.PointX = newTargetVector3Int.x;
                    aroundCmdData.PointY = newTargetVector3Int.y;
                    break;
                case AroundHCmdData aroundHCmdData:
                    aroundHCmdData.PointX = newTargetVector3Int.x;
                    aroundHCmdData.PointY = newTargetVector3Int.y;
                    aroundHCmdData.TargetHeight = newTargetVector3Int.z;
                    break;
                case AroundDCmdData aroundDCmdData:
                    aroundDCmdData.PointX = newTargetVector3Int.x;
                    aroundDCmdData.PointY = newTargetVector3Int.y;
                    aroundDCmdData.TargetHeight = newTargetVector3Int.z;
                    break;
                // Each control point keeps its offset from the target: old point minus old target
                // plus new target. Example: Bezier3Point1X 50 with TargetX 100 and a new x of 130
                // becomes 80. These lines must run before TargetX, Y and Z are overwritten below,
                // because they read the old target.
                case BezierCurveCmdData bezierCurveCmdData:
                    bezierCurveCmdData.Bezier3Point1X = bezierCurveCmdData.Bezier3Point1X - bezierCurveCmdData.TargetX + newTargetVector3Int.x;
                    bezierCurveCmdData.Bezier3Point1Y = bezierCurveCmdData.Bezier3Point1Y - bezierCurveCmdData.TargetY + newTargetVector3Int.y;
                    bezierCurveCmdData.Bezier3Point1Z = bezierCurveCmdData.Bezier3Point1Z - bezierCurveCmdData.TargetZ + newTargetVector3Int.z;
                    bezierCurveCmdData.Bezier4Point1X = bezierCurveCmdData.Bezier4Point1X - bezierCurveCmdData.TargetX + newTargetVector3Int.x;
                    bezierCurveCmdData.Bezier4Point1Y = bezierCurveCmdData.Bezier4Point1Y - bezierCurveCmdData.TargetY + newTargetVector3Int.y;
                    bezierCurveCmdData.Bezier4Point1Z = bezierCurveCmdData.Bezier4Point1Z - bezierCurveCmdData.TargetZ + newTargetVector3Int.z;
                    bezierCurveCmdData.Bezier4Point2X = bezierCurveCmdData.Bezier4Point2X - bezierCurveCmdData.TargetX + newTargetVector3Int.x;
                    bezierCurveCmdData.Bezier4Point2Y = bezierCurveCmdData.Bezier4Point2Y - bezierCurveCmdData.TargetY + newTargetVector3Int.y;
                    bezierCurveCmdData.Bezier4Point2Z = bezierCurveCmdData.Bezier4Point2Z - bezierCurveCmdData.TargetZ + newTargetVector3Int.z;
                    bezierCurveCmdData.TargetX = newTargetVector3Int.x;
                    bezierCurveCmdData.TargetY = newTargetVector3Int.y;
                    bezierCurveCmdData.TargetZ = newTargetVector3Int.z;
                    // The start is set to the previous command's end without the delta, so only
                    // the target and the control points carry the shift.
                    Vector3Int startVector3Int = preOrdinaryCmd.EndVector3.ToCommandVector3Int();
                    bezierCurveCmdData.StartX = startVector3Int.x;
                    bezierCurveCmdData.StartY = startVector3Int.y;
                    bezierCurveCmdData.StartZ = startVector3Int.z;
                    break;
                // The circle center moves to the shifted point on all three axes.
                case CircleCmdData circleCmdData:
                    circleCmdData.CenterX = newTargetVector3Int.x;
                    circleCmdData.CenterY = newTargetVector3Int.y;
                    circleCmdData.CenterZ = newTargetVector3Int.z;
                    break;
                // Reached for color data, for any other unlisted class, and for null, since no
                // type pattern matches null.
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(cmdData));
            }
        }
    }
}
