/*
 * Runs the results screen shown after a level: three histograms for cycles, program size and bot
 * area, with instructions for what to do next. OnPhaseStart shows the window and fills the
 * histograms from newline-separated blackboard lines. It waits PostHistogramDelay before taking
 * input. Update then moves forward, back, or to GIF export from buttons or mouse clicks.
 * OnPhaseEnd, also called on Destroy, resets the histograms and hides everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Events;
using GameCore.Extensions;
using GameCore.Models;
using GameCore.UI;
using GameCore.Input;
using UnityEngine;
using UnityEngine.UI;

using JoshH.UI;

namespace GameCore.Phases
{
    public class HistogramPhase : WindowedGameModel
    {
        /// <summary>
        /// Stays false from phase start until AcceptInput fires, so a key still held from the level
        /// cannot skip the screen.
        /// </summary>
        private bool acceptingInput = false;
        private Histogram CyclesHistogram;
        private Histogram ProgramSizeHistogram;
        private Histogram BotAreaHistogram;
        private GameObject HistogramInstructions;
        /// <summary>
        /// Gradients with these names, or whose names start with HistogramBar, are recoloured with
        /// the theme.
        /// </summary>
        private List<string> AdditionalGradientNames = new List<string>() { "HistogramButton", "CyclesHistogram", "ProgramSizeHistogram", "BotAreaHistogram" };
        private IEnumerable<UIGradient> additionalGradients;
        private GameObject sameLevelButton;
        private GameObject exportGifButton;
        private GameObject nextLevelButton;
        
        public HistogramPhase() : base("HistogramWindow")
        {
            active = false;
        }
        protected override string GetViewMarkerTag()
        {
            return "HistogramPhase";
        }
        protected override void Init()
        {
            base.Init();
            
            // Each histogram is added as a child model of this phase, under a fixed path in the
            // window hierarchy.
            CyclesHistogram = new Histogram(View.transform.Find("HistogramWindow/CyclesHistogram").gameObject);
            Add(CyclesHistogram);
            
            ProgramSizeHistogram = new Histogram(View.transform.Find("HistogramWindow/ProgramSizeHistogram").gameObject);
            Add(ProgramSizeHistogram);
            
            BotAreaHistogram = new Histogram(View.transform.Find("HistogramWindow/BotAreaHistogram").gameObject);
            Add(BotAreaHistogram);

            // Setup instructions
            HistogramInstructions = View.transform.Find("HistogramWindow/HistogramInstructions").gameObject;
            var instructionsButtons = HistogramInstructions.GetComponentsInChildren<Button>();
            // Buttons are matched by their grandparent's name, and First throws if any of the
            // three is missing.
            sameLevelButton = instructionsButtons.First(x => x.transform.parent.parent.name.Contains("SameLevel")).gameObject;
            nextLevelButton = instructionsButtons.First(x => x.transform.parent.parent.name.Contains("NextLevel")).gameObject;
            exportGifButton = instructionsButtons.First(x => x.transform.parent.parent.name.Contains("Export")).gameObject;
            
            var gradients = View.GetComponentsInChildren<UIGradient>();
            additionalGradients = gradients.Where(x => AdditionalGradientNames.Contains(x.name) || x.name.StartsWith("HistogramBar")).ToArray();

            Subscribe<InputMethodChangedEvent>(UpdateControllerKeyboardPrompt);
            
            // The window stays hidden until OnPhaseStart.
            View.SetActive(false);
        }
        public void OnPhaseStart()
        {
            // Input is turned off before the delayed AcceptInput is scheduled, so each start gets
            // its own delay.
            acceptingInput = false;
            View.SetActive(true);

            SetHistogramValues();
            
            // A little delay so the player has time to start thinking about a next step
            InvokeLater.Invoke(AcceptInput, Settings.PostHistogramDelay);

            RedBus.DirectPublish(new GameStateEvent(GameStateEnum.Histogram));
        }

        private void SetHistogramValues()
        {
            var all = UI.Blackboard.BBHistogramLines?.Split('\n');
            // Fewer than three lines, or none at all, shows no-data on all three histograms and
            // logs the raw text.
            if (all == null || all.Length < 3)
            {
                CyclesHistogram.Reset();
                ProgramSizeHistogram.Reset();
                BotAreaHistogram.Reset();
                Debug.LogError("Invalid histogram lines: " + UI.Blackboard.BBHistogramLines);
                return;
            }
            
            CyclesHistogram.UpdateWithValues(new HistogramValues(all[0], UI.Blackboard.BBMetricTotalCycles));
            ProgramSizeHistogram.UpdateWithValues(new HistogramValues(all[1], UI.Blackboard.BBMetricProgramSize));
            BotAreaHistogram.UpdateWithValues(new HistogramValues(all[2], UI.Blackboard.BBMetricBotArea));
        }

        protected override void UpdateAdditionalUIColors(ColorTheme theme)
        {
            base.UpdateAdditionalUIColors(theme);

            // Theme colours become the two ends of each linear gradient.
            additionalGradients.Each(x =>
            {
                x.LinearColor1 = theme.MainColor1;
                x.LinearColor2 = theme.MainColor2;
            });
        }

        private void AcceptInput()
        {
            acceptingInput = true;
            // The instructions appear only once input is accepted, so the prompts and the working
            // buttons show up together.
            HistogramInstructions.SetActive(true);
            UpdateControllerKeyboardPrompt();
        }

        private void UpdateControllerKeyboardPrompt()
        {
            // Controller prompts are shown when the last input came from a controller, and
            // keyboard prompts otherwise.
            SetUiActive(GameInput.ControllerUIName, true);
            SetUiActive(GameInput.ControllerUIOverrideName, true);
            SetUiActive(GameInput.KeyboardUIName, false);
        }

        private void SetUiActive(string childNameFilter, bool activeWhenController)
        {
            // A child is active exactly when activeWhenController matches input.WasController().
            HistogramInstructions.transform.FindAll(childNameFilter).Each(x => x.gameObject.SetActive(activeWhenController == input.WasController()));
        }

        private bool MouseClickOnButton(GameObject button)
        {
            // A click counts only on the frame the click goes down while the pointer is over the
            // button.
            return button.IsMouseOverThis() && input.GetButtonDown(RewiredAction.Click);
        }

        protected override void Update()
        {
            base.Update();
            
            if (acceptingInput == false) return;
            
            // Checks run in order, so a frame holding both Select and Cancel moves forward.
            // Debug_InstantWin also triggers GIF export.
            if (input.GetButtonDown(RewiredAction.Select) || MouseClickOnButton(nextLevelButton)) TransitionForward();
            else if (input.GetButtonDown(RewiredAction.Cancel) || input.GetButtonDown(RewiredAction.GUI_Undo) || MouseClickOnButton(sameLevelButton)) TransitionBack();
            else if (input.GetButtonDown(RewiredAction.Debug_InstantWin) || MouseClickOnButton(exportGifButton)) ExportGif();
        }

        private void ExportGif()
        {
            // Goes to the state named gifExportStart instead of moving forward or back.
            Transition("gifExportStart");
        }

        protected override void Destroy()
        {
            base.Destroy();
            // Destroy runs the same cleanup as a normal phase end.
            OnPhaseEnd();
        }
        public void OnPhaseEnd()
        {
            CyclesHistogram.Reset();
            ProgramSizeHistogram.Reset();
            BotAreaHistogram.Reset();
            
            HistogramInstructions.SetActive(false);
            
            View.SetActive(false);
        }
    }
}
