/*
 * Identifiers for UI prompt glyphs: empty, dots, stick and face-button directions, the
 * play-program action, OK and logos.
 */
namespace GameCore.UI
{
    public enum UIType
    {
        Empty,
        LeftDot,
        RightDot,
        LeftStickUp,
        LeftStickLeft,
        LeftStickRight,
        LeftStickDown,
        FaceButtonDown,
        FaceButtonLeft,
        FaceButtonRight,
        PlayProgram,
        RightStickRight,
        RightStickLeft,
        OK,
        Logo,
        HandLogo,
        DiscordLogo
    }
}
