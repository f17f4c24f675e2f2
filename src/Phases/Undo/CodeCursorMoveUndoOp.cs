/*
 * Records moves of the code cursor through a programmable entity's command list as a signed step
 * count, where negative means left. Moving right calls each command's Forward on the entity's
 * object and then advances Blackboard.BBCmdIndex. Moving left steps the index back first and then
 * calls Backward on the command now under it, so the two directions mirror each other. Consecutive
 * moves merge into one entry by summing their steps.
 */
using System;
using GameCore.Commands;
using GameCore.Models;
using GameCore.UI;
using UnityEngine;

namespace GameCore.Phases.Undo
{
    public class CodeCursorMoveUndoOp : UndoOp
    {
        readonly CookEntity programmable;
        /// <summary>
        /// Mutable because Coalesce accumulates merged moves, e.g. left, right, right gives -1 + 1
        /// + 1 = 1.
        /// </summary>
        int delta;

        /// <summary>
        /// Creates a code cursor move undo operation.  Isn't recorded with the undo manager,
        /// as it is assumed that you will be performing it already, and only want to record the operation.
        /// </summary>
        public CodeCursorMoveUndoOp(CookEntity programmable, bool isLeft)
        {
            this.programmable = programmable;
            delta = isLeft ? -1 : 1;
        }

        public CodeCursorMoveUndoOp(CookEntity programmable, int delta)
        {
            this.programmable = programmable;
            this.delta = delta;
        }

        public override void Undo()
        {
            // Undo runs the opposite direction; a delta of zero takes the left branch and loops
            // zero times.
            if (delta < 0)
                MoveCursorRight();
            else
                MoveCursorLeft();
        }

        void MoveCursorRight()
        {
            // Runs once per step, e.g. undoing a delta of -3 replays three forward steps.
            for (int _ = 0; _ < Mathf.Abs(delta); _++)
            {
                programmable.CommandAt(Blackboard.BBCmdIndexInt).Forward(programmable.CookObject);
                Blackboard.BBCmdIndex++;
            }
        }

        public override void Redo(int index, int total)
        {
            if (delta < 0)
                MoveCursorLeft();
            else
                MoveCursorRight();
        }

        public override bool CanCoalesce(UndoOp other)
        {
            return SameType(other);
        }

        public override string ToString()
        {
            string direction = GameModel.Loc(delta < 0 ? "UI/Tooltip/Left" : "UI/Tooltip/Right").ToLower();
            return UndoLoc("MoveCodeCursorLeftOrRight", direction);
        }

        void MoveCursorLeft()
        {
            for (int _ = 0; _ < Mathf.Abs(delta); _++)
            {
                // The index is decremented before Backward so the command reversed is the one the
                // cursor just passed over.
                Blackboard.BBCmdIndex--;
                programmable.CommandAt(Blackboard.BBCmdIndexInt).Backward(programmable.CookObject);
            }
        }

        public override bool Coalesce(UndoOp other)
        {
            var otherOp = other as CodeCursorMoveUndoOp;
            delta += otherOp.delta;
            // Returning true when the net move is zero tells the manager to drop the entry, e.g.
            // -1 merged with +1.
            return delta == 0;
        }
    }
}
