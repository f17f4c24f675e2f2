/*
 * Moves whatever a teleport holds to the next teleport in the shared list, or to the previous one
 * when stepping backward, wrapping at either end. Enter picks the target and sets a sinking or
 * rising path. Lerp animates the item between the two teleports by swapping the path endpoints
 * once at the midpoint, and Exit reparents the item onto the target. The Teleport entity is
 * immovable and not programmable, and returns its single command for every index.
 */
using GameCore.Core;
using GameCore.Extensions;
using UnityEngine;
using CookGame.Scripts.Misc;

namespace GameCore.Commands
{
    
    // PLEASE REMEMBER THIS ISN'T A DECORATOR
    public class TeleportCommand : CookCommand
    {
        private Teleport teleport;
        /// <summary>
        /// Y coordinate the item is lowered to while passing between teleports.
        /// </summary>
        private const float DisappearHeight = -0.083f;

        private Vector3 start;
        private Vector3 end;
        private CookObject toTeleport;
        private int currentIndex;
        private bool forward;
        private bool switched;
        private int targetIndex = -1;
        
        public TeleportCommand(Teleport teleport)
        {
            this.teleport = teleport;
        }

        public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null)
        {
            var all = CookObjects.AllTeleports();
            toTeleport = cookObject.Child;
            // Returns early with no held item or fewer than two teleports. targetIndex keeps -1
            // from construction or the last Exit, so Lerp and Exit then do nothing.
            if (toTeleport == null || all.Length < 2) return;
            currentIndex = all.IndexOf(teleport);
            // Adding Length-1 steps back one place without a negative index. With three teleports
            // and current index 0, forward targets 1 and backward targets 2.
            int offset = forward ? 1 : all.Length - 1;
            targetIndex = (currentIndex + offset) % all.Length;

            if (forward)
            {
                start = toTeleport.position;
                end = start.WithY(DisappearHeight);
            }
            else
            {
                end = toTeleport.position;
                start = end.WithY(DisappearHeight);
            }
            CookObjects.AllTeleports()[targetIndex].CookObject.UsedThisTurn = true;
            this.forward = forward;
            switched = false;
        }

        public override void Lerp(CookObject cookObject, float lerp)
        {
            // Nothing moves when Enter found no target, as with a single teleport.
            if (toTeleport == null || targetIndex < 0) return;
            // Scaling by 1.1 and clamping makes the motion finish early: an input of 0.95 already
            // gives 1.
            lerp *= 1.1f;
            lerp = Mathf.Clamp(lerp, 0f, 1f);
            // Forward, the path switches once past halfway to rise from below the target.
            // Backward, it switches at or below halfway so the item is moved at the target
            // teleport.
            if (!switched && lerp > 0.5f && forward)
            {
                end = CookObjects.AllTeleports()[targetIndex].CookObject.PositionForChild();
                start = end.WithY(DisappearHeight);
                switched = true;
            }
            else if (!switched && lerp <= 0.5f && !forward)
            {
                start = CookObjects.AllTeleports()[targetIndex].CookObject.PositionForChild();
                end = start.WithY(DisappearHeight);
                switched = true;
            }
            toTeleport.position = Vector3.Lerp(start, end, lerp);
        }

        public override void Exit(CookObject cookObject, bool forward)
        {
            base.Exit(cookObject, forward);
            if (targetIndex >= 0 && toTeleport != null)
            {
                // Reparenting happens in both directions, after which the state is cleared so a
                // repeated Exit changes nothing.
                toTeleport.Parent = CookObjects.AllTeleports()[targetIndex].CookObject;
                targetIndex = -1;
                toTeleport = null;
            }
        }

        public override GameObject GetTimelineIconPrefab(Settings settings)
        {
            return null;
        }
    }

    public class Teleport : CookEntity
    {
        private TeleportCommand teleportCommand;

        public Teleport()
        {
            teleportCommand = new TeleportCommand(this);
        }

        public override bool IsProgrammable() => false;
        public override bool IsMovable() => false;

        /// <summary>
        /// Every command index gets the same TeleportCommand instance.
        /// </summary>
        public override CookCommand CommandFor(int cmdIndex) => teleportCommand;
    }
}
