/*
 * This menu item adjusts music or sound-effect volume on an integer 0 to 10 scale. The value is
 * stored under the key given to the constructor and defaults to 5. Each change is clamped and
 * saved. It is shown as a number and passed to the sound manager divided by 10.
 */
using GameCore.Misc;
using UnityEngine;


using AudioSounds = GameCore.Models.Audio.Sounds;


namespace GameCore.UI.OptionsMenu
{
  public class VolumeOptionsMenuItem : LeftRightOptionsMenuItem
  {
    private string volumeKey;
    private bool forMusic;

    public VolumeOptionsMenuItem (GameObject view, string volumeKey,
        bool forMusic) : base(view)
    {
      this.volumeKey = volumeKey;
      this.forMusic = forMusic;
    }

    private int GetInt (string key) => Prefs.GetInt (key, 5);

    protected override void Init ()
    {
      base.Init ();

      int curVolume = GetInt (volumeKey);
      ActualSetVolume (curVolume);
      UpdateText (curVolume.ToString ());
    }

    public override void ProcessLeft ()
    {
      ProcessChange (-1);
    }

    public override void ProcessRight ()
    {
      ProcessChange (1);
    }

    private void ProcessChange (int delta)
    {
      // Clamping makes presses past either end do nothing: at 10, right stays 10.
      var newVolume = Mathf.Clamp(GetInt (volumeKey) + delta, 0, 10);
      Prefs.SetInt (volumeKey, newVolume, true);

      // The text is read back from prefs, so it shows the value just stored.
      UpdateText (GetInt (volumeKey).ToString ());

      // This sounds annoying but don't play a sound when changing 
      // VolumeSFX
      ActualSetVolume(newVolume);
    }

    private void ActualSetVolume (int newVolume)
    {
      // The flag picks the channel. A stored 7 becomes 0.7 on that channel.
      if (forMusic) {
        AudioSounds.Instance.SetMusicVolume (newVolume / 10f);
      } else {
        AudioSounds.Instance.SetSfxVolume (newVolume / 10f);
      }

    }

    /// <summary>
    /// Converts the 0 to 10 scale to decibels. 5 gives 20 * log10(0.5) ≈ -6.02, and 0 returns -144
    /// because log10(0) is undefined.
    /// </summary>
    private float LinearToDecibel (int volume)
    {
      float value = volume / 10f;
      return (value != 0)? 20f * Mathf.Log10(value): -144.0f;
    }

  }
}
