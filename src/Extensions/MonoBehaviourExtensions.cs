/*
 * Schedules an action through a coroutine on the given MonoBehaviour, either on the next frame or
 * after a delay in seconds.
 */
using System;
using System.Collections;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace GameCore.Extensions
{
  public static class MonoBehaviourExtensions
  {
    public static void ExecuteNextFrame(this MonoBehaviour monoBehaviour, Action action)
    {
      monoBehaviour.StartCoroutine(_executeNextFrame(action));
    }
    
    private static IEnumerator _executeNextFrame(Action action)
    {
      yield return 0;
      action();
    }
    
    public static void InvokeLater(this MonoBehaviour monoBehaviour, Action action, float delay)
    {
      monoBehaviour.StartCoroutine(_invoke(delay, action));

    }
    
    private static IEnumerator _invoke(float delay, Action action)
    {
      // With no positive delay the action runs inside the StartCoroutine call, before InvokeLater
      // returns.
      if (delay > 0)
      {
        yield return new WaitForSeconds(delay);
      }
      action();
      yield return null;
    }
  }
}
