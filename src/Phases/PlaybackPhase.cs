/*
 * Plays a program back frame by frame by moving a fractional cursor, totalCycleValue, through the
 * command indices of every cook entity. Update turns playback, step and cancel input into a state
 * and cycle bounds. ActualPlayback then advances or rewinds the cursor, calling each entity's
 * command Enter, Lerp and Exit around every index it crosses, and pauses at the bounds. Game
 * events end a run: success posts scores and moves to the next level, while failure caps how far
 * playback may go. OnPhaseStart builds the ordered entity list and records start info, which
 * OnPhaseEnd restores.
 */
using UnityEngine;
using GameCore.UI;
using CookGame.Scripts.Cook;
using System;
using GameCore.Commands;
using GameCore.Events;
using GameCore.Models;
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.FSM;
using GameCore.Misc;
using GameCore.Models.Audio;

namespace GameCore.Phases
{
  public class PlaybackPhase : GameModel
  {
    CookEntity[] entities;
    /// <summary>
    /// The cursor's fraction drives the current command's Lerp.
    /// </summary>
    float totalCycleValue = 0;
    int cmdIndex;
    /// <summary>
    /// cycleMax and cycleMin are soft stops set by stepping and by the playback button.
    /// hardCycleMax caps playback after a failure. ResetCycleCap lifts all three.
    /// </summary>
    int cycleMax;
    int hardCycleMax;
    int cycleMin;
    bool phaseJustStarted;
    bool stopAtInstructionRequested;

    private int botAreaMetricValue;

    /// <summary>
    /// GetType is matched exactly. A type not listed, including a subclass of a listed one,
    /// therefore gets index -1 and sorts before RecipeAutoMake.
    /// </summary>
    public static Type[] CookEntityOrder = { typeof(RecipeAutoMake), typeof(DroneCookEntity), typeof(ConveyorBelt), typeof(Teleport), typeof(CookEntity) };

    PlaybackState state { get; set; }

    public PlaybackPhase() : base(true)
    {
      active = false;
    }

    protected override void Init()
    {
      base.Init();

      // These subscriptions last for the object's lifetime, so FinishPlayback itself discards
      // events outside an active run.
      this.Subscribe<AllRequirementsMetEvent>((x) => FinishPlayback(true));
      this.Subscribe<BotCollisionEvent>(x => FinishPlayback(false, "Bot collision"));
      this.Subscribe<BotOutOfBoundsEvent>(x => FinishPlayback(false, "Bot out of bounds"));
      this.Subscribe<BatteryDepletedEvent>(x => FinishPlayback(false, "Battery depleted"));
      this.Subscribe<FoodExpiredEvent>(x => FinishPlayback(false, "Food expired"));
      this.Subscribe<DoubleUseEvent>(x => FinishPlayback(false, "Double use of " + x.CookObject.CookDef.name));

      this.Subscribe<BotAreaMetricEvent>(x => this.botAreaMetricValue = x.metricValue);
    }

    /// <summary>
    /// For example, 07Salad becomes 06Salad and 03Salad stays as it is. A name whose first two
    /// characters are not digits, or are 00, is returned unchanged.
    /// </summary>
    string HackNameForHistograms(string currentName)
    {
      // Ugly hack: we changed the level indices of the level mock ups. In order to be able to reuse the old pre-generated data,
      // We change some names back
      if (int.TryParse(currentName.Substring(0, 2).TrimStart('0'), out var levelNumber))
      {
        if (levelNumber < 6)
          return currentName;
        var frontPart = (levelNumber - 1).ToString("00");
        return frontPart + currentName.Substring(2);
      }

      return currentName;
    }

    void FinishPlayback(bool successful, string cause = null)
    {
      if (!active || state == PlaybackState.Finished)
        return;

      if (successful)
      {
        Prefs.LevelIndex++;
        StateFinished();
        NNA.LevelFinished();
        var hackedName = HackNameForHistograms(GameStateBlackboard.Level.name);
        Blackboard.BBHistogramLines = null;
        // The cycle metric is the cursor floored, so 12.8 gives 12.
        Blackboard.BBMetricTotalCycles = Mathf.FloorToInt(totalCycleValue);

        // Levels that skip the histogram move on at once. Others wait for the score post, and
        // either callback then navigates.
        if (GameStateBlackboard.Level.SkipHistogram)
        {
          NavigateToNextLevel();
        }
        else
        {
          Blackboard.BBMetricBotArea = botAreaMetricValue;
          Postman.PostScores(OnPostScoresSuccess, OnPostScoresFailure, hackedName, LayoutPhase.SaveFileText(), Blackboard.BBMetricTotalCycles, Blackboard.BBMetricProgramSize, Blackboard.BBMetricBotArea);
        }
      }
      else
      {
        MessageConsole.Instance.LogError(cause);

        // Failure caps playback one command past the current index. For example, failing during
        // command 7 lets the cursor reach 8 and pause there, while the phase keeps running.
        hardCycleMax = cmdIndex + 1;
        cycleMax = hardCycleMax;
        Sounds.Play(CynerioSfx.ProgramFail, null);
      }
    }

    void OnPostScoresSuccess(string result)
    {
      Blackboard.BBHistogramLines = result;
      // Waits RequirementsMetDelay before navigating. The failure callback navigates at once,
      // leaving the histogram lines null.
      InvokeLater.Invoke(NavigateToNextLevel, Settings.RequirementsMetDelay);
    }

    private void OnPostScoresFailure(string error)
    {
      Debug.LogError("Post scores error:" + error);
      NavigateToNextLevel();
    }

    private void NavigateToNextLevel()
    {
      UpdateMaxLevelReached();
      TransitionForward();
    }

    static void UpdateMaxLevelReached()
    {
      var currentIndex = Settings.Instance.Progression.Levels.IndexOf(GameStateBlackboard.Level);
      // Max keeps the furthest level reached. Replaying index 1 after reaching 5 gives max(2, 5),
      // which stays 5.
      var nextIndex = Mathf.Max(currentIndex + 1, MaxLevelReached());
      Prefs.MaxLevelReached = nextIndex;
    }

    public static int MaxLevelReached() => Prefs.MaxLevelReached;

    /// <summary>
    /// Must be called before OnPhaseStart. The flag keeps that call from resetting cycleMax, so the
    /// run pauses when the cursor reaches instructionIndex, unless PlaybackStartStep overrides it
    /// with 1.
    /// </summary>
    public void StopAtInstruction(int instructionIndex)
    {
      ResetCycleCap();
      stopAtInstructionRequested = true;
      cycleMax = instructionIndex;
    }

    void ResetCycleCap()
    {
      hardCycleMax = int.MaxValue;
      cycleMax = int.MaxValue;
      cycleMin = int.MinValue;
    }

    public bool IsPaused { get { return active && state == PlaybackState.Paused; } }

    void StatePaused()
    {
      if (state == PlaybackState.Paused)
        return;

      state = PlaybackState.Paused;
      Transition("pause");
    }

    void StatePlayingForward(bool publish)
    {
      if (state == PlaybackState.PlayingForward)
        return;
      state = PlaybackState.PlayingForward;

      if (publish)
      {
        RedBus.DirectPublish(new GameStateEvent(GameStateEnum.PlaybackPlaying));
        Transition("play");
      }
    }

    void StatePlayingBackward()
    {
      state = PlaybackState.PlayingBackward;
    }

    void StateFinished()
    {
      state = PlaybackState.Finished;
    }

    protected override void Update()
    {
      base.Update();

      if (state == PlaybackState.Finished)
        return;

      // Captured before input is handled. On the frame the state leaves Paused, and on the first
      // frame, ActualPlayback therefore still enters the current command.
      bool wasPausedState = (state == PlaybackState.Paused || phaseJustStarted);

      if (input.GetButtonDown(RewiredAction.Cancel) || input.GetButtonDown(RewiredAction.MouseRightButton))
      {
        TransitionBack();
      }
      else if (input.GetButtonDown(RewiredAction.Playback) && !phaseJustStarted && cmdIndex < hardCycleMax && (state == PlaybackState.Paused || state == PlaybackState.PlayingForward))
      {
        // While playing, the playback button stops at the next whole command rather than
        // mid-command. At cursor 4.3, cmdIndex 4 gives cycleMax 5.
        ResetCycleCap();

        if (state == PlaybackState.Paused)
        {
          StatePlayingForward(true);
        }
        else
          cycleMax = Mathf.Min(cmdIndex + 1, hardCycleMax);
      }

      else if (state == PlaybackState.Paused && input.GetButton(RewiredAction.StepRight) && cmdIndex < hardCycleMax)
      {
        // Step right is read as held, not pressed. Each time the one-command stop is reached and
        // playback pauses, the next frame steps again.
        ResetCycleCap();
        cycleMax = Mathf.Min(cmdIndex + 1, hardCycleMax);
        StatePlayingForward(true);
      }
      else if (state == PlaybackState.Paused && input.GetButton(RewiredAction.StepLeft) && cmdIndex > 0)
      {
        ResetCycleCap();
        // Plays backward until the cursor falls to the previous whole command.
        cycleMin = cmdIndex - 1;
        StatePlayingBackward();
      }
      else if (state == PlaybackState.PlayingForward && input.GetButtonDown(RewiredAction.StepRight))
      {
        // While playing, the step buttons change the speed index instead, relative to the index
        // actually in use.
        Blackboard.PlaybackExtraBpmIndex = Blackboard.ActualPlaybackExtraBpmIndex + 1;
      }
      else if (state == PlaybackState.PlayingForward && input.GetButtonDown(RewiredAction.StepLeft))
      {
        Blackboard.PlaybackExtraBpmIndex = Blackboard.ActualPlaybackExtraBpmIndex - 1;
      }

      if (state == PlaybackState.PlayingForward || state == PlaybackState.PlayingBackward)
        ActualPlayback(wasPausedState);

      phaseJustStarted = false;
    }

    void PerformCommandsLerp(float lerp)
    {
      entities.Each(x =>
      {
        // Entities with no command at the current index are skipped.
        x.CommandFor(cmdIndex)?.Lerp(x.CookObject, EasingFunction.GetEasingFunction(x.CommandFor(cmdIndex).Easing()).Invoke(0, 1, lerp));
      });
    }

    void PerformCommandsEnter(bool forward)
    {
      entities.Each(x =>
      {
        x.CommandFor(cmdIndex)?.Enter(x.CookObject, forward);
      });
    }

    void PerformCommandsExit(bool forward)
    {
      entities.Each(x =>
      {
        x.CommandFor(cmdIndex)?.Exit(x.CookObject, forward);
      });
    }

    void ActualPlayback(bool wasPausedState)
    {
      // At or past a bound, the cursor is clamped into [cycleMin, cycleMax] and playback pauses.
      // This also catches a cursor left on a bound by the previous frame's snap.
      if (totalCycleValue >= cycleMax || totalCycleValue >= hardCycleMax || totalCycleValue <= cycleMin)
      {
        totalCycleValue = Mathf.Clamp(totalCycleValue, cycleMin, cycleMax);
        StatePaused();
      }
      else
      {
        if (wasPausedState)
        {
          if (state == PlaybackState.PlayingForward)
            PerformCommandsEnter(true);
          else
          {
            // Resuming backward from 4.0 works on command 3, entered in reverse, because the
            // cursor sits at that command's end.
            cmdIndex--;
            PerformCommandsEnter(false);
          }
        }

        float delta = GameMain.Instance.deltaTime * Blackboard.ComputedSpeed;

        if (state == PlaybackState.PlayingBackward)
          delta = -delta;

        totalCycleValue += delta;

        // Crossing a bound finishes the remaining commands at once and snaps the cursor onto the
        // bound. The next frame then pauses.
        if (totalCycleValue >= cycleMax)
        {
          PlayForwardToCycleMax();
          RedBus.DirectPublish(new PlaybackCyclesEvent(cmdIndex));
        }
        else if (totalCycleValue <= cycleMin)
        {
          PlayBackwardToCycleMin();
          RedBus.DirectPublish(new PlaybackCyclesEvent(cmdIndex));
        }
        else
        {
          // A large delta can cross several whole commands in one frame, so they are stepped one
          // at a time. The loops stop if a step finishes the run, as FinishPlayback does on
          // success.
          while (cmdIndex < Mathf.FloorToInt(totalCycleValue) && state != PlaybackState.Finished)
          {
            PerformNextOperation();
            RedBus.DirectPublish(new PlaybackCyclesEvent(cmdIndex));

          }

          while (cmdIndex > Mathf.CeilToInt(totalCycleValue) && state != PlaybackState.Finished)
          {
            PerformPrevOperation();
            RedBus.DirectPublish(new PlaybackCyclesEvent(cmdIndex));
          }

          // The fraction drives the current command, so cursor 3.25 runs command 3 at 0.25.
          PerformCommandsLerp(totalCycleValue % 1);
        }

        if (state != PlaybackState.Finished)
          Blackboard.BBCmdIndex = totalCycleValue;
      }
    }

    /// <summary>
    /// Snaps the cursor to cycleMin, rewinds the current command to its start, exits it backward
    /// and clears the per-turn flags.
    /// </summary>
    void PlayBackwardToCycleMin()
    {
      totalCycleValue = cycleMin;
      bool first = true;

      PerformCommandsLerp(0);
      PerformCommandsExit(false);
      ResetCyclesDoneThisTurn();
      ResetUsedThisTurnIndicator();

      while (cmdIndex > cycleMin)
      {
        if (first)
          first = false;
        else
          PerformCommandsEnter(false);

        PerformCommandsLerp(0);
        PerformCommandsExit(false);
        ResetUsedThisTurnIndicator();
        ResetCyclesDoneThisTurn();
      }
    }

    /// <summary>
    /// The first command was already entered, so only later ones get Enter. Going from cmdIndex 4
    /// to cycleMax 6, command 4 finishes, then 5 is entered and finished, leaving cmdIndex 6.
    /// </summary>
    void PlayForwardToCycleMax()
    {
      totalCycleValue = cycleMax;
      bool first = true;

      while (cmdIndex < cycleMax)
      {
        if (first)
          first = false;
        else
          PerformCommandsEnter(true);

        PerformCommandsLerp(1);
        PerformCommandsExit(true);
        cmdIndex++;
        ResetUsedThisTurnIndicator();
        ResetCyclesDoneThisTurn();
      }
    }

    /// <summary>
    /// The current command is finished and exited before the index advances, and the per-turn flags
    /// are cleared before the next command enters.
    /// </summary>
    void PerformNextOperation()
    {
      PerformCommandsLerp(1);
      PerformCommandsExit(true);
      cmdIndex++;
      ResetUsedThisTurnIndicator();
      ResetCyclesDoneThisTurn();
      PerformCommandsEnter(true);
    }

    void PerformPrevOperation()
    {
      PerformCommandsLerp(0);
      PerformCommandsExit(false);
      // At index 0, the first command is rewound and exited, but nothing before it is entered.
      if (cmdIndex == 0)
        return;
      cmdIndex--;
      ResetUsedThisTurnIndicator();
      ResetCyclesDoneThisTurn();
      PerformCommandsEnter(false);
    }

    static void ResetUsedThisTurnIndicator()
    {
      CookObjects.All().Each(x => x.UsedThisTurn = false);
    }

    static void ResetCyclesDoneThisTurn()
    {
      CookObjects.All().Each(x => x.CyclesDoneThisTurn = 0);
    }

    public void OnPhaseStart()
    {
      // Nothing is published here: the playing event is sent below, and no play transition is
      // requested on entry.
      StatePlayingForward(false);

      RedBus.DirectPublish(new LogInputToAnalytics());

      NNA.PlaybackStarted();

      Blackboard.PlaybackBpmIndex = 0;
      Blackboard.PlaybackExtraBpmIndex = 0;
      cmdIndex = 0;
      totalCycleValue = 0;
      // Makes the first Update enter command 0 and ignore the playback button for that frame.
      phaseJustStarted = true;
      // Stays -1 until a BotAreaMetricEvent arrives during the run.
      botAreaMetricValue = -1;

      if (!stopAtInstructionRequested)
        ResetCycleCap();

      stopAtInstructionRequested = false;

      if (Blackboard.PlaybackStartStep)
      {
        cycleMax = 1;
      }

      ResetUsedThisTurnIndicator();

      RedBus.DirectPublish(new ClearMadeCountEvent());

      RedBus.DirectPublish(new GameStateEvent(GameStateEnum.PlaybackPlaying));

      GameMain.Find<FloorGrid>().Active = false;

      // A fresh recipe auto-maker joins the objects' entities. Nulls are dropped, Union removes
      // duplicates, and the result is sorted by CookEntityOrder.
      var entities = new[] { CreateRecipeAutoMake() }.Union(CookObjects.All().Select(x => x.Entity).NotNull()).OrderBy(x => Array.IndexOf(CookEntityOrder, x.GetType())).ToArray();

      // Make sure recipe automaking happens
      this.entities = entities;

      if (entities.Empty())
        return;

      entities.Each(x => { x.RecordStartInfo(); });
    }

    static CookEntity CreateRecipeAutoMake()
    {
      return new CookEntityFactory().Build(CookEntityType.RecipeMaker);
    }

    public void OnPhaseEnd()
    {
      StateFinished();

      entities.Each(x =>
      {
        x?.ResetToStart();
      });

      // ToArray snapshots the pickable objects, so the destroy calls do not run while the query is
      // being enumerated.
      CookObjects.All(x => x.CookDef.CanBePickedUp).ToArray().Each(x =>
      {
        x.OnDestroy();
        x.DestroyView();
      });

      Blackboard.ResetBB();
    }
  }
}
