/*
 * Turns the stack of ingredients in front of the bot into a recipe's result, or back into the
 * recipe's ingredients at a demake station, as a reversible step. IsValidNow checks that a
 * required recipe matches the applicable objects other than tables and bots, and that none of them
 * is still counting down cycles. Enter and Lerp do nothing, so all the work happens in Exit. The
 * first forward Exit builds new ingredient objects and sends the original bottom ingredient to the
 * graveyard. Later passes only swap the old and new stacks in and out of the graveyard.
 */
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.Extensions;
using GameCore.Models.Audio;
using UnityEngine;

namespace GameCore.Commands
{
    public class CookSecondaryActionCommand : CookCommand
    {
        /// <summary>
        /// The lowest ingredient of the original stack, the one resting on the holder. Once it is
        /// set, ApplyForward takes the replay branch.
        /// </summary>
        private CookObject oldLastIngredient;
        /// <summary>
        /// The first ingredient created, which is the bottom of the new stack.
        /// </summary>
        private CookObject newLastIngredient;
        private RecipeDef recipe;

        public override string ToString()
        {
            return "Secondary action";
        }

        public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null)
        {
        }

        public override void Lerp(CookObject cookObject, float lerp)
        {
        }

        public override void Exit(CookObject cookObject, bool forward)
        {
            base.Exit(cookObject, forward);
            if (forward)
                ApplyForward(cookObject);
            else
                ApplyBackward();
        }

        public override GameObject GetTimelineIconPrefab(Settings settings)
        {
            return settings.ActionIconSecondaryPrefab;
        }

        public override bool IsValidNow(CookObject cookObject, RotationOverride rotationOverride = null)
        {
            var list = ApplicableCookObjects(cookObject)
                .Where(x => !x.CookDef.IsTable && !x.CookDef.IsBot);

            // Any ingredient still needing cycles blocks the action.
            if (list.Any(x => x.CyclesUntilReady > 0))
                return false;

            var cookDefs = list.Select(x => x.CookDef)
                .ToList();

            var recipeDef = RecipesInfo.AllRequiredRecipes().FirstOrDefault(x => x.Matches(cookDefs));
            return recipeDef != null;
        }

        public void ApplyForward(CookObject cookObject)
        {
            if (oldLastIngredient == null)
            {
                var tables = ApplicableCookObjects(cookObject);

                // Starts at an item that can be picked up and has nothing on it, which is the top
                // of a stack.
                var child = tables.FirstOrDefault(x => x.CookDef.CanBePickedUp && x.Child == null);

                var cookDefs = new List<CookDef>();

                // Walks downward through the parents and collects the definitions from top to
                // bottom. For a tomato on bread on a table, cookDefs becomes [tomato, bread],
                // oldLastIngredient ends as bread, and the walk stops at the table.
                while (child != null && child.CookDef.CanBePickedUp)
                {
                    cookDefs.Add(child.CookDef);
                    if (child.Parent != null && child.CookDef.CanBePickedUp)
                        oldLastIngredient = child;
                    child = child.Parent;
                }

                // The holder joins the match when it can hold objects, giving [tomato, bread,
                // table] in the example above.
                if (child != null && child.CookDef.CanHoldObject)
                    cookDefs.Add(child.CookDef);

                recipe = RecipesInfo.AllRequiredRecipes().FirstOrDefault(x => x.Matches(cookDefs));
                if (recipe == null)
                {
                    Debug.LogError("No recipe");
                    // Cleared so that a later call searches again instead of replaying.
                    oldLastIngredient = null;
                    return;
                }

                // The holder is read before the bottom ingredient goes to the graveyard.
                var parent = oldLastIngredient.Parent;

                oldLastIngredient.ToGraveyard();

                // Demake is chosen when any collected definition, including the holder's, is a
                // demake station.
                if (cookDefs.Any(x => x.IsDemakeStation))
                    SecondaryActionDemakeRecipe(cookObject, parent);
                else
                    SecondaryActionMakeRecipe(cookObject, parent);
            }
            else
            {
                oldLastIngredient.ToGraveyard();
                newLastIngredient.FromGraveyard();
            }
        }

        private void SecondaryActionMakeRecipe(CookObject cookObject, CookObject parent)
        {
            // Stacks ResultCount copies of the result onto the holder, each copy on top of the
            // previous one. Only the topmost copy gets the recipe's cycle values and the start
            // sound. With ResultCount 2, the first copy sits on the holder and becomes
            // newLastIngredient, and the second sits on it and carries the cycles.
            var last = parent;

            for (var i = 0; i < recipe.ResultCount; i++)
            {
                var ingredient = recipe.Result.CreateIngredient(cookObject.TilePositionForward);
                // Each new item copies the removed ingredient's rotation, including its parent's
                // part.
                ingredient.rotation = oldLastIngredient.rotationIncludingParent;

                ingredient.Parent = last;

                if (i == recipe.ResultCount - 1)
                {
                    ingredient.CyclesUntilReady = recipe.Cycles;
                    ingredient.CyclesFromAuto = recipe.Auto;
                    ingredient.CyclesFromManual = recipe.Manual;

                    Sounds.Play(CynerioSfx.RecipeStartAll, cookObject);
                }

                ingredient.UpdateCyclesAndFreshnessDisplay();

                last = ingredient;

                if (newLastIngredient == null)
                    newLastIngredient = ingredient;
            }
        }

        private void SecondaryActionDemakeRecipe(CookObject cookObject, CookObject parent)
        {
            var last = parent;

            // Recreates the recipe's ingredients in order, with CountFor(i) copies of ingredient
            // i, each stacked on the previous one. The cycle values go to the last item created.
            for (var i = 0; i < recipe.Ingredients.Length; i++)
            {
                var cookDef = recipe.Ingredients[i];
                var count = recipe.CountFor(i);
                for (var j = 0; j < count; j++)
                {
                    var ingredient = cookDef.CreateIngredient(cookObject.TilePositionForward);
                    ingredient.rotation = oldLastIngredient.rotationIncludingParent;
                    ingredient.Parent = last;
                    ingredient.UpdateCyclesAndFreshnessDisplay();

                    last = ingredient;
                    if (newLastIngredient == null)
                        newLastIngredient = ingredient;
                }
            }

            last.CyclesUntilReady = recipe.Cycles;
            last.CyclesFromAuto = recipe.Auto;
            last.CyclesFromManual = recipe.Manual;

            last.UpdateCyclesAndFreshnessDisplay();
        }

        /// <summary>
        /// Swaps the new stack out and the original stack back in; nothing when no recipe was made.
        /// </summary>
        public void ApplyBackward()
        {
            // Both sides are null when no recipe was made, so undo then changes nothing.
            newLastIngredient?.ToGraveyard();
            oldLastIngredient?.FromGraveyard();
        }
    }
}
