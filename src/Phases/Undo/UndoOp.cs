/*
 * Base for every undoable action. Undo and Redo reverse and replay it, CanCoalesce tells the
 * manager whether a following op may merge into this one, and Coalesce performs that merge.
 * Coalesce returns true when the merged result cancels out and should be removed.
 */
using GameCore.Models;
using UnityEngine;

namespace GameCore.Phases.Undo
{
    public abstract class UndoOp
    {
        public abstract void Undo();
        public abstract void Redo(int index, int total);
        public abstract bool CanCoalesce(UndoOp other);

        protected bool SameType(UndoOp other)
        {
            return GetType() == other.GetType();
        }

        public virtual bool Coalesce(UndoOp other)
        {
            // Ops that allow merging override this, so the default only logs an error.
            Debug.LogError($"This operation ({GetType()}) can not coalesce");
            return false;
        }

        protected string UndoLoc(string keySuffix, params string[] formatParameters)
        {
            // All labels are looked up under the Undo/Operation/ prefix.
            string key = $"Undo/Operation/{keySuffix}";
            return GameModel.Loc(key, formatParameters);
        }
    }
}
