/*
 * This menu item steps the screen resolution left or right through the distinct sizes the display
 * reports. It applies each choice at once and shows it as width x height. In windowed mode it only
 * offers sizes strictly smaller than the desktop in both dimensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace GameCore.UI.OptionsMenu
{
  public class ResolutionOptionsMenuItem : LeftRightOptionsMenuItem
  {
    public ResolutionOptionsMenuItem (GameObject view) : base(view) {}

    protected override void Init ()
    {
      base.Init ();
      UpdateResolutionText (Screen.width, Screen.height);
    }

    private void UpdateResolutionText (int width, int height)
    {
      UpdateText (string.Format("{0}x{1}", width, height));
    }

    private void ProcessResolutionChange (int delta)
    {
      var resolutions = AvailableResolutions ();
      // If the current size is not in the list, FindIndex gives -1. A right press then lands on
      // entry 0.
      int current = Array.FindIndex (resolutions, x => x.width == Screen.width && x.height == Screen.height);

      // Adding Length keeps the index nonnegative for a left press. With four sizes and current 0,
      // (0 - 1 + 4) % 4 = 3 wraps to the last entry.
      var newRes = resolutions [(current + delta + resolutions.Length) % resolutions.Length];
      int width = newRes.width, height = newRes.height;

      // The current full-screen mode is kept, and only the size changes.
      Screen.SetResolution (width, height, Screen.fullScreen);

      UpdateResolutionText (width, height);
    }

    private static Resolution[] AvailableResolutions ()
    {
      var options = new List<Resolution> ();

      foreach (var res in Screen.resolutions) {
        if (Screen.fullScreen ||
            (res.width < Screen.currentResolution.width &&
            res.height < Screen.currentResolution.height))
        {
          // Don't add dupe resolutions
          if (!options.Any (x => x.width == res.width && x.height == res.height)) {
            options.Add (res);
          }
        }
      }

      return options.ToArray ();
    }

    public override void ProcessLeft ()
    {
      base.ProcessLeft ();
      ProcessResolutionChange (-1);
    }

    public override void ProcessRight ()
    {
      base.ProcessRight ();
      ProcessResolutionChange (1);
    }
  }
}
