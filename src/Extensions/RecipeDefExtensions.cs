/*
 * Checks whether a list of cook defs fits a recipe, counting one extra slot for the station, and
 * lists every recipe needed to build a result.
 */
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;

namespace GameCore.Extensions
{
  public static class RecipeDefExtensions
  {
    public static bool MatchesDemake(this RecipeDef recipeDef, List<CookDef> cookDefs)
    {
      // e.g. ResultCount 2 needs three items, and each item that is not a demake station must be
      // the result.
      if (cookDefs.Count != recipeDef.ResultCount + 1) return false;
      return cookDefs.Where(x => !x.IsDemakeStation).All(x => x == recipeDef.Result);
    }
    
    public static bool Matches(this RecipeDef recipeDef, List<CookDef> cookDefs)
    {
      if (cookDefs.Any(x => x.IsDemakeStation)) 
        return recipeDef.MatchesDemake(cookDefs);

      var ingredientCount = 0;
      // Each ingredient must appear exactly its count; counts 2 and 1 need two of the first, one
      // of the second and the station, four in all.
      for(var i = 0; i < recipeDef.Ingredients.Length; i++)
      {
        var ingredient = recipeDef.Ingredients[i];
        var countForIngredient = recipeDef.CountFor(i);
        if (cookDefs.Count(x => x == ingredient) != countForIngredient)
          return false;
        ingredientCount += countForIngredient;
      }
      if (ingredientCount + 1 != cookDefs.Count) return false;
        
      return cookDefs.Contains(recipeDef.Station);
    }
    
    public static List<RecipeDef> RequiredRecipes(this RecipeDef recipeDef)
    {
      var ingredients = new List<CookDef> {recipeDef.Result};
      var index = 0;
      var recipeDefs = new List<RecipeDef>();

      // Each ingredient is expanded once; new ones go right after the current position and later
      // recipes go in front, so the result's own recipe ends up last.
      while (index < ingredients.Count)
      {
        var aCookDef = ingredients[index];
        index++;
        var aRecipe = aCookDef.ARecipe();
        if (aRecipe == null) 
          continue;
        recipeDefs.Insert(0, aRecipe);
        aRecipe.Ingredients.Each(x =>
        {
          if (!ingredients.Contains(x))
            ingredients.Insert(index, x);
        });
      }

      return recipeDefs;
    }
  }
}
