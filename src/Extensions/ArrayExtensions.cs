/*
 * Fills every slot of an array in place with one value, and finds a value by calling its Equals
 * against each element.
 */
using System;

namespace GameCore.Extensions
{
  public static class ArrayExtensions
  {
    public static void Fill<T>(this T[] originalArray, T with)
    {
      for (var i = 0; i < originalArray.Length; i++)
      {
        originalArray[i] = with;
      }
    }

    public static bool Contains<T>(this T[] array, T toFind)
    {
      return Array.Exists(array, x => toFind.Equals(x));
    }
  }
}
