/*
 * Records entering code editing on an object from free movement, optionally paired with a cursor
 * move back to a previous position. Undo moves the cursor back before leaving the edit state, and
 * Redo enters the edit state before replaying the move, so each order mirrors the other.
 */
using GameCore.Core;

namespace GameCore.Phases.Undo
{
    public class StartCodingLayoutStateUndoOp : LayoutStateUndoOp
    {
        CodeCursorMoveUndoOp codeCursorMoveUndoOp;

        public StartCodingLayoutStateUndoOp(CookObject cookObject, int previousCursorLocation)
            : base(LayoutState.FreeMove, null, LayoutState.EditCode, cookObject)
        {
            // No cursor op is made for a position of zero or less; a positive value steps right
            // that many commands.
            codeCursorMoveUndoOp = previousCursorLocation > 0 ? new CodeCursorMoveUndoOp(cookObject.Entity, previousCursorLocation) : null;
        }

        public override void Undo()
        {
            codeCursorMoveUndoOp?.Undo();
            base.Undo();
        }

        public override void Redo(int index, int total)
        {
            base.Redo(index, total);
            codeCursorMoveUndoOp?.Redo(index, total);
        }

        public override string ToString()
        {
            return "Start Code Edit";
        }
    }
}
