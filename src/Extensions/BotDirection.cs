/*
 * Four facings in clockwise order, starting from Up.
 */
namespace GameCore.Extensions
{
    public enum BotDirection
    {
        Up,
        Right,
        Down,
        Left
    }
}
