/*
 * Moves an item from the holder it sits on onto the bot as a reversible step. The first forward
 * Enter picks the item and remembers its old holder. Later passes reuse those two objects, so redo
 * and undo act on the same item. Lerp slides the item between the two holders' child positions,
 * and Exit reparents it for the direction played.
 */
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.Models.Audio;
using UnityEngine;

namespace GameCore.Commands
{
    public class CookPickUpCommand : CookCommand
    {
        /// <summary>
        /// The holder the item came from. It is set on forward Enter and read on undo.
        /// </summary>
        private CookObject previousParent;
        /// <summary>
        /// The item being carried. It is cached after the first forward pass.
        /// </summary>
        private CookObject child;

        private Vector3 start;
        private Vector3 end;

        public override string ToString()
        {
            return "Pick Up";
        }

        public override bool IsValidNow(CookObject cookObject, RotationOverride rotationOverride = null)
        {
            // A bot that already holds something cannot pick up.
            if (cookObject.Child != null)
                return false;
            // An item qualifies only if it can be picked up now and sits on a parent that allows
            // its child to be taken.
            return ApplicableCookObjects(cookObject)
                .Any(x => x.CanBePickedUpNow() && x.Parent != null && x.Parent.AllowsChildPickup());
        }

        public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null)
        {
            if (forward)
            {
                Sounds.Play(CynerioSfx.PickUp, cookObject);

                // The search runs only on the first forward pass, so a redo picks up the same item
                // again.
                if (child == null)
                    child = ApplicableCookObjects(cookObject)
                        .FirstOrDefault(x => x.CanBePickedUpNow() && x.Parent != null && x.Parent.AllowsChildPickup());

                previousParent = child.Parent;
                previousParent.UsedThisTurn = true;
            }

            // These lines run in both directions. The positions are recomputed each time, so the
            // animation follows where the holders are now.
            start = previousParent.PositionForChild();
            end = cookObject.PositionForChild();
        }

        public override void Exit(CookObject cookObject, bool forward)
        {
            base.Exit(cookObject, forward);

            // Parent changes only at Exit. During Lerp the item is moved by its position alone.
            if (forward)
                child.Parent = cookObject;
            else
                child.Parent = previousParent;
        }

        public override void Lerp(CookObject cookObject, float lerp)
        {
            child.position = Vector3.Lerp(start, end, lerp);
        }

        public override GameObject GetTimelineIconPrefab(Settings settings)
        {
            return settings.ActionIconPickUpPrefab;
        }
    }
}
