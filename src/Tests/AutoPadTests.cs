/*
 * These tests check automatic padding between two bots' programs. When commands are added to one
 * bot, the other bot gets generated waits. When commands are removed, that padding shrinks. Each
 * test loads a level, places bots at (0,0) and (0,1), programs bot 0, then compares each bot's
 * command string. In those strings every command takes two characters, and the asserts show padded
 * waits as "gW" and a user-entered wait as " W".
 */
using GameCore.GridObjects;
using GameCore.Tests.Misc;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.Tests
{
  [TestFixture]
  public class AutoPadTests : NNTest
  {
    [Test]
    public void TestSimpleAutoPad()
    {
      LoadFor(11);
      fn.BotAt(x: 0, y: 0).BotAt(x: 0, y: 1);

      AssertProgramCommands("", 0, 1);
      fn.ProgramBot("RRRR", botIdx: 0);
      // Four right presses record one turn and then three moves. Bot 1 receives four padded waits,
      // one per command.
      AssertProgramCommands(" R M M M", 0);
      AssertProgramCommands("gWgWgWgW", 1);

      // Backspacing two of bot 0's commands also drops two of bot 1's padded waits, so both
      // programs stay two commands long.
      fn.StartProgramBot(botIdx: 0).Backspace(2).Stop();
      AssertProgramCommands(" R M", 0);
      AssertProgramCommands("gWgW", 1);

      fn.StartProgramBot(botIdx: 0).Backspace(2).Stop();
      AssertProgramCommands("", 0, 1);
    }

    [Test]
    public void TestPreventAutoPadWithNonGeneratedWait()
    {
      LoadFor(11);
      fn.BotAt(x: 0, y: 0).BotAt(x: 0, y: 1);

      AssertProgramCommands("", 0, 1);
      fn.ProgramBot("RRRR", botIdx: 0);
      AssertProgramCommands(" R M M M", 0);
      AssertProgramCommands("gWgWgWgW", 1);

      // Bot 1 now has a wait the user entered, after its four padded ones, so bot 0 is padded up
      // to five commands.
      fn.StartProgramBot(botIdx: 1).StepRight(4).WaitInstruction().Stop();
      AssertProgramCommands(" R M M MgW", 0);
      AssertProgramCommands("gWgWgWgW W", 1);

      // Bot 1's user wait keeps its program at five, so trimming bot 0 refills it with generated
      // waits (" R M" plus three "gW") instead of shrinking bot 1.
      fn.StartProgramBot(botIdx: 0).Backspace(2).Stop();
      AssertProgramCommands(" R MgWgWgW", 0);
      AssertProgramCommands("gWgWgWgW W", 1);
    }

    [Test]
    public void TestAutoPadWithLoopStart()
    {
      LoadFor(11);
      fn.BotAt(x: 0, y: 0).BotAt(x: 0, y: 1);

      AssertProgramCommands("", 0, 1);
      fn.ProgramBot("RRRR", botIdx: 0);
      AssertProgramCommands(" R M M M", 0);
      AssertProgramCommands("gWgWgWgW", 1);

      fn.DefineMenuRow("program", "loop_start_left", "loop_start_right");
      // The asserts expect each loop-start marker placed on bot 0 to cost bot 1 one padded wait,
      // while bot 0's commands stay unchanged.
      fn.CursorAt(0, 0).SelectMenuItem("loop_start_right").HideMenu();
      AssertProgramCommands(" R M M M", 0);
      AssertProgramCommands("gWgWgW", 1);

      fn.SelectMenuItem("loop_start_right").HideMenu();
      AssertProgramCommands(" R M M M", 0);
      AssertProgramCommands("gWgW", 1);
    }

    [Test]
    public void TestAutoPadOnAddRemoveBot()
    {
      LoadFor(11);
      fn.BotAt(x: 0, y: 0).BotAt(x: 0, y: 1);

      AssertProgramCommands("", 0, 1);
      fn.ProgramBot("RRRR", botIdx: 0);
      AssertProgramCommands(" R M M M", 0);
      AssertProgramCommands("gWgWgWgW", 1);

      fn.DefineMenuRow("program", "loop_start_left", "loop_start_right", "link", "move", "remove");
      // Removing the bot under the cursor empties its program, and undo must bring back both bot
      // 0's commands and bot 1's four waits.
      fn.CursorAt(0, 0).SelectMenuItem("remove");
      AssertProgramCommands("", 0);
      fn.Undo();
      AssertProgramCommands(" R M M M", 0);
      AssertProgramCommands("gWgWgWgW", 1);
    }

    [Test]
    public void TestAutoPadRailBot()
    {
      // On level 10 each right press records as a "1" command, yet padding and trimming follow the
      // same counts as the plain bot.
      LoadFor(10);
      fn.BotAt(x: 0, y: 0).BotAt(x: 0, y: 1);

      AssertProgramCommands("", 0, 1);
      fn.ProgramBot("RRRR", botIdx: 0);
      AssertProgramCommands(" 1 1 1 1", 0);
      AssertProgramCommands("gWgWgWgW", 1);

      fn.StartProgramBot(botIdx: 0).Backspace(2).Stop();
      AssertProgramCommands(" 1 1", 0);
      AssertProgramCommands("gWgW", 1);

      fn.StartProgramBot(botIdx: 0).Backspace(2).Stop();
      AssertProgramCommands("", 0, 1);
    }

    [Test]
    public void TestAutoPadDroneBot()
    {
      // On level 12, six presses yield six commands, and bot 1 gets six waits; backspacing three
      // twice clears both bots.
      LoadFor(12);
      fn.BotAt(x: 0, y: 0).BotAt(x: 0, y: 1);

      AssertProgramCommands("", 0, 1);
      fn.ProgramBot("RRRWWW", botIdx: 0);
      AssertProgramCommands(" F 5 5 F D D", 0);
      AssertProgramCommands("gWgWgWgWgWgW", 1);

      fn.StartProgramBot(botIdx:0).Backspace(3).Stop();
      AssertProgramCommands(" F 5 5", 0);
      AssertProgramCommands("gWgWgW", 1);

      fn.StartProgramBot(botIdx:0).Backspace(3).Stop();
      AssertProgramCommands("", 0, 1);
    }
  }
}
