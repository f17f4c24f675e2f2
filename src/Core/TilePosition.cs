/*
 * An immutable integer grid coordinate: x maps to world x, y maps to world z, and height is
 * dropped. Constructors round a vector, or the root position of a CookObject or Transform,
 * optionally stepped one tile forward or along a BotDirection. Equality and hashing compare by
 * coordinates, and helpers convert back to world or screen space and test or clamp against the
 * play-area edges in Settings.
 */
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Extensions;
using GameCore.UI;
using UnityEngine;
using Settings = CookGame.Scripts.Misc.Settings;

namespace GameCore.Core
{
    public class TilePosition
    {
            public int x { get; }
            public int y { get; }



            public TilePosition(int x, int y)
            {
                this.x = x;
                this.y = y;
            }

            public TilePosition(Vector3 pos)
            {
                // Mathf.RoundToInt rounds halves to even, e.g. 2.5 becomes 2 and 3.5 becomes 4.
                x = Mathf.RoundToInt(pos.x);
                y = Mathf.RoundToInt(pos.z);
            }

            /// <summary>
            /// Walks up to the root parent, so a carried object reports its carrier's tile. With
            /// inFront set, the root's facing vector is added before rounding.
            /// </summary>
            public TilePosition(CookObject cookObject, bool inFront = false)
            {
                while (cookObject.Parent != null) cookObject = cookObject.Parent;
                var inFrontPos = inFront ? cookObject.rotationIncludingParent.GetDirection().ToVector2() : Vector2.zero;
                x = Mathf.RoundToInt(cookObject.position.x + inFrontPos.x);
                y = Mathf.RoundToInt(cookObject.position.z + inFrontPos.y);
            }

            public TilePosition(CookObject cookObject, BotDirection direction)
            {
                while (cookObject.Parent != null) cookObject = cookObject.Parent;
                var inFrontPos = direction.ToVector2();
                x = Mathf.RoundToInt(cookObject.position.x + inFrontPos.x);
                y = Mathf.RoundToInt(cookObject.position.z + inFrontPos.y);
            }
            
            public TilePosition(Transform transform, bool inFront = false)
            {
                while (transform.parent != null) transform = transform.parent;
                // transform.forward need not be axis-aligned, so the sum is rounded. For example,
                // forward (0.7,0,0.7) from the origin lands on [1/1].
                var inFrontPos = inFront ? transform.forward : Vector3.zero;
                var pos = transform.position + inFrontPos;
                x = Mathf.RoundToInt(pos.x);
                y = Mathf.RoundToInt(pos.z);
            }
            
            /// <summary>
            /// The direction offset is added after the root position has been rounded, unlike the
            /// CookObject overload, which rounds the sum.
            /// </summary>
            public TilePosition(Transform transform, BotDirection frontDirection) : this(transform, false)
            {
                var inFrontPos = frontDirection.ToVector2();
                x += Mathf.RoundToInt(inFrontPos.x);
                y += Mathf.RoundToInt(inFrontPos.y);
            }
            
            public TilePosition(TilePosition tilePosition, BotDirection frontDirection)
            {
                var inFrontPos = frontDirection.ToVector2();
                x = tilePosition.x + Mathf.RoundToInt(inFrontPos.x);
                y = tilePosition.y + Mathf.RoundToInt(inFrontPos.y);
            }
            
            public Vector3 ToScreenPoint() => CameraHolder.Camera.WorldToScreenPoint(ToVector3(0));

            /// <summary>
            /// Gives the step from this tile to other on the xz plane, e.g. [1/2] to [4/0] gives
            /// (3,0,-2).
            /// </summary>
            public Vector3 Delta(TilePosition other) => new Vector3(other.x - x, 0, other.y - y);

            protected bool Equals(TilePosition other)
            {
                return x == other.x && y == other.y;
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                // The exact type check means an instance of a derived type never equals a plain
                // TilePosition.
                if (obj.GetType() != GetType()) return false;
                return Equals((TilePosition) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Multiplying x by 397 keeps [1/0] and [0/1] from hashing alike, and unchecked
                    // lets large values wrap instead of throwing.
                    return (x * 397) ^ y;
                }
            }

            public override string ToString()
            {
                return $"[{x}/{y}]";
            }

            /// <summary>
            /// The parameter is the world height; the tile's own y goes to z.
            /// </summary>
            public Vector3 ToVector3(float y)
            {
                return new Vector3(x, y, this.y);
            }

            public bool InPlaySpace() {
                return x >= Settings.Instance.PlayAreaEdgeLeft && x <= Settings.Instance.PlayAreaEdgeRight &&
                       y >= Settings.Instance.PlayAreaEdgeBottom && y <= Settings.Instance.PlayAreaEdgeTop;
            }
            /// <summary>
            /// Widens every edge by delta, so with the default of 1 a tile one step outside any
            /// edge still counts.
            /// </summary>
            public bool InPlaySpaceOrNear(float delta = 1f)
            {
                return x + delta >= Settings.Instance.PlayAreaEdgeLeft && x - delta <= Settings.Instance.PlayAreaEdgeRight &&
                       y + delta >= Settings.Instance.PlayAreaEdgeBottom && y - delta <= Settings.Instance.PlayAreaEdgeTop;
            }

            /// <summary>
            /// Clamps each coordinate to the play-area edges, e.g. x = -3 with a left edge of 0
            /// becomes 0. The caller chooses the height.
            /// </summary>
            public Vector3 ConstrainToPlayArea(float v3y = 0)
            {
                return new Vector3(
                    Mathf.Clamp((int) Mathf.Round(x), Settings.Instance.PlayAreaEdgeLeft,
                        Settings.Instance.PlayAreaEdgeRight),
                    v3y,
                    Mathf.Clamp((int) Mathf.Round(y), Settings.Instance.PlayAreaEdgeBottom,
                        Settings.Instance.PlayAreaEdgeTop));
            }        
    }
}
