/*
 * Holds flip flags, a rotation and a temporary linked-to id for one link.
 */
using GameCore.Extensions;

namespace GameCore.Commands
{
    public class LinkInfo
    {
        public bool FlipLeftRight;
        public bool FlipUpDown;
        public BotDirection Rotation;

        public string TempLinkedToId;
    }
}
