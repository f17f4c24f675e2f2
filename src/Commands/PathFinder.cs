/*
 * Searches a grid of position-plus-facing states for a route between two nodes and turns it into
 * movement commands. PathNode holds one state, a parent link and the command that reached it, so
 * following parents back from the goal gives the route. InternalPathFind expands breadth-first,
 * one layer per step, with neighbours that depend on the entity type. It returns the end node, or
 * the closest node seen by GridDistanceTo if the end is never reached. FindPath turns the parent
 * chain into an ordered command list; FindPathSingle returns only the first command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Cook;
using GameCore.Core;
using UnityEngine;
using GameCore.Extensions;

namespace GameCore.Commands
{
    public class PathNode
    {
        public int x;
        public int y;
        public BotDirection direction;
        public PathNode parent;
        public CookCommand command;

        /// <summary>
        /// One tile along the current facing, keeping that facing; the move command records the
        /// from and to tiles.
        /// </summary>
        public PathNode RegularForward => new PathNode(x + direction.X(), y + direction.Y(), direction, this,
            CookMoveCommand.Generate(x, y, x + direction.X(), y + direction.Y()));

        /// <summary>
        /// Stays on the tile and only changes facing; the rotate command is generated from the old
        /// facing.
        /// </summary>
        public PathNode RotateLeft =>
            new PathNode(x, y, direction.RotateLeft(), this, CookRotateCommand.Generate(true, direction));

        public PathNode RotateRight =>
            new PathNode(x, y, direction.RotateRight(), this, CookRotateCommand.Generate(false, direction));

        public static PathNode From(CookObject cookObject)
        {
            var tilePos = cookObject.TilePositionCurrent;
            var direction = cookObject.rotation.GetDirection();
            return new PathNode(tilePos.x, tilePos.y, direction);
        }

        /// <summary>
        /// Parent and command are ignored. The same tile and facing reached by different routes is
        /// one state, so Intersect, Remove and Contains in the search match generated neighbours
        /// against the prebuilt grid nodes.
        /// </summary>
        protected bool Equals(PathNode other)
        {
            return x == other.x && y == other.y && direction == other.direction;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PathNode)obj);
        }
        
        /// <summary>
        /// Manhattan distance plus the rotations from this facing to the direction of the vector
        /// toward the other node. From (1,1) to (4,3) the tile part is 3+2=5, and the rotation
        /// count is added on top.
        /// </summary>
        public int GridDistanceTo(PathNode other)
        {
            var directionDiff =
                direction.RotationCountTo(new Vector2(other.x - x, other.y - y).GetDirection()); //penalty for rotations
            return Mathf.Abs(x - other.x) + Mathf.Abs(y - other.y) + directionDiff;
        }

        /// <summary>
        /// Combines the same three fields as Equals, so equal nodes hash equally; unchecked lets
        /// the multiplications wrap instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = x;
                hashCode = (hashCode * 397) ^ y;
                hashCode = (hashCode * 397) ^ (int)direction;
                return hashCode;
            }
        }

        /// <summary>
        /// A node built from coordinates alone faces Up and has no parent or command, which marks
        /// it as a search start.
        /// </summary>
        public PathNode(int x, int y, BotDirection direction = BotDirection.Up, PathNode parent = null,
            CookCommand command = null)
        {
            this.x = x;
            this.y = y;
            this.parent = parent;
            this.direction = direction;
            this.command = command;
        }

        public override string ToString()
        {
            return $"[{x},{y}]{direction}";
        }
    }

    public class PathFinder
    {
        public static List<CookCommand> FindPath(CookEntityType botType, PathNode start, PathNode end,
            List<PathNode> obstacles, PathNode topLeft, PathNode bottomRight)
        {
            // Start equal to end needs no search and gives an empty list.
            if (start.Equals(end)) return new List<CookCommand>();
            var pathRetrace = InternalPathFind(botType, start, end, obstacles, topLeft, bottomRight);
            return PathFromRetraceNode(pathRetrace);
        }
        
        public static CookCommand FindPathSingle(CookEntityType botType, PathNode start, PathNode end,
            List<PathNode> obstacles, PathNode topLeft, PathNode bottomRight)
        {
            if (start.Equals(end)) return null;
            var pathRetrace = InternalPathFind(botType, start, end, obstacles, topLeft, bottomRight);
            // Climbs until the parent is the start node, whose command is null, leaving the node
            // of the first step. If the search made no progress and returned start itself, the
            // result is start's null command.
            while (pathRetrace.parent != null && pathRetrace.parent.command != null)
            {
                pathRetrace = pathRetrace.parent;
            }
            return pathRetrace.command;
        }

        private static PathNode InternalPathFind(CookEntityType botType, PathNode start, PathNode end,
            List<PathNode> obstacles, PathNode topLeft, PathNode bottomRight)
        {
            // Drones fly over obstacles; every other entity type has obstacle tiles filtered out.
            var avoidsObstacles = botType != CookEntityType.Drone;
            var allNodes = new List<PathNode>();
            // Builds every searchable state: four facings per tile in the inclusive rectangle. x
            // runs from topLeft to bottomRight and y from bottomRight up to topLeft, so topLeft
            // must hold the larger y. A 3-by-2 box yields 24 nodes.
            for (int i = topLeft.x; i <= bottomRight.x; i++)
                for (int j = bottomRight.y; j <= topLeft.y; j++)
                {
                    allNodes.Add(new PathNode(i, j));
                    allNodes.Add(new PathNode(i, j, BotDirection.Right));
                    allNodes.Add(new PathNode(i, j, BotDirection.Down));
                    allNodes.Add(new PathNode(i, j, BotDirection.Left));
                }

            // Start counts as visited so it is never re-entered.
            allNodes.Remove(start);

            var layers = new List<List<PathNode>>();
            layers.Add(new List<PathNode>() { start });
            var currentLayer = 0;
            var counter = 0;
            var previousNode = start;
            // Best fallback so far: the start node and its distance, replaced only by strictly
            // closer nodes.
            var previousDistance = start.GridDistanceTo(end);
            // The loop stops when every state is visited or after 500 layers. If the remaining
            // states are unreachable, later layers stay empty and the loop runs to the cap.
            while (allNodes.Any() && counter < 500)
            {
                counter++;
                var previousLayer = layers[currentLayer];
                currentLayer++;
                layers.Add(new List<PathNode>());
                foreach (var node in previousLayer)
                {
                    var validNeighbours = ValidNeighbors(node, botType);
                    // Intersect matches by Equals and GetHashCode but yields elements of the first
                    // sequence, without duplicates. The kept neighbours therefore carry their
                    // parent and command, while visited or out-of-rectangle states drop out.
                    var withoutVisited = validNeighbours.Intersect(allNodes).ToList();
                    // Only x and y are compared, so every facing on an obstacle tile is excluded.
                    var excludingObstacles = avoidsObstacles
                        ? withoutVisited.Where(x => !obstacles.Any(y => y.x == x.x && y.y == x.y)).ToList()
                        : withoutVisited;
                    // Returns the generated node equal to end, carrying its parent chain. Layers
                    // grow one command at a time, so the first layer that reaches the end uses the
                    // fewest commands.
                    if (excludingObstacles.Contains(end))
                        return excludingObstacles.Find(x => x.Equals(end));
                    // Strict comparison keeps the earliest node among equally close ones.
                    foreach (var neighbour in excludingObstacles)
                        if (neighbour.GridDistanceTo(end) < previousDistance)
                        {
                            previousDistance = neighbour.GridDistanceTo(end);
                            previousNode = neighbour;
                        }

                    layers[currentLayer].AddRange(excludingObstacles);
                    // Marks this layer's states visited so later layers cannot revisit them.
                    allNodes.RemoveAll(x => excludingObstacles.Contains(x));
                }
            }

            // The closest node found is still returned after the log.
            if (counter >= 500)
                Debug.LogError("Pathfinding exhausted");
            return previousNode;
        }

        /// <summary>
        /// Collects commands from the goal back to the start, then drops the start's null command
        /// and reverses the list. A chain start→A→B gives [B, A, null], which becomes [A, B].
        /// </summary>
        private static List<CookCommand> PathFromRetraceNode(PathNode pathRetrace)
        {
            var path = new List<CookCommand>();
            while (pathRetrace != null)
            {
                path.Add(pathRetrace.command);
                pathRetrace = pathRetrace.parent;
            }

            path.RemoveAt(path.Count - 1);
            path.Reverse();
            return path;
        }

        private static List<PathNode> ValidNeighbors(PathNode currentNode, CookEntityType botType)
        {
            // A regular bot has three successors per state: forward, turn right, turn left.
            if (botType == CookEntityType.Bot)
            {
                return new List<PathNode>
                {
                    currentNode.RegularForward,
                    currentNode.RotateRight,
                    currentNode.RotateLeft
                };
            }

            // A rail entity tries all four directions and keeps its facing when moving. A blocked
            // or out-of-play direction becomes a rotation instead, unless it is the current
            // facing, which adds nothing.
            if (botType == CookEntityType.Rail)
            {
                var nodes = new List<PathNode>();
                foreach (BotDirection direction in Enum.GetValues(typeof(BotDirection)))
                {
                    var currentPos = new TilePosition(currentNode.x, currentNode.y);
                    var nextPos = new TilePosition(currentPos, direction);
                    if (CookObjects.ObstacleExistsInFrontOf(currentPos, direction) || !nextPos.InPlaySpace())
                    {
                        if (direction == currentNode.direction) continue;
                        // A left rotation is chosen when direction.Next() equals the current
                        // facing, otherwise a right one.
                        var rotateLeft = direction.Next() == currentNode.direction;
                        nodes.Add(rotateLeft ? currentNode.RotateLeft : currentNode.RotateRight);
                        continue;
                    }

                    nodes.Add(new PathNode(nextPos.x, nextPos.y, currentNode.direction, currentNode,
                        new CookMoveOnRailCommand(direction) {Generated = true}));
                }

                return nodes;
            }

            // A drone may move in all four directions, limited only by the play space; its facing
            // is unchanged.
            if (botType == CookEntityType.Drone)
            {
                var nodes = new List<PathNode>();
                foreach (BotDirection direction in Enum.GetValues(typeof(BotDirection)))
                {
                    var currentPos = new TilePosition(currentNode.x, currentNode.y);
                    var nextPos = new TilePosition(currentPos, direction);
                    if (!nextPos.InPlaySpace()) continue;
                    nodes.Add(new PathNode(nextPos.x, nextPos.y, currentNode.direction, currentNode,
                        new DroneMoveCommand(direction) {Generated = true}));
                }

                return nodes;
            }

            return null;
        }
    }
}
