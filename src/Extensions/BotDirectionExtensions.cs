/*
 * Converts between BotDirection, yaw angles, rotations and vectors on the ground plane, where Up
 * is +Z and Right is +X. RotateRight, RotateLeft and Next step through the enum's integer values
 * and wrap by the number of names, so a right turn is one step forward in value order. Reading a
 * direction back from a vector, a transform or a rotation always snaps to the nearest of the four.
 */
using System;
using CookGame.Scripts.Misc;
using UnityEngine;

namespace GameCore.Extensions
{
  public static class BotDirectionExtensions
  {
    public static BotDirection FromString(string direction)
    {
      // Enum.Parse here is case-sensitive and throws for a name that is not in the enum.
      return (BotDirection)Enum.Parse(typeof(BotDirection), direction);
    }
    
    public static int RotationCountTo(this BotDirection direction, BotDirection other)
    {
      // Quarter turns between two directions: a value difference of 3 is one turn the other way,
      // so values 0 and 3 give 1, and opposite directions give 2.
      var result = Mathf.Abs((int)direction - (int)other);
      if (result == 3) result = 1;
      return result;
    }
    
    public static BotDirection GetDirection(this Vector2 direction)
    {
      // The larger axis wins; when |x| equals |y| the vertical branch is taken, so a zero vector
      // yields Down.
      var result = Mathf.Abs(direction.x) > Mathf.Abs(direction.y)
        ? (direction.x > 0 ? BotDirection.Right : BotDirection.Left)
        : (direction.y > 0 ? BotDirection.Up : BotDirection.Down);
      return result;
    }

    public static BotDirection FlipLeftRight(this BotDirection direction)
    {
      if (direction == BotDirection.Left) return BotDirection.Right;
      if (direction == BotDirection.Right) return BotDirection.Left;
      return direction;
    }
    
    public static BotDirection FlipUpDown(this BotDirection direction)
    {
      if (direction == BotDirection.Up) return BotDirection.Down;
      if (direction == BotDirection.Down) return BotDirection.Up;
      return direction;
    }

    public static BotDirection Rotate(this BotDirection direction, BotDirection rotateBy)
    {
      // rotateBy is read as a turn relative to facing Up: Right and Left are single turns, Down is
      // a half turn, and any other value leaves the direction unchanged.
      if (rotateBy == BotDirection.Right) return direction.RotateRight();
      if (rotateBy == BotDirection.Left) return direction.RotateLeft();
      if (rotateBy == BotDirection.Down) return direction.RotateRight().RotateRight();
      return direction;
    }
    
    public static BotDirection GetDirection(this Vector3 direction)
    {
      return GetDirection(new Vector2(direction.x, direction.z));
    }
    
    public static BotDirection GetDirection(Transform transform)
    {
      // Uses the transform's forward vector flattened to X and Z.
      return GetDirection(transform.forward.ToVector2XZ());
    }

    public static Quaternion ToQuaternion(this BotDirection direction)
    {
      return Quaternion.Euler(0, direction.ToAngle(), 0);
    }
    
    public static void TransformLookAt(this BotDirection direction, Transform transform)
    {
      // The angle comes from the integer value times 90 rather than from ToAngle, so the two agree
      // only while Up, Right, Down and Left are 0, 1, 2 and 3.
      transform.rotation = Quaternion.Euler(new Vector3(0, (int) direction * 90, 0));        
    }

    public static BotDirection Next(this BotDirection botDirection)
    {
      return (BotDirection)(( (int)botDirection + 1 ) % Enum.GetNames(typeof(BotDirection)).Length);
    }
    
    public static BotDirection RotateRight(this BotDirection botDirection)
    {
      return (BotDirection)(((int) botDirection + 1) % Enum.GetNames(typeof(BotDirection)).Length);
    }

    public static BotDirection RotateLeft(this BotDirection botDirection)
    {
      // Adding 3 modulo the name count steps one value back when there are four names, without
      // producing a negative remainder.
      return (BotDirection)(((int) botDirection + 3) % Enum.GetNames(typeof(BotDirection)).Length);      
    }

    public static float ToAngle(this BotDirection botDirection)
    {
      switch (botDirection)
      {
        case BotDirection.Up:     return 0f;
        case BotDirection.Right:  return 90f;
        case BotDirection.Down:   return 180f;
        case BotDirection.Left:   return 270f;
        // Values outside the four names face the same way as Up.
        default:                  return 0;
      }
    }

    public static BotDirection GetDirection(this Quaternion rotation)
    {
      return GetDirection(rotation.eulerAngles.y);
    }

    public static BotDirection GetDirection(float yAngle)
    {
      // Shifting by 45 centres each 90-degree sector on its direction; e.g. 350 becomes 35 (Up),
      // 100 becomes 145 (Right), and -30 becomes 15 (Up).
      var angle = Mathf.Repeat(yAngle + 45, 360);
      
      if (angle < 90) return BotDirection.Up;
      if (angle < 180) return BotDirection.Right;
      if (angle < 270) return BotDirection.Down;
      return BotDirection.Left;
    }

    public static Vector2 ToVector2(this BotDirection direction)
    {
      switch (direction)
      {
        case BotDirection.Up:
          return Vector2.up;
        case BotDirection.Right:
          return Vector2.right;
        case BotDirection.Down:
          return Vector2.down;
        case BotDirection.Left:
          return Vector2.left;
        default:
          return Vector2.zero;
      }
    }
    
    /// <summary>
    /// X and Y give the grid step of a direction on each axis: -1, 0 or 1.
    /// </summary>
    public static int X(this BotDirection direction)
    {
      switch (direction)
      {
        case BotDirection.Right:
          return 1;
        case BotDirection.Left:
          return -1;
        default: return 0;
      }
    }

    public static int Y(this BotDirection direction)
    {
      switch (direction)
      {
        case BotDirection.Up:
          return 1;
        case BotDirection.Down:
          return -1;
        default: return 0;
      }
    }
    
    public static Vector3 ToVector3(this BotDirection direction, float multiplier = 1f)
    {
      // multiplier scales the unit step; Up and Down move along Z and Y always stays 0.
      switch (direction)
      {
        case BotDirection.Up:
          return new Vector3(0, 0, multiplier);
        case BotDirection.Right:
          return new Vector3(multiplier, 0, 0);
        case BotDirection.Down:
          return new Vector3(0, 0, -multiplier);
        case BotDirection.Left:
          return new Vector3(-multiplier, 0, 0);
        default:
          return Vector3.zero;
      }
    }
  }
}
