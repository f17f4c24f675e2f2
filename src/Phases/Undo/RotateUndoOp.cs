/*
 * Records turning a cook object from the facing it had at construction to a given direction. Undo
 * and Redo set the rotation from the stored direction and, for programmable objects, re-record
 * start info.
 */
using GameCore.Core;
using GameCore.Extensions;
using GameCore.Models;

namespace GameCore.Phases.Undo
{
    public class RotateUndoOp : UndoOp
    {
        readonly CookObject cookObject;
        readonly BotDirection direction;
        readonly BotDirection previousDirection;
        
        public RotateUndoOp(CookObject cookObject, BotDirection direction)
        {
            this.cookObject = cookObject;
            this.direction = direction;
            previousDirection = cookObject.Direction;
        }
        
        public override void Undo()
        {
            cookObject.rotation = previousDirection.ToQuaternion();
            cookObject.AsProgrammable()?.RecordStartInfo();
        }

        public override void Redo(int index, int total)
        {
            cookObject.rotation = direction.ToQuaternion();
            cookObject.AsProgrammable()?.RecordStartInfo();
        }

        public override string ToString()
        {
            // The label says right only when rotating the previous direction right yields the new
            // one; any other change is labelled left.
            string dirKey = previousDirection.RotateRight() == direction ? "UI/Tooltip/Right" : "UI/Tooltip/Left";
            string directionText = GameModel.Loc(dirKey).ToLower();
            return UndoLoc("RotateLeftOrRight", directionText);
        }

        public override bool CanCoalesce(UndoOp other)
        {
            return false;
        }
    }
}
