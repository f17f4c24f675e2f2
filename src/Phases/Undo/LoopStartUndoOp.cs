/*
 * Records shifting a programmable object's loop start by a signed delta: Undo subtracts it and
 * Redo adds it, and waits are auto-padded after each. Consecutive shifts on the same object merge
 * by summing their deltas. For example, +2 then -2 nets 0, so Coalesce returns true and the
 * manager removes the entry.
 */
using GameCore.Commands;
using GameCore.Core;

namespace GameCore.Phases.Undo
{
    public class LoopStartUndoOp : UndoOp
    {
        int delta;
        CookObject cookObject;

        public LoopStartUndoOp(CookObject cookObject, int delta)
        {
            this.delta = delta;
            this.cookObject = cookObject;
        }

        public override void Undo()
        {
            cookObject.AsProgrammable().LoopStart -= delta;
            CookEntity.AutoPadWithWaits();
        }

        public override void Redo(int index, int total)
        {
            cookObject.AsProgrammable().LoopStart += delta;
            CookEntity.AutoPadWithWaits();
        }
        
        public override bool CanCoalesce(UndoOp other)
        {
            return SameType(other)
                   && cookObject == ((LoopStartUndoOp) other).cookObject;
        }

        public override string ToString()
        {
            return UndoLoc("ChangeLoopStart");
        }
            
        public override bool Coalesce(UndoOp other)
        {
            delta += ((LoopStartUndoOp)other).delta;
            return delta == 0;
        }
    }
}
