/*
 * Undo/redo history. Records are kept oldest first, and _curIndex counts the ones whose change is
 * applied: Undo steps back over the record before it, Redo forward over the one at it. Record
 * stores an applied record, dropping the redo branch after _curIndex and, when a capacity is set,
 * the oldest records beyond it; every dropped record gets OnRemove. Each of Record, Undo and Redo
 * then raises its end event with the record, so listeners can refresh their undo/redo controls.
 */
using System;
using System.Collections.Generic;

namespace SyriLia.UndoRedoes
{
    public sealed class RecordContainer
    {
        /// <summary>
        /// Maximum number of records kept; zero or less keeps every record.
        /// </summary>
        private readonly int _capacity;
        private readonly List<IRecord> _records = new List<IRecord>();
        private int _curIndex;
        /// <summary>
        /// True while a record's Undo or Redo runs, so records made by the replay are not stored.
        /// </summary>
        private bool _isExecuting;

        public event Action<IRecord> OnEndRecordHandler;
        public event Action<IRecord> OnEndUndoHandler;
        public event Action<IRecord> OnEndRedoHandler;

        public RecordContainer(int capacity)
        {
            _capacity = capacity;
        }

        /// <summary>
        /// Always true: nothing switches the history off.
        /// </summary>
        public bool Enable => true;

        public bool CanUndo => _curIndex > 0;

        public bool CanRedo => _curIndex < _records.Count;

        public int Count => _records.Count;

        public void Record(IRecord record)
        {
            if (record == null || _isExecuting)
                return;

            RemoveRange(_curIndex, _records.Count - _curIndex);
            _records.Add(record);
            _curIndex = _records.Count;
            if (_capacity > 0 && _records.Count > _capacity)
            {
                var count = _records.Count - _capacity;
                RemoveRange(0, count);
                _curIndex -= count;
            }

            OnEndRecordHandler?.Invoke(record);
        }

        public void Undo()
        {
            if (_isExecuting || !CanUndo)
                return;

            var record = _records[--_curIndex];
            Execute(record, record.Undo);
            OnEndUndoHandler?.Invoke(record);
        }

        public void Redo()
        {
            if (_isExecuting || !CanRedo)
                return;

            var record = _records[_curIndex++];
            Execute(record, record.Redo);
            OnEndRedoHandler?.Invoke(record);
        }

        /// <summary>
        /// Drops the whole history, calling OnRemove on every record.
        /// </summary>
        public void ClearRecords()
        {
            RemoveRange(0, _records.Count);
            _curIndex = 0;
        }

        private void Execute(IRecord record, Action action)
        {
            _isExecuting = true;
            try
            {
                action();
            }
            catch (Exception ex)
            {
                record.OnException(ex);
            }
            finally
            {
                _isExecuting = false;
            }
        }

        private void RemoveRange(int index, int count)
        {
            if (count <= 0)
                return;

            var removed = _records.GetRange(index, count);
            _records.RemoveRange(index, count);
            foreach (var record in removed)
            {
                record.OnRemove();
            }
        }
    }
}
