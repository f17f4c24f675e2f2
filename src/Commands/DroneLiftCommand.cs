/*
 * Moves a drone between its low and high heights as a reversible step. Enter chooses the endpoints
 * from the current height and the play direction, Lerp moves the drone vertically, and Exit
 * detaches the drone from its parent whenever it ends up high.
 */
using CookGame.Scripts.Misc;
using GameCore.Commands;
using GameCore.Core;
using GameCore.Extensions;
using UnityEngine;

namespace GameCore.Commands
{
    public class DroneLiftCommand : CookCommand
    {
        private Vector3 startPos;
        private Vector3 endPos;
        private DroneCookEntity droneBot;

        public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null)
        {
            droneBot = DroneCookEntity.AsDroneBot(cookObject);
            // Forward play goes from the current level to the other one: a lifted drone gets high
            // to low, and a grounded drone gets low to high. On undo the end is the current level,
            // so after a forward climb, undo sets start to low and end to high.
            startPos = cookObject.position.WithY(droneBot.IsLifted() == forward
                ? Settings.Instance.DroneHeightHigh
                : Settings.Instance.DroneHeightLow);

            endPos = cookObject.position.WithY(droneBot.IsLifted() == forward
                ? Settings.Instance.DroneHeightLow
                : Settings.Instance.DroneHeightHigh);
        }

        public override void Lerp(CookObject cookObject, float lerp)
        {
            cookObject.position = Vector3.Lerp(startPos, endPos, lerp);
        }

        public override void Exit(CookObject cookObject, bool forward)
        {
            base.Exit(cookObject, forward);

            // A drone left high after either direction is detached from its parent.
            if (droneBot.IsLifted())
                cookObject.Parent = null;
        }

        public override bool RespondsToForward()
        {
            return true;
        }

        public override GameObject GetTimelineIconPrefab(Settings settings)
        {
            return Settings.Instance.ActionLiftPrefab;
        }
    }
}
