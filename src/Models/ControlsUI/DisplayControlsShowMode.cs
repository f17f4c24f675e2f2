/*
 * Which groups of control hints are displayed, from the play bar alone up to all of them.
 */
namespace GameCore.Models.ControlsUI
{
    public enum DisplayControlsShowMode
    {
        OnlyPlayBar,
        PlayBar_MoveButtons,
        PlayBar_CodeLeftRight,
        PlayBar_MoveButtons_CodeLeftRight,
        All
    }
}
