/*
 * Runs the game's screen and phase flow as a table of named transitions between GameState objects.
 * Init creates every state, enters boot, then registers transitions with To, Forward and Back,
 * which store source key, transition name and destination key; states are added and initialised on
 * first use. A GameStateTransitionEvent names a transition, and OnGameStateTransition looks it up
 * for the current state, calls Exit on it and Enter on the new one. Update asks for a back
 * transition when the Menu button is pressed in a state that allows it.
 */
using System.Collections.Generic;
using System.Linq;
using GameCore.Core;
using GameCore.Input;
using GameCore.Misc;
using GameCore.Models;
using GameCore.Phases;
using GameCore.UI;
using GameCore.UI.OptionsMenu;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace GameCore.FSM
{
  public class GameStateMachine : GameModel
  {
    // simple singleton, could do better maybe
    public static GameStateMachine Instance;
    
    /// <summary>
    /// A null destination key marks a transition that leaves to the root and changes nothing.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> Transitions = new Dictionary<string, Dictionary<string, string>>();
    private Dictionary<string, GameState> StatesByName = new Dictionary<string, GameState>();
    /// <summary>
    /// These flags only test the type of the current state.
    /// </summary>
    public bool IsDuringPlayBack => CurrentState is GameStatePlaybackPlaying || CurrentState is GameStatePlaybackPaused;
    public bool IsEndMessageState => CurrentState is GameStateEndLevelMessage;
    public bool IsLevelSelectionState => CurrentState is GameStateLevelSelection;
    public bool IsHistogramState => CurrentState is GameStateHistogram;
    
    private GameState CurrentState   ;
    
    /// <summary>
    /// firstPartOfGame shows the boot camera and hides the side screens and timeline, otherwise the
    /// reverse; markers or components that are absent are skipped.
    /// </summary>
    public void EnsureProperState(bool firstPartOfGame)
    {
        GameMain.Instance.ViewMarkerFor("BootCamera")?.SetActive(firstPartOfGame);
        GameMain.Instance.ViewMarkerFor("ScreenLeftSide")?.SetActive(!firstPartOfGame);
        GameMain.Instance.ViewMarkerFor("ScreenRightSide")?.SetActive(!firstPartOfGame);

        GameMain.Find<TimelineManager>()?.ShowView(!firstPartOfGame);
        if (firstPartOfGame)
        {
            GameMain.Find<TutorialObjectives>()?.ShowView(false);
            Tooltip.Instance.HideAllNamed();
        }
    }
    
    public GameStateMachine() : base(true)
    {
      // The most recently constructed machine becomes Instance.
      Instance = this;
    }
    
    private void AddStateIfNeeded(GameState gameState)
    {
      if (gameState == null) return;
      // States are kept by Key, so the first object registered under a key wins and is initialised
      // only once.
      if (StatesByName.ContainsKey(gameState.Key)) return;
      StatesByName[gameState.Key] = gameState;
      gameState.Init(this);
    }
    
    private void To(GameState destination, string transition, params GameState[] sources )
    {
      AddStateIfNeeded(destination);
      var destinationKey = destination?.Key;
      foreach (var source in sources)
      {
        var sourceKey = source.Key;
        AddStateIfNeeded(source);
        if (!Transitions.ContainsKey(sourceKey)) Transitions[sourceKey] = new Dictionary<string, string>();
        // Registering the same source and transition again overwrites the destination.
        Transitions[sourceKey][transition] = destinationKey;
      }
    }

    private void Forward(GameState destination, params GameState[] sources)
    {
      To(destination, "forward", sources);
    }
    
    private void Back(GameState destination, params GameState[] sources)
    {
      To(destination, "back", sources);
    }
    
    protected override void Init()
    {
      base.Init();
      var boot = new GameStateBoot();
      var levelSelection = new GameStateLevelSelection();
      var saveSelection = new GameStateSaveSelection();
      var landingMenu = new GameStateMainMenuScreen<LandingMenu>(new LandingMenu());
      var optionsMenu = new GameStateMainMenuScreen<OptionsMenu>(new OptionsMenu());
      var creditsMenu = new GameStateMainMenuScreen<CreditsMenu>(new CreditsMenu());
      var sceneLoad = new GameStateSceneLoad();
      var saveLoad = new GameStateSaveLoad();

      var startLevelMessage = new GameStateStartLevelMessage();
      var layoutPhase = new LayoutPhase();
      // The layout and playback phases are passed to Add before the states that share them are
      // built.
      Add(layoutPhase);
      var layoutFree = new GameStateLayoutFree(layoutPhase);
      var layoutMenu = new GameStateLayoutMenu(layoutPhase);
      var layoutCode = new GameStateLayoutCode(layoutPhase);
      var layoutMove = new GameStateLayoutMove(layoutPhase);
      var layoutLink = new GameStateLayoutLink(layoutPhase);
      var playbackPhase = new PlaybackPhase();
      Add(playbackPhase);
      var play = new GameStatePlaybackPlaying(playbackPhase);
      var pause = new GameStatePlaybackPaused(playbackPhase);
      var histogram = new GameStateHistogram();
      var gifExport = new GameStateGifExport();
      var endLevelMessage = new GameStateEndLevelMessage();

      CurrentState = boot;
      // Boot is entered with no transition name, before any transition exists.
      CurrentState.Enter(null);

      // boot -> landing
      Forward(landingMenu, boot);
      
      // back from the landing menu leaves to the root
      Back(null, landingMenu);

      // the "play" button
      Forward(levelSelection, landingMenu);
      // continue skips level and save selection and goes straight to scene loading.
      To(sceneLoad, "continue", landingMenu);
      
      // options and credits menu
      To(optionsMenu, "options", landingMenu);
      To(creditsMenu, "credits", landingMenu);
      Back(landingMenu, optionsMenu, creditsMenu);

      Forward(levelSelection, landingMenu);
      Forward(saveSelection, levelSelection);
      Back(levelSelection, saveSelection);
      Back(landingMenu, levelSelection);
      Forward(saveSelection, levelSelection);
      Forward(sceneLoad, saveSelection);
      Forward(saveLoad, sceneLoad);
      Forward(startLevelMessage, saveLoad);
      Forward(layoutFree, startLevelMessage);
      Back(saveSelection, layoutFree);
      To(layoutMenu, "layoutMenu", layoutFree);
      To(layoutCode, "layoutCode", layoutFree);

      To(layoutMove, "layoutMove", layoutFree);

      
      To(layoutLink, "layoutLink", layoutFree);
      // Back from any layout sub-state or from playback returns to free layout.
      Back(layoutFree, layoutMenu, layoutCode, layoutMove, layoutLink, play, pause);

      // Play is reachable from every layout state and from pause, while pause is reachable only
      // from play.
      To(play, "play", layoutFree, layoutMenu, layoutCode, layoutMove, layoutLink, pause);

      To(pause, "pause", play);
      
      Forward(histogram, play, pause);
      Forward(endLevelMessage, histogram);
      
      Forward(levelSelection, endLevelMessage);
      Back(layoutFree, histogram);

      // Gif export starts from the histogram or free layout; from it, gifCustomExport returns to
      // free layout and forward goes to the histogram.
      To(gifExport, "gifExportStart", histogram);
      To(gifExport, "gifCustomExport", layoutFree);

      To(layoutFree, "gifCustomExport", gifExport);
      Forward(histogram, gifExport);
      Forward(layoutFree, startLevelMessage);

      // Subscribing last means no transition event is handled until the table is complete.
      Subscribe<GameStateTransitionEvent>(OnGameStateTransition);
    }
    
    protected override void Update()
    {
      base.Update();
      // Only states with BackOnEsc react to the Menu button.
      if (CurrentState.BackOnEsc && input.GetButtonDown(Actions.Menu))
        TransitionBack();
    }
    
    private void OnGameStateTransition(GameStateTransitionEvent evt)
    {
      // Every state that can be current needs at least one registered transition, or this lookup
      // throws.
      var transitionsForThisState = Transitions[CurrentState.Key];
      if (!transitionsForThisState.ContainsKey(evt.Transition))
      {
        // if transition to "pause" and it is paused then we just do nothing as it is correct
        if (evt.Transition == "pause" && CurrentState.GetType().FullName == typeof(GameStatePlaybackPaused).FullName)
          return;
        
        // Unknown transitions are logged and leave the state unchanged.
        Debug.LogError($"Key not found: {evt.Transition} in state {CurrentState}");
        return;
      }
      
      var destinationKey = transitionsForThisState[evt.Transition];
      // Leaving to the root skips Exit and Enter, so the current state stays.
      if (destinationKey == null) return; // back to the root
      var newState = StatesByName[destinationKey];
      // Exit and Enter both get the transition name, so states can tell how they were left or
      // reached.
      CurrentState.Exit(evt.Transition);
      CurrentState = newState;
      CurrentState.Enter(evt.Transition);
    }
  }
}
