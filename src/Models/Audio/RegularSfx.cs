/*
 * Sound effects for interface actions: dismissing prompts and dialogs, cursor movement, layout
 * menus and the options menu.
 */
namespace GameCore.Models.Audio
{
    public enum RegularSfx
    {
        TutorialPromptDismiss,
        DialogDismiss,
        WorldCursorMove,
        LayoutMenuShowHide,
        LayoutMenuChangeHighlight,
        LayoutMenuSelect,
        LayoutMoveFinish,
        LayoutCodeFinish,
        OptionsMenuShowHide,
        OptionsMenuUpDown,
        OptionsMenuLeftRight,
        OptionsMenuSelect
    }
}
