/*
 * Answers whether the mouse is over a given UI object by raycasting through an EventSystem and
 * caching the hit list per EventSystem. raycastResults holds one reused list per EventSystem, and
 * frameIndexes records which pointer state or frame that list was last filled for, so repeated
 * queries in between do not raycast again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameCore.Extensions
{
  public static class GameObjectExtensions
  {
    static readonly Dictionary<EventSystem, double> frameIndexes = new Dictionary<EventSystem, double>();
    static readonly Dictionary<EventSystem, List<RaycastResult>> raycastResults = new Dictionary<EventSystem, List<RaycastResult>>();
    
    // can be used in awake to handle the case that hover is already happening while object is enabled
    public static List<RaycastResult> CurrentRaycastResults(EventSystem overrideEventSystem = null)
    {
      var eventSystem = overrideEventSystem ?? EventSystem.current;
      var raycastResultsForEvtSystem = raycastResults.GetValueOrDefault(eventSystem, null);

      if (raycastResultsForEvtSystem == null)
      {
        raycastResultsForEvtSystem = new List<RaycastResult>();
        raycastResults[eventSystem] = raycastResultsForEvtSystem;
      }

      // The key packs the pointer position into one number, e.g. (100, 200) gives 5000200, so the
      // list is refilled only when the mouse moves, not on every frame.
      var frameKey = UnityEngine.Input.mousePosition.x * (50000.0) + UnityEngine.Input.mousePosition.y;
      // -1 marks an EventSystem that has never been raycast.
      var alreadyComputedFrame = frameIndexes.GetValueOrDefault(eventSystem, -1) == frameKey;
      if (!alreadyComputedFrame)
      {
        frameIndexes[eventSystem] = frameKey;
        var pointerData = new PointerEventData(eventSystem) {position = UnityEngine.Input.mousePosition};
        // RaycastAll clears and refills the cached list in place, so every caller holding it sees
        // the next refill.
        eventSystem.RaycastAll(pointerData, raycastResultsForEvtSystem);
      }
      
      return raycastResultsForEvtSystem;
    }
    
    public static bool IsMouseOverThis(this GameObject gameObject, EventSystem overrideEventSystem = null)
    {
      var raycastResults = CurrentRaycastResults(overrideEventSystem);
      for (var i = 0; i < raycastResults.Count; i++)
        if (raycastResults[i].gameObject == gameObject) 
          return true;
      return false;
    }

    private static List<RaycastResult> ResultsFor(EventSystem overrideEventSystem)
    {
      var eventSystem = overrideEventSystem ?? EventSystem.current;
      var raycastResultsForEvtSystem = raycastResults.GetValueOrDefault(eventSystem, null);

      if (raycastResultsForEvtSystem == null)
      {
        raycastResultsForEvtSystem = new List<RaycastResult>();
        raycastResults[eventSystem] = raycastResultsForEvtSystem;
      }
      
      // This variant keys the cache by Time.frameCount, refreshing once per frame.
      if (frameIndexes.GetValueOrDefault(eventSystem, -1) != Time.frameCount)
      {
        frameIndexes[eventSystem] = Time.frameCount;
        var pointerData = new PointerEventData(eventSystem) {position = UnityEngine.Input.mousePosition};
        eventSystem.RaycastAll(pointerData, raycastResultsForEvtSystem);
      }
      return raycastResultsForEvtSystem;
    }
  }
}
