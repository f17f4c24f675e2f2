 /*
  * Moves a bot one tile in its Direction as a reversible, animated step. Enter sets the start and
  * end points of the step, and Lerp blends the bot between them using the configured move easing.
  * IsValidNow allows the move only when the tile ahead is inside the play space and holds no
  * obstacle. Direction also chooses which of the four move icons the timeline shows.
  */
 using System;
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.Extensions;
using UnityEngine;

namespace GameCore.Commands
{
    public class CookMoveOnRailCommand : DirectionCookCommand
    {
        /// <summary>
        /// Endpoints of the current step. Enter sets them and Lerp reads them, so Enter must run
        /// before any Lerp call.
        /// </summary>
        private Vector3 start;
        private Vector3 end;

        public CookMoveOnRailCommand()
        {
        }

        public CookMoveOnRailCommand(BotDirection direction, bool generated = false)
        {
            Direction = direction;
            Generated = generated;
        }

        public override string ToString()
        {
            return "Move";
        }

        public override bool RespondsToForward()
        {
            return true;
        }

        public override EasingFunction.Ease Easing()
        {
            return Settings.Instance.MoveEasing;
        }

        public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null)
        {
            if (forward)
            {
                // Forward play starts from where the bot stands. The end is one step of
                // Direction.ToVector3() away from it.
                start = cookObject.position;
                end = start + Direction.ToVector3();

                // The sound and the blackboard update happen only on forward play, so undoing a
                // move is silent.
                Models.Audio.Sounds.Play(Models.Audio.CynerioSfx.Move, cookObject);
                UI.Blackboard.SetBotMoveXY(cookObject);
            }
            else
            {
                // On undo the bot already stands on the tile it moved to. That tile becomes the
                // end, and subtracting the direction vector recovers the start, so one Lerp path
                // serves both directions.
                end = cookObject.position;
                start = end - Direction.ToVector3();
            }
        }

        public override void Lerp(CookObject cookObject, float lerp)
        {
            cookObject.position = Vector3.Lerp(start, end, lerp);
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

        /// <summary>
        /// Valid only when the tile one step in Direction, the tile moved to, is inside the play
        /// space and holds no obstacle.
        /// </summary>
        public override bool IsValidNow(CookObject cookObject, RotationOverride rotationOverride = null)
        {
            // The obstacle check looks from the bot's current tile toward Direction. The
            // play-space check tests the tile one step ahead.
            var obstacleInFront = CookObjects.ObstacleExistsInFrontOf(cookObject.TilePositionCurrent, Direction);
            return new TilePosition(cookObject, Direction).InPlaySpace() && !obstacleInFront;
        }
    }
}
