/*
 * These tests play back programmed bots one step at a time and check position, facing and error
 * text after each step. Each test loads level 9 and places a bot. It programs the bot and starts
 * playback already paused. It then steps and asserts, ending with Cancel or Stop. The asserts show
 * the program repeating: after the start, a bot is already one command in, and a one-command
 * program keeps applying on every step.
 */
using GameCore.Extensions;
using GameCore.GridObjects;
using GameCore.Tests.Misc;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;


namespace GameCore.Tests
{
  [TestFixture]
  public class BotPlaybackTests : NNTest
  {
    [Test]
    public void TestPlaybackFailsOnCollisionWithOtherBot()
    {
      LoadFor (9);

      // The second bot sits at (-1,0). The repeating "U" carries bot 0 from -3 up to -1, and the
      // next step is expected to report a collision.
      fn.BotAt (x: -1, y: -3).BotAt (x: -1, y: 0).ProgramBot ("U", 0)
      .PlaybackAndPauseRightAway ();

      AssertFirstCookObjectPosition (-1, -2);

      StepAndAssertPosition (-1, -1);
      StepAndAssertErrorMessageContains ("collision");

      fn.Cancel ();
    }

    [Test]
    public void TestPlaybackFailsOnCollisionWithFurniture()
    {
      LoadFor (9);

      // The chicken placed at (-1,0) stands in the same tile the other bot used above, so
      // furniture must trigger the same collision error.
      fn.BotAt (x: -1, y: -3).DefineMenuRow ("bot").DefineMenuRow ("chicken")
      .PlaceAt ("chicken", -1, 0).ResetMenuRemember ()
      .ProgramBot ("U", 0).PlaybackAndPauseRightAway ();

      AssertFirstCookObjectPosition (-1, -2);

      StepAndAssertPosition (-1, -1);
      StepAndAssertErrorMessageContains ("collision");

      fn.Cancel ();
    }

    [Test]
    public void TestPlaybackRotateRight()
    {
      LoadFor (9);

      // A single repeated right turn must cycle through all four facings and come back to Right
      // after four steps.
      fn.BotAt (x: -1, y: -3).ProgramBot ("R", 0).PlaybackAndPauseRightAway ();

      AssertFirstCookObjectPosition (-1, -3);
      AssertFirstCookObjectOrientation (BotDirection.Right);

      StepAndAssertOrientation (BotDirection.Down);
      StepAndAssertOrientation (BotDirection.Left);
      StepAndAssertOrientation (BotDirection.Up);
      StepAndAssertOrientation (BotDirection.Right);

      fn.Cancel ();
    }

    [Test]
    public void TestPlaybackRotateLeft()
    {
      LoadFor (9);

      // Repeated left turns go counter-clockwise: Left, Down, Right, Up, Left.
      fn.BotAt (x: -1, y: -3).ProgramBot ("L", 0).PlaybackAndPauseRightAway ();

      AssertFirstCookObjectPosition (-1, -3);
      AssertFirstCookObjectOrientation (BotDirection.Left);

      StepAndAssertOrientation (BotDirection.Down);
      StepAndAssertOrientation (BotDirection.Right);
      StepAndAssertOrientation (BotDirection.Up);
      StepAndAssertOrientation (BotDirection.Left);

      fn.Cancel ();
    }

    [Test]
    public void TestPlaybackWait()
    {
      LoadFor (9);

      fn.BotAt (x: -1, y:-3).ProgramBot ("W", 0).PlaybackAndPauseRightAway ();

      AssertFirstCookObjectPosition (-1, -3);

      StepAndAssertPosition (-1, -3);
      StepAndAssertPosition (-1, -3);
      StepAndAssertPosition (-1, -3);
      StepAndAssertPosition (-1, -3);

      fn.Cancel ();
    }

    [Test]
    public void TestPlaybackWaitAndMove()
    {
      LoadFor (9);

      // Each repeat is one wait and one move, so the bot climbs a tile only every other step: -2,
      // -2, -1, -1.
      fn.BotAt (x: -1, y:-3).ProgramBot ("WU", 0).PlaybackAndPauseRightAway ();

      AssertFirstCookObjectPosition (-1, -3);

      StepAndAssertPosition (-1, -2);
      StepAndAssertPosition (-1, -2);
      StepAndAssertPosition (-1, -1);
      StepAndAssertPosition (-1, -1);

      fn.Cancel ();
    }

    [Test]
    public void TestPlaybackWaitAndTurn()
    {
      LoadFor (9);

      // Each quarter turn is held for one step by the wait, so every facing is asserted twice
      // before the next turn.
      fn.BotAt (x: -1, y: -3).ProgramBot ("WR", 0).PlaybackAndPauseRightAway ();
      AssertFirstCookObjectOrientation (BotDirection.Up);

      StepAndAssertOrientation (BotDirection.Right);
      StepAndAssertOrientation (BotDirection.Right);

      StepAndAssertOrientation (BotDirection.Down);
      StepAndAssertOrientation (BotDirection.Down);

      StepAndAssertOrientation (BotDirection.Left);
      StepAndAssertOrientation (BotDirection.Left);

      StepAndAssertOrientation (BotDirection.Up);
      StepAndAssertOrientation (BotDirection.Up);

      fn.Cancel ();
    }

    [Test]
    public void TestLoopStart()
    {
      LoadFor (9);

      fn.DefineMenuRow ("program", "loop_left", "loop_right");

      // The program is two moves and a turn, and the loop marker is moved right twice. Playback
      // begins after the first move at (-1,-2).
      fn.BotAt (x: -1, y:-3).ProgramBot ("UUR", 0)
      .SelectMenuItem ("loop_right").SelectMenuItem ("loop_right")
      .PlaybackAndPauseRightAway ();

      AssertFirstCookObjectPosition (-1, -2);

      AssertFirstCookObjectOrientation (BotDirection.Up);
      // From here only the turn repeats, so the bot stays at (-1,-1) while rotating through all
      // four facings.
      StepAndAssertOrientationAndPosition (BotDirection.Up, -1, -1);

      StepAndAssertOrientationAndPosition (BotDirection.Right, -1, -1);

      StepAndAssertOrientationAndPosition (BotDirection.Down, -1, -1);

      StepAndAssertOrientationAndPosition (BotDirection.Left, -1, -1);

      // Now jumps back up to previous start and move steps
      StepAndAssertOrientationAndPosition (BotDirection.Up, -1, -1);

      // Stop ends this playback run; the same program is then edited again below.
      fn.Stop();

      // One step left puts the marker before the second move. Each repeat is then a turn followed
      // by a move, so the bot traces a one-tile square.
      fn.SelectMenuItem ("loop_left").PlaybackAndPauseRightAway ();

      AssertFirstCookObjectPosition (-1, -2);

      AssertFirstCookObjectOrientation (BotDirection.Up);

      StepAndAssertOrientationAndPosition (BotDirection.Up, -1, -1);
      StepAndAssertOrientationAndPosition (BotDirection.Right, -1, -1);
      StepAndAssertOrientationAndPosition (BotDirection.Right, 0, -1);

      // After ^RR, we'll loop back to the beginning but continue to the right
      StepAndAssertOrientationAndPosition (BotDirection.Down, 0, -1);
      StepAndAssertOrientationAndPosition (BotDirection.Down, 0, -2);
      StepAndAssertOrientationAndPosition (BotDirection.Left, 0, -2);
      StepAndAssertOrientationAndPosition (BotDirection.Left, -1, -2);

      // The square closes at (-1,-2) facing Up, and the next move returns the bot to (-1,-1),
      // where the loop began.
      StepAndAssertOrientationAndPosition (BotDirection.Up, -1, -2);
      StepAndAssertOrientationAndPosition (BotDirection.Up, -1, -1);

      fn.Cancel ();
    }
   }
}
