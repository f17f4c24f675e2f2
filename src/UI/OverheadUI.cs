/*
 * Shows one on-screen prompt panel and computes where it sits. Callers pass a PosDef, a message
 * and UIType names to At or AtWithAnchor. The panel resolves the PosDef to an anchored position,
 * turns on only the children whose names match the requested types for the current input method,
 * and moves its five arrow models under the chosen element. Update fades the panel in while a
 * PosDef is set and out after Clear nulls it, and a self-rescheduling timer blinks descendants
 * named with a Blink suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DefaultNamespace;
using GameCore.Events;
using GameCore.Extensions;
using GameCore.Models;
using GameCore.Models.Audio;
using UnityEngine;
using UnityEngine.UI;
using CookGame.Scripts._MonoBehaviours;
using CookGame.Scripts.Misc;

namespace GameCore.UI
{
	public class OverheadUI : GameModel
	{
		/// <summary>
		/// Assigned in Init, so it refers to the most recently initialized panel.
		/// </summary>
		public static OverheadUI Instance;

		private RectTransform rectTransform;
		private TMPro.TextMeshProUGUI text;

		public HorizontalOrVerticalArrow HorizontalArrow;
		public HorizontalOrVerticalArrow VerticalArrow;
		public HorizontalOrVerticalArrow VerticalArrow2;
		public HorizontalOrVerticalArrow HorizontalLine;
		public HorizontalOrVerticalArrow VerticalLine;

		private CanvasGroup canvasGroup;
		private Tweener fadeTween;
		private PosDef posDef;

		private Image[] allImages;
		private Text[] allTexts;
		private RawImage[] allRawImages;
		/// <summary>
		/// Set by a non-instant ResetColor and consumed by the fade-out completion in Update, after
		/// the panel has been deactivated.
		/// </summary>
		private bool markedForColorReset;
		private bool lastInputWasController;
		/// <summary>
		/// uiNames and message are kept so EnableRelevantUI can rebuild the same prompt when the
		/// input method changes.
		/// </summary>
		private UIType[] uiNames;
		private string message;
		private List<RectTransform> toBlink = new List<RectTransform>();

		/// <summary>
		/// Reference canvas size; only its height (1080) is used to scale screen pixels into canvas
		/// units.
		/// </summary>
		public static Vector2 CanvasUISize = new Vector2(1920, 1080);
		/// <summary>
		/// The arrows are added to Children, so they presumably share this model's lifecycle.
		/// </summary>
		public OverheadUI() : base(true,Array.Empty<GameModel>())
		{
			HorizontalArrow = new HorizontalOrVerticalArrow(true, false, "");
			Children.Add(HorizontalArrow);
			VerticalArrow = new HorizontalOrVerticalArrow(false, false, "");
			Children.Add(VerticalArrow);
			VerticalArrow2 = new HorizontalOrVerticalArrow(false, false, "2");
			Children.Add(VerticalArrow2);			
			HorizontalLine = new HorizontalOrVerticalArrow(true, true, "");
			Children.Add(HorizontalLine);
			VerticalLine = new HorizontalOrVerticalArrow(false, true, "");
			Children.Add(VerticalLine);
		}

		/// <summary>
		/// Rebuilds only on a real change between controller and keyboard.
		/// </summary>
		void InputMethodChanged(InputMethodChangedEvent imc)
		{
			if (lastInputWasController != imc.WasController)
			{
				lastInputWasController = imc.WasController;
				EnableRelevantUI();
			}
		}

		protected override void Init()
			{
			base.Init();
			Instance = this;

			// The panel starts hidden; Update activates it once a PosDef is set.
			View.SetActive(false);
			rectTransform = View.GetComponent<RectTransform>();
			canvasGroup = View.GetComponent<CanvasGroup>();

			// The lookup includes inactive objects and takes the first TextMeshPro descendant
			// named "Text".
			text = rectTransform.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true).FirstOrDefault(x => x.name == "Text");
			allImages = View.GetComponentsInChildren<Image>(true);
			allRawImages = View.GetComponentsInChildren<RawImage>(true);
			allTexts = View.GetComponentsInChildren<Text>(true);
			DisableAllChildren();

			// Starts the endless blink cycle once: BlinkOn and BlinkOff each schedule the other.
			BlinkOn();
			ResetColor(true);
			
			Subscribe<InputMethodChangedEvent>(InputMethodChanged);
		}

		public void TutorialColor()
		{
			SetColors(Settings.UiTutorialBorderColor, Settings.UiTutorialTextColor);
		}

		public void ResetColor(bool instant = false)
		{			
			if (instant)
				SetColors(Settings.UiDefaultBorderColor, Settings.UiDefaultTextColor);
			else
				markedForColorReset = true;
		}

		private void SetColors(Color borderColor, Color textColor)
		{
			// Each element's own current alpha is passed to WithAlpha, so fades and hidden parts
			// keep their transparency while the color changes.
			allImages.Each(x => x.color = borderColor.WithAlpha(x.color.a));
			allRawImages.Each(x => x.color = borderColor.WithAlpha(x.color.a));
			allTexts.Each(x => x.color = textColor.WithAlpha(x.color.a));
		}

		public void At(PosDef posDef, string message, params UIType[] uiNames)
		{
			AtWithAnchor(posDef, message, null, uiNames);
		}

		public void AtWithAnchor(PosDef posDef, string message, UIType? anchor, params UIType[] uiNames)
		{
			this.posDef = posDef;
			this.uiNames = uiNames;
			this.message = message;
			// The position is resolved relative to the panel's parent RectTransform.
			rectTransform.anchoredPosition = posDef.Resolve(rectTransform.parent.GetComponent<RectTransform>());			
			// In the editor, Update rewrites anchoredPosition from this setting every frame, so it
			// must follow every position change.
			Settings.OverheadUiTempPos = rectTransform.anchoredPosition;

			EnableRelevantUI();
			if(anchor != null)
				AdjustWithAnchor(anchor.Value);
		}

		/// <summary>
		/// Returns a horizontal shift that moves the panel relative to the named child, or zero if
		/// no child has that name.
		/// </summary>
		Vector2 DeltaForAnchor(UIType? anchor)
		{
			var anchorRectTransform = rectTransform.GetComponentsInChildren<RectTransform>(true)
				.FirstOrDefault(x => x.name == anchor?.ToString());
			if (anchorRectTransform == null)
				return Vector2.zero;
			// The layout is rebuilt while the object is temporarily active, so the widths read
			// below are current, and the earlier active state is then restored.
			var prevState = rectTransform.gameObject.activeSelf;
			rectTransform.gameObject.SetActive(true);
			LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
			if (!prevState)
				rectTransform.gameObject.SetActive(false);
			// Example: panel width 400 and anchor at x 250 give 200 − 250 = −50; because that is
			// negative, half of a 40-wide anchor is added, giving −30.
			var delta = (rectTransform.rect.width / 2) - anchorRectTransform.anchoredPosition.x;
			if (delta < 0)
				delta += anchorRectTransform.rect.width / 2;
			return new Vector2(delta, 0);
		}

		void EnableRelevantUI()
		{
			// Nothing is shown before the first At call.
			if (uiNames == null)
				return;

			// A running fade is completed now; it would otherwise finish later and undo the new
			// visibility.
			ResetFadeTween();
			DisableAllChildren();
			text.text = message;
			text.gameObject.SetActive(!message.IsNullOrEmpty());
			// Matches direct children only; the query is lazy and re-runs on each enumeration.
			var toEnable =
				rectTransform.Children()
					.Where(x => uiNames.Any(y => ShouldShow(y, x.name)));
			if (toEnable.Any())
			{
				toEnable.Each(x => x.gameObject.SetActive(true));
				// The blink list is replaced only when at least one child matched.
				toBlink.Clear();
				toBlink.AddRange(toEnable
					.SelectMany(x => x.GetComponentsInChildren<RectTransform>(true))
					.Where(x => x.name.EndsWith("Blink"))
				);
			}
			else
				Debug.LogError("To enable not found");
			ReParentArrows(toEnable);
		}

		private string PrefixByInput => lastInputWasController ? "C_" : "K_";

		/// <summary>
		/// The controller prefix depends on the build target; for keyboard it is empty, so it falls
		/// back to the plain name.
		/// </summary>
		private string PlatformPrefixByInput => lastInputWasController
			? CompileFlags.UNITY_SWITCH ? "S_" : "W_"
			: "";

		/// <summary>
		/// Example: for a type named Jump on a controller in a non-Switch build, children named
		/// "Jump", "C_Jump" or "W_Jump" match.
		/// </summary>
		private bool ShouldShow(UIType uiType, string name)
		{
			return uiType.ToString() == name
			       || $"{PrefixByInput}{uiType.ToString()}" == name
			       || $"{PlatformPrefixByInput}{uiType.ToString()}" == name;
		}

		private void ReParentArrows(IEnumerable<Transform> toEnable)
		{
			// Arrows attach to the first enabled LeftDot or RightDot child, otherwise to the
			// message text.
			var arrowTarget = toEnable.FirstOrDefault(x =>
				x.name == UIType.LeftDot.ToString() || x.name == UIType.RightDot.ToString()) ?? text.rectTransform;
			VerticalArrow.ReParentView(arrowTarget.transform);
			VerticalArrow2.ReParentView(arrowTarget.transform);
			VerticalLine.ReParentView(arrowTarget.transform);
			HorizontalArrow.ReParentView(arrowTarget.transform);
			HorizontalLine.ReParentView(arrowTarget.transform);
		}

		private void DisableAllChildren()
		{
			rectTransform.Children().Each(x => x.gameObject.SetActive(false));
		}

		/// <summary>
		/// Nulling posDef makes Update fade the panel out, and it also stops BlinkOn from reshowing
		/// blink parts.
		/// </summary>
		public void Clear()
		{
			posDef = null;
			toBlink.Clear();
			ResetFadeTween();

			HorizontalArrow.Active = false;
			HorizontalLine.Active = false;
			VerticalArrow.Active = false;
			VerticalArrow2.Active = false;
			VerticalLine.Active = false;
			
			Sounds.Play(RegularSfx.TutorialPromptDismiss);
		}

		private void ResetFadeTween()
		{
			// Killing with completion runs the OnComplete callback, so a pending fade-out still
			// hides the panel and applies a deferred color reset.
			fadeTween?.Kill(true);
			fadeTween = null;
		}

		private void BlinkOn()
		{
			// Blink parts are shown only while a prompt is up, but the timer keeps running either
			// way.
			if(posDef != null)
				toBlink.Each(x => x.gameObject.SetActive(true));
			InvokeLater.Invoke(BlinkOff, Settings.PromptBlinkDurationOn);
		}

		private void BlinkOff()
		{
			toBlink.Each(x => x.gameObject.SetActive(false));
			InvokeLater.Invoke(BlinkOn, Settings.PromptBlinkDurationOff);
		}

		protected override string GetViewMarkerTag()
		{
			return "OverheadUI";
		}

		protected override void Update()
		{
			base.Update();
			if(CameraHolder.Camera == null)
				return;

			// Starts a fade only when visibility disagrees with posDef and no fade is running.
			// During a fade-out the object stays active, and the non-null tween stops a restart
			// every frame.
			if (rectTransform.gameObject.activeSelf != (posDef != null) && fadeTween == null)
			{
				if (posDef != null)
				{
					rectTransform.gameObject.SetActive(true);
					// Fade-in starts from transparent; fade-out starts from opaque.
					canvasGroup.alpha = 0;
				}
				else
					canvasGroup.alpha = 1;

				fadeTween = canvasGroup.DOFade(posDef != null ? 1 : 0,
					posDef != null ? Settings.OverheadUiFadeInDuration : Settings.OverheadUiFadeOutDuration);
				if (posDef != null)
				{
					rectTransform.gameObject.SetActive(true);
					fadeTween.OnComplete(() => fadeTween = null);
				}
				else
					fadeTween.OnComplete(() =>
					{
						// The panel is deactivated only after it has fully faded out.
						rectTransform.gameObject.SetActive(false);
						if (markedForColorReset)
						{
							markedForColorReset = false;
							ResetColor(true);
						}
						fadeTween = null;
					});
			}

			if (CompileFlags.UNITY_EDITOR)
				rectTransform.anchoredPosition = Settings.OverheadUiTempPos;
		}

		private void AdjustWithAnchor(UIType tempAnchor)
		{
			rectTransform.anchoredPosition += DeltaForAnchor(tempAnchor);
			Settings.OverheadUiTempPos = rectTransform.anchoredPosition;
		}
	}

	/// <summary>
	/// Keeps one axis of the wrapped position and zeroes the other.
	/// </summary>
	public class PosDefWrapper : PosDef
	{
		readonly PosDef wrapped;
		readonly bool xAxis;

		public PosDefWrapper(PosDef wrapped, bool xAxis)
		{
			this.wrapped = wrapped;
			this.xAxis = xAxis;
		}

		public override Vector2 Resolve(RectTransform center)
		{
			var v = wrapped.Resolve(center);
			return xAxis ? new Vector2(v.x, 0) : new Vector2(0, v.y);
		}
	}

	/// <summary>
	/// Describes a prompt position as fields that Resolve combines into an offset from a reference
	/// RectTransform, in 1080-high canvas units.
	/// </summary>
	public class PosDef
	{
		public string ViewMarkerName { get; set; }
		public int? XFromCenter { get; set; } = null;
		public int? YFromCenter { get; set; } = null;
		public int? XFromSide { get; set; } = null;
		public int? YFromSide { get; set; } = null;
		public float? WorldZ { get; set; } = null;
		public float? WorldX { get; set; } = null;

		public int DeltaX { get; set; } = 0;
		public int DeltaY { get; set; } = 0;

		/// <summary>
		/// DX and DY return this so offsets can be chained.
		/// </summary>
		public PosDef DX(int deltaX)
		{
			DeltaX = deltaX;
			return this;
		}

		public PosDef DY(int deltaY)
		{
			DeltaY = deltaY;
			return this;
		}

		/// <summary>
		/// Later cases override earlier ones: center offsets, then the view marker, then side
		/// offsets per axis, then world coordinates, with DeltaX and DeltaY always added last.
		/// </summary>
		public virtual Vector2 Resolve(RectTransform center)
		{
			var canvas = center.GetComponentInParent<Canvas>() ?? center.parent.GetComponentInParent<Canvas>();
			// centerPos is the reference rect's center in canvas space, used to turn absolute
			// canvas positions into offsets from the reference.
			var centerPos = canvas.transform.InverseTransformPoint(center.position).ToVector2XY();
			centerPos += center.rect.center;

			var result = new Vector2();
			if (XFromCenter != null)
				result.x = XFromCenter.Value;
			if (YFromCenter != null)
				result.y = YFromCenter.Value;

			// assuming gameobj parent is SAME as screen canvas! (needs content zeroed)
			if (!ViewMarkerName.IsNullOrEmpty())
				result = ResolveW(UnityEngine.Object.FindObjectsOfType<ViewMarker>()
					.FirstOrDefault(x => x.name == ViewMarkerName).transform.position);
			// Example: on a 2560×1080 screen, w = 1280; XFromSide 100 gives −1180 (from the left
			// edge), and −100 gives 1180 (from the right edge).
			if (XFromSide != null)
			{
				//custom aspect ratio fix
				var w = 0.5f * Screen.width * OverheadUI.CanvasUISize.y / Screen.height;
				result.x = (int)(XFromSide >= 0 ? -(w - XFromSide) : (w + XFromSide));
				result.x -= centerPos.x;
			}

			if (YFromSide != null)
			{
				// Non-negative values count up from the bottom (100 → −440); negative values count
				// down from the top (−100 → 440).
				result.y = YFromSide >= 0 ? YFromSide.Value - OverheadUI.CanvasUISize.y / 2 : OverheadUI.CanvasUISize.y / 2 + YFromSide.Value;
				result.y -= centerPos.y;
			}

			if (WorldZ != null && WorldX != null)
			{
				result = ScreenPosFromWorld(WorldX.Value, WorldZ.Value, CameraHolder.Camera);
				result.x -= centerPos.x;
				result.y -= centerPos.y;
			}
			else if(WorldZ != null)
			{
				result.y = ScreenPosFromWorld(0, WorldZ.Value, CameraHolder.Camera).y;
				result.y -= centerPos.y;
			}
			else if (WorldX != null)
			{
				// The z value is taken from the ground point under the reference's anchored
				// position raised by result.y, and is then projected with WorldX.
				var uiPos = WorldPosFromUI(center, result.y);
				result.x = ScreenPosFromWorld(WorldX.Value, uiPos.y, CameraHolder.Camera).x;
				result.x -= centerPos.x;
			}
			result.x += DeltaX;
			result.y += DeltaY;
			return result;
		}

		/// <summary>
		/// Projects a point on the y = 0 ground plane, moves the origin to the screen center and
		/// scales to canvas units. For example, pixel (2880, 1080) on a 3840×2160 screen becomes
		/// (480, 0).
		/// </summary>
		static Vector2 ScreenPosFromWorld(float x, float z, Camera camera)
		{
			var p = camera.WorldToScreenPoint(new Vector3(x, 0, z));
			p -= new Vector3(Screen.width / 2, Screen.height / 2, 0);
			p *= OverheadUI.CanvasUISize.y / Screen.height;
			return p;
		}

		Vector2 WorldPosFromUI(RectTransform rectTransform, float screenDeltaY = 0f)
		{
			return WorldPosFromScreen(rectTransform.anchoredPosition + new Vector2(0, screenDeltaY));
		}

		/// <summary>
		/// Casts onto the y = 0 ground plane; if the ray misses, it logs an error and returns zero.
		/// </summary>
		static Vector2 WorldPosFromScreen(Vector2 screenPos)
		{
			var ray = CameraHolder.Camera.ScreenPointToRay(screenPos);
			var p = new Plane(Vector3.up, Vector3.zero);
			var isHit = p.Raycast(ray, out var distance);
			if (!isHit)
			{
				Debug.LogError("No hit!");
				return Vector2.zero;
			}

			return ray.GetPoint(distance).ToVector2XZ();
		}

		Vector2 ResolveW(Vector3 viewMarker)
		{
			return ScreenPosFromWorld(viewMarker.x, viewMarker.z, CameraHolder.Camera);
		}
	}
}
