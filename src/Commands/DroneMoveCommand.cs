/*
 * Moves a drone one tile in its Direction, and only while it is lifted. IsValidNow requires the
 * drone to be lifted and the target tile to be in the play space; unlike the rail move, it does
 * not check for obstacles. Enter sets the endpoints, giving a zero-length path when the drone is
 * grounded. Lerp moves the drone, and Direction chooses the timeline icon.
 */
using System;
using CookGame.Scripts.Misc;
using GameCore.Commands;
using GameCore.Core;
using GameCore.Extensions;
using UnityEngine;

namespace GameCore.Commands
{
    public class DroneMoveCommand : DirectionCookCommand
    {
        private Vector3 startPos;
        private Vector3 endPos;
        private DroneCookEntity droneBot;

        public DroneMoveCommand()
        {
        }

        public DroneMoveCommand(BotDirection direction)
        {
            Direction = direction;
        }

        public override bool IsValidNow(CookObject cookObject, RotationOverride rotationOverride = null)
        {
            // This check also stores droneBot as a side effect.
            droneBot = DroneCookEntity.AsDroneBot(cookObject);
            return droneBot.IsLifted() && new TilePosition(cookObject, Direction).InPlaySpace();
        }

        public override bool RespondsToForward()
        {
            return true;
        }

        public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null)
        {
            droneBot = DroneCookEntity.AsDroneBot(cookObject);

            // A grounded drone gets equal endpoints, so Lerp leaves it in place.
            if (!droneBot.IsLifted())
            {
                startPos = cookObject.position;
                endPos = startPos;
            }
            else if (forward)
            {
                startPos = cookObject.position;
                endPos = cookObject.position + Direction.ToVector3();

                // The sound and the blackboard update happen only on forward play.
                Models.Audio.Sounds.Play(Models.Audio.CynerioSfx.Move, cookObject);
                UI.Blackboard.SetBotMoveXY(cookObject);
            }
            else
            {
                // On undo the drone is already on the target tile, so the start is recovered by
                // subtracting the direction vector.
                startPos = cookObject.position - Direction.ToVector3();
                endPos = cookObject.position;
            }
        }

        public override void Lerp(CookObject cookObject, float lerp)
        {
            cookObject.position = Vector3.Lerp(startPos, endPos, lerp);
        }

        public override GameObject GetTimelineIconPrefab(Settings settings)
        {
            switch (Direction)
            {
                case BotDirection.Up:
                    return settings.ActionMoveUpPrefab;
                case BotDirection.Left:
                    return settings.ActionMoveLeftPrefab;
                case BotDirection.Right:
                    return settings.ActionMoveRighPrefab;
                case BotDirection.Down:
                    return settings.ActionMoveDownPrefab;
            }

            // Reached only for a Direction value that none of the four cases handles.
            throw new ArgumentOutOfRangeException();
        }
    }
}
