using GameCore.Core;
using GameCore.Events;
using GameCore.Extensions;
using GameCore.FSM;
using GameCore.FSM.Cook;
using GameCore.Models;
using GameCore.Movement;
using StaticCore.Mediation;
using TMPro;
using UnityEngine;

namespace GameCore.UI
{
    public class DisplayStats : WindowedGameModel
    {
        private DisplayStatsCycles cyclesMetric;
        private DisplayStatsProgramSize programMetric;

        public DisplayStats() : base(true)
        {
        }

        protected override void Init()
        {
            base.Init();
            AddTutorialMetrics();
        }

        /// <summary>
        /// Keeps references to the cycles and program metrics so the displayed values can be read
        /// back, and the area metric is added without one.
        /// </summary>
        private void AddTutorialMetrics()
        {
            cyclesMetric = new DisplayStatsCycles(View.transform);
            Add(cyclesMetric);
            // The program size shown here uses the linked half-count rule, not the plain command
            // count.
            programMetric = new DisplayStatsLinkNHalf(View.transform);
            Add(programMetric);
            Add(new DisplayStatsRectangularBotArea(View.transform));
        }

        /// <summary>
        /// These throw if read before Init has built the metrics.
        /// </summary>
        public string DisplayedCycles => cyclesMetric.DisplayedValue;
        public string DisplayedProgramSize => programMetric.DisplayedValue;
    }
}
