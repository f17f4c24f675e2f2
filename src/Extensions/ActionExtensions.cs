/*
 * Chains delegates into one: the returned action runs the first, then each of the others in array
 * order; the generic form skips null entries.
 */
using System;
using CookGame.Scripts.Misc;

namespace GameCore.Extensions
{
  public static class ActionExtensions
  {
    public static Action Compound(this Action action, params Action[] others)
    {
      return () =>
      {
        action();
        others.Each(x => x());
      };      
    }
    
    public static Action<T> Compound<T>(this Action<T> action, params Action<T>[] others)
    {
      return x =>
      {
        action?.Invoke(x);
        others.Each(y => y?.Invoke(x));
      };      
    }
  }
}
