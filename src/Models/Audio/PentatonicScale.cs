/*
 * Turns a sound and an integer position into a playback pitch multiplier, using one of six fixed
 * six-entry tables chosen by SoundSettings.ScaleIndex. Entry 0 of the table is the reference, and
 * steps cycle through entries 1 to 5. Each full cycle doubles or halves the result, while a
 * per-sound offset from the sound settings shifts where each sound starts in the cycle.
 */
using System;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using GameCore.Core;
using GameCore.Models;
using GameCore.UI;

namespace GameCore.Models.Audio
{
    public class PentatonicScale 
    {
        /// <summary>
        /// Read on every access, so a changed ScaleIndex takes effect on the next pitch; an index
        /// outside 0 to 5 throws.
        /// </summary>
        public static int[] Scale => Scales[Settings.Instance.SoundSettings.ScaleIndex];

        public static int[] Minor = {
            48-18,
            48-12,
            48-8,
            48-3,
            48+6,
            48+12
        };

        public static int[] Major = {
            48-24, 
            48-21, 
            48-18, 
            48-12,
            48-8,
            48
        };

        public static int[] Egyptian = {
            48-24, 48-21, 
            48-16, 
            48-12, 
            48-6, 
            48
        };

        public static int[] BluesMinor = {
            48-33, 
            48-30,
            48-28,
            48-24,
            48-21,
            48-18
        };

        public static int[] BluesMajor = {
            48-24, 
            48-21,
            48-16,
            48-12,
            48-8,
            48
        };

        public static int[] Pythagorean = {
            48+6, 
            48+16, 
            48+24, 
            48+33,
            48+48,
            48+60
        };

        private static int[][] Scales = {
            Minor, 
            Major,
            Egyptian, 
            BluesMinor, 
            BluesMajor, 
            Pythagorean
        };
        
        /// <summary>
        /// Unlike %, this returns a value in 0 to n-1 for positive n, e.g. mod(-1, 5) is 4 where -1
        /// % 5 is -1.
        /// </summary>
        private static int mod (int k, int n) { 
            var remainder = k % n;
            return remainder < 0 ? remainder + n : remainder;
        }
        
        /// <summary>
        /// Accepts the same 11 sounds as CynerioSfxExtensions.IsPentatonic and throws for any
        /// other.
        /// </summary>
        private static int OffsetForSfx(CynerioSfx cynerioSfx)
        {
            switch (cynerioSfx)
            {
                case CynerioSfx.TurnLeft:
                    return Settings.Instance.SoundSettings.TurnLeftOffset;
                case CynerioSfx.TurnRight:
                    return Settings.Instance.SoundSettings.TurnRightOffset;
                case CynerioSfx.Buy:
                    return Settings.Instance.SoundSettings.BuyOffset;
                case CynerioSfx.Sell:
                    return Settings.Instance.SoundSettings.SellOffset;
                case CynerioSfx.PickUp:
                    return Settings.Instance.SoundSettings.PickUpOffset;
                case CynerioSfx.PutDown:
                    return Settings.Instance.SoundSettings.PutDownOffset;
                case CynerioSfx.Wait:
                    return Settings.Instance.SoundSettings.WaitOffset;
                case CynerioSfx.Move:
                    return Settings.Instance.SoundSettings.MoveOffset;
                case CynerioSfx.RecipeFinishAll:
                    return Settings.Instance.SoundSettings.RecipeFinishAllOffset;
                case CynerioSfx.RecipeStartAll:
                    return Settings.Instance.SoundSettings.RecipeStartAllOffset;
                case CynerioSfx.RecipeManualSecondary:
                    return Settings.Instance.SoundSettings.RecipeManualSecondaryOffset;
                default:
                    throw new ArgumentOutOfRangeException(nameof(cynerioSfx), cynerioSfx, null);
            }
        }



        public static float PitchFor(CynerioSfx cynerioSfx, int index)
        {
            var offsetIndex = index - OffsetForSfx(cynerioSfx); 
            // Steps wrap over the 5 entries after the reference; with the Minor table (30, 36, 40,
            // 45, 54, 60) and offsetIndex 7, modIndex is 2 and octave is 1, giving 2 * 40 / 30 ≈
            // 2.67.
            var modIndex = mod(offsetIndex, Scale.Length - 1);
            // Subtracting modIndex first makes the division exact, so negative steps round down:
            // offsetIndex -1 gives modIndex 4, octave -1 and pitch 0.5 * 54 / 30 = 0.9.
            var octave = (offsetIndex - modIndex) / (Scale.Length - 1);
            // The float from Pow is multiplied in before dividing, so the int entries are never
            // divided as integers.
            return UnityEngine.Mathf.Pow(2, octave)
                    *  Scale[modIndex + 1] / Scale[0];
        }
    }
}
