/*
 * Drives the game's FMOD sound from game events and per-frame state. Init creates the looping
 * ambient and noise instances and subscribes to goal, sell, game-state and playback-cycle events.
 * Goal updates reset a private copy of the level requirements, and each sell event updates it to
 * play a sell sound and a progress riser. Game-state changes start or stop the ambient layer. Play
 * maps a CynerioSfx value to a one-shot, or plays at most one turn or move sound per frame. Update
 * pushes the current speed to a global FMOD parameter every frame.
 */
using System.Linq;
using FMODUnity;
using GameCore.Events;
using CookGame.Scripts.Misc;
using CookGame.Scripts.Phases;
using GameCore.UI;
using UnityEngine;

namespace GameCore.Models.Audio
{
    // this class is Foodie Star specific (compared to PbFmodSounds)
    public class FbFmodSounds : GameModel
    {
        /// <summary>
        /// Copied from the goals event so that changing Made here leaves the event's own
        /// requirement objects untouched; it stays null until the first GoalsUpdatedEvent, and
        /// sells are ignored until then.
        /// </summary>
        private LevelRequirement[] requirements;
        private bool playingAmbient;
        private FMOD.Studio.EventInstance ambientEvent;
        private FMOD.Studio.EventInstance sfxNoiseEvent;
        /// <summary>
        /// Holds the last summed Made value a sell sound was played for, so a sell event that
        /// leaves the total unchanged plays nothing.
        /// </summary>
        private int previousTotalSold;
        /// <summary>
        /// Set only while the riser instance is live; it is held unreleased so it can be stopped
        /// when progress reaches 100% or playback stops.
        /// </summary>
        private FMOD.Studio.EventInstance? dishSellRiserEvent;
        /// <summary>
        /// Holds the frame on which the last move or turn sound played; starting far below zero
        /// lets a sound play even on frame 0.
        /// </summary>
        private int lastMoveFrameCount = -10_000;
        private int lastTurnFrameCount = -10_000;

        public FbFmodSounds() : base(true)
        {
        }

        protected override void Init()
        {
            base.Init();
            // Both looping instances are created once and kept for the model's lifetime;
            // GameStateChanged restarts the same instances each time playback begins.
            ambientEvent = FMODUnity.RuntimeManager.CreateInstance(Settings.FBSettings.Event_sfx_AmbDefault);
            sfxNoiseEvent = FMODUnity.RuntimeManager.CreateInstance(Settings.FBSettings.Event_sfx_SpeedNoise);
            Subscribe<GoalsUpdatedEvent>(OnGoalsUpdated);
            Subscribe<CookItemSellEvent>(IncTotalSold);
            Subscribe<GameStateEvent>(GameStateChanged);
            Subscribe<PlaybackCyclesEvent>(OnPlaybackCycles);
        }

        private void OnGoalsUpdated(GoalsUpdatedEvent evt)
        {
            requirements = evt.Requirements.Select(x => x.Copy()).ToArray();
            // Set to -1 because a sum of Made values is normally never -1, so the first sell after
            // new goals always plays its sound.
            previousTotalSold = -1;
        }
        
        private void OnPlaybackCycles(PlaybackCyclesEvent evt)
        {
            // A zero-cycle event means nothing new was cooked, so no ding plays.
            if (evt.Cycles == 0)
                return; // do not play ding if no new cooked items were added

            PlayOneShot(Settings.FBSettings.Event_sfx_Generic);
        }

        private void GameStateChanged(GameStateEvent evt)
        {
            var playedAmbient = evt.State == GameStateEnum.PlaybackPaused ||
                                evt.State == GameStateEnum.PlaybackPlaying;
            // Acts only on a change between playback and non-playback states; moving from
            // PlaybackPaused to PlaybackPlaying keeps the ambient running without restarting it.
            if (playedAmbient == playingAmbient)
                return;
            playingAmbient = playedAmbient;
            if (playingAmbient)
            {
                ambientEvent.start();
                // The seed and then the current speed are pushed as global parameters right as the
                // loops start, so they play with this run's values rather than stale ones.
                SetGlobalParameter("Seed", Settings.FBSettings.Seed);
                sfxNoiseEvent.start();
                UpdateSpeedParameter();
            }
            else StopAllPlayerEvents();
        }

        private void UpdateSpeedParameter()
        {
            SetGlobalParameter("Speed", Blackboard.ComputedSpeed);
        }

        private void IncTotalSold(CookItemSellEvent evt)
        {
            if (requirements == null)
                return;
            var req = requirements.FirstOrDefault(x => x.Requirement == evt.CookDef);
            // Forward sells add one and reverse sells subtract one, capped at the requirement's
            // Quantity.
            if (req != null)
                req.Made = Mathf.Min(req.Quantity, req.Made + (evt.Forward ? 1 : -1));

            // note: we measure total cooked, but progress shown is total sold (from forward tracking)
            var totalMade = requirements.Sum(x => x.Made);
            // The total covers every requirement, so a sell of an untracked dish or one already at
            // its cap ends here.
            if (totalMade == previousTotalSold)
                return;
            previousTotalSold = totalMade;
            var totalQuantity = requirements.Sum(x => x.Quantity);
            PlayOneShotWithGlobalParameter(Settings.FBSettings.Event_sfx_DishSell,
                Settings.FBSettings.Param_SellCount, totalMade);
            // Integer percentage of all required dishes, rounded down: with quantities 4 and 6
            // (total 10) and 7 made, 7 * 100 / 10 = 70.
            var percentage = totalMade * 100 / totalQuantity;
            if (percentage < Settings.FBSettings.DishSellRiserStartPercentage)
                return;
            SetGlobalParameter(Settings.FBSettings.Param_SellPercentage, percentage);
            // The riser starts on the first sell at or above the configured start percentage and
            // is reused afterwards, while the percentage parameter updates it.
            if (!dishSellRiserEvent.HasValue)
                dishSellRiserEvent = StartEvent(Settings.FBSettings.Event_sfx_DishSellRiser);
            if (percentage < 100)
                return;
            // At 100% the riser fades out and its handle is released and cleared, so a later drop
            // below 100% followed by new sells would start a new one.
            dishSellRiserEvent.Value.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            dishSellRiserEvent.Value.release();
            dishSellRiserEvent = null;
        }

        public static string ToFmodEvent(CynerioSfx cynerioSfx)
        {
            switch (cynerioSfx)
            {
                case CynerioSfx.PickUp: return Settings.FBSettings.Event_sfx_BotPickUp;
                case CynerioSfx.PutDown: return Settings.FBSettings.Event_sfx_BotPutDown;
                case CynerioSfx.DroneLift: return Settings.FBSettings.Event_sfx_DroneLift;
                case CynerioSfx.DroneLand: return Settings.FBSettings.Event_sfx_DroneLand;
                case CynerioSfx.RecipeManualSecondary: return Settings.FBSettings.Event_sfx_ManualSecondary;
                case CynerioSfx.RecipeFinishAll: return Settings.FBSettings.Event_sfx_RecipeMaterialize;
            }

            // Values without a direct event mapping return null; Play handles turns and moves
            // itself, and any other unmapped value plays nothing.
            return null;
        }

        public void Play(CynerioSfx cynerioSfx)
        {
            var fmodEvent = ToFmodEvent(cynerioSfx);
            if (fmodEvent != null)
            {
                RuntimeManager.PlayOneShot(fmodEvent);
            }
            else
            {
                if (cynerioSfx == CynerioSfx.TurnLeft || cynerioSfx == CynerioSfx.TurnRight)
                    ProcessTurn();
                if (cynerioSfx == CynerioSfx.Move || cynerioSfx == CynerioSfx.DroneMove)
                    ProcessMove();   
            }
        }

        private void ProcessTurn()
        {
            // Several turn requests on the same frame produce one sound; the first call on a frame
            // records it, and the rest return.
            if (lastTurnFrameCount >= Time.frameCount)
                return;
            lastTurnFrameCount = Time.frameCount;
            RuntimeManager.PlayOneShot(Settings.FBSettings.Event_sfx_BotTurn);
        }

        private void ProcessMove()
        {
            if (lastMoveFrameCount >= Time.frameCount)
                return;
            lastMoveFrameCount = Time.frameCount;
            PlayOneShotWithLocalParameters(Settings.FBSettings.Event_sfx_BotMove, 
                "X", Blackboard.BotMoveX, 
                "Y", Blackboard.BotMoveY);
        }

        private void PlayOneShotWithGlobalParameter(string fmodEvent, string parameterName, float value)
        {
            SetGlobalParameter(parameterName, value);
            PlayOneShot(fmodEvent);
        }

        private void PlayOneShotWithLocalParameters(string fmodEvent, string param1, float val1, string param2, float val2)
        {
            // Unlike PlayOneShotWithGlobalParameter, these values are set on this instance only,
            // so other playing sounds keep theirs. The instance sits at the origin and is released
            // right after start, which lets FMOD free it once it finishes.
            var instance = RuntimeManager.CreateInstance(fmodEvent);
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(Vector3.zero));
            instance.setParameterByName(param1, val1);
            instance.setParameterByName(param2, val2);
            instance.start();
            instance.release();
        }
        
        private static void PlayOneShot(string fmodEvent)
        {
            // Releasing right after start hands the instance's lifetime to FMOD; callers that must
            // stop a sound later use StartEvent and keep the returned instance.
            StartEvent(fmodEvent).release();
        }

        private static FMOD.Studio.EventInstance StartEvent(string fmodEvent)
        {
            var instance = RuntimeManager.CreateInstance(fmodEvent);
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(Vector3.zero));
            instance.start();
            return instance;
        }
        
        private static void SetGlobalParameter(string parameterName, float value)
        {
            RuntimeManager.StudioSystem.setParameterByName(parameterName, value);
        }

        private void StopAllPlayerEvents()
        {
            // Stops every event under the root bus at once, including the ambient and noise loops,
            // which stay allocated and are started again at the next playback.
            FMODUnity.RuntimeManager.GetBus("bus:/").stopAllEvents(FMOD.Studio.STOP_MODE.IMMEDIATE);
            // The riser stopped with the rest, so its handle is let go and a later playback starts
            // a new one.
            dishSellRiserEvent?.release();
            dishSellRiserEvent = null;
        }

        protected override void Update()
        {
            base.Update();
            // Speed is pushed every frame rather than on change, so the global parameter follows
            // Blackboard.ComputedSpeed with at most a frame's delay.
            UpdateSpeedParameter();
        }
    }
}
