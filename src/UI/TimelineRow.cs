/*
 * Draws one bot's row on the timeline: a TimelineItem child for each instruction slot, a caret at
 * the current command, a loop-start marker, a numbered label with link icons, and a ghost caret
 * that follows the mouse. Each Update refreshes these in a fixed order. Items are rebuilt only
 * when the bot's program version or the longest program length changes, and shorter programs are
 * padded with a shared no-op command so every row has the same number of slots. The ghost caret
 * shows only in the layout states with neither the right button nor Shift held, and a left click
 * over the row publishes a BotTimelineClickEvent with the slot under the mouse.
 */
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Misc;
using CookGame.Scripts.Misc.Extensions;
using GameCore.Commands;
using GameCore.Events;
using GameCore.Extensions;
using GameCore.FSM;
using GameCore.Models;
using GameCore.Phases;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameCore.UI
{
	using Input = UnityEngine.Input;
	public class TimelineRow : GameModel
	{
		/// <summary>
		/// Shared by all rows: the results of the last UI raycast are reused until the mouse moves,
		/// so there is one raycast per mouse position across rows.
		/// </summary>
		private static readonly List<RaycastResult> lastRaycastResults = new List<RaycastResult>();
		/// <summary>
		/// A single shared instance fills every slot past a bot's last command.
		/// </summary>
		private static readonly CookCommand NopCommand = new NopCommand();

		private CookEntity bot;
		private Image caret;
		private RectTransform caretRt;
		private RawImage loopStart;
		private Transform itemsParent;
		private RectTransform itemsParentRt;
		private RectTransform rectTransform;
		private RectTransform rectTransformToRebuild;
		private LayoutPhase layoutPhase;
		private TextMeshProUGUI labelText;
		private TextMeshProUGUI instructionCountText;
		private GameObject labelFlipUpDown;
		private GameObject labelFlipLeftRight;
		private GameObject labelRotL1;
		private GameObject labelRotR1;
		private GameObject labelRotR2;
		/// <summary>
		/// Starting at -1 makes the first RefreshLabel write the number.
		/// </summary>
		private int lastLabelNumber = -1;
		private Image ghostCaret;
		private RectTransform ghostCaretRt;
		/// <summary>
		/// Whether the game state allows the ghost caret; the right button and Shift are tracked
		/// separately in rightClickDown and shiftDown.
		/// </summary>
		private bool shouldShowGhostCaret;

		public TimelineRow(GameObject view) : base(awake: true)
		{
			View = view;
		}

		public RectTransform RectTransform => rectTransform;

		public CookEntity Bot
		{
			get => bot;
			set
			{
				//Reset ghost caret when the bot changes
				if (bot != value && ghostCaret != null) ghostCaret.gameObject.SetActive(false);
				bot = value;
			}
		}

		private static Vector2 lastRaycastPosition;
		private bool rightClickDown;
		private bool shiftDown;

		/// <summary>
		/// Raycasts through the EventSystem found three parents above the view, but only when the
		/// mouse position differs from the cached one. It then returns the first hit on the given
		/// object, or null.
		/// </summary>
		private RaycastResult? MouseRaycast(GameObject gameObject)
		{
			if (lastRaycastPosition.x != Input.mousePosition.x || lastRaycastPosition.y != Input.mousePosition.y)
			{
				lastRaycastPosition = Input.mousePosition;
				var eventSystem = View.transform.parent.parent.parent.GetComponent<EventSystem>();
				var pointerData = new PointerEventData(eventSystem) {position = Input.mousePosition};
				eventSystem.RaycastAll(pointerData, lastRaycastResults);
			}
			
			if (lastRaycastResults.Any(x => x.gameObject == gameObject))
			{
				return lastRaycastResults.First(x => x.gameObject == gameObject);
			}

			return null;
		}

		#region Init
		private RectTransform label;
		/// <summary>
		/// Relies on named children in the row prefab (TimelineCaret, TimelineLoopStart, and Label
		/// with its icon children); if one is missing, Find returns null and the following call
		/// throws.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			var itemTransform = View.transform;
			itemsParent = itemTransform;
			itemsParentRt = itemsParent.GetComponent<RectTransform>();
			caret = itemsParent.Find("TimelineCaret").GetComponent<Image>();
			caretRt = caret.GetComponent<RectTransform>();
			caret.gameObject.SetActive(false);
			// The ghost caret is a copy of the real caret under the same parent. It is tinted with
			// TimelineColor(false, true, true, false), which takes the editing-and-active branch
			// and yields TimelineActiveColor.
			ghostCaret = UnityEngine.Object.Instantiate(caret, caret.transform.parent);
			ghostCaret.gameObject.SetActive(false);
			ghostCaretRt = ghostCaret.GetComponent<RectTransform>();
			ghostCaret.gameObject.name = "TimelineCaretGhost";
			ghostCaret.GetComponent<Image>().color = TimelineColor(false, true, true, false);
			loopStart = itemsParent.Find("TimelineLoopStart").GetComponent<RawImage>();
			loopStart.gameObject.SetActive(false);

			rectTransform = itemTransform.GetComponent<RectTransform>();
			// The layout two parents up is rebuilt whenever an item is added.
			rectTransformToRebuild = itemTransform.parent.parent.GetComponent<RectTransform>();

			layoutPhase = GameMain.Find<LayoutPhase>();
			label = itemTransform.Find("Label").GetComponent<RectTransform>();
			// The label shows while the row does, as OnActiveChanged keeps it.
			label.gameObject.SetActive(active);
			labelText = label.Find("ActualLabel").GetComponent<TextMeshProUGUI>();
			instructionCountText = label.Find("InstructionCount").GetComponent<TextMeshProUGUI>();
			labelFlipUpDown = label.Find("FlipUpDown").gameObject;
			labelFlipLeftRight = label.Find("FlipLeftRight").gameObject;
			labelRotL1 = label.Find("RotateLeft1").gameObject;
			labelRotR1 = label.Find("RotateRight1").gameObject;
			labelRotR2 = label.Find("RotateRight2").gameObject;

			// Starts allowed; OnGameStateChanged turns it off outside LayoutCode and LayoutFree.
			shouldShowGhostCaret = true;
			this.Subscribe<GameStateEvent>(OnGameStateChanged);
		}

		/// <summary>
		/// Acts only when the permission changes: showing is applied a frame later, hiding at once.
		/// </summary>
		private void OnGameStateChanged(GameStateEvent gse)
		{
			var show = gse.State == GameStateEnum.LayoutCode || gse.State == GameStateEnum.LayoutFree;
			if (shouldShowGhostCaret != show)
			{
				shouldShowGhostCaret = show;
				if (show) ExecuteNextFrame.Execute(UpdateShouldShowGhostCaret);
				else UpdateShouldShowGhostCaret();
			}
		}

		protected override void OnActiveChanged()
		{
			base.OnActiveChanged();
			// On activation the label is realigned before it is shown; an inactive row hides it.
			if (active) ForceLabelPosition();
			label.gameObject.SetActive(active);
		}

		/// <summary>
		/// Hidden while the right button or Shift is down, the same inputs TimelineManager uses for
		/// dragging and horizontal wheel scrolling.
		/// </summary>
		private void UpdateShouldShowGhostCaret() => ghostCaret.gameObject.SetActive(shouldShowGhostCaret && !rightClickDown && !shiftDown);

		#endregion Init

		#region Update
		protected override void Update()
		{
			base.Update();

			// The label x is set both first and last, so it stays pinned even after
			// RefreshBotCommands adds items and rebuilds the layout.
			ForceLabelPosition();
			RefreshBotCommands();
			RefreshPosition();
			RefreshLabel();

			// Button edges update ghost visibility at once rather than waiting for a state event.
			if (rightClickDown != input.GetButton(TimelineActions.RMB))
			{
				rightClickDown = input.GetButton(TimelineActions.RMB);
				UpdateShouldShowGhostCaret();
			}

			if (shiftDown != input.GetButton(TimelineActions.Shift))
			{
				shiftDown = input.GetButton(TimelineActions.Shift);
				UpdateShouldShowGhostCaret();
			}

			RefreshGhostCaret();
			ForceLabelPosition();
		}

		private void ForceLabelPosition()
		{
			label.transform.position = label.transform.position.WithX(Settings.TimelineSettings.LabelOffset);
		}

		private void RefreshGhostCaret()
		{
			// Linked bots fall through to the hide below and emit no clicks.
			if (shouldShowGhostCaret
				&& TimelineManager.ClickingInTimelineAllowed
				&& !Bot.IsLinked
				&& !rightClickDown
				&& !shiftDown)
			{
				var raycast = MouseRaycast(View);
				if (raycast != null)
				{
					ghostCaret.gameObject.SetActive(true);

					RectTransformUtility.ScreenPointToLocalPointInRectangle(itemsParentRt, raycast.Value.screenPosition, null, out var position);
					var posX = position.x + itemsParentRt.sizeDelta.x / 2; //determine pos based on rect width center == 0
					// Example: in a 1000 px wide row, a mouse at local x -300 gives posX 200,
					// which is slot 4 with 50 px items. The caret is drawn no further right than
					// just past the last command, but the click event carries the unclamped slot.
					var instructionIndex = Mathf.FloorToInt(posX / Settings.TimelineItemSize.x);
					var clampedInstructionIndex = Mathf.Min(Bot.CommandCount, instructionIndex);

					var anchorY = caretRt.anchoredPosition.y;
					ghostCaretRt.anchoredPosition = new Vector2(Settings.TimelineMouseXOffset + clampedInstructionIndex * Settings.TimelineItemSize.x, anchorY);

					if (input.GetButtonDown(TimelineActions.LMB)) this.Publish(new BotTimelineClickEvent(Bot.CookObject, instructionIndex));

					// Returning skips the hide below; every other path ends with the ghost caret
					// hidden.
					return;
				}
			}

			ghostCaret.gameObject.SetActive(false);
		}

		/// <summary>
		/// A linked bot shows its leader's 1-based position, so linked bots share a number: a
		/// leader at index 2 shows 3, and a leader missing from the list shows 0.
		/// </summary>
		private void RefreshLabel()
		{
			var programmables = Core.CookObjects.OrderedProgrammables();
			var leader = Bot.LinkedTo ?? Bot;
			var labelNumber = (System.Array.IndexOf(programmables, leader)) + 1;
			if (lastLabelNumber != labelNumber)
			{
				lastLabelNumber = labelNumber;
				labelText.text = labelNumber.ToString();
			}
			// The count follows the bot's commands, which change while the label number stays.
			instructionCountText.text = $"[{Bot.CommandCount}]";

			// Icons appear only for linked bots; Down turns on both right-rotation icons, while
			// Right turns on only the first.
			labelFlipUpDown.SetActive(Bot.LinkedTo != null && Bot.LinkInfo.FlipUpDown);
			labelFlipLeftRight.SetActive(Bot.LinkedTo != null && Bot.LinkInfo.FlipLeftRight);
			labelRotL1.SetActive(Bot.LinkedTo != null && Bot.LinkInfo.Rotation == BotDirection.Left);
			labelRotR1.SetActive(Bot.LinkedTo != null && (Bot.LinkInfo.Rotation == BotDirection.Right || Bot.LinkInfo.Rotation == BotDirection.Down));
			labelRotR2.SetActive(Bot.LinkedTo != null && Bot.LinkInfo.Rotation == BotDirection.Down);
		}

		/// <summary>
		/// Priority: editing plus active gives the active color; failing that, active or playback
		/// gives the default color; otherwise the inactive color. generated picks each tier's
		/// variant.
		/// </summary>
		public static Color TimelineColor(bool duringPlayback, bool editingCode, bool active, bool generated)
		{
			var settings = Settings.Instance;
			if (editingCode && active) return generated ? settings.TimelineActiveColorGenerated : settings.TimelineActiveColor;
			if (active || duringPlayback) return generated ? settings.TimelineDefaultColorGenerated : settings.TimelineDefaultColor;
			return generated ? settings.TimelineInactiveColorGenerated : settings.TimelineInactiveColor;
		}

		private void RefreshPosition()
		{
			var isSelected = Bot == Blackboard.SelectedCookEntity;
			var hasSelection = Blackboard.SelectedCookEntity != null;
			// When another bot is selected, this caret sits at slot 0; with no selection, or with
			// this bot selected, it follows IndexFor of the shared command index. Example: a
			// margin of 10, 50 px items and slot 3 put the caret at x 160.
			var index = hasSelection && !isSelected ? 0 : Bot.IndexFor(Blackboard.BBCmdIndex);
			if (lastIndexFor != index)
			{
				lastIndexFor = index;
				caret.rectTransform.anchoredPosition = new Vector3(Settings.TimelineItemMargin.x + Settings.TimelineItemSize.x * index, 0, 0);
			}

			var duringPlayback = GameStateMachine.Instance.IsDuringPlayBack;
			var editingCode = layoutPhase.IsEditingCode;

			var color = TimelineColor(duringPlayback, editingCode, isSelected, false);
			//Make the caret, which is yellow, not really change when selected
			caret.color = Color.Lerp(color, Color.white, 0.95f);
			caret.gameObject.SetActive(!input.GetButton(TimelineActions.RMB));

			// The loop marker sits 40% of its own width left of its slot's edge and shows only
			// when LoopStart is above 0; both are updated only when LoopStart changes.
			loopStart.color = color;
			if (lastLoopStart != Bot.LoopStart)
			{
				lastLoopStart = Bot.LoopStart;
				loopStart.rectTransform.anchoredPosition = new Vector3(Settings.TimelineItemMargin.x + Settings.TimelineItemSize.x * Bot.LoopStart - loopStart.rectTransform.sizeDelta.x * 0.4f,
					0, 0);
				loopStart.gameObject.SetActive(Bot.LoopStart > 0);
			}
		}

		/// <summary>
		/// Both start at -1 so the first RefreshPosition places the caret and the marker.
		/// </summary>
		private int lastLoopStart = -1;
		private float lastIndexFor = -1;

		private void RefreshBotCommands()
		{
			// Version gating: items are rebuilt only after this bot's program or the longest
			// program's length changes.
			var maxBotLength = Core.CookObjects.Programmables().Max(x => x.CommandCount);
			if (lastBotVersion == Bot.Version && lastMaxBotLength == maxBotLength) return;

			lastBotVersion = Bot.Version;
			lastMaxBotLength = maxBotLength;

			// This code only adds items. With this bot at 3 commands and the longest program at 6,
			// slots 0-2 show commands and 3-5 show the no-op, while slots beyond 6 left from an
			// earlier longer program are deactivated.
			for (int index = Children.Count; index < maxBotLength; index++)
			{
				AddChildTimelineItem();
			}

			for (int index = 0; index < Children.Count; index++)
			{
				var timelineItem = (TimelineItem)Children[index];
				if (index < Bot.CommandCount) timelineItem.Command = Bot.CommandAt(index);
				else timelineItem.Command = NopCommand;

				timelineItem.Active = index < maxBotLength;
			}
		}

		/// <summary>
		/// Starting at -1 makes the first call rebuild.
		/// </summary>
		private int lastBotVersion = -1;
		private int lastMaxBotLength = -1;

		/// <summary>
		/// After each new item the label is moved to the last sibling, and layout is rebuilt
		/// immediately so item and label positions are valid in this frame.
		/// </summary>
		private void AddChildTimelineItem()
		{
			var timelineItemView = UnityEngine.Object.Instantiate(Settings.TimelineItemPrefab, itemsParent);
			var timelineItem = new TimelineItem(timelineItemView);
			Add(timelineItem);
			timelineItem.SafeInit();
			label.SetAsLastSibling();
			ForceLabelPosition();
			LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransformToRebuild);
			Canvas.ForceUpdateCanvases();
		}
		#endregion Update
	}
}
