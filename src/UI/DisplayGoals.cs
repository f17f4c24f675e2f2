using System.Linq;
using CookGame.Scripts.Misc;
using CookGame.Scripts.Phases;
using GameCore.Events;
using GameCore.Extensions;
using GameCore.Models;
using TMPro;
using UnityEngine;

namespace GameCore.UI
{
    /// <summary>
    /// Shows the level goals, one Settings.StatsMetric row each (dish, made/quantity), and
    /// publishes AllRequirementsMetEvent once per run when every goal is met.
    /// </summary>
    public class DisplayGoals : WindowedGameModel
    {
        /// <summary>
        /// Copies of the level goals, so the Made counts never touch the originals.
        /// </summary>
        private LevelRequirement[] requirements;
        private bool allMetPublished;

        protected override void Init()
        {
            base.Init();
            Subscribe<GoalsUpdatedEvent>(OnGoalsUpdated);
            Subscribe<ClearMadeCountEvent>(OnClearMadeCount);
            Subscribe<CookItemSellEvent>(OnSell);
        }

        private void OnGoalsUpdated(GoalsUpdatedEvent evt)
        {
            requirements = evt.Requirements.Select(x => x.Copy()).ToArray();
            allMetPublished = false;
            EnsureProperUiCount(requirements.Length, Settings.StatsMetric);
            UpdateTexts();
        }

        private void OnClearMadeCount()
        {
            if (requirements == null)
                return;
            requirements.Each(x => x.Made = 0);
            allMetPublished = false;
            UpdateTexts();
        }

        /// <summary>
        /// Counts as FbFmodSounds does: capped at Quantity going up, no floor going back.
        /// </summary>
        private void OnSell(CookItemSellEvent evt)
        {
            if (requirements == null)
                return;
            var req = requirements.FirstOrDefault(x => x.Requirement == evt.CookDef);
            if (req != null)
                req.Made = Mathf.Min(req.Quantity, req.Made + (evt.Forward ? 1 : -1));
            UpdateTexts();

            if (allMetPublished || requirements.Any(x => x.Made < x.Quantity))
                return;
            allMetPublished = true;
            Publish(new AllRequirementsMetEvent());
        }

        private void UpdateTexts()
        {
            requirements.EachWithIndex((x, i) =>
            {
                var row = View.transform.GetChild(windowDecorationsCount + i);
                row.Find("StatLabel").GetComponent<TextMeshProUGUI>().text = x.Requirement.LocDisplayName();
                row.Find("StatValue").GetComponent<TextMeshProUGUI>().text = $"{x.Made}/{x.Quantity}";
            });
        }
    }
}
