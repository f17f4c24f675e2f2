/*
 * Shows gameplay statistics as rows of metric widgets. DisplayStats adds three metrics under its
 * own view during Init: cycles, a program-size variant and rectangular bot area. Each
 * DisplayStatsMetric instantiates the Settings.StatsMetric prefab in its constructor, then in Init
 * fills the label, finds the value text and registers tooltips. Subclasses then subscribe to
 * playback, goal and object events and rewrite the value text from the event or from a scan of
 * CookObjects. Several area metrics accumulate across cycles and reset on cycle 0 or on a goals
 * update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Debugging;
using CookGame.Scripts.Misc;
using DG.Tweening;
using GameCore.Commands;
using GameCore.Core;
using GameCore.Events;
using GameCore.FSM;
using GameCore.Misc;
using GameCore.Models;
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

        private void AddTutorialMetrics()
        {
            // Created in Init because they need View.transform as their parent; the metrics kept
            // in fields back the two Displayed getters.
            cyclesMetric = new DisplayStatsCycles(View.transform);
            Add(cyclesMetric);
            programMetric = new DisplayStatsLinkNHalf(View.transform);
            Add(programMetric);
            Add(new DisplayStatsRectangularBotArea(View.transform));
        }

        /// <summary>
        /// These getters read the metrics created in Init, so they rely on Init having run.
        /// </summary>
        public string DisplayedCycles => cyclesMetric.DisplayedValue;
        public string DisplayedProgramSize => programMetric.DisplayedValue;
    }

    public abstract class DisplayStatsMetric : GameModel
    {
        private readonly string label;
        protected TextMeshProUGUI valueText;
        private string tooltipTitle;
        private string tooltipText;

        protected DisplayStatsMetric(Transform parent, string label, string tooltipTitle, string tooltipText) : base(true)
        {
            this.label = label;
            this.tooltipTitle = tooltipTitle;
            this.tooltipText = tooltipText;
            // The view exists from construction, so Init can name it and look up its children.
            View = UnityEngine.Object.Instantiate(Settings.StatsMetric, parent.transform);
        }

        protected override void Init()
        {
            base.Init();

            View.name = label;

            // Expects the prefab to have children named StatLabel and StatValue carrying
            // TextMeshProUGUI components.
            var labelText = View.transform.Find("StatLabel").GetComponent<TextMeshProUGUI>();
            labelText.text = label;
            valueText = View.transform.Find("StatValue").GetComponent<TextMeshProUGUI>();

            // Label and value share one tooltip, so hovering either shows it.
            Tooltip.Register(labelText.gameObject, tooltipTitle, tooltipText);
            Tooltip.Register(valueText.gameObject, tooltipTitle, tooltipText);
        }

        protected override void Destroy()
        {
            base.Destroy();
            // Removes the instantiated prefab after base cleanup.
            UnityEngine.Object.Destroy(View.gameObject);
        }

        public string DisplayedValue => valueText.text;
    }

    public class DisplayStatsCycles : DisplayStatsMetric
    {
        public DisplayStatsCycles(Transform parent) : base(
            parent,
            Loc("UI/Metric/Name/Cycles").ToUpper(),
            Loc("UI/Metric/Name/Cycles"), Loc("UI/Metric/Description/Cycles")) { }

        protected override void Init()
        {
            base.Init();
            Subscribe<PlaybackCyclesEvent>(x => valueText.text = x.Cycles.ToString());
        }
    }

    public class DisplayStatsFreshness : DisplayStatsMetric
    {
        /// <summary>
        /// Maps a cycle number to the count of pickable objects seen at that cycle.
        /// </summary>
        private Dictionary<int, int> activeIngredients = new Dictionary<int, int>();

        public DisplayStatsFreshness(Transform parent) : base(parent, "STALENESS", "", "") { }

        protected override void Init()
        {
            base.Init();
            Subscribe<PlaybackCyclesEvent>(OnCyclesChanged);
            Subscribe<GoalsUpdatedEvent>(OnGoalsUpdated);
        }

        private void OnGoalsUpdated(GoalsUpdatedEvent evt)
        {
            activeIngredients.Clear();
        }

        private void OnCyclesChanged(PlaybackCyclesEvent pce)
        {
            // Repeating a cycle overwrites its entry instead of adding; e.g. 3, 3 and 2 pickable
            // objects at cycles 1, 2 and 3 show 8.
            activeIngredients[pce.Cycles] = CookObjects.All(x => x.CookDef.CanBePickedUp).Count();
            valueText.text = activeIngredients.Values.Sum().ToString();
        }
    }

    public class DisplayStatsRectangularArea : DisplayStatsMetric
    {
        private int minX;
        private int maxX;
        private int minY;
        private int maxY;

        public DisplayStatsRectangularArea(Transform parent, string tooltipTitle, string tooltipText, string label = "AREA\n(rectangular)") : base(parent, label, tooltipTitle, tooltipText) { }

        protected override void Init()
        {
            base.Init();
            Subscribe<PlaybackCyclesEvent>(OnCyclesChanged);
            Subscribe<ObjectAddedOrRemovedEvent>(OnObjectAddedOrRemoved);
            Subscribe<ObjectMovedEvent>(OnObjectMoved);
            // A goals update resets the bounds and shows 0.
            Subscribe<GoalsUpdatedEvent>(ClearMinMaxXY);
        }

        private void OnObjectMoved()
        {
            // Moves and additions or removals reset the bounds, so the area reflects current
            // positions only.
            UpdateBotArea(true);
        }

        private void OnObjectAddedOrRemoved()
        {
            UpdateBotArea(true);
        }

        private void ClearMinMaxXY()
        {
            // Sentinel bounds that any tile coordinate within ±1000 replaces on the first Min/Max.
            minX = 1000;
            minY = 1000;
            maxX = -1000;
            maxY = -1000;
            valueText.text = "0";
        }

        private void OnCyclesChanged(PlaybackCyclesEvent pce)
        {
            // Cycle 0 restarts the bounds; later cycles widen them, so the area covers everywhere
            // matching objects have been since the last reset.
            var clear = pce.Cycles == 0;
            UpdateBotArea(clear);

        }

        private void UpdateBotArea(bool clearXY)
        {
            if (clearXY) ClearMinMaxXY();

            var all = CookObjects.All(Filter());
            // With no matching objects, nothing is published and the displayed value stays as it
            // was.
            if (all.Any())
            {
                minX = Mathf.Min(minX, all.Min(x => x.TilePositionCurrent.x));
                maxX = Mathf.Max(maxX, all.Max(x => x.TilePositionCurrent.x));
                minY = Mathf.Min(minY, all.Min(x => x.TilePositionCurrent.y));
                maxY = Mathf.Max(maxY, all.Max(x => x.TilePositionCurrent.y));

                // Inclusive tile span, e.g. x from 2 to 4 and y from 0 to 1 gives 3*2=6.
                var metricBotArea = (maxX - minX + 1) * (maxY - minY + 1);
                Publish(new BotAreaMetricEvent(metricBotArea));
                valueText.text = metricBotArea.ToString();
            }
        }

        /// <summary>
        /// Chooses which objects are measured; the bot subclass restricts it to bots.
        /// </summary>
        protected virtual Func<CookObject, bool> Filter()
        {
            return null;
        }
    }

    public class DisplayStatsRectangularBotArea : DisplayStatsRectangularArea
    {
        public DisplayStatsRectangularBotArea(Transform parent) : base(parent, Loc("UI/Metric/Name/RectBotArea"),
            Loc("UI/Metric/Description/RectBotArea"), Loc("UI/Metric/Name/RectBotArea").ToUpper()) { }

        protected override Func<CookObject, bool> Filter()
        {
            return x => x.CookDef.IsBot;
        }
    }

    public class DisplayStatsSingularArea : DisplayStatsMetric
    {
        /// <summary>
        /// Used as a set of tiles ever occupied; the stored value is always true, and only Count is
        /// read.
        /// </summary>
        private Dictionary<TilePosition, bool> areaMap = new Dictionary<TilePosition, bool>();

        public DisplayStatsSingularArea(Transform parent) : base(parent, "AREA\n(singular)", "", "") { }

        protected override void Init()
        {
            base.Init();
            Subscribe<PlaybackCyclesEvent>(OnCyclesChanged);
            Subscribe<GoalsUpdatedEvent>(OnGoalsUpdated);
        }

        private void OnGoalsUpdated()
        {
            areaMap.Clear();
        }

        private void OnCyclesChanged(PlaybackCyclesEvent pce)
        {
            // Counts distinct tiles occupied by any object since cycle 0 or the last goals update.
            if (pce.Cycles == 0) areaMap.Clear();

            CookObjects.All().Each(x => areaMap[x.TilePositionCurrent] = true);
            
            valueText.text = areaMap.Count.ToString();
        }
    }

    public class DisplayStatsBotTraveledArea : DisplayStatsMetric
    {
        private Dictionary<TilePosition, bool> areaMap = new Dictionary<TilePosition, bool>();

        public DisplayStatsBotTraveledArea(Transform parent) :
            base(parent, "AREA\n(bot touched)", "", "") { }

        protected override void Init()
        {
            base.Init();
            Subscribe<PlaybackCyclesEvent>(OnCyclesChanged);
            Subscribe<GoalsUpdatedEvent>(OnGoalsUpdated);
        }

        private void OnGoalsUpdated()
        {
            areaMap.Clear();
        }

        private void OnCyclesChanged(PlaybackCyclesEvent pce)
        {
            if (pce.Cycles == 0) areaMap.Clear();

            // Same accumulation as the singular area, but only tiles bots have stood on.
            CookObjects.All(x => x.CookDef.IsBot).Each(x => areaMap[x.TilePositionCurrent] = true);

            valueText.text = areaMap.Count.ToString();
        }
    }

    public class DisplayStatsProgramSize : DisplayStatsMetric
    {
        public DisplayStatsProgramSize(Transform parent, string tooltipTitle, string tooltipText, string label = "PROGRAM") : base(parent, label, tooltipTitle, tooltipText)
        {
        }

        protected override void Init()
        {
            base.Init();
            Subscribe<ProgramSizeEvent>(UpdateProgramSize);
        }

        protected virtual void UpdateProgramSize(ProgramSizeEvent pse)
        {
            var maxProgramSize = GameStateBlackboard.Level.MaxCmdAllBots;
            // Shows "size/max" when the level sets a positive limit, else just the size; e.g. 7
            // with limit 10 gives "7/10", with limit 0 gives "7".
            valueText.text = $"{pse.ProgramSize}{(maxProgramSize > 0 ? "/" + maxProgramSize : "")}";
        }
    }
    
    public class DisplayStatsLink0 : DisplayStatsProgramSize
    {
        public DisplayStatsLink0(Transform parent) : base(parent, "", "", "PROGRAM\n(link=0)") { }

        protected override void UpdateProgramSize(ProgramSizeEvent pse)
        {
            var all = CookObjects.AllProgrammablesOrdered().ToList();
            // Ignores the event's value and recounts: linked programmables add 0, others their
            // command count; e.g. counts 4, 3 (linked) and 2 give 6.
            var result = all.Sum(x => x.IsLinked ? 0 : x.CommandCount);

            valueText.text = result.ToString();
        }
    }

    public class DisplayStatsLink1 : DisplayStatsProgramSize
    {
        public DisplayStatsLink1(Transform parent) : base(parent, "", "", "PROGRAM\n(link=1)") { }

        protected override void UpdateProgramSize(ProgramSizeEvent pse)
        {
            var all = CookObjects.AllProgrammablesOrdered().ToList();
            // Linked programmables count as one each; the same 4, 3 (linked) and 2 give 7.
            var result = all.Sum(x => x.IsLinked ? 1 : x.CommandCount);

            valueText.text = result.ToString();
        }
    }
}
