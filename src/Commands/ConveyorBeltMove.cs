/*
 * Conveyor step that delegates to whichever candidate action fits the object. On each forward
 * entry it builds fresh sell and put-down-then-secondary candidates and keeps the first one that
 * is valid. Enter, Lerp and Exit are passed to that delegate while the belt texture scrolls.
 * Forward exits push the delegate onto a history stack, and backward entries pop it. Stepping back
 * therefore replays exactly the command that was used going forward, so backward calls must mirror
 * earlier forward ones in reverse order.
 */
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Core;
using UnityEngine;

namespace GameCore.Commands {
  public class ConveyorBeltMove : CookCommand {
    private readonly List<CookCommand> previouslyWrapped = new List<CookCommand>();
    private readonly Material material;

    private CookCommand wrapped;
    private bool lastEnterWasForward;

    public ConveyorBeltMove(Material material) {
      this.material = material;
    }

    public override bool IsValidNow(CookObject cookObject, RotationOverride rotationOverride = null) {
      // A candidate counts as valid if it passes either with the object's own facing or with the
      // supplied rotation override.
      return CandidateCommands().Any(x => x.IsValidNow(cookObject) || x.IsValidNow(cookObject, rotationOverride));
    }

    public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null) {
      bool rotationOverrideForced = rotationOverride != null && rotationOverride.isForced;

      lastEnterWasForward = forward;
      if (forward) {
        wrapped = CandidateCommands().FirstOrDefault(x => x.IsValidNow(cookObject));
        // The override check is used when nothing is valid with the plain facing, or when the
        // caller forces the override. In both cases the override is then handed on to the
        // delegate.
        if ((wrapped == null) | rotationOverrideForced) {
          wrapped = CandidateCommands().FirstOrDefault(x => x.IsValidNow(cookObject, rotationOverride));
          rotationOverrideForced = true;
        }
      } else {
        // Last() throws on an empty history, so a backward Enter needs a matching earlier forward
        // Exit.
        wrapped = previouslyWrapped.Last();
        previouslyWrapped.RemoveAt(previouslyWrapped.Count - 1);
      }

      wrapped?.Enter(cookObject, forward, rotationOverrideForced ? rotationOverride : null);
    }

    private static CookCommand[] CandidateCommands() {
      return new CookCommand[] {
          new CookSellCommand(),
          new CookPutDownThenSecondaryCommand(),
      };
    }

    public override void Lerp(CookObject cookObject, float lerp) {
      wrapped?.Lerp(cookObject, lerp);

      if (material != null) {
        Vector2 offset = material.GetTextureOffset("_MainTex");
        // The offset accumulates across calls because each call reads the current value. Example:
        // lerp 0.5 with speed 2 moves the offset by -1 going forward and by +1 going backward.
        offset.y -= lerp * Settings.Instance.ConveyorBeltSpeed * (lastEnterWasForward ? 1 : -1);
        material.SetTextureOffset("_MainTex", offset);
      }
    }

    public override void Exit(CookObject cookObject, bool forward) {
      base.Exit(cookObject, forward);
      wrapped?.Exit(cookObject, forward);
      // Only forward exits are recorded, and a null delegate is recorded too. This keeps the stack
      // in step with the pops done by backward Enter.
      if (forward) previouslyWrapped.Add(wrapped);
      wrapped = null;
    }

    public override void Reset() {
      wrapped = null;
    }

    public override GameObject GetTimelineIconPrefab(Settings settings) {
      return Settings.Instance.ActionIconWaitPrefab;
    }
  }
}
