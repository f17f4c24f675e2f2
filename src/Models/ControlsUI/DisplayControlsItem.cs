/*
 * Drives one control-hint tile: it shows keyboard key labels or controller text and image
 * according to the last input method, and tints its frame when the mouse hovers or clicks it. Init
 * reads the key texts, InitiallyClickable and RewiredActionId once, so set them before it runs;
 * the With* state lists are read on each GameStateEvent. Every game state event recomputes
 * clickability, dimming, alternate visuals and whether the tooltip is allowed. The View is the key
 * into the shared MouseInput and Tooltip tables. Update handles hover edges and press tinting each
 * frame.
 */
using System.Collections.Generic;
using CookGame.Scripts.Misc;
using GameCore.Events;
using GameCore.Extensions;

using GameCore.Input;
using GameCore.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.Models.ControlsUI
{
    public class DisplayControlsItem : GameModel
    {
        /// <summary>
        /// While the state is one of these, ignoreEverything is set and Update skips all hover and
        /// click tinting.
        /// </summary>
        private static readonly List<GameStateEnum> StatesToIgnore = new List<GameStateEnum>
        {
            GameStateEnum.Histogram,
            GameStateEnum.LevelMessage,
        };

        /// <summary>
        /// Visuals apply normally; AlternateVisuals apply while the current state is in
        /// AlternateStates, and CurrentVisuals picks between them.
        /// </summary>
        public readonly DisplayControlsItemVisuals Visuals = new DisplayControlsItemVisuals();
        public readonly DisplayControlsItemVisuals AlternateVisuals = new DisplayControlsItemVisuals();
        public int RewiredActionId;
        private DisplayControlsItemVisuals CurrentVisuals => alternate ? AlternateVisuals : Visuals;
        private string Icon => CurrentVisuals.Icon;
        private int Angle => CurrentVisuals.Angle;
        private float IconScale => CurrentVisuals.IconScale;

        private string TooltipTitle => CurrentVisuals.TooltipTitle;
        private string TooltipText  => CurrentVisuals.TooltipText;

        public string PrimaryKey           { get; set; }
        public string SecondaryKey         { get; set; }
        public string ControllerText       { get; set; }
        public string ControllerImageText  { get; set; }
        public string ControllerImageName  { get; set; }
        public int    ControllerImageAngle { get; set; }

        /// <summary>
        /// The tooltip is allowed only while the game state is in this list; OnGameStateEvent
        /// re-evaluates it on each state change.
        /// </summary>
        private GameStateEnum[] TooltipStates = {
            GameStateEnum.LayoutCode,
            GameStateEnum.LayoutFree,
            GameStateEnum.PlaybackPaused,
            GameStateEnum.PlaybackPlaying,
            GameStateEnum.LayoutMenuShown,
            GameStateEnum.LayoutLink,
            GameStateEnum.LayoutMove,
        };

        /// <summary>
        /// A null list means no restriction here: any state passes ClickableStates, none is
        /// excluded by NonClickableStates, and a null AlternateStates never selects the alternate
        /// visuals.
        /// </summary>
        private GameStateEnum[] ClickableStates { get; set; }
        private GameStateEnum[] NonClickableStates { get; set; }
        private GameStateEnum[] AlternateStates { get; set; }


        /// <summary>
        /// Governs clickability from Init until the first GameStateEvent recomputes it.
        /// </summary>
        public bool InitiallyClickable = true;

        private          TextMeshProUGUI  primaryKeyUI;
        private          TextMeshProUGUI  secondaryKeyUI;
        private          TextMeshProUGUI  controllerTextUI;
        private          TextMeshProUGUI  controllerImageTextUI;
        private          RawImage         controllerImageUI;
        private          CanvasGroup      canvasGroup;
        private          Image            frameUI;
        private          Image            backgroundFrameUI;
        private bool mousePreviouslyOver;
        private float hoverStart;
        private Image       imageUI;
        private RectTransform imageRT;
        /// <summary>
        /// Base X scale of the icon as laid out; UpdateIcon multiplies it by IconScale each time,
        /// so repeated calls do not compound (0.8 × 1.5 gives a uniform 1.2).
        /// </summary>
        private float         initialScale;

        public DisplayControlsItem(GameObject view) : base(true) => View = view;

        protected override void Init()
        {
            base.Init();
            // The "Icon" child must exist, and imageRT and initialScale must be set before
            // UpdateIcon runs.
            imageUI = View.transform.Find("Icon").GetComponent<Image>();
            imageRT = imageUI.GetComponent<RectTransform>();
            initialScale = imageRT.localScale.x;
            UpdateIcon();

            canvasGroup = View.transform.GetComponent<CanvasGroup>();

            primaryKeyUI      = GetChild<TextMeshProUGUI>("PrimaryKey");
            secondaryKeyUI    = GetChild<TextMeshProUGUI>("SecondaryKey");
            controllerTextUI  = GetChild<TextMeshProUGUI>("ControllerText");
            controllerImageTextUI = GetChild<TextMeshProUGUI>("ControllerImageText");
            controllerImageUI = GetChild<RawImage>("ControllerImage");
            frameUI           = GetChild<Image>("SecondaryFrame");
            backgroundFrameUI = View.GetComponent<Image>();

            // Raw key names are shown until a KeyboardLayoutChangedEvent replaces them with labels
            // for that layout.
            primaryKeyUI.text = PrimaryKey;
            secondaryKeyUI.text = SecondaryKey;
            controllerTextUI.text = ControllerText;
            controllerImageTextUI.text = ControllerImageText;
            SetRawImage(controllerImageUI, ControllerImageName, ControllerImageAngle);

            UpdateKeyboardOrController(input.WasController());
            // Paints the base frame colours; accentColor keeps its default until UpdateColors
            // supplies a theme.
            UpdateColor(false, false);

            clickable = InitiallyClickable;

            Subscribe<InputMethodChangedEvent>(InputMethodChanged);
            Subscribe<KeyboardLayoutChangedEvent>(KeyboardLayoutChanged);
            Subscribe<GameStateEvent>(OnGameStateEvent);

            // Registers this view in the shared mouse tables so a click on it maps to
            // RewiredActionId and obeys the clickable flag.
            MouseInput.viewToRewiredActionId[View] = RewiredActionId;
            MouseInput.viewClickable[View]         = InitiallyClickable;
            UpdateToolTip();
        }

        private void KeyboardLayoutChanged(KeyboardLayoutChangedEvent evt)
        {
            primaryKeyUI.text = evt.KeyboardLayout.KeyLabel(PrimaryKey);
            secondaryKeyUI.text = evt.KeyboardLayout.KeyLabel(SecondaryKey);
        }

        public DisplayControlsItem WithClickableStates(params GameStateEnum[] states)
        {
            ClickableStates = states;
            return this;
        }

        public DisplayControlsItem WithNonClickableStates(params GameStateEnum[] states)
        {
            NonClickableStates = states;
            return this;
        }

        public DisplayControlsItem WithAlternateStates(params GameStateEnum[] states)
        {
            AlternateStates = states;
            return this;
        }

        private bool clickable;
        private bool previousAlternate;
        private bool alternate;
        private bool ignoreEverything;

        private void UpdateIcon()
        {
            // Icon is a Resources path; the rotation is set absolutely about Z, not added to the
            // previous one.
            imageUI.sprite = Resources.Load<Sprite>(Icon);
            imageRT.rotation = Quaternion.Euler(0, 0, Angle);
            var scale = initialScale * IconScale;
            imageRT.localScale = new Vector3(scale, scale, scale);
        }

        private void OnGameStateEvent(GameStateEvent gse)
        {
            // Clickable needs both tests to pass, e.g. with ClickableStates null and
            // NonClickableStates {PlaybackPlaying}, entering PlaybackPlaying gives false.
            clickable = (ClickableStates == null || ClickableStates.Contains(gse.State)) &&
                        (NonClickableStates == null || !NonClickableStates.Contains(gse.State));
            // Clears any hover tint so a disabled item does not stay highlighted.
            if (!clickable)
                UpdateColor(false, false);

            canvasGroup.alpha = clickable ? 1.0f : 0.15f;
            MouseInput.viewClickable[View] = clickable;

            alternate = AlternateStates != null && AlternateStates.Contains(gse.State);
            // Icon and tooltip are reloaded only when the alternate flag flips, not on every state
            // event.
            if (previousAlternate != alternate)
            {
                previousAlternate = alternate;
                UpdateIcon();
                UpdateToolTip();
            }

            Tooltip.Allow(View, TooltipStates.Contains(gse.State));
            ignoreEverything = StatesToIgnore.Contains(gse.State);
        }

        private void UpdateToolTip() => Tooltip.Register(View, TooltipTitle, TooltipText);


        private void InputMethodChanged(InputMethodChangedEvent evt) =>
            UpdateKeyboardOrController(evt.WasController);

        private T GetChild<T>(string childName) => View.transform.Find(childName).GetComponent<T>();

        private void SetRawImage(RawImage rawImage, string resourceName, int angle = 0)
        {
            Texture texture = Resources.Load<Texture>(resourceName);
            rawImage.texture = texture;
            // A missing texture yields null, so the image is hidden by zero alpha while its RGB is
            // kept.
            rawImage.color = rawImage.color.WithAlpha(texture == null ? 0 : 1);
            rawImage.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, angle);
        }

        private void UpdateKeyboardOrController(bool wasController)
        {
            primaryKeyUI.enabled = !wasController;
            secondaryKeyUI.enabled = !wasController;
            controllerTextUI.enabled = wasController;
            controllerImageTextUI.enabled = wasController;
            controllerImageUI.enabled = wasController;
        }

        private Color accentColor;
        public void UpdateColors(ColorTheme theme)
        {
            // Accent is the midpoint of the theme's two main colours; the last hover state is then
            // repainted with it.
            accentColor = Color.Lerp(theme.MainColor1, theme.MainColor2, .5f);
            UpdateColor(previousOver, previousClick, previousIgnoreClickable);
        }

        /// <summary>
        /// Last arguments to UpdateColor, kept so a theme change can repaint the same highlight.
        /// </summary>
        private bool previousOver;
        private bool previousClick;
        private bool previousIgnoreClickable;

        /// <summary>
        /// Base colours are always set first (frame 25% and background 50% toward black); a
        /// non-clickable item stops there unless ignoreClickable. Otherwise a hovered frame goes
        /// 25% toward white, or 85% when pressed.
        /// </summary>
        private void UpdateColor(bool over, bool click, bool ignoreClickable = true)
        {
            previousOver = over;
            previousClick = click;
            previousIgnoreClickable = ignoreClickable;
            frameUI.color = Color.Lerp(accentColor, Color.black, 0.25f);
            backgroundFrameUI.color = Color.Lerp(accentColor, Color.black, 0.5f);
            if (!ignoreClickable && !clickable)
                return;

            if (!over)
                frameUI.color = Color.Lerp(accentColor, Color.black, 0.25f);
            else
                frameUI.color = click
                    ? Color.Lerp(accentColor, Color.white, 0.85f)
                    : Color.Lerp(accentColor, Color.white, 0.25f);
        }

        protected override void Update()
        {
            base.Update();
            if (ignoreEverything)
                return;

            // Hover counts only when the pointer is not over the timeline.
            var mouseOver = !TimelineManager.IsMouseOverThis &&
                            View.IsMouseOverThis();

            // Acts only on enter or leave edges, and records when the hover began.
            if (mouseOver != mousePreviouslyOver)
            {
                if (mousePreviouslyOver)
                {
                    UpdateColor(false, false, false);
                }
                else
                {
                    UpdateColor(true, false, false);
                    hoverStart                  = Time.time;
                }

                mousePreviouslyOver = mouseOver;
            }

            if (mouseOver)
            {
                // GetMouseButtonDown is true only on the frame of the press, so the pressed tint
                // shows for that frame and then falls back to the hover tint.
                UpdateColor(true, UnityEngine.Input.GetMouseButtonDown(0), false);
            }
        }
    }
}
