/*
 * Turns a show plan into per-drone command tables and builds default commands.
 * ConvertToCommandData walks the drones in itemNumber order and replays each drone's command list
 * against a running clock in tenths of a second and a simulated position. For each step,
 * ApplyToCommandData appends the motion code, an 18-byte payload from ToByte18Data and the step's
 * end time, plus any attached colour commands. GetEndVector3 then advances the position, so circle
 * commands, which are split into Bezier segments starting at the current point, begin in the right
 * place. ToByte2 packs every 16-bit field low byte first. The GetDefault methods read durations
 * from GameEntry.ConstantComponent and scale them by ten.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolraDor.Design;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public static class DataUtility
    {
        #region

        /// <summary>
        /// 生成具有默认值的无人机数据项
        /// </summary>
        /// <param name="droneNumber">编号</param>
        /// <param name="originalPos">初始位置</param>
        /// <returns></returns>
        public static ItemContent GenerateItemContent(int droneNumber, Vector3 originalPos)
        {
            // Builds a drone entry at the given position with the minimal calibrate, take off,
            // land sequence. The y coordinate is stored, but ConvertToCommandData uses only x and
            // z for the start and simulates from height 0.
            var itemContent = new ItemContent
            {
                itemNumber = droneNumber,
                x = originalPos.x,
                y = originalPos.y,
                z = originalPos.z
            };
            var calCmd = GetDefaultCalCmdContent();
            var takeOffCmd = GetDefaultTakeOffCmdContent();
            var landCmd = GetDefaultLandCmdContent();
            itemContent.cmdContents = new BaseCmdContent[]
            {
                calCmd,
                takeOffCmd,
                landCmd
            };
            return itemContent;
        }

        #endregion

        #region

        /// <summary>
        /// 获取默认校准指令内容
        /// </summary>
        /// <returns></returns>
        public static CalCmdContent GetDefaultCalCmdContent() => new CalCmdContent
        {
            delayTime = Mathf.RoundToInt(GameEntry.ConstantComponent.CalTime * 10),
            cmdType = CmdType.Cal,
            colorCmdContents = new BaseCmdContent[]
            {
                new IntDevCmdContent
                {
                    // Delay 0 puts this colour at the calibration's start time. When it ends up as
                    // the second colour entry at time 0, ConvertToCommandData moves it to 1.
                    delayTime = 0,
                    cmdType = CmdType.IntDev,
                    r = 127,
                    g = 255,
                    b = 121
                }
            }
        };

        /// <summary>
        /// 获取默认起飞指令内容
        /// </summary>
        /// <returns></returns>
        public static TakeOffCmdContent GetDefaultTakeOffCmdContent()
        {
            ConstantComponent constantComponent = GameEntry.ConstantComponent;
            // Durations from ConstantComponent are multiplied by ten and rounded, giving tenths of
            // a second, the unit of delayTime and of the clock in ConvertToCommandData; for
            // example 2.5 becomes 25.
            var takeOffTime = Mathf.RoundToInt(constantComponent.TakeOffTime * 10);
            return new TakeOffCmdContent
            {
                delayTime = takeOffTime,
                cmdType = CmdType.TakeOff,
                targetHeight = constantComponent.TakeOffTargetHeight
            };
        }

        /// <summary>
        /// 获取默认降落指令内容
        /// </summary>
        /// <returns></returns>
        public static LandCmdContent GetDefaultLandCmdContent() => new LandCmdContent
        {
            delayTime = Mathf.RoundToInt(GameEntry.ConstantComponent.LandTime * 10),
            cmdType = CmdType.Land,
            colorCmdContents = new BaseCmdContent[]
            {
                new IntDevCmdContent
                {
                    // Delay 1 puts the land colour one tenth of a second after landing begins,
                    // because the land step itself does not advance the clock.
                    delayTime = 1,
                    cmdType = CmdType.IntDev,
                    r = 0,
                    g = 0,
                    b = 0
                }
            }
        };

        /// <summary>
        /// 获取默认移动指令内容
        /// </summary>
        /// <returns></returns>
        public static Move3DCmdContent GetDefaultMove3DCmdContent()
        {
            var moveTime = Mathf.RoundToInt(GameEntry.ConstantComponent.MoveTime * 10);
            return new Move3DCmdContent
            {
                delayTime = moveTime,
                cmdType = CmdType.Move3D
            };
        }

        /// <summary>
        /// 获取默认绕圈指令内容
        /// </summary>
        /// <returns></returns>
        public static AroundCmdContent GetDefaultAroundCmdContent()
        {
            // The whole default delay is one half orbit. With halfAroundNum 1, ToByte18Data sends
            // delayTime / 1 as the per-half time and GetEndVector3 puts the drone opposite its
            // start.
            var halfAroundTime = Mathf.RoundToInt(GameEntry.ConstantComponent.HalfAroundTime * 10);
            return new AroundCmdContent
            {
                delayTime = halfAroundTime,
                cmdType = CmdType.Around,
                halfAroundTime = halfAroundTime,
                halfAroundNum = 1,
                isClockwise = true
            };
        }

        /// <summary>
        /// 获取默认绕圈H指令内容
        /// </summary>
        /// <returns></returns>
        public static AroundHCmdContent GetDefaultAroundHCmdContent()
        {
            // Unlike the plain orbit, no half count is set, and ToByte18Data sends delayTime
            // itself as the orbit time.
            var aroundTime = Mathf.RoundToInt(GameEntry.ConstantComponent.AroundHTime * 10);
            return new AroundHCmdContent
            {
                delayTime = aroundTime,
                cmdType = CmdType.AroundH,
                isClockwise = true
            };
        }

        /// <summary>
        /// 获取默认绕圈D指令内容
        /// </summary>
        /// <returns></returns>
        public static AroundDCmdContent GetDefaultAroundDCmdContent()
        {
            var aroundTime = Mathf.RoundToInt(GameEntry.ConstantComponent.AroundDTime * 10);
            // GetEndVector3 rotates by this angle about the vertical axis and negates it for
            // counter-clockwise.
            var degree = GameEntry.ConstantComponent.DefaultDegree;
            return new AroundDCmdContent
            {
                delayTime = aroundTime,
                cmdType = CmdType.AroundD,
                degree = degree,
                isClockwise = true
            };
        }

        /// <summary>
        /// 获取默认贝塞尔曲线指令内容
        /// </summary>
        /// <returns></returns>
        public static BezierCurveCmdContent GetDefaultBezierCurveCmdContent()
        {
            var delayTime = Mathf.RoundToInt(GameEntry.ConstantComponent.BezierCurveTime * 10);
            // The default curve is a quadratic Bezier from the origin through (50, 50, 0) to (0,
            // 100, 0) in command units. UpgradeToCubicBezier supplies the two cubic control
            // points. ApplyBezierCurveData packs only those cubic points plus the target; the
            // bezier3 fields stay on the content.
            var startVector3Int = Vector3Int.zero;
            var controlPoint1 = new Vector3Int(50, 50, 0);
            var endPoint = new Vector3Int(0, 100, 0);
            var (v31, v32) = BezierUtility.UpgradeToCubicBezier(startVector3Int, controlPoint1, endPoint);
            return new BezierCurveCmdContent
            {
                delayTime = delayTime,
                cmdType = CmdType.BezierCurve,
                targetX = endPoint.x,
                targetY = endPoint.y,
                targetZ = endPoint.z,
                bezierCurveType = BezierCurveType.Bezier3,
                bezier3Point1X = controlPoint1.x,
                bezier3Point1Y = controlPoint1.y,
                bezier3Point1Z = controlPoint1.z,
                bezier4Point1X = v31.x,
                bezier4Point1Y = v31.y,
                bezier4Point1Z = v31.z,
                bezier4Point2X = v32.x,
                bezier4Point2Y = v32.y,
                bezier4Point2Z = v32.z,
                isSymmetry = false
            };
        }

        /// <summary>
        /// 获取默认画圆指令内容
        /// </summary>
        /// <returns></returns>
        public static CircleCmdContent GetDefaultCircleCmdContent()
        {
            // Keeps a single half circle, so delay and half time are equal and CalCircleCmdContent
            // ends the drone opposite its start, reflected through the centre.
            var halfCircleTime = Mathf.RoundToInt(GameEntry.ConstantComponent.BezierCurveTime * 2 * 10);
            return new CircleCmdContent
            {
                delayTime = halfCircleTime,
                cmdType = CmdType.Circle,
                halfCircleTime = halfCircleTime,
                halfCircleNum = 1,
                isClockwise = true
            };
        }

        /// <summary>
        /// 获取默认颜色指令内容
        /// </summary>
        /// <param name="cmdType"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static BaseCmdContent GetDefaultColorCmdContent(CmdType cmdType) => cmdType switch
        {
            CmdType.RGBGradient => GetDefaultRGBGradientContent(),
            CmdType.HSVGradient => GetDefaultHSVGradientContent(),
            CmdType.IntDev => GetDefaultIntDevCmdContent(),
            _ => throw new ArgumentOutOfRangeException(nameof(cmdType), cmdType, null)
        };

        /// <summary>
        /// 获取默认直接设置指令
        /// </summary>
        /// <returns></returns>
        public static IntDevCmdContent GetDefaultIntDevCmdContent()
        {
            ConstantComponent constantComponent = GameEntry.ConstantComponent;
            var delayTime = Mathf.RoundToInt(constantComponent.IntDevTime * 10);
            var color32 = (Color32)constantComponent.IntDevColor;
            return new IntDevCmdContent
            {
                delayTime = delayTime,
                cmdType = CmdType.IntDev,
                r = color32.r,
                g = color32.g,
                b = color32.b
            };
        }

        /// <summary>
        /// 获取默认渐变色指令
        /// </summary>
        /// <returns></returns>
        public static RGBGradientContent GetDefaultRGBGradientContent()
        {
            ConstantComponent constantComponent = GameEntry.ConstantComponent;
            var delayTime = Mathf.RoundToInt(constantComponent.ColorGradientTime * 10);
            var color32 = (Color32)constantComponent.RGBGradient;
            return new RGBGradientContent
            {
                delayTime = delayTime,
                cmdType = CmdType.RGBGradient,
                r = color32.r,
                g = color32.g,
                b = color32.b,
                flicker = false,
                flickerCount = 3
            };
        }

        /// <summary>
        /// 获取默认HSV指令内容 
        /// </summary>
        /// <returns></returns>
        public static HSVGradientContent GetDefaultHSVGradientContent()
        {
            ConstantComponent constantComponent = GameEntry.ConstantComponent;
            var delayTime = Mathf.RoundToInt(constantComponent.ColorGradientTime * 10);
            // The three values pass straight through. GetColorData later packs h as two bytes and
            // casts s and v to single bytes.
            var (h, s, v) = constantComponent.HSVGradient;
            return new HSVGradientContent
            {
                delayTime = delayTime,
                cmdType = CmdType.HSVGradient,
                h = h,
                s = s,
                v = v,
                flicker = false,
                flickerCount = 2
            };
        }

        /// <summary>
        /// Builds six parallel arrays indexed by drone in ascending itemNumber order, not input
        /// order: start x/z, motion codes, 18-byte payloads, motion end times, colour payloads and
        /// colour start times. Motion and colour timelines are separate lists but share the
        /// per-drone clock in tenths of a second. A drone with an empty command list throws, since
        /// CheckCalCmd reads the first entry.
        /// </summary>
        public static CommandData ConvertToCommandData(CaseContent caseContent)
        {
            // Sorting copies into a new array, so caseContent.itemContents keeps its order.
            // Duplicate itemNumbers keep their relative order because OrderBy is stable.
            var itemContents = caseContent.itemContents.OrderBy(p => p.itemNumber).ToArray();
            var commandData = new CommandData();
            var startData = new List<int[]>();
            var cmdSeqData = new List<byte[]>();
            var dataSeqData = new List<byte[][]>();
            var timeSeqData = new List<int[]>();
            var colorData = new List<byte[][]>();
            var colorTimeData = new List<int[]>();

            var itemCount = itemContents.Length;
            for (var i = 0; i < itemCount; i++) //每条无人机命令
            {
                ItemContent itemContent = itemContents[i];
                // Only x and z become start coordinates; ToCommandVector gives the int form stored
                // in starts.
                var startX = itemContent.x.ToCommandVector();
                var startZ = itemContent.z.ToCommandVector();
                startData.Add(new[] { startX, startZ });
                var curTime = 0; //当前时间，单位0.1秒
                // Height starts at 0 whatever itemContent.y holds; take-off raises it through
                // GetEndVector3.
                var currentPos = new Vector3(itemContent.x, 0, itemContent.z); //模拟无人机位置
                var cmdSequence = new List<byte>();
                var dataSequence = new List<byte[]>();
                var timeSequence = new List<int>();
                #region

                //检查校准命令
                CheckCalCmd(ref itemContent);
                // Read after CheckCalCmd so that any inserted zero-delay calibration is included.
                var cmdContents = itemContent.cmdContents;
                var cmdCount = cmdContents.Length;
                var tempColorList = new List<byte[]>();
                //主板初始颜色默认是0，0，0，所以插入命令开始时默认颜色时间为0.
                var inDevCmdContent = new IntDevCmdContent
                {
                    delayTime = 0,
                    cmdType = CmdType.IntDev,
                    r = 0,
                    g = 0,
                    b = 0
                };
                tempColorList.Add(Convert(inDevCmdContent));
                var colorTimeSeq = new List<int>
                {
                    curTime
                };
                // tempColorTimeSeq is the same list object as colorTimeSeq, so every append made
                // by ApplyToCommandData shows up in both.
                var tempColorTimeSeq = colorTimeSeq;
                #endregion

                for (var j = 0; j < cmdCount; j++) //每条指令
                {
                    BaseCmdContent cmdContent = cmdContents[j];
                    // Colour commands and the motion step are stamped from the clock value before
                    // this command. ApplyToCommandData then advances curTime by the command's
                    // duration.
                    ApplyToCommandData(currentPos, cmdContent, ref cmdSequence, ref dataSequence, ref timeSequence, ref tempColorList, ref tempColorTimeSeq, ref curTime);
                    // The end position is computed after the step is emitted, because circle
                    // segments are built from the current position, and the result becomes the
                    // start of the next command.
                    currentPos = GetEndVector3(currentPos, cmdContent);
                }
                //格式：第1条无人机指令，第2条无人机指令..
                cmdSeqData.Add(cmdSequence.ToArray());
                dataSeqData.Add(dataSequence.ToArray());
                timeSeqData.Add(timeSequence.ToArray());
                //格式：第1条无人机指令，第2条无人机指令..
                //一条无人机指令：颜色1，颜色2..
                colorData.Add(tempColorList.ToArray());
                // Example: the initial black at 0 followed by a colour delayed 0 from a start at 0
                // gives [0, 0, ...], which becomes [0, 1, ...]. Only the second entry is adjusted.
                if (tempColorTimeSeq.Count >= 2 && tempColorTimeSeq[1] == 0)
                {
                    //防止指令没人移动且先执行颜色导致的主板不发送问题
                    tempColorTimeSeq[1] = tempColorTimeSeq[1] + 1;
                }

                //格式：第1条无人机指令，第2条无人机指令..
                //一条无人机指令：颜色时间1，颜色时间2..
                colorTimeData.Add(tempColorTimeSeq.ToArray());
            }

            commandData.starts = startData.ToArray();
            commandData.cmdSequence = cmdSeqData.ToArray();
            commandData.dataSequence = dataSeqData.ToArray();
            commandData.timeSequence = timeSeqData.ToArray();
            commandData.color = colorData.ToArray();
            commandData.colorTime = colorTimeData.ToArray();
            return commandData;
        }

        /// <summary>
        /// Emits one command into the per-drone sequences. Attached colour commands are recorded
        /// first, each at the command's start time plus its own delay; a colour with delay 5 on a
        /// command starting at 40 is listed at 45. Circles expand into several 0x0F Bezier entries.
        /// Every other type becomes one entry whose code byte is its CmdType value. Each motion
        /// entry's time is the clock after that entry finishes.
        /// </summary>
        private static void ApplyToCommandData(Vector3 startVector3, BaseCmdContent cmdContent,
            ref List<byte> cmdSeq, ref List<byte[]> dataSeq, ref List<int> timeSeq,
            ref List<byte[]> tempColorList, ref List<int> tempColorTimeList, ref int curTime)
        {
            var cmdType = cmdContent.cmdType;
            var colorCmdContents = CommandUtility.GetColorCmdContents(cmdContent);
            var count = colorCmdContents.Length;
            for (var i = 0; i < count; i++)
            {
                var colorCmdContent = colorCmdContents[i]; //颜色命令
                // Convert yields 3 bytes for a direct colour and 18 for gradients, so colour
                // entries vary in length.
                tempColorList.Add(Convert(colorCmdContent));
                tempColorTimeList.Add(curTime + colorCmdContent.delayTime);
            }

            switch (cmdType)
            {
                case CmdType.Circle:
                {
                    if (cmdContent is CircleCmdContent circleCmdContent)
                    {
                        var centerVector3 = circleCmdContent.centerX.ToUnityVector3(circleCmdContent.centerY,
                            circleCmdContent.centerZ);
                        var planeAngle = circleCmdContent.planeAngle;
                        // Counter-clockwise is expressed by flipping the plane angle before
                        // splitting, since the Bezier segment payloads carry no direction byte.
                        if (!circleCmdContent.isClockwise)
                        {
                            planeAngle = BezierUtility.GetFlipPlaneAngle(planeAngle);
                        }
                        //将circle转换为bezier
                        var poses = BezierUtility.SplitCircle(centerVector3, startVector3, planeAngle)
                            .Select(ToByte18Data).ToArray();
                        var halfCircleTime = circleCmdContent.halfCircleTime; //半圆时间
                        var halfCircleNum = circleCmdContent.halfCircleNum; //半圆次数
                        // Each half circle is split into two segments. For example, halfCircleTime
                        // 25 gives time1 12 and time2 13; the pair always sums to the half time,
                        // so odd values lose nothing.
                        var halfHalfCircleTime1 = halfCircleTime / 2;
                        var halfHalfCircleTime2 = (halfCircleTime + 1) / 2;
                        var time1 = halfHalfCircleTime1;
                        var time2 = halfHalfCircleTime2;
                        // Even-numbered halves use segments 0 and 1, odd ones use 2 and 3, so two
                        // halves trace the full circle. halfCircleNum 3 emits segments 0, 1, 2, 3,
                        // 0, 1 and advances the clock by three half times. The command's delayTime
                        // is not used here, and halfCircleNum 0 emits nothing and leaves the clock
                        // unchanged.
                        for (var j = 0; j < halfCircleNum; j++)
                        {
                            if (j % 2 == 0)
                            {
                                cmdSeq.Add(0x0F);
                                dataSeq.Add(poses[0]);
                                curTime += time1;
                                timeSeq.Add(curTime);
                                cmdSeq.Add(0x0F);
                                dataSeq.Add(poses[1]);
                                curTime += time2;
                                timeSeq.Add(curTime);
                            }
                            else
                            {
                                cmdSeq.Add(0x0F);
                                dataSeq.Add(poses[2]);
                                curTime += time1;
                                timeSeq.Add(curTime);
                                cmdSeq.Add(0x0F);
                                dataSeq.Add(poses[3]);
                                curTime += time2;
                                timeSeq.Add(curTime);
                            }
                        }
                    }
                    else
                    {
                        // Reached when cmdType says Circle but the object is another content
                        // class.
                        throw new Exception("circle cmd content type is not CircleCmdContent");
                    }

                    break;
                }
                default:
                {
                    // The CmdType enum's numeric values are exactly what the controller receives
                    // as codes.
                    cmdSeq.Add((byte)cmdType);
                    dataSeq.Add(ToByte18Data(cmdContent));
                    if (cmdContent.cmdType != CmdType.Land)
                    {
                        //降落没有延时时间，所以没有下一条带颜色的语句了
                        curTime += cmdContent.delayTime;
                    }
                    // For Land, this time equals the step's start time.
                    timeSeq.Add(curTime);
                    break;
                }
            }
        }

        /// <summary>
        /// 检查校准命令，如果第一条是延时不小于100的校准命令，就在其前面插入一条零延时的校准命令
        /// </summary>
        /// <param name="itemContent"></param>
        private static void CheckCalCmd(ref ItemContent itemContent)
        {
            // Indexing [0] throws on an empty command list. Delay 100 is ten seconds in tenths.
            var firstCmd = itemContent.cmdContents[0];
            if (firstCmd is CalCmdContent && firstCmd.delayTime >= 100)
            {
                // The inserted calibration sets no colour commands and adds nothing to the clock,
                // so the original calibration still starts at time 0.
                var calCmdContent = new CalCmdContent
                {
                    delayTime = 0,
                    cmdType = CmdType.Cal
                };
                var list = new List<BaseCmdContent>
                {
                    calCmdContent
                };
                list.AddRange(itemContent.cmdContents);
                // The array is replaced, not edited. Because the parameter is by ref, the caller's
                // itemContent variable sees the new list.
                itemContent.cmdContents = list.ToArray();
            }
        }

        /// <summary>
        /// 转换为对应无人机命令的颜色指令
        /// </summary>
        /// <param name="colorCmdContent"></param>
        /// <returns></returns>
        private static byte[] Convert(BaseCmdContent colorCmdContent) => colorCmdContent switch
        {
            IntDevCmdContent intDevCmdContent => new byte[]
            {
                intDevCmdContent.r,
                intDevCmdContent.g,
                intDevCmdContent.b
            },
            _ =>
                GetColorData(colorCmdContent)
        };

        /// <summary>
        /// Lays out gradient colour payloads in 18 bytes, with the type code in the last byte: 0x10
        /// for RGB and 0x11 for HSV. Bytes after the flicker count stay zero, and any other content
        /// type returns 18 zero bytes.
        /// </summary>
        private static byte[] GetColorData(BaseCmdContent cmdContent)
        {
            var data = new byte[18];
            switch (cmdContent)
            {
                case RGBGradientContent rgbGradientContent:
                {
                    data[0] = rgbGradientContent.r;
                    data[1] = rgbGradientContent.g;
                    data[2] = rgbGradientContent.b;
                    data[3] = rgbGradientContent.flicker ? (byte)1 : (byte)0; //是否闪烁
                    data[4] = (byte)rgbGradientContent.flickerCount; //闪烁次数
                    data[data.Length - 1] = 0x10; //直达码渐变色
                    break;
                }

                case HSVGradientContent hsvGradientContent:
                {
                    // Hue takes two bytes, low first, so s, v and the flicker fields sit one
                    // position later than in the RGB layout.
                    var hData = ToByte2(hsvGradientContent.h);
                    data[0] = hData[0];
                    data[1] = hData[1];
                    data[2] = (byte)hsvGradientContent.s;
                    data[3] = (byte)hsvGradientContent.v;
                    data[4] = hsvGradientContent.flicker ? (byte)1 : (byte)0; //是否闪烁
                    data[5] = (byte)hsvGradientContent.flickerCount; //闪烁次数
                    data[data.Length - 1] = 0x11; //HSV渐变色
                    break;
                }
            }

            return data;
        }

        /// <summary>
        /// 获取RGB渐变数据，cmd = 0x10
        /// </summary>
        /// <param name="rgbGradientData"></param>
        /// <param name="preTime"></param>
        /// <param name="curTime"></param>
        /// <returns></returns>
        public static byte[] GetRGBGradientData(RGBGradientData rgbGradientData, int preTime, int curTime)
        {
            var data = new byte[18];
            // The duration comes first as two bytes in tenths. For example, preTime 20 and curTime
            // 50 give 30, stored as 0x1E, 0x00. Unlike GetColorData, no type code is written.
            var value = ToByte2(curTime - preTime);
            data[0] = value[0];
            data[1] = value[1];
            data[2] = rgbGradientData.r;
            data[3] = rgbGradientData.g;
            data[4] = rgbGradientData.b;
            data[5] = rgbGradientData.flicker ? (byte)1 : (byte)0;
            data[6] = (byte)rgbGradientData.flickerCount;
            return data;
        }

        /// <summary>
        /// Variant carrying both start and end colours: duration, start RGB, end RGB, then the
        /// flicker flag and count, in bytes 0 to 9.
        /// </summary>
        public static byte[] GetRGBGradientData(RGBGradientData rgbGradientData, int preTime, int curTime, byte startR,
            byte startG, byte startB)
        {
            var data = new byte[18];
            var value = ToByte2(curTime - preTime);
            data[0] = value[0];
            data[1] = value[1];
            data[2] = startR;
            data[3] = startG;
            data[4] = startB;
            data[5] = rgbGradientData.r;
            data[6] = rgbGradientData.g;
            data[7] = rgbGradientData.b;
            // When start and end colours are identical, the end red is nudged by one so the two
            // colours differ. Red 0 becomes 1 and any other red drops by one; (0, 80, 80) to (0,
            // 80, 80) sends end red 1.
            if (startR == rgbGradientData.r && startG == rgbGradientData.g && startB == rgbGradientData.b)
            {
                if (rgbGradientData.r > 0)
                {
                    data[5]--;
                }
                else
                {
                    data[5]++;
                }
            }

            data[8] = rgbGradientData.flicker ? (byte)1 : (byte)0;
            data[9] = (byte)rgbGradientData.flickerCount;
            return data;
        }

        /// <summary>
        /// Returns the colour shown at the end of a gradient window. Equal times, or no flicker,
        /// give the target colour. With flicker, the window in seconds is divided by flickerCount,
        /// with a floor of 0.1 s per step, and the number of whole steps decides: odd shows the
        /// colour, even shows black. Example: count 4 over 0 to 40 gives 4.0 s, 1.0 s per step and
        /// 4 steps, so black; count 3 over 0 to 30 gives 3 steps and the colour.
        /// </summary>
        public static (byte r, byte g, byte b) GetRGBGradientEndColor(RGBGradientData rgbGradientData, int startTime,
            int endTime)
        {
            if (startTime == endTime)
            {
                return (rgbGradientData.r, rgbGradientData.g, rgbGradientData.b);
            }

            if (!rgbGradientData.flicker)
            {
                return (rgbGradientData.r, rgbGradientData.g, rgbGradientData.b);
            }

            var flickerCount = rgbGradientData.flickerCount;
            var deltaTime = (endTime - startTime) * 0.1f;
            var flickerWaitTime = deltaTime / flickerCount;
            if (flickerWaitTime < 0.1f)
            {
                flickerWaitTime = 0.1f;
            }

            var showNum = Mathf.FloorToInt((endTime - startTime) * 0.1f / flickerWaitTime);
            if (showNum % 2 == 0)
            {
                return (0, 0, 0);
            }

            return (rgbGradientData.r, rgbGradientData.g, rgbGradientData.b);
        }

        /// <summary>
        /// 获取HSV渐变数据，cmd = 0x11
        /// </summary>
        /// <param name="hsvGradientData"></param>
        /// <param name="preTime"></param>
        /// <param name="curTime"></param>
        /// <returns></returns>
        public static byte[] GetHSVGradientData(HSVGradientData hsvGradientData, int preTime, int curTime)
        {
            // Same layout as the RGB variant, except hue takes bytes 2 and 3, which pushes s, v
            // and the flicker fields to bytes 4 to 7.
            var data = new byte[18];
            var value = ToByte2(curTime - preTime);
            data[0] = value[0];
            data[1] = value[1];
            var h = ToByte2(hsvGradientData.h);
            data[2] = h[0];
            data[3] = h[1];
            data[4] = (byte)hsvGradientData.s;
            data[5] = (byte)hsvGradientData.v;
            data[6] = hsvGradientData.flicker ? (byte)1 : (byte)0;
            data[7] = (byte)hsvGradientData.flickerCount;
            return data;
        }

        /// <summary>
        /// 将指令转换为18字节的数据以便向无人机发送
        /// </summary>
        /// <param name="cmdContent"></param>
        /// <returns></returns>
        private static byte[] ToByte18Data(BaseCmdContent cmdContent)
        {
            // Builds the payload layout for each motion type, packing each 16-bit field with
            // ToByte2 and leaving unused bytes zero. Each case needs both the cmdType and the
            // matching content class. A mismatch, or a type with no case such as Circle or the
            // colour types, throws ArgumentOutOfRangeException. Land and Cal carry an all-zero
            // payload.
            var data = new byte[18];
            switch (cmdContent.cmdType)
            {
                case CmdType.TakeOff when cmdContent is TakeOffCmdContent takeOffCmdContent:
                    var targetHeight = ToByte2(takeOffCmdContent.targetHeight);
                    data[0] = targetHeight[0];
                    data[1] = targetHeight[1];
                    return data;
                case CmdType.Move3D when cmdContent is Move3DCmdContent move3DCmdContent:
                    var x = ToByte2(move3DCmdContent.targetX);
                    var y = ToByte2(move3DCmdContent.targetY);
                    var z = ToByte2(move3DCmdContent.targetZ);
                    // Move3D sends y before x, then z.
                    data[0] = y[0];
                    data[1] = y[1];
                    data[2] = x[0];
                    data[3] = x[1];
                    data[4] = z[0];
                    data[5] = z[1];
                    return data;
                case CmdType.Around when cmdContent is AroundCmdContent aroundCmdContent:
                    var pointX = ToByte2(aroundCmdContent.pointX);
                    var pointY = ToByte2(aroundCmdContent.pointY);
                    // Per-half time uses integer division, so delayTime 50 over 3 halves sends 16.
                    // A halfAroundNum of 0 throws DivideByZeroException.
                    var timePerHalfA = ToByte2(aroundCmdContent.delayTime / aroundCmdContent.halfAroundNum);
                    // The orbit centre is sent y first, then x, as in Move3D; the other orbit
                    // types follow the same order.
                    data[0] = pointY[0];
                    data[1] = pointY[1];
                    data[2] = pointX[0];
                    data[3] = pointX[1];
                    data[4] = timePerHalfA[0];
                    data[5] = timePerHalfA[1];
                    var halfAroundNum = ToByte2(aroundCmdContent.halfAroundNum);
                    data[6] = halfAroundNum[0];
                    data[7] = halfAroundNum[1];
                    // Direction byte: 0 for clockwise, 1 for counter-clockwise, the same encoding
                    // in all three orbit types.
                    data[8] = aroundCmdContent.isClockwise ? (byte)0 : (byte)1;
                    return data;
                case CmdType.AroundH when cmdContent is AroundHCmdContent aroundHCmdContent:
                    var aroundHPointX = ToByte2(aroundHCmdContent.pointX);
                    var aroundHPointY = ToByte2(aroundHCmdContent.pointY);
                    var aroundHCmdTime = ToByte2(aroundHCmdContent.delayTime);
                    data[0] = aroundHPointY[0];
                    data[1] = aroundHPointY[1];
                    data[2] = aroundHPointX[0];
                    data[3] = aroundHPointX[1];
                    data[4] = aroundHCmdTime[0];
                    data[5] = aroundHCmdTime[1];
                    var aroundHTargetHeight = ToByte2(aroundHCmdContent.targetHeight);
                    data[6] = aroundHTargetHeight[0];
                    data[7] = aroundHTargetHeight[1];
                    data[8] = aroundHCmdContent.isClockwise ? (byte)0 : (byte)1;
                    return data;
                case CmdType.AroundD when cmdContent is AroundDCmdContent aroundDCmdContent:
                    var aroundDPointX = ToByte2(aroundDCmdContent.pointX);
                    var aroundDPointY = ToByte2(aroundDCmdContent.pointY);
                    var aroundDCmdTime = ToByte2(aroundDCmdContent.delayTime);
                    data[0] = aroundDPointY[0];
                    data[1] = aroundDPointY[1];
                    data[2] = aroundDPointX[0];
                    data[3] = aroundDPointX[1];
                    data[4] = aroundDCmdTime[0];
                    data[5] = aroundDCmdTime[1];
                    var aroundDTargetHeight = ToByte2(aroundDCmdContent.targetHeight);
                    data[6] = aroundDTargetHeight[0];
                    data[7] = aroundDTargetHeight[1];
                    data[8] = aroundDCmdContent.isClockwise ? (byte)0 : (byte)1;
                    var degree = ToByte2(aroundDCmdContent.degree);
                    // Byte 9 is left zero; the sweep angle follows at bytes 10 and 11.
                    data[10] = degree[0];
                    data[11] = degree[1];
                    return data;
                case CmdType.BezierCurve when cmdContent is BezierCurveCmdContent bezierCurveCmdContent:
                    ApplyBezierCurveData(bezierCurveCmdContent, ref data);
                    return data;
                case CmdType.Land:
                case CmdType.Cal:
                    return data;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Fills all 18 bytes: first cubic control point, second cubic control point, then the
        /// target, each as x, y, z pairs. The bezier3 fields are not sent, and only the array's
        /// elements are written.
        /// </summary>
        private static void ApplyBezierCurveData(BezierCurveCmdContent bezierCurveCmdContent, ref byte[] data)
        {
            var endX = ToByte2(bezierCurveCmdContent.targetX);
            var endY = ToByte2(bezierCurveCmdContent.targetY);
            var endz = ToByte2(bezierCurveCmdContent.targetZ);
            var pointX1 = ToByte2(bezierCurveCmdContent.bezier4Point1X);
            var pointY1 = ToByte2(bezierCurveCmdContent.bezier4Point1Y);
            var pointZ1 = ToByte2(bezierCurveCmdContent.bezier4Point1Z);
            var pointX2 = ToByte2(bezierCurveCmdContent.bezier4Point2X);
            var pointY2 = ToByte2(bezierCurveCmdContent.bezier4Point2Y);
            var pointZ2 = ToByte2(bezierCurveCmdContent.bezier4Point2Z);
            data[0] = pointX1[0];
            data[1] = pointX1[1];
            data[2] = pointY1[0];
            data[3] = pointY1[1];
            data[4] = pointZ1[0];
            data[5] = pointZ1[1];
            data[6] = pointX2[0];
            data[7] = pointX2[1];
            data[8] = pointY2[0];
            data[9] = pointY2[1];
            data[10] = pointZ2[0];
            data[11] = pointZ2[1];
            data[12] = endX[0];
            data[13] = endX[1];
            data[14] = endY[0];
            data[15] = endY[1];
            data[16] = endz[0];
            data[17] = endz[1];
        }

        /// <summary>
        /// Predicts where a command leaves the drone, so the next command knows its start position.
        /// The orbits map pointX to x and pointY to z, and keep the height unless the type sets
        /// targetHeight. Content types with no case, including colour commands, throw.
        /// </summary>
        private static Vector3 GetEndVector3(Vector3 startVector3, BaseCmdContent cmdContent) => cmdContent switch
        {
            CalCmdContent _ => startVector3,
            TakeOffCmdContent takeOffCmdContent => new Vector3(
                startVector3.x,
                takeOffCmdContent.targetHeight.ToUnityVector(),
                startVector3.z),
            LandCmdContent _ => new Vector3(
                startVector3.x,
                0,
                startVector3.z),
            Move3DCmdContent move3DCmdContent =>
                move3DCmdContent.targetX.ToUnityVector3(
                    move3DCmdContent.targetY,
                    move3DCmdContent.targetZ),
            AroundCmdContent aroundCmdContent => CalAroundCmdContent(ref startVector3, aroundCmdContent),
            AroundHCmdContent aroundHCmdContent => CalAroundHCmdContent(ref startVector3, aroundHCmdContent),
            AroundDCmdContent aroundDCmdContent => CalAroundDCmdContent(ref startVector3, aroundDCmdContent),
            BezierCurveCmdContent bezierCurveCmdContent => bezierCurveCmdContent.targetX.ToUnityVector3(
                bezierCurveCmdContent.targetY,
                bezierCurveCmdContent.targetZ),
            CircleCmdContent circleCmdContent => CalCircleCmdContent(ref startVector3, circleCmdContent),
            _ => throw new ArgumentOutOfRangeException()
        };

        private static Vector3 CalAroundCmdContent(ref Vector3 startVector3, AroundCmdContent aroundCmdContent)
        {
            var aroundX = aroundCmdContent.pointX.ToUnityVector();
            var aroundY = aroundCmdContent.pointY.ToUnityVector();
            var target = new Vector3(aroundX, startVector3.y, aroundY);
            // An odd number of half orbits ends opposite the start, reflected through the centre;
            // an even number ends back at the start. Example: start (0, 5, 0) and centre (2, 0)
            // give (4, 5, 0) for one half.
            return aroundCmdContent.halfAroundNum % 2 != 0 ? 2 * target - startVector3 : startVector3;
        }

        private static Vector3 CalAroundHCmdContent(ref Vector3 startVector3, AroundHCmdContent aroundHCmdContent)
        {
            var targetHeight = aroundHCmdContent.targetHeight.ToUnityVector();
            var aroundX = aroundHCmdContent.pointX.ToUnityVector();
            var aroundY = aroundHCmdContent.pointY.ToUnityVector();
            var target = new Vector3(aroundX, startVector3.y, aroundY);
            // Always treated as one half orbit: the start is reflected through the centre, then
            // the height is replaced by targetHeight.
            var result = 2 * target - startVector3;
            result.y = targetHeight;
            return result;
        }

        private static Vector3 CalAroundDCmdContent(ref Vector3 startVector3, AroundDCmdContent aroundDCmdContent)
        {
            var aroundX = aroundDCmdContent.pointX.ToUnityVector();
            var aroundY = aroundDCmdContent.pointY.ToUnityVector();
            var target = new Vector3(aroundX, startVector3.y, aroundY);
            var degree = aroundDCmdContent.degree * (aroundDCmdContent.isClockwise ? 1 : -1);//顺时针是正方向
            // Height is taken as a change from the start and added back after rotation, so the
            // result's height equals targetHeight. The rotation is about the vertical axis through
            // the centre.
            var height = aroundDCmdContent.targetHeight.ToUnityVector() - startVector3.y;
            var rotated = OrdinaryCmd.RotateAround(startVector3, target, Vector3.up, degree);
            var result = new Vector3(rotated.x, height + startVector3.y, rotated.z);
            return result;
        }

        private static Vector3 CalCircleCmdContent(ref Vector3 startVector3, CircleCmdContent circleCmdContent)
        {
            var halfCircleNum = circleCmdContent.halfCircleNum;
            var (centerX, centerY, centerZ) = (circleCmdContent.centerX, circleCmdContent.centerY, circleCmdContent.centerZ);
            // Unlike the orbits, the reflection uses the full 3D centre, so with an odd number of
            // halves the height also mirrors about centreY.
            return halfCircleNum % 2 == 0
                ? startVector3
                : 2 * centerX.ToUnityVector3(centerY, centerZ) - startVector3;
        }

        /// <summary>
        /// Bezier segments from SplitCircle are converted from Vector3 points with
        /// ToCommandVector3Int and packed in the same byte order as ApplyBezierCurveData.
        /// </summary>
        private static byte[] ToByte18Data(Bezier3D bezier3D)
        {
            var data = new byte[18];
            var endPoint = bezier3D.endPoint.ToCommandVector3Int();
            var controlPoint1 = bezier3D.controlPoint1.ToCommandVector3Int();
            var controlPoint2 = bezier3D.controlPoint2.ToCommandVector3Int();
            var endX = ToByte2(endPoint.x);
            var endY = ToByte2(endPoint.y);
            var endZ = ToByte2(endPoint.z);
            var pointX1 = ToByte2(controlPoint1.x);
            var pointY1 = ToByte2(controlPoint1.y);
            var pointZ1 = ToByte2(controlPoint1.z);
            var pointX2 = ToByte2(controlPoint2.x);
            var pointY2 = ToByte2(controlPoint2.y);
            var pointZ2 = ToByte2(controlPoint2.z);
            data[0] = pointX1[0];
            data[1] = pointX1[1];
            data[2] = pointY1[0];
            data[3] = pointY1[1];
            data[4] = pointZ1[0];
            data[5] = pointZ1[1];
            data[6] = pointX2[0];
            data[7] = pointX2[1];
            data[8] = pointY2[0];
            data[9] = pointY2[1];
            data[10] = pointZ2[0];
            data[11] = pointZ2[1];
            data[12] = endX[0];
            data[13] = endX[1];
            data[14] = endY[0];
            data[15] = endY[1];
            data[16] = endZ[0];
            data[17] = endZ[1];
            return data;
        }

        /// <summary>
        /// Packs a value as 16 bits, low byte first: 300 (0x012C) gives [0x2C, 0x01]. Only the low
        /// 16 bits survive, so 65536 packs as [0, 0] and -1 as [0xFF, 0xFF].
        /// </summary>
        private static byte[] ToByte2(int value)
        {
            var v = new byte[] {
                0,
                (byte)((value & 0xFF00) >> 8)
            };
            v[0] = (byte)(value & 0xFF);
            return v;
        }

        #endregion
    }
}
