using UnityEngine;

namespace CookGame.Scripts.Cook
{
    /// <summary>
    /// Ingredients on a station make the result, ready after Cycles turns (Auto or Manual).
    /// </summary>
    public class RecipeDef : ScriptableObject
    {
        public CookDef Result;
        public int ResultCount = 1;
        public CookDef Station;
        public CookDef[] Ingredients = new CookDef[0];
        public int[] Counts = new int[0];
        public int Cycles;
        public bool Auto;
        public bool Manual;

        /// <summary>
        /// Copies of Ingredients[i] needed; 1 unless Counts says more.
        /// </summary>
        public int CountFor(int i) => i < Counts.Length && Counts[i] > 0 ? Counts[i] : 1;
    }
}
