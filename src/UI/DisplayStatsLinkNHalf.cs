/*
 * Displays a program-size metric in which each linked programmable counts at half its command
 * count. It sums this over all programmables and writes the total to the value text whenever the
 * base class calls UpdateProgramSize.
 */
using GameCore.Commands;
using GameCore.Core;
using GameCore.Events;
using GameCore.Models;
using System;
using System.Linq;
using UnityEngine;

namespace GameCore.UI
{
    public class DisplayStatsLinkNHalf : DisplayStatsProgramSize
    {
        public DisplayStatsLinkNHalf(Transform parent) : base(parent, GameModel.Loc("UI/Metric/Name/ProgramSize"), GameModel.Loc("UI/Metric/Description/ProgramSize"), GameModel.Loc("UI/Metric/Name/ProgramSize").ToUpper()) { }

        protected override void UpdateProgramSize(ProgramSizeEvent pse)
        {
            var botList = CookObjects.AllProgrammablesOrdered().ToList();
            // Integer division rounds down: a linked bot with 7 commands counts 3, and an unlinked
            // one with 7 counts 7, for a total of 10.
            int programSize = botList.Sum((x) => x.IsLinked ? x.CommandCount / 2 : x.CommandCount);
            valueText.text = programSize.ToString();
        }
    }
}
