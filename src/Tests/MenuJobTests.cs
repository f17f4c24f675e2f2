/*
 * Two layers: JobTest, a base fixture whose SetUp installs a fresh simulated input as the game's
 * input for every test, with helpers to press actions, read and wait on game state, publish
 * transitions and open level selection; and MenuJobTests, which drive the landing menu, options,
 * credits, level selection and save selection through them. The cursor is found by colour, not by
 * index: Hovered looks for the Border image in the hover colour that Settings gives, and
 * Highlighted for the Label text in the menu highlight colour. Level numbers in the tests are one
 * more than their index in the progression's Levels list.
 */
using System;
using System.IO;
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.Events;
using GameCore.Extensions;
using GameCore.FSM;
using GameCore.Input;
using GameCore.Misc;
using GameCore.Models;
using GameCore.Phases;
using GameCore.Tests.Misc;
using GameCore.UI.OptionsMenu;
using NUnit.Framework;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assert = NUnit.Framework.Assert;

namespace GameCore.Tests
{
    /// <summary>
    /// Base of the job fixtures: its own simulated input, so that menu actions can be sent by id.
    /// </summary>
    public abstract class JobTest : NNTest
    {
        /// <summary>
        /// A new one is made in every SetUp and installed as the game's input.
        /// </summary>
        protected NnTestRunningInput input;
        /// <summary>
        /// Wraps the same input, so its waits and cursor moves share the queue that Press feeds.
        /// </summary>
        protected FluentNoodles keys;

        [SetUp]
        public void OwnInput()
        {
            input = new NnTestRunningInput();
            keys = new FluentNoodles(input);
            ((NewTRGI)GameInput.Instance).OverrideRewiredGameInput(input);
        }

        protected void Press(int action, int count = 1)
        {
            // Each press is queued as its own input; a count of 6 queues six, as FinishLevel does
            // with StepRight.
            for (var i = 0; i < count; i++) input.AddInput(action);
        }

        /// <summary>
        /// Game state is read through NNAssert.FromMainThread instead of directly from the test
        /// thread.
        /// </summary>
        protected static T Read<T>(Func<T> func) => NNAssert.FromMainThread(func);

        /// <summary>
        /// The test fails when the condition is still false after the given seconds, 10 by default.
        /// </summary>
        protected void WaitTrue(Func<bool> condition, int seconds = 10) => Assert.IsTrue(keys.WaitFor(condition, seconds));

        protected void Go(string transition)
        {
            // Publishes the same event that GameModel.Transition does, then lets five frames pass.
            NNAssert.OnMainThread(() => RedBus.DirectPublish(new GameStateTransitionEvent(transition)));
            keys.WaitNFrames(5);
        }

        protected void WaitMessageAndDismiss()
        {
            // Waits for the message, dismisses it with Select and waits until it is hidden, so the
            // next step starts without it.
            WaitTrue(() => GameMain.Find<MessagePhase>().ViewVisible);
            Press(RewiredAction.Select);
            WaitTrue(() => !GameMain.Find<MessagePhase>().ViewVisible);
        }

        /// <summary>
        /// The ProgressionFull levels up to index maxReached are unlocked; the level selection is shown.
        /// </summary>
        protected void ToLevelSelection(int maxReached)
        {
            // Both values are set before the forward transition, so the level selection opened by
            // it has them.
            NNAssert.OnMainThread(() =>
            {
                RootModel.SingleProgression("ProgressionFull");
                Prefs.MaxLevelReached = maxReached;
            });
            Go(GameStateTransitionEvent.FORWARD_KEY);
            WaitTrue(() => GameMain.Find<LevelSelection>().Active);
        }

        /// <summary>
        /// Index of the cell whose border shows the hover colour, -1 if none.
        /// </summary>
        protected static int Hovered<T>(Color hover) where T : GridSelection => Read(() =>
            GameMain.Find<T>().View.GetComponentsInChildren<Image>().Where(x => x.name == "Border").ToList()
                .FindIndex(x => x.color == hover));

        /// <summary>
        /// Presses Right until the wanted cell is hovered, at most ten times; the assertion then
        /// fails if it was never reached.
        /// </summary>
        protected void HoverTo<T>(int index, Color hover) where T : GridSelection
        {
            for (var i = 0; i < 10 && Hovered<T>(hover) != index; i++) Press(RewiredAction.Right);
            Assert.AreEqual(index, Hovered<T>(hover));
        }
    }

    [TestFixture]
    public class MenuJobTests : JobTest
    {
        /// <summary>
        /// Border colours that mark the hovered level cell and the hovered save slot.
        /// </summary>
        static Color LevelHover => Settings.Instance.LevelAndSaveSelectionSettings.LevelActiveBorderColor;
        static Color SaveHover => Settings.Instance.LevelAndSaveSelectionSettings.SaveActiveBorderColor;

        /// <summary>
        /// Items without a Label compare as not highlighted; the result is null when no item has
        /// the highlight colour.
        /// </summary>
        static string Highlighted<T>() where T : MainMenuScreen => Read(() =>
            GameMain.Find<T>().View.transform.Children()
                .FirstOrDefault(x => x.Find("Label")?.GetComponent<TextMeshProUGUI>().color == Settings.Instance.MainMenuSettings.HighlightColor)?.name);

        /// <summary>
        /// At most eight MenuDown presses; the assertion fails if the item was never highlighted.
        /// </summary>
        void MenuTo<T>(string item) where T : MainMenuScreen
        {
            for (var i = 0; i < 8 && Highlighted<T>() != item; i++) Press(RewiredAction.MenuDown);
            Assert.AreEqual(item, Highlighted<T>());
        }

        /// <summary>
        /// Text of the value shown in an option's row, found by path under the options view.
        /// </summary>
        static string Shown(string item) => Read(() =>
            GameMain.Find<OptionsMenu>().View.transform.Find(item + "/SettingParent/SettingValue").GetComponent<TextMeshProUGUI>().text);

        /// <summary>
        /// True when the key, pressed for one frame, raises the action in the enabled key maps.
        /// </summary>
        bool KeyRaises(KeyCode key, int action)
        {
            var seen = false;
            // seen is or-ed every frame, so one frame with the button down is enough.
            Action probe = () => seen |= ReInput.players.GetPlayer(0).GetButton(action);
            NNAssert.OnMainThread(() =>
            {
                // The probe is hooked in the same main-thread call that presses the key, so no
                // frame after the press is missed.
                EngineLoop.AfterUpdate += probe;
                EngineLoop.PressKey(key);
            });
            // Three frames for the press to show up; the probe is then removed so it stops
            // checking.
            keys.WaitNFrames(3);
            NNAssert.OnMainThread(() => EngineLoop.AfterUpdate -= probe);
            return seen;
        }

        [Test]
        public void BootScreenWaitsForAKey()
        {
            // GameLoopSetUp starts the game as the host does and presses a key half a second in.
            Assert.IsTrue(GameLoopSetUp.BootWaitedForKey);
        }

        [Test]
        public void OptionsChangeAndKeepEachSetting()
        {
            // The options screen is reached through the landing menu, as a player would.
            MenuTo<LandingMenu>("OPTIONS");
            Press(RewiredAction.Select);
            WaitTrue(() => GameMain.Find<OptionsMenu>().Active && GameMain.Find<OptionsMenu>().ViewVisible);

            // Each option one step right, checked, then one step left to leave it as it was.
            MenuTo<OptionsMenu>("SoundsVolume");
            Press(RewiredAction.MenuRight);
            // One step right gives volume level 6, stored as 6 and applied to the audio source as
            // 0.6, a tenth per level.
            Assert.AreEqual(6, Read(() => Prefs.GetInt(OptionsMenuItem.SoundsVolumeKey, -1)));
            // The 1e-4 tolerance absorbs float rounding in the volume.
            Assert.AreEqual(0.6f, Read(() => GameObject.Find("PentatonicTest0").GetComponent<AudioSource>().volume), 1e-4);
            Assert.AreEqual("6", Shown("SoundsVolume"));
            Press(RewiredAction.MenuLeft);

            MenuTo<OptionsMenu>("Resolution");
            Press(RewiredAction.MenuRight);
            // One step right from the starting resolution gives 1280x720.
            Assert.AreEqual((1280, 720), Read(() => (Screen.width, Screen.height)));
            Assert.AreEqual("1280x720", Shown("Resolution"));
            Press(RewiredAction.MenuLeft);

            MenuTo<OptionsMenu>("FullScreen");
            Press(RewiredAction.MenuRight);
            Assert.IsFalse(Read(() => Screen.fullScreen));
            Assert.AreEqual(0, Read(() => Prefs.GetInt("nn_resolutionHeight", -1)));
            Assert.AreEqual(Read(() => GameModel.Loc("MainMenu/Off")), Shown("FullScreen"));
            Press(RewiredAction.MenuLeft);
            // Stepping back turns full screen on again, so the option works both ways.
            Assert.IsTrue(Read(() => Screen.fullScreen));

            MenuTo<OptionsMenu>("VSync");
            Press(RewiredAction.MenuRight);
            // vSyncCount 2 waits for every second vertical blank, which the label shows as the
            // half setting.
            Assert.AreEqual(2, Read(() => QualitySettings.vSyncCount));
            Assert.AreEqual(2, Read(() => Prefs.GetInt(OptionsMenuItem.VSyncCountKey, -1)));
            Assert.AreEqual(Read(() => GameModel.Loc("MainMenu/VSync_half")), Shown("VSync"));
            Press(RewiredAction.MenuLeft);

            // QWERTZ: the key Y takes the place of Z (step left).
            MenuTo<OptionsMenu>("KeyboardLayout");
            Press(RewiredAction.MenuRight);
            Assert.AreEqual((int)KeyboardLayoutEnum.QWERTZ, Read(() => Prefs.GetInt(OptionsMenuItem.KeyboardLayoutKey, -1)));
            Assert.AreEqual("QWERTZ", Shown("KeyboardLayout"));
            Assert.IsTrue(KeyRaises(KeyCode.Y, RewiredAction.StepLeft));
            Assert.IsFalse(KeyRaises(KeyCode.Z, RewiredAction.StepLeft));
            Press(RewiredAction.MenuLeft);
            // After stepping back, Z raises StepLeft again, so the remap is undone.
            Assert.IsTrue(KeyRaises(KeyCode.Z, RewiredAction.StepLeft));

            MenuTo<OptionsMenu>("BACK");
            // BACK returns to the landing menu and hides the options.
            Press(RewiredAction.Select);
            WaitTrue(() => GameMain.Find<LandingMenu>().ViewVisible && !GameMain.Find<OptionsMenu>().ViewVisible);
        }

        [Test]
        public void CreditsOpenAndGoBack()
        {
            MenuTo<LandingMenu>("CREDITS");
            Press(RewiredAction.Select);
            WaitTrue(() => GameMain.Find<CreditsMenu>().Active && GameMain.Find<CreditsMenu>().ViewVisible);
            var texts = Read(() => GameMain.Find<CreditsMenu>().View.GetComponentsInChildren<TextMeshProUGUI>().Select(x => x.text).ToArray());
            // Checked as a subset, so other texts in the credits view do not matter.
            CollectionAssert.IsSubsetOf(new[] { "Alex Sample", "Taylor Mockup" }, texts);
            // The cursor starts on BACK.
            Assert.AreEqual("BACK", Highlighted<CreditsMenu>());
            Press(RewiredAction.Select);
            WaitTrue(() => GameMain.Find<LandingMenu>().ViewVisible && !GameMain.Find<CreditsMenu>().ViewVisible);
        }

        [Test]
        public void LevelSelectionOffersReachedLevelsAndLeadsToSaveSelection()
        {
            ToLevelSelection(5);
            // One CanvasGroup per level cell, 28 in all.
            var alphas = Read(() => GameMain.Find<LevelSelection>().View.GetComponentsInChildren<CanvasGroup>().Select(x => x.alpha).ToArray());
            Assert.AreEqual(28, alphas.Length);
            // With maxReached 5, the cells at indices 0 to 5 are opaque and the other 22 are
            // transparent.
            CollectionAssert.AreEqual(alphas.Select((_, i) => i <= 5 ? 1f : 0f), alphas);

            // Past the last level reached, the hover wraps back to the first level.
            HoverTo<LevelSelection>(5, LevelHover);
            Press(RewiredAction.Right);
            Assert.AreEqual(0, Hovered<LevelSelection>(LevelHover));

            // A tutorial level (5) skips save selection.
            Press(RewiredAction.Left, 2);
            Press(RewiredAction.Select);
            WaitMessageAndDismiss();
            // Level 5 sits at index 4 in the progression.
            Assert.AreEqual(4, Read(() => Settings.Instance.Progression.Levels.IndexOf(GameStateBlackboard.Level)));
            Assert.IsFalse(Read(() => GameMain.Find<SaveSelection>().ViewVisible));

            // Level 6 leads to save selection.
            Press(Actions.Menu);
            keys.WaitForLevelSelection();
            // HoverTo starts from wherever the cursor is, so it reaches index 5 again, which is
            // level 6.
            HoverTo<LevelSelection>(5, LevelHover);
            Press(RewiredAction.Select);
            WaitTrue(() => GameMain.Find<SaveSelection>().Active && GameMain.Find<SaveSelection>().ViewVisible);
            Assert.AreEqual(5, Read(() => Settings.Instance.Progression.Levels.IndexOf(GameStateBlackboard.Level)));
        }

        [Test]
        public void LevelSelectionDownAndUpMoveByRows()
        {
            // Levels 1 to 21 fill the top three rows of seven; Down goes to the level below,
            // wrapping from the bottom open row to the top one, and Up comes back.
            ToLevelSelection(20);
            // One Right gives a defined hovered cell before Down.
            Press(RewiredAction.Right);
            var start = Hovered<LevelSelection>(LevelHover);
            Press(RewiredAction.Down);
            // From index 3, Down gives 10; from 17, (17 + 7) % 21 gives 3, back in the top row.
            Assert.AreEqual((start + 7) % 21, Hovered<LevelSelection>(LevelHover));
            Press(RewiredAction.Up);
            Assert.AreEqual(start, Hovered<LevelSelection>(LevelHover));
        }

        [Test]
        public void SaveSlotKeepsItsLayout()
        {
            ToLevelSelection(5);
            HoverTo<LevelSelection>(5, LevelHover);
            Press(RewiredAction.Select);
            WaitTrue(() => GameMain.Find<SaveSelection>().Active);
            // Index 2 is the third slot.
            HoverTo<SaveSelection>(2, SaveHover);
            Press(RewiredAction.Select);
            WaitMessageAndDismiss();

            keys.CursorAt(-5, -3).SelectMenuItem(0, 1);
            // Every object as name@x,y, joined with semicolons.
            Func<string> layout = () => string.Join(";", CookObjects.All().Select(x => $"{x.CookDef.name}@{x.TilePositionCurrent.x},{x.TilePositionCurrent.y}"));
            var made = Read(layout);
            // The last object listed stands at tile -5,-3.
            StringAssert.EndsWith("@-5,-3", made);
            var files = Read(() => Enumerable.Range(0, 3).Select(i => SaveFileDetails.SaveFileName(i)).ToArray());
            // Only slot index 2 has a file, so the layout was written to the chosen slot alone.
            CollectionAssert.AreEqual(new[] { false, false, true }, files.Select(File.Exists));
            // The save text holds the position as ",-5,-3".
            StringAssert.Contains(",-5,-3", File.ReadAllText(files[2]));

            // Back in save selection the layout is gone; choosing slot 3 again brings it back.
            Press(Actions.Menu);
            WaitTrue(() => GameMain.Find<SaveSelection>().Active);
            // An empty string means no objects are placed.
            Assert.AreEqual("", Read(layout));
            // There is no cursor move before Select; the equal layout checked next shows that slot
            // 3 was picked again.
            Press(RewiredAction.Select);
            WaitMessageAndDismiss();
            // The reloaded layout matches the saved string exactly, names and positions alike.
            Assert.AreEqual(made, Read(layout));
        }
    }
}
