/*
 * Base for themed windows whose frame is made of decoration children. Init finds those children
 * under windowParent, which is either View or a named child, and subscribes to location changes to
 * recolour them from the current level's ColorTheme. leftScreenSide swaps gradient endpoints so
 * left and right windows mirror each other. Subclasses recolour their own parts in
 * UpdateAdditionalUIColors and keep content children after the decorations with
 * EnsureProperUiCount. Destroy removes the children unless skipDestroyingChildren is set.
 */
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Events;
using GameCore.FSM;
using GameCore.UI;
using JoshH.UI;
using UnityEngine;
using UnityEngine.UI;
using GameCore.Extensions;

namespace GameCore.Models
{
    public class WindowedGameModel : GameModel
    {
        /// <summary>
        /// Count of leading children of windowParent treated as decorations; EnsureProperUiCount
        /// skips this many and Destroy passes it on. It is static, so it is shared by every window.
        /// </summary>
        public static int windowDecorationsCount = 7;
        private readonly bool leftScreenSide;
        protected bool skipDestroyingChildren;
        private readonly string windowDecorationsParent;
        private UIGradient background;
        private UIGradient patternGradient;
        private Image     leftHoloLines;
        private Image     rightHoloLines;
        private UIGradient leftSideBar;
        private UIGradient rightSideBar;
        private UIGradient windowTitleBg;
        private UIGradient windowTitleBg2;
        private GameObject windowParent;

        protected WindowedGameModel(bool leftScreenSide = false, bool skipDestroyingChildren = false) : base(true)
        {
            this.leftScreenSide          = leftScreenSide;
            this.skipDestroyingChildren = skipDestroyingChildren;
        }

        protected WindowedGameModel(string windowDecorationsParent, bool leftScreenSide = false,
            bool skipDestroyingChildren = false) : this(leftScreenSide, skipDestroyingChildren) =>
            this.windowDecorationsParent = windowDecorationsParent;

        protected override void Init()
        {
            base.Init();
            // A null windowDecorationsParent means the decorations sit directly under View.
            windowParent      = windowDecorationsParent != null ? View.transform.Find(windowDecorationsParent).gameObject : View;
            // Each of these children is required: Find returns null for a missing name, and
            // GetComponent then throws.
            background        = windowParent.transform.Find("BgGradient").GetComponent<UIGradient>();
            patternGradient   = windowParent.transform.Find("PlusPattern").GetComponent<UIGradient>();
            leftHoloLines     = windowParent.transform.Find("LeftHoloLines").GetComponent<Image>();
            rightHoloLines    = windowParent.transform.Find("RightHoloLines").GetComponent<Image>();
            leftSideBar       = windowParent.transform.Find("LeftSideBar").GetComponent<UIGradient>();
            rightSideBar      = windowParent.transform.Find("RightSideBar").GetComponent<UIGradient>();
            windowTitleBg     = windowParent.transform.Find("WindowTitleBg").GetComponent<UIGradient>();
            // WindowTitleBg2 is optional; it is matched by name anywhere below windowParent and
            // stays null when absent.
            windowTitleBg2    = windowParent.transform.GetComponentsInChildren<UIGradient>()
                .FirstOrDefault(x => x.name == "WindowTitleBg2");

            Subscribe<LocationChangeEvent>(UpdateUIColors);
        }

        /// <summary>
        /// The marker tag is the runtime type name, so each subclass gets its own tag.
        /// </summary>
        protected override string GetViewMarkerTag() => GetType().Name;

        protected virtual void UpdateAdditionalUIColors(ColorTheme theme)
        {
        }

        private void UpdateUIColors()
        {
            // With no level loaded there is no theme, so the colours stay as they are.
            if (GameStateBlackboard.Level == null)
                return;

            var theme = GameStateBlackboard.Level.Location.ColorTheme();
            ForceUpdateUIColors(theme);
        }

        protected void ForceUpdateUIColors(ColorTheme theme)
        {
            // Left-side windows swap each gradient's endpoints so they mirror right-side windows.
            background.LinearColor1 = leftScreenSide
                ? theme.BackgroundColor2
                : theme.BackgroundColor1;
            background.LinearColor2 = leftScreenSide
                ? theme.BackgroundColor1
                : theme.BackgroundColor2;

            patternGradient.LinearColor1 = leftScreenSide
                ? theme.AccentColor2
                : theme.AccentColor1;
            patternGradient.LinearColor2 = leftScreenSide
                ? theme.AccentColor1
                : theme.AccentColor2;

            leftHoloLines.color  = theme.HintColor;
            rightHoloLines.color = theme.HintColor;

            leftSideBar.LinearColor1  = theme.MainColor1;
            leftSideBar.LinearColor2  = theme.MainColor2;
            rightSideBar.LinearColor1 = theme.MainColor1;
            rightSideBar.LinearColor2 = theme.MainColor2;

            windowTitleBg.LinearColor1 = leftScreenSide
                ? theme.MainColor1
                : theme.MainColor2;
            windowTitleBg.LinearColor2 = leftScreenSide
                ? theme.MainColor2
                : theme.MainColor1;

            if (windowTitleBg2 != null)
            {
                windowTitleBg2.LinearColor1 = leftScreenSide
                    ? theme.MainColor1
                    : theme.MainColor2;
                windowTitleBg2.LinearColor2 = leftScreenSide
                    ? theme.MainColor2
                    : theme.MainColor1;
            }

            UpdateAdditionalUIColors(theme);
        }

        /// <summary>
        /// The target child count is decorations plus content: with 7 decorations and 3 content
        /// items the target is 10, so 12 children lose the last 2 and 8 children gain 2 prefab
        /// copies. Object.Destroy takes effect at the end of the frame, so childCount still
        /// includes doomed children and the add loop then creates none.
        /// </summary>
        protected void EnsureProperUiCount(int addedChildren, GameObject prefab)
        {
            // Deleting children that shouldn't exist anymore
            windowParent
                .transform
                .Children()
                .Skip(addedChildren + windowDecorationsCount)
                .Each(x => Object.Destroy(x.gameObject));

            //Adding new chids that should exist
            for (var i = windowParent.transform.childCount; i < addedChildren + windowDecorationsCount; i++)
                Object.Instantiate(prefab, windowParent.transform);
        }
        
        protected override void Destroy()
        {
            base.Destroy();
            // Subclasses that pass skipDestroyingChildren keep their children when the window is
            // destroyed.
            if (!skipDestroyingChildren)
                windowParent.transform.DestroyImmediateAllChildren(windowDecorationsCount);
        }
    }
}
