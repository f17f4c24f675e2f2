/*
 * This menu item cycles the vsync count through 0, 1 and 2 with wraparound. It saves the value to
 * prefs, applies it to QualitySettings and shows a localized off, on or half label. Init reapplies
 * the stored value, or 1 if nothing is stored.
 */
using UnityEngine;
using GameCore.Misc;

namespace GameCore.UI.OptionsMenu
{
  public class VSyncOptionsMenuItem : LeftRightOptionsMenuItem {
    private int vsyncCount;

    public VSyncOptionsMenuItem (GameObject view) : base (view) {}

    protected override void Init () {
      base.Init ();
      vsyncCount = Prefs.GetInt (VSyncCountKey, 1);
      // A zero delta still normalizes a stored value into 0..2 and pushes it to prefs, settings
      // and text.
      ApplyVSyncCount ();
    }

    private string TermForVSyncValue()
    {
      switch (vsyncCount) {
      case 0:
        return "off";
      case 1:
        return "on";
      case 2:
        return "half";
      default:
        return "unknown";
      }
    }

    private void ApplyVSyncCount (int delta = 0)
    {
      // Adding 3 keeps the sum nonnegative: from 0 with delta -1, (0 + 2) % 3 = 2, so left from
      // off wraps to half.
      vsyncCount += (delta + 3);
      vsyncCount %= 3;

      Prefs.SetInt(VSyncCountKey, vsyncCount, true);
      QualitySettings.vSyncCount = vsyncCount;

      // Any value outside 0..2 would look up the "unknown" key, but the modulo above keeps the
      // count in range.
      UpdateText(Models.GameModel.Loc("MainMenu/VSync_" + TermForVSyncValue()));
    }

    public override void ProcessLeft () {
      base.ProcessLeft ();
      ApplyVSyncCount (-1);
    }

    public override void ProcessRight () {
      base.ProcessRight ();
      ApplyVSyncCount (1);
    }
  }
}
