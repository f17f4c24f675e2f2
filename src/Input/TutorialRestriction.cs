/*
 * One tutorial step. It holds a check that reports when the step is done, the action ids it lets
 * through, an optional allowed next key, and chains of before and after callbacks. Fluent builder
 * methods append callbacks that show or hide overhead UI (messages, arrows, lines, colors) and the
 * floor indicator. Many come in three forms: an s form that only shows in Before, an e form that
 * only hides in After, and a plain form that does both. Nothing appears until InvokeBefore is
 * called, and cleanup runs only through InvokeAfter.
 */
using System;
using System.Linq;
using GameCore.Core;
using GameCore.Extensions;
using GameCore.UI;
using GameCore.UI.OptionsMenu;
using UnityEngine;

namespace GameCore.Input
{
    public class TutorialRestriction
    {
        /// <summary>
        /// Accepted action ids. Null accepts every id and turns on RepeatingEnabled. An empty
        /// array, which is what params gives when no keys are passed, accepts none.
        /// </summary>
        readonly int[] keys;
        readonly Func<bool> check;
        /// <summary>
        /// Set to the awaited action id by KeyPressedRestriction and to null by the other
        /// factories.
        /// </summary>
        public readonly int? allowedNextKey;
        private Action before;
        private Action after;
        /// <summary>
        /// World tile offsets to a mouse target. AdjustMouseMovement does work only when both are
        /// set, as MouseTargetWorldDelta does.
        /// </summary>
        private int? mouseXWorldDelta;
        private int? mouseZWorldDelta;
        /// <summary>
        /// Starts false and becomes true only through NoInputDelay.
        /// </summary>
        public bool ShouldAllowInput { get; private set; }
        public bool RepeatingEnabled => keys == null;

        public Vector2 AdjustMouseMovement(Vector2 mouseMovement)
        {
            if (mouseXWorldDelta != null && mouseZWorldDelta != null)
            {
                var cursor = GameMain.Find<MouseCursor>();
                var tilePosition = cursor.TilePosition();
                // The target is the cursor's tile shifted by the stored offsets, converted to a
                // screen point.
                var screenPoint = new TilePosition(tilePosition.x + mouseXWorldDelta.Value, tilePosition.y + mouseZWorldDelta.Value).ToScreenPoint();
                var delta = screenPoint - cursor.Position;
                var angle = Vector2.Angle(delta, mouseMovement);
                // This is the length of the movement projected onto the cursor-to-target
                // direction. For example, a movement of length 10 at 60 degrees from that
                // direction gives cos 60° × 10 = 5.
                var allowedComponent = Mathf.Cos(Mathf.Deg2Rad * angle) * mouseMovement.magnitude;
                Debug.LogError($"allowed:{allowedComponent}");
            }

            return Vector2.zero;
        }

        public bool PerformCheck()
        {
            return check();
        }

        public void InvokeBefore()
        {
            before?.Invoke();
        }

        public void InvokeAfter()
        {
            after?.Invoke();
        }


        public TutorialRestriction NoInputDelay()
        {
            ShouldAllowInput = true;
            return this;
        }

        public TutorialRestriction(Func<bool> check, int? allowedNextKey, params int[] keys)
        {
            this.keys = keys;
            this.check = check;
            this.allowedNextKey = allowedNextKey;
        }

        /// <summary>
        /// Chains actions so that earlier ones run first, and drops a null side rather than
        /// wrapping it. Example: Before(a) then Before(b) makes the before chain run a, then b.
        /// </summary>
        Action CompoundActions(Action first, Action second)
        {
            if (first == null) return second;
            if (second == null) return first;
            return () =>
            {
                first();
                second();
            };
        }

        public TutorialRestriction Before(Action action)
        {
            before = CompoundActions(before, action);
            return this;
        }

        public TutorialRestriction After(Action action)
        {
            after = CompoundActions(after, action);
            return this;
        }

        /// <summary>
        /// Builds a PosDef given as an offset from the screen center.
        /// </summary>
        public PosDef CC(int x, int y)
        {
            return new PosDef()
            {
                XFromCenter = x,
                YFromCenter = y
            };
        }

        public TutorialRestriction UIStart(PosDef posDef, string message, params UIType[] types)
        {
            return Before(() => OverheadUI.Instance.At(posDef, message, types));
        }

        public TutorialRestriction UIStartW(float x, float z, string message, params UIType[] types)
        {
            // The world x and z are converted when the callback runs, so the camera at show time
            // decides the spot. The result is truncated to whole units.
            return Before(() => OverheadUI.Instance.At(CC((int)ScreenPosFromWorld(x, z).x, (int)ScreenPosFromWorld(x, z).y), message, types));
        }

        public TutorialRestriction UIStartWZ(string viewMarkerName, int deltaY, string message, params UIType[] types)
        {
            return Before(() => OverheadUI.Instance.At(new PosDef()
            {
                ViewMarkerName = viewMarkerName,
                DeltaY = deltaY
            }, message, types));
        }

        public TutorialRestriction UIStartAnchor(float x, float z, string message, UIType anchor, params UIType[] types)
        {
            // In this overload, x and z are used directly as center offsets, only truncated.
            // UIStartAnchorW is the variant that converts from world space.
            return Before(() => OverheadUI.Instance.AtWithAnchor(CC((int) x, (int) z), message, anchor, types));
        }

        public TutorialRestriction UIStartAnchor(PosDef pos, string message, UIType? anchor, params UIType[] types)
        {
            return Before(() => OverheadUI.Instance.AtWithAnchor(pos, message, anchor, types));
        }

        public TutorialRestriction UIStartAnchorW(float x, float z, string message, UIType anchor, params UIType[] types)
        {
            return Before(() => OverheadUI.Instance.AtWithAnchor(CC((int) ScreenPosFromWorld(x, z).x, (int) ScreenPosFromWorld(x, z).y), message, anchor, types));
        }

        Vector2 ScreenPosFromWorld(float x, float z)
        {
            return ScreenPosFromWorld(x, z, CameraHolder.Camera);
        }

        /// <summary>
        /// Projects a ground-plane point (y = 0), shifts the origin from bottom-left to screen
        /// center, then scales pixels to canvas units by the canvas height. Example: on a 1920×1080
        /// screen with a canvas height of 1080, pixel (1160, 740) becomes (200, 200). The halving
        /// is integer division, so an odd width drops half a pixel.
        /// </summary>
        public static Vector2 ScreenPosFromWorld(float x, float z, Camera camera)
        {
            var screenPoint = camera.WorldToScreenPoint(new Vector3(x, 0f, z));
            screenPoint -= new Vector3(Screen.width / 2, Screen.height / 2, 0f);
            screenPoint *= OverheadUI.CanvasUISize.y / Screen.height;
            return screenPoint;
        }

        /// <summary>
        /// Registers hide or reset callbacks for every overlay these builders show: messages, both
        /// vertical arrows, the horizontal arrow, both lines, the floor indicator and the color.
        /// The step's After then clears all of them, whichever were shown.
        /// </summary>
        public TutorialRestriction AllEnd()
        {
            return UIEnd()
                .VAe()
                .VAe2()
                .HAe()
                .HLe()
                .VLe()
                .IndicatorEnd()
                .UIColorEnd();
        }

        public TutorialRestriction UIEnd()
        {
            return After(() => OverheadUI.Instance.Clear());
        }

        /// <summary>
        /// Same as the message overload, with an empty message.
        /// </summary>
        public TutorialRestriction UI(PosDef posDef, params UIType[] types)
        {
            return UI(posDef, "", types);
        }

        public TutorialRestriction UI(PosDef posDef, string message, params UIType[] types)
        {
            return UIStart(posDef, message, types)
                .UIEnd();
        }

        public TutorialRestriction LDOT(PosDef pos, string message)
        {
            return LDOTs(pos, message).UIEnd();
        }

        /// <summary>
        /// The anchor and the marker are both LeftDot, and the extra type is appended only when
        /// given. LDOT adds the UIEnd, while LDOTs leaves the UI shown after the step.
        /// </summary>
        public TutorialRestriction LDOTs(PosDef pos, string message, UIType? extraType = null)
        {
            if (extraType.HasValue) return UIStartAnchor(pos, message, UIType.LeftDot, UIType.LeftDot, extraType.Value);

            return UIStartAnchor(pos, message, UIType.LeftDot, UIType.LeftDot);
        }

        /// <summary>
        /// Right-side counterpart of LDOT, which clears the UI after the step.
        /// </summary>
        public TutorialRestriction RDOT(PosDef pos, string message)
        {
            return UIStartAnchor(pos, message, UIType.RightDot, UIType.RightDot).UIEnd();
        }

        public TutorialRestriction RDOTs(PosDef pos, string message, UIType? extraType = null)
        {
            if (extraType.HasValue) return UIStartAnchor(pos, message, UIType.RightDot, UIType.RightDot, extraType.Value);
            return UIStartAnchor(pos, message, UIType.RightDot, UIType.RightDot);
        }

        /// <summary>
        /// Switches the overhead UI to tutorial colors before the step and registers the color
        /// reset for after it.
        /// </summary>
        public TutorialRestriction TutorialColor()
        {
            return Before(() => OverheadUI.Instance.TutorialColor()).UIColorEnd();
        }

        public TutorialRestriction UIColorEnd()
        {
            return After(() => OverheadUI.Instance.ResetColor());
        }

        /// <summary>
        /// x2 comes first, so a single argument draws an arrow from 0 to x2 at height 0.
        /// </summary>
        public TutorialRestriction HAs(float x2, float x1 = 0f, float y = 0f)
        {
            return Before(() => OverheadUI.Instance.HorizontalArrow.ShowHorizontal(x1, x2, y));
        }

        public TutorialRestriction HAs(PosDef pos)
        {
            return Before(() => OverheadUI.Instance.HorizontalArrow.ShowHorizontal(pos));
        }

        public TutorialRestriction HAe()
        {
            return After(() => OverheadUI.Instance.HorizontalArrow.Hide());
        }

        public TutorialRestriction HA(PosDef pos)
        {
            return HAs(pos).HAe();
        }

        public TutorialRestriction HL(PosDef pos)
        {
            return HLs(pos).HLe();
        }

        public TutorialRestriction HLe()
        {
            return After(() => OverheadUI.Instance.HorizontalLine.Hide());
        }

        public TutorialRestriction HLs(PosDef pos)
        {
            return Before(() => OverheadUI.Instance.HorizontalLine.ShowHorizontal(pos));
        }

        public TutorialRestriction VL(PosDef pos)
        {
            return VLs(pos).VLe();
        }

        public TutorialRestriction VLe()
        {
            return After(() => OverheadUI.Instance.VerticalLine.Hide());
        }

        public TutorialRestriction VLs(PosDef pos)
        {
            return Before(() => OverheadUI.Instance.VerticalLine.ShowVertical(pos));
        }

        public TutorialRestriction VAs(PosDef pos)
        {
            return Before(() => OverheadUI.Instance.VerticalArrow.ShowVertical(pos));
        }
        public TutorialRestriction VAs2(PosDef pos)
        {
            return Before(() => OverheadUI.Instance.VerticalArrow2.ShowVertical(pos));
        }

        public TutorialRestriction VAe()
        {
            return After(() => OverheadUI.Instance.VerticalArrow.Hide());
        }
        public TutorialRestriction VAe2()
        {
            return After(() => OverheadUI.Instance.VerticalArrow2.Hide());
        }

        public TutorialRestriction VA(PosDef pos)
        {
            return VAs(pos).VAe();
        }

        public TutorialRestriction VA2(PosDef pos)
        {
            return VAs2(pos).VAe2();
        }

        /// <summary>
        /// The bot lookup runs a frame after Before fires, while the disable is registered for
        /// After.
        /// </summary>
        public TutorialRestriction IndicatorAtBot()
        {
            return Before(() => ExecuteNextFrame.Execute(EnableFloorIndicatorAtBot)).After(() => FloorIndicator.Instance.Disable());
        }

        public TutorialRestriction Indicator(float x, float y)
        {
            return IndicatorStart(x, y).IndicatorEnd();
        }

        public TutorialRestriction IndicatorEnd()
        {
            return After(() => FloorIndicator.Instance.Disable());
        }

        public TutorialRestriction IndicatorStart(float x, float y)
        {
            return Before(() => FloorIndicator.Instance.EnableAt(x, y));
        }

        /// <summary>
        /// Uses the first bot found. If there is none, only an error is logged and the indicator
        /// stays off.
        /// </summary>
        static void EnableFloorIndicatorAtBot()
        {
            var bot = CookObjects.All(x => x.CookDef.IsBot).FirstOrDefault();
            if (bot != null) FloorIndicator.Instance.EnableAt(bot.TilePositionCurrent.x, bot.TilePositionCurrent.y);
            else Debug.LogError("Null bot");
        }

        /// <summary>
        /// The step completes when the given action is pressed. Only that action passes, and it is
        /// also the allowed next key.
        /// </summary>
        public static TutorialRestriction KeyPressedRestriction(Func<int, bool> buttonDownFunc, int actionId)
        {
            return new TutorialRestriction(() => buttonDownFunc(actionId), actionId, actionId);
        }

        /// <summary>
        /// Same completion test, but the keys array is empty. IsValid therefore refuses every id,
        /// the awaited one included, and no next key is allowed.
        /// </summary>
        public static TutorialRestriction KeyPressedBlockingRestriction(Func<int, bool> buttonDownFunc, int actionId)
        {
            return new TutorialRestriction(() => buttonDownFunc(actionId), null);
        }

        /// <summary>
        /// Passing no keys leaves an empty array, which refuses every action. Only the ids passed
        /// are let through.
        /// </summary>
        public static TutorialRestriction FuncRestriction(Func<bool> check, params int[] keys)
        {
            return new TutorialRestriction(check, null, keys);
        }

        /// <summary>
        /// For example, with keys {3, 5}, IsValid(5) is true and IsValid(4) is false.
        /// </summary>
        public bool IsValid(int actionId)
        {
            var valid = keys == null || keys.Contains(actionId);
            return valid;
        }

        /// <summary>
        /// The line uses pos wrapped by PosDefWrapper with false, and the arrow uses pos itself.
        /// Both are hidden after the step, while VHAs leaves them shown.
        /// </summary>
        public TutorialRestriction VHA(PosDef pos)
        {
            return VL(new PosDefWrapper(pos, false)).HA(pos);
        }

        public TutorialRestriction VHAs(PosDef pos)
        {
            return VLs(new PosDefWrapper(pos, false)).HAs(pos);
        }

        /// <summary>
        /// Mirror of VHA: a horizontal line at pos wrapped with true, plus a vertical arrow at pos.
        /// </summary>
        public TutorialRestriction HVA(PosDef pos)
        {
            return HL(new PosDefWrapper(pos, true)).VA(pos);
        }

        public TutorialRestriction HVAs(PosDef pos)
        {
            return HLs(new PosDefWrapper(pos, true)).VAs(pos);
        }

        /// <summary>
        /// Sets both offsets together, which AdjustMouseMovement requires.
        /// </summary>
        public TutorialRestriction MouseTargetWorldDelta(int xDelta, int zDelta)
        {
            mouseXWorldDelta = xDelta;
            mouseZWorldDelta = zDelta;
            return this;
        }
    }
}
