/*
 * Moves the item the bot holds onto an object that can accept it, as a reversible step. The held
 * item is cached on the first forward pass. The target is looked up again on every forward pass,
 * and on undo it is read from the item's current parent. Lerp slides the item between the bot and
 * the target, and Exit reparents it for the direction played.
 */
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.Models.Audio;
using UnityEngine;

namespace GameCore.Commands
{
    public class CookPutDownCommand : CookCommand
    {
        /// <summary>
        /// The object receiving the item. It is set in Enter for either direction.
        /// </summary>
        private CookObject nextParent;
        private CookObject child;

        private Vector3 start;
        private Vector3 end;

        public override string ToString()
        {
            return "Put Down";
        }

        public override bool IsValidNow(CookObject cookObject, RotationOverride rotationOverride = null)
        {
            // Valid only while the bot holds something and at least one applicable object reports
            // it can accept a child.
            return cookObject.Child == null
                ? false
                : ApplicableCookObjects(cookObject, rotationOverride).Any(x => x.CanAcceptChild());
        }

        public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null)
        {
            if (forward)
            {
                Sounds.Play(CynerioSfx.PutDown, cookObject);

                if (child == null)
                    child = cookObject.Child;
                // Picked again on every forward pass, so a redo goes to the first accepting object
                // at that time.
                nextParent = ApplicableCookObjects(cookObject, rotationOverride).FirstOrDefault(x => x.CanAcceptChild());

                nextParent.UsedThisTurn = true;
            }
            else
            {
                // On undo the item still sits on the object it was put on, so its parent is the
                // object to animate back from.
                nextParent = child.Parent;
            }

            start = cookObject.PositionForChild();
            end = nextParent.PositionForChild();
        }

        public override void Lerp(CookObject cookObject, float lerp)
        {
            child.position = Vector3.Lerp(start, end, lerp);
        }

        public override void Exit(CookObject cookObject, bool forward)
        {
            base.Exit(cookObject, forward);

            // Parent switches only here, after the animation, to the target on forward play or
            // back to the bot on undo.
            if (forward)
                child.Parent = nextParent;
            else
                child.Parent = cookObject;
        }

        public override GameObject GetTimelineIconPrefab(Settings settings)
        {
            return settings.ActionIconPutDownPrefab;
        }
    }
}
