/*
 * Runs the program timeline at the bottom of the screen. Each Update fetches the ordered
 * programmable bots, creates a TimelineRow for each new bot, hands each row its bot by position
 * and deactivates surplus rows instead of destroying them. It then handles scrolling from several
 * sources: right-button dragging and the mouse wheel while the pointer is in the timeline band, a
 * snap that brings the selected bot's row into view after clicks outside the band, and horizontal
 * auto-scrolling that follows the command index during playback or code editing. Layout events
 * only set a flag, which Update consumes by calling ForceUpdateScroll.
 */
using System;
using System.Linq;
using CookGame.Scripts.Misc;
using CookGame.Scripts.Misc.Extensions;
using DG.Tweening;
using GameCore.Commands;
using GameCore.Events;
using GameCore.Extensions;
using GameCore.FSM;
using GameCore.Models;
using GameCore.Phases;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 618
namespace GameCore.UI
{
	using Input = UnityEngine.Input;
	public class TimelineManager : GameModel
	{
		/// <summary>
		/// Height in pixels of the visible band, capped at TimelineHeightMaxRows rows: with 7
		/// programmables it is Min(5, 7) * 50 = 250, and with 2 it is 100. IsMouseOverThis uses it
		/// to decide whether the pointer is over the timeline.
		/// </summary>
		public static int TimelineHeightPx => Mathf.Min(TimelineHeightMaxRows, Core.CookObjects.AllProgrammables().Length) * TimelineHeightPerRow;
		public static int TimelineHeightPerRow = 50;
		public static int TimelineHeightMaxRows = 5;

		/// <summary>
		/// Last command index AutoScrollSideways acted on; while the index is unchanged that method
		/// returns early, so the scroll position is set only when the index moves.
		/// </summary>
		private float previousCmdIndex = -100;
		/// <summary>
		/// Ordered programmables captured in the latest Update; ScrollVerticallyWithWheel reads its
		/// length.
		/// </summary>
		private CookEntity[] bots;
		private ScrollRect scrollRect;
		private RectTransform timelineHolder;
		/// <summary>
		/// Read by every TimelineRow in RefreshGhostCaret: while false, that method hides the hover
		/// caret and publishes no clicks.
		/// </summary>
		public static bool ClickingInTimelineAllowed;

		public TimelineManager() : base(awake: true) { }

		////ShowView
		public override void ShowView(bool show = true)
		{
			if (View == null) return;
			// Visibility is recorded before base.ShowView, so only a hidden-to-shown transition
			// zeroes the alpha and schedules a rebuild for the next frame. ForceUpdateScroll
			// restores full alpha one frame after that, so the timeline appears once its layout
			// has been rebuilt.
			var before = View.activeInHierarchy;
			base.ShowView(show);
			if (show && !before)
			{
				canvasGroup.alpha = 0;
				NextFrame(ForceUpdateScroll);
			}
		}

		/// <summary>
		/// Requires View to hold a TimelineScrollRect child containing a TimelineHolder, plus a
		/// CanvasGroup on the root; a missing object makes Find return null and these lines throw.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			scrollRect = View.transform.Find("TimelineScrollRect").GetComponent<ScrollRect>();
			timelineHolder = scrollRect.transform.Find("TimelineHolder").GetComponent<RectTransform>();
			timelineHolder.anchoredPosition = timelineHolder.anchoredPosition.WithY(0);
			canvasGroup = View.transform.GetComponent<CanvasGroup>();
			// Both events only raise updateScroll, so Update runs a single rebuild however many of
			// them arrive in a frame.
			this.Subscribe<LevelLoadedEvent>(() => updateScroll = true);
			this.Subscribe<ObjectAddedOrRemovedEvent>(() => updateScroll = true);
			ForceUpdateScroll();
			// ForceUpdateScroll sets the vertical normalized position to 1, which can move the
			// holder, so its y is zeroed again afterwards.
			timelineHolder.anchoredPosition = timelineHolder.anchoredPosition.WithY(0);
		}

		//// Update
		private bool updateScroll;
		/// <summary>
		/// Smoothed pointer coordinates during a drag; each frame they move part of the way toward
		/// the real mouse position.
		/// </summary>
		private float yAcc;
		private float xAcc;
		protected override void Update()
		{
			base.Update();

			// Rebuilt every frame, so rows follow additions, removals and reordering of
			// programmables.
			bots = (Core.CookObjects.OrderedProgrammables()).ToArray();
			// This loop only adds rows, starting from the current child count; when the list
			// shrinks, the extra rows stay and the next loop deactivates them.
			for (int index = Children.Count; index < bots.Length; index++)
			{
				AddChildRow(bots[index]);
				// For the very first row, the holder is pushed down by the full band height (5 *
				// 50 = 250 px) and another rebuild is queued for the next frame.
				if (index == 0)
				{
					NextFrame(ForceUpdateScroll);
					timelineHolder.anchoredPosition = timelineHolder.anchoredPosition.WithY(-TimelineHeightPerRow * TimelineHeightMaxRows);
				}
			}

			for (int index = 0; index < Children.Count; index++)
			{
				var timelineRow = (TimelineRow)Children[index];
				// Rows are matched to bots by position, so a reordered list reassigns bots to rows
				// rather than moving row objects.
				if (index < bots.Length) timelineRow.Bot = bots[index];
				timelineRow.Active = index < bots.Length;
			}

			if (updateScroll)
			{
				updateScroll = false;
				ForceUpdateScroll();
			}

			// Releasing the right button ends a drag. This check runs before the press check, so a
			// press in the same frame starts a new drag.
			if (dragging && !input.GetButton(TimelineActions.RMB))
			{
				dragging = false;
			}

			// The drag math treats the visible area as TimelineHeightMaxRows rows high and 1920 px
			// wide, whatever the number of rows.
			var contentHeight = TimelineHeightMaxRows * TimelineHeightPerRow;
			var holderHeight = timelineHolder.sizeDelta.y;
			var viewPortWidth = 1920;

			var holderWidth = timelineHolder.sizeDelta.x;
			// A right press over the band records the mouse and scroll positions as drag origins;
			// later frames scroll relative to these origins, not step by step.
			if (MouseOverView() && input.GetButtonDown(TimelineActions.RMB))
			{
				dragging = true;
				dragYStart = Input.mousePosition.y;
				yAcc = Input.mousePosition.y;
				scrollYStart = scrollRect.verticalNormalizedPosition;

				dragXStart = Input.mousePosition.x;
				xAcc = Input.mousePosition.x;
				scrollXStart = scrollRect.horizontalNormalizedPosition;
			}

			// With Shift held the wheel scrolls horizontally; otherwise it scrolls rows.
			var scroll = input.GetAxis(TimelineActions.MouseWheel);
			if (MouseOverView() && scroll != 0)
			{
				if (input.GetButton(TimelineActions.Shift))
					ScrollHorizontallyWithWheel(scroll);
				else
					ScrollVerticallyWithWheel(scroll);
			}


			if (dragging)
			{
				// With a factor of 10 at 60 fps, each frame closes about 17% of the remaining gap,
				// so the content trails the cursor.
				yAcc = Mathf.Lerp(yAcc, Input.mousePosition.y, Time.deltaTime * Settings.TimelineSettings.DragLerpFactor);
				xAcc = Mathf.Lerp(xAcc, Input.mousePosition.x, Time.deltaTime * Settings.TimelineSettings.DragLerpFactor);
				

				var yDelta = yAcc - dragYStart;
				// The pixel delta is turned into a normalized delta over the scrollable overflow.
				// With a holder of 450 and a content of 250, 100 px moves 0.5. A holder no taller
				// than the content has no overflow, so nothing scrolls.
				var vScale = yDelta / (holderHeight - contentHeight);
				if (holderHeight > contentHeight)
					scrollRect.verticalNormalizedPosition = Mathf.Clamp(scrollYStart - vScale, 0, 1);

				var xDelta = xAcc - dragXStart;
				// Horizontal counterpart of the vertical mapping, using the fixed viewport width:
				// a holder 2400 px wide overflows by 480, so a 240 px drag moves 0.5. Subtracting
				// from the start position makes the content follow the drag direction.
				var hScale = xDelta / (holderWidth - viewPortWidth);
				if (holderWidth > viewPortWidth)
					scrollRect.horizontalNormalizedPosition = Mathf.Clamp(scrollXStart - hScale, 0, 1);
			}

			// A left click or a Select press outside the band snaps the selected bot's row into
			// view.
			if (!MouseOverView() && (input.GetButtonDown(TimelineActions.LMB) || input.GetButtonDown(RewiredAction.Select)))
			{
				EnsureBotVisible();
			}

			// Auto-scrolling runs only during playback or code editing; at other times the
			// horizontal position is left to the user.
			if (GameStateMachine.Instance.IsDuringPlayBack || GameMain.Find<LayoutPhase>().IsEditingCode)
			{
				AutoScrollSideways();
			}
		}

		private void AutoScrollSideways()
		{
			// While the command index stays the same nothing is recomputed, so wheel or drag
			// changes hold until the index moves.
			if (previousCmdIndex == Blackboard.BBCmdIndex) return;
			if (Core.CookObjects.AllProgrammables().Empty()) return;
			previousCmdIndex = Blackboard.BBCmdIndex;

			// Scrolling is measured against the longest program, and widestBot is the first
			// programmable with that length.
			var totalInstructions = Core.CookObjects.Programmables().Max(x => x.CommandCount);
			var widestBot = Core.CookObjects.AllProgrammables().First(x => x.CommandCount == totalInstructions);

			// Example: a 1920 reference width with 60 px items shows 32 instructions; with 40
			// commands the offset needed is 40 - 32 + 1 = 9, so scrolling applies.
			var maxInstructionsVisible = Settings.TimelineReferenceScreenWidth / Settings.TimelineItemSize.x;
			var scrollOffsetNeeded = totalInstructions - maxInstructionsVisible + 1;
			var offsetForBotCommand = widestBot.IndexFor(Blackboard.BBCmdIndex);
			// The widest bot's slot for the current index is mapped into the span between the
			// cutoffs: with 40 commands, a cutoff of 5 and slot 20, (20 - 5) / (40 - 10) = 0.5,
			// which the configured easing then reshapes. When everything fits, the position is 0.
			var rawNormalized = scrollOffsetNeeded > 0 ? (offsetForBotCommand - Settings.TimelineScrollCutoff) / (totalInstructions - Settings.TimelineScrollCutoff * 2f) : 0;
			var normalized = EasingFunction.GetEasingFunction(Settings.TimelineScrollEasing)(0, 1, rawNormalized);
			scrollRect.horizontalNormalizedPosition = normalized;
		}

		protected override bool IsTooltipRightAnchored => false;

		private void AddChildRow(CookEntity bot)
		{
			var timelineRowView = UnityEngine.Object.Instantiate(Settings.TimelineRowPrefab, timelineHolder.transform);
			AddTimelineRow(bot, timelineRowView);
			ForceUpdateScroll();
		}

		/// <summary>
		/// Bot is set before SafeInit runs the row's Init.
		/// </summary>
		private void AddTimelineRow(CookEntity bot, GameObject view)
		{
			var timelineRow = new TimelineRow(view) {Bot = bot};
			Add(timelineRow);
			timelineRow.SafeInit();
		}

		/// <summary>
		/// Forces the canvas and layout rebuilds so sizes are current in this frame, then sets the
		/// vertical position to 1, the top, and restores the canvas group's alpha a frame later.
		/// </summary>
		private void ForceUpdateScroll()
		{
			Canvas.ForceUpdateCanvases();
			if (scrollRect.viewport != null) LayoutRebuilder.ForceRebuildLayoutImmediate(scrollRect.viewport);
			if (scrollRect.content != null) LayoutRebuilder.ForceRebuildLayoutImmediate(scrollRect.content);
			scrollRect.verticalNormalizedPosition = 1;
			ExecuteNextFrame.Execute(() => canvasGroup.alpha = 1);
		}

		/// <summary>
		/// Takes the target's offset from the holder in the scroll rect's space and widens it into
		/// a band using the configured top and bottom offsets; if the holder's y already lies in
		/// that band, nothing happens. Otherwise it tweens y to the nearest band edge. DOKill first
		/// stops any running tween on the holder so two snaps don't compete.
		/// </summary>
		private void SnapTo(RectTransform target)
		{
			var settings = Settings.TimelineAutoSnapSettings;

			Canvas.ForceUpdateCanvases();

			var actualConent = (Vector2) scrollRect.transform.InverseTransformPoint(timelineHolder.position) -
			                   (Vector2) scrollRect.transform.InverseTransformPoint(target.position);
			var topOffset = actualConent + new Vector2(settings.XOffset, settings.TopYOffset);
			var bottomOffset = actualConent + new Vector2(settings.XOffset, settings.BottomYOffset);

			if (timelineHolder.anchoredPosition.y >= bottomOffset.y && timelineHolder.anchoredPosition.y <= topOffset.y) return;

			timelineHolder.DOKill();
			timelineHolder.DOAnchorPosY(Mathf.Clamp(timelineHolder.anchoredPosition.y, bottomOffset.y, topOffset.y), settings.Duration).SetEase(settings.Ease);
		}

		/// <summary>
		/// Uses the same ordering that Update uses to assign rows, so the index picks that bot's
		/// row; an entity missing from the list gives -1 and no snap.
		/// </summary>
		private void EnsureBotVisible()
		{
			var selectedIdx = Core.CookObjects.OrderedProgrammables().IndexOf(Blackboard.SelectedCookEntity);
			if (selectedIdx >= 0) SnapTo(((TimelineRow)Children[selectedIdx]).RectTransform);
		}


		/// <summary>
		/// Number of rows the wheel treats as visible; it has the same value as
		/// TimelineHeightMaxRows.
		/// </summary>
		private const int visibleProgramLines = 5;

		/// <summary>
		/// One wheel notch moves one instruction's share of the overflow: with 30 commands and 20
		/// visible, that is 1 / 10 = 0.1 per notch. When everything fits, nothing happens.
		/// </summary>
		private void ScrollHorizontallyWithWheel(float mouseWheelNotches)
		{
			var totalInstructions = Core.CookObjects.Programmables().Max(x => x.CommandCount);

			var maxInstructionsVisible = Settings.TimelineReferenceScreenWidth / Settings.TimelineItemSize.x;

			if (maxInstructionsVisible < totalInstructions)
			{
				float totalScrollSpace = (totalInstructions - maxInstructionsVisible);
				float singleScrollNotch = 1 / totalScrollSpace;

				scrollRect.horizontalNormalizedPosition = Mathf.Clamp(scrollRect.horizontalNormalizedPosition + mouseWheelNotches * singleScrollNotch, 0, 1);
			}
		}

		/// <summary>
		/// Each notch moves half a row's share: with 8 bots and 5 visible, the space is (8 - 5) * 2
		/// = 6, so one notch moves 1/6.
		/// </summary>
		private void ScrollVerticallyWithWheel(float mouseWheelNotches)
		{
			if (bots.Length > visibleProgramLines)
			{
				var totalScrollSpace = (bots.Length - visibleProgramLines) * 2f;
				var singleScrollNotch = 1 / totalScrollSpace;

				scrollRect.verticalNormalizedPosition = Mathf.Clamp(scrollRect.verticalNormalizedPosition + mouseWheelNotches * singleScrollNotch, 0, 1);
			}
		}

		protected override void Destroy()
		{
			base.Destroy();
			// Row views were instantiated under the holder by AddChildRow, so they are destroyed
			// here after the base teardown.
			foreach (Transform transform in timelineHolder.transform)
			{
				UnityEngine.Object.Destroy(transform.gameObject);
			}
		}

		/// <summary>
		/// Compares the pointer's fraction of screen height, measured from the bottom, with the
		/// band height divided by 1080: with a 150 px band, the pointer counts as over the timeline
		/// below about 13.9% of screen height. Being static, it can be queried without an instance.
		/// </summary>
		public static bool IsMouseOverThis => Input.mousePosition.y / Screen.height < TimelineHeightPx / 1080f;

		public override bool MouseOverView()
		{
			return IsMouseOverThis;
		}

		protected override string GetViewMarkerTag()
		{
			return "TimelineCanvas";
		}

		#region Scroll vars

		/// <summary>
		/// True from a right-button press over the band until that button is released.
		/// </summary>
		private bool dragging;
		private float dragYStart;
		private float dragXStart;
		/// <summary>
		/// Normalized scroll positions captured when a drag starts; drag offsets are subtracted
		/// from them.
		/// </summary>
		private float scrollYStart;
		private float scrollXStart;
		/// <summary>
		/// Set in Init; its alpha hides the timeline while layouts rebuild.
		/// </summary>
		private CanvasGroup canvasGroup;


		#endregion Scroll
	}

}
