/*
 * Forwards cooking-object sounds to FMOD events named in TkSettings. Buy, Sell, manual-recipe and
 * fail sounds start a one-shot event at once. Move, TurnLeft and TurnRight calls are only counted;
 * in each Update, each kind with a nonzero count plays a single event whose NumberOfBots parameter
 * is that count. Counts reset at the end of Update, so calls made after Update in a frame join the
 * next frame's batch.
 */
using CookGame.Scripts.Cook;
using CookGame.Scripts.Cook.DroneFactory.Views;
using CookGame.Scripts.Misc;
using FMODUnity;
using GameCore.Core;
using GameCore.Models;
using UnityEngine;

namespace GameCore.Models.Audio
{
    public class TkFmodSounds : GameModel
    {
        /// <summary>
        /// Sounds not listed here, including the drone sounds, map to null and play nothing.
        /// </summary>
        public static string ToFmodEvent(CynerioSfx cynerioSfx)
        {
            switch (cynerioSfx)
            {
                case CynerioSfx.Buy:
                    return Settings.TkSettings.Event_BotBuy;
                case CynerioSfx.RecipeManualSecondary:
                    return Settings.TkSettings.Event_BotManual;
                case CynerioSfx.Sell:
                    return Settings.TkSettings.Event_BotSell;
                case CynerioSfx.ProgramFail:
                    return Settings.TkSettings.Event_BotFail;
                default:
                    return null;
            }
        }
        
        private int moveCount, rightCount, leftCount;
        
        public void Play(CynerioSfx cynerioSfx)
        {
            if (cynerioSfx == CynerioSfx.Move)
            {
                moveCount ++;
            }
            else if (cynerioSfx == CynerioSfx.TurnLeft)
            {
                leftCount ++;
            }
            else if (cynerioSfx == CynerioSfx.TurnRight)
            {
                rightCount ++;
            }
            else
            {
                var fmodEvent = ToFmodEvent(cynerioSfx);
                if (fmodEvent != null)
                {
                    PlayOneShot(fmodEvent);
                }
            }
        }

        private void PlayOneShotWithLocalParameter(string fmodEvent, string parameterName, float value)
        {
            Debug.LogError($"POSWLP {fmodEvent}//{parameterName}//{value}");
            // The instance is placed at the origin, given the count parameter, then started and
            // released at once; releasing lets FMOD free it once it finishes.
            var instance = RuntimeManager.CreateInstance(fmodEvent);
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(Vector3.zero));
            instance.setParameterByName(parameterName, value, false);
            instance.start();
            instance.release();
        }
        
        private static void PlayOneShot(string fmodEvent)
        {
            Debug.LogError("POS " +fmodEvent);
            StartEvent(fmodEvent).release();
        }
        
        /// <summary>
        /// The caller owns the returned instance and must release it; PlayOneShot does so straight
        /// away.
        /// </summary>
        private static FMOD.Studio.EventInstance StartEvent(string fmodEvent)
        {
            var instance = RuntimeManager.CreateInstance(fmodEvent);
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(Vector3.zero));
            instance.start();
            return instance;
        }

        protected override void Update()
        {
            base.Update();
            // Example: three Move calls in one frame produce one BotMove event with NumberOfBots
            // set to 3.
            if (moveCount > 0)
            {
                PlayOneShotWithLocalParameter(Settings.TkSettings.Event_BotMove, "NumberOfBots", moveCount);
            }

            if (rightCount > 0)
            {
                PlayOneShotWithLocalParameter(Settings.TkSettings.Event_BotRight, "NumberOfBots", rightCount);
            }

            if (leftCount > 0)
            {
                PlayOneShotWithLocalParameter(Settings.TkSettings.Event_BotLeft, "NumberOfBots", leftCount);
            }

            // Counts are reset after playing, so each frame's counts start from zero.
            moveCount = 0;
            rightCount = 0;
            leftCount = 0;
        }
    }
}
