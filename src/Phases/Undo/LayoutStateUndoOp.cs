/*
 * Records a transition of the layout phase between two states, each paired with the cook object in
 * focus, which may be null. Undo transitions to the start state and object and Redo to the end
 * state and object, both through LayoutPhase.TransitionTo. Subclasses extend this to restore extra
 * state around the transition.
 */
using GameCore.Core;

namespace GameCore.Phases.Undo
{
    public class LayoutStateUndoOp : UndoOp
    {
        readonly LayoutState startState;
        readonly LayoutState endState;
        /// <summary>
        /// Protected so subclasses can reposition the starting object after the transition.
        /// </summary>
        protected readonly CookObject startCookObject;
        readonly CookObject endCookObject;
        readonly LayoutPhase layoutPhase;

        public LayoutStateUndoOp(LayoutState startState, CookObject startCookObject, LayoutState endState, CookObject endCookObject)
        {
            this.startState = startState;
            this.endState = endState;
            this.startCookObject = startCookObject;
            this.endCookObject = endCookObject;
            layoutPhase = GameMain.Find<LayoutPhase>();
        }

        public override void Undo()
        {
            layoutPhase.TransitionTo(startState, startCookObject);
        }

        public override void Redo(int index, int total)
        {
            layoutPhase.TransitionTo(endState, endCookObject);
        }

        public override string ToString()
        {
            // Labels are fixed strings, not looked up through UndoLoc; the end state is checked
            // before the start state.
            if (endState == LayoutState.EditCode)
                return "Start Code Edit";
            if (endState == LayoutState.MoveItem)
                return "Start Move Object";
            if (startState == LayoutState.MoveItem)
                return "End Move Object";
            return $"TODO {startState} to {endState} layout state op";
        }

        public override bool CanCoalesce(UndoOp other)
        {
            return false;
        }
    }
}
