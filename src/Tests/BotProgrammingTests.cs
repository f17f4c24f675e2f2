/*
 * These tests drive live programming through the fn helper chain. They cover cursor memory, the
 * timeline row label, how edges and obstacles block moves, how arrow presses turn a bot, backspace
 * and delete editing, generated return-to-start commands, and double-use errors raised during
 * playback. Unity objects are read through NNAssert.FromMainThread, so the reads happen on the
 * main thread.
 */
using System;
using System.Linq;
using GameCore.Extensions;
using GameCore.GridObjects;
using GameCore.Tests.Misc;
using GameCore.UI;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;


namespace GameCore.Tests
{
  [TestFixture]
  public class BotProgrammingTests : NNTest
  {
    [Test]
    public void TestRememberLastEditLocation()
    {
      LoadFor (9);

      // After eight commands, reopening the bot puts the cursor at the end (index 8). Leaving the
      // editor makes the cursor report 0, and reentering restores the last edit position, 6.
      fn.BotAt (x:-1, y:-3).ProgramBot ("UURRRDDD", 0)
      .StartProgramBot (0);

      AssertCursorIndex(8);

      fn.StepLeft(2);
      AssertCursorIndex(6);
      fn.Cancel();

      AssertCursorIndex(0);
      fn.StartProgramBot (0);
      AssertCursorIndex(6);

      fn.Cancel();
    }

    [Test]
    public void TestProgrammingShowsRowLabelWithCommandCount()
    {
      LoadFor (9);

      fn.BotAt (x:-1, y:-3).ProgramBot ("UUR", 0);

      // The bot's timeline row shows its number and its command count as it grows.
      var label = NNAssert.FromMainThread (() => GameMain.Instance.ViewMarkerFor ("TimelineCanvas")
        .GetComponentsInChildren<Transform> (true).First (x => x.name == "Label"));
      // The label search passes true to include inactive children, so this check on
      // activeInHierarchy is what proves the label is shown. The text asserts expect "1" for the
      // first bot and "[3]" for its three commands.
      Assert.IsTrue (NNAssert.FromMainThread (() => label.gameObject.activeInHierarchy));
      Assert.AreEqual ("1", NNAssert.FromMainThread (() => label.Find ("ActualLabel").GetComponent<TMPro.TextMeshProUGUI> ().text));
      Assert.AreEqual ("[3]", NNAssert.FromMainThread (() => label.Find ("InstructionCount").GetComponent<TMPro.TextMeshProUGUI> ().text));
    }

    [Test]
    public void TestProgrammingMove()
    {
      LoadFor (9);

      fn.BotAt (x: -1, y:-3).ProgramBot ("UU", 0).Playback().Pause()
      .WaitTime (200);

      // The repeating "UU" moves the bot one tile per step. After four steps it is at y=2, and the
      // fifth step must report the bot out of bounds.
      AssertFirstCookObjectPosition (-1, -2);

      StepAndAssertPosition (-1, -1);
      StepAndAssertPosition (-1, 0);
      StepAndAssertPosition (-1, 1);
      StepAndAssertPosition (-1, 2);
      StepAndAssertErrorMessageContains ("Bot out of bounds");
    }

    [Test]
    public void TestProgrammingMoveTopEdgeBlocks ()
    {
      LoadFor (9);

      // If the leveeditor is configured as 9x9, then the edges will be
      // one away from +5/-5
      fn.BotAt (x: -1, y:-1).StartProgramBot (0).Up(2);

      AssertFirstCookObjectPosition (-1, 1);

      fn.Up(1);
      AssertFirstCookObjectPosition (-1, 1);

      fn.Up(1);
      AssertFirstCookObjectPosition (-1, 1);

      fn.Cancel();
    }

    [Test]
    public void TestProgrammingMoveBottomEdgeBlocks ()
    {
      LoadFor (9);

      // If the leveeditor is configured as 9x9, then the edges will be
      // one away from +5/-5
      fn.BotAt (x: -1, y:-1).StartProgramBot (0).Down(5);

      AssertFirstCookObjectPosition (-1, -4);

      fn.Down(1);
      AssertFirstCookObjectPosition (-1, -4);

      fn.Down(1);
      AssertFirstCookObjectPosition (-1, -4);

      fn.Cancel();
    }

    [Test]
    public void TestProgrammingMoveLeftEdgeBlocks ()
    {
      LoadFor (9);

      // If the leveeditor is configured as 9x9, then the edges will be
      // one away from +5/-5
      fn.BotAt (x: -1, y:-1).StartProgramBot (0).Left(5);

      AssertFirstCookObjectPosition (-5, -1);

      fn.Left(1);
      AssertFirstCookObjectPosition (-5, -1);

      // Down is a quarter turn from Left here, so this press only turns the bot and the position
      // must stay (-5,-1).
      fn.Down(1);
      AssertFirstCookObjectPosition (-5, -1);

      fn.Cancel();
    }

    [Test]
    public void TestProgrammingMoveRightEdgeBlocks ()
    {
      LoadFor (9);

      // If the leveeditor is configured as 9x9, then the edges will be
      // one away from +5/-5
      fn.BotAt (x: -1, y:-1).StartProgramBot (0).Right(6);

      AssertFirstCookObjectPosition (4, -1);

      fn.Right(1);
      AssertFirstCookObjectPosition (4, -1);

      fn.Right(1);
      AssertFirstCookObjectPosition (4, -1);

      fn.Cancel();
    }

    [Test]
    public void TestProgrammingMoveObstacleBlocks ()
    {
      LoadFor (9);

      // The chicken at (-1,1) allows one move to (-1,0). Every later Up press must leave the bot
      // on that tile.
      fn.BotAt (x: -1, y:-1).DefineMenuRow ("bot").DefineMenuRow ("chicken")
      .PlaceAt ("chicken", -1, 1).ResetMenuRemember ()
      .StartProgramBot (0).Up(1);

      AssertFirstCookObjectPosition (-1, 0);

      fn.Up(1);
      AssertFirstCookObjectPosition (-1, 0);

      fn.Up(1);
      AssertFirstCookObjectPosition (-1, 0);

      fn.Cancel();
    }

    [Test]
    public void TestProgrammingBumpAgainDuringBumpKeepsTile ()
    {
      LoadFor (9);

      fn.BotAt (x: -1, y:-1).DefineMenuRow ("bot").DefineMenuRow ("chicken")
      .PlaceAt ("chicken", -1, 1).ResetMenuRemember ()
      .StartProgramBot (0).Up(1);

      // Pushing into the chicken again while the last bump still plays must bring the bot back
      // to the middle of its tile.
      fn.WithDelay (1).Up (3).ResetDelay ().WaitTime (200);
      var position = NNAssert.FromMainThread (() => FirstCookObject ().position);
      fn.Cancel();

      // Grid y maps to world z. The 1e-4 tolerance allows float drift once the repeated bump
      // animation has settled.
      Assert.AreEqual (-1f, position.x, 1e-4f);
      Assert.AreEqual (0f, position.z, 1e-4f);
    }

    [Test]
    public void TestProgrammingRotateWhileProgramming ()
    {
      LoadFor (9);

      fn.BotAt (x: -1, y:-1).StartProgramBot (0);

      // Traced below: pressing the direction already faced moves the bot, while a perpendicular
      // press turns toward it. An opposite press turns a quarter step, and here each one goes
      // clockwise: facing Up, Down gives Right, and facing Down, Up gives Left.
      AssertFirstCookObjectOrientation (BotDirection.Up);

      // Test continuous clockwise turn using remember last rotation
      fn.Right(1);
      AssertFirstCookObjectOrientation (BotDirection.Right);

      fn.Right(1);
      AssertFirstCookObjectOrientation (BotDirection.Right);

      fn.Up(1);
      AssertFirstCookObjectOrientation (BotDirection.Up);

      fn.Down(1);
      AssertFirstCookObjectOrientation (BotDirection.Right);

      fn.Down(1);
      AssertFirstCookObjectOrientation (BotDirection.Down);

      fn.Down(1);
      AssertFirstCookObjectOrientation (BotDirection.Down);

      fn.Up(1);
      AssertFirstCookObjectOrientation (BotDirection.Left);

      fn.Right(1);
      AssertFirstCookObjectOrientation (BotDirection.Up);

      fn.Right(1);
      AssertFirstCookObjectOrientation (BotDirection.Right);

      fn.Right(1);
      AssertFirstCookObjectOrientation (BotDirection.Right);

      fn.Cancel();
    }

    [Test]
    public void TestProgrammingReturnToStart()
    {
      LoadFor (9);

      fn.BotAt (x: -1, y: -1).ProgramBot ("UUE", 0);

      // "UU" moves the bot to (-1,1). E appends generated commands: two turns to face back, two
      // moves back to (-1,-1), and two turns to face Up again.
      AssertProgramCommands (" M MgRgRgMgMgRgR");

      fn.Cancel ();
    }

    [Test]
    public void TestProgrammingEditBackspace()
    {
      LoadFor (9);

      fn.BotAt (x: -1, y: -1).ProgramBot ("UURR", 0).StartProgramBot (0);
      // "UURR" records two moves, a turn and a move, with the cursor at the end. Backspace
      // therefore removes the last command.
      AssertProgramCommands (" M M R M");

      fn.Backspace (1);
      AssertProgramCommands (" M M R");

      // With the cursor moved one left, backspace removes the command before it, the second M, and
      // leaves the R.
      fn.StepLeft (1);
      fn.Backspace (1);
      AssertProgramCommands (" M R");

      fn.Backspace (1);
      AssertProgramCommands (" R");

      fn.Cancel (1).Cancel (1);
    }

    [Test]
    public void TestProgrammingEditDelete()
    {
      LoadFor (9);

      fn.BotAt (x: -1, y: -1).ProgramBot ("UURR", 0).StartProgramBot (0)
      .StepLeft (4);
      AssertProgramCommands (" M M R M");

      fn.Delete (1);
      AssertProgramCommands (" M R M");

      // The cursor is at 0 after the delete, so one step right places it before R. The next delete
      // removes R, and the one after removes the last M.
      fn.StepRight (1);
      fn.Delete (1);
      AssertProgramCommands (" M M");

      fn.Delete (1);
      AssertProgramCommands (" M");

      // Stepping back to the start lets the final delete empty the program.
      fn.StepLeft (1);
      fn.Delete (1);
      AssertProgramCommands ("");

      fn.Cancel (1).Cancel (1);
    }

    [Test]
    public void TestProgrammingDoubleUseProducer()
    {
      LoadFor (9);

      fn.DefineMenuRow ("bot").DefineMenuRow ("producer");

      // The producer sits between bots at x=-1 and x=1. Each bot turns toward it and presses into
      // it on the same step, which playback must report as double use.
      fn.PlaceAt ("producer", x:0, y:-1).BotAt (x: -1, y: -1)
      .ProgramBot ("RR", 0).BotAt (x: 1, y:-1).ProgramBot ("LL", 1);

      fn.Playback().WaitTime (1000);

      AssertErrorMessageContains ("Double use of Producer");
      fn.Cancel ();
    }

    [Test]
    public void TestProgrammingDoubleUseIngredient()
    {
      LoadFor (9);

      fn.DefineMenuRow ("bot").DefineMenuRow ("producer")
      .DefineMenuRow ("", "", "", "", "table");

      // Bot 0 presses into the producer above it and then turns to the table at (0,-1). After two
      // waits, bot 1 turns and reaches the same table on the same step.
      fn.PlaceAt ("producer", x: -1, y:0).PlaceAt ("table", x: 0, y: -1)
      .BotAt (x: -1, y: -1).ProgramBot ("URRR", 0)
      .BotAt (x: 1, y: -1).ProgramBot ("WWLL", 1);

      fn.Playback().WaitTime (1000);

      AssertErrorMessageContains ("Double use of Table");
      fn.Cancel ();
    }

    [Test]
    public void TestProgrammingNoDoubleUseWhenTableEmpty()
    {
      // Clear from the main thread to make sure the message sequnce number
      // is updated with the main thread seq #
      NNAssert.OnMainThread (() => MessageConsole.Instance.Clear());

      // Unlike the previous test, bot 0 waits instead of taking from the producer. Both bots still
      // meet at the table on the same step, but the table is empty there.
      LoadFor (9);

      fn.DefineMenuRow ("bot").DefineMenuRow ("producer")
      .DefineMenuRow ("", "", "", "", "table");

      fn.PlaceAt ("producer", x: -1, y:0).PlaceAt ("table", x: 0, y: -1)
      .BotAt (x: -1, y: -1).ProgramBot ("WRRR", 0)
      .BotAt (x: 1, y: -1).ProgramBot ("WWLL", 1);

      fn.Playback().WaitTime (1000);

      // No error message may appear after playback.
      AssertErrorMessageVisible (false);
      fn.Cancel ();
    }
  }
}
