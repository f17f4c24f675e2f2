/*
 * Switches the game between location scenes, each loaded additively at a build index one above its
 * position in SceneOrder. A full-screen overlay Image goes opaque, the previous location's scene
 * is unloaded and the new one is loaded. Once a camera is available, the overlay fades out and
 * TransitionForward runs. LoadedLocation holds the current location and is set as soon as a load
 * is requested, before the scene is ready.
 */
using System;
using System.Collections;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Delivery.Models;
using CookGame.Scripts.Delivery.Views;
using CookGame.Scripts.Events;
using CookGame.Scripts.Misc;
using DG.Tweening;
using GameCore.Events;
using GameCore.Extensions;
using GameCore.Misc;
using GameCore.Models;
using GameCore.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GameCore.Misc
{
    public class SceneLoader : GameModel
    {
        private static LocationType[] SceneOrder =
        {
            LocationType.Bridge,
            LocationType.Delivery,
            LocationType.Farm,
            LocationType.Kitchen,
            LocationType.DroneFactory
        };

        /// <summary>
        /// A location missing from SceneOrder gets IndexOf -1 and so maps to build index 0; e.g.
        /// Farm sits at position 2 and maps to 3.
        /// </summary>
        private static int IndexForLocation(LocationType location)
        {
            var result = Array.IndexOf(SceneOrder, location) + 1;
            return result;
        }

        private LocationType? LoadedLocation;
        private Image overlay;

        protected override void Init()
        {
            base.Init();
            View.SetActive(true);
            overlay = View.GetComponent<Image>();
        }

        public void ProcessLocation(LocationType locationType)
        {
            // Returning to the current location, or to one whose scene is already loaded, skips
            // loading and publishes no LocationChangeEvent; the overlay just snaps opaque and
            // fades out again.
            if (locationType == LoadedLocation || SceneLoaded(locationType))
            {
                overlay.DOKill();
                overlay.color = overlay.color.WithAlpha(1);
                FadeIn();
                LoadedLocation = locationType;
            }
            else
            {
                // The previous location is passed so its scene is unloaded before the new one
                // loads.
                LoadScene(locationType, LoadedLocation);
                LoadedLocation = locationType;
                Publish(new LocationChangeEvent(locationType));
            }
        }

        private void FadeIn()
        {
            overlay.DOKill();
            // DOKill stops any running fade first, so two tweens don't fight over the alpha.
            overlay.DOFade(0, Settings.LevelFadeInDuration).OnComplete(TransitionForward);
        }
        
        /// <summary>
        /// Checks IsValid, whereas the location overload checks isLoaded.
        /// </summary>
        private static bool SceneLoaded(int sceneIndex)
        {
            var scene = SceneManager.GetSceneByBuildIndex(sceneIndex);
            return scene.IsValid();
        }
        private static bool SceneLoaded(LocationType location)
        {
            var sceneIndex = IndexForLocation(location);
            var scene = SceneManager.GetSceneByBuildIndex(sceneIndex);
            return scene.isLoaded;
        }

        private IEnumerator LoadSceneCoroutine(int loadSceneIndex, int unloadSceneIndex)
        {
            // -1 means there was no previous location, so nothing is unloaded.
            if (unloadSceneIndex >= 0)
            {
                // if it's not already loaded, there is nothing to unload and no operation to wait on
                if (!SceneLoaded(unloadSceneIndex))
                {
                    Debug.LogError($"Warning!!" +
                                   $"Loading {loadSceneIndex}, {unloadSceneIndex} not unloaded");
                }

                // Then Unload the previously loaded Scene.
                AsyncOperation asyncUnload = SceneManager.UnloadSceneAsync(unloadSceneIndex, UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);

                // Wait until the asynchronous unload operation has finished
                while (asyncUnload != null && !asyncUnload.isDone)
                    yield return null;
            }

            // Then load the next Scene additively
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(loadSceneIndex, LoadSceneMode.Additive);

            // Wait until the asynchronous scene finishes loading
            while (!asyncLoad.isDone)
                yield return null;

            // Workaround for https://issuetracker.unity3d.com/issues/camera-dot-main-becomes-null-outside-of-a-coroutine
            while (CameraHolder.RefreshCamera() == null)
                yield return null;

            // The overlay fades out only after the new scene and a camera are ready, which hides
            // the switch.
            FadeIn();
        }

        private void LoadScene(LocationType location, LocationType? previousLocation = null)
        {
            overlay.color = overlay.color.WithAlpha(1);
            // The overlay goes opaque at once, and loading starts on the next frame.
            ExecuteNextFrame.Execute(() => ActualLoadScene(location, previousLocation));
        }
        
        private void FadeOut(Action onComplete)
        {
            overlay.DOKill();
            overlay.DOFade(1, Settings.LevelFadeOutDuration).OnComplete(() => onComplete());
        }

        private void ActualLoadScene(LocationType location, LocationType? previousLocation)
        {
            // The coroutine runs on the overlay's component, so it stops if that GameObject is
            // deactivated or destroyed.
            overlay.StartCoroutine(LoadSceneCoroutine(
                IndexForLocation(location),
                previousLocation.HasValue ? IndexForLocation(previousLocation.Value) : -1));
        }

        protected override string GetViewMarkerTag()
        {
            return "SceneLoader";
        }

        protected override void Destroy()
        {
            base.Destroy();
            // Unloads the scene of the last recorded location so it does not outlive this model.
            if (LoadedLocation != null)
            {
                SceneManager.UnloadSceneAsync(IndexForLocation(LoadedLocation.Value), UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);
            }
        }
    }
}
