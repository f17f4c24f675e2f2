/*
 * Builds the settings screen: music and sound volume, resolution, full screen, VSync and keyboard
 * layout rows, each a two-column line, followed by BACK.
 */
namespace GameCore.UI.OptionsMenu {
    public class OptionsMenu : MainMenuScreen {
        protected override void PopulateMenuItems() {
            // The third argument picks music (true) or sound effects (false) for the same volume
            // item type.
            AddMenuItem(new VolumeOptionsMenuItem(ViewForChild("MusicVolume"), OptionsMenuItem.MusicVolumeKey, true));
            AddMenuItem(new VolumeOptionsMenuItem(ViewForChild("SoundsVolume"), OptionsMenuItem.SoundsVolumeKey, false));
            AddMenuItem(new ResolutionOptionsMenuItem(ViewForChild("Resolution")));
            AddMenuItem(new FullScreenOptionsMenuItem(ViewForChild("FullScreen")));
            AddMenuItem(new VSyncOptionsMenuItem(ViewForChild("VSync")));
            AddMenuItem(new KeyboardLayoutOptionsMenuItem(ViewForChild("KeyboardLayout")));
            MenuItemFor("BACK", TransitionBack);
        }
    }
}
