/*
 * Layout sub-modes: free movement, moving an item, editing code, linking a bot.
 */
namespace GameCore.Phases
{
    public enum LayoutState
    {
        FreeMove,
        MoveItem,
        EditCode,
        LinkBot
    }
}
