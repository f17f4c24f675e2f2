/*
 * Records hiding every cook object that is neither a fixed table nor fixed, and showing those same
 * objects again on Undo. Redo rebuilds the list from the objects present at that moment, so a
 * replay removes whatever is there then.
 */
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Core;

namespace GameCore.Phases.Undo
{
	public class RemoveAllCookObjectsUndoOp : UndoOp
	{
		List<CookObject> removed = new List<CookObject>();
		LayoutPhase layoutPhase = GameMain.Find<LayoutPhase>();
		
		public override void Undo()
		{
			removed.Each(x => x.Show());
		}

		public override void Redo(int index, int total)
		{
			removed.Clear();
			removed.AddRange(CookObjects.All().Where(x => !x.CookDef.IsFixedTable && !x.IsFixed));
			removed.Each(x => x.Hide());
			layoutPhase.ClearCurrentCookObject();
		}

		public override bool CanCoalesce(UndoOp other)
		{
			// A following clear-all merges into this one without changes, so repeated clears form
			// a single entry.
			return SameType(other);
		}

		public override string ToString()
		{
			return UndoLoc("RemoveAllObjects");
		}

		public override bool Coalesce(UndoOp other)
		{
			return false;
		}
	}
}
