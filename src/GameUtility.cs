/*
 * Mostly stateless helpers, plus two mutable bounds fields. Command data stores distances as
 * integer centimetres with z as height and time as integer tenths of a second. Unity uses metres,
 * seconds and a y-up axis, so the ToUnity and ToCommand pairs convert between the two and swap y
 * and z. Number parsing has en-US routines for fixed-format text and current-culture routines for
 * user input. The CmdType switches decide which editing actions the command list allows, and the
 * From…To… methods write a scene change's values into the procedure FSM's data.
 */
using System;
using System.Globalization;
using System.Linq;
using SolraDor.Design;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using static SolraDor.Constant.Layer;

namespace SolraDor
{
    public static class GameUtility
    {
        /// <summary>
        /// Fixed culture so text written with '.' decimals parses the same whatever the device
        /// locale; ToFloatWithEn and ToIntWithEn use it.
        /// </summary>
        public static readonly CultureInfo EnCultureInfo = CultureInfo.GetCultureInfo("en-us");

        /// <summary>
        /// Read once when the class is first initialised, so a later change of CurrentCulture is
        /// not reflected; GetStdTimeStr uses it so displayed times use the same separator that
        /// TryToFloatWithCur accepts.
        /// </summary>
        public static readonly string NumberDecimalSeparator =
            CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

        /// <summary>
        /// Inclusive upper bounds for IsClamp's x and y checks; both start at 0, so until they are
        /// assigned only 0 passes on those axes.
        /// </summary>
        public static int MaxPosX;
        public static int MaxPosY;

        /// <summary>
        /// Formats a grid size as text, e.g. (20, 10) gives "20m X 10m".
        /// </summary>
        public static string GetString(int gridX, int gridZ)
        {
            return $"{gridX}m X {gridZ}m";
        }

        /// <summary>
        /// 时间毫秒转为可读的时间
        /// </summary>
        /// <param name="timeTicks"></param>
        /// <returns></returns>
        public static string GetString(long timeTicks)
        {
            // Ticks are 100-nanosecond units counted from DateTime.MinValue; a value outside
            // DateTime's range throws ArgumentOutOfRangeException.
            var str = new DateTime(timeTicks);

            // 'F' is the current culture's full date and long time pattern; the first string it
            // produces is returned.
            var timeStr = str.GetDateTimeFormats('F').FirstOrDefault();

            return timeStr;
        }

        /// <summary>
        /// 米格式化为厘米
        /// </summary>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static string GetString(float distance)
        {
            // Metres to whole centimetres, e.g. 1.234 gives "123cm".
            return $"{Mathf.RoundToInt(distance * 100)}cm";
        }

        /// <summary>
        /// cm → m
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static float ToUnityVector(this int value)
        {
            // e.g. 150 gives 1.5.
            return value * 0.01f;
        }

        /// <summary>
        /// 0.1s → 1s
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static float ToUnityTime(this int value)
        {
            // Command time counts tenths of a second, e.g. 25 gives 2.5.
            return value * 0.1f;
        }

		/// <summary>
		/// m → cm
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static int ToCommandVector(this float value)
        {
            // Rounded to the nearest centimetre, e.g. 1.236 gives 124.
            return Mathf.RoundToInt(value * 100);
        }

        /// <summary>
        /// cm → m
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public static Vector3 ToUnityVector3(this int x, int y, int z)
        {
            // Command z is height and becomes Unity's up axis y, while command y becomes Unity z,
            // e.g. (100, 200, 50) gives (1, 0.5, 2).
            return new Vector3(x * 0.01f, z * 0.01f, y * 0.01f);
        }

        /// <summary>
        /// cm → m
        /// </summary>
        /// <param name="vector3Int"></param>
        /// <returns></returns>
        public static Vector3 ToUnityVector3(this Vector3Int vector3Int)
        {
            // Same axis swap as the int overload: the Vector3Int's z fills Unity y and its y fills
            // Unity z.
            return new Vector3(vector3Int.x * 0.01f, vector3Int.z * 0.01f, vector3Int.y * 0.01f);
        }

        /// <summary>
        /// m → cm
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Vector3Int ToCommandVector3Int(this Vector3 value)
        {
            // Inverse of ToUnityVector3: Unity y goes back to command z and each axis is rounded
            // to whole centimetres, e.g. (1, 0.5, 2) gives (100, 200, 50).
            return new Vector3Int(Mathf.RoundToInt(value.x * 100), Mathf.RoundToInt(value.z * 100),
                Mathf.RoundToInt(value.y * 100));
        }
        
        

        /// <summary>
        /// Checks only the axes that are passed, each range inclusive: x in 0..MaxPosX, y in
        /// 0..MaxPosY and z in the constant component's MinHVector..MaxHVector.
        /// </summary>
        public static bool IsClamp(
            int? x = null,
            int? y = null,
            int? z = null)
        {
            var constantComponent = GameEntry.ConstantComponent;

            // Comparisons with a null int? are false, so the negated tests let an omitted axis
            // pass, e.g. IsClamp(x: 5) with MaxPosX 10 is true whatever y and z would be.
            var result = x is not < 0 && !(x > MaxPosX) &&
                         y is not < 0 && !(y > MaxPosY) &&
                         !(z < constantComponent.MinHVector) && !(z > constantComponent.MaxHVector);
        
            return result;
        }

        /// <summary>
        /// 字符串转Vector3
        /// </summary>
        /// <param name="value">(1,1,0)</param>
        /// <returns></returns>
        public static Vector3 ToVector3(string value)
        {
            // Drops the first and last characters, the brackets, so "(1.5,2,0)" becomes "1.5,2,0";
            // a string shorter than two characters makes Substring throw.
            value = value.Substring(1, value.Length - 2);
            // Fewer than three parts makes the indexing below throw and extra parts are ignored;
            // each part is parsed as en-US, and float parsing allows surrounding spaces, so "(1,
            // 2, 3)" also works.
            var strs = value.Split(',');
            return new Vector3(ToFloatWithEn(strs[0]), ToFloatWithEn(strs[1]), ToFloatWithEn(strs[2]));
        }

        /// <summary>
        /// 字符串转Vector3Int
        /// </summary>
        /// <param name="value">(1,1,0)</param>
        /// <returns></returns>
        public static Vector3Int ToVector3Int(string value)
        {
            value = value.Substring(1, value.Length - 2);
            var strs = value.Split(',');
            // Parts are parsed as en-US integers, so a part such as "1.5" throws FormatException.
            return new Vector3Int(ToIntWithEn(strs[0]), ToIntWithEn(strs[1]), ToIntWithEn(strs[2]));
        }

        /// <summary>
        /// 获取信号质量
        /// </summary>
        /// <param name="signalCount"></param>
        /// <param name="intervalTime"></param>
        /// <param name="Hz"></param>
        /// <returns></returns>
        public static SignalQuality GetSignalQuality(int signalCount, int intervalTime, int Hz)
        {
            // Received signals per second, since intervalTime is in milliseconds, e.g. 40 signals
            // over 2000 ms is 20 per second.
            var sqFreq = signalCount / (intervalTime * 1f / 1000f);

            // Bands are tested from the top and the first one met wins; with Hz 25 the cut-offs
            // are 20, 12.5 and 5, so the 20 per second above is High.
            if (sqFreq >= Hz * 0.8f) return SignalQuality.High;
            if (sqFreq >= Hz * 0.5f) return SignalQuality.Medium;
            if (sqFreq >= Hz * 0.2f) return SignalQuality.Low;

            // Also reached when both signalCount and intervalTime are 0, since 0/0 gives NaN and
            // every comparison fails; a nonzero count over 0 ms gives infinity and returns High.
            return SignalQuality.None;
        }

        /// <summary>
        /// 获取电量级别
        /// </summary>
        /// <param name="voltage"></param>
        /// <returns></returns>
        public static BatteryPower GetBatteryPower(this float voltage)
        {
            // Thresholds are checked from highest to lowest and the first one the voltage reaches
            // decides the level; anything below LowVol gives None.
            if (voltage >= GameEntry.ConstantComponent.HighVol) return BatteryPower.High;
            if (voltage >= GameEntry.ConstantComponent.MediumVol) return BatteryPower.Medium;
            if (voltage >= GameEntry.ConstantComponent.LowVol) return BatteryPower.Low;
            return BatteryPower.None;
        }

        /// <summary>
        /// 获取字符串宽度
        /// </summary>
        /// <param name="uiText"></param>
        /// <param name="str"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static float GetWidth(this Text uiText, string str, int start = 0, int end = -1)
        {
            // Glyphs must be in the font texture before GetCharacterInfo can report them, so the
            // whole string is requested first at the Text's size and style.
            uiText.font.RequestCharactersInTexture(str, uiText.fontSize, uiText.fontStyle);
            var width = 0f;
            // end is inclusive and -1 means the last character; an empty string with the defaults
            // gives end -1, the loop never runs and the width is 0.
            if (end == -1) end = str.Length - 1;
            for (var i = start; i <= end; i++)
            {
                uiText.font.GetCharacterInfo(str[i], out var info, uiText.fontSize, uiText.fontStyle);
                // advance is the horizontal distance to the next glyph in pixels, so the sum is
                // the width of the character run.
                width += info.advance;
            }

            return width;
        }

        /// <summary>
        /// 转化为十六进制的字符串
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ConvertToHexString(this byte[] data)
        {
            // Starts from the "byte[]:" prefix and appends each byte as two lower-case hex digits,
            // e.g. {10, 255} gives "byte[]: 0x0a 0xff"; an empty array gives only the prefix.
            return data.Aggregate(
                "byte[]:",
                (current, b) => string.Format("{0} 0x{1:x2}", current, b));
        }

        /// <summary>
        /// 获取广播IP
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static System.Net.IPAddress GetBroadcastIP(System.Net.IPAddress ip)
        {
            byte[] bytes = ip.GetAddressBytes();
            bytes[bytes.Length - 1] = 255;
            return new System.Net.IPAddress(bytes);
        }

        /// <summary>
        /// 通过模块菜单跳到预览界面
        /// </summary>
        /// <param name="procedureOwner"></param>
        public static void FromModuleMenuToPreview(GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager> procedureOwner)
        {
            // Each transition helper writes the same five FSM values: a scene number, UseForm, the
            // procedure being left, the procedure being entered and CaseID, which is cleared here.
            procedureOwner.SetData<UnityGameFramework.Runtime.VarInt32>("NextScene", 3);
            procedureOwner.SetData<UnityGameFramework.Runtime.VarBoolean>("UseForm", false);
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("PreProcedure", nameof(ProcedureModuleMenu));
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("NextProcedure", nameof(ProcedurePreview));
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("CaseID", string.Empty);
        }

        /// <summary>
        /// 通过模块菜单跳到控制界面
        /// </summary>
        /// <param name="procedureOwner"></param>
        public static void FromModuleMenuToControl(GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager> procedureOwner)
        {
            // Differs from the preview transition only in the scene number and the procedure
            // entered.
            procedureOwner.SetData<UnityGameFramework.Runtime.VarInt32>("NextScene", 4);
            procedureOwner.SetData<UnityGameFramework.Runtime.VarBoolean>("UseForm", false);
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("PreProcedure", nameof(ProcedureModuleMenu));
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("NextProcedure", nameof(ProcedureController));
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("CaseID", string.Empty);
        }

        /// <summary>
        /// 通过模块菜单跳到设计界面
        /// </summary>
        /// <param name="procedureOwner"></param>
        public static void FromModuleMenuToDesign(GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager> procedureOwner)
        {
            procedureOwner.SetData<UnityGameFramework.Runtime.VarInt32>("NextScene", 2);
            procedureOwner.SetData<UnityGameFramework.Runtime.VarBoolean>("UseForm", false);
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("PreProcedure", nameof(ProcedureModuleMenu));
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("NextProcedure", nameof(ProcedureDesign));
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("CaseID", string.Empty);
        }

        /// <summary>
        /// 通过控制界面跳到模块菜单
        /// </summary>
        /// <param name="procedureOwner"></param>
        public static void FromControlToModuleMenu(GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager> procedureOwner)
        {
            procedureOwner.SetData<UnityGameFramework.Runtime.VarInt32>("NextScene", 1);
            procedureOwner.SetData<UnityGameFramework.Runtime.VarBoolean>("UseForm", false);
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("PreProcedure", nameof(ProcedureController));
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("NextProcedure", nameof(ProcedureModuleMenu));
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("CaseID", string.Empty);
        }

        /// <summary>
        /// 通过控制界面跳到预览界面
        /// </summary>
        /// <param name="procedureOwner"></param>
        public static void FromControlToPreview(GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager> procedureOwner,string caseID)
        {
            // The only transition here that stores a caller-given case; caseID is written as
            // passed.
            procedureOwner.SetData<UnityGameFramework.Runtime.VarInt32>("NextScene", 3);
            procedureOwner.SetData<UnityGameFramework.Runtime.VarBoolean>("UseForm", false);
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("PreProcedure", nameof(ProcedureController));
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("NextProcedure", nameof(ProcedurePreview));
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("CaseID", caseID);
        }


        /// <summary>
        /// 通过设计界面跳到模块菜单
        /// </summary>
        /// <param name="procedureOwner"></param>
        public static void FromDesignToModuleMenu(
            GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager> procedureOwner)
        {
            procedureOwner.SetData<UnityGameFramework.Runtime.VarInt32>("NextScene", 1);
            procedureOwner.SetData<UnityGameFramework.Runtime.VarBoolean>("UseForm", false);
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("PreProcedure", nameof(ProcedureDesign));
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("NextProcedure",
                nameof(ProcedureModuleMenu));
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("CaseID", string.Empty);
        }

        /// <summary>
        /// 通过预览界面回到控制界面
        /// </summary>
        /// <param name="procedureOwner"></param>
        public static void FromPreviewToControl(GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager> procedureOwner)
        {
            procedureOwner.SetData<UnityGameFramework.Runtime.VarInt32>("NextScene", 4);
            procedureOwner.SetData<UnityGameFramework.Runtime.VarBoolean>("UseForm", false);
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("PreProcedure", nameof(ProcedurePreview));
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("NextProcedure", nameof(ProcedureController));
        }

        /// <summary>
        /// 通过预览界面回到模块菜单界面
        /// </summary>
        /// <param name="procedureOwner"></param>
        public static void FromPreviewToModuleMenu(GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager> procedureOwner)
        {
            procedureOwner.SetData<UnityGameFramework.Runtime.VarInt32>("NextScene", 1);
            procedureOwner.SetData<UnityGameFramework.Runtime.VarBoolean>("UseForm", false);
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("PreProcedure", nameof(ProcedurePreview));
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("NextProcedure",
                nameof(ProcedureModuleMenu));
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("CaseID", string.Empty);
        }

        /// <summary>
        /// 通过预加载界面跳到登录界面
        /// </summary>
        /// <param name="procedureOwner"></param>
        public static void FromPreloadToLogin(GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager> procedureOwner)
        {
            procedureOwner.SetData<UnityGameFramework.Runtime.VarInt32>("NextScene", 1);
            procedureOwner.SetData<UnityGameFramework.Runtime.VarBoolean>("UseForm", false);
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("PreProcedure",
                nameof(ProcedurePreload));
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("NextProcedure",
                nameof(ProcedureLogin));
            procedureOwner.SetData<UnityGameFramework.Runtime.VarString>("CaseID", string.Empty);
        }

        /// <summary>
        /// 字符串转Float 英文格式
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static float ToFloatWithEn(this string str)
        {
            // Like float.Parse, throws FormatException on non-numeric text and
            // ArgumentNullException on null.
            return float.Parse(str, EnCultureInfo);
        }

        /// <summary>
        /// 字符串转Int 英文格式
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int ToIntWithEn(this string str)
        {
            return int.Parse(str, EnCultureInfo);
        }

        /// <summary>
        /// 字符串转Float 当前格式，可以返回负数
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static float ToFloatWithCur(string str)
        {
            // Follows the device culture's decimal and group separators and, unlike the Try
            // variants, throws on bad input.
            return float.Parse(str, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// 字符串尝试转Int 当前格式，可以返回负数
        /// </summary>
        /// <param name="str"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool TryToIntWithCur(this string str, out int result)
        {
            // NumberStyles.Integer already includes a leading sign and surrounding whitespace; on
            // failure result is 0 and false is returned.
            return int.TryParse(str,
                NumberStyles.Integer | NumberStyles.AllowLeadingSign,
                CultureInfo.CurrentCulture, out result);
        }

        /// <summary>
        /// 字符串尝试转Float 当前格式，可以返回负数
        /// </summary>
        /// <param name="str"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool TryToFloatWithCur(string str, out float result)
        {
            // Accepts a sign, exponent, decimal point and the current culture's group separators;
            // on failure result is 0 and false is returned.
            return float.TryParse(str,
                NumberStyles.AllowLeadingSign |
                NumberStyles.Float | NumberStyles.AllowThousands,
                CultureInfo.CurrentCulture, out result);
        }

        /// <summary>
        /// 获取字节大小(MB)
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float GetFileSize(this long length)
        {
            // Bytes to mebibytes, e.g. 1048576 gives 1 and 1572864 gives 1.5.
            return length * 1f / 1024 / 1024;
        }

        /// <summary>
        /// Splits a count of tenths of a second: 36000 tenths make an hour and 600 a minute, e.g.
        /// 37234 gives 1 hour, the remaining 1234 give 2 minutes, and the remaining 34 give 3
        /// seconds and 4 tenths. Integer division truncates toward zero, so a negative input makes
        /// every part negative.
        /// </summary>
        public static (int hour, int minute, int second, int tenthSecond) GetStdTimeTuple(int stdTime)
        {
            var hour = stdTime / 36000;
            stdTime -= hour * 36000;
            var minute = stdTime / 600;
            stdTime -= minute * 600;
            var second = stdTime / 10;
            stdTime -= second * 10;

            return (hour, minute, second, stdTime);
        }

        public static string GetStdTimeStr(this int stdTime)
        {
            var (hour, minute, second, tenthSecond) = GetStdTimeTuple(stdTime);

            // Hours appear only when nonzero, e.g. 1234 gives "02:03.4" and 37234 gives
            // "01:02:03.4", with '.' replaced by NumberDecimalSeparator.
            var text = hour != 0
                ? $"{hour:00}:{minute:00}:{second:00}{NumberDecimalSeparator}{tenthSecond:0}"
                : $"{minute:00}:{second:00}{NumberDecimalSeparator}{tenthSecond:0}";

            return text;
        }

        /// <summary>
        /// 一个单位代表0.1s,4s → 40
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static int GetStdTime(this float time)
        {
            // Floors rather than rounds, e.g. 4.25 gives 42 and -0.05 gives -1.
            return Mathf.FloorToInt(time * 10);
        }

        /// <summary>
        /// 获取浮点型时间
        /// </summary>
        /// <param name="stdTime"></param>
        /// <returns></returns>
        public static float GetFloatTime(this int stdTime)
        {
            // Inverse of GetStdTime up to the fraction lost by flooring, e.g. 42 gives 4.2.
            return stdTime * 0.1f;
        }

        /// <summary>
        /// 获取Case编码
        /// </summary>
        /// <param name="caseID"></param>
        /// <param name="lastTimeTicks"></param>
        /// <returns></returns>
        public static string GetCaseCode(string caseID, long lastTimeTicks)
        {
            // new Guid throws FormatException when caseID is not a GUID string and
            // ArgumentNullException when it is null.
            var caseIDBytes = new Guid(caseID).ToByteArray();
            // The tick count's eight bytes, in the machine's byte order, are added to the GUID's
            // first eight bytes. Byte addition wraps modulo 256 in the default unchecked context,
            // so the result is still a 16-byte GUID and differs for every different lastTimeTicks.
            var bytes = BitConverter.GetBytes(lastTimeTicks);
            for (var i = 0; i < bytes.Length; i++)
                caseIDBytes[i] += bytes[i];

            return new Guid(caseIDBytes).ToString();
        }

        /// <summary>
        /// 能否插入在此之后
        /// </summary>
        /// <param name="cmdType"></param>
        /// <param name="newCmdType"></param>
        /// <returns></returns>
        public static bool CanInsertAfterCmd(CmdType cmdType, CmdType newCmdType)
        {
            // Starts false, so any new type the matching branch does not list is refused.
            var result = false;
            
            switch (cmdType)
            {
                // After these types only RGBGradient, HSVGradient or IntDev may follow; Cal,
                // TakeOff and Land are never accepted as the new command after any type.
                case CmdType.Cal:
                case CmdType.Land:
                case CmdType.RGBGradient:
                case CmdType.HSVGradient:
                case CmdType.IntDev:
                {
                    if (newCmdType == CmdType.IntDev || newCmdType == CmdType.RGBGradient ||
                        newCmdType == CmdType.HSVGradient)
                        result = true;

                    break;
                }

                // After any of these seven, the new command may be Move3D, Around, AroundH,
                // AroundD, BezierCurve, Circle, RGBGradient, HSVGradient or IntDev.
                case CmdType.TakeOff:
                case CmdType.Move3D:
                case CmdType.Around:
                case CmdType.AroundH:
                case CmdType.AroundD:
                case CmdType.BezierCurve:
                case CmdType.Circle:
                {
                    if (newCmdType == CmdType.Move3D)
                        result = true;
                    if (newCmdType == CmdType.Around)
                        result = true;
                    if (newCmdType == CmdType.AroundH)
                        result = true;
                    if (newCmdType == CmdType.AroundD)
                        result = true;
                    if (newCmdType == CmdType.BezierCurve)
                        result = true;
                    if (newCmdType == CmdType.Circle)
                        result = true;
                    if (newCmdType == CmdType.IntDev || newCmdType == CmdType.RGBGradient ||
                        newCmdType == CmdType.HSVGradient)
                        result = true;


                    break;
                }
                default:
                    // A CmdType outside both groups throws instead of returning false, so each new
                    // enum value must be added to this switch.
                    throw new ArgumentOutOfRangeException(nameof(cmdType), cmdType, null);
            }

            return result;
        }

        /// <summary>
        /// 获取插入指令选项
        /// </summary>
        /// <param name="cmdType"></param>
        /// <returns></returns>
        public static (bool moveUp, bool moveDown, bool addBefore, bool addAfter, bool copyPaste, bool edit, bool delete)
            GetInsertCmdOption(CmdType cmdType)
        {
            // Every flag but delete starts false, which is what the first group of types returns.
            var moveUp = false;
            var moveDown = false;
            var addBefore = false;
            var addAfter = false;
            var copyPaste = false;
            var edit = false;

            switch (cmdType)
            {
                case CmdType.Cal:
                case CmdType.Land:
                case CmdType.RGBGradient:
                case CmdType.HSVGradient:
                case CmdType.IntDev:
                    break;

                case CmdType.TakeOff:
                case CmdType.Move3D:
                case CmdType.Around:
                case CmdType.AroundH:
                case CmdType.AroundD:
                case CmdType.BezierCurve:
                case CmdType.Circle:
                {
                    // These seven types enable every action.
                    moveUp = true;
                    moveDown = true;
                    addBefore = true;
                    addAfter = true;
                    copyPaste = true;
                    edit = true;
                }
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(cmdType), cmdType, null);
            }

            // The last element, delete, is the constant true for every type this method accepts.
            return (moveUp, moveDown, addBefore, addAfter, copyPaste, edit, true);
        }
        
        /// <summary>
        /// 指令可删除吗
        /// </summary>
        /// <param name="cmdType"></param>
        /// <returns></returns>
        public static bool CanDelete(CmdType cmdType)
        {
            var result = false;
            
            switch (cmdType)
            {
                // Cal, TakeOff and Land cannot be deleted, the same three IsStaticCmd reports as
                // static; every other listed type can.
                case CmdType.Cal:
                case CmdType.TakeOff:
                case CmdType.Land:
                    break;

                case CmdType.Move3D:
                case CmdType.Around:
                case CmdType.AroundH:
                case CmdType.AroundD:
                case CmdType.BezierCurve:
                case CmdType.RGBGradient:
                case CmdType.HSVGradient:
                case CmdType.IntDev:
                case CmdType.Circle:
                {
                    result = true;
                }
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(cmdType), cmdType, null);
            }

            return result;
        }

        /// <summary>
        /// 是静态指令吗
        /// </summary>
        /// <param name="cmdType"></param>
        /// <returns></returns>
        public static bool IsStaticCmd(CmdType cmdType)
        {
            // Only Cal, TakeOff and Land are static; unknown types throw, so a new CmdType must be
            // listed here as in the three switches above.
            switch (cmdType)
            {
                case CmdType.Cal:
                    return true;
                case CmdType.TakeOff:
                    return true;
                case CmdType.Land:
                    return true;
                case CmdType.Move3D:
                    return false;
                case CmdType.Around:
                    return false;
                case CmdType.AroundH:
                    return false;
                case CmdType.AroundD:
                    return false;
                case CmdType.BezierCurve:
                    return false;
                case CmdType.Circle:
                    return false;
                case CmdType.IntDev:
                    return false;
                case CmdType.RGBGradient:
                    return false;
                case CmdType.HSVGradient:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException(nameof(cmdType), cmdType, null);
            }
        }

        /// <summary>
        /// 获取地板中心
        /// </summary>
        /// <param name="gridX"></param>
        /// <param name="gridZ"></param>
        /// <returns></returns>
        public static Vector3 GetGroundCenter(int gridX, int gridZ)
        {
            // Half the grid size on X and Z at a fixed height of -0.15, e.g. a 20 by 10 grid gives
            // (10, -0.15, 5).
            return new Vector3(gridX * 0.5f, Constant.Y_GROUND_BLOCK, gridZ * 0.5f);
        }

        /// <summary>
        /// 是否点在UI上
        /// </summary>
        /// <returns></returns>
        public static bool IsPointerOverUI()
        {
            // With no EventSystem there is no UI to hit, so the pointer counts as free.
            if (EventSystem.current == null) return false;
            if (!EventSystem.current.IsPointerOverGameObject()) return false;

            // Casts the active input module to CustomInputModule, which throws
            // InvalidCastException if another module is active; the hit counts only for an object
            // named "Blocker" or one on the UI layer.
            var go = ((CustomInputModule)EventSystem.current.currentInputModule).CurrentFocusedGameObject;
            return go.name == "Blocker" || go.layer == UILayerID;
        }

        /// <summary>
        /// 是否选中UI  如下拉框或输入框
        /// </summary>
        /// <returns></returns>
        public static bool IsSelectedUI()
        {
            // Only a selected object carrying a Dropdown, InputField or Toggle counts; any other
            // selected object, or none, gives false.
            if (EventSystem.current == null) return false;
            var go = EventSystem.current.currentSelectedGameObject;
            if (go == null) return false;

            if (go.TryGetComponent<Dropdown>(out _)) return true;
            if (go.TryGetComponent<InputField>(out _)) return true;
            if (go.TryGetComponent<Toggle>(out _)) return true;

            return false;
        }
    }
}
