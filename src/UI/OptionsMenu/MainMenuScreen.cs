/*
 * Base for a menu screen whose children are OptionsMenuItem lines created from prefabs under the
 * screen's view. Init asks the subclass for its items, highlights the one at menuIndex and hides
 * the view. While the view is active, Update routes menu input to the highlighted child, plays the
 * matching sound and redraws every highlight each frame. Every child must be an OptionsMenuItem,
 * because children are cast to that type throughout.
 */
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Extensions;
using GameCore.Models;
using GameCore.Models.Audio;
using I2.Loc;
using TMPro;
using UnityEngine;
using static CookGame.Scripts.Misc.IEnumerableExtensions;

namespace GameCore.UI.OptionsMenu {
    public abstract class MainMenuScreen : GameModel {
        /// <summary>
        /// Index into Children of the highlighted item; it starts at 0 unless a subclass changes
        /// it.
        /// </summary>
        protected int menuIndex;

        protected MainMenuScreen() : base(true) {
        }

        protected abstract void PopulateMenuItems();

        protected override string GetViewMarkerTag() => GetType().Name;

        protected override void Init() {
            base.Init();
            PopulateMenuItems();
            HighlightChildren();
            View.SetActive(false);
        }

        /// <summary>
        /// Called by items the mouse moves over; an item that is not a child yields -1.
        /// </summary>
        public void Select(OptionsMenuItem item) {
            menuIndex = Children.IndexOf(item);
        }

        protected OptionsMenuItem MenuItemFor(string name, System.Action action, bool interactable = true) {
            var optionsMenuItem = new OptionsMenuItem(ViewForChild(name, true).gameObject, interactable, action);
            AddMenuItem(optionsMenuItem);
            return optionsMenuItem;
        }

        protected GameObject ViewForChild(string name, bool singleColumn = false) {
            // Single-column lines hold just a label; two-column lines also hold the value and
            // arrows that LeftRightOptionsMenuItem looks for.
            var view = Object.Instantiate(Resources.Load<GameObject>(singleColumn ? "MainMenuLine1Column" : "MainMenuLine2Column"), View.transform);
            UpdateLabelForMenuItem(name, view);
            return view;
        }

        public static void UpdateLabelForMenuItem(string name, GameObject viewForChild) {
            viewForChild.name = name;
            viewForChild.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = name;
            // The label's localization term is "MainMenu/" plus the given name, so names must
            // match keys under that prefix.
            viewForChild.transform.Find("Label").GetComponent<Localize>().Term = "MainMenu/" + name;
        }

        protected void AddMenuItem(OptionsMenuItem optionsMenuItem) {
            Add(optionsMenuItem);
            // Adds the item before initialising it, so the item has its parent screen when Init
            // and its first Update run.
            optionsMenuItem.SafeInit();
        }

        private void HighlightChildren() {
            Children.Select(x => (OptionsMenuItem) x).EachWithIndex((x, i) => {
                x.Highlight(i == menuIndex);
            });
        }

        protected override void Update() {
            base.Update();
            // Input is read only while the view is active in the hierarchy, so hidden screens
            // ignore keys even when they still update.
            if (View.activeInHierarchy) {
                if (input.GetButtonDown(RewiredAction.MenuDown) || input.GetButtonDown(RewiredAction.MenuDown2)) MenuDown();
                if (input.GetButtonDown(RewiredAction.MenuUp) || input.GetButtonDown(RewiredAction.MenuUp2)) MenuUp();
                if (input.GetButtonDown(RewiredAction.MenuLeft) || input.GetButtonDown(RewiredAction.MenuLeft2)) MenuLeft();
                if (input.GetButtonDown(RewiredAction.MenuRight) || input.GetButtonDown(RewiredAction.MenuRight2)) MenuRight();
                if (input.GetButtonDown(RewiredAction.Select) || input.GetButtonDown(RewiredAction.MenuSelect2)) MenuSelect();
                if (input.GetButtonDown(RewiredAction.Cancel) || input.GetButtonDown(RewiredAction.MenuBack2)) TransitionBack();
                HighlightChildren();
            }
        }

        private void MenuSelect() {
            ((OptionsMenuItem) Children[menuIndex]).ProcessSelect();
            Sounds.Play(RegularSfx.OptionsMenuSelect);
        }

        private void MenuRight() {
            ((OptionsMenuItem) Children[menuIndex]).ProcessRight();
            Sounds.Play(RegularSfx.OptionsMenuLeftRight);
        }

        private void MenuLeft() {
            ((OptionsMenuItem) Children[menuIndex]).ProcessLeft();
            Sounds.Play(RegularSfx.OptionsMenuLeftRight);
        }

        private void MenuUp() {
            // Adding Count - 1 moves back one place with wraparound; with 5 items, index 0 goes to
            // 4.
            MenuUpOrDown(Children.Count - 1);
        }

        private void MenuDown() {
            MenuUpOrDown(1);
        }

        private void MenuUpOrDown(int delta) {
            var startIndex = menuIndex;
            // Moves at least once, then keeps going while the item reached is not interactable; it
            // stops when it returns to the start, so if no other item is interactable the index
            // stays put.
            do {
                menuIndex = (menuIndex + delta) % Children.Count;
            } while ((menuIndex != startIndex) && !((OptionsMenuItem) Children[menuIndex]).Interactable);

            Sounds.Play(RegularSfx.OptionsMenuUpDown);
        }

        public override void ShowView(bool show = true) {
            // The base view handling runs only while the screen model is active, but the menu is
            // shown or hidden, with a sound, whenever a view exists.
            if (Active) base.ShowView(show);
            if (View != null) ShowMenu(show);
        }

        private void ShowMenu(bool visible) {
            View.SetActive(visible);
            Sounds.Play(RegularSfx.OptionsMenuShowHide);
        }

        protected override void Destroy() {
            base.Destroy();
            // Removes the item lines that were instantiated under this view, since they were
            // created at runtime.
            View.transform.DestroyImmediateAllChildren();
        }
    }
}
