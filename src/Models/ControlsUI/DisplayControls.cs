/*
 * Builds and manages the on-screen control bar: five named row containers in the view hold buttons
 * that mirror keyboard, mouse and controller input. Init creates one DisplayControlsItem per
 * control in a fixed order; each carries normal and sometimes alternate visuals, a Rewired action
 * id, key labels, a controller label or image, and lists of game states that enable, disable or
 * swap it. ShowMode switches whole rows on or off. UI color themes are forwarded to the items, and
 * Destroy removes the instantiated item views while leaving the rows in place.
 */
using System;
using System.Linq;
using GameCore.Events;
using CookGame.Scripts.Misc;
using CookGame.Scripts.Model.Ui;
using GameCore.Extensions;
using UnityEngine;

namespace GameCore.Models.ControlsUI
{
    public class DisplayControls : WindowedGameModel
    {
        private const float PlayIconScale = 0.6f;

        private const string SettingsUndoRow = "SettingsUndoRow";
        private const string CursorMoveDeleteRow = "CursorMoveDeleteRow";
        private const string KeyboardRow1 = "KeyboardRow1";
        private const string KeyboardRow2 = "KeyboardRow2";
        private const string KeyboardRow3 = "KeyboardRow3";
        /// <summary>
        /// ShowMode and Destroy both iterate this array, so each row container added to the view
        /// must also be listed here to be shown, hidden or cleared.
        /// </summary>
        private static readonly string[] ButtonRows =
            {SettingsUndoRow, CursorMoveDeleteRow, KeyboardRow1, KeyboardRow2, KeyboardRow3};
        
        public static string ClPrefix = "CL_";
        
        public DisplayControls() : base(true, true)
        {
        }

        /// <summary>
        /// Each mode sets every row active only if it belongs to that mode's set and deactivates
        /// all others; KeyboardRow3 is on in every mode.
        /// </summary>
        public void ShowMode(DisplayControlsShowMode showMode)
        {
            switch (showMode)
            {    
                case DisplayControlsShowMode.OnlyPlayBar:
                    // while the game is in progress & playback is paused, only the play bar is shown.
                    ButtonRows.Each(x => View.transform.Find(x).gameObject.SetActive(x == KeyboardRow3)); // row3 = play bar
                    break;
                case DisplayControlsShowMode.PlayBar_MoveButtons:
                    // once some code has been placed in code tray and they can press Play, move buttons appear/light up
                    ButtonRows.Each(x => View.transform.Find(x).gameObject.SetActive(x == KeyboardRow1 || x == KeyboardRow2 || x == KeyboardRow3));
                    break;
                case DisplayControlsShowMode.PlayBar_CodeLeftRight:
                    // unused: turning on tray left/right buttons without move buttons (there are no circumstances in which move buttons are not available to turn on tray left/right buttons)
                    ButtonRows.Each(x => View.transform.Find(x).gameObject.SetActive(x == KeyboardRow3 || x == CursorMoveDeleteRow));
                    break;
                case DisplayControlsShowMode.PlayBar_MoveButtons_CodeLeftRight:
                    // whenever code cursor is active (code tray has at least 1 item and game is paused), tray left/right buttons appear/light up
                    ButtonRows.Each(x => View.transform.Find(x).gameObject.SetActive(x == KeyboardRow1 || x == KeyboardRow2 || x == KeyboardRow3 || x == CursorMoveDeleteRow));
                    break;
                case DisplayControlsShowMode.All:
                    ButtonRows.Each(x => View.transform.Find(x).gameObject.SetActive(true));
                    break;
                // An unlisted mode leaves every row as it was.
                default:
                    break;
            }
        }

        protected override void Init()
        {
            base.Init();

            // Items are instantiated under their row in call order, so the sequence of AddItem
            // calls here decides their left-to-right order in each row; the two spacers pad before
            // the undo/redo pair and before the menu button.
            AddItem(new UISpacer(View.transform.Find(SettingsUndoRow), 22.5f));
            AddItem(UndoButton(true));
            AddItem(UndoButton(false));
            AddItem(new UISpacer(View.transform.Find(SettingsUndoRow), 22.5f));
            AddItem(BackToMenuButton());
            
            AddItem(CursorMoveButton(true));
            AddItem(CursorMoveButton(false));
            AddItem(CursorDeleteButton(true));
            AddItem(CursorDeleteButton(false));

            // Row 1 holds Wait, Up, Return-to-start and OK, and row 2 holds Left, Down, Right and
            // Cancel; Up goes to row 1 via MoveButton's topRow flag.
            AddItem(WaitButton());
            AddItem(MoveUpButton());
            AddItem(ReturnToStartButton());
            AddItem(OKButton());
            
            AddItem(MoveLeftButton());
            AddItem(MoveDownButton());
            AddItem(MoveRightButton());
            AddItem(CancelButton());

            AddItem(StepBackButton());
            AddItem(StopButton());
            AddItem(PlayButton());
            AddItem(StepForwardButton());
        }

        protected override bool IsTooltipRightAnchored => false;
        
        protected override void UpdateAdditionalUIColors(ColorTheme theme)
        {
            base.UpdateAdditionalUIColors(theme);
            // Only children of type DisplayControlsItem get the theme; other children such as the
            // spacers are skipped.
            Children.OfType<DisplayControlsItem>().Each(x => x.UpdateColors(theme));
        }

        /// <summary>
        /// Builds a tooltip title from the localized label plus a shortcut hint. Key names are
        /// localized under "Keyboard/", and the raw suffix is the fallback; an empty key2Suffix
        /// picks the single-key format. For example, TooltipTitle("Redo", "Ctrl-Y", "Ctrl-Shift-Z")
        /// joins the Redo label with a two-key hint.
        /// </summary>
        private string TooltipTitle(string labelSuffix, string key1Suffix, string key2Suffix, params object[] formatObj)
        {
            var label = string.Format(Loc("UI/Tooltip/" + labelSuffix), formatObj);
            var key1 = LocDef("Keyboard/" + key1Suffix, key1Suffix);
            
            var key2 = LocDef("Keyboard/" + key2Suffix, key2Suffix);

            // The chosen hint is localized first with the key names as arguments, and the result
            // then passes through string.Format once more before it is appended.
            var keyText = string.Format(key2Suffix.IsNullOrEmpty()
                ? Loc("UI/Tooltip/ShortcutKeySingle", key1)
                : Loc("UI/Tooltip/ShortcutKeyDouble", key1, key2));

            return label + keyText;
        }
        
        private string TooltipDesc(string labelSuffix, params object[] formatObj)
        {
            return Loc("UI/Tooltip/" + labelSuffix, formatObj);
        }

        private DisplayControlsItem BackToMenuButton()
        {
            // Disabled at start and clickable only in LayoutFree; unlike other buttons, this one
            // is built with an object initializer.
            return new DisplayControlsItem(ItemView(SettingsUndoRow))
                {
                    Visuals = {
                        Icon = "icon_back_to_menu",
                        TooltipTitle = TooltipTitle("MainMenu", "Esc", ""),
                        TooltipText = Loc("UI/Tooltip/BackToMainMenu")
                    },
                    RewiredActionId = Actions.Menu,
                    PrimaryKey = "Esc",
                    InitiallyClickable = false,
                    ControllerImageName = "icon_xboxone_view",
                }
                .WithClickableStates(GameStateEnum.LayoutFree);
        }

        private DisplayControlsItem UndoButton(bool undo)
        {
            // Tooltip
            var tooltipTitle = undo ? TooltipTitle("Undo", "Ctrl-Z", "") : TooltipTitle("Redo", "Ctrl-Y", "Ctrl-Shift-Z");
            // The localized word "Undo" or "Redo" is lowercased and inserted into a shared
            // description, so both buttons use one text entry.
            var undoOrRedo = Loc("UI/Tooltip/" + (undo ? "Undo" : "Redo"));
            
            var item = new DisplayControlsItem(ItemView(SettingsUndoRow));
            item.Visuals.Icon = undo ? "undo_icon" : "redo_icon";
            item.Visuals.IconScale = 0.7f;
            item.Visuals.TooltipTitle = tooltipTitle;
            item.Visuals.TooltipText = Loc("UI/Tooltip/PerformsUndorRedo", undoOrRedo.ToLower());
            item.RewiredActionId = undo ? RewiredAction.Undo : RewiredAction.Redo;
            item.PrimaryKey = undo ? "^Z" : "^Y";
            item.ControllerText = undo ? "LT" : "RT";
            
            // Clickable by default but disabled during level messages, the layout menu, playback
            // and the histogram.
            return item.WithNonClickableStates(GameStateEnum.LevelMessage,
                GameStateEnum.LayoutMenuShown,
                GameStateEnum.PlaybackPaused,
                GameStateEnum.PlaybackPlaying,
                GameStateEnum.Histogram);
        }

        private DisplayControlsItem CursorMoveButton(bool left)
        {
            // The lowercased, localized direction fills both the title and description text.
            var leftOrRight = LeftOrRight(left).ToLower();
            var buttonPrimary = left ? "Z" : "V";
            var buttonSecondary = left ? "LeftArrow" : "RightArrow";
            var item = new DisplayControlsItem(ItemView(CursorMoveDeleteRow));
            item.Visuals.Icon = "cursor_move_left";
            // Left and right share one icon; the right button is the same sprite turned 180
            // degrees.
            item.Visuals.Angle = left ? 0 : 180;
            item.Visuals.TooltipTitle = TooltipTitle("MovesCodeCursorLeftOrRight", buttonPrimary, buttonSecondary, leftOrRight); 
            item.Visuals.TooltipText = TooltipDesc("MovesCodeCursorLeftOrRightDesc", leftOrRight);
            item.RewiredActionId = left ? RewiredAction.CodeCursorLeft : RewiredAction.CodeCursorRight;
            item.PrimaryKey = left ? "Z" : "V";
            // Cursor buttons label the right stick (left: false), while the world-move buttons
            // label the left stick.
            item.ControllerText = ControllerStick(false, left ? BotDirection.Left : BotDirection.Right);
            item.InitiallyClickable = false;
            return item.WithClickableStates(GameStateEnum.LayoutCode);
        }

        private static string LeftOrRight(bool left)
        {
            return Loc(left ? "UI/Tooltip/Left" : "UI/Tooltip/Right");
        }
        
        private static string LeftOrRightOrUpOrDown(string direction)
        {
            return Loc("UI/Tooltip/" + direction);
        }

        private DisplayControlsItem CursorDeleteButton(bool left)
        {
            var leftOrRight = LeftOrRight(left).ToLower();
            // The tooltip names the full keys "Backspace" and "Delete", while the button face
            // shows the short labels "Bksp" and "Del".
            var buttonPrimary = left ? "Backspace" : "Delete";
            var item = new DisplayControlsItem(ItemView(CursorMoveDeleteRow));
            item.Visuals.Icon = "cursor_delete_left";
            item.Visuals.Angle = left ? 0 : 180;
            item.Visuals.TooltipTitle = TooltipTitle("DeleteLeftOrRight", buttonPrimary, "", leftOrRight);
            item.Visuals.TooltipText = TooltipDesc("DeleteLeftOrRightDesc", leftOrRight);
            item.RewiredActionId = left ? RewiredAction.DeletePrevious : RewiredAction.DeleteNext;
            item.PrimaryKey = left ? "Bksp" : "Del";
            item.ControllerText = left ? "LB" : "RB";
            item.InitiallyClickable = false;
            return item.WithClickableStates(GameStateEnum.LayoutCode);
        }

        private DisplayControlsItem MoveRightButton()
        {
            // Each arrow reuses one sprite rotated: Up 0, Left 90, Down 180, Right -90.
            return MoveButton(-90, "Right", RewiredAction.Right, "D", BotDirection.Right);
        }

        private DisplayControlsItem MoveDownButton()
        {
            return MoveButton(180, "Down", RewiredAction.Down, "S", BotDirection.Down);
        }

        private DisplayControlsItem MoveLeftButton()
        {
            return MoveButton(90, "Left", RewiredAction.Left, "A", BotDirection.Left);
        }

        private DisplayControlsItem MoveUpButton()
        {
            return MoveButton(0, "Up", RewiredAction.Up, "W", BotDirection.Up, true);
        }

        private DisplayControlsItem WaitButton()
        {
            var item = new DisplayControlsItem(ItemView(KeyboardRow1));
            item.Visuals.Icon = "button_action_wait";
            item.Visuals.TooltipTitle = TooltipTitle("Wait", "Q", ""); 
            item.Visuals.TooltipText = TooltipDesc("WaitDesc");
            item.RewiredActionId = RewiredAction.Wait;
            item.PrimaryKey = "Q";
            item.ControllerImageName = "controller_face_buttons_filled";
            item.ControllerImageAngle = 180;
            return item.WithClickableStates(GameStateEnum.LayoutCode);
        }

        /// <summary>
        /// Shared builder for the four world-move arrows; topRow puts Up into KeyboardRow1 above
        /// the others in KeyboardRow2.
        /// </summary>
        private DisplayControlsItem MoveButton(int angle, string direction, int rewiredActionId, string primaryKey, BotDirection arrowDirection, bool topRow = false)
        {
            var item = new DisplayControlsItem(ItemView(topRow ? KeyboardRow1 : KeyboardRow2));
            item.Visuals.Icon = "move_arrow";
            item.Visuals.Angle = angle;
            item.Visuals.TooltipTitle = TooltipTitle(direction, primaryKey, "");
            item.Visuals.TooltipText = TooltipDesc("MovesWorldCursor", LeftOrRightOrUpOrDown(direction).ToLower());
            item.ControllerText = ControllerStick(true, arrowDirection);
            item.RewiredActionId = rewiredActionId;
            item.PrimaryKey = primaryKey;

            // Disabled in the same states as undo/redo, except that the layout menu is not in this
            // list.
            return item.WithNonClickableStates(GameStateEnum.LevelMessage,
                GameStateEnum.PlaybackPaused,
                GameStateEnum.PlaybackPlaying,
                GameStateEnum.Histogram);
        }

        public static string ControllerStick(bool left, BotDirection direction)
        {
            string lr = left ? "L" : "R";
            
            // The sprite index is the enum's integer value plus 6; a direction with value 1 with
            // left: false gives "R" followed by sprite 7, wrapped in spacing tags.
            int spriteIndex = (int)direction + 6;
            return $"<cspace=-0.1em><space=.3em>{lr}<sprite={spriteIndex}></cspace>";
        }

        private DisplayControlsItem ReturnToStartButton()
        {
            var item = new DisplayControlsItem(ItemView(KeyboardRow1));
            item.Visuals.Icon = "return_to_start";
            item.Visuals.TooltipTitle = TooltipTitle("ReturnToStart", "E", "");
            item.Visuals.TooltipText = TooltipDesc("ReturnToStartDesc");
            item.RewiredActionId = RewiredAction.AutoFinish;
            item.PrimaryKey = "E";
            item.ControllerImageName = "controller_face_buttons_filled";
            // Wait, Return-to-start, OK and Cancel share the face-button image and tell the
            // buttons apart only by rotation: 180, -90, none and 90 degrees.
            item.ControllerImageAngle = -90;
            return item.WithClickableStates(GameStateEnum.LayoutCode);
        }

        private DisplayControlsItem OKButton()
        {
            var item = new DisplayControlsItem(ItemView(KeyboardRow1));
            item.Visuals.Icon = "button_ok";
            item.Visuals.TooltipTitle = TooltipTitle("OKSelect", "R", "Enter"); 
            item.Visuals.TooltipText = TooltipDesc("OKSelectDesc");
            
            // In LayoutFree the same button switches to a menu icon and tooltip, while keeping the
            // same Select action and keys.
            item.AlternateVisuals.Icon = "icon_menu_grid_8";
            item.AlternateVisuals.TooltipTitle = TooltipTitle("Menu", "R", "Enter"); 
            item.AlternateVisuals.TooltipText = TooltipDesc("MenuDesc");
            
            item.RewiredActionId = RewiredAction.Select;
            item.PrimaryKey = "R";
            item.SecondaryKey = "Enter";
            item.ControllerImageName = "controller_face_buttons_filled";
            
            // Alternate visuals apply in LayoutFree, and clicking is disabled while the layout
            // menu is shown.
            return item.WithAlternateStates(GameStateEnum.LayoutFree)
                .WithNonClickableStates(GameStateEnum.LayoutMenuShown);
        }

        private DisplayControlsItem CancelButton()
        {
            var item = new DisplayControlsItem(ItemView(KeyboardRow2));
            item.Visuals.Icon = "button_cancel";
            item.Visuals.TooltipTitle = TooltipTitle("CancelBack", "F", "Esc"); 
            item.Visuals.TooltipText = TooltipDesc("CancelBackDesc");
            item.RewiredActionId = RewiredAction.Cancel;
            item.PrimaryKey = "F";
            item.SecondaryKey = "Esc";
            item.ControllerImageName = "controller_face_buttons_filled";
            item.ControllerImageAngle = 90;
            // Cancel shares RewiredAction.Cancel and the Esc key with the Stop button, but their
            // state lists differ: Stop is clickable only during playback.
            return item.WithNonClickableStates(GameStateEnum.LevelMessage,
                GameStateEnum.Histogram,
                GameStateEnum.LayoutMenuShown);
        }

        private DisplayControlsItem StepForwardButton()
        {
            var item = new DisplayControlsItem(ItemView(KeyboardRow3));
            item.Visuals.Icon = "program_next";
            item.Visuals.TooltipTitle = TooltipTitle("StepForward", "V", "RightArrow"); 
            item.Visuals.TooltipText = TooltipDesc("StepForwardDesc");
            item.Visuals.IconScale = PlayIconScale;

            item.AlternateVisuals.Icon = "program_ffwd";
            item.AlternateVisuals.TooltipTitle = TooltipTitle("Faster", "V", "RightArrow"); 
            item.AlternateVisuals.TooltipText = TooltipDesc("FasterDesc");
            item.AlternateVisuals.IconScale = PlayIconScale;
            
            item.RewiredActionId = RewiredAction.StepRight;
            item.PrimaryKey = "V";
            item.ControllerText = ControllerStick(false, BotDirection.Right);
            item.InitiallyClickable = false;
            // While playing, the step button turns into a fast-forward control with the same
            // action and key, and it is clickable only in the two playback states.
            return item.WithAlternateStates(GameStateEnum.PlaybackPlaying)
                .WithClickableStates(GameStateEnum.PlaybackPaused, GameStateEnum.PlaybackPlaying);
        }

        private DisplayControlsItem PlayButton()
        {
            var item = new DisplayControlsItem(ItemView(KeyboardRow3));
            item.Visuals.Icon = "program_play";
            item.Visuals.TooltipTitle = TooltipTitle("Play", "C", "Space");
            item.Visuals.TooltipText = TooltipDesc("PlayDesc");
            item.Visuals.IconScale = PlayIconScale;

            item.AlternateVisuals.Icon = "program_pause";
            item.AlternateVisuals.TooltipTitle = TooltipTitle("Pause", "C", "Space"); 
            item.AlternateVisuals.TooltipText = TooltipDesc("PauseDesc");
            item.AlternateVisuals.IconScale = PlayIconScale;
            
            item.RewiredActionId = RewiredAction.Playback;
            item.PrimaryKey = "C";
            item.SecondaryKey = "Space";
            item.ControllerImageName = "icon_xboxone_menu";
            // Shows pause visuals while playing, and is disabled during level messages and the
            // histogram.
            return item.WithAlternateStates(GameStateEnum.PlaybackPlaying)
                .WithNonClickableStates(GameStateEnum.LevelMessage,
                    GameStateEnum.Histogram);
        }

        private DisplayControlsItem StopButton()
        {
            var item = new DisplayControlsItem(ItemView(KeyboardRow3));
            item.Visuals.Icon = "program_stop";
            item.Visuals.TooltipTitle = TooltipTitle("Stop", "X", "Esc");
            item.Visuals.TooltipText = TooltipDesc("StopDesc");
            item.Visuals.IconScale = PlayIconScale;
            item.RewiredActionId = RewiredAction.Cancel;
            item.PrimaryKey = "X";
            item.SecondaryKey = "Esc";
            item.ControllerImageName = "controller_face_buttons_filled";
            item.ControllerImageAngle = 90;
            item.InitiallyClickable = false;
            // Disabled at start and clickable only in PlaybackPaused and PlaybackPlaying.
            return item.WithClickableStates(GameStateEnum.PlaybackPaused, GameStateEnum.PlaybackPlaying);
        }

        private DisplayControlsItem StepBackButton()
        {
            var item = new DisplayControlsItem(ItemView(KeyboardRow3));
            // Step-back reuses the step-forward sprites turned 180 degrees, for both the normal
            // and the slower visuals.
            item.Visuals.Icon = "program_next";
            item.Visuals.Angle = 180;
            item.Visuals.TooltipTitle = TooltipTitle("StepBack", "Z", "LeftArrow"); 
            item.Visuals.TooltipText = TooltipDesc("StepBackDesc");
            item.Visuals.IconScale = PlayIconScale;
            
            item.AlternateVisuals.Icon = "program_ffwd";
            item.AlternateVisuals.Angle = 180;
            item.AlternateVisuals.TooltipTitle = TooltipTitle("Slower", "Z", "LeftArrow"); 
            item.AlternateVisuals.TooltipText = TooltipDesc("SlowerDesc");
            item.AlternateVisuals.IconScale = PlayIconScale;
            
            item.RewiredActionId = RewiredAction.StepLeft;
            item.PrimaryKey = "Z";
            item.ControllerText = ControllerStick(false, BotDirection.Left);
            item.InitiallyClickable = false;
            return item.WithAlternateStates(GameStateEnum.PlaybackPlaying)
                .WithClickableStates(GameStateEnum.PlaybackPaused, GameStateEnum.PlaybackPlaying);
        }

        /// <summary>
        /// The item is attached as a child before its SafeInit runs.
        /// </summary>
        private void AddItem(GameModel item)
        {
            Add(item);
            item.SafeInit();
        }

        private GameObject ItemView(string parentName = null)
        {
            var parentTransform = parentName == null ? View.transform : View.transform.Find(parentName);
            // A null parent puts the new item directly under the view root; otherwise it goes
            // under the named row, which must exist in the view.
            return UnityEngine.Object.Instantiate(Settings.ControlsItem, parentTransform);
        }

        protected override void Destroy()
        {
            base.Destroy();
            // Only the rows' children are destroyed, so the row containers remain for the next
            // Init. Unity's Object.Destroy takes effect at the end of the frame, so the loop over
            // the row's children is not changed while it runs.
            ButtonRows.Each(DestroyChildrenOf);
        }

        private void DestroyChildrenOf(string parentName)
        {
            foreach (Transform child in View.transform.Find(parentName))
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }            
        }
    }
}
