/*
 * Builds a chainable script of simulated controller presses and waits for end-to-end game tests.
 * Each press method enqueues one or more RewiredAction values into the NnTestRunningInput given to
 * the constructor, which applies them with the configured frame delay. Wait methods repeatedly
 * evaluate a condition on the game's main thread through NNTestRunner until it holds or a timeout
 * passes. Menu helpers remember the last selected menu cell in menuX/menuY so the next selection
 * can move relative to it, and named entries resolve to cells stored by DefineMenuRow. Cursor
 * helpers read the live world cursor position and queue only the moves needed to reach a target
 * tile.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.Extensions;
using GameCore.FSM;
using GameCore.Input;
using GameCore.Interfaces;
using GameCore.Menu;
using GameCore.Phases;
using GameCore.UI;
using NUnit.Framework;
using UnityEngine;
using Rand = System.Random;
using Assert = NUnit.Framework.Assert;
using Object = System.Object;
using Debug = UnityEngine.Debug;

namespace GameCore.Tests.Misc {
  public class FluentNoodles {
    public const int DEFAULT_FRAME_DELAY = 5;

    /// <summary>
    /// Column and row of the last menu cell chosen through SelectMenuItem; ResetMenuRemember sets
    /// both back to zero.
    /// </summary>
    private int menuX;
    private int menuY;
    private NnTestRunningInput input;
    
    public FluentNoodles ShowMenu() => Select(); // avoid Invert action...
    public FluentNoodles HideMenu() => Cancel();

    /// <summary>
    /// Only one call has a positive count, because Add loops zero times for a negative count: from
    /// 3 to 1 gives Down(2) and Up(-2), so only two Down presses are queued.
    /// </summary>
    private FluentNoodles UpOrDown(int from, int to) => Down(from - to).Up(to - from);
    private FluentNoodles LeftOrRight(int from, int to) => Left(from - to).Right(to - from);
    
    public FluentNoodles Up(int count = 1) => Add(RewiredAction.Up, count);
    public FluentNoodles Down(int count = 1) => Add(RewiredAction.Down, count);
    public FluentNoodles Left(int count = 1) => Add(RewiredAction.Left, count);
    public FluentNoodles Right(int count = 1) => Add(RewiredAction.Right, count);
    public FluentNoodles DismissTutorialWindow(int count = 1) => Add(RewiredAction.Select, count);
    public FluentNoodles DismissLevelMessage() => Add(RewiredAction.Select);
    public FluentNoodles Select(int count = 1) => Add(RewiredAction.Select, count);

    public FluentNoodles Undo(int count = 1) => Add(RewiredAction.Undo, count);

    public FluentNoodles Redo(int count = 1) => Add(RewiredAction.Redo, count);

    public FluentNoodles Backspace(int count = 1) => Add(RewiredAction.Backspace, count);
    
    public FluentNoodles Delete(int count = 1) => Add(RewiredAction.Delete, count);
    
    public FluentNoodles Cancel(int count = 1) => Add(RewiredAction.Cancel, count);

    public FluentNoodles Playback() => Add(RewiredAction.Playback);

    /// <summary>
    /// Stops at instruction 1 with no speed-up, so playback pauses almost as soon as it starts.
    /// </summary>
    public FluentNoodles PlaybackAndPauseRightAway() {
      return PlaybackAndPauseAtInstruction(1, 0);
    }

    public FluentNoodles PlaybackFasterAndPauseAtInstruction(int instructionIndex) {
      return PlaybackAndPauseAtInstruction(instructionIndex, 4);
    }

    /// <summary>
    /// The stop index is set on the main thread before Playback is pressed so the pause is armed
    /// ahead of time; fasterCount extra StepRight presses raise the speed, then the call blocks
    /// until PlaybackPhase reports paused.
    /// </summary>
    public FluentNoodles PlaybackAndPauseAtInstruction(int instructionIndex, int fasterCount = 0) {
      NNAssert.OnMainThread(() => GameMain.Find<PlaybackPhase>().StopAtInstruction(instructionIndex));
      Playback().Faster(fasterCount);
      WaitForPlaybackPause();
      return this;
    }
    
    /// <summary>
    /// Pause reuses the Playback action, which toggles between running and paused.
    /// </summary>
    public FluentNoodles Pause() => Add(RewiredAction.Playback);
    public FluentNoodles Stop() => Add(RewiredAction.Cancel);
    public FluentNoodles Faster(int count = 1) => Add(RewiredAction.StepRight, count);
    public FluentNoodles StepLeft(int count = 1) => Add(RewiredAction.StepLeft, count);
    public FluentNoodles StepRight(int count = 1) => Add(RewiredAction.StepRight, count);

    /// <summary>
    /// Waits until the command index reaches one below the target before pressing Pause; the wait
    /// results are ignored, so a timeout only logs an error.
    /// </summary>
    public FluentNoodles PauseAtInstruction(int stopAtInstructionIndex) {
      // Ensures command is send only once, then do a step every N frames until testing is over
      WaitForInstruction(stopAtInstructionIndex);
      Pause();
      // ... Force with active waiting now
      WaitFor(() =>  Blackboard.BBCmdIndexInt >= stopAtInstructionIndex);
      return this;
    }

    public bool WaitForInstruction(int stopAtInstructionIndex) {
      return WaitFor(() => Blackboard.BBCmdIndexInt >= stopAtInstructionIndex - 1);
    }

    /// <summary>
    /// Each step reads the command index, presses StepLeft, and waits until the index drops by at
    /// least one; at index 0 the StepLeft is still queued but the loop ends there.
    /// </summary>
    public FluentNoodles PlaybackBackward(int count = 1) {
      for(int i=0;i<count;i++) {
        int currentIndex = NNAssert.FromMainThread(() => Blackboard.BBCmdIndexInt);
        StepLeft();
        if (currentIndex > 0) {
          WaitFor(() => Blackboard.BBCmdIndexInt <= currentIndex - 1);
        }
        else {
          break;
        }
        WaitTime(200); // Sometimes an event is repeated numerous times on the same command index
      }
      return this;
    }

    /// <summary>
    /// Each step reads the command index first and then waits until it has grown by one, so steps
    /// are never queued faster than playback advances.
    /// </summary>
    public FluentNoodles PlaybackForward(int count = 1) {
      for (int i = 0; i < count; i++) {
        if (count > 0) {
          int currentIndex = NNAssert.FromMainThread(() => Blackboard.BBCmdIndexInt);
          StepRight();   WaitFor(() => Blackboard.BBCmdIndexInt >= currentIndex + 1);
        }
        else {
          StepRight();
        }
      }
      
      return this;
    }

    public FluentNoodles ReturnToStart() => Add(RewiredAction.Recenter);
    public FluentNoodles WaitInstruction() => Add(RewiredAction.Wait);
    public FluentNoodles ExportGif() => Add(RewiredAction.Wait);

    /// <summary>
    /// Maps a menu entry name to its column (x) and row (y); DefineMenuRow fills it and
    /// SelectMenuItem(string) reads it.
    /// </summary>
    private Dictionary<string, TilePosition> menuDefinition = new Dictionary<string, TilePosition>();


    /// <summary>
    /// The frame delay is applied to the shared input immediately, so it affects every press queued
    /// afterwards, including presses from other helpers.
    /// </summary>
    public FluentNoodles(NnTestRunningInput input, int frameDelay = DEFAULT_FRAME_DELAY) {
      this.input = input;
      input.WithDelay(frameDelay);
    }

    public FluentNoodles ResetDelay() {
      return WithDelay(DEFAULT_FRAME_DELAY);
    }
    
    public FluentNoodles WithDelay(int frameDelay) {
      input.WithDelay(frameDelay);
      return this;
    }

    public FluentNoodles RemoveAllObjects() {
      NNTestRunner.Instance.OnMainThread(CookObjects.DestroyAll);
      return this;
    }

    public FluentNoodles DebugSpeed(int frameDelay = 20) {
      return WithDelay(frameDelay);
    }

    private FluentNoodles AddWithDelay(RewiredAction action, int delayMillis, int count = 1) {
      for (int i = 0; i < count; i++) {
        input.AddInput(action);
        WaitTime(delayMillis);
      }
      return this;
    }

    private FluentNoodles Add(RewiredAction action, int count = 1) {
      for (int i = 0; i < count; i++)
        input.AddInput(action);
      return this;
    }

    public FluentNoodles ResetMenuRemember() {
      menuX = 0;
      menuY = 0;
      return this;
    }

    /// <summary>
    /// Left(menuX) undoes the remembered column, UpOrDown moves from the remembered row to y, and
    /// Right(x) reaches the column; going from (0,0) to (2,1) queues Down(1) then Right(2), since a
    /// positive row count is pressed as Down.
    /// </summary>
    public FluentNoodles SelectMenuItem(int x, int y) {
      ShowMenu();
      Left(menuX); UpOrDown(y, menuY); Right(x); 
      menuX = x; menuY = y;
      Select();     
      return this;
    }

    public FluentNoodles ClearMenuDefinition() {
      menuDefinition.Clear();
      return this;
    }

    /// <summary>
    /// Each call adds a new row one below the highest row stored so far, starting at 0 when the map
    /// is empty; a name already present is overwritten with its new cell.
    /// </summary>
    public FluentNoodles DefineMenuRow(params string[] entries) {
      var y = menuDefinition.Any()
        ? menuDefinition.Max(x => x.Value.y) + 1 : 0;
      for (int x = 0; x < entries.Length; x++)
        menuDefinition[entries[x]] = new TilePosition(x, y);
      return this;
    }

    /// <summary>
    /// Items fill rows of rowSize from left to right, each row one tile lower in y; with rowSize 3,
    /// item 4 lands at (x+1, y-1), and null or empty items are skipped but still take their slot.
    /// </summary>
    public FluentNoodles PlaceGrid(int x, int y, int rowSize, params string[] items) {
      for (int i = 0; i < items.Length; i++) {
        var design = items[i];
        if (!design.IsNullOrEmpty()) {
          PlaceAt(design, x + i % rowSize, y - i / rowSize);
        }
      }

      return this;
    }
    
    public FluentNoodles PlaceAt(string what, int x, int y) {
      CursorAt(x, y);
      return SelectMenuItem(what);
    }
    
    public FluentNoodles PlaceAt(int menuX, int menuY, int x, int y) {
      CursorAt(x, y);
      return SelectMenuItem(menuX, menuY);
    }

    /// <summary>
    /// Throws KeyNotFoundException when the name was never given to DefineMenuRow.
    /// </summary>
    public FluentNoodles SelectMenuItem(string what) {
      SelectMenuItem(menuDefinition[what].x, menuDefinition[what].y);
      return this;
    }

    /// <summary>
    /// The cursor's world x and z are rounded to tile coordinates, then only the difference to the
    /// target is queued; from (0,0) to (-2,1) this queues Up(1) and Left(2).
    /// </summary>
    public FluentNoodles CursorAt(int x, int y) {
      var pos = NNAssert.CurrentCursorPosition();
      var fromX = Mathf.RoundToInt(pos.x);
      var fromY = Mathf.RoundToInt(pos.z);
      UpOrDown(fromY, y);
      LeftOrRight(fromX, x);
      return this;
    }

    private void ExecuteCommands(string commands) {
      foreach(var cmd in commands) {
        ProcessCommand(cmd);
      }
    }

    /// <summary>
    /// Letters other than L, R, U, D, E and W queue nothing.
    /// </summary>
    private FluentNoodles ProcessCommand(char cmd) {
      switch (cmd) {
        case 'L': return Left();
        case 'R': return Right();
        case 'U': return Up();
        case 'D': return Down();
        case 'E': return ReturnToStart();
        case 'W': return WaitInstruction();
      }

      return this;
    }

    /// <summary>
    /// Moves the world cursor onto the bot at position botIdx in the ordered programmables list,
    /// then chooses menu cell (0,0).
    /// </summary>
    public FluentNoodles StartProgramBot(int botIdx = 0) {
      var pos = NNAssert.FromMainThread(() => NNAssert.CookObjectTilePositionCurrent(botIdx));
      CursorAt(pos.x, pos.y);
      SelectMenuItem(0, 0);
      return this;
    }
    
    /// <summary>
    /// Every character of commands becomes one press through ProcessCommand, and the final Select
    /// confirms the program.
    /// </summary>
    public FluentNoodles ProgramBot(string commands, int botIdx = 0) {
      StartProgramBot(botIdx);
      ExecuteCommands(commands);
      Select(); // Validate
      return this;
    }
    
    public FluentNoodles BotAt(int x, int y, int botType = 0) {
      CursorAt(x, y);
      SelectMenuItem(botType, 0);
      return this;
    }

    public bool WaitLongFor(Func<bool> condition) {
      return WaitFor(condition, 60);
    }

    /// <summary>
    /// Busy-polls the condition on the main thread with no sleep; whole seconds are compared, so
    /// maxSeconds 10 expires once 10000 ms have elapsed, and a false result is logged as an error
    /// rather than thrown.
    /// </summary>
    public bool WaitFor(Func<bool> condition, int maxSeconds = 10) {
      var s = new Stopwatch(); 
      s.Start();
      while (s.ElapsedMilliseconds / 1000 < maxSeconds) {
        if (NNTestRunner.Instance.FromMainThread(condition)) {
          return true;
        }
      }
      Debug.LogError($"Wait expired after {maxSeconds}s; stopwatch->{s.ElapsedMilliseconds}ms");
      return false; // Wait expired...
    }
    
    /// <summary>
    /// Waits two main-thread round trips before polling, then fails the test if PlaybackPhase is
    /// not paused within the default 10 seconds.
    /// </summary>
    public FluentNoodles WaitForPlaybackPause() {
      WaitNFrames(2);
      Assert.IsTrue(WaitFor(() => GameMain.Find<PlaybackPhase>().IsPaused));
      return this;
    }

    public FluentNoodles WaitForLevelSelection() {
      Assert.IsTrue(WaitLongFor(() => GameStateMachine.Instance.IsLevelSelectionState));
      return this;
    }
    
    public FluentNoodles WaitForHistogramScreen() {
      Assert.IsTrue(WaitLongFor(() => GameStateMachine.Instance.IsHistogramState));
      return this;
    }
    
    public FluentNoodles WaitForHistogramScreenAndExportGif() {
      return WaitForHistogramScreen();
    }
    
    public FluentNoodles WaitForTutorialObjective(int index) {
      Assert.IsTrue(WaitLongFor(() => GameMain.Find<TutorialObjectives>().RelativeActiveItem == index));
      return this;
    }

    /// <summary>
    /// Each count performs one main-thread round trip through WaitFor with a condition that is true
    /// at once.
    /// </summary>
    public FluentNoodles WaitNFrames(int frameCount) {
      for (int i = 0; i < frameCount; i++)
        WaitFor(() => true);
      return this;
    }

    /// <summary>
    /// Blocks the test thread only; the game keeps running meanwhile.
    /// </summary>
    public FluentNoodles WaitTime(int millis) {
      Thread.Sleep(millis);
      return this;
    }

    public FluentNoodles WaitForEndMessagePhase() {
      WaitFor(() => GameStateMachine.Instance.IsEndMessageState);
      return this;
    }

    public FluentNoodles _ClearAllObjects() {
      NNAssert.OnMainThread(CookObjects.DestroyAll);
      return this;
    }
  }
}
