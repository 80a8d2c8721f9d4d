/*
 * Records one insertion that put commands into several packs at once. It is stored as pairs of a
 * pack ID and that pack's own string–copy pairs. Undo reverts the selection and builds, for each
 * pack, a triple of pack ID, ordinary command IDs and color command IDs for a single
 * BatchRemoveCmdsInPack call. Redo clones every copy pack by pack and reinserts them all, passing
 * the selection redo as a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 批量包裹中插入命令后的记录。
    /// </summary>
    public sealed class BatchInsertAfterCmdInPackRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly (string, (string, BaseCopied)[])[] _tuples;
        private readonly bool _isDeltaMove;
        private readonly IRecord _selectRecord;

        public BatchInsertAfterCmdInPackRecord(ProcedureDesign procedureDesign, (string, (string, BaseCopied)[])[] tuples, bool isDeltaMove, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _tuples = tuples;
            _isDeltaMove = isDeltaMove;
            _selectRecord = selectRecord;
        }

        public void Undo()
        {
            _selectRecord?.Undo();
            // Holds one entry per pack, in the order of _tuples, even for a pack whose commands
            // yield no IDs; such a pack gets two empty arrays.
            List<(string, string[], string[])> packTuples = new List<(string, string[], string[])>();
            List<string> ordinaryCmdIDList = new List<string>(); // 必须使用非 Nullable 的类型。
            List<string> colorCmdIDList = new List<string>(); // 必须使用非 Nullable 的类型。
            foreach ((string, (string, BaseCopied)[]) tuple in _tuples)
            {
                string packID = tuple.Item1;
                foreach ((string, BaseCopied) innerTuple in tuple.Item2)
                {
                    BaseCopied copied = innerTuple.Item2;
                    switch (copied)
                    {
                        case ColorCmdCopied colorCmdCopied:
                            string colorCmdID = colorCmdCopied.ColorCmdTuple.Item1;
                            colorCmdIDList.Add(colorCmdID);
                            break;
                        case OrdinaryCmdCopied ordinaryCmdCopied:
                            string ordinaryCmdID = ordinaryCmdCopied.OrdinaryCmdTuple.Item1;
                            ordinaryCmdIDList.Add(ordinaryCmdID);
                            // An ordinary command's nested color commands join the same pack's
                            // color IDs, and copies of any other type are ignored.
                            ordinaryCmdCopied.ColorCmdTupleList?.ForEach(item =>
                            {
                                colorCmdIDList.Add(item.Item1);
                            });
                            break;
                        default:
                            break;
                    }
                }
                // ToArray snapshots the lists before Clear empties them for the next pack, so each
                // entry keeps its own IDs. Example: [(P1, [O1 carrying C1]), (P2, [color C2])]
                // yields [(P1, [O1], [C1]), (P2, [], [C2])].
                packTuples.Add((packID, ordinaryCmdIDList.ToArray(), colorCmdIDList.ToArray()));
                ordinaryCmdIDList.Clear();
                colorCmdIDList.Clear();
            }
            _procedureDesign.BatchRemoveCmdsInPack(packTuples.ToArray(), _isDeltaMove, false);
        }

        public void Redo()
        {
            (string, (string, BaseCopied)[])[] tuples = _tuples.Select(item =>
            {
                // Pack IDs, and the order of commands inside each pack, are kept as they are; only
                // the copies are replaced by clones.
                string packID = item.Item1;
                (string, BaseCopied)[] cmdCopiedTuples = item.Item2.Select(item1 => (item1.Item1, item1.Item2.Clone())).ToArray(); // 克隆元组中所有命令数据拷贝实例。
                return (packID, cmdCopiedTuples);
            }).ToArray();
            _procedureDesign.BatchInsertAfterCmdInPack(tuples, _isDeltaMove, false, () => _selectRecord?.Redo());
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex) => Log.Error($"Execute 'batch insert after cmd in pack' failure, message: '{ex.Message}'.");
    }
}
