using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.Events;
using GameCore.Extensions;
using GameCore.Models;
using TMPro;

namespace GameCore.UI
{
    /// <summary>
    /// Shows the recipes the level needs, one Settings.StatsMetric row each (result, then
    /// ingredients and station). The tutorial shows, hides and points tooltips at it.
    /// </summary>
    public class DisplayRecipes : WindowedGameModel
    {
        protected override void Init()
        {
            base.Init();
            Subscribe<GoalsUpdatedEvent>(ShowRecipes);
        }

        private void ShowRecipes()
        {
            var recipes = RecipesInfo.AllRequiredRecipes().ToArray();
            EnsureProperUiCount(recipes.Length, Settings.StatsMetric);
            recipes.EachWithIndex((x, i) =>
            {
                var row = View.transform.GetChild(windowDecorationsCount + i);
                row.Find("StatLabel").GetComponent<TextMeshProUGUI>().text = x.Result.LocDisplayName();
                row.Find("StatValue").GetComponent<TextMeshProUGUI>().text = $"{string.Join(" + ", x.Ingredients.Select(y => y.LocDisplayName()))} @ {x.Station.LocDisplayName()}";
            });
        }
    }
}
