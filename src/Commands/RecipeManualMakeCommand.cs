/*
 * Advances the recipe of one applicable object that cycles through manual work. IsValidNow
 * requires the entity to carry nothing and some applicable object to be ready. Enter picks the
 * first ready object and counts a cycle for this turn, and a forward Exit marks the object's
 * parent used and counts down its remaining cycles. Going backward, Enter undoes both counters on
 * the same remembered object.
 */
using System.Linq;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using CookGame.Scripts.UI;
using GameCore.Core;
using GameCore.Models.PowerBar;
using UnityEngine;
using UnityEngine.UI;

namespace GameCore.Commands
{
    public class RecipeManualMakeCommand : CookCommand
    {
        /// <summary>
        /// Kept once chosen, so a backward Enter reverses the same object and a later forward Enter
        /// reuses it instead of searching again.
        /// </summary>
        private CookObject toAdvance;

        public override string ToString() => "Secondary advance";

        public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null)
        {
            if (forward)
            {
                if (toAdvance == null)
                    toAdvance = ApplicableCookObjects(cookObject).FirstOrDefault(x => x.ReadyForRecipeAdvance() && x.CyclesFromManual);
                toAdvance.IncrementCyclesDoneThisTurn(forward);
            }
            else
            {
                // Undoes the countdown from Exit, then the cycle counted in Enter.
                toAdvance.DecrementCyclesUntilReady(false);
                toAdvance.IncrementCyclesDoneThisTurn(false);
            }
        }

        public override void Lerp(CookObject cookObject, float lerp) { }

        public override void Exit(CookObject cookObject, bool forward)
        {
            base.Exit(cookObject, forward);
            if (forward)
            {
                toAdvance.Parent.UsedThisTurn = true;
                toAdvance.DecrementCyclesUntilReady(forward);
            }
        }

        public override GameObject GetTimelineIconPrefab(Settings settings)
        {
            return settings.ActionIconSecondaryPrefab;
        }

        public override bool IsValidNow(CookObject cookObject, RotationOverride rotationOverride = null) =>
            cookObject.Child == null && ApplicableCookObjects(cookObject).Any(x => x.ReadyForRecipeAdvance() && x.CyclesFromManual);
    }
}
