/*
 * Base class for game test fixtures, wiring scripted input and level loading around each NUnit
 * test. SetUp replaces the game input with a fresh NnTestRunningInput and wraps it in a new
 * FluentNoodles that subclasses use through fn. Loading a level selects a progression, sets the
 * save override and preferences, and publishes state-machine transitions with fixed sleeps, then
 * polls until the requested level is active. TearDown clears that state, restores the normal
 * input, and publishes four back transitions to leave the game for the next test. The remaining
 * members are assertions that read game state on the main thread.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Commands;
using GameCore.Core;
using GameCore.Events;
using GameCore.Extensions;
using GameCore.FSM;
using GameCore.Input;
using GameCore.Interfaces;
using GameCore.Misc;
using GameCore.Phases;
using GameCore.UI;
using NUnit.Framework;
using TMPro;
using UnityEngine;
using Assert = NUnit.Framework.Assert;
using Debug = UnityEngine.Debug;

namespace GameCore.Tests.Misc {
  public class NNTest {
    private FluentNoodles fluentNoodles;
    private int levelIndex;
    
    protected FluentNoodles fn => fluentNoodles;

    /// <summary>
    /// The event is published on the main thread and the test thread then sleeps delayMs; there is
    /// no check that the transition happened.
    /// </summary>
    private NNTest Transition(string transition, int delayMs = 300) {
      // Use different time outs for transition, as they are enqueued in a second thread in the state machine
      NNTestRunner.Instance.OnMainThread(() => {
        RedBus.DirectPublish(new GameStateTransitionEvent(transition));
      });
      Thread.Sleep(delayMs);

      return this;
    }

    private NNTest ForwardTransition() {
      return Transition("forward");
    }

    protected NNTest BackTransition() {
      return Transition("back", 100);
    }

    [SetUp]
    public void SetUp() {
      // Each test gets its own input source and FluentNoodles, so menu memory and delay settings
      // never carry over between tests.
      NnTestRunningInput runningInput = new NnTestRunningInput();
      ((NewTRGI)GameInput.Instance).OverrideRewiredGameInput(runningInput);
      
      this.fluentNoodles = new FluentNoodles(runningInput, FluentNoodles.DEFAULT_FRAME_DELAY);
      fluentNoodles.ClearMenuDefinition();
      
      Debug.LogError("Executing test: "+TestContext.CurrentContext.Test.MethodName);
    }
    
    protected void TestWithSaveFull(int levelIndex) => TestWithSave(levelIndex, false);
    
    protected void TestWithSave(int levelIndex, bool demo, string saveText = null) {
      LoadFor(levelIndex, demo, saveText);
      // Default lesson for test... with Ludicrous speed and histogram & gif
      fn.Playback()
        .Faster(6)
        .WaitForHistogramScreenAndExportGif();
    }
    
    
    protected void TestPlaybackPauseForwardBackward(int levelIndex, int stopAtInstructionIndex = -1) {
      LoadFor(levelIndex, false);
      TestPlaybackPauseForwardBackwardNoLoad(stopAtInstructionIndex);
    }
    
    protected void TestPlaybackPauseForwardBackwardNoLoad(int stopAtInstructionIndex) {
      fn.PlaybackFasterAndPauseAtInstruction(stopAtInstructionIndex);
    }
        
    /// <summary>
    /// Only a null saveText triggers the lookup in TestsSaves.SAVES_BY_INDEX by the same one-based
    /// index; an empty string is passed through as the save.
    /// </summary>
    protected void LoadFor(int levelIndex, bool usePreview, string saveText = null) {
      if (saveText == null) {
        saveText = TestsSaves.SAVES_BY_INDEX[levelIndex];
      }
      
      DemoOrFullLevel(levelIndex, usePreview, saveText);
    }
    /// <summary>
    /// Passes an empty save text, so the save table is not consulted.
    /// </summary>
    protected void LoadFor(int levelIndex) => LoadFor(levelIndex, false, "");
    
    protected void DemoOrFullLevel(int levelIndex, bool demo, string saveText = null, bool skipMessage = true) {
      Level(levelIndex, demo ? "ProgressionDemo" : "ProgressionFull", saveText, skipMessage);
    }

    protected void TestLevel(int levelIndex) {
      Level(levelIndex, "ProgressionTests");
    }

    /// <summary>
    /// Callers pass a one-based level number that is turned into a zero-based index here;
    /// LoadFor(8) selects index 7, and the final wait fails the test unless that level becomes
    /// current within 10 seconds.
    /// </summary>
    private void Level(int levelIndex, string progression = null,  string saveText = null, bool skipMessage = true ) {
      if (!progression.IsNullOrEmpty()) {
        NNTestRunner.Instance.OnMainThread(() => RootModel.SingleProgression(progression));
      }
      levelIndex--;
      this.levelIndex = levelIndex;
      GameStateBlackboard.SaveOverride = saveText;
      OnLevelIndexChanged(skipMessage);
      Assert.IsTrue(
        fn.WaitFor(() => Settings.Instance.Progression.Levels.IndexOf(GameStateBlackboard.Level) == levelIndex, 10)
      );
    }

    /// <summary>
    /// A negative index skips everything, so no preferences are written and no transition is
    /// published; otherwise "continue" starts the level and "forward" moves past its opening
    /// message when skipMessage is set.
    /// </summary>
    private void OnLevelIndexChanged(bool skipMessage) {
      if (levelIndex < 0) {
        return;
      }
      
      NNAssert.OnMainThread(() => {
          Prefs.LevelIndex = levelIndex;
          Prefs.SaveIndex = 99;
      });
      
      Transition("continue");
      if (skipMessage) {
        ForwardTransition();
      }
    }

    /// <summary>
    /// Four back transitions are published whatever state the test ended in, each followed by a 100
    /// ms sleep.
    /// </summary>
    [TearDown]
    public void TearDown() {
      levelIndex = -1;
      GameStateBlackboard.SaveOverride = null;
      ((NewTRGI)GameInput.Instance).OverrideRewiredGameInput(null); 
      BackTransition().BackTransition()
        .BackTransition().BackTransition();
    }

    protected void AssertCursorIndex(int index) {
      Assert.AreEqual(index, NNAssert.FromMainThread(() => Blackboard.BBCmdIndexInt));
    }
    
    private static Transform MessageTransform() {
      return GameMain.Instance.ViewMarkerFor("LevelMessage")
        .transform.Find("MessageDescription");
    }

    protected void AssertMessageVisible(bool visible) {
      Assert.AreEqual(visible, 
        NNAssert.FromMainThread(() => MessageTransform().gameObject.activeInHierarchy)
      );
    }
    
    protected void AssertMessageContains(string text) {
      Assert.IsTrue(
        NNAssert.FromMainThread(() => MessageTransform()
          .GetComponent<TextMeshProUGUI>().text
        ).Contains(text)
      );
    }

    protected static void AssertFirstCookObjectPosition(int x, int y) {
      Assert.AreEqual(new TilePosition(x, y), 
        new TilePosition(FirstCookObject()));
    }

    protected static void AssertFirstCookObjectLoopStart(int loopStart) {
      Assert.AreEqual(loopStart, FirstCookObject().Entity.LoopStart);
    }

    protected void AssertFirstCookObjectOrientation(BotDirection direction) {
      Assert.AreEqual(direction, FirstCookObject().Direction);
    }
    
    /// <summary>
    /// A null filter counts every cook object; otherwise an object counts when its own definition
    /// name or its extra definition name equals the filter.
    /// </summary>
    protected void AssertCookObjectCountIncludingExtra(int count, string filter = null) {
      Assert.AreEqual(count, NNAssert.FromMainThread(() =>
        CookObjects.All(x => filter == null || (x.CookDef.name == filter) 
                            || x.ExtraCookDef?.name == filter).Count() 
      ));
    }
    
    protected void AssertCookObjectCountWithoutExtra(int count, string filter = null) {
      Assert.AreEqual(count, NNAssert.FromMainThread(() =>
        CookObjects.All(x => filter == null || (x.CookDef.name == filter) 
        ).Count()
        ));
    }
    
    /// <summary>
    /// With no bot indexes only bot 0 is checked; otherwise every listed bot must hold exactly the
    /// same command string.
    /// </summary>
    protected void AssertProgramCommands(string commands, params int[] botIndexes) {
      if (botIndexes.Length == 0) {
        AssertIndividualBotCommands(commands, 0);
        return;
      }
      foreach (var i in botIndexes) {
        AssertIndividualBotCommands(commands, i);
      }
    }

    /// <summary>
    /// Concatenates the ToSave text of every command of the bot at botIndex in the ordered
    /// programmables list and compares it with the expected string.
    /// </summary>
    private static void AssertIndividualBotCommands(string commands, int botIndex) {
      var finalProgramCommands = NNAssert.FromMainThread(() => string.Join("", 
        CookObjects.OrderedProgrammables()
          .Skip(botIndex).First().Commands.Select(x => x.ToSave)));
      Assert.AreEqual(commands, finalProgramCommands);
    }

    public static CookObject[] AllCookObjects() {
      return NNAssert.FromMainThread(() =>CookObjects.All().ToArray());
    }
    
    public static CookObject FirstCookObject() {
      return NNAssert.FromMainThread(() => CookObjects.All().First());
    }
    
    protected void StepAndAssertPosition(int x, int y) {
      StepRightAndWait();
      AssertFirstCookObjectPosition(x, y);
    }

    /// <summary>
    /// Waits one main-thread round trip, then a single StepRight plays one instruction, and the
    /// call blocks until playback is paused again before any state is checked.
    /// </summary>
    private void StepRightAndWait() {
      fn.WaitNFrames(1) // Just in case
        .StepRight()
        .WaitForPlaybackPause();
    }

    protected void StepAndAssertOrientation(BotDirection orientation) {
      StepRightAndWait();
      AssertFirstCookObjectOrientation(orientation);
    }

    protected void StepAndAssertOrientationAndPosition(BotDirection orientation, int x, int y) {
      StepRightAndWait();
      AssertFirstCookObjectOrientation(orientation);
      AssertFirstCookObjectPosition(x, y);
    }

    protected void StepAndAssertErrorMessageContains(string message) {
      StepRightAndWait();
      AssertErrorMessageContains(message);
    }
    
    protected static void AssertErrorMessageContains(string message) {
      AssertErrorMessageVisible(true);
      
      var msg = NNAssert.FromMainThread(() => GameMain.Instance.ViewMarkerFor("MessageConsole")
        .GetComponentInChildren<TextMeshProUGUI>().text);
      Assert.IsTrue(msg.Contains(message), "Expected '"+msg+"' to contain '"+message+"'");
    }
    
    /// <summary>
    /// The console counts as visible exactly when it is not empty.
    /// </summary>
    protected static void AssertErrorMessageVisible(bool visible) {
      var empty = NNAssert.FromMainThread(() => MessageConsole.IsEmpty());
      Assert.AreNotEqual(empty, visible);
    }
  }
}
