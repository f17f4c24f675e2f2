/*
 * Shows the level's per-bot command cap on every program-size event. It hides the value's parent
 * object when that cap is zero or less.
 */
using CookGame.Scripts.Cook;
using GameCore.Events;
using GameCore.Extensions;
using GameCore.FSM;
using GameCore.FSM.Cook;
using GameCore.Models;
using GameCore.Movement;
using System.Linq.Expressions;
using UnityEngine;

namespace GameCore.UI
{
    public class DisplayStatsMaxCommands : DisplayStatsMetric
    {
        public DisplayStatsMaxCommands(Transform parent) : base(parent, "", "", "Max cmd/bot") { }

        protected override void Init()
        {
            base.Init();
            // The handler ignores the event's contents and rereads the blackboard's current level
            // each time it fires.
            Subscribe<ProgramSizeEvent>(UpdateMaxCmdTexts);
        }

        private void UpdateMaxCmdTexts()
        {
            var level = GameStateBlackboard.Level;
            valueText.text = level.MaxCmdSingleBot.ToString();
            valueText.transform.parent.gameObject.SetActive(level.MaxCmdSingleBot > 0);
        }
    }
}
