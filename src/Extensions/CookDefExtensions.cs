/*
 * Helpers around CookDef: level limits from GameStateBlackboard's constraints, localised names,
 * and spawning scene objects paired two-way with a CookObject model. CreateIngredient builds a
 * platter showing the def's icon and registers the result with CookObjects, while both Create
 * overloads only instantiate the def's own prefab and wrap it. Recipe lookups go through
 * Settings.Instance.Recipes, and RawIngredients expands a def down to items that have no recipe.
 */
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.FSM;
using GameCore.Models;
using GameCore.UI;
using UnityEngine;
using UnityEngine.UI;


namespace GameCore.Extensions
{
  public static class CookDefExtensions
  {
    public static int MaxAllowed(this CookDef cookDef)
    {
      var constraint = GameStateBlackboard.Level.Constraints.FirstOrDefault(x => x.CookDef == cookDef);
      // Without a constraint entry there is no limit, reported as int.MaxValue; the first matching
      // constraint wins.
      return constraint != null ? constraint.Count : int.MaxValue;
    }
    
    public static string LocDisplayName(this CookDef cookDef)
    {
      return GameModel.LocDef($"Food/{cookDef.name}", cookDef.DisplayName);
    }
    
   
    /// <summary>
    /// Any limit of 99999 or more counts as unconstrained, so int.MaxValue from MaxAllowed reads as
    /// false.
    /// </summary>
    public static bool IsConstrained(this CookDef cookDef) => (cookDef.MaxAllowed() < 99999);
    /// <summary>
    /// e.g. a limit of 3 with 1 already counted leaves 2; an unconstrained def gives int.MaxValue
    /// minus the count.
    /// </summary>
    public static int RemainingAllowed(this CookDef cookDef) => (cookDef.MaxAllowed() - CookObjects.Count(cookDef));

    public static CookObject CreateIngredient(this CookDef cookDef, TilePosition tilePosition)
    {
      var platter = Object.Instantiate(Settings.Instance.PlatterPrefab);
      PopulateIcon(cookDef, platter.GetComponentsInChildren<RawImage>());

      var result = CookObjectFrom(cookDef, platter);
      CookObjects.Register(result);

      // Y is the spawned platter's own height, handed to the tile's position conversion.
      result.position = tilePosition.ToVector3(platter.transform.position.y); 
      
      return result;
    }
    
    public static CookObject Create(this CookDef cookDef, Vector3 position, Quaternion rotation)
    {
      var instance = Object.Instantiate(cookDef.Prefab);
      var result = CookObjectFrom(cookDef, instance);
      // Height comes from the prefab, so only the horizontal part of position is kept.
      result.position = position.WithY(cookDef.Prefab.transform.position.y);
      result.rotation = rotation;
      return result;
    }

    public static CookObject Create(this CookDef cookDef)
    {
      var instance = Object.Instantiate(cookDef.Prefab);
      var result = CookObjectFrom(cookDef, instance);
      return result;
    }

    private static CookObject CookObjectFrom(CookDef cookDef, GameObject instance)
    {
      // View and model hold each other, so either can reach the other after this call.
      var cookObjectView = instance.AddComponent<CookObjectView>();
      var cookObject = new CookObject(cookDef, cookObjectView) { Name = cookDef.name };
      cookObjectView.SetCookObject(cookObject);

      return cookObject;
    }

    public static IEnumerable<CookDef> RawIngredients(this CookDef cookDef)
    {
      var recipe = cookDef.ARecipe();
      // A def with no recipe is its own raw ingredient; otherwise each ingredient is expanded
      // recursively, duplicates dropped and the result sorted by name.
      return (recipe == null) 
        ? cookDef.Yield() 
        : recipe.Ingredients.SelectMany(x => x.RawIngredients()).Distinct().OrderBy(x => x.name);
    }
    
    public static RecipeDef ARecipe(this CookDef cookDef)
    {
      // First recipe that produces this def, or null when none does.
      return Settings.Instance.Recipes.FirstOrDefault(x => x.Result == cookDef);
    }

    public static bool PopulateIcon(this CookDef cookDef, RawImage[] rawImages)
    {
      // Only images whose name contains Frame stay enabled; the rest, MainForeground included,
      // start hidden.
      rawImages.Each(x => x.enabled = x.name.Contains("Frame"));
      var icon = cookDef.Icon;
      var mainForeground = rawImages.FirstOrDefault(x => x.name == "MainForeground");

      if (mainForeground == null) return false;
        
      // An icon whose name contains question is treated as no icon, so the foreground stays
      // hidden.
      if (icon.name.Contains("question")) icon = null;
      
      mainForeground.gameObject.SetActive(true);
      mainForeground.texture = icon;
      mainForeground.enabled = icon != null;
      Tooltip.Register(mainForeground.gameObject, cookDef.LocDisplayName());
      // True only when a real icon is shown; without an image named MainForeground it returns
      // false before any tooltip is registered.
      return mainForeground.enabled;
    }

    public static string NameForUndo(this CookDef cookDef, CookDef extraCookDef = null)
    {
      if (extraCookDef == null) return cookDef.LocDisplayName();
      // The localised pattern depends on whether this def is a producer, and the extra def's name
      // is formatted into it.
      var postfix = (cookDef.IsProducer ? "Undo/Operation/FoodNameProducer" : "Undo/Operation/FoodNameConsumer");
      return string.Format(GameModel.Loc(postfix), extraCookDef.LocDisplayName());
    }
  }
}
