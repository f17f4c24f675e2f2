using System;

namespace CookGame.Scripts.Cook
{
    /// <summary>
    /// How many of a cook def a level allows; 0 hides it from the menus.
    /// </summary>
    [Serializable]
    public class LevelConstraint
    {
        public CookDef CookDef;
        public int Count;
    }
}
