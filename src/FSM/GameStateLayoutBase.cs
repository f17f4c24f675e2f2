/*
 * Layout states built on a LayoutPhase passed to their constructor. They pass addToParent as
 * false, so the base class never registers the phase or toggles it, and these states manage its
 * Active flag themselves. Only the Free state starts the phase, and only while the phase is
 * inactive. Moving between layout states therefore keeps the current layout unless an exit resets
 * it.
 */
using GameCore.Phases;

namespace GameCore.FSM
{
    public class GameStateLayoutBase : SingleModelGameState<LayoutPhase>
    {
        public GameStateLayoutBase(LayoutPhase layoutPhase) : base(layoutPhase, false, false)
        {
            // Escape does not go back from these states; Free turns it back on.
            BackOnEsc = false;
        }

        public override void Exit(string transition)
        {
            base.Exit(transition);
            
            //On exiting layout, if not opening menu, reset everything to initial state
            if ("play" == transition || GetType() == typeof(GameStateLayoutFree) && "back" == transition)
            {
                // && binds tighter than ||. So this runs on the play transition from any layout
                // state, but on back only from the Free state.
                innerModel.OnPhaseEnd();
                innerModel.Active = false;
            }
        }
    }

    public class GameStateLayoutFree : GameStateLayoutBase
    {
        public GameStateLayoutFree(LayoutPhase layoutPhase) : base(layoutPhase)
        {
            BackOnEsc = true;
        }

        public override void Enter(string transition)
        {
            base.Enter(transition);
            
            // An Active phase means the layout is still running after a visit to another layout
            // state, so it is not restarted.
            if (innerModel.Active == false)
            {
                innerModel.Active = true;
                // Active is set at once, and OnPhaseStart is deferred a frame.
                ExecuteNextFrame.Execute(() => innerModel.OnPhaseStart());
            }
        }
    }
    
    public class GameStateLayoutMenu : GameStateLayoutBase
    {
        public GameStateLayoutMenu(LayoutPhase layoutPhase) : base(layoutPhase)
        {
        }
    }

    public class GameStateLayoutMove : GameStateLayoutBase
    {
        public GameStateLayoutMove(LayoutPhase layoutPhase) : base(layoutPhase)
        {
        }
    }

    public class GameStateLayoutCode : GameStateLayoutBase
    {
        public GameStateLayoutCode(LayoutPhase layoutPhase) : base(layoutPhase)
        {
        }
    }

    public class GameStateLayoutLink : GameStateLayoutBase
    {
        public GameStateLayoutLink(LayoutPhase layoutPhase) : base(layoutPhase)
        {
        }
    }
}
