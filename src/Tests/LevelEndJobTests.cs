/*
 * End-to-end tests of what follows a finished level: the score histogram filled from a score
 * server, the GIF export and the way back to level selection. Each test drives the game with
 * simulated presses from JobTest, reads state through Read and changes settings through
 * NNAssert.OnMainThread. The score server is the entry point of a separate assembly run on a
 * background thread at a free loopback port, once per process, with its URL cached in a static
 * field. The histogram test points Settings.Instance.ScoreServerUrl at it and restores the
 * previous URL in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using CookGame.Scripts.Misc;
using GameCore.FSM;
using GameCore.Misc;
using GameCore.Tests.Misc;
using NUnit.Framework;
using TMPro;
using UnityEngine;
using Assert = NUnit.Framework.Assert;
using Blackboard = GameCore.UI.Blackboard;

namespace GameCore.Tests
{
    [TestFixture]
    public class LevelEndJobTests : JobTest
    {
        /// <summary>
        /// Null until ScoreServerUrl first starts the server; later calls reuse that URL.
        /// </summary>
        static string serverUrl;

        /// <summary>
        /// Binding to port 0 makes the OS pick an unused loopback port; the listener is stopped at
        /// once, so the number can be given to the server or used as an address where nothing
        /// listens.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The score server stand-in, started once in this process.
        /// </summary>
        static string ScoreServerUrl()
        {
            // Only the first call starts a server, so the port and URL stay fixed for the rest of
            // the process.
            if (serverUrl != null) return serverUrl;
            var port = FreePort();
            var main = Assembly.Load("ScoreServer").EntryPoint;
            // The server's Main gets the port as its only command-line argument and runs on a
            // background thread, so it cannot keep the test process alive; any exception it throws
            // is written to the console instead of failing a test.
            new Thread(() =>
            {
                try { main.Invoke(null, new object[] { new[] { port.ToString() } }); }
                catch (Exception e) { Console.WriteLine(e); }
            }) { IsBackground = true }.Start();
            // The URL is returned at once, without waiting for the server to listen.
            return serverUrl = $"http://127.0.0.1:{port}/";
        }

        /// <summary>
        /// The assignment is made through NNAssert.OnMainThread instead of from the test thread.
        /// </summary>
        static void SetServer(string url) => NNAssert.OnMainThread(() => Settings.Instance.ScoreServerUrl = url);

        /// <summary>
        /// Transform.Find returns null for a path that does not exist, so a wrong path throws on
        /// .gameObject.
        /// </summary>
        static GameObject HistogramPart(string path) =>
            GameMain.Instance.ViewMarkerFor("HistogramPhase").transform.Find("HistogramWindow/" + path).gameObject;

        /// <summary>
        /// Plays level 8 (its test save) to the histogram, and waits until the histogram takes input.
        /// </summary>
        void FinishLevel(bool load = true)
        {
            // load: false lets a caller load the level itself first, as the histogram test does to
            // lower MaxLevelReached in between.
            if (load) LoadFor(8, false);
            Press(RewiredAction.Playback);
            Press(RewiredAction.StepRight, 6);
            // The histogram screen shows before its prompts are set, so a second wait follows.
            keys.WaitForHistogramScreen();
            // The prompts are set when the histogram starts taking input (the controller one hidden).
            WaitTrue(() => HistogramPart("HistogramInstructions").activeInHierarchy && !HistogramPart("HistogramInstructions/C_UI").activeSelf);
        }

        [Test]
        public void FinishingALevelRaisesLevelReachedAndShowsScoreHistogram()
        {
            // The configured URL is kept so the finally block can put it back.
            var url = Read(() => Settings.Instance.ScoreServerUrl);
            try
            {
                SetServer(ScoreServerUrl());
                LoadFor(8, false);
                // Lowering the max level to 3 lets the assertion below show that finishing level 8
                // raises it to 8.
                NNAssert.OnMainThread(() => Prefs.MaxLevelReached = 3);
                FinishLevel(load: false);
                Assert.AreEqual(8, Read(() => Prefs.MaxLevelReached));
                // One score posted: the server's histogram runs from it to itself.
                var cycles = Read(() => Blackboard.BBMetricTotalCycles).ToString();
                // With data, the no-data label is hidden and the first bar is shown.
                Assert.IsFalse(Read(() => HistogramPart("CyclesHistogram/HistogramNoData").activeSelf));
                Assert.IsTrue(Read(() => HistogramPart("CyclesHistogram/HistogramBar00").activeSelf));
                Assert.AreEqual(cycles, Read(() => HistogramPart("CyclesHistogram/HistogramMin").GetComponent<TextMeshProUGUI>().text));
                Assert.AreEqual(cycles, Read(() => HistogramPart("CyclesHistogram/HistogramMax").GetComponent<TextMeshProUGUI>().text));

                // Again with no server listening: no data.
                SetServer($"http://127.0.0.1:{FreePort()}/");
                // Cancel leaves the histogram; the state wait and five frames come before the
                // level is finished again.
                Press(RewiredAction.Cancel);
                WaitTrue(() => !GameStateMachine.Instance.IsHistogramState);
                keys.WaitNFrames(5);
                // Finished again without reloading, now against a port where nothing listens.
                FinishLevel(load: false);
                // With no reply, the no-data label shows and the first bar is hidden.
                Assert.IsTrue(Read(() => HistogramPart("CyclesHistogram/HistogramNoData").activeSelf));
                Assert.IsFalse(Read(() => HistogramPart("CyclesHistogram/HistogramBar00").activeSelf));
            }
            finally
            {
                // Runs even when an assertion fails, so later tests see the original URL.
                SetServer(url);
            }
        }

        [Test]
        public void GifExportWritesGif()
        {
            // When GetFolderPath yields no path, the working folder is searched instead.
            var desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            var folder = desktop == "" ? Directory.GetCurrentDirectory() : desktop;
            // GIFs already present are listed first so only new ones count; a missing folder
            // counts as having none.
            var before = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.gif") : new string[0];
            FinishLevel();
            Press(RewiredAction.Debug_InstantWin);
            var message = Read(() => GameMain.Instance.ViewMarkerFor("GifMessage"));
            // This wait allows 60 seconds instead of WaitTrue's default 10.
            WaitTrue(() => message.transform.Find("GifMessageInstructions").gameObject.activeInHierarchy, 60);
            // Except removes the files seen before, leaving only those written during this test.
            var gifs = Directory.GetFiles(folder, "*.gif").Except(before).ToArray();
            try
            {
                Assert.AreEqual(1, gifs.Length);
                // GIF87a and GIF89a files both begin with the bytes "GIF8".
                CollectionAssert.AreEqual(new[] { (byte)'G', (byte)'I', (byte)'F', (byte)'8' }, File.ReadAllBytes(gifs[0]).Take(4));
            }
            finally
            {
                // New GIFs are deleted even when an assertion fails, so the folder is left as it
                // was found.
                gifs.ToList().ForEach(File.Delete);
            }
            // Select dismisses the GIF message; the wait checks that the game is back in the
            // histogram state.
            Press(RewiredAction.Select);
            WaitTrue(() => GameStateMachine.Instance.IsHistogramState && !message.activeInHierarchy);
        }

        [Test]
        public void EndMessageLeadsBackToLevelSelection()
        {
            FinishLevel();
            // Select on the finished level's screen leads to level selection.
            Press(RewiredAction.Select);
            keys.WaitForLevelSelection();
            // The level's side windows are hidden with the screen sides.
            foreach (var window in new[] { "DisplayRecipes", "DisplayGoals", "DisplayControls", "DisplayStats", "UndoManager" })
                Assert.IsFalse(Read(() => GameMain.Instance.ViewMarkerFor(window).activeInHierarchy), window);
        }
    }
}
