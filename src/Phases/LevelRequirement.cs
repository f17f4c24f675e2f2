using System;
using CookGame.Scripts.Cook;

namespace CookGame.Scripts.Phases
{
    /// <summary>
    /// A dish and how many to sell; Made counts the sales at run time.
    /// </summary>
    [Serializable]
    public class LevelRequirement
    {
        public CookDef Requirement;
        public int Quantity;
        public int Made;

        public LevelRequirement Copy() => new LevelRequirement { Requirement = Requirement, Quantity = Quantity, Made = Made };
    }
}
