/*
 * Runs an automatic recipe step each turn. A non-programmable entity holds one internal command.
 * Going forward, that command advances every object that is ready and flagged to cycle
 * automatically, and expires food that has a freshness limit. Going backward, it reverses the
 * advances logged for the previous turn. Each advance is logged with its recipe, tile and turn
 * number so the object can be found again, and turnCounter moves by one per Enter in either
 * direction.
 */
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Core;
using UnityEngine;

namespace GameCore.Commands
{
    /// <summary>
    /// Enough to relocate an advanced object on undo, by tile and recipe definition; TurnCounter
    /// tells which turn logged it.
    /// </summary>
    public class RecipeMakeDetails
    {
        public CookDef CookDef;
        public TilePosition TilePosition;
        public int TurnCounter;
    }
    
    public class RecipeAutoMake : CookEntity
    {
        public override bool IsProgrammable() => false;

        public RecipeAutoMake()
        {
            InternalCommands.Add(new RecipeAutoMakeCommand());
        }
    }

    public class RecipeAutoMakeCommand : CookCommand
    {
        /// <summary>
        /// Chosen in a forward Enter and consumed in the following Exit, so Enter and Exit must run
        /// as a pair.
        /// </summary>
        private IEnumerable<CookObject> objects;
        private readonly List<RecipeMakeDetails> previousDetails = new List<RecipeMakeDetails>();
        private IEnumerable<CookObject> foodToExpire;
        private int turnCounter;

        public override void Enter(CookObject cookObject, bool forward, RotationOverride rotationOverride = null)
        {
            if (forward)
            {
                // Only objects both ready to advance and flagged to cycle automatically are
                // advanced; the current turnCounter is logged with each one.
                objects = CookObjects.All(x => x.ReadyForRecipeAdvance() && x.CyclesFromAuto);
                objects.Each(x => x.IncrementCyclesDoneThisTurn(forward));
                objects.Each(x => previousDetails.Add(new RecipeMakeDetails
                {
                    CookDef = x.CookDef,
                    TurnCounter = turnCounter,
                    TilePosition = x.TilePositionCurrent
                }));

                foodToExpire = CookObjects.All(x => x.CookDef.MaxFreshness > 0);
            }
            else
            {
                // Forward steps append one turn's entries together, so the matching entries form
                // one run starting here. At turnCounter 5 the entries logged with 4 are undone.
                var indexOfLast = previousDetails.FindIndex(x => x.TurnCounter == turnCounter - 1);
                if (indexOfLast != -1)
                {
                    // Items that are not found come back as null and are skipped; they still count
                    // toward the entries removed.
                    var foundObjects = previousDetails.Where(x => x.TurnCounter == turnCounter - 1).Select(FindCookObject);
                    foundObjects.Each(x => x?.IncrementCyclesDoneThisTurn(false));
                    foundObjects.Each(x => x?.DecrementCyclesUntilReady(false));
                    previousDetails.RemoveRange(indexOfLast, foundObjects.Count());
                }
            }
            // The counter changes after the lookup, so a backward Enter at 5 undoes turn 4 and
            // leaves the counter at 4.
            turnCounter += forward ? 1 : -1;
        }

        private CookObject FindCookObject(RecipeMakeDetails details)
        {
            return CookObjects.All(x => x.TilePositionCurrent.Equals(details.TilePosition) && x.CookDef == details.CookDef).FirstOrDefault();
        }

        public override void Lerp(CookObject cookObject, float lerp) { }

        public override void Exit(CookObject cookObject, bool forward)
        {
            if (!objects.Empty())
            {
                // The countdown happens only forward, after Enter counted the cycle; a backward
                // Enter already reversed both counters.
                if (forward) objects.Each(x => x.DecrementCyclesUntilReady(forward));
                objects = null;
            }

            if (!foodToExpire.Empty())
            {
                foodToExpire.Each(x => x.ExpireFood());
                foodToExpire = null;
            }
        }

        public override GameObject GetTimelineIconPrefab(Settings settings) => null;
    }
}
