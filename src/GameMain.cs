using System;
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts._MonoBehaviours;
using GameCore.Models;
using UnityEngine;

namespace GameCore
{
    /// <summary>
    /// Entry point held by the first scene: builds the model tree on Awake and drives it every
    /// frame.
    /// </summary>
    public class GameMain : MonoBehaviour
    {
        public static GameMain Instance;
        public const bool EXHIBITION_MODE = false;

        public float deltaTime;
        private Dictionary<Type, GameModel> registry;
        private RootModel root;

        private void Awake()
        {
            Instance = this;
            registry = new Dictionary<Type, GameModel>();
            root = new RootModel(registry);
            root.SafeInit();
        }

        private void Update()
        {
            deltaTime = Time.deltaTime;
            root.SafeUpdate();
        }

        /// <summary>
        /// The registry first, then the model tree; null when absent.
        /// </summary>
        public static T Find<T>() where T : GameModel
        {
            return Instance.registry.TryGetValue(typeof(T), out var model) ? (T) model : FindIn<T>(Instance.root);
        }

        private static T FindIn<T>(GameModel model) where T : GameModel
        {
            return model as T ?? model.Children.Select(FindIn<T>).FirstOrDefault(x => x != null);
        }

        /// <summary>
        /// Inactive objects and those of additive scenes count too; null when absent.
        /// </summary>
        public GameObject ViewMarkerFor(string markerName)
        {
            return Resources.FindObjectsOfTypeAll<ViewMarker>().FirstOrDefault(x => x.name == markerName)?.gameObject;
        }
    }
}
