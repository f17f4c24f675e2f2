/*
 * Caches the game camera, found through ViewMarker components with FindObjectsOfTypeAll so
 * inactive objects are included, and activates its object.
 */
using System.Linq;
using CookGame.Scripts._MonoBehaviours;
using GameCore.Models;
using UnityEngine;

namespace GameCore.UI
{
    public class CameraHolder 
    {
        static Camera camera;
        /// <summary>
        /// Searches again only while the cached field is null or its camera destroyed.
        /// </summary>
        public static Camera Camera => camera == null ? RefreshCamera() : camera;

        public static Camera RefreshCamera()
        {
            var markers = Resources.FindObjectsOfTypeAll<ViewMarker>();
            var all = markers.Select(x => x.GetComponent<Camera>());
            // Takes the first marker carrying a Game-type Camera whose name lacks "Boot"; yields
            // null when none match.
            camera = all.FirstOrDefault(x => x != null && x.cameraType == CameraType.Game && !x.name.Contains("Boot"));
            // Activated here because the search also returns objects that are inactive.
            camera?.gameObject.SetActive(true);
            
            return camera;
        }

        private static void PrintCamera(Camera x)
        {
            Debug.LogError($"Camera {x} {x?.name}//{x?.scene.name}");
        }
    }
}
