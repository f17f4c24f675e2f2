namespace CookGame.Scripts.Cook
{
    /// <summary>
    /// Which entity a cook def gets at run time.
    /// </summary>
    public enum CookEntityType
    {
        None,
        Program,
        Enemy,
        Drone,
        Teleport,
        ConveyorBelt,
        RecipeAutoMake,
        RecipeMaker,
        Bot,
        Rail
    }
}
