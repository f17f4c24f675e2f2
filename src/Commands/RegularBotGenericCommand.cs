/*
 * Supplies a regular bot's generic action. The listed commands are tried in array order when the
 * step starts, so a manual recipe advance takes precedence over selling, buying, picking up and
 * the rest. ShouldPerform always reports false.
 */
using CookGame.Scripts.Cook;
using GameCore.Core;

namespace GameCore.Commands
{
    public class RegularBotGenericCommand : GenericCookCommand
    {
        protected override CookCommand[] PossibleCookCommands()
        {
            return new CookCommand[]
            {
                new RecipeManualMakeCommand(), new CookSellCommand(), new CookBuyCommand(), new CookPickUpCommand(), new CookSecondaryActionCommand(), new DumpInGarbageCommand(), new CookPutDownThenSecondaryCommand()
            };
        }

        public override bool ShouldPerform() => false;

        public RegularBotGenericCommand(CookObject bumpedAgainst) : base(bumpedAgainst)
        {
            
        }
    }
}
