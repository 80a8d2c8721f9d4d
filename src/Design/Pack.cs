/*
 * Groups a drone's ordinary commands by ID under a pack ID and its replaceable PackData. The pack
 * ID and owner drone are fixed at construction.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolraDor.Design
{
    /// <summary>
    /// 指令分包
    /// </summary>
    public sealed class Pack
    {
        private readonly string _packID;
        private PackData _packData;

        private readonly int _ownerDroneID;
        private readonly List<string> _ordinaryCmdIDList;

        public string PackID => _packID;

        public PackData PackData
        {
            get => _packData;
            set => _packData = value;
        }

        public int OwnerDroneID => _ownerDroneID;

        public List<string> OrdinaryCmdIDList => _ordinaryCmdIDList;

        public Pack(string packID, PackData packData, int ownerDroneID, params string[] ordinaryCmdIDs)
        {
            _packID = packID;
            _packData = packData;
            _ownerDroneID = ownerDroneID;
            // The params array is copied into a new list, so later changes to the caller's array
            // do not reach the pack. Passing no IDs yields an empty list, and the getter exposes
            // the list for direct editing.
            _ordinaryCmdIDList = new List<string>();
            _ordinaryCmdIDList.AddRange(ordinaryCmdIDs);
        }
    }
}
