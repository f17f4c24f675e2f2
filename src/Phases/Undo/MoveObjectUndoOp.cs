/*
 * Records moving a cook object by a world-space offset. Redo adds the offset to the position and
 * Undo subtracts it. Each time, start info is re-recorded for the object and its child where they
 * are programmable, and an ObjectMovedEvent is published; Undo also returns the layout to free
 * movement. Consecutive moves of the same object merge by summing their offsets, and the entry is
 * kept even when the sum is zero.
 */
using GameCore.Core;
using GameCore.Events;
using UnityEngine;

namespace GameCore.Phases.Undo
{
	public class MoveObjectUndoOp : UndoOp
	{
		readonly CookObject cookObject;
		Vector3 delta;
		LayoutPhase layoutPhase;

		public MoveObjectUndoOp(CookObject cookObject, Vector3 delta)
		{
			this.cookObject = cookObject;
			this.delta = delta;
			layoutPhase = GameMain.Find<LayoutPhase>();
		}

		public override void Undo()
		{
			PerformMove(-delta);
			RecordStartInfoIfApplicable();
			layoutPhase.TransitionTo(LayoutState.FreeMove, null);
			RedBus.DirectPublish(new ObjectMovedEvent());
		}

		public override void Redo(int index, int total)
		{
			PerformMove(delta);
			RecordStartInfoIfApplicable();
			RedBus.DirectPublish(new ObjectMovedEvent());
		}

		public override bool CanCoalesce(UndoOp other)
		{
			return SameType(other) && ((MoveObjectUndoOp)other).cookObject == cookObject;
		}

		public override bool Coalesce(UndoOp other)
		{
			var otherOp = other as MoveObjectUndoOp;
			delta += otherOp.delta;
			return false;
		}

		public override string ToString()
		{
			return UndoLoc("MoveObject", cookObject.NameForUndo());
		}

		void RecordStartInfoIfApplicable()
		{
			RecordStartInfoFor(cookObject);
			// The null-conditional skips objects without a child.
			RecordStartInfoFor(cookObject?.Child);
		}

		static void RecordStartInfoFor(CookObject cObj)
		{
			cObj?.AsProgrammable()?.RecordStartInfo();
		}

		void PerformMove(Vector3 actualDelta)
		{
			cookObject.position += actualDelta;
		}
	}
}
