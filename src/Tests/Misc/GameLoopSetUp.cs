using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GameCore.Tests.Misc;
using GameCore.UI.OptionsMenu;
using NUnit.Framework;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace GameCore.Tests
{
    /// <summary>
    /// Runs the game's frame loop on its own thread at 60 frames a second, as the host does, in a
    /// fresh working folder, for every fixture.
    /// </summary>
    [SetUpFixture]
    public class GameLoopSetUp
    {
        private const float FrameTime = 1 / 60f;
        private Thread loop;
        private volatile bool stop;
        private string folder;
        private string previousFolder;

        [OneTimeSetUp]
        public void StartGame()
        {
            previousFolder = Directory.GetCurrentDirectory();
            folder = Path.Combine(Path.GetTempPath(), "gamecore-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);

            loop = new Thread(RunLoop) { IsBackground = true, Name = "GameLoop" };
            loop.Start();

            var clock = Stopwatch.StartNew();
            while (NNTestRunner.Instance == null || !NNTestRunner.Instance.FromMainThread(() => GameMain.Find<LandingMenu>()?.Active == true))
            {
                if (clock.Elapsed.TotalSeconds > 30 || !loop.IsAlive) Assert.Fail("The game did not reach the landing menu");
                Thread.Sleep(50);
            }
        }

        private void RunLoop()
        {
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
                next = Math.Max(next + FrameTime, clock.Elapsed.TotalSeconds);
                var wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }

        [OneTimeTearDown]
        public void StopGame()
        {
            stop = true;
            loop.Join();
            Directory.SetCurrentDirectory(previousFolder);
            Directory.Delete(folder, true);
        }
    }
}
