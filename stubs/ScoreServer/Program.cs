// Stand-in for the game's score server: keeps the scores posted per level and answers with histograms.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

// Usage: ScoreServer [port]   (default 5080; listens on http://127.0.0.1:<port>/)
// A POST (form fields level, cycles, programSize, botArea; save is accepted and ignored) adds the
// score to the level and answers three lines (cycles, program size, bot area), each
// "min,max,b0,...,b15," counting the level's scores in 16 buckets between min and max.
var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
var scores = new Dictionary<string, List<int[]>>();
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"Score server on http://127.0.0.1:{port}/");

while (true)
{
    var context = listener.GetContext();
    var response = context.Response;
    try
    {
        string body;
        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            body = reader.ReadToEnd();
        var form = HttpUtility.ParseQueryString(body);
        var score = new[] { int.Parse(form["cycles"]), int.Parse(form["programSize"]), int.Parse(form["botArea"]) };
        var level = form["level"] ?? "";
        if (!scores.TryGetValue(level, out var levelScores))
            scores[level] = levelScores = new List<int[]>();
        levelScores.Add(score);
        Console.WriteLine($"{level}: {string.Join(",", score)} ({levelScores.Count} scores)");
        Answer(response, 200, string.Join("\n", Enumerable.Range(0, 3).Select(i => Histogram(levelScores.Select(x => x[i]).ToList()))));
    }
    catch (Exception e)
    {
        Answer(response, 400, e.Message);
    }
}

// Bucket of a value as the game's histogram finds the current one: ceil(16 * (v - min) / range) - 1.
static string Histogram(List<int> values)
{
    int min = values.Min(), max = values.Max();
    var buckets = new int[16];
    foreach (var v in values)
        buckets[max == min ? 0 : Math.Clamp((int) Math.Ceiling(16.0 * (v - min) / (max - min)) - 1, 0, 15)]++;
    return $"{min},{max}," + string.Concat(buckets.Select(b => b + ","));
}

static void Answer(HttpListenerResponse response, int status, string text)
{
    var bytes = Encoding.UTF8.GetBytes(text);
    response.StatusCode = status;
    response.ContentType = "text/plain; charset=utf-8";
    response.ContentLength64 = bytes.Length;
    response.OutputStream.Write(bytes, 0, bytes.Length);
    response.Close();
}
