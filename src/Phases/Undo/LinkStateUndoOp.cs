/*
 * Records the two steps of linking one bot's program to another's: entering link mode for a
 * target, and finishing the link to a source. The one-argument constructor snapshots the target's
 * commands and stands for starting the link; the two-argument form stands for finishing it. A
 * finish op merges into the preceding op for the same target, so one entry covers the whole link.
 * Undo clears the link, returns to free movement and puts back the saved commands.
 */
using System.Collections.Generic;
using GameCore.Commands;
using GameCore.Core;

namespace GameCore.Phases.Undo
{
	public class LinkStateUndoOp : UndoOp
	{
		readonly CookObject linkTarget;
		CookObject linkSource;
		readonly LayoutPhase layoutPhase;
		readonly List<CookCommand> commandsBeforeLink;

		public LinkStateUndoOp(CookObject linkTarget)
		{
			this.linkTarget = linkTarget;
			layoutPhase = GameMain.Find<LayoutPhase>();
			commandsBeforeLink = new List<CookCommand>(linkTarget.Entity.Commands);
		}

		public LinkStateUndoOp(CookObject linkTarget, CookObject linkSource)
		{
			this.linkTarget = linkTarget;
			this.linkSource = linkSource;
			layoutPhase = GameMain.Find<LayoutPhase>();
		}

		public override void Undo()
		{
			linkTarget.Entity.LinkedTo = null;
			layoutPhase.TransitionTo(LayoutState.FreeMove, null);
			linkTarget.Entity.ReplaceCommands(commandsBeforeLink);
		}

		public override void Redo(int index, int total)
		{
			// A null source means the op only starts the link; once Coalesce sets a source, Redo
			// completes the link instead.
			if (linkSource == null)
				PerformStartLink();
			else 
				PerformFinishLink();
			// The cursor color is refreshed after either path.
			layoutPhase.UpdateCursorColor();
		}

		public override bool CanCoalesce(UndoOp other)
		{
			// Merges any following LinkStateUndoOp whose target is the same object.
			return SameType(other) 
			       && linkTarget == ((LinkStateUndoOp) other).linkTarget;
		}

		void PerformFinishLink()
		{
			linkTarget.Entity.LinkedTo = linkSource.Entity;
			layoutPhase.TransitionTo(LayoutState.FreeMove, null);
		}

		void PerformStartLink()
		{
			layoutPhase.TransitionTo(LayoutState.LinkBot, linkTarget);
		}

		public override bool Coalesce(UndoOp other)
		{
			var otherOp = other as LinkStateUndoOp;
			// Taking the finisher's source turns this entry into a completed link, and returning
			// false keeps it in the history.
			linkSource = otherOp.linkSource;
			return false;
		}

		public override string ToString()
		{
			// The label switches once a merge has supplied a source.
			return UndoLoc(linkSource == null ? "StartBotProgramLink" : "BotProgramLink");
		}
	}
}
