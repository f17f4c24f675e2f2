/*
 * Kinds of cook object an extra menu can be shown for.
 */
namespace GameCore.Menu
{
    public enum ExtraCookMenuType
    {
        Producer,
        Station,
        Consumer,
        Bot
    }
}
