/*
 * Lets test code on another thread drive input: AddInput queues a press and blocks on its wait
 * handle, while Update on the game loop dequeues presses one at a time. A dequeued press's action
 * is current for that frame only. After frameDelay more frames, the caller is released and the
 * next press may start. Axes always read zero.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using CookGame.Scripts.Misc;
using GameCore.Input;
using UnityEngine;

namespace GameCore.Tests.Misc
{
    /// <summary>
    /// Simulated input for the tests: each queued action is down for exactly one frame, then the
    /// next waits the set number of frames.
    /// </summary>
    public class NnTestRunningInput : GameInput
    {
        /// <summary>
        /// FramesLeft counts down the frames after the down frame, and Done releases the AddInput
        /// call that queued this press.
        /// </summary>
        private class Press
        {
            public int Action;
            public int FramesLeft;
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
        }

        private readonly ConcurrentQueue<Press> queue = new ConcurrentQueue<Press>();
        /// <summary>
        /// Volatile because it is written from the test thread and read by Update on the game loop.
        /// </summary>
        private volatile int frameDelay = 5;
        private Press inFlight;
        private int current = -1;

        public NnTestRunningInput WithDelay(int frames)
        {
            // WithDelay(0) or a negative value still gives a delay of 1 frame.
            frameDelay = Math.Max(1, frames);
            return this;
        }

        /// <summary>
        /// Returns once the press has been seen by a frame and the delay has passed.
        /// </summary>
        public void AddInput(RewiredAction action)
        {
            var press = new Press { Action = action };
            queue.Enqueue(press);
            var timeout = TimeSpan.FromSeconds(10 + frameDelay / 60f);
            if (!press.Done.Wait(timeout)) throw new TimeoutException("Input " + press.Action + " was not read within " + timeout.TotalSeconds + " s");
        }

        protected override void Update()
        {
            base.Update();
            current = -1;
            // With delay 5, a press that goes down on frame N is released on frame N+5, which is
            // also the frame the next queued press goes down.
            if (inFlight != null && --inFlight.FramesLeft <= 0)
            {
                inFlight.Done.Set();
                inFlight = null;
            }
            if (inFlight == null && queue.TryDequeue(out inFlight))
            {
                inFlight.FramesLeft = frameDelay;
                current = inFlight.Action;
            }
        }

        public override bool GetButton(int actionId) => actionId == current;
        public override bool GetButtonDown(int actionId) => actionId == current;
        public override bool GetButtonRepeating(int actionId) => actionId == current;
        public override Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId) => Vector2.zero;
        public override float GetAxis(int axisActionId) => 0;
        public override float GetDeltaTime() => Time.deltaTime;
        public override bool WasController() => false;
    }
}
