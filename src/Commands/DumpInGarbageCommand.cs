/*
 * Throws away the item the bot holds into a garbage object, as a reversible step. The held item is
 * cached on the first forward pass. Lerp slides it toward the garbage, and Exit sends it to the
 * graveyard. Undo brings it back at the garbage and returns it to the bot.
 */
using System.Linq;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.Models.Audio;
using UnityEngine;

namespace GameCore.Commands
{
    public class DumpInGarbageCommand : CookCommand
    {
        private CookObject child;

        private Vector3 start;
        private Vector3 end;

        public override string ToString()
        {
            return "Dump In Garbage";
        }

        public override bool IsValidNow(CookObject cookObject, RotationOverride rotationOverride = null)
        {
            // Needs a held item and at least one applicable garbage object.
            if (cookObject.Child == null)
                return false;
            return ApplicableCookObjects(cookObject).Any(x => x.CookDef.SpecialType == SpecialCookDefType.Garbage);
        }

        public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null)
        {
            // First throws when no garbage object is applicable, so Enter relies on IsValidNow
            // having held.
            var next = ApplicableCookObjects(cookObject).First(x => x.CookDef.SpecialType == SpecialCookDefType.Garbage);

            if (forward)
            {
                // Cached once, so a redo dumps the same item.
                if (child == null)
                    child = cookObject.Child;
                next.UsedThisTurn = true;
            }
            else
            {
                // Undo restores the item and places it at the garbage, so the animation starts
                // there.
                child.FromGraveyard();
                child.position = next.PositionForChild();
            }

            start = cookObject.PositionForChild();
            end = next.PositionForChild();
        }

        public override void Lerp(CookObject cookObject, float lerp)
        {
            child.position = Vector3.Lerp(start, end, lerp);
        }

        public override void Exit(CookObject cookObject, bool forward)
        {
            base.Exit(cookObject, forward);

            if (forward)
                child.ToGraveyard();
            else
                child.Parent = cookObject;
        }

        public override GameObject GetTimelineIconPrefab(Settings settings)
        {
            // Reuses the put-down icon.
            return settings.ActionIconPutDownPrefab;
        }
    }
}
