/*
 * Keeps a static registry of cook objects and answers queries about them by tile, filter and
 * definition. Objects join and leave through Register and UnRegister, which CookObject's Show,
 * Hide and OnDestroy call. Registering or removing a bot or teleport rebuilds the cached entity
 * arrays that the accessor methods hand out. All and Obstacles skip objects whose view is
 * inactive, while the tile queries and Count read the full list. DestroyAll tears everything down
 * and empties the caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Commands;
using GameCore.Extensions;
using UnityEngine;

namespace GameCore.Core
{
    public static class CookObjects
    {
        /// <summary>
        /// Registration order decides which match FirstOrDefault returns in the tile queries.
        /// </summary>
        static readonly List<CookObject> cookObjects = new List<CookObject>();
        /// <summary>
        /// Each cache is replaced as a whole on refresh, never edited; an accessor returns the
        /// array itself, so a caller sees a refresh only by fetching again.
        /// </summary>
        static CookEntity[] programmables = new CookEntity[] { };
        static CookEntity[] allProgrammables = new CookEntity[] { };
        static CookEntity[] allProgrammablesOrdered = new CookEntity[] { };
        static CookEntity[] orderedProgrammables = new CookEntity[] { };
        static Teleport[] allTeleports = new Teleport[] { };
        /// <summary>
        /// Set only inside DestroyAll, so the UnRegister calls made by OnDestroy leave the list
        /// alone while it is walked.
        /// </summary>
        private static bool ignoreUnregisters;

        public static void Register(CookObject cookObject)
        {
            // Caches are rebuilt only when the object's definition marks it as a bot or teleport.
            cookObjects.Add(cookObject);
            if (cookObject.CookDef.IsBot) RefreshProgrammables();
            if (cookObject.CookDef.IsTeleport) RefreshTeleports();
        }

        public static void UnRegister(CookObject cookObject)
        {
            if (ignoreUnregisters)
                return;
            cookObjects.Remove(cookObject);
            if (cookObject.CookDef.IsBot) RefreshProgrammables();
            if (cookObject.CookDef.IsTeleport) RefreshTeleports();
        }

        private static void RefreshTeleports()
        {
            // Only active objects count, and entities that are not Teleport drop out through
            // OfType; sorting by name gives a fixed order.
            allTeleports = All(x => x.CookDef.IsTeleport)
                .Select(x => x.Entity)
                .OfType<Teleport>()
                .OrderBy(x => x.CookObject.Name)
                .ToArray();
        }

        private static void RefreshProgrammables()
        {
            InternalRefreshProgrammables();
        }

        static void InternalRefreshProgrammables()
        {
            // AllIncludingInactive keeps objects with an inactive view in these arrays, and
            // reading Entity here builds any entity not yet created.
            programmables =
                (AllIncludingInactive(x => x.Entity != null && x.Entity.ShowOnTimeline())
                    .Select(x => x.Entity)
                    .ToArray());

            allProgrammables =
                (AllIncludingInactive(x => x.Entity != null && x.Entity.IsProgrammable())
                    .Select(x => x.Entity)
                    .ToArray());

            // OrderBy is stable, so equal names keep registration order.
            allProgrammablesOrdered = allProgrammables.OrderBy(x => x.CookObject.Name).ToArray();
            orderedProgrammables = programmables.OrderBy(x => x.CookObject.Name).ToArray();
        }

        public static void DestroyAll()
        {
            ignoreUnregisters = true;
            cookObjects.Each(x =>
            {
                x.OnDestroy();
                x.DestroyView();
            });
            cookObjects.Clear();
            ignoreUnregisters = false;
            // Rebuilt after the clear, which leaves every cache empty.
            RefreshProgrammables();
            RefreshTeleports();
        }

        public static IEnumerable<CookObject> All(Func<CookObject, bool> filter = null)
        {
            // An object counts as active when its view is active in the hierarchy or it has no
            // view.
            return cookObjects.Where(x => x.Active && (filter == null || filter(x)));
        }

        public static IEnumerable<CookObject> AllIncludingInactive(Func<CookObject, bool> filter = null)
        {
            return cookObjects.Where(x => filter == null || filter(x));
        }

        public static CookEntity[] Programmables()
        {
            return programmables;
        }

        public static CookEntity[] AllProgrammables()
        {
            return allProgrammables;
        }

        public static CookEntity[] AllProgrammablesOrdered()
        {
            return allProgrammablesOrdered;
        }

        public static CookEntity[] OrderedProgrammables()
        {
            return orderedProgrammables;
        }

        public static Teleport[] AllTeleports()
        {
            return allTeleports;
        }

        public static bool MultipleOnThisTile(Vector3 position)
        {
            var tilePos = new TilePosition(position);
            // Only objects without a DependsOn definition count, inactive ones included; two or
            // more on the tile returns true.
            return Count(x => x.TilePositionCurrent.Equals(tilePos) && x.CookDef.DependsOn == null) >= 2;
        }

        public static CookObject[] InFrontOf(CookObject cookObject, RotationOverride rotationOverride = null)
        {
            return cookObjects.Where(x => x.TilePositionCurrent.Equals(
                cookObject.TilePositionWithRotation(rotationOverride))).ToArray();
        }

        public static CookObject[] OnSameTile(CookObject cookObject)
        {
            return cookObjects
                .Where(x => x.TilePositionCurrent.Equals(
                                cookObject.TilePositionCurrent) &&
                            x != cookObject)
                .ToArray();
        }

        /// <summary>
        /// Returns the first registered object on that tile with nothing on top of it, or null.
        /// </summary>
        public static CookObject OnSameTile(Vector3 position)
        {
            var tilePos = new TilePosition(position);
            return cookObjects
                .FirstOrDefault(x =>
                    x.TilePositionCurrent.Equals(tilePos) && x.Child == null);
        }

        public static int Count(Func<CookObject, bool> filter = null)
        {
            if (filter == null)
                return cookObjects.Count;

            return cookObjects.Count(filter);
        }

        /// <summary>
        /// Matches either the main or the extra definition; each object still counts once.
        /// </summary>
        public static int Count(CookDef filter)
        {
            return Count(x => x.CookDef == filter || x.ExtraCookDef == filter);
        }

        public static bool ObstacleExistsInFrontOf(TilePosition tilePosition, BotDirection direction)
        {
            return ObstacleInFrontOf(tilePosition, direction) != null;
        }

        public static CookObject ObstacleInFrontOf(CookObject cookObject)
        {
            return ObstacleInFrontOf(cookObject.TilePositionCurrent, cookObject.Direction);
        }

        public static CookObject ObstacleOnSameTile(CookObject cookObject)
        {
            return cookObjects.FirstOrDefault(x => x.IsObstacle() && x.TilePositionCurrent.Equals(cookObject.TilePositionCurrent));
        }

        public static CookObject ObstacleInFrontOf(TilePosition tilePosition, BotDirection direction)
        {
            var frontTilePos = new TilePosition(tilePosition, direction);

            // A front tile outside the play space reports no obstacle.
            if (!frontTilePos.InPlaySpace())
                return null;

            return cookObjects.FirstOrDefault(x => x.IsObstacle() && x.TilePositionCurrent.Equals(frontTilePos));
        }

        public static IEnumerable<CookObject> Obstacles()
        {
            return All(x => x.IsObstacle());
        }

        public static List<PathNode> ObstaclesAsPathNodes()
        {
            return All(x => x.IsObstacle()).Select(PathNode.From).ToList();
        }

        public static void Each(Action<CookObject> action)
        {
            cookObjects.Each(action);
        }
    }
}
