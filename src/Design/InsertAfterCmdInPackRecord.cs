/*
 * Records ordinary and color commands inserted into a pack, keyed by the owning pack's ID rather
 * than by a drone. Undo reverts the selection, collects the command IDs from the stored copies and
 * removes them with one RemoveCmdsInPack call. Redo reinserts clones and passes the selection redo
 * as a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 包裹中插入命令后的记录。
    /// </summary>
    public sealed class InsertAfterCmdInPackRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        /// <summary>
        /// Names the pack for both removal and reinsertion. The IDs of the commands themselves are
        /// read from the copies.
        /// </summary>
        private readonly string _ownerPackID;
        private readonly (string, BaseCopied)[] _tuples;
        private readonly bool _isDeltaMove;
        private readonly IRecord _selectRecord;

        public InsertAfterCmdInPackRecord(ProcedureDesign procedureDesign, string ownerPackID, (string, BaseCopied)[] tuples, bool isDeltaMove, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _ownerPackID = ownerPackID;
            _tuples = tuples;
            _isDeltaMove = isDeltaMove;
            _selectRecord = selectRecord;
        }

        public void Undo()
        {
            _selectRecord?.Undo();
            // Created lazily. A list still null after the loop becomes an empty array, so neither
            // array passed on is ever null.
            List<string> ordinaryCmdIDList = null;
            List<string> colorCmdIDList = null;
            foreach ((string, BaseCopied) tuple in _tuples)
            {
                BaseCopied copied = tuple.Item2;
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
                        // An ordinary command's nested color commands are removed along with it.
                        // Example: ordinary O1 carrying C1, followed by color C2, gives ordinary
                        // IDs [O1] and color IDs [C1, C2].
                        ordinaryCmdCopied.ColorCmdTupleList?.ForEach(item =>
                        {
                            colorCmdIDList ??= new List<string>();
                            string colorCmdID = item.Item1;
                            colorCmdIDList.Add(colorCmdID);
                        });
                        break;
                    // Unlike in the out-pack record, a copy of any other type, a pack copy
                    // included, is skipped without error and is not removed.
                    default:
                        break;
                }
            }
            string[] ordinaryCmdIDs = ordinaryCmdIDList == null ? Array.Empty<string>() : ordinaryCmdIDList.ToArray();
            string[] colorCmdIDs = colorCmdIDList == null ? Array.Empty<string>() : colorCmdIDList.ToArray();
            _procedureDesign.RemoveCmdsInPack(_ownerPackID, ordinaryCmdIDs, colorCmdIDs, _isDeltaMove, false);
        }

        public void Redo()
        {
            (string, BaseCopied)[] cmdCopiedTuples = _tuples.Select(item => (item.Item1, item.Item2.Clone())).ToArray(); // 克隆元组中所有命令数据拷贝实例。
            _procedureDesign.InsertAfterCmdInPack(_ownerPackID, cmdCopiedTuples, _isDeltaMove, false, () => _selectRecord?.Redo());
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex) => Log.Error($"Execute 'insert after cmd in pack' failure, message: '{ex.Message}'.");
    }
}
