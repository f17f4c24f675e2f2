/*
 * Drone version of the generic command. It offers a fixed set of candidate commands, and every
 * candidate acts on the drone's own tile.
 */
using GameCore.Core;
using CookGame.Scripts.Misc;
using UnityEngine;
using GameCore.Commands;

namespace GameCore.Commands
{
    public class DroneGenericCommand : GenericCookCommand
    {
        public DroneGenericCommand(CookObject bumpedAgainst) : base(bumpedAgainst)
        {
        }

        protected override CookCommand[] PossibleCookCommands()
        {
            // The candidates are handed to the base class in this order.
            var possibles = new CookCommand[]
            {
                new RecipeManualMakeCommand(),
                new CookSellCommand(),
                new CookBuyCommand(),
                new CookPickUpCommand(),
                new CookPutDownThenSecondaryCommand(),
                new CookSecondaryActionCommand(),
                new DroneChargeCommand(),
                new CookWaitCommand()
            };

            // Each candidate is switched to act on the drone's own tile.
            possibles.Each(x => x.OperatesOnSameTile = true);

            return possibles;
        }
    }
}
