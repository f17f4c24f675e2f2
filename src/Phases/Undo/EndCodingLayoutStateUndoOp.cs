/*
 * Records leaving code editing for free movement. At construction it snapshots the edited object's
 * tile position, facing and code cursor index. Undo returns to the edit state through the base
 * transition and then restores that position, rotation and cursor index. Redo returns to free
 * movement, resets the program to its start and puts the cursor at index zero.
 */
using GameCore.Commands;
using GameCore.Core;
using GameCore.Extensions;
using GameCore.UI;
using UnityEngine;

namespace GameCore.Phases.Undo
{
    public class EndCodingLayoutStateUndoOp : LayoutStateUndoOp
    {
        readonly Transform cursorTransform;
        int codeCursorPosition;
        TilePosition tilePosition;
        BotDirection direction;
        CookEntity programmable;
        Vector3 worldCursorPosition;
        
        public EndCodingLayoutStateUndoOp(Transform cursorTransform, CookObject cookObject)
            : base(LayoutState.EditCode, cookObject, LayoutState.FreeMove, null)
        {
            this.cursorTransform = cursorTransform;
            programmable = cookObject.AsProgrammable();
            codeCursorPosition = Blackboard.BBCmdIndexInt;
            tilePosition = cookObject.TilePositionCurrent;
            direction = cookObject.Direction;
            worldCursorPosition = cursorTransform.position;
        }

        public override void Undo()
        {
            base.Undo();
            // Passes the object's current height so only the tile coordinates are restored.
            startCookObject.position = tilePosition.ToVector3(startCookObject.position.y);
            startCookObject.rotation= direction.ToQuaternion();
            Blackboard.BBCmdIndex = codeCursorPosition;
        }

        public override void Redo(int index, int total)
        {
            base.Redo(index, total);
            programmable.ResetToStart();
            Blackboard.BBCmdIndex = 0;
        }

        public override string ToString()
        {
            return UndoLoc("EndCodeEdit");
        }
    }
}
