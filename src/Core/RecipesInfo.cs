/*
 * Builds the current level's recipe, raw-ingredient and station lists from the global recipe
 * settings. Recipes whose result is a level requirement or a custom producer are the roots, and
 * every other query expands from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Extensions;
using GameCore.FSM;

namespace GameCore.Core
{
    internal static class RecipesInfo
    {
        /// <summary>
        /// Re-evaluated on every access, so it always reflects the level currently on the
        /// blackboard.
        /// </summary>
        public static IEnumerable<RecipeDef> RequiredRecipes =>
            Settings.Instance.Recipes.Where(x => GameStateBlackboard.Level.Requirements.Any(y => y.Requirement == x.Result) || GameStateBlackboard.Level.CustomProducers.Contains(x.Result));

        public static IEnumerable<CookDef> AllRawIngredients() {
            return RequiredRecipes.SelectMany((x) => x.Ingredients.SelectMany(y => y.RawIngredients()));
        }

        public static IEnumerable<CookDef> AllStations()
        {
            // Reversing before Distinct keeps each station's last position in the expanded recipe
            // order and lists the stations from the end.
            return AllRequiredRecipes().Select(x => x.Station).Reverse().Distinct();
        }

        public static IEnumerable<RecipeDef> AllRequiredRecipes()
        {
            return RequiredRecipes.SelectMany(x => x.RequiredRecipes()).DistinctPreservingOrder();
        }
    }
}
