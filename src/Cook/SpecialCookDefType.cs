namespace CookGame.Scripts.Cook
{
    /// <summary>
    /// Marks cook defs that commands look for.
    /// </summary>
    public enum SpecialCookDefType
    {
        None,
        Garbage
    }
}
