/*
 * Holds a transition name, stored exactly as given to the constructor.
 */
namespace GameCore.FSM
{
    public class GameStateTransition
    {
        public string Name;   

        public GameStateTransition(string name)
        {
            Name = name;
        }
    }
}
