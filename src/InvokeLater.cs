using System;
using System.Collections.Generic;
using System.Linq;
using CookGame.Scripts.Misc;
using GameCore.Models;
using UnityEngine;

namespace GameCore
{
    /// <summary>
    /// Runs actions after a delay in game time. Actions scheduled by a callback wait at least
    /// until the next Update.
    /// </summary>
    public class InvokeLater : GameModel
    {
        private static InvokeLater Instance;
        private readonly List<(float time, Action action)> pending = new List<(float time, Action action)>();

        public InvokeLater()
        {
            Instance = this;
        }

        public static void Invoke(Action action, float delaySeconds)
        {
            Instance.pending.Add((Time.time + delaySeconds, action));
        }

        protected override void Update()
        {
            base.Update();
            var due = pending.Where(x => x.time <= Time.time).ToList();
            pending.RemoveAll(x => x.time <= Time.time);
            due.Each(x => x.action());
        }
    }
}
