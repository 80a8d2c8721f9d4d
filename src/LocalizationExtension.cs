/*
 * Turns the app's enum values and message kinds into display text by building localization keys
 * and reading them from a LocalizationComponent. Each single-value overload maps one enum value to
 * a fixed key, such as "Shape.Box", and returns the stored text, or null when the table has no
 * such key. The MessageType overload builds whole sentences from several table entries in a set
 * order: a lead clause with its first letter raised, a comma entry, a separator that depends on
 * the language, a second clause usually with its first letter lowered, and a closing punctuation
 * entry. Placeholders in those entries are filled from the extra argument. Two private helpers
 * change the case of the first character, and both require a non-empty string.
 */
using System;
using System.Linq;
using GameFramework.Localization;
using JetBrains.Annotations;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 本地化扩展相关操作
    /// </summary>
    public static class LocalizationExtension
    {
        #region 获取常规国际化文本信息
        /// <summary>
        /// 获取指定语言的国际化文本信息
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="language">文本语言</param>
        /// <returns>指定语言的国际化文本信息</returns>
        [CanBeNull]
        public static string GetString([NotNull] this LocalizationComponent localizationComponent, Language language)
        {
            // The key is built from the enum member's name, so Language.English gives
            // "Language.English". Renaming a Language member changes the key without any compile
            // error, and the lookup then returns null until the table is updated.
            var entityString = $"Language.{language}";
            // HasRawString is checked before GetString, so an absent key yields null rather than
            // whatever the component returns for a missing entry. Callers of every overload in
            // this class must be ready for null, as the CanBeNull attribute warns.
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定任务类型的国际化文本信息
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="taskType">任务类型</param>
        /// <returns>任务类型的国际化文本信息</returns>
        [CanBeNull]
        public static string GetString([NotNull] this LocalizationComponent localizationComponent, TaskType taskType)
        {
            // This uses the same naming scheme as the language lookup and has no switch. Every
            // TaskType value therefore produces a key instead of throwing. A number cast to
            // TaskType that matches no member still forms a key from its numeric text, and that
            // key is normally absent, so the result is null.
            var entityString = $"TaskType.{taskType}";
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定快捷键的国际化文本信息
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="hotKeyID">快捷键ID</param>
        /// <returns>指定快捷键的国际化文本信息</returns>
        [CanBeNull]
        public static string GetString([NotNull] this LocalizationComponent localizationComponent, HotKeyID hotKeyID)
        {
            // HotKeyID names map straight to "HotKeyID.<name>" keys. As with TaskType, no value is
            // rejected here, and an unknown one simply ends in a null result.
            var entityString = $"HotKeyID.{hotKeyID}";
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定飞行命令类型的国际化文本信息
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="cmdType">飞行命令类型</param>
        /// <returns>指定飞行命令类型的国际化文本信息</returns>
        [CanBeNull]
        public static string GetString([NotNull] this LocalizationComponent localizationComponent, CmdType cmdType)
        {
            // This switch lists the commands explicitly instead of building the key from the name.
            // Only these twelve commands have text keys. Any other value, including a member added
            // to CmdType later, throws ArgumentOutOfRangeException instead of returning null, so a
            // new command needs a new arm here and in GetEntityString(CmdType).
            var entityString = cmdType switch
            {
                CmdType.Cal => "Command.Cal",
                CmdType.TakeOff => "Command.TakeOff",
                CmdType.Land => "Command.Land",
                CmdType.Move3D => "Command.Move3D",
                CmdType.Around => "Command.Around",
                CmdType.AroundH => "Command.AroundH",
                CmdType.AroundD => "Command.AroundD",
                CmdType.IntDev => "Command.IntDev",
                CmdType.BezierCurve => "Command.BezierCurve",
                CmdType.RGBGradient => "Command.RGBGradient",
                CmdType.HSVGradient => "Command.HSVGradient",
                CmdType.Circle => "Command.Circle",
                _ => throw new ArgumentOutOfRangeException(nameof(cmdType), cmdType, null)
            };
            // This line is reached only for a listed command. A listed key that is missing from
            // the table still gives null, not an exception.
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定飞行命令类型
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="cmdType">飞行命令类型</param>
        /// <returns>指定飞行命令类型的国际化文本信息</returns>
        [CanBeNull]
        public static string GetEntityString([NotNull] this LocalizationComponent localizationComponent, CmdType cmdType)
        {
            // These keys carry the "Entity." prefix and read a separate set of entries from the
            // ones GetString(CmdType) uses, so one command can have both a display name and an
            // entity text. Unlike GetString(CmdType), an unlisted command does not throw here. It
            // falls through to an empty key, which goes through the same HasRawString check below.
            var entityString = cmdType switch
            {
                CmdType.Cal => "Entity.Command.Cal",
                CmdType.TakeOff => "Entity.Command.TakeOff",
                CmdType.Land => "Entity.Command.Land",
                CmdType.Move3D => "Entity.Command.Move3D",
                CmdType.Around => "Entity.Command.Around",
                CmdType.AroundH => "Entity.Command.AroundH",
                CmdType.AroundD => "Entity.Command.AroundD",
                CmdType.IntDev => "Entity.Command.IntDev",
                CmdType.BezierCurve => "Entity.Command.BezierCurve",
                CmdType.RGBGradient => "Entity.Command.RGBGradient",
                CmdType.HSVGradient => "Entity.Command.HSVGradient",
                CmdType.Circle => "Entity.Command.Circle",
                _ => string.Empty
            };
            // The result is null whenever the prefixed entry is absent, even when the matching
            // "Command." entry exists.
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定形状类型的国际化文本信息
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="shapeType">形状类型</param>
        /// <returns>指定形状类型的国际化文本信息</returns>
        [CanBeNull]
        public static string GetString([NotNull] this LocalizationComponent localizationComponent, ShapeType shapeType)
        {
            // Six shape kinds are covered. Any other ShapeType value throws here, and also in
            // GetEntityString(ShapeType). Because the two switches are separate, both must gain an
            // arm when a shape kind is added.
            var entityString = shapeType switch
            {
                ShapeType.Plane => "Shape.Plane",
                ShapeType.Box => "Shape.Box",
                ShapeType.Cylinder => "Shape.Cylinder",
                ShapeType.Cone => "Shape.Cone",
                ShapeType.Frustum => "Shape.Frustum",
                ShapeType.Sphere => "Shape.Sphere",

                _ => throw new ArgumentOutOfRangeException(nameof(shapeType), shapeType, null)
            };
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定特殊形状类型的国际化文本信息
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="specificShapeType">特殊形状类型</param>
        /// <returns>指定形状类型的国际化文本信息</returns>
        [CanBeNull]
        public static string GetString([NotNull] this LocalizationComponent localizationComponent, SpecificShapeType specificShapeType)
        {
            // Only CircleRing is mapped. Every other SpecificShapeType value throws
            // ArgumentOutOfRangeException, so each new special shape needs an arm here and in
            // GetEntityString(SpecificShapeType).
            var entityString = specificShapeType switch
            {
                SpecificShapeType.CircleRing => "SpecificShape.CircleRing",

                _ => throw new ArgumentOutOfRangeException(nameof(specificShapeType), specificShapeType, null)
            };
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定形状类型
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="shapeType">形状类型</param>
        /// <returns>指定形状类型的国际化文本信息</returns>
        [CanBeNull]
        public static string GetEntityString([NotNull] this LocalizationComponent localizationComponent, ShapeType shapeType)
        {
            // This is the "Entity." variant of the shape lookup. It differs from
            // GetEntityString(CmdType) in that an unlisted shape throws instead of falling back to
            // an empty key.
            var entityString = shapeType switch
            {
                ShapeType.Plane => "Entity.Shape.Plane",
                ShapeType.Box => "Entity.Shape.Box",
                ShapeType.Cylinder => "Entity.Shape.Cylinder",
                ShapeType.Cone => "Entity.Shape.Cone",
                ShapeType.Frustum => "Entity.Shape.Frustum",
                ShapeType.Sphere => "Entity.Shape.Sphere",

                _ => throw new ArgumentOutOfRangeException(nameof(shapeType), shapeType, null)
            };
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定特殊形状类型
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="specificShapeType">特殊形状类型</param>
        /// <returns>指定形状类型的国际化文本信息</returns>
        [CanBeNull]
        public static string GetEntityString([NotNull] this LocalizationComponent localizationComponent, SpecificShapeType specificShapeType)
        {
            // This mirrors the special-shape display lookup with the "Entity." prefix. CircleRing
            // is again the only accepted value.
            var entityString = specificShapeType switch
            {
                SpecificShapeType.CircleRing => "Entity.SpecificShape.CircleRing",

                _ => throw new ArgumentOutOfRangeException(nameof(specificShapeType), specificShapeType, null)
            };
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定操作的国际化文本信息
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="operation">操作</param>
        /// <returns>指定操作的国际化文本信息</returns>
        [CanBeNull]
        public static string GetString([NotNull] this LocalizationComponent localizationComponent, Operation operation)
        {
            // Operation.None has its own key, so the idle state also returns text rather than
            // null, provided the table contains "Operation.None". Every value not listed here
            // throws.
            var entityString = operation switch
            {
                Operation.None => "Operation.None",
                Operation.MovingDrone => "Operation.MovingDrone",
                Operation.MovingCmd => "Operation.MovingCmd",
                Operation.MovingShape => "Operation.MovingShape",
                Operation.MovingShapePoint => "Operation.MovingShapePoint",
                Operation.MovingBezierPoint => "Operation.MovingBezierPoint",
                Operation.AudioEdit => "Operation.AudioEdit",
                _ => throw new ArgumentOutOfRangeException(nameof(operation), operation, null)
            };
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定模式的国际化文本信息
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="mode">模式</param>
        /// <returns>指定模式的国际化文本信息</returns>
        [CanBeNull]
        public static string GetString([NotNull] this LocalizationComponent localizationComponent, Mode mode)
        {
            // The three layout modes map one-to-one to "Mode.<name>" keys. A fourth Mode member
            // would throw until an arm is added.
            var entityString = mode switch
            {
                Mode.Tile => "Mode.Tile",
                Mode.SingleDiagonal => "Mode.SingleDiagonal",
                Mode.DoubleDiagonal => "Mode.DoubleDiagonal",
                _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, null)
            };
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定形状枢轴的国际化文本信息
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="shapePivot">形状枢轴</param>
        /// <returns>指定模式型状枢轴的国际化文本信息</returns>
        [CanBeNull]
        public static string GetString([NotNull] this LocalizationComponent localizationComponent, ShapePivot shapePivot)
        {
            // All seven pivot positions, including Center, have keys. The returned text is null
            // only when an entry is missing from the table, never for a listed pivot being
            // unsupported.
            var entityString = shapePivot switch
            {
                ShapePivot.Center => "ShapePivot.Center",
                ShapePivot.Top => "ShapePivot.Top",
                ShapePivot.Bottom => "ShapePivot.Bottom",
                ShapePivot.Left => "ShapePivot.Left",
                ShapePivot.Right => "ShapePivot.Right",
                ShapePivot.Front => "ShapePivot.Front",
                ShapePivot.Back => "ShapePivot.Back",
                _ => throw new ArgumentOutOfRangeException(nameof(shapePivot), shapePivot, null)
            };
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定电池电量的国际化文本信息
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="batteryPower">电池电量</param>
        /// <returns>指定电池电量的国际化文本信息</returns>
        [CanBeNull]
        public static string GetString([NotNull] this LocalizationComponent localizationComponent, BatteryPower batteryPower)
        {
            // BatteryPower.None is mapped like the other levels, so a device with no reading still
            // gets a text such as the one stored under "BatteryPower.None".
            var entityString = batteryPower switch
            {
                BatteryPower.High => "BatteryPower.High",
                BatteryPower.Medium => "BatteryPower.Medium",
                BatteryPower.Low => "BatteryPower.Low",
                BatteryPower.None => "BatteryPower.None",
                _ => throw new ArgumentOutOfRangeException(nameof(batteryPower), batteryPower, null)
            };
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定无人机状态的国际化文本信息
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="itemStatus">无人机状态</param>
        /// <returns>指定无人机状态的国际化文本信息</returns>
        [CanBeNull]
        public static string GetString([NotNull] this LocalizationComponent localizationComponent, ItemStatus itemStatus)
        {
            // These three connection states are the only accepted ItemStatus values. Anything else
            // throws ArgumentOutOfRangeException with the offending value attached.
            var entityString = itemStatus switch
            {
                ItemStatus.Unconnect => "ItemStatus.Unconnect",
                ItemStatus.Connected => "ItemStatus.Connected",
                ItemStatus.Disconnect => "ItemStatus.Disconnect",
                _ => throw new ArgumentOutOfRangeException(nameof(itemStatus), itemStatus, null)
            };
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定信号质量的国际化文本信息
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="signalQuality">信号质量</param>
        /// <returns>信号质量的国际化文本信息</returns>
        [CanBeNull]
        public static string GetString([NotNull] this LocalizationComponent localizationComponent, SignalQuality signalQuality)
        {
            // Signal levels follow the same four-step layout as battery levels, with None given
            // its own entry.
            var entityString = signalQuality switch
            {
                SignalQuality.High => "SignalQuality.High",
                SignalQuality.Medium => "SignalQuality.Medium",
                SignalQuality.Low => "SignalQuality.Low",
                SignalQuality.None => "SignalQuality.None",
                _ => throw new ArgumentOutOfRangeException(nameof(signalQuality), signalQuality, null)
            };
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定校验状态的国际化文本信息
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="checksumStatus">校验状态</param>
        /// <returns>指定校验状态的国际化文本信息</returns>
        [CanBeNull]
        public static string GetString([NotNull] this LocalizationComponent localizationComponent, ChecksumStatus checksumStatus)
        {
            // Each checksum state, including the in-progress Sending state, has a key. A status
            // screen can therefore show text for every stage without special-casing any of them.
            var entityString = checksumStatus switch
            {
                ChecksumStatus.None => "ChecksumStatus.None",
                ChecksumStatus.Sending => "ChecksumStatus.Sending",
                ChecksumStatus.Fail => "ChecksumStatus.Fail",
                ChecksumStatus.Success => "ChecksumStatus.Success",
                _ => throw new ArgumentOutOfRangeException(nameof(checksumStatus), checksumStatus, null)
            };
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定中继状态的国际化文本信息
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="relayState">中继状态</param>
        /// <returns>中继状态的国际化文本信息</returns>
        [CanBeNull]
        public static string GetString([NotNull] this LocalizationComponent localizationComponent, RelayState relayState)
        {
            // Relay state None, Normal and Abnormal each read their own entry. Other values throw.
            var entityString = relayState switch
            {
                RelayState.None => "RelayState.None",
                RelayState.Normal => "RelayState.Normal",
                RelayState.Abnormal => "RelayState.Abnormal",
                _ => throw new ArgumentOutOfRangeException(nameof(relayState), relayState, null)
            };
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定Wifi状态的国际化文本信息
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="wifiStatus">Wifi状态</param>
        /// <returns>Wifi状态的国际化文本信息</returns>
        [CanBeNull]
        public static string GetString([NotNull] this LocalizationComponent localizationComponent, WifiStatus wifiStatus)
        {
            // Wi-Fi states keep their full member names in the key, for example
            // "WifiStatus.WifiOn".
            var entityString = wifiStatus switch
            {
                WifiStatus.WifiNo => "WifiStatus.WifiNo",
                WifiStatus.WifiOn => "WifiStatus.WifiOn",
                WifiStatus.WifiOff => "WifiStatus.WifiOff",
                _ => throw new ArgumentOutOfRangeException(nameof(wifiStatus), wifiStatus, null)
            };
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定通讯方式的国际化文本信息
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="commType">通讯方式</param>
        /// <returns>通讯方式的国际化文本信息</returns>
        [CanBeNull]
        public static string GetString([NotNull] this LocalizationComponent localizationComponent, CommType commType)
        {
            // Every arm mirrors the member name except MIX, whose key is written "CommType.Mix".
            // The table entry must match the string shown here, because this key is not derived
            // from the enum name.
            var entityString = commType switch
            {
                CommType.Wifi => "CommType.Wifi",
                CommType.UWB => "CommType.UWB",
                CommType.USB => "CommType.USB",
                CommType.MIX => "CommType.Mix",
                _ => throw new ArgumentOutOfRangeException(nameof(commType), commType, null)
            };
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }

        /// <summary>
        /// 获取指定案例类型的国际化文本信息
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="caseType">案例类型</param>
        /// <returns>案例类型的国际化文本信息</returns>
        [CanBeNull]
        public static string GetString([NotNull] this LocalizationComponent localizationComponent, CaseType caseType)
        {
            // Only the Design and OnlyExecute case kinds are accepted. Any other CaseType value
            // throws.
            var entityString = caseType switch
            {
                CaseType.Design => "CaseType.Design",
                CaseType.OnlyExecute => "CaseType.OnlyExecute",
                _ => throw new ArgumentOutOfRangeException(nameof(caseType), caseType, null)
            };
            return localizationComponent.HasRawString(entityString) ? localizationComponent.GetString(entityString) : null;
        }
        #endregion

        #region 获取消息类型国际化文本信息
        /// <summary>
        /// 获取指定消息类型的国际化文本信息
        /// </summary>
        /// <param name="localizationComponent">当前的国际化组件</param>
        /// <param name="msgType">消息类型</param>
        /// <param name="arg">参数信息</param>
        /// <returns>指定消息类型的国际化文本信息</returns>
        [CanBeNull]
        public static string GetString([NotNull] this LocalizationComponent localizationComponent, MessageType msgType, object arg = null)
        {
            // The separator placed after each comma entry is a single space when the global
            // component's language is English, and empty otherwise. The separator is read from
            // GameEntry.LocalizationComponent, not from the localizationComponent parameter, so it
            // follows the app-wide language even if a different component is passed in.
            var entityString = GameEntry.LocalizationComponent.Language == Language.English ? " " : "";
            // Each arm returns a finished sentence. Arms that test arg's type use break when the
            // test fails, and control then reaches the throw after the switch. A missing or
            // wrongly typed argument therefore surfaces as ArgumentOutOfRangeException naming
            // msgType, not as a formatting error.
            switch (msgType)
            {
                // This is the two-clause pattern most arms use: lead clause, comma entry,
                // separator, second clause with its first letter lowered, exclamation entry. For
                // example, if the entries held "Login failed" and "User name or password is empty"
                // and the language were English, the result would be "Login failed, user name or
                // password is empty!".
                case MessageType.LoginFail01:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.LoginFail"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UserNameOrPwdEmpty"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This uses the same lead clause as LoginFail01. Only the reason clause differs:
                // it reads the error entry instead of the empty-field entry.
                case MessageType.LoginFail02:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.LoginFail"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UserNameOrPwdError"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This is the single-clause pattern: one entry with its first character raised,
                // then the exclamation entry. No separator is needed because nothing follows a
                // comma.
                case MessageType.LoginSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.LoginSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                    #region 配置数据
                // The reason comes first and the consequence second. The empty-name entry leads,
                // and the "unable to create" entry follows in lower case.
                case MessageType.UnableNewCase01:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.CaseNameEmpty"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UnableNewCase"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This is a plain success notice that reads one entry and closes with the
                // exclamation entry.
                case MessageType.NewCaseSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.NewCaseSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This has the same single-clause form as the new-case notice, but reads the
                // open-success entry.
                case MessageType.OpenCaseSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.OpenCaseSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This confirms that the take-off command was sent. It is a single entry plus the
                // exclamation entry.
                case MessageType.SendTakeOffCmd:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.SendTakeOffCmd"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This confirms that the land command was sent, using the same form as the
                // take-off notice.
                case MessageType.SendLandCmd:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.SendLandCmd"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // The fence-breach entry leads and the auto-land entry follows it after the comma
                // and separator, with its first letter lowered.
                case MessageType.SendEfenceLandCmd:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.BeyondEfence"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.AutoLand"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This notice reports that sending the frame task was cancelled. It uses the
                // single-clause form.
                case MessageType.CancelSendFrmTask:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.CancelSendFrmTask"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This is the completion counterpart of the cancel notice above, in the same
                // single-clause form.
                case MessageType.CompletedSendFrmTask:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.CompletedSendFrmTask"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // The checksum failure is explained by the empty-checksum entry, which becomes the
                // second clause.
                case MessageType.ChecksumFail01:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.ChecksumFail"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.ChecksumEmpty"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This is a one-entry failure notice for the RGB command.
                case MessageType.SendRGBCmdFail:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.SendRGBCmdFail"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This notice reports that the frame task has been sent. It uses the single-clause
                // form.
                case MessageType.SendFrmTask:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.SendFrmTask"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                    #endregion 配置数据

                    #region 通用提示
                // The prompt closes with the question entry instead of the exclamation entry,
                // which turns the unsaved-case warning into a yes/no question.
                case MessageType.WhetherSaveCase:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.CaseNotSaved"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.WhetherSaveCase"))}{localizationComponent.GetString("Message.Punctuation.Question")}";

                // This is a plain single-clause notice.
                case MessageType.CannotDelCurCase:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.CannotDelCurCase"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // The case name is placed into the WhetherDelCase entry with string.Format, so
                // that entry needs a {0} placeholder. The formatted clause then has its first
                // character lowered. If the entry begins with {0}, that character comes from the
                // case name itself, so a name "Demo" in that position would show as "demo".
                case MessageType.WhetherDelCase:
                    if (arg is string caseName)
                    {
                        var whetherDelCase = string.Format(localizationComponent.GetString("Message.WhetherDelCase"), caseName);
                        return $"{ToFirstUpper(localizationComponent.GetString("Message.CannotRecoveredCase"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(whetherDelCase)}{localizationComponent.GetString("Message.Punctuation.Question")}";
                    }
                    // A non-string arg, including null, leaves the switch here and ends at the
                    // throw after it.
                    break;

                // This is a one-clause exit prompt that ends with the question entry.
                case MessageType.WhetherExitModule:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.WhetherExitModule"))}{localizationComponent.GetString("Message.Punctuation.Question")}";

                // The second clause is inserted without ToFirstLower, so the exit question keeps
                // whatever casing the table stores for it.
                case MessageType.WhetherExitModule01:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.CommIsRunning"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{localizationComponent.GetString("Message.WhetherExitModule")}{localizationComponent.GetString("Message.Punctuation.Question")}";

                // arg must be a boxed int. A long, short or float fails the pattern and falls to
                // the throw. For example, 100 fills the {0} in MaxDroneCount, and that clause
                // becomes the lower-cased reason after "add drone failed".
                case MessageType.AddDroneFail01:
                    if (arg is int maxDrone)
                    {
                        var maxDroneCount = string.Format(localizationComponent.GetString("Message.MaxDroneCount"), maxDrone);
                        return $"{ToFirstUpper(localizationComponent.GetString("Message.AddDroneFail"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(maxDroneCount)}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    }
                    break;

                // This has the same lead clause as AddDroneFail01, but explains the failure with
                // the no-valid-position entry, which needs no argument.
                case MessageType.AddDroneFail02:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.AddDroneFail"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UnableGetValidPos"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This mirrors the drone limit case. The int limit fills MaxShapeCount, which then
                // follows the add-shape-failed clause.
                case MessageType.AddShapeFail01:
                    if (arg is int maxShape)
                    {
                        var maxShapeCount = string.Format(localizationComponent.GetString("Message.MaxShapeCount"), maxShape);
                        return $"{ToFirstUpper(localizationComponent.GetString("Message.AddShapeFail"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(maxShapeCount)}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    }
                    break;

                // The minimum count, for example 1, fills MinDroneCount and explains why deletion
                // is refused. A non-int arg falls through to the throw.
                case MessageType.CannotDelDrone:
                    if (arg is int minDrone)
                    {
                        var minDroneCount = string.Format(localizationComponent.GetString("Message.MinDroneCount"), minDrone);
                        return $"{ToFirstUpper(localizationComponent.GetString("Message.CannotDelDrone"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(minDroneCount)}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    }
                    break;

                // A missing case is reported as the second clause after the open-failed lead.
                case MessageType.OpenCaseFail:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.OpenCaseFail"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.NotFindCase"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // The warning about an unrecoverable record leads. The delete question follows in
                // lower case and the sentence closes with the question entry.
                case MessageType.WhetherDelDeviceRecord:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.CannotRecoveredRecord"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.WhetherDelDeviceRecord"))}{localizationComponent.GetString("Message.Punctuation.Question")}";

                // Here the formatted text leads the sentence. The device number fills
                // DeviceNotOnline's placeholder, and ToFirstUpper raises its first character
                // before the "unable to light" clause is appended.
                case MessageType.UnableLight01:
                    if (arg is int lightId)
                    {
                        var disConnectFail = string.Format(localizationComponent.GetString("Message.DeviceNotOnline"), lightId);
                        return $"{ToFirstUpper(disConnectFail)}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UnableLight"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    }
                    break;

                // This follows the same structure as UnableLight01, with the land clause appended
                // instead. It reuses the DeviceNotOnline entry with the device number from arg.
                case MessageType.UnableLand01:
                    if (arg is int landId)
                    {
                        var disConnectLand = string.Format(localizationComponent.GetString("Message.DeviceNotOnline"), landId);
                        return $"{ToFirstUpper(disConnectLand)}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UnableLand"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    }
                    break;

                // The lead clause says a frame task is being sent. Together with UnableLand03 it
                // shares the "unable to land" ending and varies only the reason.
                case MessageType.UnableLand02:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.SendingFrmTask"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UnableLand"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // The reason here is that no device is online. It needs no argument.
                case MessageType.UnableLand03:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.NoneDeviceOnline"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UnableLand"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This is the first of four take-off refusals. They all end with the "unable to
                // take off" clause and differ only in the lead reason, here a frame task in
                // progress.
                case MessageType.UnableTakeOff01:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.SendingFrmTask"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UnableTakeOff"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // The reason here is that communication has not started.
                case MessageType.UnableTakeOff02:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.CommNotStart"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UnableTakeOff"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // The reason here is that no device is online. It reuses the same entry as
                // UnableLand03.
                case MessageType.UnableTakeOff03:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.NoneDeviceOnline"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UnableTakeOff"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // The reason here is that every checksum failed.
                case MessageType.UnableTakeOff04:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.AllChecksumFail"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UnableTakeOff"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This single-clause notice covers two conditions with one entry, whose key names
                // both.
                case MessageType.UnopenedOrNotCalCompleted:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.UnopenedOrNotCalCompleted"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // The checksum-failure lead is followed by a resend question, so the message
                // closes with the question entry rather than the exclamation entry.
                case MessageType.WhetherResendFrmTask01:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.ChecksumFail"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.WhetherResendFrmTask"))}{localizationComponent.GetString("Message.Punctuation.Question")}";

                // This is the same resend question as WhetherResendFrmTask01, with the
                // sending-in-progress lead instead of the checksum failure.
                case MessageType.WhetherResendFrmTask02:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.SendingFrmTask"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.WhetherResendFrmTask"))}{localizationComponent.GetString("Message.Punctuation.Question")}";

                // This is a one-entry serial-port failure notice.
                case MessageType.OpenSerialFail:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.OpenSerialFail"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This closes with the question entry although the body reports that sending is
                // impossible. The lead clause is the combined "no device online or checksum
                // success" entry.
                case MessageType.UnableSendFrmTask01:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.NoneDeviceOnlineOrChecksumSuccess"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UnableSendFrmTask"))}{localizationComponent.GetString("Message.Punctuation.Question")}";

                // This has the same "unable to send" second clause as UnableSendFrmTask01. The
                // lead reason here is that communication has not started.
                case MessageType.UnableSendFrmTask02:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.CommNotStart"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UnableSendFrmTask"))}{localizationComponent.GetString("Message.Punctuation.Question")}";

                // This is a one-entry frame send failure notice.
                case MessageType.SendFrmFail:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.SendFrmFail"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This is a one-entry notice that the communication type cannot be switched.
                case MessageType.UnableSwitchCommType:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.UnableSwitchCommType"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // The "not all devices online" lead is followed by the lowered continue question,
                // and the message ends with the question entry.
                case MessageType.WhetherContinueSendFrmTask:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.NotAllDeviceOnline"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.WhetherContinueSendFrmTask"))}{localizationComponent.GetString("Message.Punctuation.Question")}";

                // The continue-take-off clause is appended without ToFirstLower, so it keeps its
                // stored casing.
                case MessageType.WhetherContinueSendTakeOffCmd:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.NotAllCheckSuccess"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{localizationComponent.GetString("Message.WhetherContinueSendTakeOffCmd")}{localizationComponent.GetString("Message.Punctuation.Question")}";

                // The braces give this arm its own scope for deviceIds and the strings built from
                // it. arg is expected to be an int[] of device numbers.
                case MessageType.WhetherResendTakeOffCmd:
                    {
                        var deviceIds = arg as int[];
                        // The device numbers are joined with single spaces and wrapped in the
                        // parenthesis, label and colon entries. For example, {3, 7} yields
                        // LeftParen + DeviceNumbersAre + Colon + "3 7" + RightParen.
                        var arrayStr = $"{localizationComponent.GetString("Message.Punctuation.LeftParen")}{localizationComponent.GetString("Message.DeviceNumbersAre")}{localizationComponent.GetString("Message.Punctuation.Colon")}{string.Join(" ", deviceIds)}{localizationComponent.GetString("Message.Punctuation.RightParen")}";
                        // The bracketed list fills the {0} placeholder of SomeDeviceIsNotRunning,
                        // so the device numbers appear wherever the translation places them.
                        var someDeviceNotRunning = string.Format(localizationComponent.GetString("Message.SomeDeviceIsNotRunning"), arrayStr);
                        // This message has three clauses, each after a comma entry and the
                        // separator: the devices-not-running clause, the take-off-stopped clause,
                        // and the continue question. Only the first has its case changed.
                        return $"{ToFirstUpper(someDeviceNotRunning)}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{localizationComponent.GetString("Message.TakeOffIsStopped")}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{localizationComponent.GetString("Message.WhetherContinueSendTakeOffCmd")}{localizationComponent.GetString("Message.Punctuation.Question")}";
                    }

                // This is a one-entry Wi-Fi connection failure notice.
                case MessageType.ConnWifiFail01:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.ConnWifiFail"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // The not-found lead is followed by the connection-failed entry with its casing
                // unchanged, because ToFirstLower is not applied to it.
                case MessageType.ConnWifiFail02:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.FindNotWifi"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{localizationComponent.GetString("Message.ConnWifiFail")}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    #endregion 通用提示

                    #region 配置案例相关
                // This is a one-entry success notice for saving the current case.
                case MessageType.SaveCaseSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.SaveCaseSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This confirms a save-as-new and has the same form as the save notice.
                case MessageType.SaveCaseAsNewSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.SaveCaseAsNewSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This reports a cancelled import in the single-clause form.
                case MessageType.CancelImportCase:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.CancelImportCase"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // The imported case name is passed to the generic GetString overload as its single
                // argument. That overload fills the name into the entry's text, and the result
                // then goes through string.Format before its first letter is raised. A non-string
                // arg breaks to the throw.
                case MessageType.ImportCaseSuccessful:
                    if (arg is string importCaseName)
                    {
                        return $"{ToFirstUpper(string.Format(localizationComponent.GetString<string>("Message.ImportCaseSuccessful", importCaseName)))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    }
                    break;

                // This is a one-entry import failure notice.
                case MessageType.ImportCaseFail:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.ImportCaseFail"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This reports a cancelled export in the single-clause form.
                case MessageType.CancelExportCase:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.CancelExportCase"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // The export path fills the {0} in ExportCaseSuccessful. Because the path leads
                // the sentence, ToFirstUpper affects it only if the entry begins with the
                // placeholder.
                case MessageType.ExportCaseSuccessful:
                    if (arg is string exportCasePath)
                    {
                        return $"{ToFirstUpper(string.Format(localizationComponent.GetString("Message.ExportCaseSuccessful"), exportCasePath))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    }
                    break;

                // This is the same path-filling form as the case export, but it reads the item
                // export entry.
                case MessageType.ExportItemSuccessful:
                    if (arg is string exportItemPath)
                    {
                        return $"{ToFirstUpper(string.Format(localizationComponent.GetString("Message.ExportItemSuccessful"), exportItemPath))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    }
                    break;

                // This is a one-entry export failure notice.
                case MessageType.ExportCaseFail:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.ExportCaseFail"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This reports a cancelled command export in the single-clause form.
                case MessageType.CancelExportAsCmd:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.CancelExportAsCmd"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // The written CSV path fills ExportAsCmdSuccessful's placeholder. A non-string arg
                // breaks to the throw.
                case MessageType.ExportAsCmdSuccessful:
                    if (arg is string exportCsvPath)
                    {
                        return $"{ToFirstUpper(string.Format(localizationComponent.GetString("Message.ExportAsCmdSuccessful"), exportCsvPath))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    }
                    break;

                // This is a one-entry command export failure notice.
                case MessageType.ExportAsCmdFail:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.ExportAsCmdFail"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    #endregion 配置案例相关

                    #region 阵型设计相关
                // The formation design notices below all use the single-clause form, one entry
                // plus the exclamation entry, and ignore arg.
                case MessageType.AddDroneSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.AddDroneSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This confirms a duplicated drone.
                case MessageType.DupDroneSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.DupDroneSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This confirms a deleted drone.
                case MessageType.DelDroneSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.DelDroneSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This confirms a changed drone number.
                case MessageType.ModifyNumberSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.ModifyNumberSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                #endregion 阵型设计相关

                    #region 飞行命令相关
                // The flight command notices below use the same single-clause form and ignore arg.
                case MessageType.CopyCmdSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.CopyCmdSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This confirms that command values were pasted onto an existing command.
                case MessageType.PasteCmdValueSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.PasteCmdValueSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This confirms that a command was pasted as a new command.
                case MessageType.PasteCmdAsNewSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.PasteCmdAsNewSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This confirms an inserted command.
                case MessageType.InsertCmdSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.InsertCmdSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This confirms a deleted command.
                case MessageType.DelCmdSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.DelCmdSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // Shape notices share the command region. This one confirms an added shape.
                case MessageType.AddShapeSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.AddShapeSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This confirms a duplicated shape.
                case MessageType.DupShapeSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.DupShapeSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This confirms a deleted shape.
                case MessageType.DelShapeSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.DelShapeSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    #endregion 飞行命令相关

                    #region 操作相关
                // The progress messages below end with the Dots entry instead of an exclamation
                // mark. Here arg is unboxed directly with a cast, so it must be a boxed int. Any
                // other type throws InvalidCastException, and null throws NullReferenceException,
                // both before any text is built.
                case MessageType.IsSendingFrmTask:
                    var resendTimes = (int)arg;
                    switch (resendTimes)
                    {
                        // Zero or a negative count selects the plain sending text. For example, 0
                        // gives the IsSendingFrmTask entry followed by the Dots entry.
                        case <= 0:
                            return $"{ToFirstUpper(localizationComponent.GetString("Message.IsSendingFrmTask"))}{localizationComponent.GetString("Message.Punctuation.Dots")}";
                        // A positive count, for example 3, fills the {0} of IsResendFrmTask. The
                        // resulting sentence's first letter is raised and the Dots entry is
                        // appended.
                        default:
                            return $"{ToFirstUpper(string.Format(localizationComponent.GetString("Message.IsResendFrmTask"), resendTimes))}{localizationComponent.GetString("Message.Punctuation.Dots")}";
                    }

                // This is a progress text for the checksum check, in the dotted single-clause
                // form.
                case MessageType.IsCheckingChecksum:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.IsCheckingChecksum"))}{localizationComponent.GetString("Message.Punctuation.Dots")}";

                // This is a generic loading text, also with the Dots entry.
                case MessageType.IsLoading:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.IsLoading"))}{localizationComponent.GetString("Message.Punctuation.Dots")}";

                // The one-key calibration refusal has two variants. Here the reason is that
                // communication has not started, and the "unable to calibrate" clause follows in
                // lower case.
                case MessageType.UnableOneKeyCal01:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.CommNotStart"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UnableOneKeyCal"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This gives the same refusal as UnableOneKeyCal01, with an incorrect
                // communication type as the reason.
                case MessageType.UnableOneKeyCal02:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.InCorrectCommunType"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UnableOneKeyCal"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This calibration failure is explained by a missing acknowledgement.
                case MessageType.OneKeyCalFail01:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.NoneAck"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.OneKeyCalFail"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This calibration failure is explained by a timeout instead.
                case MessageType.OneKeyCalFail02:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.OneKeyTimeOut"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.OneKeyCalFail"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This is a one-entry calibration success notice.
                case MessageType.OneKeySuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.OneKeySuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This is a dotted progress text shown while calibration runs.
                case MessageType.IsOneKeyCalling:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.IsOneKeyCalling"))}{localizationComponent.GetString("Message.Punctuation.Dots")}";

                // This is a one-entry notice for abnormal numeric values.
                case MessageType.NumericAnomalies:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.NumericAnomalies"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This is a one-entry notice that the USB link is not open.
                case MessageType.UsbUnopened:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.UsbUnopened"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // The running-communication lead is followed by the switch-case question with its
                // stored casing kept, and the message ends with the question entry.
                case MessageType.WhetherContinueSwitchCase:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.CommIsRunning"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{localizationComponent.GetString("Message.WhetherContinueSwitchCase")}{localizationComponent.GetString("Message.Punctuation.Question")}";

                // This has the same lead as the case-switch prompt, with the question about
                // switching the communication channel instead.
                case MessageType.WhetherContinueSwitchCommun:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.CommIsRunning"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{localizationComponent.GetString("Message.WhetherContinueSwitchCommun")}{localizationComponent.GetString("Message.Punctuation.Question")}";

                // This reports a cancelled audio import in the single-clause form.
                case MessageType.CancelImportAudio:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.CancelImportAudio"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This is a dotted progress text for connecting to Wi-Fi.
                case MessageType.IsCnctWifi:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.IsCnctWifi"))}{localizationComponent.GetString("Message.Punctuation.Dots")}";

                // This is a dotted progress text for importing audio.
                case MessageType.IsImportAudio:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.IsImportAudio"))}{localizationComponent.GetString("Message.Punctuation.Dots")}";

                // This reads the IsCnctWifi entry, the same entry as the IsCnctWifi case above, so
                // editing that entry changes both messages.
                case MessageType.IsLoadAudioTex:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.IsCnctWifi"))}{localizationComponent.GetString("Message.Punctuation.Dots")}";

                // This is a plain audio import failure with no reason clause.
                case MessageType.ImportAudioFail:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.ImportAudioFail"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // The float limit is formatted with "F", which uses the current culture's default
                // number of decimals and decimal mark, and an "M" is appended. For example, 0.5
                // gives "0.50M" under a two-decimal culture. A double or int arg fails the pattern
                // and reaches the throw.
                case MessageType.ImportAudioFail01:
                    if (arg is float audioMinSize)
                    {
                        var minAudioSize = string.Format(localizationComponent.GetString("Message.MinAudioSize"), $"{audioMinSize:F}M");
                        return $"{ToFirstUpper(localizationComponent.GetString("Message.ImportAudioFail"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(minAudioSize)}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    }
                    break;

                // This is the upper size bound counterpart of ImportAudioFail01, formatted the
                // same way with the "M" suffix.
                case MessageType.ImportAudioFail02:
                    if (arg is float audioMaxSize)
                    {
                        var maxAudioSize = string.Format(localizationComponent.GetString("Message.MaxAudioSize"), $"{audioMaxSize:F}M");
                        return $"{ToFirstUpper(localizationComponent.GetString("Message.ImportAudioFail"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(maxAudioSize)}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    }
                    break;

                // Durations use the same "F" formatting with an "s" suffix. For example, 2 gives
                // "2.00s" in the MinAudioTime clause under a two-decimal culture.
                case MessageType.ImportAudioFail03:
                    if (arg is float audioMinTime)
                    {
                        var minAudioTime = string.Format(localizationComponent.GetString("Message.MinAudioTime"), $"{audioMinTime:F}s");
                        return $"{ToFirstUpper(localizationComponent.GetString("Message.ImportAudioFail"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(minAudioTime)}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    }
                    break;

                // This is the upper duration bound, in the same form as the minimum case.
                case MessageType.ImportAudioFail04:
                    if (arg is float audioMaxTime)
                    {
                        var maxAudioTime = string.Format(localizationComponent.GetString("Message.MaxAudioTime"), $"{audioMaxTime:F}s");
                        return $"{ToFirstUpper(localizationComponent.GetString("Message.ImportAudioFail"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(maxAudioTime)}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    }
                    break;

                // This is a one-entry audio load failure notice.
                case MessageType.LoadAudioFail:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.LoadAudioFail"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This is a dotted progress text for loading audio.
                case MessageType.IsLoadAudio:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.IsLoadAudio"))}{localizationComponent.GetString("Message.Punctuation.Dots")}";

                // The file name is wrapped in the table's opening and closing quote entries before
                // formatting. The quote marks therefore follow the current language rather than
                // being fixed characters.
                case MessageType.WhetherDelOrgAudio:
                    if (arg is string audioOrgName)
                    {
                        audioOrgName = localizationComponent.GetString("Message.Punctuation.UpperQuote") + audioOrgName + localizationComponent.GetString("Message.Punctuation.LowerQuote");
                        // The quoted name goes to the generic GetString overload as its argument,
                        // and the filled delete question closes with the question entry.
                        return $"{ToFirstUpper(string.Format(localizationComponent.GetString<string>("Message.WhetherDelOrgAudio", audioOrgName)))}{localizationComponent.GetString("Message.Punctuation.Question")}";
                    }
                    break;

                // This is the same quoted delete question, preceded by a lead clause saying the
                // audio is linked to another case. The question becomes the lowered second clause.
                case MessageType.WhetherDelOrgAudio01:
                    if (arg is string audioOrgName01)
                    {
                        audioOrgName01 = localizationComponent.GetString("Message.Punctuation.UpperQuote") + audioOrgName01 + localizationComponent.GetString("Message.Punctuation.LowerQuote");
                        var whetherDelOrgAudio = string.Format(localizationComponent.GetString<string>("Message.WhetherDelOrgAudio", audioOrgName01));
                        return $"{ToFirstUpper(localizationComponent.GetString("Message.AudLinkedOtherCase"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(whetherDelOrgAudio)}{localizationComponent.GetString("Message.Punctuation.Question")}";
                    }
                    break;

                // A clipped audio name is quoted the same way and fills the WhetherDelClipAudio
                // entry.
                case MessageType.WhetherDelClipAudio:
                    if (arg is string audioClipName)
                    {
                        audioClipName = localizationComponent.GetString("Message.Punctuation.UpperQuote") + audioClipName + localizationComponent.GetString("Message.Punctuation.LowerQuote");
                        return $"{ToFirstUpper(string.Format(localizationComponent.GetString<string>("Message.WhetherDelClipAudio", audioClipName)))}{localizationComponent.GetString("Message.Punctuation.Question")}";
                    }
                    break;

                // This reports that the current audio was deleted. It quotes the name and ends
                // with the exclamation entry rather than a question.
                case MessageType.CurAudioBeenDel:
                    if (arg is string currAudioName)
                    {
                        currAudioName = localizationComponent.GetString("Message.Punctuation.UpperQuote") + currAudioName + localizationComponent.GetString("Message.Punctuation.LowerQuote");
                        return $"{ToFirstUpper(string.Format(localizationComponent.GetString<string>("Message.CurAudioBeenDel", currAudioName)))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    }
                    break;

                // This is a one-entry notice that no audio was found.
                case MessageType.NotFindAudio:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.NotFindAudio"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This is a plain audio save failure with no reason clause.
                case MessageType.SaveAudioFail:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.SaveAudioFail"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This is a dotted progress text for saving audio.
                case MessageType.IsSaveAudio:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.IsSaveAudio"))}{localizationComponent.GetString("Message.Punctuation.Dots")}";

                // This reuses the MinAudioTime entry from the import checks. A trimmed clip
                // shorter than the float limit, for example 1.5 giving "1.50s", explains the save
                // failure.
                case MessageType.SaveAudioFail01:
                    if (arg is float cutAudioMinTime)
                    {
                        var minAudioTime = string.Format(localizationComponent.GetString("Message.MinAudioTime"), $"{cutAudioMinTime:F}s");
                        return $"{ToFirstUpper(localizationComponent.GetString("Message.SaveAudioFail"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(minAudioTime)}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    }
                    break;

                // The unsaved-audio lead is followed by the lowered exit question, which closes
                // with the question entry.
                case MessageType.WhetherExitCutAudio:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.NotSaveAudio"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.WhetherExitCutAudio"))}{localizationComponent.GetString("Message.Punctuation.Question")}";

                // The bound audio name fills AlreadyBindAudio's placeholder without the quote
                // entries that the delete prompts use.
                case MessageType.AlreadyBindAudio:
                    if (arg is string alreadyBindAudioName)
                    {
                        return $"{ToFirstUpper(string.Format(localizationComponent.GetString("Message.AlreadyBindAudio"), alreadyBindAudioName))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    }
                    break;

                // This is a dotted progress text for exporting a case.
                case MessageType.IsExportCase:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.IsExportCase"))}{localizationComponent.GetString("Message.Punctuation.Dots")}";

                // The incoming file name fills the continue-import entry, which becomes the second
                // clause after the same-name lead. The message closes with the exclamation entry.
                case MessageType.SameAudioName:
                    if (arg is string audioName)
                    {
                        const string whetherContinueImportAudioKey = "Message.WhetherContinueImportAudio";
                        var whetherContinueImportAudio = string.Format(localizationComponent.GetString(whetherContinueImportAudioKey), audioName);
                        const string tips01Key = "Message.SameAudioName";
                        return $"{ToFirstUpper(localizationComponent.GetString(tips01Key))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(whetherContinueImportAudio)}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    }
                    break;
                    #endregion 操作相关

                    #region 查询信息
                // The query notices below are single-clause reports and ignore arg. This one
                // reports that there is no written task data.
                case MessageType.NoneWriteTaskData:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.NoneWriteTaskData"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This reports that there is no read task data.
                case MessageType.NoneReadTaskData:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.NoneReadTaskData"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This reports written task data.
                case MessageType.WriteTaskData:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.WriteTaskData"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This reports read task data.
                case MessageType.ReadTaskData:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.ReadTaskData"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This confirms that commands were packed.
                case MessageType.PackCmdsSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.PackCmdsSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This confirms that commands were unpacked.
                case MessageType.UnpackCmdsSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.UnpackCmdsSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    #endregion 查询信息

                    #region 光源排序
                // The three light-sorting refusals share the no-drone-data lead and differ only in
                // the lowered action clause that follows. This one refuses auto-sort.
                case MessageType.UnableAutoSort:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.NoneDroneData"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UnableAutoSort"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This has the same lead, followed by the refusal to light colours.
                case MessageType.UnableLightColor:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.NoneDroneData"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UnableLightColor"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This has the same lead, followed by the refusal to apply the sort.
                case MessageType.UnableApplyAutoSort:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.NoneDroneData"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.UnableApplyAutoSort"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This is a one-entry notice that the sort was applied.
                case MessageType.ApplyAutoSortSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.ApplyAutoSortSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This is a one-entry notice that the sort completed.
                case MessageType.AutoSortSuccessful:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.AutoSortSuccessful"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // The not-applied lead is followed by the lowered apply question, and the message
                // ends with the question entry.
                case MessageType.WhetherApplyAutoSort:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.AutoSortNotApplied"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.WhetherApplyAutoSort"))}{localizationComponent.GetString("Message.Punctuation.Question")}";
                    #endregion 光源排序

                    #region 联机模式
                // This reuses the WhetherExitModule entry as the second clause. Unlike
                // WhetherExitModule01, it lowers that clause's first letter here.
                case MessageType.ChangeLPMode:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.ChangeLPMode"))}{localizationComponent.GetString("Message.Punctuation.Comma")}{entityString}{ToFirstLower(localizationComponent.GetString("Message.WhetherExitModule"))}{localizationComponent.GetString("Message.Punctuation.Question")}";
                    #endregion 联机模式

                    #region 纹理贴图
                // This reports a cancelled texture import in the single-clause form.
                case MessageType.CancelImportTexture:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.CancelImportTexture"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";

                // This is a one-entry texture import failure notice.
                case MessageType.ImportTextureFail:
                    return $"{ToFirstUpper(localizationComponent.GetString("Message.ImportTextureFail"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    #endregion 纹理贴图

                    #region 通用错误
                case MessageType.CannotSendCmd:
                    return $"{ToFirstLower(localizationComponent.GetString("Message.CannotSendCmd"))}{localizationComponent.GetString("Message.Punctuation.Exclamation")}";
                    #endregion 通用错误
            }

            // Control gets here for any MessageType without an arm, and for guarded arms whose arg
            // test failed. Both cases throw ArgumentOutOfRangeException with msgType as the
            // reported value.
            throw new ArgumentOutOfRangeException(nameof(msgType), msgType, null);
        }
        #endregion

        #region 转换字符串
        /// <summary>
        /// This raises the first character and leaves the rest unchanged. For example, "login
        /// failed" becomes "Login failed", and a single "a" becomes "A". It uses string.ToUpper,
        /// which follows the current culture.
        /// </summary>
        private static string ToFirstUpper(this string str)
        {
            // str must be non-null and non-empty. An empty string makes the [..1] range throw
            // ArgumentOutOfRangeException, so every table entry passed through here must contain
            // at least one character.
            return str[..1].ToUpper() + str[1..];
        }

        /// <summary>
        /// This lowers only the first character, so a second clause such as "User name is empty"
        /// becomes "user name is empty" before it is appended after the comma. Later capitals, for
        /// example in "USB", are untouched.
        /// </summary>
        private static string ToFirstLower(this string str)
        {
            // This has the same precondition as ToFirstUpper: an empty or null string cannot be
            // cut with [..1]. It uses string.ToLower, which follows the current culture.
            return str[..1].ToLower() + str[1..];
        }
        #endregion
    }
}
