/*
 * Buy step. It is valid only while the object holds nothing and a producer is in front of it, or
 * on its tile for same-tile commands. A forward entry spawns an ingredient of the producer's extra
 * def, or revives the one this command made before, and marks the producer as used this turn. Lerp
 * slides the ingredient from the producer to the object. Exit then parents it to the object going
 * forward, or sends it to the graveyard going backward.
 */
using System.Linq;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.Extensions;
using UnityEngine;
using EasingFunction = CookGame.Scripts.Misc.EasingFunction;

namespace GameCore.Commands {
  public class CookBuyCommand : CookCommand {
    CookDef cookDef;
    CookObject child;

    private Vector3 start;
    private Vector3 end;

    public override string ToString() {
      return "Buy";
    }

    public override bool IsValidNow(CookObject cookObject, RotationOverride rotationOverride = null) {
      if (cookObject.Child != null) return false;

      var objects = ApplicableCookObjects(cookObject);
      return objects.Any(x => x.CookDef.IsProducer);
    }

    public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null) {
      var objects = ApplicableCookObjects(cookObject);

      // Enter assumes IsValidNow held; otherwise found is null and the next line throws.
      CookObject found = objects.FirstOrDefault(x => x.CookDef.IsProducer);
      cookDef = found.ExtraCookDef;

      if (forward) {
        Models.Audio.Sounds.Play(Models.Audio.CynerioSfx.Buy, cookObject);

        // Each command instance creates its ingredient once and reuses it through the graveyard on
        // later forward steps.
        if (child == null) child = cookDef.CreateIngredient(cookObject.TilePositionForward);
        else child.FromGraveyard();

        found.UsedThisTurn = true;
      }

      // Both endpoints are set in both directions, so Lerp also works while stepping backward.
      start = found.PositionForChild();
      end = cookObject.PositionForChild();
    }

    public override void Exit(CookObject cookObject, bool forward) {
      base.Exit(cookObject, forward);
      if (forward) child.Parent = cookObject;
      else child.ToGraveyard();
    }

    public override GameObject GetTimelineIconPrefab(Settings settings) {
      return settings.ActionIconBuyPrefab;
    }

    public override void Lerp(CookObject cookObject, float lerp) {
      child.position = Vector3.Lerp(start, end, lerp);
    }
  }
}
