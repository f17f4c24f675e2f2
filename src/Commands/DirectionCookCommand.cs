/*
 * Base for commands that carry a BotDirection. When such a command is duplicated for a linked bot,
 * the copy's direction is mirrored and then rotated according to the link.
 */
using GameCore.Extensions;

namespace GameCore.Commands
{
    public abstract class DirectionCookCommand : CookCommand
    {
	    public BotDirection Direction;

	    public override CookCommand Duplicate(LinkInfo linkInfo)
	    {
		    var command = (DirectionCookCommand) base.Duplicate(linkInfo);
		    if (linkInfo.FlipUpDown)
			    command.Direction = command.Direction.FlipUpDown();
		    if (linkInfo.FlipLeftRight)
			    command.Direction = command.Direction.FlipLeftRight();
		    // The rotation runs after both flips, so it acts on the already mirrored direction.
		    command.Direction = command.Direction.Rotate(linkInfo.Rotation);
		    return command;
	    }
    }
}
