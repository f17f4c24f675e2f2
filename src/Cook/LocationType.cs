namespace CookGame.Scripts.Cook
{
    /// <summary>
    /// Location scenes and the regions that pick a colour theme.
    /// </summary>
    public enum LocationType
    {
        Kitchen,
        Delivery,
        Farm,
        Bridge,
        DroneFactory,
        Europe,
        Asia,
        Americas,
        Egypt,
        America = Americas
    }
}
