/*
 * Color is a struct, so WithAlpha returns an altered copy.
 */
using UnityEngine;

namespace GameCore.Extensions
{
  public static class ColorExtensions
  {
    public static Color WithAlpha(this Color color, float alpha)
    {
      color.a = alpha;
      return color;
    }
  }
}
