/*
 * Holds the ID-free form of copied packs and commands: cloned command or pack data plus each
 * command's offset. The Generate overloads in the snapshot classes turn this data back into
 * snapshots with fresh IDs. DroneData is a plain value holder whose Clone copies its three fields.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace SolraDor.Design
{
    #region BaseCopiedData

    public abstract class BaseCopiedData
    {
        public abstract BaseCopiedData Clone();
    }

    #endregion

    #region LifeCmd

    #region PackCopiedData

    public sealed class PackCopiedData : BaseCopiedData
    {
        public PackData CopiedPackData;
        public List<OrdinaryCmdCopiedData> CopiedCmdDataList;

        /// <summary>
        /// CopiedPackData and CopiedCmdDataList must both be non-null. Each command entry is cloned
        /// and cast back to OrdinaryCmdCopiedData.
        /// </summary>
        public override BaseCopiedData Clone()
        {
            return new PackCopiedData()
            {
                CopiedPackData = CopiedPackData.Clone(),
                CopiedCmdDataList = CopiedCmdDataList
                    .Select(data => (OrdinaryCmdCopiedData)data.Clone())
                    .ToList()
            };
        }
    }

    #endregion

    #region ColorCmdCopiedData

    public sealed class ColorCmdCopiedData : BaseCopiedData
    {
        public BaseCmdData CopiedCmdData;

        public override BaseCopiedData Clone()
        {
            return new ColorCmdCopiedData()
            {
                CopiedCmdData = CopiedCmdData.Clone()
            };
        }
    }

    #endregion

    #region OrdinaryCmdCopiedData

    public sealed class OrdinaryCmdCopiedData : BaseCopiedData
    {
        public BaseCmdData CopiedCmdData;
        public Vector3 DeltaVector3;
        public List<BaseCmdData> CopiedColorCmdDataList;

        /// <summary>
        /// Unlike OrdinaryCmdCopied, this Clone has no null guard, so CopiedColorCmdDataList must
        /// be non-null. An empty list clones to an empty list.
        /// </summary>
        public override BaseCopiedData Clone()
        {
            return new OrdinaryCmdCopiedData()
            {
                CopiedCmdData = CopiedCmdData.Clone(),
                DeltaVector3 = DeltaVector3,
                CopiedColorCmdDataList = CopiedColorCmdDataList
                    .Select(datum => datum.Clone())
                    .ToList()
            };
        }
    }

    #endregion

    #endregion

    #region Drone

    public class DroneData
    {
        public int droneID;
        public int droneNumber;
        public Vector3 originalPos;

        public DroneData Clone()
        {
            return new DroneData()
            {
                droneID = droneID,
                droneNumber = droneNumber,
                originalPos = originalPos,
            };
        }
    }

    #endregion
}
