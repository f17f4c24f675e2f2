/*
 * Collects integer action ids as named constants in four classes across three namespaces, with
 * several names sharing one value where ids have aliases. The numbers are the only link between
 * these classes, so two names with equal values denote the same id.
 */
namespace CookGame.Scripts.Misc
{
    /// <summary>
    /// Rewired action ids. Converts to and from int both ways, so it works as an id and as a parameter type.
    /// </summary>
    public sealed class RewiredAction
    {
        public const int Playback = 6, ToPlay = 6;
        public const int StepLeft = 8, CodeCursorLeft = 8;
        public const int StepRight = 9, CodeCursorRight = 9;
        public const int Wait = 11;
        public const int AutoFinish = 20, Recenter = 20;
        public const int DeleteNext = 21, Delete = 21;
        public const int DeletePrevious = 22, Backspace = 22;
        public const int Left = 27, Right = 28, Down = 29, Up = 30;
        public const int Undo = 36, Redo = 37;
        public const int MousePositionX = 38, MousePositionY = 39;
        /// <summary>
        /// Four aliases share 40, and TimelineActions.LMB is also 40. Actions.MoveX and MoveY reuse
        /// 38 and 39, the same values as the mouse position ids.
        /// </summary>
        public const int MouseLeftButton = 40, MouseLeft = 40, LeftMouseButton = 40, Click = 40;
        public const int MouseRightButton = 41;
        public const int Select = 60, Cancel = 61, Enter = 62;
        public const int A = 63, D = 64, S = 65, W = 66;
        public const int MenuUp = 67, MenuDown = 68, MenuLeft = 69, MenuRight = 70;
        public const int MenuUp2 = 71, MenuDown2 = 72, MenuLeft2 = 73, MenuRight2 = 74;
        public const int MenuSelect2 = 75, MenuBack2 = 76;
        public const int MoveHorizontal = 77, MoveVertical = 78;
        public const int GUI_Undo = 79;
        public const int Debug_InstantWin = 80, Debug_NextLevel = 81, Debug_PreviousLevel = 82;

        private readonly int id;

        private RewiredAction(int id)
        {
            this.id = id;
        }

        public static implicit operator int(RewiredAction action) => action.id;
        /// <summary>
        /// Each conversion from int creates a new instance. The class has no equality override, so
        /// ids are compared by converting them back to int.
        /// </summary>
        public static implicit operator RewiredAction(int id) => new RewiredAction(id);
    }

    public static class RewiredActions
    {
        /// <summary>
        /// 83 follows Debug_PreviousLevel (82), and 84 to 87 are taken by the constants in the
        /// classes below.
        /// </summary>
        public const int TimedRestartPressed = 83;
    }
}

namespace CookGame.Scripts.Misc.Extensions
{
    /// <summary>
    /// Short action ids of the timeline.
    /// </summary>
    public static class TimelineActions
    {
        public const int LMB = 40, RMB = 41, Shift = 86, MouseWheel = 87;
    }
}

namespace GameCore
{
    public static class Actions
    {
        public const int MoveX = 38, MoveY = 39, Menu = 52;
        public const int TimelineCmdIndexSelectAxis = 84, ChangeTimelineSelectIndexDelta = 85;
    }
}
