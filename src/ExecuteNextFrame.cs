/*
 * Runs queued actions one frame later using two lists that swap roles each update. Execute appends
 * to the next-frame list through the static Instance, which is only set once Init has run. Update
 * runs and clears the current list, then swaps, so an action queued during frame N runs in the
 * Update of frame N+1.
 */
using System;
using System.Collections.Generic;
using GameCore.Models;

namespace GameCore
{
    public class ExecuteNextFrame : GameModel
    {
        private static ExecuteNextFrame Instance;

        protected override void Init()
        {
            base.Init();
            Instance = this;
        }

        private List<Action> toExecuteThisFrame = new List<Action>();
        private List<Action> toExecuteNextFrame = new List<Action>();

        public static void Execute(Action action)
        {
            Instance.toExecuteNextFrame.Add(action);
        }

        protected override void Update()
        {
            base.Update();

            for (int i = 0; i < toExecuteThisFrame.Count; ++i)
            {
                toExecuteThisFrame[i]();
            }

            // Clearing before the swap means the emptied list becomes the new next-frame queue.
            toExecuteThisFrame.Clear();

            var tmp = toExecuteThisFrame;
            toExecuteThisFrame = toExecuteNextFrame;
            toExecuteNextFrame = tmp;
        }
    }
}
