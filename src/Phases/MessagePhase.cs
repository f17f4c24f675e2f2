/*
 * Shows a level's intro or end message in a window when the phase starts, or moves straight on
 * when there is nothing to show. OnPhaseStart fills the title and description from the current
 * level through the virtual getters, which EndMessagePhase overrides. It then opens input one
 * frame later, and Update waits for that before dismissing on an OK click, Select or Menu. The
 * static helpers build localized level titles and numbers that other code can reuse.
 */
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Commands;
using GameCore.Core;
using GameCore.Events;
using GameCore.Extensions;
using GameCore.FSM;
using GameCore.Input;
using GameCore.Models;
using GameCore.Models.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.Phases
{
  public class MessagePhase : WindowedGameModel
  {
    TextMeshProUGUI MessageTitle;
    TextMeshProUGUI MessageDescription;
    GameObject MessageInstructions;

    public MessagePhase()
        : base(true, true) { active = false; }

    protected override void Init()
    {
      base.Init();

      View.SetActive(false);

      MessageTitle = View.transform.Find("WindowTitleBg", true).Find("WindowTitleText", true).GetComponent<TextMeshProUGUI>();
      MessageDescription = View.transform.Find("MessageDescription", true).GetComponent<TextMeshProUGUI>();
      descriptionLayout = MessageDescription.GetComponent<LayoutElement>();
      MessageInstructions = View.transform.Find("LevelMessageInstructions", true).gameObject;
      // The OK button is looked up with inactive children included, because the instructions
      // object may be hidden at this point.
      okButton = MessageInstructions.GetComponentInChildren<Button>(true).gameObject;

      // Keeps the controller or keyboard prompt in step whenever the input method changes, not
      // only when the window opens.
      this.Subscribe<InputMethodChangedEvent>(UpdateControllerKeyboardPrompt);
    }

    public void OnPhaseStart()
    {
      View.SetActive(false);

      // EndMessagePhase also runs this method, so it is excluded here and only the intro phase
      // reports a level start.
      if (!(this is EndMessagePhase)) NNA.LevelStarted(GameStateBlackboard.Level.name);

      LevelDef currentRequirements = GameStateBlackboard.Level;
      // With neither a title nor a description there is no window to show, so the phase hands off
      // to the next one a frame later.
      if (GetMessageTitle(currentRequirements).IsNullOrEmpty() && GetMessageDescription(currentRequirements).IsNullOrEmpty())
      {
        ExecuteNextFrame.Execute(TransitionForward);
      }
      else
      {
        CookObjects.Each(x => x.DestroyView());

        MessageInstructions.SetActive(false);
        View.SetActive(true);

        MessageTitle.text = GetMessageTitle(currentRequirements);
        MessageDescription.text = Massage(GetMessageDescription(currentRequirements));

        // note that with some languages, this may suddenly cause overflow text
        descriptionLayout.minWidth = MessageDescription.text.Length < Settings.LevelMessageNarrowCutoffCharCount ? Settings.LevelMessageNarrowWidth : Settings.LevelMessageWideWidth;

        // Input stays closed until the next frame, so a press read on the frame the window opens
        // cannot dismiss it. AcceptInput then reveals the instructions.
        acceptingInput = false;
        ExecuteNextFrame.Execute(AcceptInput);

        RedBus.DirectPublish(new GameStateEvent(GameStateEnum.LevelMessage));
      }
    }

    protected virtual string GetMessageDescription(LevelDef currentRequirements) { return Loc(currentRequirements.MessageDescription); }
    protected virtual string GetMessageTitle(LevelDef level) { return LevelMessageTitle(level); }

    public static string LevelMessageTitle(LevelDef level)
    {
      return string.Format(Loc("UI/Level/LevelTitle"), LocalizedLevelNumber(level), RequirementFoodNames(level));
    }

    public static string LevelMessageNumber(LevelDef level)
    {
      return string.Format(Loc("UI/Level/LevelNumber"), LocalizedLevelNumber(level));
    }

    private static string LocalizedLevelNumber(LevelDef level)
    {
      // Number keys are one-based and zero-padded to three digits. For example, the third level in
      // the progression (index 2) reads Text/Number/Number003.
      var levelIndex = Settings.Progression.Levels.IndexOf(level)+1;
      var keyInProperty = $"Text/Number/Number{levelIndex:D3}";
      return Loc(keyInProperty);
    }

    public static string RequirementFoodNames(LevelDef level)
    {
      string requirementFoodsText = null;
      // One to three requirements each pick a matching localized pattern. Any other count leaves
      // the result null.
      if (level.Requirements.Length == 1)
        requirementFoodsText = level.Requirements[0].Requirement.LocDisplayName();
      else if (level.Requirements.Length == 2)
        requirementFoodsText = string.Format(Loc("UI/Level/FoodAndFood"), level.Requirements[0].Requirement.LocDisplayName(), level.Requirements[1].Requirement.LocDisplayName());
      else if (level.Requirements.Length == 3)
        requirementFoodsText = string.Format(Loc("UI/Level/FoodFoodAndFood"), level.Requirements[0].Requirement.LocDisplayName(), level.Requirements[1].Requirement.LocDisplayName(), level.Requirements[2].Requirement.LocDisplayName());

      return requirementFoodsText;
    }

    /// <summary>
    /// A description with no newline gets two line breaks appended, so "Ready" becomes "Ready"
    /// followed by two line breaks. Text that already holds a newline comes back unchanged.
    /// </summary>
    private static string Massage(string text)
    {
      if (text.Split('\n').Length < 1)
        text = "\n" + text + "\n\n\n";
      else if (text.Split('\n').Length < 2)
        text += "\n\n";

      return text;
    }

    public void OnPhaseEnd()
    {
      View.SetActive(false);
    }

    protected override string GetViewMarkerTag()
    {
      return "LevelMessage";
    }

    bool acceptingInput;
    LayoutElement descriptionLayout;
    GameObject okButton;

    private void AcceptInput()
    {
      acceptingInput = true;
      MessageInstructions.SetActive(true);
      UpdateControllerKeyboardPrompt();
    }

    void UpdateControllerKeyboardPrompt()
    {
      // The null-conditional calls allow a prompt child to be absent. The controller prompts show
      // when the last input came from a controller, and K_UI shows otherwise.
      MessageInstructions.transform.Find(GameInput.ControllerUIName)?.gameObject.SetActive(input.WasController());
      MessageInstructions.transform.Find(GameInput.ControllerUIOverrideName)?.gameObject.SetActive(input.WasController());
      MessageInstructions.transform.Find("K_UI")?.gameObject.SetActive(!input.WasController());
    }

    protected override void Update()
    {
      base.Update();

      if (!acceptingInput)
        return;

      if (MouseOkClick() || input.GetButtonDown(RewiredAction.Select) || input.GetButtonDown(Actions.Menu))
      {
        TransitionForward();
        Sounds.Play(RegularSfx.DialogDismiss);
      }
    }

    bool MouseOkClick()
    {
      return okButton.IsMouseOverThis() && input.GetButtonDown(RewiredAction.Click);
    }

  }

  /// <summary>
  /// Reads the level's end title and description as stored, without the Loc lookup the base
  /// description uses.
  /// </summary>
  public class EndMessagePhase : MessagePhase
  {
    protected override string GetMessageDescription(LevelDef currentRequirements)
    {
      return currentRequirements.EndMessageDescription;
    }

    protected override string GetMessageTitle(LevelDef currentRequirements)
    {
      return currentRequirements.EndMessageTitle;
    }
  }
}
