/*
 * Builds detached copies of selected commands and packs, and works out whether the current
 * selection can take a paste. CopyToClipboard replaces the kept list with one copy per ID, in the
 * order given. ApplyToClipboard runs a selection option through GetClipboardOption and caches the
 * two answers that CanPasteValue and CanPasteAsNew report. Pasting a value needs exactly one
 * copied item and one target of a matching kind. Pasting as new asks GameUtility.CanInsertAfterCmd
 * whether the first copied command type may follow the target's type. ClearController resets only
 * the two flags and leaves the copied list in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SolraDor.Design
{
    public class ClipboardController
    {
        private readonly ProcedureDesign _procedureDesign;
        /// <summary>
        /// Holds the copies from the last CopyToClipboard call, in the order of the IDs passed in.
        /// An entry is null for an ID that matched nothing.
        /// </summary>
        private readonly List<BaseCopiedData> _copiedDataList; // sorted
        /// <summary>
        /// Only ApplyToClipboard and ClearController change these flags, so a new copy does not
        /// update them by itself.
        /// </summary>
        private bool _canPasteValue, _canPasteAsNew;

        public List<BaseCopiedData> CopiedDataList => _copiedDataList;

        public bool CanPasteValue => _canPasteValue;

        public bool CanPasteAsNew => _canPasteAsNew;

        public ClipboardController(ProcedureDesign procedureDesign)
        {
            _procedureDesign = procedureDesign;
            _copiedDataList = new List<BaseCopiedData>();
        }

        public void ClearController()
        {
            _canPasteValue = _canPasteAsNew = false;
        }

        /// <summary>
        /// Paste-value check for the main list: true only with one copied item, one selected
        /// target, and matching kinds.
        /// </summary>
        private bool GetCanPasteValue(CmdAndPackOption cmdAndPackOption)
        {
            var copiedDataList = _copiedDataList;
            var targetIDs = cmdAndPackOption.SortedIDs;

            if (copiedDataList.Count != 1 || targetIDs.Length != 1)
                return false;

            // A pack target accepts any pack data, without checking the commands inside the pack.
            if (_procedureDesign.CmdController.GetPack(targetIDs[0]) != null)
                return copiedDataList[0] is PackCopiedData;

            var targetCmdID = targetIDs[0];

            var ordinaryCmd = _procedureDesign.CmdController.GetOrdinaryCmd(targetCmdID);
            // An ordinary command needs copied ordinary data of the same CmdType. Any other copied
            // kind falls through to the colour check and then to false.
            if (ordinaryCmd != null)
            {
                if (copiedDataList[0] is OrdinaryCmdCopiedData ordinaryCmdCopiedData)
                    return ordinaryCmd.CmdData.CmdType == ordinaryCmdCopiedData.CopiedCmdData.CmdType;
            }

            var colorCmd = _procedureDesign.CmdController.GetColorCmd(targetCmdID);
            // A colour target accepts any colour copy, whatever its own type.
            if (colorCmd != null)
            {
                if (copiedDataList[0] is ColorCmdCopiedData)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Same rules as the other overload, but without the pack case; the target IDs come from
        /// SortedCmdIDs.
        /// </summary>
        private bool GetCanPasteValue(CmdInPackOption cmdInPackOption)
        {
            var copiedDataList = _copiedDataList;
            var targetIDs = cmdInPackOption.SortedCmdIDs;

            if (copiedDataList.Count != 1 || targetIDs.Length != 1)
                return false;

            var targetCmdID = targetIDs[0];

            var ordinaryCmd = _procedureDesign.CmdController.GetOrdinaryCmd(targetCmdID);
            if (ordinaryCmd != null)
            {
                if (copiedDataList[0] is OrdinaryCmdCopiedData ordinaryCmdCopiedData)
                    return ordinaryCmd.CmdData.CmdType == ordinaryCmdCopiedData.CopiedCmdData.CmdType;
            }

            var colorCmd = _procedureDesign.CmdController.GetColorCmd(targetCmdID);
            if (colorCmd != null)
            {
                if (copiedDataList[0] is ColorCmdCopiedData)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Needs at least one copied item and exactly one target. Only the first copied item
        /// decides the result.
        /// </summary>
        private bool GetCanPasteAsNew(CmdAndPackOption cmdAndPackOption)
        {
            var copiedDataList = _copiedDataList;
            var targetIDs = cmdAndPackOption.SortedIDs;

            if (copiedDataList.Count == 0 || targetIDs.Length != 1)
                return false;

            var lastCmdType = default(CmdType);

            // For a pack target, the type to follow is that of the pack's last ordinary command.
            // For example, a pack that ends in a Circle command is checked as Circle.
            var pack = _procedureDesign.CmdController.GetPack(targetIDs[0]);
            if (pack != null)
            {
                var cmdIDList = pack.OrdinaryCmdIDList;
                var lastOrdinaryCmdID = cmdIDList[cmdIDList.Count - 1];
                lastCmdType = _procedureDesign.CmdController.GetOrdinaryCmd(lastOrdinaryCmdID).CmdData.CmdType;
            }
            else
            {
                lastCmdType = _procedureDesign.CmdController.GetCmdType(targetIDs[0]);
            }

            var copied = copiedDataList[0];
            CmdType copiedCmdType;
            switch (copied)
            {
                case ColorCmdCopiedData colorCmdCopiedData:
                    copiedCmdType = colorCmdCopiedData.CopiedCmdData.CmdType;
                    break;
                case OrdinaryCmdCopiedData ordinaryCmdCopiedData:
                    copiedCmdType = ordinaryCmdCopiedData.CopiedCmdData.CmdType;
                    break;
                case PackCopiedData packCopiedData:
                    // A copied pack is judged by the type of its first command.
                    copiedCmdType = packCopiedData.CopiedCmdDataList[0].CopiedCmdData.CmdType;
                    break;
                default:
                    // Null entries also land here, because a type pattern never matches null.
                    throw new ArgumentOutOfRangeException();
            }

            return GameUtility.CanInsertAfterCmd(lastCmdType, copiedCmdType);
        }

        private bool GetCanPasteAsNew(CmdInPackOption cmdInPackOption)
        {
            var copiedDataList = _copiedDataList;
            var targetIDs = cmdInPackOption.SortedCmdIDs;

            if (copiedDataList.Count == 0 || targetIDs.Length != 1)
                return false;

            if (copiedDataList.Any(copiedData => copiedData is PackCopiedData))
                return false; // Under the pragma, copied data should not be PackCopiedData.

            // Here the target's own type is used directly, with no pack lookup.
            var targetCmdType = _procedureDesign.CmdController.GetCmdType(targetIDs[0]);

            var copied = copiedDataList[0];
            CmdType copiedCmdType;
            switch (copied)
            {
                case ColorCmdCopiedData colorCmdCopiedData:
                    copiedCmdType = colorCmdCopiedData.CopiedCmdData.CmdType;
                    break;
                case OrdinaryCmdCopiedData ordinaryCmdCopiedData:
                    copiedCmdType = ordinaryCmdCopiedData.CopiedCmdData.CmdType;
                    break;
                case PackCopiedData packCopiedData:
                    copiedCmdType = packCopiedData.CopiedCmdDataList[0].CopiedCmdData.CmdType;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return GameUtility.CanInsertAfterCmd(targetCmdType, copiedCmdType);
        }

        /// <summary>
        /// Tries the colour, ordinary and pack lookups in that order and returns the first match,
        /// or null when nothing has the ID.
        /// </summary>
        private BaseCopiedData GetCopiedData(string copiedID)
        {
            var colorCmd = _procedureDesign.CmdController.GetColorCmd(copiedID);
            if (colorCmd != null)
                return GetCopiedData(colorCmd);

            var ordinaryCmd = _procedureDesign.CmdController.GetOrdinaryCmd(copiedID);
            if (ordinaryCmd != null)
                return GetCopiedData(ordinaryCmd);

            var pack = _procedureDesign.CmdController.GetPack(copiedID);
            if (pack != null)
                return GetCopiedData(pack);

            return null;
        }

        public PackCopiedData GetCopiedData(Pack pack)
        {
            // The pack data is cloned, and each ordinary command is copied in list order through
            // the OrdinaryCmd overload, so each one carries its own delta and colour data.
            var packData = pack.PackData.Clone();

            // shadow copy (pack contains ordinary command list)
            var copiedCmdDataList = pack.OrdinaryCmdIDList.Select(ordinaryCmdID =>
                GetCopiedData(_procedureDesign.CmdController.GetOrdinaryCmd(ordinaryCmdID))).ToList();

            return new PackCopiedData {CopiedPackData = packData, CopiedCmdDataList = copiedCmdDataList};
        }

        /// <summary>
        /// Colour commands keep only a clone of their data; no position or parent is copied.
        /// </summary>
        public static ColorCmdCopiedData GetCopiedData(BaseCmd cmd)
        {
            return new ColorCmdCopiedData
            {
                CopiedCmdData = cmd.CmdData.Clone()
            };
        }

        /// <summary>
        /// Clones the command data and records how far the command's reference point lies from its
        /// start. It also clones the data of every attached colour command.
        /// </summary>
        public static OrdinaryCmdCopiedData GetCopiedData(OrdinaryCmd ordinaryCmd)
        {
            var copiedData = ordinaryCmd.CmdData.Clone();
            var deltaVector3 = Vector3.zero;
            // Types with a numeric value of 0, 1 or 2 skip the switch and keep a zero delta. Every
            // other type must match a listed case and the matching class, or the call throws.
            if ((uint)copiedData.CmdType > 2u)
            {
                switch (copiedData.CmdType)
                {
                    // Example: a Move3D from (0,0,0) to (3,2,0) gives a delta of (3,2,0).
                    case CmdType.Move3D:
                        if (ordinaryCmd is Move3DCmd move3DCmd)
                            deltaVector3 = move3DCmd.EndVector3 - move3DCmd.StartVector3;
                        else
                            throw new ArgumentOutOfRangeException();
                        break;
                    case CmdType.Around:
                        if (ordinaryCmd is AroundCmd aroundCmd)
                            deltaVector3 = aroundCmd.Point - aroundCmd.StartVector3;
                        else
                            throw new ArgumentOutOfRangeException();
                        break;
                    case CmdType.AroundH:
                        if (ordinaryCmd is AroundHCmd aroundHCmd)
                        {
                            deltaVector3 = aroundHCmd.Point - aroundHCmd.StartVector3;
                            // The y part is replaced by TotalHeight instead of the height
                            // difference. For example, start (1,0,0), point (4,5,0) and height 10
                            // give (3,10,0).
                            deltaVector3.y = aroundHCmd.TotalHeight;
                        }
                        else
                            throw new ArgumentOutOfRangeException();
                        break;
                    case CmdType.AroundD:
                        if (ordinaryCmd is AroundDCmd aroundDCmd)
                        {
                            deltaVector3 = aroundDCmd.Point - aroundDCmd.StartVector3;
                            deltaVector3.y = aroundDCmd.TotalHeight;
                        }
                        else
                            throw new ArgumentOutOfRangeException();
                        break;
                    case CmdType.BezierCurve:
                        if (ordinaryCmd is BezierCurveCmd bezierCurveCmd)
                            deltaVector3 = bezierCurveCmd.EndVector3 - bezierCurveCmd.StartVector3;
                        else
                            throw new ArgumentOutOfRangeException();
                        break;
                    case CmdType.Circle:
                        if (ordinaryCmd is CircleCmd circleCmd)
                            deltaVector3 = circleCmd.Center - circleCmd.StartVector3;
                        else
                            throw new ArgumentOutOfRangeException();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // A null colour list stays null in the copy instead of becoming empty.
            var copiedColorCmdDataList = ordinaryCmd.ColorCmdList?
                .Select<BaseCmd, BaseCmdData>(colorCmd => colorCmd.CmdData.Clone()).ToList();

            return new OrdinaryCmdCopiedData
            {
                CopiedCmdData = copiedData,
                DeltaVector3 = deltaVector3,
                CopiedColorCmdDataList = copiedColorCmdDataList
            };
        }

        public void ApplyToClipboard(BaseOption option)
        {
            var pasteOption = GetClipboardOption(option);
            _canPasteValue = pasteOption.canPasteValue;
            _canPasteAsNew = pasteOption.canPasteAsNew;
        }

        /// <summary>
        /// Only command selections can paste. The none, drone, shape point and shape options give
        /// (false, false), and any other option type throws.
        /// </summary>
        public (bool canPasteValue, bool canPasteAsNew) GetClipboardOption(BaseOption option)
        {
            switch (option)
            {
                case NoneOption none: return default;
                case CmdAndPackOption cmdAndPackOption:
                    return (GetCanPasteValue(cmdAndPackOption), GetCanPasteAsNew(cmdAndPackOption));
                case CmdInPackOption cmdInPackOption:
                    return (GetCanPasteValue(cmdInPackOption), GetCanPasteAsNew(cmdInPackOption));
                case DroneOption drone: return default;
                case ShapePointOption shapePointOption: return default;
                case ShapeOption shapeOption: return default;
                default:
                    throw new ArgumentOutOfRangeException(nameof(option));
            }
        }

        public void CopyToClipboard(IEnumerable<string> sortedIDs)
        {
            // The old list is cleared first, so each copy replaces the list rather than adding to
            // it.
            _copiedDataList.Clear();
            _copiedDataList.AddRange(sortedIDs.Select(GetCopiedData).ToArray());
        }
    }
}
