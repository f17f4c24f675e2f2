/*
 * Base for timeline commands, which act on a cook object in three phases. Enter fixes the
 * endpoints for a direction, Lerp interpolates between them, and Exit finishes the step and
 * updates drone battery. Forward and Backward run all three phases instantly for commands that
 * respond to forward; for other commands they only update the battery. A command saves as a single
 * factory letter, prefixed by "g" when it is generated. RotationOverride carries an alternate
 * facing that validity checks can try.
 */
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.Extensions;
using UnityEngine;
using EasingFunction = CookGame.Scripts.Misc.EasingFunction;

namespace GameCore.Commands {
  public class RotationOverride {
    /// <summary>
    /// This is the relative rotation from fromQ to toQ. Forcing it makes ConveyorBeltMove validate
    /// with the override and always pass it on.
    /// </summary>
    public static RotationOverride ForcedFromTo(Quaternion fromQ, Quaternion toQ) => new RotationOverride {
        rotation = Quaternion.Inverse(fromQ) * toQ, isForced = true,
    };

    /// <summary>
    /// Left and Right are shared static instances, so any change to their fields affects every
    /// user.
    /// </summary>
    public static RotationOverride Left = new RotationOverride() {
        rotation = Quaternion.Euler(0, 270, 0),
    };

    public static RotationOverride Right = new RotationOverride() {
        rotation = Quaternion.Euler(0, 90, 0),
    };

    public Quaternion rotation;
    public bool isForced;
  }

  public abstract class CookCommand {
    public bool Generated;
    public bool OperatesOnSameTile;

    public abstract void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null);
    public abstract void Lerp(CookObject cookObject, float lerp);
    public abstract GameObject GetTimelineIconPrefab(Settings settings);

    public CookCommand MakeGenerated(bool generated) {
      Generated = generated;
      return this;
    }

    public bool IsGeneratedWait => Generated && this is CookWaitCommand;

    public virtual CookCommand Duplicate(LinkInfo linkInfo) {
      var factory = new CookEntityFactory();
      // The copy is made by round-tripping through the letter code. It keeps only the type,
      // whatever its letter encodes, and the Generated flag. A command whose letter
      // CommandForLetter cannot decode comes back as a wait.
      var cookCommand = factory.CommandForLetter(factory.LetterForCommand(this));
      cookCommand.Generated = Generated;
      return cookCommand;
    }

    /// <summary>
    /// Example: a generated wait saves as "gW", and a user-placed move saves as " M".
    /// </summary>
    public string ToSave => (Generated ? "g" : " ") + new CookEntityFactory().LetterForCommand(this);

    protected static int BotIndex(CookObject cookObject) {
      return CookObjects.Programmables().ToList().IndexOf(cookObject.Entity);
    }

    protected IEnumerable<CookObject> ApplicableCookObjects(CookObject cookObject, RotationOverride rotationOverride = null) {
      return OperatesOnSameTile ? CookObjects.OnSameTile(cookObject) : CookObjects.InFrontOf(cookObject, rotationOverride);
    }

    public virtual EasingFunction.Ease Easing() {
      return Settings.Instance.IngredientEasing;
    }

    public virtual bool ShouldPerform() {
      return true;
    }

    public virtual void Exit(CookObject cookObject, bool forward) {
      UpdateBattery(cookObject, forward);
    }

    private void UpdateBattery(CookObject cookObject, bool forward) {
      // Battery is tracked only for drone entities whose def has a positive battery capacity.
      if (cookObject.CookDef.MaxBatteryLevel <= 0 ||
          !(cookObject.Entity is DroneCookEntity)) return;

      // A drone generic action that could charge adds the charge rate; any other command costs one
      // unit. Backward negates the delta, so a forward step followed by a backward step restores
      // the level, for example +3 then -3.
      int delta = this is DroneGenericCommand && new DroneChargeCommand().IsValidNow(cookObject)
          ? Settings.Instance.DroneChargePerCycle
          : -1;

      cookObject.BatteryLevel = cookObject.BatteryLevel + (delta * (forward ? 1 : -1));
    }

    public virtual void AdjustTimelineItem(GameObject icon) { }

    public virtual Texture GetTimelineIcon(Settings settings) {
      return null;
    }

    public virtual bool RespondsToForward() {
      return false;
    }

    public void Forward(CookObject cookObject) {
      // A step whose command does not respond to forward still uses battery.
      if (!RespondsToForward()) {
        UpdateBattery(cookObject, true);
      } else {
        Enter(cookObject, true);
        Lerp(cookObject, 1);
        Exit(cookObject, true);
      }
    }

    public void Backward(CookObject cookObject) {
      if (!RespondsToForward()) {
        UpdateBattery(cookObject, false);
      } else {
        Enter(cookObject, false);
        // Lerping to 0 leaves the object at the start endpoint that the backward Enter computed.
        Lerp(cookObject, 0);
        Exit(cookObject, false);
      }
    }

    public virtual void Reset() {
    }

    public virtual bool IsValidNow(CookObject cookObject, RotationOverride rotationOverride = null) {
      return true;
    }
  }
}
