/*
 * Runs the layout editing mode of a grid-based cooking game: the player moves a world cursor over
 * tiles, opens a context menu to place, replace, rotate, move, delete or link objects, and writes
 * command lists for bots. Update reads input once per frame and sends it either to menu handling
 * or to per-state handling, and the per-state handling is selected by the state field, which
 * TransitionTo changes together with an FSM transition and a published GameStateEvent. Every edit
 * goes through Perform, which records an undo operation and then rewrites the whole layout as
 * comma-separated save lines. OnPhaseStart rebuilds the layout from level data and the save file
 * whenever the level or save index has changed. The fields cookObject, programmable,
 * movingTransform and linkBotTarget hold what the cursor is on and what is being edited; returning
 * to FreeMove clears the last three.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CookGame.Scripts.Misc;
using CookGame.Scripts.Cook;
using DG.Tweening;
using DG.Tweening.Core;
using DefaultNamespace;
using GameCore.Core;
using GameCore.Commands;
using GameCore.Events;
using GameCore.Extensions;
using GameCore.FSM;
using GameCore.Misc;
using GameCore.Models;
using GameCore.Models.Audio;
using GameCore.Menu;
using GameCore.Phases.Undo;
using GameCore.UI;
using JetBrains.Annotations;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.IO;

namespace GameCore.Phases {
	public class LayoutPhase : GameModel {
		/// <summary>
		/// The phase starts inactive; OnPhaseStart switches it on and OnPhaseEnd switches it off
		/// again.
		/// </summary>
		public LayoutPhase() : base(true) {
			active = false;
		}

		/// <summary>
		/// True while any menu line is active. DisplayMenu activates lines that have visible items
		/// and HideMenu deactivates every line. Update uses this flag to choose between menu input
		/// and cursor input.
		/// </summary>
		public bool MenuVisible => layoutMenu.Children.Any(x => x.Active);
		/// <summary>
		/// Null when no menu item is highlighted.
		/// </summary>
		public TilePosition MenuCursorPosition => ActiveMenuItem?.PositionInMenu();

		private Camera currentCamera => CameraHolder.Camera;

		/// <summary>
		/// TransitionTo publishes the game state mapped here on every call. A LayoutState missing
		/// from this map would make the indexer throw before any transition happens.
		/// </summary>
		private static readonly Dictionary<LayoutState, GameStateEnum> stateMapping = new Dictionary<LayoutState, GameStateEnum> {
			{LayoutState.FreeMove, GameStateEnum.LayoutFree},
			{LayoutState.MoveItem, GameStateEnum.LayoutMove},
			{LayoutState.EditCode, GameStateEnum.LayoutCode},
			{LayoutState.LinkBot, GameStateEnum.LayoutLink}
		};

		/// <summary>
		/// These lines are built in Init from named children of menuRoot and added to layoutMenu in
		/// this order. Stations spill onto the second station line when there are more than six.
		/// </summary>
		private MenuLine extraMenuLine;
		private MenuLine rotateMenuLine;
		private MenuLine botMenuLine;
		private MenuLine producerMenuLine;
		private MenuLine stationMenuLine;
		private MenuLine stationMenuLine2;
		private MenuLine consumerMenuLine;
		/// <summary>
		/// This is the highlight frame that HighlightActiveMenuItem fades and tweens onto the
		/// active item.
		/// </summary>
		private CanvasGroup MenuItemHighlight;

		/// <summary>
		/// DisplayMenu sets this so that the next highlight fades in at the item instead of sliding
		/// over from the old item's spot.
		/// </summary>
		private bool menuJustShown;

		/// <summary>
		/// OnPhaseStart sets this flag. The next Update clears it and skips all input handling for
		/// that frame.
		/// </summary>
		private bool justActivated;

		/// <summary>
		/// Holds the object under the cursor in free mode, refreshed every frame, or the object
		/// that menu actions and editing apply to. ClearCurrentCookObject and RemoveCookObject set
		/// it to null.
		/// </summary>
		private CookObject cookObject;
		private CanvasGroup menuRoot;

		/// <summary>
		/// Static request flag. The next Update snaps the cursor back to initialPosition and then
		/// clears the flag.
		/// </summary>
		public static bool ShouldResetInitialPosition = false;

		/// <summary>
		/// The cursor's starting position. Init records it the first time, and a zero vector means
		/// it has not been set yet. SaveReloadState and LoadReloadState carry it across reloads.
		/// </summary>
		private Vector3 initialPosition;

		/// <summary>
		/// Records whether the timeline was shown when a move began, because moving hides it.
		/// FreeMove and EditCode show it again if it is visible now or was visible before the move.
		/// </summary>
		private bool timelinePreviouslyVisible;

		private TimelineManager timelineManager;

		/// <summary>
		/// Ordered programmables, set while code is being edited or while the cursor rests on an
		/// entity shown on the timeline, and null otherwise. PublishProgramSize needs it to be
		/// non-null.
		/// </summary>
		[CanBeNull]
		private List<CookEntity> allBots;

		/// <summary>
		/// Static cache filled lazily by AllCookDefs and shared by every instance.
		/// </summary>
		static CookDef[] allCookDefs = null;

		/// <summary>
		/// The object dragged in MoveItem. Each cursor step records a MoveObjectUndoOp for it.
		/// </summary>
		private CookObject movingTransform;
		/// <summary>
		/// The bot that linking started from. IsLinkBotTargetValid compares candidates against it.
		/// </summary>
		private CookObject linkBotTarget;
		/// <summary>
		/// The entity whose commands are being edited. It is set on entering EditCode and cleared
		/// on FreeMove, and many input paths branch on it being non-null.
		/// </summary>
		private CookEntity programmable;
		/// <summary>
		/// Holds the non-icon images of both cursors, which SetCursorColor tints.
		/// </summary>
		private RawImage[] cursorRawImages;
		private LayoutState state = LayoutState.FreeMove;
		/// <summary>
		/// Stays true during LoadState so that saves triggered while objects are read in do not
		/// rewrite the file halfway through.
		/// </summary>
		private bool loading;
		private CookMenuItem activeMenuItem;
		private Tweener highlightTween;
		/// <summary>
		/// Remembers the last highlighted item so the menu can restore it when it reopens, or after
		/// the mouse leaves every item.
		/// </summary>
		private CookMenuItem previousMenuItem;
		private RawImage walledCursorIcon;
		private RawImage floorCursorIcon;
		private MouseCursor mouseCursor;
		private Transform walledCursor;
		private Transform floorCursor;
		private LayoutMenu layoutMenu = new LayoutMenu();
		private bool redShake = false;

		public bool IsEditingCode => state == LayoutState.EditCode;

		public Func<Vector3> PosFunc() => new Func<Vector3>(() => View.transform.position);

		/// <summary>
		/// Tints the cursor red for 0.15 seconds, then recomputes the color from the current state.
		/// </summary>
		public void RedShake() {
			redShake = true;
			UpdateCursorColor();

			InvokeLater.Invoke(() => {
				redShake = false;
				UpdateCursorColor();
			}, .15f);
		}

		/// <summary>
		/// Decides the cursor color and icon by priority: the red shake first, then the current
		/// state. The red shake changes only the color, so the icon from the underlying state
		/// stays. In EditCode the icon is left to MouseInputWhenCoding. MoveItem and LinkBot
		/// re-check validity on every call, so calling this after each cursor move keeps the color
		/// green or red to match.
		/// </summary>
		public void UpdateCursorColor() {
			if (redShake) {
				SetCursorColor(Color.red);
			} else if (state == LayoutState.FreeMove) {
				SetCursorColor(Settings.CursorWallRegularColor);
				SetCursorIcon(null);
			} else if (state == LayoutState.EditCode) {
				SetCursorColor(Settings.CursorWallEditColor);
			} else if (state == LayoutState.LinkBot) {
				SetCursorColor(IsLinkBotTargetValid() ? Settings.CursorWallLinkBotValidColor : Settings.CursorWallLinkBotInvalidColor);
				SetCursorIcon(Settings.MenuLinkBotTexture,
					IsLinkBotTargetValid() ? Settings.CursorIconLinkBotValidColor : Settings.CursorIconLinkBotInvalidColor);
			} else if (state == LayoutState.MoveItem) {
				SetCursorColor(IsPlacementConflict() ? Settings.CursorWallMoveInvalidColor : Settings.CursorWallMoveValidColor);
				SetCursorIcon(Settings.MenuMoveTexture, IsPlacementConflict() ? Settings.CursorIconMoveInvalidColor : Settings.CursorIconMoveValidColor);
			}
		}

		/// <summary>
		/// Applies the same icon and tint to both the wall cursor and the floor cursor, because
		/// only one of them is visible at a time.
		/// </summary>
		private void SetCursorIcon(Texture iconTexture, Color? color = null) {
			SetIndividualCursorIcon(walledCursorIcon, iconTexture, color);
			SetIndividualCursorIcon(floorCursorIcon, iconTexture, color);
		}

		/// <summary>
		/// A null texture also disables the image. A null color leaves the previous tint in place.
		/// </summary>
		private void SetIndividualCursorIcon(RawImage cursorIcon, Texture iconTexture, Color? color) {
			cursorIcon.texture = iconTexture;
			cursorIcon.enabled = iconTexture != null;

			if (color != null) cursorIcon.color = color.Value;
		}

		/// <summary>
		/// A link target is valid when the cursor tile holds an object with the same CookDef as the
		/// source bot, is not the source itself, and would not close a chain. Example: A is linked
		/// to B and linking starts from B. With the cursor on A, DetectLinkLoop(A, B) finds
		/// A.LinkedTo == B, so the target is invalid.
		/// </summary>
		private bool IsLinkBotTargetValid() {
			var current = CookObjects.OnSameTile(View.transform.position);

			return current != null && current.CookDef == linkBotTarget.CookDef && current != linkBotTarget &&
				   !DetectLinkLoop(current.Entity, linkBotTarget.Entity);
		}

		/// <summary>
		/// Follows LinkedTo from source, without testing source itself. It returns true when it
		/// reaches target and false when the chain ends.
		/// </summary>
		private bool DetectLinkLoop([NotNull] CookEntity source, CookEntity target) {
			while (source.LinkedTo != null) {
				if (source.LinkedTo == target) {
					Debug.LogError("Link loop detected!");
					return true;
				}

				source = source.LinkedTo;
			}

			return false;
		}

		/// <summary>
		/// Placement is refused on Select, on click and at phase end whenever CookObjects reports
		/// multiple objects on the cursor tile. During a move the dragged object follows the
		/// cursor, so it is one of them.
		/// </summary>
		private bool IsPlacementConflict() {
			return CookObjects.MultipleOnThisTile(View.transform.position);
		}

		/// <summary>
		/// Publishes the mapped game state even when the state does not change, but runs the FSM
		/// transition only on a real change. FreeMove goes back instead of forward. The per-state
		/// setup follows, and state is assigned last so that UpdateCursorColor sees the new state.
		/// EditCode needs a non-null cookObject, because its Entity is read without a check.
		/// </summary>
		public void TransitionTo(LayoutState layoutState, CookObject cookObject = null) {
			RedBus.DirectPublish(new GameStateEvent(stateMapping[layoutState]));

			if (state != layoutState) {
				switch (layoutState) {
					case LayoutState.FreeMove:
						TransitionBack();
						break;
					case LayoutState.EditCode:
						Transition("layoutCode");
						break;
					case LayoutState.MoveItem:
						Transition("layoutMove");
						break;
					case LayoutState.LinkBot:
						Transition("layoutLink");
						break;
				}
			}

			var timelineManager = GameMain.Find<TimelineManager>();

			if (layoutState == LayoutState.FreeMove) {
				// Shows the timeline again if a move hid it.
				timelineManager.ShowView(timelineManager.ViewVisible || timelinePreviouslyVisible);

				if (allBots != null) {
					// Brings back the bots that were hidden while code was being edited.
					allBots.Each(x => x.CookObject.SetViewActive(true));
					allBots = null;
				}

				linkBotTarget = null;
				programmable = null;
				movingTransform = null;
			} else if (layoutState == LayoutState.MoveItem) {
				movingTransform = cookObject;
				timelinePreviouslyVisible = timelineManager.ViewVisible;
				timelineManager.ShowView(false);
				// Records a zero-offset move, so the move has an undo entry even if the cursor
				// never leaves the tile.
				Perform(new MoveObjectUndoOp(movingTransform, Vector3.zero));
			} else if (layoutState == LayoutState.LinkBot) {
				linkBotTarget = cookObject;
			} else if (layoutState == LayoutState.EditCode) {
				timelineManager.ShowView(timelineManager.ViewVisible || timelinePreviouslyVisible);
				PopulateAllBots();

				this.cookObject = cookObject;
				Blackboard.SelectedCookEntity = cookObject?.Entity;
				programmable = cookObject.Entity;
				// While editing, only the bot being programmed and the non-movable programmables
				// stay visible.
				allBots.Each(x => x.CookObject.SetViewActive(x == programmable || !x.IsMovable()));
			}

			state = layoutState;
			UpdateCursorColor();
		}

		/// <summary>
		/// Reads commands from the end, skips trailing generated waits, and checks that the last
		/// count commands were all generated. Example with count 2 and commands [Move, generated
		/// Rotate, generated Wait]: the wait is skipped, which leaves Rotate then Move, so only one
		/// is generated and the result is false. A list shorter than count also gives false.
		/// </summary>
		public bool LastInstructionWasGenerated(int count = 1) {
			return programmable != null && programmable.Commands.Reverse().SkipWhile(x => x.IsGeneratedWait).Take(count).Count(x => x.Generated) == count;
		}

		/// <summary>
		/// A position past the end gives false. A negative position makes Skip start from the first
		/// command.
		/// </summary>
		public bool InstructionIsGeneric(int position) {
			return programmable != null && position < programmable.Commands.Count() && programmable.Commands.Skip(position).First() is RegularBotGenericCommand;
		}

		/// <summary>
		/// Uses the same trailing-wait skip as above, but checks the command type instead of the
		/// generated flag.
		/// </summary>
		public bool LastInstructionWas<T>(int count = 1) {
			return programmable != null && programmable.Commands.Reverse().SkipWhile(x => x.IsGeneratedWait).Take(count).OfType<T>().Count() == count;
		}

		/// <summary>
		/// The state guards on these start and end pairs stop repeated input from recording
		/// duplicate undo entries.
		/// </summary>
		private void StartMovingObject(CookObject cookObject) {
			if (state != LayoutState.MoveItem) TransitionTo(LayoutState.MoveItem, cookObject);
		}

		private void EndMovingObject(CookObject cookObject) {
			if (state == LayoutState.FreeMove) return;

			TransitionTo(LayoutState.FreeMove);
			Sounds.Play(RegularSfx.LayoutMoveFinish);
		}

		private void StartLinkingBot(CookObject cookObject) {
			if (state != LayoutState.LinkBot) Perform(new LinkStateUndoOp(cookObject));
		}

		private void EndLinkingBot(CookObject cookObject) {
			// Records the link from the starting bot to the object now under the cursor.
			if (state != LayoutState.FreeMove) Perform(new LinkStateUndoOp(linkBotTarget, cookObject));
		}

		/// <summary>
		/// Every undoable change passes through here, so the save file is rewritten after each
		/// edit.
		/// </summary>
		private void Perform(UndoOp undoOp) {
			UndoManager.RecordAndPerform(undoOp);
			SaveState();
		}

		/// <summary>
		/// Stores the code cursor index per entity Id at the moment editing ended, so reopening a
		/// bot resumes there; the default is 0. It is cleared whenever a different level or save
		/// loads.
		/// </summary>
		private readonly Dictionary<string, int> LastEditLocations = new Dictionary<string, int>();

		private void StartEditingCode(CookObject cookObject) {
			if (state != LayoutState.EditCode) {
				var lastEditLocation = LastEditLocations.ContainsKey(cookObject.Entity.Id) ? LastEditLocations[cookObject.Entity.Id] : 0;
				Perform(new StartCodingLayoutStateUndoOp(cookObject, lastEditLocation));
				// The world cursor stays visible only if the system mouse cursor is currently
				// visible.
				UpdateCursor(Cursor.visible);
			}
		}

		private void EndEditingCode(CookObject cookObject) {
			if (state == LayoutState.FreeMove) return;

			// The index is stored before the end op is performed, which is why the index read is
			// the one that applied during editing.
			LastEditLocations[programmable.Id] = Blackboard.BBCmdIndexInt;
			Perform(new EndCodingLayoutStateUndoOp(View.transform, cookObject));
			UpdateCursor(true);
			Sounds.Play(RegularSfx.LayoutCodeFinish);
		}

		private CookMenuItem ActiveMenuItem {
			get => activeMenuItem;
			// Highlighting is deferred to the next frame. Several assignments in one frame each
			// schedule a call, and every call reads the latest value.
			set {
				activeMenuItem = value;
				ExecuteNextFrame.Execute(HighlightActiveMenuItem);
			}
		}

		public void ClearCurrentCookObject() {
			cookObject = null;
		}

		/// <summary>
		/// Subscribes to events, restores or records the cursor start, builds every menu line from
		/// the scene hierarchy under the "LayoutMenu" marker, finds the cursor images, and starts
		/// with the menu and highlight faded out.
		/// </summary>
		protected override void Init() {
			base.Init();
			mouseCursor = GameMain.Find<MouseCursor>();

			Subscribe<GameStateEvent>(OnGameStateChanged);
			Subscribe<BotTimelineClickEvent>(EditBotTimeline);
			Subscribe<LevelLoadedEvent>(ResetMenuLocation);

			// A zero initialPosition means nothing was restored, so the current view position
			// becomes the start. Otherwise the cursor returns to the saved start.
			if (initialPosition.magnitude > 0f) View.transform.position = initialPosition;
			else initialPosition = View.transform.position;

			// The menu's canvas group is the first child of the marker, and the highlight is a
			// sibling of that child.
			menuRoot = GameMain.Instance.ViewMarkerFor("LayoutMenu").transform.GetChild(0).GetComponent<CanvasGroup>();
			MenuItemHighlight = menuRoot.transform.parent.Find("MenuItemHighlight").GetComponent<CanvasGroup>();

			GameObject extraActionsGo = menuRoot.transform.Find("ExtraActionsMenuLine").gameObject;
			extraMenuLine = new MenuLine(extraActionsGo);
			layoutMenu.Add(extraMenuLine);

			// Each item takes the child at the running index, so the children under
			// ExtraActionsMenuLine must follow this order. DisplayMenu picks these items by
			// position: 0 to 3 are program, loop start and link start; 4 to 8 are link options; 5
			// to 7 are hidden for regular bots; 9 onward are move and delete.
			int index = 0;
			extraMenuLine.Add(MakeExtraActionCookMenuItem(extraActionsGo, ExtraActionMenu.Program, index++));
			extraMenuLine.Add(MakeExtraActionCookMenuItem(extraActionsGo, ExtraActionMenu.LoopStartLeft, index++, true));
			extraMenuLine.Add(MakeExtraActionCookMenuItem(extraActionsGo, ExtraActionMenu.LoopStartRight, index++, true));
			extraMenuLine.Add(MakeExtraActionCookMenuItem(extraActionsGo, ExtraActionMenu.LinkBotProgram, index++));
			extraMenuLine.Add(MakeExtraActionCookMenuItem(extraActionsGo, ExtraActionMenu.LinkBotProgramFlipLeftRight, index++));
			extraMenuLine.Add(MakeExtraActionCookMenuItem(extraActionsGo, ExtraActionMenu.LinkBotProgramFlipUpDown, index++));
			extraMenuLine.Add(MakeExtraActionCookMenuItem(extraActionsGo, ExtraActionMenu.LinkBotProgramRotateClockwise, index++));
			extraMenuLine.Add(MakeExtraActionCookMenuItem(extraActionsGo, ExtraActionMenu.LinkBotProgramRotateCounterClockwise, index++));
			extraMenuLine.Add(MakeExtraActionCookMenuItem(extraActionsGo, ExtraActionMenu.LinkBotProgramCancel, index++));
			extraMenuLine.Add(MakeExtraActionCookMenuItem(extraActionsGo, ExtraActionMenu.Move, index++));
			extraMenuLine.Add(MakeExtraActionCookMenuItem(extraActionsGo, ExtraActionMenu.Delete, index++));
			extraMenuLine.Add(MakeExtraActionCookMenuItem(extraActionsGo, ExtraActionMenu.DeleteAll, index++));

			GameObject rotateMenu = menuRoot.transform.Find("RotateMenuLine").gameObject;
			rotateMenuLine = new MenuLine(rotateMenu);
			layoutMenu.Add(rotateMenuLine);

			// Each direction takes the child of RotateMenuLine at the same index, so the child
			// order must match this array.
			BotDirection[] directions = {BotDirection.Left, BotDirection.Up, BotDirection.Right, BotDirection.Down};

			for (int i = 0; i < directions.Length; i++)
				rotateMenuLine.Add(new RotateCookMenuItem(directions[i], rotateMenu.transform.GetChild(i).gameObject));

			GameObject botGo = menuRoot.transform.Find("BotMenuLine").gameObject;
			botMenuLine = new MenuLine(botGo, ExtraCookMenuType.Bot);
			layoutMenu.Add(botMenuLine);

			GameObject producerGo = menuRoot.transform.Find("ProducerMenuLine").gameObject;
			producerMenuLine = new MenuLine(producerGo, ExtraCookMenuType.Producer);
			layoutMenu.Add(producerMenuLine);

			GameObject stationGo = menuRoot.transform.Find("StationMenuLine").gameObject;
			stationMenuLine = new MenuLine(stationGo, ExtraCookMenuType.Station);
			layoutMenu.Add(stationMenuLine);

			GameObject stationGo2 = menuRoot.transform.Find("StationMenuLine2").gameObject;
			stationMenuLine2 = new MenuLine(stationGo2, ExtraCookMenuType.Station);
			layoutMenu.Add(stationMenuLine2);

			GameObject consumerGo = menuRoot.transform.Find("ConsumerMenuLine").gameObject;
			consumerMenuLine = new MenuLine(consumerGo, ExtraCookMenuType.Consumer);
			layoutMenu.Add(consumerMenuLine);

			//IMPORTANT must leave this active so that fade in-out works correctly
			menuRoot.gameObject.SetActive(true);
			menuRoot.alpha = 0;

			walledCursor = View.transform.Find("WalledCursor");
			floorCursor = View.transform.Find("FloorCursor");

			// Icons are told apart by name substring. First throws if either icon image is
			// missing.
			var rawImages = walledCursor.GetComponentsInChildren<RawImage>().Union(floorCursor.GetComponentsInChildren<RawImage>());
			cursorRawImages = rawImages.Where(x => !x.name.Contains("Icon")).ToArray();
			walledCursorIcon = rawImages.First(x => x.name.Contains("WalledCursorIcon"));
			floorCursorIcon = rawImages.First(x => x.name.Contains("FloorCursorIcon"));

			SetCursorIcon(null);

			//Deactivate in Init() since OnPhaseStart() doesn't seem to be the first Update() frame anymore
			ActiveMenuItem = null;
			// The highlight object stays active with alpha 0, and HideMenu without a transition or
			// sound deactivates every menu line.
			MenuItemHighlight.gameObject.SetActive(true);
			MenuItemHighlight.alpha = 0;
			HideMenu(false, false);
		}

		/// <summary>
		/// Handles a click on a bot in the timeline. During a move or a link, an undo cancels it.
		/// While editing the same bot, one cursor undo op is recorded per step up to the clicked
		/// index; for example, current 5 and target 2 record three leftward moves. Editing another
		/// bot is ended first. The clicked index is then stored, so StartEditingCode opens the
		/// clicked bot there. It does nothing if that bot is already being edited.
		/// </summary>
		private void EditBotTimeline(BotTimelineClickEvent evt) {
			if (state == LayoutState.MoveItem || state == LayoutState.LinkBot) {
				UndoManager.Instance.PerformUndo(true);
			} else if (state == LayoutState.EditCode) {
				if (programmable.CookObject == evt.Bot) {
					var current = Blackboard.BBCmdIndexInt;
					var target = evt.index;
					if (current > target) {
						for (int i = current; i > target; i--) Perform(new CodeCursorMoveUndoOp(programmable, true));
					} else if (current < target) {
						for (int i = current; i < target; i++) Perform(new CodeCursorMoveUndoOp(programmable, false));
					}
				} else {
					EndEditingCode(programmable.CookObject);
				}
			}

			cookObject = evt.Bot;
			LastEditLocations[evt.Bot.Entity.Id] = evt.index;
			StartEditingCode(cookObject);
		}

		private void OnGameStateChanged(GameStateEvent gse) {
			// Forgetting the last level index forces the next phase start to reload the level,
			// even if the index is unchanged.
			if (gse.State == GameStateEnum.LevelMessage) lastLevelLoaded = -1;
		}

		private static ExtraActionCookMenuItem MakeExtraActionCookMenuItem(GameObject extraMenuLineGo, ExtraActionMenu type, int index, bool shouldKeepVisible = false) {
			return new ExtraActionCookMenuItem(type, extraMenuLineGo.transform.GetChild(index).gameObject) {ShouldKeepMenuVisible = shouldKeepVisible};
		}

		/// <summary>
		/// The floor grid takes the same tint as the cursor.
		/// </summary>
		private void SetCursorColor(Color color) {
			cursorRawImages.Each(x => x.color = color);
			GameMain.Find<FloorGrid>().SetColor(color);
		}

		/// <summary>
		/// Handles the pending cursor reset, skips everything while there is no camera, and skips
		/// input on the first frame after activation. Undo and redo repeat while held, but are
		/// blocked while the menu is open. Both save afterwards because they bypass Perform.
		/// </summary>
		protected override void Update() {
			base.Update();
			if (ShouldResetInitialPosition) {
				View.transform.position = initialPosition;
				UpdateBlackboardPosition();
				ShouldResetInitialPosition = false;
			}

			if (CameraHolder.Camera == null) return;

			if (justActivated) {
				justActivated = false;
			} else {
				if (MenuVisible) ProcessInputWhenMenuVisible();
				else ProcessInputWhenMenuNotVisible();

				if (input.GetButtonDown(RewiredAction.ToPlay)) {
					// The switch to play is deferred by a frame so that the rest of this frame's
					// layout handling finishes first.
					ExecuteNextFrame.Execute(() => Transition("play"));
				}

				if (input.GetButtonRepeating(RewiredAction.Undo) && !MenuVisible) {
					UndoManager.Instance.PerformUndo(false);
					SaveState();
				}

				if (input.GetButtonRepeating(RewiredAction.Redo) && !MenuVisible) {
					UndoManager.Instance.PerformRedo();
					SaveState();
				}
			}

			if (CompileFlags.UNITY_EDITOR && UnityEngine.Input.GetKeyDown(KeyCode.F7)) Transition("gifCustomExport");
		}

		/// <summary>
		/// Handles input in three modes. While programming, keys and clicks add commands and the
		/// code cursor is kept within 0 to CommandCount. While moving, cursor steps drag the object
		/// through MoveTo. In free mode, the object under the cursor is picked again each frame.
		/// </summary>
		private void ProcessInputWhenMenuNotVisible() {
			if (programmable != null) {
				ProgramBot();
				if (input.GetButtonRepeating(RewiredAction.CodeCursorRight) && Blackboard.BBCmdIndex < programmable.CommandCount) CodeCursorRight();
				if (input.GetButtonRepeating(RewiredAction.CodeCursorLeft) && Blackboard.BBCmdIndex > 0) CodeCursorLeft();

				MouseInputWhenCoding(input.GetButtonRepeating(RewiredAction.MouseLeftButton));

				if (input.GetButtonDown(RewiredAction.AutoFinish)) AddReturnToStartCommands();
			} else if (movingTransform != null) {
				MoveByInput();
			} else {
				MoveByInput();
				cookObject = CookObjects.OnSameTile(View.transform.position);
				Blackboard.SelectedCookEntity = cookObject?.Entity;
				// allBots is filled only while the cursor is on an entity shown on the timeline,
				// so the program size is published for that case.
				if (cookObject != null && cookObject.Entity != null && cookObject.Entity.ShowOnTimeline()) PopulateAllBots();
				else allBots = null;
			}

			MouseInputWhenNoMenu();
			UpdateBlackboardPosition();

			if (input.GetButtonRepeating(RewiredAction.DeleteNext) && programmable != null) RemoveNextInstruction(programmable);
			if (input.GetButtonRepeating(RewiredAction.DeletePrevious) && programmable != null) RemovePreviousInstruction(programmable);

			// Select acts by state: it opens the menu, drops a moved object if the tile is free,
			// ends editing, or completes a valid link.
			if (input.GetButtonDown(RewiredAction.Select)) {
				switch (state) {
					case LayoutState.FreeMove:
						if (!MenuVisible) BringUpMenu(CookObjects.OnSameTile(View.transform.position));
						break;
					case LayoutState.MoveItem:
						if (!IsPlacementConflict()) EndMovingObject(cookObject);
						break;
					case LayoutState.EditCode:
						EndEditingCode(programmable.CookObject);
						break;
					case LayoutState.LinkBot:
						if (IsLinkBotTargetValid()) EndLinkingBot(cookObject);
						break;
					default:
						// Any LayoutState not handled above reaches this throw.
						throw new ArgumentOutOfRangeException();
				}
			}

			// Cancel ends editing first; otherwise it undoes a pending move or link.
			if (input.GetButtonDown(RewiredAction.Cancel)) {
				if (programmable != null) EndEditingCode(programmable.CookObject);
				else if (movingTransform != null) UndoManager.Instance.PerformUndo(true);
				else if (linkBotTarget != null) UndoManager.Instance.PerformUndo(true);
			}
		}

		/// <summary>
		/// Finds a path from the bot's program end node back to its start node, avoiding obstacles
		/// and staying inside the play-area corners. In EditCode, cookObject is the edited bot,
		/// because TransitionTo sets it together with programmable. A null path logs an error and
		/// adds nothing. Otherwise each step goes through AddCommand, so the allowed-command filter
		/// and the count limits apply to each command separately.
		/// </summary>
		private void AddReturnToStartCommands() {
			var cookCommands = PathFinder.FindPath(programmable.CookObject.CookDef.CookEntityType,
				cookObject.Entity.GetEndNode(), cookObject.Entity.GetStartNode(), CookObjects.ObstaclesAsPathNodes(),
				new PathNode(Settings.PlayAreaEdgeLeft, Settings.PlayAreaEdgeTop, BotDirection.Up),
				new PathNode(Settings.PlayAreaEdgeRight, Settings.PlayAreaEdgeBottom, BotDirection.Up));

			if (cookCommands == null) {
				MessageConsole.Instance.LogError("Path finding failed", 0f);
				return;
			}

			DroneHackAddLiftCommandIfNeeded(cookCommands);

			cookCommands.Each(AddCommand);
		}

		private void CodeCursorLeft() {
			Perform(new CodeCursorMoveUndoOp(programmable, true));
		}

		private void CodeCursorRight() {
			Perform(new CodeCursorMoveUndoOp(programmable, false));
		}

		/// <summary>
		/// Shows and acts on the target under the mouse. The bot's own tile adds a wait, or a drone
		/// action. The second bot-relative tile adds a generic action when an obstacle stands in
		/// front of a regular or rail bot. Any other tile adds the first step of a path toward it.
		/// After a click adds a move, the method runs again without a click to refresh the icon for
		/// the bot's new position.
		/// </summary>
		private void MouseInputWhenCoding(bool leftClick) {
			var mousePos = mouseCursor.TilePosition();
			if (!mousePos.InPlaySpace()) return;

			var notGenerated = new TilePosition(programmable.CookObject, false);
			var generated = new TilePosition(programmable.CookObject, true);

			if (mousePos.Equals(notGenerated)) {
				SetCursorIcon(Settings.MenuProgramWaitTexture);
				if (leftClick) AddWaitCommandOrDroneCommand();
			} else if (mousePos.Equals(generated) && CookObjects.ObstacleExistsInFrontOf(programmable.CookObject.TilePositionCurrent, programmable.CookObject.Direction) &&
					   (programmable.IsRegularBot || programmable.IsRailBot)) {
				SetCursorIcon(Settings.MenuProgramGenericTexture);
				if (leftClick) {
					AddCommand(new RegularBotGenericCommand(CookObjects.InFrontOf(programmable.CookObject).First()));
					BumpProgrammable();
				}
			} else {
				var cookCommand = CookCommandFromMouseWithPathFind();
				if (cookCommand != null) {
					SetCursorIcon(Settings.MenuProgramMoveTexture);
					if (leftClick) {
						// A grounded drone is lifted first instead of moving; the next click then
						// moves it.
						if (IsCurrentBotDrone() && IsDroneGrounded()) AddCommand(new DroneLiftCommand());
						else AddCommand(cookCommand.MakeGenerated(false));
						MouseInputWhenCoding(false);
					}
				} else SetCursorIcon(null);
			}
		}

		/// <summary>
		/// For a drone this depends on its state: grounded, it acts on the obstacle on its tile;
		/// lifted, it gets a lift command. Other bots get a wait.
		/// </summary>
		private void AddWaitCommandOrDroneCommand() {
			if (programmable.IsDroneBot) {
				CookCommand command;
				if (IsDroneGrounded())
					command = new DroneGenericCommand(CookObjects.ObstacleOnSameTile(cookObject));
				else
					command = new DroneLiftCommand();

				AddCommand(command);
			} else AddCommand(new CookWaitCommand());
		}

		/// <summary>
		/// The target is the cursor's rounded tile, which mouse movement has already placed under
		/// the mouse. Only a single path step is returned, or null when no path exists.
		/// </summary>
		private CookCommand CookCommandFromMouseWithPathFind() {
			var mouseCookPosition = new PathNode(Mathf.RoundToInt(View.transform.position.x), Mathf.RoundToInt(View.transform.position.z), BotDirection.Up);
			return PathFinder.FindPathSingle(programmable.CookObject.CookDef.CookEntityType,
				cookObject.Entity.GetEndNode(), mouseCookPosition, CookObjects.ObstaclesAsPathNodes(),
				new PathNode(Settings.PlayAreaEdgeLeft, Settings.PlayAreaEdgeTop, BotDirection.Up),
				new PathNode(Settings.PlayAreaEdgeRight, Settings.PlayAreaEdgeBottom, BotDirection.Up));
		}

		private bool MouseOverTimeline() {
			// The lookup is resolved on first use and then cached.
			timelineManager = timelineManager ?? GameMain.Find<TimelineManager>();
			return timelineManager.MouseOverView();
		}

		private bool MouseInPlaySpace() {
			var mousePos = mouseCursor.TilePosition();
			return mousePos != null && mousePos.InPlaySpace();
		}

		/// <summary>
		/// The cursor is shown and moved only while the mouse is in play space and not over the
		/// timeline. Otherwise it is hidden and stays where it was.
		/// </summary>
		private void MoveByMouseInput() {
			var mousePos = mouseCursor.TilePosition();
			if (mousePos == null) {
				Debug.LogError("No hit!");
				return;
			}

			var shouldShow = mousePos.InPlaySpace() && !MouseOverTimeline();
			if (shouldShow) MoveTo(mousePos.ConstrainToPlayArea(View.transform.position.y));
			UpdateCursor(shouldShow);
		}

		/// <summary>
		/// Shows the wall cursor when any object stands on the cursor tile and the floor cursor
		/// otherwise, or neither when shouldShow is false.
		/// </summary>
		private void UpdateCursor(bool shouldShow) {
			var standingOnFloor = CookObjects.All(x => x.TilePositionCurrent.Equals(new TilePosition(View.transform.position))).Any();
			walledCursor.gameObject.SetActive(shouldShow && standingOnFloor);
			floorCursor.gameObject.SetActive(shouldShow && !standingOnFloor);
		}

		/// <summary>
		/// When dragging, records the offset from the object to the new cursor x and z, keeping the
		/// object's own height. Example: object at (2, 0.5, 3) and cursor at (3, 0, 3) record a
		/// delta of (1, 0, 0). Each step is its own undo entry and causes a save.
		/// </summary>
		private void MoveTo(Vector3 position) {
			View.transform.position = position;
			if (movingTransform != null) Perform(new MoveObjectUndoOp(movingTransform, position.WithY(movingTransform.position.y) - movingTransform.position));

			UpdateCursorColor();
		}

		private void UpdateBlackboardPosition() {
			// The casts truncate toward zero, which matches the tile coordinates while the cursor
			// sits on whole-number positions.
			Blackboard.LayoutCursorX = (int) View.transform.position.x;
			Blackboard.LayoutCursorY = (int) View.transform.position.z;
		}

		/// <summary>
		/// Checks the four buttons in a fixed order, and the first one pressed this frame wins. No
		/// press gives null.
		/// </summary>
		private BotDirection? DirectionFromInput() {
			if (input.GetButtonDown(32)) return BotDirection.Up;
			if (input.GetButtonDown(31)) return BotDirection.Down;
			if (input.GetButtonDown(34)) return BotDirection.Left;
			if (input.GetButtonDown(33)) return BotDirection.Right;
			return null;
		}

		/// <summary>
		/// Rotation by direction keys applies only to a rotatable object while no bot is being
		/// programmed. With no key pressed, the current direction is kept, so nothing is recorded.
		/// </summary>
		private void ReadRotationInput() {
			if (cookObject != null && cookObject.CookDef.CanRotate && programmable == null) {
				var currentDirection = cookObject.Direction;
				// ReSharper disable once ConstantNullCoalescingCondition
				var direction = DirectionFromInput() ?? currentDirection;
				if (currentDirection != direction) PerformRotate(direction);
			}
		}

		private void PerformRotate(BotDirection direction) {
			Perform(new RotateUndoOp(cookObject, direction));
		}

		/// <summary>
		/// For a drone, a lift is added in front of the path when it is grounded, and a closing
		/// lift is always appended. Both are marked as generated.
		/// </summary>
		private void DroneHackAddLiftCommandIfNeeded(List<CookCommand> cookCommands) {
			if (IsCurrentBotDrone()) {
				if (IsDroneGrounded()) cookCommands.Insert(0, new DroneLiftCommand {Generated = true});

				cookCommands.Add(new DroneLiftCommand {Generated = true});
			}
		}

		/// <summary>
		/// Requires a drone: callers check IsCurrentBotDrone or IsDroneBot before calling this,
		/// because the cast gives null for any other entity.
		/// </summary>
		private bool IsDroneGrounded() {
			return !(programmable as DroneCookEntity).IsLifted();
		}

		private bool IsCurrentBotDrone() {
			return programmable.CookObject.CookDef.CookEntityType == CookEntityType.Drone;
		}

		/// <summary>
		/// Removing the next command needs a command after the cursor; removing the previous one
		/// needs the cursor above 0.
		/// </summary>
		private void RemoveNextInstruction(CookEntity cookEntity) {
			if (cookEntity.CommandCount > Blackboard.BBCmdIndexInt)
				Perform(AddOrRemoveCodeUndoOp.RemoveOp(programmable, false));
		}

		private void RemovePreviousInstruction(CookEntity cookEntity) {
			if (Blackboard.BBCmdIndexInt > 0)
				Perform(AddOrRemoveCodeUndoOp.RemoveOp(programmable, true));
		}

		/// <summary>
		/// At most one behavior runs, chosen in the order rail, drone, regular.
		/// </summary>
		private void ProgramBot() {
			var deltaByInput = DeltaByInput();

			if (programmable.IsRailBot) BotRailBehavior(deltaByInput);
			else if (programmable.IsDroneBot) BotDroneBehavior(deltaByInput);
			else if (programmable.IsRegularBot) BotRegularBehavior(deltaByInput);
		}

		/// <summary>
		/// A direction press on a grounded drone only lifts it, and the next press moves it if the
		/// move is valid now. Wait adds a lift command when lifted, and a generic action on the
		/// obstacle under the drone when grounded.
		/// </summary>
		private void BotDroneBehavior(Vector3 deltaByInput) {
			var cookEntity = programmable as DroneCookEntity;
			if (deltaByInput.magnitude > 0) {
				if (!cookEntity.IsLifted()) AddCommand(new DroneLiftCommand());
				else {
					var droneCommand = new DroneMoveCommand(deltaByInput.GetDirection());
					if (droneCommand.IsValidNow(programmable.CookObject)) AddCommand(droneCommand);
				}
			} else if (input.GetButtonDown(RewiredAction.Wait)) {
				if (cookEntity.IsLifted()) AddCommand(new DroneLiftCommand());
				else AddCommand(new DroneGenericCommand(CookObjects.ObstacleOnSameTile(cookObject)));
			}
		}

		/// <summary>
		/// Rail bots move only across their facing, as tested by AllowBotMovement. Pressing toward
		/// the facing with an obstacle ahead adds a generic action on that obstacle. Example: a bot
		/// facing Up, given Right, moves if the tile to the right is free and on the board; given
		/// Up, it acts only when an obstacle is there.
		/// </summary>
		private void BotRailBehavior(Vector3 deltaByInput) {
			if (input.GetButtonDown(RewiredAction.Wait)) {
				AddCommand(new CookWaitCommand());
				return;
			}

			if (deltaByInput.magnitude == 0) return;

			var desiredMoveDirection = deltaByInput.GetDirection();
			var botDirection = programmable.CookObject.rotationIncludingParent.GetDirection();
			var moveOffBoard = !new TilePosition(programmable.CookObject.TilePositionCurrent, desiredMoveDirection).InPlaySpace();
			var obstacleInFront = CookObjects.ObstacleExistsInFrontOf(programmable.CookObject.TilePositionCurrent, desiredMoveDirection);

			if (obstacleInFront && desiredMoveDirection == botDirection) AddCommand(new RegularBotGenericCommand(
				CookObjects.ObstacleInFrontOf(programmable.CookObject.TilePositionCurrent, desiredMoveDirection)));
			else if (!obstacleInFront && !moveOffBoard && AllowBotMovement(botDirection, desiredMoveDirection)) AddCommand(new CookMoveOnRailCommand(desiredMoveDirection));
		}

		/// <summary>
		/// True only when exactly one of the two directions is vertical. Up with Left gives true;
		/// Up with Down gives false.
		/// </summary>
		private bool AllowBotMovement(BotDirection botDirection, BotDirection moveDirection) {
			bool botDirectionIsUpDown = botDirection == BotDirection.Up || botDirection == BotDirection.Down;
			bool moveDirectionIsUpDown = moveDirection == BotDirection.Up || moveDirection == BotDirection.Down;
			return botDirectionIsUpDown != moveDirectionIsUpDown;
		}

		/// <summary>
		/// A variant that moves in any free direction. When blocked or at the edge, a direction
		/// other than the facing rotates the bot; when facing a blocked tile on the board, it adds
		/// a generic action.
		/// </summary>
		private void BotRailBehaviorWithTurn(Vector3 deltaByInput) {
			if (input.GetButtonDown(RewiredAction.Wait)) {
				AddCommand(new CookWaitCommand());
				return;
			}

			if (deltaByInput.magnitude == 0) return;

			var desiredMoveDirection = deltaByInput.GetDirection();
			var botDirection = programmable.CookObject.rotationIncludingParent.GetDirection();
			var moveOffBoard = !new TilePosition(programmable.CookObject.TilePositionCurrent, desiredMoveDirection).InPlaySpace();
			var obstacleInFront = CookObjects.ObstacleExistsInFrontOf(programmable.CookObject.TilePositionCurrent, desiredMoveDirection);

			if (!obstacleInFront && !moveOffBoard) AddCommand(new CookMoveOnRailCommand(desiredMoveDirection));
			else if ((obstacleInFront || moveOffBoard) && !desiredMoveDirection.Equals(botDirection)) AddRotateCommand(deltaByInput);
			else if (!moveOffBoard) AddCommand(new RegularBotGenericCommand(CookObjects.ObstacleInFrontOf(programmable.CookObject.TilePositionCurrent, desiredMoveDirection)));
		}

		/// <summary>
		/// Input that differs from the bot's forward delta only rotates it. Matching input moves
		/// the bot if the move is valid, and otherwise adds a generic bump while still inside play
		/// space. Example: a bot facing Up given Right rotates first; a second Right then moves it.
		/// </summary>
		private void BotRegularBehavior(Vector3 deltaByInput) {
			if (input.GetButtonDown(RewiredAction.Wait)) {
				HideMouseCursorAndWorldCursor();
				AddCommand(new CookWaitCommand());
				return;
			}

			if (deltaByInput.magnitude == 0) return;

			HideMouseCursorAndWorldCursor();
			var forward = programmable.CookObject.TilePositionCurrent.Delta(programmable.CookObject.TilePositionForward);
			if (forward != deltaByInput) AddRotateCommand(deltaByInput);
			else if (new CookMoveCommand().IsValidNow(programmable.CookObject)) AddCommand(new CookMoveCommand());
			else if (new CookMoveCommand().InPlaySpace(cookObject)) AddGenericCommandForRegularBot();
		}

		private void HideMouseCursorAndWorldCursor() {
			mouseCursor.Hide();
			UpdateCursor(false);
		}

		private void AddGenericCommandForRegularBot() {
			// FirstOrDefault passes null when no obstacle stands in front.
			AddCommand(new RegularBotGenericCommand(CookObjects.InFrontOf(cookObject).FirstOrDefault(x => x.IsObstacle())));
			BumpProgrammable();
		}

		private void BumpProgrammable() {
			programmable.Bump();
		}

		/// <summary>
		/// The rotation is counter-clockwise exactly when the input direction's Next() equals the
		/// bot's facing; every other input rotates clockwise.
		/// </summary>
		private void AddRotateCommand(Vector3 deltaByInput, bool withLerp = true) {
			var inputDirection = new Vector2(deltaByInput.x, deltaByInput.z).GetDirection();
			var botDirection = programmable.CookObject.rotationIncludingParent.GetDirection();
			bool counterClockwise = inputDirection.Next() == botDirection;
			AddCommand(new CookRotateCommand(counterClockwise, withLerp));
		}

		/// <summary>
		/// Null means every command is allowed. Otherwise it holds the remaining save text of the
		/// commands that must be entered in order.
		/// </summary>
		[CanBeNull] private string onlyAllowCommands;

		public void OnlyAllowCommands(string commands) {
			onlyAllowCommands = commands;
		}

		/// <summary>
		/// An empty script rejects every command with a red shake. A command whose ToSave text
		/// starts the remaining script is allowed, and that prefix is removed. Anything else shakes
		/// and is rejected.
		/// </summary>
		private bool AllowCommand(CookCommand cookCommand) {
			if (onlyAllowCommands == null) return true;

			if (onlyAllowCommands == "") {
				RedShake();
				return false;
			}

			if (onlyAllowCommands.StartsWith(cookCommand.ToSave)) {
				onlyAllowCommands = onlyAllowCommands.Remove(0, cookCommand.ToSave.Length);
				return true;
			}

			RedShake();
			return false;
		}

		/// <summary>
		/// The checks run in order: the allowed-command filter, then the per-bot limit, then the
		/// total limit across all programmables. A limit of 0 or less means no limit. Example: with
		/// a per-bot limit of 10, a bot that already has 10 commands gets a warning and the command
		/// is not added.
		/// </summary>
		private void AddCommand(CookCommand command) {
			if (!AllowCommand(command)) return;

			programmable.FinalizeBump();

			int maxAllowedSingleBot = GameStateBlackboard.Level.MaxCmdSingleBot;
			if (maxAllowedSingleBot > 0 && programmable.CommandCount >= maxAllowedSingleBot) {
				MessageConsole.Instance.LogWarning($"Maximum commands per bot: {maxAllowedSingleBot}", 0f);
				return;
			}

			int maxAllowedAllBots = GameStateBlackboard.Level.MaxCmdAllBots;
			int totalCommands = CookObjects.Programmables().Sum(x => x.CommandCount);
			if (maxAllowedAllBots > 0 && totalCommands >= maxAllowedAllBots) {
				MessageConsole.Instance.LogWarning($"Maximum commands for all bots: {maxAllowedAllBots}", 0f);
				return;
			}

			Perform(AddOrRemoveCodeUndoOp.AddOp(programmable, command));
		}

		/// <summary>
		/// A linked bot counts half its commands, using integer division, so 7 counts as 3. This
		/// requires allBots to be set.
		/// </summary>
		public void PublishProgramSize() {
			var size = allBots.Sum(x => x.IsLinked ? x.CommandCount / 2 : x.CommandCount);
			Blackboard.BBMetricProgramSize = size;
			RedBus.DirectPublish(new ProgramSizeEvent(size));
		}

		private void ProcessMenuItem(RotateCookMenuItem rotateMenuItem) {
			PerformRotate(rotateMenuItem.Direction);
			SaveState();
		}

		/// <summary>
		/// Returns false when no more of this definition may be created; ProcessMenuSelect then
		/// keeps the menu open. Consumer and producer items place the special consumer or producer
		/// with the chosen item as its extra definition.
		/// </summary>
		private bool ProcessMenuItem(ExtraCookDefMenuItem menuItem) {
			if (menuItem.ExtraCookDef.RemainingAllowed() <= 0) {
				MessageConsole.Instance.LogWarning("No " + menuItem.ExtraCookDef.name + " left to create", 0f);
				return false;
			}

			if (menuItem.MenuType == ExtraCookMenuType.Consumer) AddPrefab(Settings.SpecialCookDefs.First(y => y.IsConsumer), menuItem.ExtraCookDef);
			else if (menuItem.MenuType == ExtraCookMenuType.Producer) AddPrefab(Settings.SpecialCookDefs.First(y => y.IsProducer), menuItem.ExtraCookDef);
			else AddPrefab(menuItem.ExtraCookDef);

			return true;
		}

		private void ProcessMenuItem(ExtraActionCookMenuItem extraMenuItem) {
			// Null for objects that are not programmable. Only the link options below use it.
			var cookEntity = cookObject.AsProgrammable();
			switch (extraMenuItem.ExtraAction) {
				case ExtraActionMenu.Program:
					ProgramAction();
					break;
				case ExtraActionMenu.LoopStartLeft:
					Perform(new LoopStartUndoOp(cookObject, -1));
					SaveState();
					break;
				case ExtraActionMenu.LoopStartRight:
					Perform(new LoopStartUndoOp(cookObject, 1));
					SaveState();
					break;
				case ExtraActionMenu.LinkBotProgram:
					StartLinkingBot(cookObject);
					SaveState();
					break;
				case ExtraActionMenu.LinkBotProgramFlipUpDown:
				case ExtraActionMenu.LinkBotProgramFlipLeftRight:
				case ExtraActionMenu.LinkBotProgramRotateClockwise:
				case ExtraActionMenu.LinkBotProgramRotateCounterClockwise:
				case ExtraActionMenu.LinkBotProgramCancel:
					Perform(new LinkBotUndoOp(cookEntity.LinkedTo, cookEntity, extraMenuItem.ExtraAction));
					SaveState();
					break;
				case ExtraActionMenu.Move:
					MoveAction();
					break;
				case ExtraActionMenu.Delete:
					DeleteAction();
					break;
				case ExtraActionMenu.DeleteAll:
					DeleteAllAction();
					break;
			}
		}

		/// <summary>
		/// Only one keyboard action is handled per frame, in this order. Mouse handling always runs
		/// afterwards.
		/// </summary>
		private void ProcessInputWhenMenuVisible() {
			if (input.GetButtonDown(RewiredAction.Select)) ProcessMenuSelect();
			else if (input.GetButtonDown(RewiredAction.Cancel)) {
				HideMenu(true);
			} else if (input.GetButtonDown(RewiredAction.Left)) MoveMenuHorizontal(true);
			else if (input.GetButtonDown(RewiredAction.Right)) MoveMenuHorizontal(false);
			else if (input.GetButtonDown(RewiredAction.Up)) MoveMenuVertical(true);
			else if (input.GetButtonDown(RewiredAction.Down)) MoveMenuVertical(false);

			MouseInputWhenMenu();
		}

		/// <summary>
		/// Right click is ignored over the timeline. A left click inside play space first moves the
		/// cursor to the clicked tile, so the state action that follows uses that tile. In free
		/// mode it opens the menu and at once highlights the item under the mouse.
		/// </summary>
		private void MouseInputWhenNoMenu() {
			if (input.MovementOnAxis2D(RewiredAction.MousePositionX, RewiredAction.MousePositionY)) MoveByMouseInput();
			if (input.GetButtonDown(RewiredAction.MouseRightButton) && !TimelineManager.IsMouseOverThis) ProcessCancelByMouse();

			if (input.GetButtonDown(RewiredAction.MouseLeftButton) && MouseInPlaySpace()) {
				MoveByMouseInput();

				switch (state) {
					case LayoutState.MoveItem:
						if (!IsPlacementConflict()) EndMovingObject(cookObject);
						break;
					case LayoutState.EditCode:
						break;
					case LayoutState.LinkBot:
						if (IsLinkBotTargetValid()) EndLinkingBot(cookObject);
						break;
					case LayoutState.FreeMove:
						BringUpMenu(CookObjects.OnSameTile(View.transform.position));
						UpdateActiveMenuItemFromMouse();
						break;
				}
			}
		}

		private void ProcessCancelByMouse() {
			switch (state) {
				case LayoutState.MoveItem:
				case LayoutState.LinkBot:
					UndoManager.Instance.PerformUndo(true);
					break;
				case LayoutState.EditCode:
					EndEditingCode(programmable.CookObject);
					break;
			}
		}

		/// <summary>
		/// A click that lands on no menu item closes the menu and moves the cursor to the click.
		/// </summary>
		private void MouseInputWhenMenu() {
			if (input.MovementOnAxis2D(RewiredAction.MousePositionX, RewiredAction.MousePositionY)) UpdateActiveMenuItemFromMouse();
			if (input.GetButtonDown(RewiredAction.MouseRightButton)) HideMenu(true);
			if (input.GetButtonDown(RewiredAction.MouseLeftButton)) {
				UpdateActiveMenuItemFromMouse();
				if (ActiveMenuItem == null) {
					//Click outside menu
					HideMenu(true);
					MoveByMouseInput();
				} else ProcessMenuSelect();
			}
		}

		/// <summary>
		/// Raycasts the menu canvas at the mouse position and keeps only hits whose grandparent
		/// name contains "MenuLine". The hit's parent is the item's view. With several hits, the
		/// one closest on screen wins. Leaving all items stores the last one in previousMenuItem.
		/// The sound plays only when the highlighted item changes.
		/// </summary>
		private void UpdateActiveMenuItemFromMouse() {
			var graphicRaycaster = menuRoot.transform.parent.parent.GetComponent<GraphicRaycaster>();
			var eventSystem = menuRoot.transform.parent.parent.GetComponent<EventSystem>();
			var pointerEventData = new PointerEventData(eventSystem);
			pointerEventData.position = mouseCursor.Position;
			var results = new List<RaycastResult>();
			graphicRaycaster.Raycast(pointerEventData, results);
			var filteredResults = results.Where(x => x.gameObject.transform.parent.parent.name.Contains("MenuLine"));

			if (filteredResults.Empty()) {
				if (ActiveMenuItem != null) previousMenuItem = ActiveMenuItem;
				ActiveMenuItem = null;
			} else {
				var hit = filteredResults.Count() > 1 ? ClosestHit(filteredResults) : filteredResults.First();
				var item = layoutMenu.Children.OfType<MenuLine>().SelectMany(x => x.Children).OfType<CookMenuItem>().FirstOrDefault(x => x.HasView(hit.gameObject.transform.parent.gameObject));
				if (item != null && ActiveMenuItem != item) {
					ActiveMenuItem = item;
					Sounds.Play(RegularSfx.LayoutMenuChangeHighlight);
				}
			}
		}

		private RaycastResult ClosestHit(IEnumerable<RaycastResult> filteredResults) {
			return filteredResults.OrderBy(x => Vector2.Distance(mouseCursor.Position, x.gameObject.transform.position.ToVector2XY())).First();
		}

		/// <summary>
		/// Returns to free mode before running the item's action, so any editing, moving or linking
		/// that the action starts begins from free mode. The menu then hides, unless the item is
		/// marked to stay visible, in which case menu mode is entered again.
		/// </summary>
		private void ProcessMenuSelect() {
			RedBus.DirectPublish(new GameStateEvent(GameStateEnum.LayoutFree));

			TransitionBack();

			Sounds.Play(RegularSfx.LayoutMenuSelect);

			bool keepMenuShows = true;
			if (ActiveMenuItem is RotateCookMenuItem rotateMenuItem) ProcessMenuItem(rotateMenuItem);
			else if (ActiveMenuItem is ExtraCookDefMenuItem menuItem) keepMenuShows = ProcessMenuItem(menuItem);
			else if (ActiveMenuItem is ExtraActionCookMenuItem extraMenuItem) ProcessMenuItem(extraMenuItem);

			// Example: a loop start item is marked to stay visible, so the menu reappears and the
			// player can press it again.
			if (ActiveMenuItem == null || keepMenuShows && !ActiveMenuItem.ShouldKeepMenuVisible) {
				HideMenu(false);
			} else {
				RedBus.DirectPublish(new GameStateEvent(GameStateEnum.LayoutMenuShown));
				Transition("layoutMenu");
			}
		}

		private void MoveMenuHorizontal(bool left) {
			// Left gives offset -1 and Right gives +1.
			ActiveMenuItem = MenuMoveSource().HorizontalSibling(left ? -1 : 1);
			Sounds.Play(RegularSfx.LayoutMenuChangeHighlight);
		}

		private void MoveMenuVertical(bool down) {
			// Up input passes true, which gives offset -1; Down gives +1.
			ActiveMenuItem = MenuMoveSource().VerticalSibling(down ? -1 : 1);
			Sounds.Play(RegularSfx.LayoutMenuChangeHighlight);
		}

		/// <summary>
		/// Picks the item to step from: the active item first, then the remembered item if it and
		/// its line are still visible, then the first visible item of the first visible line.
		/// </summary>
		private CookMenuItem MenuMoveSource() {
			CookMenuItem source = ActiveMenuItem;

			if (source == null && (previousMenuItem != null && previousMenuItem.Active && previousMenuItem.Parent.Active))
				source = previousMenuItem;

			if (source == null) source = layoutMenu.Children.Where(x => x.Active).SelectMany(x => x.Children).FirstOrDefault(x => x.Active) as CookMenuItem;

			return source;
		}

		/// <summary>
		/// A freshly shown menu fades the highlight in at the item. Later changes set it fully
		/// opaque and tween it to the new item. With no menu or no item, it fades out. Any running
		/// tween is killed first so two tweens never drive it at once.
		/// </summary>
		private void HighlightActiveMenuItem() {
			if (MenuVisible && ActiveMenuItem != null) {
				if (menuJustShown) {
					menuJustShown = false;
					highlightTween?.Kill();
					highlightTween = MenuItemHighlight.DOFade(1, Settings.MenuFadeInDuration);
					MenuItemHighlight.transform.position = ActiveMenuItem.ViewPosition;
				} else {
					MenuItemHighlight.alpha = 1;
					highlightTween?.Kill();
					highlightTween = MenuItemHighlight.transform.DOMove(ActiveMenuItem.ViewPosition, Settings.MenuHighlightTweenDuration).SetEase(Settings.MenuHighlightEase);
				}
			} else {
				highlightTween?.Kill();
				highlightTween = MenuItemHighlight.DOFade(0, Settings.MenuFadeOutDuration);
			}
		}

		/// <summary>
		/// When this is set, it overrides the rule that fixed objects get no menu, and it is asked
		/// for each object.
		/// </summary>
		[CanBeNull] private Func<CookObject, bool> allowMenuCondition;

		public void AllowMenu(Func<CookObject, bool> condition) {
			allowMenuCondition = condition;
		}

		/// <summary>
		/// Masks each line flag with the level's disabled lines and fills the placement lines. It
		/// sets extra-action visibility from the link state and marks the lowlights for the current
		/// definition and direction. If no line remains, nothing is shown; otherwise the menu is
		/// placed, faded in and given an item, and menu mode is entered.
		/// </summary>
		private void DisplayMenu(bool botActive, bool producerActive, bool stationActive, bool consumerActive, bool extraActive, bool rotateActive, bool programActive) {
			if (IsFixed() && allowMenuCondition == null) return;

			var allowMenuThisCookObject = allowMenuCondition == null || allowMenuCondition(cookObject);
			if (!allowMenuThisCookObject) return;

			// A level disables a line by listing its name, for example "BotMenuLine".
			botActive &= MenuLineValid("Bot");
			producerActive &= MenuLineValid("Producer");
			stationActive &= MenuLineValid("Station");
			consumerActive &= MenuLineValid("Consumer");
			extraActive &= MenuLineValid("ExtraActions");
			rotateActive &= MenuLineValid("Rotate");

			if (botActive) PopulateSubMenu(botMenuLine, Settings.SpecialCookDefs.Where(x => x.IsBot).OrderBy(x => x.Index).ToArray());
			if (producerActive) PopulateSubMenu(producerMenuLine, ProducersForMenu());
			if (stationActive) {
				// Offers recipe stations plus the listed special kinds, except fixed tables, and
				// keeps only those that may still be placed.
				var toDisplay = RecipesInfo.AllStations().Union(Settings.SpecialCookDefs.Where(x =>
					    (x.IsTable && !x.IsFixedTable)
					    || x.IsConveyorBelt || x.IsCharger || x.IsFridge || x.IsSwap || x.IsGarbageStation || x.IsPushStation || x.IsDemakeStation
					    || x.IsTeleport
				    ))
				    .Where(x => x.MaxAllowed() > 0)
				    .ToArray();

				// Example: eight stations put six on the first line and two on the second.
				if (toDisplay.Length > 6) {
					PopulateSubMenu(stationMenuLine, toDisplay.Take(6).ToArray());
					PopulateSubMenu(stationMenuLine2, toDisplay.Skip(6).ToArray());
					stationMenuLine2.SetActiveIfAnyChildrenActive(stationActive);
				} else {
					PopulateSubMenu(stationMenuLine, toDisplay);
					stationMenuLine2.Active = false;
				}
			} else {
				stationMenuLine.Active = false;
				stationMenuLine2.Active = false;
			}

			if (consumerActive)
				PopulateSubMenu(consumerMenuLine,
					RecipesInfo.RequiredRecipes.Select(x => x.Result).Distinct().OrderBy(x => x.name).Except(GameStateBlackboard.Level.CustomProducers)
						.ToArray());

			var entity = CookObjects.OnSameTile(View.transform.position)?.AsProgrammable();
			bool showProgramAndLoopStart = entity != null && !entity.IsLinked;
			bool showLinkItems = entity != null && entity.IsLinked;
			// Regular bots keep only the horizontal flip and cancel among the link options.
			bool onlyShowHorizontalFlipAndCancel = entity != null && entity.CookObject.CookDef.name.Contains("BotRegular");

			// These positional ranges depend on the item order built in Init.
			extraMenuLine.Children.Take(4).Each(x => x.Active = programActive && showProgramAndLoopStart && ExtraActionValid((ExtraActionCookMenuItem) x));
			extraMenuLine.Children.Skip(4).Take(5).Each(x => x.Active = programActive && showLinkItems && ExtraActionValid((ExtraActionCookMenuItem) x));
			extraMenuLine.Children.Skip(5).Take(3).Each(x => x.Active = x.Active && !onlyShowHorizontalFlipAndCancel);
			extraMenuLine.Children.Skip(9).Each(x => x.Active = ExtraActionValid((ExtraActionCookMenuItem) x));

			extraMenuLine.SetActiveIfAnyChildrenActive(extraActive);
			rotateMenuLine.Active = rotateActive;
			botMenuLine.SetActiveIfAnyChildrenActive(botActive);
			producerMenuLine.SetActiveIfAnyChildrenActive(producerActive);
			stationMenuLine.SetActiveIfAnyChildrenActive(stationActive);
			consumerMenuLine.SetActiveIfAnyChildrenActive(consumerActive);

			UpdateLowLights(rotateMenuLine.Children.OfType<RotateCookMenuItem>());
			UpdateLowLights(botMenuLine.Children.OfType<ExtraCookDefMenuItem>());
			UpdateLowLightsProducerConsumer(producerMenuLine.Children.OfType<ExtraCookDefMenuItem>());
			UpdateLowLights(stationMenuLine.Children.OfType<ExtraCookDefMenuItem>());
			UpdateLowLights(stationMenuLine2.Children.OfType<ExtraCookDefMenuItem>());
			UpdateLowLightsProducerConsumer(consumerMenuLine.Children.OfType<ExtraCookDefMenuItem>());

			if (layoutMenu.IsEmpty()) return;

			menuJustShown = true;
			menuRoot.transform.position = AdjustVertically();
			menuRoot.DOFade(1, Settings.MenuFadeInDuration);
			// Restores the remembered item if it and its line are still visible; otherwise the
			// first visible item of the first visible line with visible items.
			ActiveMenuItem = previousMenuItem != null && previousMenuItem.Active && previousMenuItem.Parent.Active ? previousMenuItem : layoutMenu.Children.OfType<MenuLine>().FirstOrDefault(x => x.Active && x.AnyChildActive())
				?.FirstActiveChild();

			RedBus.DirectPublish(new GameStateEvent(GameStateEnum.LayoutMenuShown));
			Transition("layoutMenu");
			Sounds.Play(RegularSfx.LayoutMenuShowHide);
		}

		private bool ExtraActionValid(ExtraActionCookMenuItem item) {
			return !GameStateBlackboard.Level.ToDisableExtraMenuItems.Contains(item.ExtraAction.ToString());
		}

		private bool IsFixed() => cookObject != null && cookObject.IsFixed;

		private static bool MenuLineValid(string prefix) {
			return !GameStateBlackboard.Level.ToDisableMenuLines.Contains($"{prefix}MenuLine");
		}

		/// <summary>
		/// Uses the level's custom producers when there are any; otherwise the distinct raw
		/// ingredients that can be picked up, sorted by name.
		/// </summary>
		private static CookDef[] ProducersForMenu() {
			CookDef[] cookDefs = GameStateBlackboard.Level.CustomProducers;
			if (cookDefs != null && cookDefs.Any()) return cookDefs;
			else return RecipesInfo.AllRawIngredients().Where(x => x.CanBePickedUp).Distinct().OrderBy(x => x.name).ToArray();
		}

		/// <summary>
		/// A lowlight marks the choice that matches the current object, showing what it already is.
		/// </summary>
		private void UpdateLowLights(IEnumerable<ExtraCookDefMenuItem> menuItems) =>
			menuItems.Each(x => x.LowlightActive = cookObject != null && x.ExtraCookDef == cookObject.CookDef);

		private void UpdateLowLightsProducerConsumer(IEnumerable<ExtraCookDefMenuItem> menuItems) =>
			menuItems.Each(x => x.LowlightActive = cookObject != null && x.ExtraCookDef == cookObject.ExtraCookDef);

		private void UpdateLowLights(IEnumerable<RotateCookMenuItem> menuItems) => menuItems.Each(x => x.LowlightActive = cookObject != null && x.Direction == cookObject.Direction);

		/// <summary>
		/// Definitions that may not be placed are dropped. The remaining ones are assigned to view
		/// children by index after enough children exist.
		/// </summary>
		private void PopulateSubMenu(MenuLine menuLine, CookDef[] cookDefs) {
			cookDefs = cookDefs.Where(x => x.MaxAllowed() > 0).ToArray();

			menuLine.EnsureViewChildren(cookDefs.Length);

			cookDefs.EachWithIndex((cookDef, i) => {
				var menuItem = menuLine.Children[i] as ExtraCookDefMenuItem;
				menuItem.ExtraCookDef = cookDef;
			});
		}

		/// <summary>
		/// Chooses menu lines from what stands on the tile. An empty tile gets the placement lines.
		/// A bot gets the extras, rotation if it can rotate, and program. A conveyor or push
		/// station gets the replacement lines, extras, rotation, and program if programmable.
		/// Producers, consumers, furniture and tables get the replacement lines and extras. Any
		/// other object gets no menu.
		/// </summary>
		private void BringUpMenu(CookObject cookObject) {
			if (cookObject == null) DisplayMenu(true, true, true, true, false, false, false);
			else if (cookObject.CookDef.IsBot) DisplayMenu(false, false, false, false, true, cookObject.CookDef.CanRotate, true);
			else if (cookObject.CookDef.IsConveyorBelt || cookObject.CookDef.IsPushStation) DisplayMenu(false, true, true, true, true, true, cookObject.IsProgrammable);
			else if (cookObject.CookDef.IsProducer || cookObject.CookDef.IsConsumer || cookObject.CookDef.IsFurniture || cookObject.CookDef.IsTable)
				DisplayMenu(false, true, true, true, true, false, false);
		}

		private void ProgramAction() {
			StartEditingCode(cookObject);
		}

		/// <summary>
		/// Also publishes the program size, so callers need no separate publish.
		/// </summary>
		private void PopulateAllBots() {
			allBots = CookObjects.AllProgrammablesOrdered().ToList();
			PublishProgramSize();
		}

		private void RecordAllBotsStartInfo() {
			allBots.Each(x => x.RecordStartInfo());
		}

		/// <summary>
		/// Creates an object directly, without an undo entry.
		/// </summary>
		public CookObject AddCookObject(CookDef cookDef, CookDef extraCookDef, BotDirection direction = BotDirection.Up, TilePosition tilePosition = null) =>
			AddPrefabInternal(cookDef, extraCookDef, direction, tilePosition);

		/// <summary>
		/// With an object under the cursor, its removal and the new object's creation form one
		/// compound undo step, so a single undo brings back the old object.
		/// </summary>
		private void AddPrefab(CookDef cookDef, CookDef extraCookDef = null) {
			var addRemove = new AddRemoveObjectUndoOp(cookDef, extraCookDef);

			if (cookObject != null) Perform(new CompoundUndoOp("Replace With " + cookDef.NameForUndo(extraCookDef), new UndoOp[] {new AddRemoveObjectUndoOp(cookObject), addRemove}));
			else Perform(addRemove);
		}

		/// <summary>
		/// Creates a DependsOn object first through recursion and parents the new object to it. It
		/// returns that dependency, the root, when there is one. Position uses the cursor's x and z
		/// with the prefab's height; then the direction is applied, and tilePosition overrides the
		/// position if given. Bots and teleports get the next sequential name.
		/// </summary>
		private CookObject AddPrefabInternal(CookDef cookDef, CookDef extraCookDef = null, BotDirection direction = BotDirection.Up, TilePosition tilePosition = null) {
			//To handle "DependsOn" when creating a menu item; no undo required for this object 
			CookObject dependsOnObject = null;
			if (cookDef.DependsOn != null) dependsOnObject = AddPrefabInternal(cookDef.DependsOn);

			var targetPosition = View.transform.position;
			targetPosition.y = cookDef.Prefab.transform.position.y;
			var cookObject = cookDef.Create(targetPosition, BotDirection.Up.ToQuaternion());
			cookObject.Entity?.RecordStartInfo();

			cookObject.Parent = dependsOnObject;

			cookObject.rotation = direction.ToQuaternion();
			if (tilePosition != null) cookObject.position = tilePosition.ToVector3(cookObject.position.y);

			UpdateWithExtraCookDef(cookObject, extraCookDef);

			if (cookDef.IsBot) {
				cookObject.Name = CookEntity.NextProgrammableName(cookDef.name);
			} else if (cookDef.IsTeleport) {
				cookObject.Name = CookEntity.NextTeleportName();
			}

			CookObjects.Register(cookObject);

			SaveState();

			return dependsOnObject ?? cookObject;
		}

		private void UpdateWithExtraCookDef(CookObject cookObject, CookDef extraCookDef) {
			if (extraCookDef == null) return;

			cookObject.ExtraCookDef = extraCookDef;
			// The extra definition's icon is drawn onto the object's icon images.
			cookObject.ExtraCookDef.PopulateIcon(cookObject.GetRawImagesForIcon());

			SaveState();
		}

		/// <summary>
		/// The active item is remembered only when more than one line was visible. Every line is
		/// then deactivated, which makes MenuVisible false.
		/// </summary>
		private void HideMenu(bool transitionFreeState, bool playSound = true) {
			if (transitionFreeState) {
				RedBus.DirectPublish(new GameStateEvent(GameStateEnum.LayoutFree));
				TransitionBack();
			}

			menuRoot.DOFade(0, Settings.MenuFadeOutDuration);

			if (layoutMenu.Children.Count(x => x.Active) > 1) previousMenuItem = ActiveMenuItem;

			ActiveMenuItem = null;
			layoutMenu.Children.Each(x => x.Active = false);

			if (playSound) Sounds.Play(RegularSfx.LayoutMenuShowHide);
		}

		/// <summary>
		/// Keeps the menu's bottom above a minimum screen height. Example: row height 40, three
		/// visible lines and a lowest y of 100 with the point at y 150 give 150 - 120 = 30, which
		/// is below 100, so y becomes 220.
		/// </summary>
		private Vector3 AdjustVertically() {
			Vector3 point = currentCamera.WorldToScreenPoint(View.transform.position);
			var visibleCount = layoutMenu.Children.Count(x => x.Active);
			if (point.y - Settings.AdjustedMenuItemRowHeight * visibleCount < Settings.AdjustedMenuLowestY) point.y = Settings.AdjustedMenuLowestY + Settings.AdjustedMenuItemRowHeight * visibleCount;
			return point;
		}

		protected override void Destroy() {
			base.Destroy();
			HideMenu(false);
		}

		private void DeleteAllAction() {
			Perform(new RemoveAllCookObjectsUndoOp());
			SaveState();
		}

		private void DeleteAction() {
			// Removing an object that has a parent also removes the parent, as one undo step.
			if (cookObject.Parent != null)
				Perform(new CompoundUndoOp("Remove " + cookObject.CookDef.NameForUndo(), new UndoOp[] {new AddRemoveObjectUndoOp(cookObject), new AddRemoveObjectUndoOp(cookObject.Parent)}));
			else Perform(new AddRemoveObjectUndoOp(cookObject));
		}

		/// <summary>
		/// Runs on LevelLoadedEvent, so a new level opens its menu at the first item.
		/// </summary>
		private void ResetMenuLocation() {
			ActiveMenuItem = null;
			previousMenuItem = null;
		}

		/// <summary>
		/// An object that depends on another destroys its parent, or itself when it has none. Any
		/// other object destroys itself. The current object is then cleared.
		/// </summary>
		private void RemoveCookObject(CookObject willDestroy) {
			if (willDestroy.CookDef.DependsOn != null) {
				var dependsOn = willDestroy.Parent ?? willDestroy;
				dependsOn.OnDestroy();
				dependsOn.DestroyView();
			} else {
				willDestroy.OnDestroy();
				willDestroy.DestroyView();
			}

			cookObject = null;

			SaveState();
		}

		public void SaveState() {
			if (CompileFlags.UNITY_SWITCH) SaveStateSwitch();
			else SaveStateStandalone();
		}

		private void SaveStateSwitch() { }

		/// <summary>
		/// Skipped while loading. The legacy file is deleted on every save, and an empty layout
		/// deletes the save file instead of writing an empty one.
		/// </summary>
		private void SaveStateStandalone() {
			if (loading) return;

			SaveFileDetails.EnsureSavesFolderExists();
			var saveData = SaveFileText();
			File.Delete(SaveFileDetails.SaveFileNameLegacy());
			if (saveData.Trim().IsNullOrEmpty()) File.Delete(SaveFileDetails.SaveFileName());
			else File.WriteAllText(SaveFileDetails.SaveFileName(), saveData);
		}

		/// <summary>
		/// Writes one line per non-fixed object, including inactive ones. Each line is "name,x,z,"
		/// followed by type-specific fields. Level objects loaded as fixed are left out, so the
		/// file holds only the player's layout.
		/// </summary>
		public static string SaveFileText() {
			StringBuilder sb = new StringBuilder();
			CookObjects.AllIncludingInactive(x => !x.IsFixed).Each(x => WriteItem(sb, x));
			return sb.ToString();
		}

		private static void WriteItem(StringBuilder sb, CookObject cookObject) {
			sb.Append(cookObject.CookDef.name).Append(',').Append(Mathf.RoundToInt(cookObject.position.x)).Append(',').Append(Mathf.RoundToInt(cookObject.position.z)).Append(',');
			WriteItemSpecificInfo(sb, cookObject);
			sb.AppendLine();
		}

		/// <summary>
		/// Example lines: a plain object gives "Name,3,4,Up,", and an object with an extra
		/// definition gives "Name,3,4,Extra".
		/// </summary>
		private static void WriteItemSpecificInfo(StringBuilder sb, CookObject cookObject) {
			if (cookObject.IsProgrammable) WriteCookEntityInfo(sb, cookObject);
			else if (cookObject.ExtraCookDef != null) WriteObjectWithExtraCookDef(sb, cookObject);
			else AppendDirection(sb, cookObject);
		}

		private static void WriteObjectWithExtraCookDef(StringBuilder sb, CookObject cookObject) {
			sb.Append(cookObject.ExtraCookDef?.name);
		}

		/// <summary>
		/// A programmable writes its direction and Id, then link or command data, and ends with a
		/// comma. Without commands this gives "Name,x,z,Dir,Id,,".
		/// </summary>
		private static void WriteCookEntityInfo(StringBuilder sb, CookObject cookObject) {
			AppendDirection(sb, cookObject);
			sb.Append(cookObject.Entity.Id).Append(",");
			if (cookObject.Entity.IsLinked) WriteLinkInfo(sb, cookObject);
			else if (cookObject.Entity.AnyCommands()) WriteCommands(sb, cookObject);
			sb.Append(',');
		}

		/// <summary>
		/// Writes the fields that ReadLinkedInfo reads at positions 5 to 9: the marker, flip
		/// up-down, flip left-right, rotation, then the linked Id.
		/// </summary>
		private static void WriteLinkInfo(StringBuilder sb, CookObject cookObject) {
			sb.Append("Linked,")
				.Append(cookObject.Entity.LinkInfo.FlipUpDown ? "Y" : "N")
				.Append(",")
				.Append(cookObject.Entity.LinkInfo.FlipLeftRight ? "Y" : "N")
				.Append(",")
				.Append(cookObject.Entity.LinkInfo.Rotation)
				.Append(",");

			sb.Append(cookObject.Entity.LinkedTo.Id);
		}

		/// <summary>
		/// The linked Id is only stored here. WireLinkedTo resolves it once every object has been
		/// read.
		/// </summary>
		private void ReadLinkedInfo(CookEntity cookObjectEntity, string[] lineItems) {
			var linkInfo = cookObjectEntity.LinkInfo;
			linkInfo.FlipUpDown = lineItems[6].Equals("Y");
			linkInfo.FlipLeftRight = lineItems[7].Equals("Y");
			linkInfo.Rotation = BotDirectionExtensions.FromString(lineItems[8]);
			linkInfo.TempLinkedToId = lineItems[9];
		}

		/// <summary>
		/// Writes "NotLinked", the loop start, then each command's save text back to back, which
		/// ReadCommands reads at positions 5 to 7.
		/// </summary>
		private static void WriteCommands(StringBuilder sb, CookObject cookObject) {
			sb.Append("NotLinked,");
			sb.Append(cookObject.Entity.LoopStart).Append(",");
			cookObject.Entity.Commands.Each(x => sb.Append(x.ToSave));
		}

		private static void AppendDirection(StringBuilder sb, CookObject cookObject) {
			sb.Append(cookObject.rotation.GetDirection()).Append(',');
		}

		/// <summary>
		/// The name must match a known definition, because First throws otherwise. The
		/// extra-definition check comes before the entity check, so a definition with both is read
		/// as an extra-definition object.
		/// </summary>
		private CookObject ReadItemSpecificInfo(string[] lineItems) {
			var availableCookDefs = AllCookDefs();
			var cookDef = availableCookDefs.First(x => x.name == lineItems[0]);
			var cookObject = cookDef.Create();
			if (cookDef.HasExtraCookDef) ReadObjectWithExtraCookDef(availableCookDefs, cookObject, lineItems);
			else if (cookDef.HasCookEntity) ReadProgrammableInfo(cookObject, lineItems);
			else ReadDirection(cookObject, lineItems);
			
			CookObjects.Register(cookObject);
			return cookObject;
		}

		/// <summary>
		/// Built once from every recipe ingredient, result and station plus the special
		/// definitions, with duplicates removed and sorted by name.
		/// </summary>
		private static CookDef[] AllCookDefs() {
			if (allCookDefs == null) allCookDefs = Settings.Recipes
				.SelectMany(x => x.Ingredients.Union(IEnumerableExtensions.Yield(x.Result)).Union(IEnumerableExtensions.Yield(x.Station)))
				.Union(Settings.SpecialCookDefs)
				.OrderBy(x => x.name).ToArray();
			return allCookDefs;
		}

		private void ReadObjectWithExtraCookDef(CookDef[] allCookDefs, CookObject cookObject, string[] lineItems) {
			var extraCookDef = allCookDefs.First(x => x.name == lineItems[3]);
			UpdateWithExtraCookDef(cookObject, extraCookDef);
		}

		/// <summary>
		/// The Id is read at position 4. Bot and teleport names are assigned again in sequence and
		/// not taken from the file.
		/// </summary>
		private void ReadProgrammableInfo(CookObject cookObject, string[] lineItems) {
			ReadDirection(cookObject, lineItems);
			cookObject.Entity.Id = lineItems[4];
			if (lineItems.Length > 5) {
				if (lineItems[5].Equals("Linked")) ReadLinkedInfo(cookObject.Entity, lineItems);
				else ReadCommands(cookObject.Entity, lineItems);
			}

			if (cookObject.CookDef.IsBot) {
				cookObject.Name = CookEntity.NextProgrammableName(cookObject.CookDef.name);
			} else if (cookObject.CookDef.IsTeleport) {
				cookObject.Name = CookEntity.NextTeleportName();
			}
		}

		/// <summary>
		/// Needs at least eight fields: "Dir,Id,," splits to six and skips, while
		/// "…,NotLinked,2,&lt;commands&gt;," splits to nine. Each command takes two characters: 'g'
		/// first when it was generated, then the command letter. An odd trailing character is
		/// ignored, and an unparsable loop start becomes 0.
		/// </summary>
		private static void ReadCommands(CookEntity cookEntity, string[] lineItems) {
			if (lineItems.Length <= 7) return;

			int.TryParse(lineItems[6], out var loopStart);
			var commandLetter = lineItems[7].ToCharArray();
			for (int i = 0; i < commandLetter.Length / 2; i++) {
				var generated = commandLetter[2 * i] == 'g';
				var cookCommand = new CookEntityFactory().CommandForLetter(commandLetter[2 * i + 1], cookEntity.IsRailBot);
				cookCommand.Generated = generated;
				cookEntity.AddCommand(cookCommand, false);
			}

			// The loop start is set after the commands are added.
			cookEntity.LoopStart = loopStart;
		}

		private static void ReadDirection(CookObject cookObject, string[] lineItems) {
			var direction = BotDirectionExtensions.FromString(lineItems[3]);
			cookObject.rotation = direction.ToQuaternion();
		}

		/// <summary>
		/// Blank or whitespace-only lines, such as the empty one after the final newline, are
		/// skipped. Height comes from the prefab, not from the file.
		/// </summary>
		private void ReadItem(string line) {
			if (line.Trim().IsNullOrEmpty()) return;

			var lineItems = line.Trim().Split(',');
			var cookObject = ReadItemSpecificInfo(lineItems);
			cookObject.position = new Vector3(float.Parse(lineItems[1]), cookObject.CookDef.Prefab.transform.position.y, float.Parse(lineItems[2]));
		}

		/// <summary>
		/// Carries the cursor's start position across a reload, keyed by the full type name.
		/// </summary>
		public override void SaveReloadState(Dictionary<string, object> state) {
			base.SaveReloadState(state);
			state[GetType().FullName] = initialPosition;
		}

		public override void LoadReloadState(Dictionary<string, object> state) {
			base.LoadReloadState(state);
			initialPosition = (Vector3) state[GetType().FullName];
		}

		/// <summary>
		/// Reads the level's own layout first and marks it fixed, unless the level has a tutorial,
		/// so saves leave it out. The player's save is then read on top, but not in tutorial
		/// levels. Parents and links are wired only after every object exists, and then icons, bot
		/// numbers and wait padding are set up.
		/// </summary>
		private void LoadState() {
			loading = true;

			//Load initial layout from level in GameStateBlackboard
			if (!GameStateBlackboard.Level.SavedData.Empty()) {
				GameStateBlackboard.Level.SavedData.Each(ReadItem);
				if (!GameStateBlackboard.Level.HasTutorial) CookObjects.All().Each(x => x.IsFixed = true);
			}

			//Load modified layout from save file
			if (!GameStateBlackboard.Level.HasTutorial) LoadStatePlatformSpecific();

			CookObjects.All(x => x.CookDef.DependsOn != null).Each(WireDependsOn);
			CookObjects.All(x => x.IsProgrammable).Each(WireLinkedTo);


			Sounds.Instance.forceQuietPentatonic = true;
			CookObjects.All(x => x.IsProgrammable).Each(x => x.Entity.PopulateIconsForGenericActions()); //Must do this after all objects are loaded
			Sounds.Instance.forceQuietPentatonic = false;
			CookEntity.UpdateBotNumbers(); //Current number for bot must be updated after load for correct CommandCount to appear
			CookEntity.AutoPadWithWaits();
			loading = false;
		}

		private void WireLinkedTo(CookObject cookObject) {
			// A missing Id leaves LinkedTo null, because FirstOrDefault finds nothing.
			if (!cookObject.Entity.LinkInfo.TempLinkedToId.IsNullOrEmpty()) //Needed for test levels where tutorial not loaded
				cookObject.Entity.LinkedTo = CookObjects.Programmables().FirstOrDefault(x => x.Id == cookObject.Entity.LinkInfo.TempLinkedToId); //Set this after all Ids have been read
		}

		private void LoadStatePlatformSpecific() {
			if (CompileFlags.UNITY_SWITCH) LoadStateSwitch();
			else LoadStateStandalone();
		}

		private void LoadStateSwitch() { }

		/// <summary>
		/// SaveOverride text, when set, replaces reading from files. Otherwise the current file is
		/// read, falling back to the legacy file only when the current one does not exist.
		/// </summary>
		private void LoadStateStandalone() {
			if (GameStateBlackboard.SaveOverride != null) {
				GameStateBlackboard.SaveOverride.Split('\n').Each(ReadItem);
			} else {
				var loaded = LoadFromFile(SaveFileDetails.SaveFileName());
				if (!loaded) LoadFromFile(SaveFileDetails.SaveFileNameLegacy());
			}
		}

		private bool LoadFromFile(string fileName) {
			if (File.Exists(fileName)) {
				var saveData = File.ReadAllText(fileName);
				var lines = saveData.Split('\n');
				lines.Each(ReadItem);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Parents the object to the object it depends on when that object stands on the same tile.
		/// The position is reassigned afterwards because setting the parent can move the object.
		/// </summary>
		private void WireDependsOn(CookObject cookObject) {
			var target = CookObjects.OnSameTile(cookObject).FirstOrDefault(x => x.CookDef == cookObject.CookDef.DependsOn);
			if (target != null) {
				var position = cookObject.position;
				cookObject.Parent = target;
				cookObject.position = position;
			}
		}

		/// <summary>
		/// Gives -1 when no bot is being edited.
		/// </summary>
		public int ProgrammableIndex => programmable == null ? -1 : CookObjects.AllProgrammablesOrdered().IndexOf(programmable);

		private void MoveAction() {
			// Moving a dependent object moves the object it depends on instead.
			StartMovingObject(cookObject.CookDef.DependsOn != null ? cookObject.Parent : cookObject);
		}

		private void MoveByInput() {
			var deltaByInput = DeltaByInput();

			// A step is taken only if the target tile is in play space. The keyboard hides the
			// mouse cursor and shows the world cursor.
			if (Math.Abs(deltaByInput.magnitude) > .01f && new TilePosition(View.transform.position + deltaByInput).InPlaySpace()) {
				MoveTo(View.transform.position + deltaByInput);
				mouseCursor.Hide();
				UpdateCursor(true);
				Sounds.Play(RegularSfx.WorldCursorMove);
			}
		}

		/// <summary>
		/// Gives a single unit step on one axis, checked in the order Up, Down, Right, Left.
		/// </summary>
		private Vector3 DeltaByInput() {
			var deltaByInput = Vector3.zero;
			if (input.GetButtonRepeating(RewiredAction.Up)) deltaByInput.z += 1;
			else if (input.GetButtonRepeating(RewiredAction.Down)) deltaByInput.z -= 1;
			else if (input.GetButtonRepeating(RewiredAction.Right)) deltaByInput.x += 1;
			else if (input.GetButtonRepeating(RewiredAction.Left)) deltaByInput.x -= 1;
			return deltaByInput;
		}

		/// <summary>
		/// -1 forces a full load on the next phase start.
		/// </summary>
		private int lastLevelLoaded = -1;
		private int lastSaveLoaded = -1;

		/// <summary>
		/// A new level or save index clears stored edit positions, destroys every object, resets
		/// the blackboard and loads again, then records bot start info and announces the load.
		/// Otherwise the bots are only reset to their start positions.
		/// </summary>
		private void LoadStateIfNeeded() {
			if (lastLevelLoaded != GameStateBlackboard.LevelIndex || lastSaveLoaded != GameStateBlackboard.SaveIndex) {
				LastEditLocations.Clear();
				lastLevelLoaded = GameStateBlackboard.LevelIndex;
				lastSaveLoaded = GameStateBlackboard.SaveIndex;
				CookObjects.DestroyAll();
				Blackboard.ResetBB();

				LoadState();
				PopulateAllBots();
				RecordAllBotsStartInfo();
				Publish(new LevelLoadedEvent());
			} else {
				PopulateAllBots();
				allBots.Each(x => x.ResetToStart());
			}
		}

		/// <summary>
		/// FreeMove is entered before loading, so any leftover editing or moving state is cleared
		/// first.
		/// </summary>
		public void OnPhaseStart() {
			Active = true;
			TransitionTo(LayoutState.FreeMove);
			justActivated = true;
			Blackboard.SelectedCookEntity = cookObject?.Entity;
			LoadStateIfNeeded();
			RedBus.DirectPublish(new PlaybackCyclesEvent(0));
			GameMain.Find<FloorGrid>().Active = true;
		}

		/// <summary>
		/// Finishes any editing, shows all bots again at their start positions and saves. A pending
		/// move is undone if its tile is occupied, and is completed otherwise.
		/// </summary>
		public void OnPhaseEnd() {
			if (programmable != null) EndEditingCode(programmable?.CookObject);

			if (allBots != null) {
				allBots.Each(x => {
					if (x != null) {
						x.CookObject.SetViewActive(true);
						x.ResetToStart();
					}
				});

				SaveState();
				allBots = null;
			}

			if (state == LayoutState.MoveItem) {
				if (IsPlacementConflict()) {
					UndoManager.Instance.PerformUndo(false);
					SaveState();
				} else EndMovingObject(movingTransform);
			}

			HideMenu(false);
			Blackboard.SelectedCookEntity = null;
			Active = false;
		}


		protected override string GetViewMarkerTag() {
			return "LayoutPhase";
		}


		public void AdjustPositionBasedOnProgrammableHack() {
		}
	}
}
