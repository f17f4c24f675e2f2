/*
 * Records adding or removing a placed cook object so the change can be reversed and replayed. The
 * removal constructor captures an existing object. The add constructor captures only its
 * definitions, and the object is created on the first Redo through LayoutPhase.AddCookObject;
 * after that it is only shown or hidden, not recreated. After each toggle, bot numbers are
 * refreshed, programs are padded with waits, and an ObjectAddedOrRemovedEvent is published.
 */
using CookGame.Scripts.Cook;
using GameCore.Commands;
using GameCore.Core;
using GameCore.Events;
using GameCore.Extensions;

namespace GameCore.Phases.Undo
{
    internal class AddRemoveObjectUndoOp : UndoOp
    {
        readonly CookDef cookDef;
        readonly CookDef extraCookDef;
        /// <summary>
        /// Decides which of Show or Hide counts as the forward action: Show for an add, Hide for a
        /// removal.
        /// </summary>
        readonly bool isAdd;
        readonly LayoutPhase layoutPhase;
        /// <summary>
        /// Not readonly because an add op fills this on its first Redo.
        /// </summary>
        CookObject cookObject;
        readonly BotDirection direction;

        public AddRemoveObjectUndoOp(CookObject cookObject)
        {
            this.cookObject = cookObject;
            this.isAdd = false;
            cookDef = cookObject.CookDef;
            direction = cookObject.Direction;
            extraCookDef = cookObject.ExtraCookDef;
            layoutPhase = GameMain.Find<LayoutPhase>();
        }

        public AddRemoveObjectUndoOp(CookDef cookDef, CookDef extraCookDef)
        {
            this.cookDef = cookDef;
            this.extraCookDef = extraCookDef;
            // An add always places the object facing up.
            direction = BotDirection.Up;
            isAdd = true;
            layoutPhase = GameMain.Find<LayoutPhase>();
        }

        public override void Undo()
        {
            // Undo of an add relies on a prior Redo having created cookObject, since it stays null
            // until then.
            if (!isAdd)
                cookObject.Show();
            else
                cookObject.Hide();
            CookEntity.UpdateBotNumbers();
            CookEntity.AutoPadWithWaits();
            RedBus.DirectPublish(new ObjectAddedOrRemovedEvent());
        }

        public override void Redo(int index, int total)
        {
            if (isAdd)
            {
                // Note that the direction of the Cook Object will not be preserved after undo/redo
                if (cookObject == null)
                    cookObject = layoutPhase.AddCookObject(cookDef, extraCookDef, direction, null);
                else
                    cookObject.Show();
            }
            else
                cookObject.Hide();
            CookEntity.UpdateBotNumbers();
            CookEntity.AutoPadWithWaits();
            RedBus.DirectPublish(new ObjectAddedOrRemovedEvent());
        }

        public override string ToString()
        {
            string format = UndoLoc(isAdd ? "AddObject" : "RemoveObject");
            return string.Format(format, cookDef.NameForUndo(extraCookDef));
        }

        /// <summary>
        /// Never merges, so each add or removal stays its own history entry.
        /// </summary>
        public override bool CanCoalesce(UndoOp other)
        {
            return false;
        }
    }
}
