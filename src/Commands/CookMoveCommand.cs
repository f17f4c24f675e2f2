/*
 * Moves the object one tile along its facing. Enter derives the start and end from the current
 * position for either direction, and Lerp places the object between them. The move is valid only
 * when the tile ahead lies inside the play space and holds no obstacle.
 */
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.Extensions;
using GameCore.Models.Audio;
using GameCore.UI;
using UnityEngine;
using EasingFunction = CookGame.Scripts.Misc.EasingFunction;

namespace GameCore.Commands {
  public class CookMoveCommand : CookCommand {
    private Vector3 start;
    private Vector3 end;

    public override string ToString() {
      return "Move";
    }

    public override bool RespondsToForward() {
      return true;
    }

    public override EasingFunction.Ease Easing() {
      return Settings.Instance.MoveEasing;
    }

    /// <summary>
    /// The y arguments map onto world z. A later Enter overwrites these endpoints.
    /// </summary>
    public static CookMoveCommand Generate(int startX, int startY, int endX, int endY) {
      CookMoveCommand command = new CookMoveCommand {Generated = true};
      command.start = new Vector3(startX, 0, startY);
      command.end = new Vector3(endX, 0, endY);
      return command;
    }

    public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null) {
      if (forward) {
        Sounds.Play(CynerioSfx.Move, cookObject);
        Blackboard.SetBotMoveXY(cookObject);
        start = cookObject.position;
        end = start + cookObject.forward;
      } else {
        end = cookObject.position;
        // Going backward, the object starts where it now is and the step computes the tile it came
        // from. This requires the object to face the same way it did after the forward step.
        start = end - cookObject.forward;
      }
    }

    public override void Lerp(CookObject cookObject, float lerp) {
      cookObject.position = Vector3.Lerp(start, end, lerp);
    }

    public override GameObject GetTimelineIconPrefab(Settings settings) {
      return settings.ActionIconMovePrefab;
    }

    public override Texture GetTimelineIcon(Settings settings) {
      return settings.TimelineIcons.TimelineIconMove;
    }

    public override bool IsValidNow(CookObject cookObject, RotationOverride rotationOverride = null) {
      // Only the object's own front is checked, and the rotation override is ignored.
      bool forwardBlocked = CookObjects.InFrontOf(cookObject).Any(x => x.IsObstacle());
      return InPlaySpace(cookObject) && !forwardBlocked;
    }

    public bool InPlaySpace(CookObject cookObject) {
      return cookObject.TilePositionForward.InPlaySpace();
    }
  }
}
