/*
 * Groups several undo operations under one description so they act as a single history entry: Undo
 * runs them in reverse order, Redo in the given order, and the group never merges with other ops.
 */
using System.Linq;
using CookGame.Scripts.Misc;

namespace GameCore.Phases.Undo
{
	public class CompoundUndoOp : UndoOp
	{
		readonly string description;
		UndoOp[] wrapped;

		public CompoundUndoOp(string description, params UndoOp[] wrapped)
		{
			this.description = description;
			this.wrapped = wrapped;
		}

		public override void Undo()
		{
			wrapped.Reverse().Each(x => x.Undo());
		}

		public override void Redo(int index, int total)
		{
			wrapped.Each(x => x.Redo(index, total));
		}

		public override string ToString()
		{
			return description;
		}

		public override bool CanCoalesce(UndoOp other)
		{
			return false;
		}
	}
}
