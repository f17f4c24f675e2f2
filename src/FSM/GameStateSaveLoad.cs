/*
 * Pass-through state from the second half of the game: entering it runs the base Enter and then
 * requests a forward transition next frame.
 */
namespace GameCore.FSM
{
    public class GameStateSaveLoad : GameState
    {
        public GameStateSaveLoad() : base(false)
        {
        }

        public override void Enter(string transition)
        {
            base.Enter(transition);
            
            TransitionNextFrame();
        }
    }
}
