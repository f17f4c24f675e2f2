/*
 * Generic first-half state for any MainMenuScreen model. The base activation is deferred a frame,
 * but this state shows the screen's view immediately on Enter and hides it on Exit.
 */
using GameCore.Misc;
using GameCore.Models;
using GameCore.UI.OptionsMenu;
using GameCore.SceneManagement;
using UnityEngine;

namespace GameCore.FSM
{
    public class GameStateMainMenuScreen<T> : SingleModelGameState<T> where T : MainMenuScreen
    {
        public GameStateMainMenuScreen(T menu) : base(menu, true)
        {
        }

        public override void Enter(string transition)
        {
            base.Enter(transition);
            
            innerModel.ShowView(true);
        }        
        
        public override void Exit(string transition)
        {
            base.Exit(transition);
            
            innerModel.ShowView(false);
        }
    }
}
