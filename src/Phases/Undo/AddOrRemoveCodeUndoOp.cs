/*
 * Records inserting or deleting program commands at the board cursor of one programmable entity,
 * so the edit can be undone and redone. Undo applies the opposite edit to the stored commands in
 * reverse order, redo replays them in order, and both re-pad programs with waits afterwards.
 * Consecutive ops whose newest commands are generated merge their command lists.
 */
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Commands;
using GameCore.UI;

namespace GameCore.Phases.Undo
{
  public class AddOrRemoveCodeUndoOp : UndoOp
  {
    private readonly CookEntity programmable;
    private readonly List<CookCommand> commands;
    private readonly bool isAdd;
    private readonly bool leftOfCursor;

    public static AddOrRemoveCodeUndoOp AddOp(CookEntity programmable, CookCommand command)
    {
      return new AddOrRemoveCodeUndoOp(programmable, command, true);
    }

    public static AddOrRemoveCodeUndoOp RemoveOp(CookEntity programmable, bool leftOfCursor)
    {
      // Delete-left takes the command just before the cursor, and delete-right takes the one at
      // it. With the cursor at 5, these are indices 4 and 5.
      var commandIndex = Blackboard.BBCmdIndexInt + (leftOfCursor ? -1 : 0);
      var command = programmable.CommandAt(commandIndex);
      return new AddOrRemoveCodeUndoOp(programmable, command, false, leftOfCursor);
    }

    private AddOrRemoveCodeUndoOp(CookEntity programmable, CookCommand command, bool isAdd, bool leftOfCursor = true)
    {
      this.programmable = programmable;
      commands = new List<CookCommand> { command };
      this.isAdd = isAdd;
      this.leftOfCursor = leftOfCursor;
    }

    public override string ToString()
    {
      if (isAdd)
      {
        return UndoLoc("InsertCommands");
      }
      return UndoLoc(leftOfCursor
        ? "DeletePreviousCommands"
        : "DeleteNextCommands");
    }

    public override bool CanCoalesce(UndoOp other)
    {
      return SameType(other) &&
             commands.Last().Generated &&
             ((AddOrRemoveCodeUndoOp)other).commands.Last().Generated;
    }

    public override bool Coalesce(UndoOp other)
    {
      // Appending keeps the newest last, so undo's reverse order takes it back first.
      commands.AddRange(((AddOrRemoveCodeUndoOp)other).commands);
      return false;
    }

    public override void Undo()
    {
      if (isAdd)
        commands.ReverseEach(PerformDelete);
      else
        commands.ReverseEach(PerformAdd);
      CookEntity.AutoPadWithWaits();
    }

    private void PerformAdd(CookCommand command)
    {
      // A command restored left of the cursor lies in the already-played part, so its effect is
      // reapplied to the object. A command restored to the right is only inserted.
      bool shouldForwardCommand = command.ShouldPerform() && leftOfCursor;
      if (shouldForwardCommand)
        command.Forward(programmable.CookObject);
      programmable.InsertCommand(command, Blackboard.BBCmdIndexInt, false);
      if (leftOfCursor)
        Blackboard.BBCmdIndex++;
      var layout = GameMain.Find<LayoutPhase>();
      layout.PublishProgramSize();
      layout.AdjustPositionBasedOnProgrammableHack();
    }

    private void PerformDelete(CookCommand command)
    {
      int index = leftOfCursor ? -1 : 0;

      if (leftOfCursor && command.RespondsToForward())
      {
        command.Backward(programmable.CookObject);
      }

      // For example, with the cursor at 5, a left deletion removes index 4 and moves the cursor to
      // 4. A LoopStart of 5 then drops to 4.
      programmable.RemoveAt(Blackboard.BBCmdIndexInt + index);
      Blackboard.BBCmdIndex += index;

      if (Blackboard.BBCmdIndexInt < programmable.LoopStart)
        programmable.LoopStart--;
      var layout = GameMain.Find<LayoutPhase>();
      layout.PublishProgramSize();
      layout.AdjustPositionBasedOnProgrammableHack();
    }

    public override void Redo(int index, int total)
    {
      if (isAdd)
        commands.Each(PerformAdd);
      else
        commands.Each(PerformDelete);
      CookEntity.AutoPadWithWaits();
    }
  }
}
