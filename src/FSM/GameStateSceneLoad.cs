/*
 * Loads the current level's location through a SceneLoader. When no level has been chosen yet, it
 * first restores the level and save slot from Prefs, writes the corrected values back, and
 * announces the level's requirements as goals.
 */
using System;
using CookGame.Scripts;
using CookGame.Scripts.Misc;
using GameCore.Events;
using GameCore.Misc;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GameCore.FSM
{
    public class GameStateSceneLoad : SingleModelGameState<SceneLoader>
    {
        public GameStateSceneLoad() : base(new SceneLoader(), false)
        {
            
        }

        public override void Enter(string transition)
        {
            base.Enter(transition);
            if (GameStateBlackboard.Level == null)
            {
                // Clamping keeps a stale stored index in range. With 5 levels, a stored 7 becomes
                // 4 and -2 becomes 0. The clamped value is then saved back.
                GameStateBlackboard.LevelIndex = Mathf.Clamp(Prefs.LevelIndex, 0, Settings.Instance.Progression.Levels.Length - 1);
                Prefs.LevelIndex = GameStateBlackboard.LevelIndex;
                GameStateBlackboard.Level = Settings.Instance.Progression.Levels[GameStateBlackboard.LevelIndex];
                // A negative stored save index becomes 0.
                GameStateBlackboard.SaveIndex = Mathf.Max(0, Prefs.SaveIndex);
                Prefs.SaveIndex = GameStateBlackboard.SaveIndex;
                RedBus.DirectPublish(new GoalsUpdatedEvent(GameStateBlackboard.Level.Requirements));
            }

            innerModel.ProcessLocation(GameStateBlackboard.Level.Location);
        }
    }
}
