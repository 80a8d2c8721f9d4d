/*
 * Builds in-memory snapshots of drones, packs, ordinary commands and colour commands for copy and
 * paste. Each snapshot pairs an ID with cloned command or pack data, so later edits to the live
 * objects do not reach the snapshot. Snapshots come either from live Pack and command objects,
 * which keep their existing IDs, or from the ID-less copied-data classes, where every ID is drawn
 * from a caller-supplied function. Clone deep-copies the data but keeps the IDs unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SolraDor.Design
{
    #region BaseCopied

    public abstract class BaseCopied
    {
        public abstract BaseCopied Clone();
    }

    #endregion

    #region DroneCopied

    /// <summary>
    /// Snapshot of one drone with its list of command and pack snapshots; the list can mix both
    /// kinds through the common base.
    /// </summary>
    public sealed class DroneCopied : BaseCopied
    {
        public DroneData DroneData;
        public List<BaseCopied> CmdAndPackCopiedList;

        /// <summary>
        /// Clones the drone data and each list entry through that entry's own Clone. DroneData and
        /// CmdAndPackCopiedList must be non-null, or this throws.
        /// </summary>
        public override BaseCopied Clone()
        {
            return new DroneCopied()
            {
                DroneData = DroneData.Clone(),
                CmdAndPackCopiedList = CmdAndPackCopiedList
                    .Select(copied => copied.Clone())
                    .ToList()
            };
        }
    }

    #endregion

    #region LifeCmd

    #region PackCopied

    public sealed class PackCopied : BaseCopied
    {
        /// <summary>
        /// The pack ID paired with its data; the commands inside the pack are held separately in
        /// OrdinaryCmdCopiedList.
        /// </summary>
        public (string PackID, PackData PackData) PackTuple;
        public List<OrdinaryCmdCopied> OrdinaryCmdCopiedList;

        public override BaseCopied Clone()
        {
            return new PackCopied()
            {
                PackTuple = new(PackTuple.PackID, PackTuple.PackData.Clone()),
                OrdinaryCmdCopiedList = OrdinaryCmdCopiedList
                    .Select(copied => (OrdinaryCmdCopied)copied.Clone())
                    .ToList()
            };
        }

        /// <summary>
        /// Keeps the live pack's ID and clones its data. The commands come from the ordinaryCmds
        /// argument, not from the pack's own ID list, and keep the order in which they are given.
        /// </summary>
        public static PackCopied Generate(Pack pack, OrdinaryCmd[] ordinaryCmds)
        {
            return new PackCopied()
            {
                PackTuple = new(pack.PackID, pack.PackData.Clone()),
                OrdinaryCmdCopiedList = ordinaryCmds
                    .Select(OrdinaryCmdCopied.Generate)
                    .ToList()
            };
        }

        /// <summary>
        /// Builds a snapshot from copied data. The initializer assigns PackTuple first, so
        /// newPackIDFunc is called before any command ID is requested; each command then draws its
        /// IDs in list order.
        /// </summary>
        public static PackCopied Generate(PackCopiedData packCopiedData,
            System.Func<string> newPackIDFunc, System.Func<string> newCmdIDFunc)
        {
            return new PackCopied()
            {
                PackTuple = new(newPackIDFunc.Invoke(), packCopiedData.CopiedPackData.Clone()),
                OrdinaryCmdCopiedList = packCopiedData.CopiedCmdDataList
                    .Select(cmdData => OrdinaryCmdCopied.Generate(cmdData, newCmdIDFunc))
                    .ToList()
            };
        }
    }

    #endregion

    #region ColorCmdCopied

    public sealed class ColorCmdCopied : BaseCopied
    {
        public (string ColorCmdID, BaseCmdData ColorCmdData) ColorCmdTuple;

        public override BaseCopied Clone()
        {
            return new ColorCmdCopied()
            {
                ColorCmdTuple = new(ColorCmdTuple.ColorCmdID, ColorCmdTuple.ColorCmdData.Clone()),
            };
        }

        /// <summary>
        /// Accepts any BaseCmd and keeps its ID; only the command data is cloned.
        /// </summary>
        public static ColorCmdCopied Generate(BaseCmd cmd)
        {
            return new ColorCmdCopied()
            {
                ColorCmdTuple = new(cmd.CmdID, cmd.CmdData.Clone()),
            };
        }

        public static ColorCmdCopied Generate(ColorCmdCopiedData colorCmdCopiedData,
            System.Func<string> newCmdIDFunc)
        {
            return new ColorCmdCopied()
            {
                ColorCmdTuple = new(newCmdIDFunc.Invoke(), colorCmdCopiedData.CopiedCmdData.Clone()),
            };
        }
    }

    #endregion

    #region OrdinaryCmdCopied

    public sealed class OrdinaryCmdCopied : BaseCopied
    {
        /// <summary>
        /// DeltaVector3 holds an offset from the command's start, not an absolute position.
        /// ColorCmdTupleList may be null, and Clone keeps it null.
        /// </summary>
        public (string OrdinaryCmdID, BaseCmdData OrdinaryCmdData) OrdinaryCmdTuple;
        public Vector3 DeltaVector3;
        public List<(string ColorCmdID, BaseCmdData ColorCmdData)> ColorCmdTupleList;

        public override BaseCopied Clone()
        {
            return new OrdinaryCmdCopied()
            {
                OrdinaryCmdTuple = new(OrdinaryCmdTuple.OrdinaryCmdID, OrdinaryCmdTuple.OrdinaryCmdData.Clone()),
                DeltaVector3 = DeltaVector3,
                ColorCmdTupleList = ColorCmdTupleList?
                    .Select(tuple => (tuple.ColorCmdID, tuple.ColorCmdData.Clone()))
                    .ToList()
            };
        }

        /// <summary>
        /// 生成OrdinaryCmdCopied
        /// </summary>
        /// <param name="ordinaryCmd">指令</param>
        /// <returns></returns>
        public static OrdinaryCmdCopied Generate(OrdinaryCmd ordinaryCmd)
        {
            // A command whose ColorCmdList is null yields a null tuple list, not an empty one.
            var colorCmdTupleList = ordinaryCmd.ColorCmdList?
                .Select(colorCmd => (colorCmd.CmdID, colorCmd.CmdData.Clone()))
                .ToList();

            // 记录偏移量
            var endPosition = ordinaryCmd.EndVector3;
            // AroundCmd, AroundHCmd and AroundDCmd use their Point, and CircleCmd uses its Center,
            // in place of EndVector3. Example: a start of (0,0,0) and a circle centre of (5,0,2)
            // give a DeltaVector3 of (5,0,2). Any other command type uses EndVector3 minus
            // StartVector3.
            switch (ordinaryCmd)
            {
                case AroundCmd aroundCmd:
                    endPosition = aroundCmd.Point;
                    break;
                case AroundHCmd aroundHCmd:
                    endPosition = aroundHCmd.Point;
                    break;
                case AroundDCmd aroundDCmd:
                    endPosition = aroundDCmd.Point;
                    break;
                case CircleCmd circleCmd:
                    endPosition = circleCmd.Center;
                    break;
            }

            return new OrdinaryCmdCopied()
            {
                OrdinaryCmdTuple = new(ordinaryCmd.CmdID, ordinaryCmd.CmdData.Clone()),
                DeltaVector3 = endPosition - ordinaryCmd.StartVector3,
                ColorCmdTupleList = colorCmdTupleList
            };
        }

        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="ordinaryCmdCopiedData"></param>
        /// <param name="newCmdIDFunc"></param>
        public static OrdinaryCmdCopied Generate(OrdinaryCmdCopiedData ordinaryCmdCopiedData,
            System.Func<string> newCmdIDFunc)
        {
            // Colour-command IDs are drawn before the ordinary command's own ID. With a counter
            // that returns 1, 2, 3 and two colour commands, the colours get 1 and 2 and the
            // ordinary command gets 3.
            var ordinaryCmdCopiedCmdData = ordinaryCmdCopiedData.CopiedCmdData.Clone();
            var colorCmdTupleList = ordinaryCmdCopiedData.CopiedColorCmdDataList?
                .Select(colorCmdData => (newCmdIDFunc.Invoke(), colorCmdData.Clone()))
                .ToList();
            return new OrdinaryCmdCopied()
            {
                OrdinaryCmdTuple = new(newCmdIDFunc.Invoke(),
                    ordinaryCmdCopiedCmdData),
                DeltaVector3 = ordinaryCmdCopiedData.DeltaVector3,
                ColorCmdTupleList = colorCmdTupleList
            };
        }
    }

    #endregion

    #endregion
}
