/*
 * Records a pack rename by storing the name from before and after the change. Undo passes the
 * earlier name and Redo the later one to SetPackName for the same pack ID, so neither reads the
 * pack's current name.
 */
using System;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置包裹名字的记录。
    /// </summary>
    public sealed class SetPackNameRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _packID;
        /// <summary>
        /// Both names are kept exactly as given, null included, and nothing here checks either of
        /// them.
        /// </summary>
        private readonly string _prePackName;
        private readonly string _postPackName;

        public SetPackNameRecord(ProcedureDesign procedureDesign, string packID, string prePackName, string postPackName)
        {
            _procedureDesign = procedureDesign;
            _packID = packID;
            _prePackName = prePackName;
            _postPackName = postPackName;
        }

        public void Undo() => _procedureDesign.SetPackName(_packID, _prePackName, false);

        public void Redo() => _procedureDesign.SetPackName(_packID, _postPackName, false);

        public void OnRemove()
        {
        }

        public void OnException(Exception ex) => Log.Error($"Execute 'set pack name record' failure, message: '{ex.Message}'.");
    }
}
