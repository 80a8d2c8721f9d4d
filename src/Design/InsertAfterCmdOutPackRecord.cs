/*
 * Records packs and commands inserted outside any pack for a drone, given as pairs of a string and
 * a command copy. Undo reverts the selection, then turns the copies back into three ID arrays for
 * a single RemoveCmdsOutPack call. Redo reinserts clones of the same pairs and passes the
 * selection redo as a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 外包裹中插入命令后的记录。
    /// </summary>
    public sealed class InsertAfterCmdOutPackRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _ownerDroneID;
        private readonly (string, BaseCopied)[] _tuples;
        private readonly bool _isDeltaMove;
        private readonly IRecord _selectRecord;

        public InsertAfterCmdOutPackRecord(ProcedureDesign procedureDesign, int ownerDroneID, (string, BaseCopied)[] tuples, bool isDeltaMove, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _ownerDroneID = ownerDroneID;
            _tuples = tuples;
            _isDeltaMove = isDeltaMove;
            _selectRecord = selectRecord;
        }

        public void Undo()
        {
            _selectRecord?.Undo();
            // Each list stays null until an ID of its kind turns up. A list still null after the
            // loop becomes an empty array below, so RemoveCmdsOutPack always gets three non-null
            // arrays.
            List<string> packIDList = null;
            List<string> ordinaryCmdIDList = null;
            List<string> colorCmdIDList = null;
            foreach ((string, BaseCopied) tuple in _tuples)
            {
                BaseCopied copied = tuple.Item2;
                // IDs come from each copy's own tuple, not from the pair's first string, and an
                // ordinary command also adds the IDs in its ColorCmdTupleList. Example: ordinary
                // O1 carrying colors C1 and C2, then pack P1, give pack IDs [P1], ordinary IDs
                // [O1] and color IDs [C1, C2].
                switch (copied)
                {
                    case ColorCmdCopied colorCmdCopied:
                        colorCmdIDList ??= new List<string>();
                        string colorCmdID = colorCmdCopied.ColorCmdTuple.Item1;
                        colorCmdIDList.Add(colorCmdID);
                        break;
                    case OrdinaryCmdCopied ordinaryCmdCopied:
                        ordinaryCmdIDList ??= new List<string>();
                        string ordinaryCmdID = ordinaryCmdCopied.OrdinaryCmdTuple.Item1;
                        ordinaryCmdIDList.Add(ordinaryCmdID);
                        ordinaryCmdCopied.ColorCmdTupleList?.ForEach(item =>
                        {
                            colorCmdIDList ??= new List<string>();
                            string colorCmdID = item.Item1;
                            colorCmdIDList.Add(colorCmdID);
                        });
                        break;
                    case PackCopied packCopied:
                        packIDList ??= new List<string>();
                        string packID = packCopied.PackTuple.Item1;
                        packIDList.Add(packID);
                        break;
                    default:
                        // Any other copy type stops Undo here. By then the selection has already
                        // been reverted, but nothing has been removed yet.
                        throw new ArgumentOutOfRangeException(nameof(copied));
                }
            }
            string[] packIDs = packIDList == null ? Array.Empty<string>() : packIDList.ToArray();
            string[] ordinaryCmdIDs = ordinaryCmdIDList == null ? Array.Empty<string>() : ordinaryCmdIDList.ToArray();
            string[] colorCmdIDs = colorCmdIDList == null ? Array.Empty<string>() : colorCmdIDList.ToArray();
            _procedureDesign.RemoveCmdsOutPack(_ownerDroneID, packIDs, ordinaryCmdIDs, colorCmdIDs, _isDeltaMove, false);
        }

        public void Redo()
        {
            (string, BaseCopied)[] copiedTuples = _tuples.Select(item => (item.Item1, item.Item2.Clone())).ToArray(); // 克隆元组中所有命令数据拷贝实例。
            // The selection redo is passed as a callback instead of being run first, which is the
            // opposite of Undo, where the selection is reverted before anything else.
            _procedureDesign.InsertAfterCmdOutPack(_ownerDroneID, copiedTuples, _isDeltaMove, false, () => _selectRecord?.Redo());
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex) => Log.Error($"Execute 'insert after cmd out pack' failure, message: '{ex.Message}'.");
    }
}
