/*
 * Defines the data carried by drone commands and decodes several fixed-layout byte packets. Task
 * and dev commands pair a TaskType and a time with a TaskData subclass, which keeps the raw
 * payload beside values already read from it. FormationCommand groups those command arrays per
 * item. AckData, Block, FormationInfo, FlyStatus and OneKeyCalInfo fill their fields from buffers
 * at fixed offsets, reading multi-byte integers low byte first and 3-byte coordinates as signed
 * values. The Set methods overwrite fields as they go, so a buffer that turns out invalid or too
 * short can leave an object partly updated.
 */
using System;
using System.Collections.Generic;
using GameFramework;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

namespace SolraDor
{
    /// <summary>
    /// A serializable container of jagged arrays with no logic; the parameterless constructor
    /// leaves every array null.
    /// </summary>
    [Serializable]
    public class CommandData
    {
        public int[][] starts;
        public byte[][] cmdSequence;
        public byte[][][] dataSequence;
        public int[][] timeSequence;
        public byte[][][] color;
        public int[][] colorTime;

        public CommandData()
        {
           
        }
    }

    /// <summary>
    /// No constructor sets itemCommands, so it stays null until a caller assigns it.
    /// </summary>
    public class FormationCommand
    {
        /// <summary>
        /// 无人机ID， 指令，开发指令， cal
        /// </summary>
        public Tuple<int, TaskCommand[], DevCommand[], Tuple<float,float>>[] itemCommands;
    }

    
    /// <summary>
    /// Has the same three fields as DevCommand, yet the two types are unrelated, so one can't stand
    /// in where the other is expected.
    /// </summary>
    public class TaskCommand
    {
        public TaskType taskType;
        public int time;
        public TaskData taskData;
    }
    
    public class DevCommand
    {
        public TaskType taskType;
        public int time;
        public TaskData taskData;
    }

    /// <summary>
    /// Base for command payloads; the readonly field prevents reassigning the array but not
    /// changing its bytes.
    /// </summary>
    public abstract class TaskData
    {
        public readonly byte[] data;

        /// <summary>
        /// The array is stored by reference with no copy, so later edits by the caller show through
        /// data.
        /// </summary>
        protected TaskData([NotNull] byte[] data)
        {
            this.data = data;
        }
    }

    /// <summary>
    /// Carries only the raw bytes; no fields are read from them.
    /// </summary>
    public class CalibrationData : TaskData
    {
        public CalibrationData([NotNull] byte[] data)
            : base(data)
        {
        }
    }

    public class TakeOffData : TaskData
    {
        /// <summary>
        /// 米
        /// </summary>
        public readonly float height;

        /// <summary>
        /// The height is stored as passed and is not checked against the bytes in data.
        /// </summary>
        public TakeOffData([NotNull] byte[] data, float height)
            : base(data)
        {
            this.height = height;
        }
    }

    public class LandData : TaskData
    {
        /// <summary>
        /// 米
        /// </summary>
        public readonly float height;

        /// <summary>
        /// Same shape as TakeOffData; the height is taken from the argument, not read from data.
        /// </summary>
        public LandData([NotNull] byte[] data, float height)
            : base(data)
        {
            this.height = height;
        }
    }
    

    /// <summary>
    /// Unlike x and z, y is not readonly and can be changed after construction.
    /// </summary>
    public class Move2DData : TaskData
    {
        /// <summary>
        /// 厘米
        /// </summary>
        public readonly float x;

        /// <summary>
        /// 厘米
        /// </summary>
        public float y;

        /// <summary>
        /// 厘米
        /// </summary>
        public readonly float z;

        public Move2DData([NotNull] byte[] data, float x, float y, float z)
            : base(data)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
    
    /// <summary>
    /// Like CalibrationData, keeps only the raw bytes.
    /// </summary>
    public class SpeedData : TaskData
    {
        public SpeedData([NotNull] byte[] data)
            : base(data)
        {
        }
    }
    
    /// <summary>
    /// Unlike TakeOffData and LandData, this height carries no unit note.
    /// </summary>
    public class HeightData : TaskData
    {
        public readonly float height;

        public HeightData([NotNull] byte[] data, float height)
            : base(data)
        {
            this.height = height;
        }
    }
    
    public class YawData : TaskData
    {

        /// <summary>
        /// Keeps only the raw bytes, as do Local360Data, RollData, BounceData and AttitudeData
        /// below.
        /// </summary>
        public YawData([NotNull] byte[] data)
            : base(data)
        {
        }
    }
    
    public class Local360Data : TaskData
    {
        public Local360Data([NotNull] byte[] data)
            : base(data)
        {
        }
    }

    public class RollData : TaskData
    {
        public RollData([NotNull] byte[] data)
            : base(data)
        {
        }
    }
    
    public class BounceData : TaskData
    {
        public BounceData([NotNull] byte[] data)
            : base(data)
        {
        }
    }

    /// <summary>
    /// All three coordinates are readonly, so a Move3DData can't be changed after it is built.
    /// </summary>
    public class Move3DData : TaskData
    {
        /// <summary>
        /// 厘米
        /// </summary>
        public readonly float x;

        /// <summary>
        /// 厘米
        /// </summary>
        public readonly float y;

        /// <summary>
        /// 厘米
        /// </summary>
        public readonly float z;

        public Move3DData([NotNull] byte[] data, float x, float y, float z)
            : base(data)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
    
    public class AttitudeData : TaskData
    {
        public AttitudeData([NotNull] byte[] data)
            : base(data)
        {
        }
    }

    /// <summary>
    /// Adds a circle count and a direction to the x, y, z values; as in Move2DData, only y can
    /// change afterwards.
    /// </summary>
    public class AroundData : TaskData
    {
        /// <summary>
        /// 厘米 x轴
        /// </summary>
        public readonly float x;

        /// <summary>
        /// 厘米 y轴
        /// </summary>
        public float y;

        /// <summary>
        /// 厘米 z轴
        /// </summary>
        public readonly float z;
        /// <summary>
        /// 圈数
        /// </summary>
        public readonly int aroundNum;
        /// <summary>
        /// 顺时针
        /// </summary>
        public readonly bool isClockwise;

        public AroundData([NotNull] byte[] data, float x, float y, float z, int aroundNum, bool isClockwise)
            : base(data)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.aroundNum = aroundNum;
            this.isClockwise = isClockwise;
        }
    }
    
    /// <summary>
    /// Replaces the circle count of AroundData with a height.
    /// </summary>
    public class AroundHData : TaskData
    {
        /// <summary>
        /// 厘米 x轴
        /// </summary>
        public readonly float x;

        /// <summary>
        /// 厘米 y轴
        /// </summary>
        public float y;

        /// <summary>
        /// 厘米 z轴
        /// </summary>
        public readonly float z;
        public readonly float height;
        /// <summary>
        /// 顺时针
        /// </summary>
        public readonly bool isClockwise;

        public AroundHData([NotNull] byte[] data, float x, float y, float z, float height, bool isClockwise)
            : base(data)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.height = height;
            this.isClockwise = isClockwise;
        }
    }
    
    /// <summary>
    /// Holds the AroundHData fields plus an int degree.
    /// </summary>
    public class AroundDData : TaskData
    {
        /// <summary>
        /// 厘米 x轴
        /// </summary>
        public readonly float x;

        /// <summary>
        /// 厘米 y轴
        /// </summary>
        public float y;

        /// <summary>
        /// 厘米 z轴
        /// </summary>
        public readonly float z;
        public readonly float height;
        /// <summary>
        /// 顺时针
        /// </summary>
        public readonly bool isClockwise;
        
        public readonly int degree;

        public AroundDData([NotNull] byte[] data, float x, float y, float z, float height, bool isClockwise,int degree)
            : base(data)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.height = height;
            this.isClockwise = isClockwise;
            this.degree = degree;
        }
    }

    /// <summary>
    /// Besides x, y, z, holds the two inner control points, P2 and P3, of a four-point Bézier
    /// curve, each split into X, Y and Z fields.
    /// </summary>
    public class BezierCurveData : TaskData
    {
        /// <summary>
        /// 厘米
        /// </summary>
        public readonly float x;

        /// <summary>
        /// 厘米
        /// </summary>
        public readonly float y;

        /// <summary>
        /// 厘米
        /// </summary>
        public readonly float z;
        
        /// <summary>
        /// 贝塞尔曲线四个点的坐标P2
        /// </summary>
        public readonly float bezier4Point1X;

        /// <summary>
        /// 贝塞尔曲线四个点的坐标P2
        /// </summary>
        public readonly float bezier4Point1Y;

        /// <summary>
        /// 贝塞尔曲线四个点的坐标P2
        /// </summary>
        public readonly float bezier4Point1Z;
        
        /// <summary>
        /// 贝塞尔曲线四个点的坐标P3
        /// </summary>
        public readonly float bezier4Point2X;

        /// <summary>
        /// 贝塞尔曲线四个点的坐标P3
        /// </summary>
        public readonly float bezier4Point2Y;

        /// <summary>
        /// 贝塞尔曲线四个点的坐标P3
        /// </summary>
        public readonly float bezier4Point2Z;


        public BezierCurveData([NotNull] byte[] data, float x, float y, float z, 
                                float bezier4Point1X, float bezier4Point1Y, float bezier4Point1Z,
                                float bezier4Point2X, float bezier4Point2Y, float bezier4Point2Z)
            : base(data)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.bezier4Point1X = bezier4Point1X;
            this.bezier4Point1Y = bezier4Point1Y;
            this.bezier4Point1Z = bezier4Point1Z;
            this.bezier4Point2X = bezier4Point2X;
            this.bezier4Point2Y = bezier4Point2Y;
            this.bezier4Point2Z = bezier4Point2Z;
        }
    }
    
    /// <summary>
    /// Each colour channel is a single byte, so it runs from 0 to 255.
    /// </summary>
    public class ExternalDevData : TaskData
    {
        public readonly byte r;
        public readonly byte g;
        public readonly byte b;
        
        public ExternalDevData([NotNull] byte[] data, byte r, byte g, byte b)
            : base(data)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }
    
    /// <summary>
    /// Same three byte channels as ExternalDevData, in a separate type.
    /// </summary>
    public class IntDevData : TaskData
    {
        public readonly byte r;
        public readonly byte g;
        public readonly byte b;
        
        public IntDevData([NotNull] byte[] data, byte r, byte g, byte b)
            : base(data)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }
    
    /// <summary>
    /// Adds a flicker switch and a flicker count to an RGB colour.
    /// </summary>
    public class RGBGradientData : TaskData
    {
        public readonly byte r;
        public readonly byte g;
        public readonly byte b;
        public readonly bool flicker;
        public readonly int flickerCount;
        
        public RGBGradientData([NotNull] byte[] data, byte r, byte g, byte b, bool flicker, int flickerCount)
            : base(data)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.flicker = flicker;
            this.flickerCount = flickerCount;
        }
    }
    
    /// <summary>
    /// The HSV channels are ints, so unlike the RGB types their range isn't bounded by the field
    /// type.
    /// </summary>
    public class HSVGradientData : TaskData
    {
        public readonly int h;
        public readonly int s;
        public readonly int v;
        public readonly bool flicker;
        public readonly int flickerCount;
        
        public HSVGradientData([NotNull] byte[] data, int h, int s, int v, bool flicker, int flickerCount)
            : base(data)
        {
            this.h = h;
            this.s = s;
            this.v = v;
            this.flicker = flicker;
            this.flickerCount = flickerCount;
        }
    }

    /// <summary>
    /// Reads an acknowledgement whose three fields sit at offsets 5 to 7 of the buffer.
    /// </summary>
    public class AckData
    {
        public bool ack;

        /// <summary>
        /// 0号位
        /// 表示主命令ID 根据应答收到的主命令显示对应的主命令，如果应答指令失效可以使用此值进行校验，
        /// 0x02是位置坐标命令，0x01和0x0A均为模块化编队命令，0x03为心跳指令
        /// </summary>
        public int mainItemId;

        /// <summary>
        /// 1号位
        /// 1号子命令ID, 根据应答收到的子命令显示对应的子命令，
        /// 0x02则为飞控命令子类，0x01则为任务命令子类
        /// </summary>
        public int subItemId;

        public void SetAckData(byte[] buff)
        {
            int index = 5;
            // A zero status byte means success. Example: bytes 5 to 7 of 00 02 01 give ack true,
            // mainItemId 2 and subItemId 1. A buffer shorter than 8 bytes makes the indexer throw.
            ack = buff[index++] == 0;
            mainItemId = buff[index++];
            subItemId = buff[index];
        }
    }

    /// <summary>
    /// Holds one anchor or node record; the two Set methods read different byte layouts into it.
    /// </summary>
    public class Block : IReference
    {
        /// <summary>
        /// <see cref=" SolraDor.RoleTable "/>
        /// </summary>
        public int id;

        public RoleTable roleTable;
        public Vector3Int pos;
        public short dis0;
        public short dis1;
        public short dis2;
        public short dis3;
        public short dis4;
        public short dis5;
        public short dis6;
        public short dis7;
        
        /// <summary>
        /// Layout: id at 0, role at 1, three 3-byte coordinates at 2–10, then eight 2-byte
        /// distances at 11–26, so at least 27 bytes are read.
        /// </summary>
        public void SetAnchorBlock(byte[] buff)
        {
            int index = 0;
            id = buff[index++];
            roleTable = (RoleTable)buff[index++];
            pos = ToVector3Int(buff, ref index);
            // The low byte comes first, and the cast to short turns values above 32767 negative:
            // 10 27 gives 10000, FF FF gives -1.
            dis0 = (short)(buff[index++] + (buff[index++] << 8));
            dis1 = (short)(buff[index++] + (buff[index++] << 8));
            dis2 = (short)(buff[index++] + (buff[index++] << 8));
            dis3 = (short)(buff[index++] + (buff[index++] << 8));
            dis4 = (short)(buff[index++] + (buff[index++] << 8));
            dis5 = (short)(buff[index++] + (buff[index++] << 8));
            dis6 = (short)(buff[index++] + (buff[index++] << 8));
            dis7 = (short)(buff[index++] + (buff[index] << 8));
        }
        
        /// <summary>
        /// Reads role before id, the reverse of SetAnchorBlock, and stops after the position at
        /// byte 10, so the distances keep their previous values.
        /// </summary>
        public void SetNodeBlock(byte[] buff)
        {
            int index = 0;
            roleTable = (RoleTable)buff[index++];
            id =  buff[index++];
            pos = ToVector3Int(buff, ref index);
        }

        public void Clear()
        {
            id = 0;
            roleTable = RoleTable.NONE;
        }

        /// <summary>
        /// Places three bytes in bits 8 to 31 and divides by 256, which sign-extends a 24-bit
        /// value; the low 8 bits are zero, so the division is exact. Example: 01 00 00 gives 1, FF
        /// FF FF gives -1 and 00 00 80 gives -8388608.
        /// </summary>
        private static Vector3Int ToVector3Int(IReadOnlyList<byte> buff, ref int startIndex)
        {
            int x = (buff[startIndex++] << 8 | buff[startIndex++] << 16 | buff[startIndex++] << 24) / 256;
            int y = (buff[startIndex++] << 8 | buff[startIndex++] << 16 | buff[startIndex++] << 24) / 256;
            int z = (buff[startIndex++] << 8 | buff[startIndex++] << 16 | buff[startIndex++] << 24) / 256;
            return new Vector3Int(x, y, z);
        }
    }
    /// <summary>
    /// Status record from a drone, decodable from two framings that differ in where the header ends
    /// and in how they treat short buffers and a zero vol.
    /// </summary>
    public class FormationInfo : IReference
    {
        public Vector3Int pos;
        public float vol;
        public FlyStatus status;
        public uint check;
        public float time;
        public int id;
        public int uwbNumber;
        public float timing;
        public uint intTiming;
        public byte version;
        public string caseCode = string.Empty;
        
        /// <summary>
        /// These flags compare the version byte with FormationInfoVersion levels; a packet too
        /// short to carry a version leaves the previous value in place.
        /// </summary>
        public bool isNewVersion => version >= (int)FormationInfoVersion.V3;
        public bool useNewCal => version >= (int)FormationInfoVersion.V3;
        public bool useCrcCheckCode=>version >= (int)FormationInfoVersion.V5;
        public bool useNewTaskItem=>version >= (int)FormationInfoVersion.V6;
        
        /// <summary>
        /// Layout after a skipped byte 0: length at 1, signed 16-bit x, y and z at 2–7, vol at 8,
        /// status at 9, check at 10–11, time at 12–13 and id at 14–17. A uwbNumber byte follows
        /// only when the length is 10, then a 4-byte timing.
        /// </summary>
        public bool SetUSBFormationInfo(byte[] buff)
        {
            try
            {
                int index = 1;
                byte cmdLength = buff[index++];
                short x = (short)(buff[index++] + (buff[index++] << 8));
                short y = (short)(buff[index++] + (buff[index++] << 8));
                short z = (short)(buff[index++] + (buff[index++] << 8));
                // x and y change places here, so the first coordinate in the packet becomes pos.y.
                pos = new Vector3Int(y, x, z);
                // vol and time are in tenths: a vol byte of 126 gives 12.6, and time bytes 2C 01
                // give 30.0.
                vol = 0.1f * buff[index++];
                status = new FlyStatus(buff[index++]);
                check = Convert.ToUInt32(buff[index++] + (buff[index++] << 8));
                time = 0.1f * (buff[index++] + (buff[index++] << 8));
                id = buff[index++] + (buff[index++] << 8) + (buff[index++] << 16) + (buff[index++] << 24);
                if (cmdLength == 10)
                {
                    uwbNumber = buff[index++];
                }
                // timing is in hundredths: bytes 10 27 00 00 give intTiming 10000 and timing 100.
                // If the top byte is 0x80 or above, the int sum is negative and Convert.ToUInt32
                // throws OverflowException.
                intTiming = Convert.ToUInt32(buff[index++] + (buff[index++] << 8) + (buff[index++] << 16) + (buff[index++] << 24));
                timing = 0.01f * intTiming;
                // The version and a 16-byte case code are optional trailers; Guid(byte[]) reads
                // its first eight bytes as little-endian groups, so caseCode's text doesn't list
                // the bytes in buffer order.
                if (buff.Length > index)
                {
                    version = buff[index++];
                    if (buff.Length >= index + 16)
                    {
                        byte[] codeBytes = new byte[16];
                        Array.Copy(buff, index, codeBytes, 0, 16);
                        caseCode = new Guid(codeBytes).ToString();
                    }
                }

                // The fields are already overwritten even when the length byte is neither 8 nor 10
                // and false is returned.
                return cmdLength == 8 || cmdLength == 10;
            }
            catch(Exception)
            {
                // Any exception, such as reading past a short buffer, yields false with the fields
                // partly set.
                return false;
            }
        }
        /// <summary>
        /// Same field layout as SetUSBFormationInfo, but the length sits at byte 4 and the fields
        /// start at byte 5; with no try block, a short buffer throws to the caller.
        /// </summary>
        public bool SetFormationInfo(byte[] buff)
        {
            byte commandLength = buff[4];
            int index = 5;
            short x = (short)(buff[index++] + (buff[index++] << 8));
            short y = (short)(buff[index++] + (buff[index++] << 8));
            short z = (short)(buff[index++] + (buff[index++] << 8));
            pos = new Vector3Int(y, x, z);
            vol = 0.1f * buff[index++];
            status = new FlyStatus(buff[index++]);
            check = Convert.ToUInt32(buff[index++] + (buff[index++] << 8));
            time = 0.1f * (buff[index++] + (buff[index++] << 8));
            id = buff[index++] + (buff[index++] << 8) + (buff[index++] << 16) + (buff[index++] << 24);
            if (commandLength == 10)
            {
                uwbNumber = buff[index++];
            }
            intTiming = Convert.ToUInt32(buff[index++] + (buff[index++] << 8) + (buff[index++] << 16) + (buff[index++] << 24));
            timing = 0.01f * intTiming;
            // Unlike the USB variant, the version is read only when at least three bytes remain
            // after timing.
            if (buff.Length > index+2)
            {
                version = buff[index++];
                if (buff.Length >= index + 16)
                {
                    byte[] codeBytes = new byte[16];
                    Array.Copy(buff, index, codeBytes, 0, 16);
                    caseCode = new Guid(codeBytes).ToString();
                }
            }

            // A vol byte of 0 marks the packet invalid whatever its length byte says.
            if (vol <= 0)
            {
                return false;
            }

            return commandLength == 8 || commandLength == 10;
        }

        public void Clear()
        {
            pos = Vector3Int.zero;
            vol = 0;
            check = 0;
            time = 0;
            id = 0;
            uwbNumber = 0;
            timing = 0;
            intTiming = 0;
            version = 0;
            caseCode = String.Empty;
        }
    }

    /// <summary>
    /// Decodes the low three bits of a status byte and ignores the rest. Example: 0x05 gives
    /// taskerStat and posStat true and sensorStat false.
    /// </summary>
    public struct FlyStatus
    {
        /// <summary>
        /// 主动发送命令的状态 任务器连接状态
        /// </summary>
        public readonly bool taskerStat;

        /// <summary>
        /// 姿态传感器
        /// </summary>
        public readonly bool sensorStat;

        /// <summary>
        /// 位置传感器
        /// </summary>
        public readonly bool posStat;

        public FlyStatus(byte data)
        {
            int taskerStatData = (data & 0x01);
            int sensorStatData = (data & 0x02);
            int positionStatData = (data & 0x04);
            // The 0x01 mask leaves only 0 or 1, so comparing with 1 matches the != 0 tests below.
            taskerStat = taskerStatData==1;
            sensorStat = sensorStatData!=0;
            posStat = positionStatData!=0;
        }
    }

    /// <summary>
    /// Calibration packet holding mix, role, id, group and the ten positions ag0Pos to ag9Pos.
    /// </summary>
    public class OneKeyCalInfo:IReference
    {
        public Mix mix;
        public Role role;
        public int id;
        public int group;
        public Vector3Int ag0Pos;
        public Vector3Int ag1Pos;
        public Vector3Int ag2Pos;
        public Vector3Int ag3Pos;
        public Vector3Int ag4Pos;
        public Vector3Int ag5Pos;
        public Vector3Int ag6Pos;
        public Vector3Int ag7Pos;
        public Vector3Int ag8Pos;
        public Vector3Int ag9Pos;
        
        /// <summary>
        /// SetBytes fills these arrays in place on each call; the arrays themselves are never
        /// replaced.
        /// </summary>
        public readonly byte[] reserved1 = new byte[5];
        public readonly byte[] reserved2 = new byte[26];

        public enum Mix
        {
            /// <summary>
            /// 设置
            /// </summary>
            WO = 0,
            /// <summary>
            /// 读取
            /// </summary>
            RO,
        }
        /// <summary>
        /// Casting a byte outside 0–5 gives an unnamed Role value rather than an error, and the
        /// same holds for Mix.
        /// </summary>
        public enum Role
        {
            NODE = 0,
            ANCHOR,
            TAG,
            CONSOLE,
            MASTER,
            SLAVE,
        }
        
        /// <summary>
        /// Layout from offset 2: mix, role, 5 reserved bytes, id at 9, 26 reserved bytes, group at
        /// 36, then ten 9-byte positions at 37–126, so the buffer needs at least 127 bytes.
        /// </summary>
        public void SetBytes(byte[] buff)
        {
            int index = 2;
            mix = (Mix)buff[index++];
            role = (Role)buff[index++];
            Buffer.BlockCopy(buff,index,reserved1,0,reserved1.Length);
            index += reserved1.Length;
            id = buff[index++];
            Buffer.BlockCopy(buff,index,reserved2,0,reserved2.Length);
            index += reserved2.Length;
            group = buff[index++];
            ag0Pos = ToVector3Int(buff, ref index);
            ag1Pos = ToVector3Int(buff, ref index);
            ag2Pos = ToVector3Int(buff, ref index);
            ag3Pos = ToVector3Int(buff, ref index);
            ag4Pos = ToVector3Int(buff, ref index);
            ag5Pos = ToVector3Int(buff, ref index);
            ag6Pos = ToVector3Int(buff, ref index);
            ag7Pos = ToVector3Int(buff, ref index);
            ag8Pos = ToVector3Int(buff, ref index);
            ag9Pos = ToVector3Int(buff, ref index);
        }


        /// <summary>
        /// Accepts only when ag0Pos is the origin; ag1Pos, ag2Pos and ag3Pos lie at z 0; ag3Pos
        /// sits on the positive x axis; ag1Pos and ag2Pos have positive y; and every x and y of
        /// ag0Pos to ag3Pos is below 50000 in magnitude. ag4Pos to ag9Pos are not checked. Example:
        /// (0,0,0), (0,3000,0), (2000,3000,0), (2000,0,0) passes; ag3Pos at (-2000,0,0) fails.
        /// </summary>
        public bool IsTrue()
        {
            if (ag0Pos.x != 0
                || ag0Pos.y != 0
                || ag0Pos.z != 0
                || ag3Pos.y != 0
                || ag1Pos.z != 0
                || ag2Pos.z != 0
                || ag3Pos.z != 0
                || ag3Pos.x <= 0
                || ag1Pos.y <= 0
                || ag2Pos.y <= 0
                || Mathf.Abs(ag0Pos.x) >= 50000
                || Mathf.Abs(ag1Pos.x) >= 50000
                || Mathf.Abs(ag2Pos.x) >= 50000
                || Mathf.Abs(ag3Pos.x) >= 50000
                || Mathf.Abs(ag0Pos.y) >= 50000
                || Mathf.Abs(ag1Pos.y) >= 50000
                || Mathf.Abs(ag2Pos.y) >= 50000
                || Mathf.Abs(ag3Pos.y) >= 50000)
            {
                return false;
            }

            return true;

        }
        
        public void Clear()
        {
            
        }

        /// <summary>
        /// The reserved byte arrays are left out of the text.
        /// </summary>
        public override string ToString()
        {
            return $"mix:{mix},role:{role},id:{id},group:{group}," +
                   $"ag0Pos:{ag0Pos},ag1Pos:{ag1Pos},ag2Pos:{ag2Pos}," +
                   $"ag3Pos:{ag3Pos},ag4Pos:{ag4Pos},ag5Pos:{ag5Pos}," +
                   $"ag6Pos:{ag6Pos},ag7Pos:{ag7Pos},ag8Pos:{ag8Pos}," +
                   $"ag9Pos:{ag9Pos}";
        }

        /// <summary>
        /// Same 3-byte signed decoding as Block.ToVector3Int: shifted up 8 bits, then divided by
        /// 256.
        /// </summary>
        private static Vector3Int ToVector3Int(IReadOnlyList<byte> buff, ref int startIndex)
        {
            int x = (buff[startIndex++] << 8 | buff[startIndex++] << 16 | buff[startIndex++] << 24) / 256;
            int y = (buff[startIndex++] << 8 | buff[startIndex++] << 16 | buff[startIndex++] << 24) / 256;
            int z = (buff[startIndex++] << 8 | buff[startIndex++] << 16 | buff[startIndex++] << 24) / 256;
            return new Vector3Int(x, y, z);
        }
    }
}
