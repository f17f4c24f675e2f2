/*
 * Holds one edge of the phase graph: the source phase, the trigger, the target phase, and a level
 * index shift that defaults to zero.
 */
namespace GameCore.Phases
{
  public class PhaseTransition
  {
    public string From;
    public string To;
    public GamePhaseTransition On;
    public int LevelIndexDelta;

    public PhaseTransition(string from, GamePhaseTransition on, string to, int levelIndexDelta = 0)
    {
      From = from;
      On = on;
      To = to;
      LevelIndexDelta = levelIndexDelta;
    }
  }
}
