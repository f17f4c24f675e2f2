/*
 * Maps each CynerioSfx value to the data used to play it: whether it belongs to the pitched
 * pentatonic set, the name of its newer per-tempo clip resource, and the index of its legacy clip
 * in the sound settings. The three switches list different sets of values, so a sound can have one
 * mapping and lack another.
 */
using System;
using System.Runtime.CompilerServices;
using CookGame.Scripts.Misc;

namespace GameCore.Models.Audio
{
    public static class CynerioSfxExtensions
    {    
        /// <summary>
        /// These 11 values are the ones PentatonicScale.OffsetForSfx accepts; Sounds uses this set
        /// to apply its playback-state and concurrency limits.
        /// </summary>
        public static bool IsPentatonic(this CynerioSfx cynerioSfx)
        {
            switch (cynerioSfx)
            {
                case CynerioSfx.TurnLeft:
                case CynerioSfx.TurnRight:
                case CynerioSfx.Buy:
                case CynerioSfx.Sell:
                case CynerioSfx.PickUp:
                case CynerioSfx.PutDown:
                case CynerioSfx.Wait:
                case CynerioSfx.Move:
                case CynerioSfx.RecipeFinishAll:
                case CynerioSfx.RecipeStartAll:
                case CynerioSfx.RecipeManualSecondary:
                    return true;
                default:
                    return false;
            }
        }

        public static string NewSfxFile(this CynerioSfx cynerioSfx, int bpm)
        {
            // Returns null when the value has no suffix, e.g. RecipeStartAll, which is pentatonic
            // but has no new clip.
            if (NewSfxFileSuffix(cynerioSfx) == null)
            {
                return null;
            }
            // Example: bpm 120 and TurnLeft give "nn_sfx_v7_120bpm_turn-left", which is used as a
            // Resources path.
            return $"nn_sfx_v7_{bpm}bpm_{NewSfxFileSuffix(cynerioSfx)}";
        }
        
        public static string NewSfxFileSuffix(this CynerioSfx cynerioSfx)
        {
            switch (cynerioSfx)
            {
                case CynerioSfx.TurnLeft:
                    return "turn-left";
                case CynerioSfx.TurnRight:
                    return "turn-right";
                case CynerioSfx.Buy:
                    return "buy";
                case CynerioSfx.Sell: 
                    return "sell";
                case CynerioSfx.PickUp:
                    return "pick-up";
                case CynerioSfx.PutDown:
                    return "put-down";
                case CynerioSfx.Wait:
                    return "wait";
                case CynerioSfx.Move:
                    return "move";
                case CynerioSfx.DroneLift:
                    return "drone-up";
                case CynerioSfx.DroneLand:
                    return "drone-down";
                // DroneMove shares the "move" clip with Move.
                case CynerioSfx.DroneMove:
                    return "move";
                case CynerioSfx.RecipeFinishAll:
                    return "secondary";
                default:
                    // Null here makes NewSfxFile return null, and the caller then plays nothing.
                    return null;
            }
        }
        
        /// <summary>
        /// Returns an index into SoundSettings.NewSfx, read from the sound settings on every call.
        /// </summary>
        public static int ClipIndex(this CynerioSfx cynerioSfx)
        {
            switch (cynerioSfx)
            {
                case CynerioSfx.TurnLeft:
                    return Settings.Instance.SoundSettings.TurnLeftIndex;
                case CynerioSfx.TurnRight:
                    return Settings.Instance.SoundSettings.TurnRightIndex;
                case CynerioSfx.Buy:
                    return Settings.Instance.SoundSettings.BuyIndex;
                case CynerioSfx.Sell: 
                    return Settings.Instance.SoundSettings.SellIndex;
                case CynerioSfx.PickUp:
                    return Settings.Instance.SoundSettings.PickUpIndex;
                case CynerioSfx.PutDown:
                    return Settings.Instance.SoundSettings.PutDownIndex;
                case CynerioSfx.Wait:
                    return Settings.Instance.SoundSettings.WaitIndex;
                case CynerioSfx.Move:
                    return Settings.Instance.SoundSettings.MoveIndex;
                case CynerioSfx.RecipeFinishAll:
                    return Settings.Instance.SoundSettings.RecipeFinishAllIndex;
                case CynerioSfx.RecipeStartAll:
                    return Settings.Instance.SoundSettings.RecipeStartAllIndex;
                case CynerioSfx.RecipeManualSecondary:
                    return Settings.Instance.SoundSettings.RecipeManualSecondaryIndex;
                case CynerioSfx.ProgramFail:
                    // ProgramFail has no index of its own and reuses the Wait clip.
                    return Settings.Instance.SoundSettings.WaitIndex;
                default:
                    // Drone sounds and any other unlisted value throw, so the legacy clip lookup
                    // must not receive them.
                    throw new ArgumentOutOfRangeException(nameof(cynerioSfx), cynerioSfx, null);
            }
        }
    }
}
