/*
 * Keeps a list of value watches and calls Check on every one of them each frame. Watch is static
 * and adds to the most recently constructed instance, so a PropertyWatcher must exist before any
 * Watch call.
 */
using System;
using System.Collections.Generic;
using CookGame.Scripts.Misc;
using GameCore.Misc;
using UnityEngine;

namespace GameCore.Models
{
    public class PropertyWatcher : GameModel
    {
        private static PropertyWatcher Instance;

        private readonly List<GameCore.Misc.PropertyWatch> watches = new List<GameCore.Misc.PropertyWatch>();

        public PropertyWatcher() : base(true)
        {
            Instance = this;
        }

        public static void Watch<T>(Func<T> evaluator, Action<T> callback)
        {
            Instance.watches.Add(new GameCore.Misc.PropertyWatch<T>(evaluator, callback));
        }

        protected override void Update()
        {
            base.Update();
            watches.Each(x => x.Check());
        }
    }
}
