/*
 * Returns the stored value for a key, or the given default when the key is absent, without
 * throwing.
 */
using System.Collections.Generic;

namespace GameCore.Extensions
{
  public static class IDictionaryExtensions
  {
    public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
    {
      if (dictionary.TryGetValue(key, out var value))
        return value;
      return defaultValue;
    }
  }
}
