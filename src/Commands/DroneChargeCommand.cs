/*
 * A drone step with no motion and no state change: Enter and Lerp are empty. It is valid only when
 * the drone holds nothing, is not lifted, and shares its tile with an object whose definition is a
 * charger.
 */
using System.Linq;
using CookGame.Scripts.Misc;
using UnityEngine;
using GameCore.Commands;
using GameCore.Core;

namespace GameCore.Commands
{
    public class DroneChargeCommand : CookCommand
    {
        public override bool IsValidNow(CookObject cookObject, RotationOverride rotationOverride = null)
        {
            return cookObject.Child == null && !DroneCookEntity.AsDroneBot(cookObject).IsLifted() &&
                   CookObjects.OnSameTile(cookObject).Any(x => x.CookDef.IsCharger);
        }

        public override bool RespondsToForward()
        {
            return true;
        }

        public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null)
        {
        }

        public override void Lerp(CookObject cookObject, float lerp)
        {
        }

        public override GameObject GetTimelineIconPrefab(Settings settings)
        {
            // The prefab comes from Settings.Instance rather than from the settings argument.
            return Settings.Instance.ActionChargePrefab;
        }
    }
}
