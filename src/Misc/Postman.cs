/*
 * Sends a level's results as a form POST on a background task and returns the outcome to the game
 * thread. Each success or failure is wrapped as an action in a static concurrent queue. Only
 * Update drains that queue, so the callbacks run during a frame update of a live instance and
 * never on the task's thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CookGame.Scripts.Misc;
using GameCore.Models;

namespace GameCore.Misc
{
    /// <summary>
    /// Posts a finished level's metrics to the score server named by Settings.ScoreServerUrl. The
    /// answer (three histogram lines) or the failure is handed back from Update, on the frame loop.
    /// </summary>
    public class Postman : GameModel
    {
        public static bool forceCloudInEditor;
        /// <summary>
        /// One client is shared by all posts. A request that takes longer than ten seconds throws,
        /// and the catch below passes the exception's message to onFailure.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private static readonly ConcurrentQueue<Action> replies = new ConcurrentQueue<Action>();

        public static void PostScores(Action<string> onSuccess, Action<string> onFailure, string levelName,
            string saveFileText, int totalCycles, int programSize, int botArea)
        {
            var url = Settings.ScoreServerUrl;
            if (string.IsNullOrEmpty(url))
            {
                // A missing URL is still reported through the queue, so onFailure runs on a later
                // Update, not inside this call.
                replies.Enqueue(() => onFailure("No score server set"));
                return;
            }

            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["level"] = levelName,
                ["save"] = saveFileText,
                ["cycles"] = totalCycles.ToString(),
                ["programSize"] = programSize.ToString(),
                ["botArea"] = botArea.ToString()
            });
            Task.Run(async () =>
            {
                try
                {
                    // A non-success status throws here and takes the same catch path as a network
                    // error.
                    var response = (await client.PostAsync(url, form)).EnsureSuccessStatusCode();
                    var result = await response.Content.ReadAsStringAsync();
                    replies.Enqueue(() => onSuccess(result));
                }
                catch (Exception e)
                {
                    replies.Enqueue(() => onFailure(e.Message));
                }
            });
        }

        protected override void Update()
        {
            base.Update();
            while (replies.TryDequeue(out var reply))
                reply();
        }
    }
}
