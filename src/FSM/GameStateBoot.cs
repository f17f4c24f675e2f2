/*
 * Boot screen. GameStateBoot wraps a GameBoot model from the first half of the game and turns on
 * the view marked BootCamera when entered. The model finds its view through the GameBoot tag. On
 * the first frame with any key down, it hides that view and calls TransitionForward.
 */
using GameCore.Core;
using GameCore.Misc;
using GameCore.Models;
using GameCore.SceneManagement;
using UnityEngine;

namespace GameCore.FSM
{
    public class GameBoot : GameModel
    {
        protected override string GetViewMarkerTag()
        {
            return "GameBoot";
        }

        protected override void Update()
        {
            base.Update();
            
            if (UnityEngine.Input.anyKeyDown)
            {
                // The view is hidden before the transition is requested.
                View.SetActive(false);
                TransitionForward();
            }
            
        }

        public GameBoot() : base(true)
        {
            
        }
    }

    public class GameStateBoot : SingleModelGameState<GameBoot>
    {
        public GameStateBoot() : base(new GameBoot(), true)
        {
            
        }

        public override void Enter(string transition)
        {
            base.Enter(transition);

            GameMain.Instance.ViewMarkerFor("BootCamera").SetActive(true);
        }
    }
}
