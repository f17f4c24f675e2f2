/*
 * Actions an extra menu can offer: programming, loop starts, linking a bot's program with flips,
 * rotations or cancel, moving and deleting.
 */
namespace GameCore.Menu
{
    public enum ExtraActionMenu
    {
        Program,
        LoopStartLeft,
        LoopStartRight,
        LinkBotProgram,
        LinkBotProgramFlipUpDown,
        LinkBotProgramFlipLeftRight,
        LinkBotProgramRotateClockwise,
        LinkBotProgramRotateCounterClockwise,
        LinkBotProgramCancel,
        Move,
        Delete,
        DeleteAll
    }
}
