/*
 * Keyboard layouts selectable from the options menu.
 */
namespace GameCore.UI.OptionsMenu
{
    public enum KeyboardLayoutEnum
    {
        QWERTY,
        QWERTZ,
        AZERTY,
        Dvorak,
        Colemak,
        Workman
    }
}
