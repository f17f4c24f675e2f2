using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using GameCore.Models;

namespace GameCore.Tests.Misc
{
    /// <summary>
    /// Runs delegates from the test thread on the game thread at the start of a frame, and hands
    /// back their result or exception.
    /// </summary>
    public class NNTestRunner : GameModel
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        public static NNTestRunner Instance { get; private set; }

        private readonly int mainThreadId = Thread.CurrentThread.ManagedThreadId;
        private readonly ConcurrentQueue<Action> work = new ConcurrentQueue<Action>();

        public NNTestRunner()
        {
            Instance = this;
        }

        public void OnMainThread(Action action)
        {
            FromMainThread<object>(() =>
            {
                action();
                return null;
            });
        }

        public T FromMainThread<T>(Func<T> func)
        {
            if (Thread.CurrentThread.ManagedThreadId == mainThreadId) return func();

            T result = default;
            ExceptionDispatchInfo error = null;
            var done = new ManualResetEventSlim();
            work.Enqueue(() =>
            {
                try { result = func(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                done.Set();
            });
            if (!done.Wait(Timeout)) throw new TimeoutException("The game loop did not run FromMainThread within " + Timeout.TotalSeconds + " s");
            error?.Throw();
            return result;
        }

        protected override void Update()
        {
            base.Update();
            // Only the work queued before this frame, so each call takes a frame.
            for (var n = work.Count; n > 0 && work.TryDequeue(out var action); n--) action();
        }
    }
}
