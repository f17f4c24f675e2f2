/*
 * Sound effects for in-game actions: bot turns, trading, carrying, moving, drone flight, recipe
 * starts and finishes, station work and program failure.
 */
namespace GameCore.Models.Audio
{
    public enum CynerioSfx
    {
        TurnLeft,
        TurnRight,
        Buy,
        Sell,
        PickUp,
        PutDown,
        Wait,
        Move,
        DroneLift,
        DroneLand,
        DroneMove,
        RecipeFinishAll,
        RecipeStartAll,
        RecipeFinishInstant,
        RecipeFinishAuto,
        RecipeFinishManual,
        RecipeFinishMixed,
        RecipeManualSecondary,
        /// <summary>
        /// One effect per kind of station work.
        /// </summary>
        StationCut,
        StationBoil,
        StationPlate,
        StationBlend,
        StationGrind,
        StationBake,
        StationFerment,
        StationJuice,
        StationToast,
        StationBowl,
        StationGrill,
        StationFry,
        StationRoll,
        StationHammer,
        ProgramFail
    }
}
