/*
 * Helpers that work on drone commands. Colour commands come in three kinds: IntDev, RGB gradient
 * and HSV gradient. The helpers switch on that kind to read an end colour or a parent command, or
 * to build the matching command object from its data. Other helpers convert between Unity colours
 * and integer HSV and blend two colours, and one rebuilds a copied flight command for another
 * drone.
 */
using SolraDor.Design;
using System;
using System.Linq;
using UnityEngine;

namespace SolraDor
{
    public static class CommandUtility
    {
        /// <summary>
        /// 获取结束的颜色
        /// </summary>
        public static Color GetEndColor(this BaseCmd colorCmd, int startTime)
        {
            // IntDev commands store a fixed end colour, while both gradient kinds compute it from
            // startTime. Any other command throws, so test unknown commands with IsColorCmd first.
            switch (colorCmd)
            {
                case IntDevCmd intDevCmd:
                    return intDevCmd.EndColor32;

                case RGBGradientCmd rgbGradientCmd:
                    return rgbGradientCmd.GetEndColor32(startTime);

                case HSVGradientCmd hsvGradientCmd:
                    return hsvGradientCmd.GetEndColor(startTime);

                default:
                    throw new ArgumentOutOfRangeException(nameof(colorCmd), colorCmd, null);
            }
        }

        /// <summary>
        /// Uses the same three-way dispatch as GetEndColor and returns the flight command that owns
        /// the colour command. Non-colour commands throw.
        /// </summary>
        public static OrdinaryCmd GetParentCmd(this BaseCmd colorCmd)
        {
            switch (colorCmd)
            {
                case IntDevCmd intDevCmd:
                    return intDevCmd.ParentCmd;

                case RGBGradientCmd rgbGradientCmd:
                    return rgbGradientCmd.ParentCmd;

                case HSVGradientCmd hsvGradientCmd:
                    return hsvGradientCmd.ParentCmd;

                default:
                    throw new ArgumentOutOfRangeException(nameof(colorCmd), colorCmd, null);
            }
        }

        /// <summary>
        /// Unlike the other helpers, this checks the data's CmdType rather than the runtime class,
        /// and it never throws.
        /// </summary>
        public static bool IsColorCmd(this BaseCmd cmd)
        {
            switch (cmd.CmdData.CmdType)
            {
                case CmdType.IntDev:
                case CmdType.RGBGradient:
                case CmdType.HSVGradient:
                    return true;
                default:
                    return false;
            }
        }

        public static Color HSVToRGB(int hue, int saturation, int value)
        {
            // Scales integer HSV into Unity's 0–1 inputs, so hue 180, saturation 50 and value 100
            // become 0.5, 0.5 and 1. Passing false keeps the output in the non-HDR range.
            float hf = hue / 360f;
            float sf = saturation / 100f;
            float vf = value / 100f;
            return Color.HSVToRGB(hf, sf, vf, false);
        }

        public static Color HSVToRGB((int hue, int saturation, int value) hsv)
        {
            return HSVToRGB(hsv.hue, hsv.saturation, hsv.value);
        }

        public static (int hue, int saturation, int value) RGBToHSV(Color color)
        {
            Color.RGBToHSV(color, out float hue, out float saturation, out float value);
            // Unity's 0–1 results are scaled, rounded and clamped, so a hue of 0.5 becomes 180 and
            // a saturation of 0.333 becomes 33.
            var h = Mathf.Clamp(Mathf.RoundToInt(hue * 360), 0, 360);
            var s = Mathf.Clamp(Mathf.RoundToInt(saturation * 100), 0, 100);
            var v = Mathf.Clamp(Mathf.RoundToInt(value * 100), 0, 100);
            return (h, s, v);
        }

        public static BaseCmd NewColorCmd(int ownerDroneID, string cmdID, int startTime, BaseCmdData cmdData, OrdinaryCmd parentCmd)
        {
            // The command class follows the runtime type of cmdData, and data of any other type
            // throws.
            switch (cmdData)
            {
                case IntDevCmdData intDevCmdData:
                    return new IntDevCmd(ownerDroneID, cmdID, startTime, intDevCmdData, parentCmd);

                case RGBGradientCmdData rgbGradientCmdData:
                    return new RGBGradientCmd(ownerDroneID, cmdID, startTime, rgbGradientCmdData, parentCmd);

                case HSVGradientCmdData hsvGradientCmdData:
                    return new HSVGradientCmd(ownerDroneID, cmdID, startTime, hsvGradientCmdData, parentCmd);

                default:
                    throw new ArgumentOutOfRangeException(nameof(cmdData), cmdData, null);
            }
        }

        /// <summary>
        /// Prefers colorCmdContents even when it is empty, then falls back to intDevCmdContents
        /// with each element cast to the base type. When neither is set it returns an empty array,
        /// never null.
        /// </summary>
        public static BaseCmdContent[] GetColorCmdContents(this BaseCmdContent cmdContent)
        {
            if (cmdContent.colorCmdContents != null)
            {
                return cmdContent.colorCmdContents;
            }
            if (cmdContent.intDevCmdContents != null)
            {
                return cmdContent.intDevCmdContents.Select(intDevCmdContent => (BaseCmdContent)intDevCmdContent).ToArray();
            }
            return Array.Empty<BaseCmdContent>();
        }

        public static Color GetColor(Color startColor, Color endColor, float factor)
        {
            // Blends each channel linearly and does not clamp factor, so red 0.2 to 0.6 at factor
            // 0.5 gives 0.4. The three-argument constructor sets alpha to 1.
            var r = (endColor.r - startColor.r) * factor + startColor.r;
            var g = (endColor.g - startColor.g) * factor + startColor.g;
            var b = (endColor.b - startColor.b) * factor + startColor.b;
            return new Color(r, g, b);
        }

        public static Color GetColor((int hue, int saturation, int value) startHSV, (int hue, int saturation, int value) endHSV, float factor)
        {
            // Each HSV part is interpolated as a plain number and rounded before conversion. For
            // example, hue 100 to 200 at factor 0.25 gives 125, and saturation 40 to 80 gives 50.
            var hue = Mathf.RoundToInt((endHSV.hue - startHSV.hue) * factor + startHSV.hue);
            var saturation = Mathf.RoundToInt((endHSV.saturation - startHSV.saturation) * factor + startHSV.saturation);
            var value = Mathf.RoundToInt((endHSV.value - startHSV.value) * factor + startHSV.value);
            return HSVToRGB(hue, saturation, value);
        }
    }

    public static class CopiedUtility
    {
        public static OrdinaryCmd GenerateOrdinaryCmd(int newDroneID, int startTime, Vector3 startVector3, OrdinaryCmdCopied ordinaryCmdCopied)
        {
            (string cmdID, BaseCmdData cmdData) = ordinaryCmdCopied.OrdinaryCmdTuple;
            // Keeps the copied ID and data but gives them newDroneID, the new start time and the
            // new start position. A CmdType not listed here throws.
            return cmdData.CmdType switch
            {
                CmdType.Cal => new CalCmd(newDroneID, cmdID, startTime, startVector3, cmdData),
                CmdType.TakeOff => new TakeoffCmd(newDroneID, cmdID, startTime, startVector3, cmdData),
                CmdType.Land => new LandCmd(newDroneID, cmdID, startTime, startVector3, cmdData),
                CmdType.Move3D => new Move3DCmd(newDroneID, cmdID, startTime, startVector3, cmdData),
                CmdType.Around => new AroundCmd(newDroneID, cmdID, startTime, startVector3, cmdData),
                CmdType.AroundH => new AroundHCmd(newDroneID, cmdID, startTime, startVector3, cmdData),
                CmdType.AroundD => new AroundDCmd(newDroneID, cmdID, startTime, startVector3, cmdData),
                CmdType.BezierCurve => new BezierCurveCmd(newDroneID, cmdID, startTime, startVector3, cmdData),
                CmdType.Circle => new CircleCmd(newDroneID, cmdID, startTime, startVector3, cmdData),
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}
