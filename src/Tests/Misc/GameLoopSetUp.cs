/*
 * Before the fixtures run, StartGame switches to a new temporary working folder, starts RunLoop on
 * a background thread and blocks the test thread until the landing menu is active. StopGame sets
 * the stop flag, joins the loop, restores the working folder and deletes the temporary one.
 * RunLoop steps the engine at a fixed frame time and sleeps so that frames follow real time. It
 * logs exceptions instead of rethrowing them, so one failing frame does not end the loop.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GameCore.FSM;
using GameCore.Tests.Misc;
using GameCore.UI.OptionsMenu;
using NUnit.Framework;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace GameCore.Tests
{
    /// <summary>
    /// Runs the game's frame loop on its own thread at 60 frames a second, as the host does, in a
    /// fresh working folder, for every fixture, and presses a key to leave the boot screen.
    /// </summary>
    [SetUpFixture]
    public class GameLoopSetUp
    {
        private const float FrameTime = 1 / 60f;
        private Thread loop;
        /// <summary>
        /// volatile so the loop thread sees the flag that the test thread sets.
        /// </summary>
        private volatile bool stop;
        private string folder;
        private string previousFolder;

        /// <summary>
        /// Whether the boot screen was still up half a second after it showed, before any key.
        /// </summary>
        public static bool BootWaitedForKey { get; private set; }

        [OneTimeSetUp]
        public void StartGame()
        {
            previousFolder = Directory.GetCurrentDirectory();
            // A new GUID in the name keeps every run's folder apart.
            folder = Path.Combine(Path.GetTempPath(), "gamecore-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);

            loop = new Thread(RunLoop) { IsBackground = true, Name = "GameLoop" };
            loop.Start();

            var clock = Stopwatch.StartNew();
            // Either screen counts, since boot may already be over by the first check.
            WaitFor(clock, "the boot screen", () => GameMain.Find<GameBoot>()?.Active == true || GameMain.Find<LandingMenu>()?.Active == true);
            Thread.Sleep(500);
            // Read before any key is pressed; false if boot had already moved on.
            BootWaitedForKey = NNTestRunner.Instance.FromMainThread(() => GameMain.Find<GameBoot>().Active);
            NNTestRunner.Instance.OnMainThread(() => EngineLoop.PressKey(KeyCode.Space));
            WaitFor(clock, "the landing menu", () => GameMain.Find<LandingMenu>()?.Active == true);
        }

        private void WaitFor(Stopwatch clock, string what, Func<bool> condition)
        {
            // Polls every 50 ms and does not ask the condition while NNTestRunner.Instance is
            // still null.
            while (NNTestRunner.Instance == null || !NNTestRunner.Instance.FromMainThread(condition))
            {
                // The clock is shared by both waits, so start-up as a whole gets 30 seconds; a
                // dead loop thread fails at once.
                if (clock.Elapsed.TotalSeconds > 30 || !loop.IsAlive) Assert.Fail("The game did not reach " + what);
                Thread.Sleep(50);
            }
        }

        private void RunLoop()
        {
            // If start-up throws, the error is logged and the thread ends, which WaitFor sees
            // through IsAlive.
            try { EngineLoop.Start(); }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                return;
            }
            var clock = Stopwatch.StartNew();
            var next = 0.0;
            while (!stop)
            {
                try { EngineLoop.Step(FrameTime); }
                catch (Exception e) { Debug.LogError(e.ToString()); }
                // next is the planned start of the following frame, and Max keeps it from falling
                // behind real time. A step ending at 0.005 s sets next to 0.0167 and sleeps 0.0117
                // s; one ending at 0.03 s sets next to 0.03 and does not sleep, so slow frames are
                // not made up later.
                next = Math.Max(next + FrameTime, clock.Elapsed.TotalSeconds);
                var wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }

        [OneTimeTearDown]
        public void StopGame()
        {
            stop = true;
            // The loop must have ended before its working folder is restored and the temporary one
            // deleted.
            loop.Join();
            Directory.SetCurrentDirectory(previousFolder);
            Directory.Delete(folder, true);
        }
    }
}
