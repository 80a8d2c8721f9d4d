/*
 * One undoable change kept by a RecordContainer. The change is already applied when the record is
 * stored; Undo reverses it and Redo applies it again. OnRemove runs when the container drops the
 * record for good, and OnException receives whatever Undo or Redo threw.
 */
using System;

namespace SyriLia.UndoRedoes
{
    public interface IRecord
    {
        void Undo();

        void Redo();

        void OnRemove();

        void OnException(Exception ex);
    }
}
