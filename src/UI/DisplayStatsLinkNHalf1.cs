/*
 * Works the same as the half-count display, except that a linked programmable counts as one plus
 * half its commands, as the label's formula states.
 */
using GameCore.Commands;
using GameCore.Core;
using GameCore.Events;
using GameCore.Models;
using System.Linq;
using UnityEngine;

namespace GameCore.UI
{
    public class DisplayStatsLinkNHalf1 : DisplayStatsProgramSize
    {
        public DisplayStatsLinkNHalf1(Transform parent) : base(parent, "", "", "PROGRAM\n(link=1+n/2)") { }

        protected override void UpdateProgramSize(ProgramSizeEvent pse)
        {
            var botList = CookObjects.AllProgrammablesOrdered().ToList();
            // A linked bot with 7 commands counts 1 + 7/2 = 1 + 3 = 4. A linked bot with no
            // commands still counts 1.
            int programSize = botList.Sum((x) => x.IsLinked ? 1 + x.CommandCount / 2 : x.CommandCount);
            valueText.text = programSize.ToString();
        }
    }
}
