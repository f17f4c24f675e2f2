using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Loads the first scene and runs the frame loop at 60 frames a second until Application.Quit;
    /// terminal keys are pressed for one frame each, and visible texts are printed as they change.
    /// </summary>
    internal static class Program
    {
        private const float FrameTime = 1 / 60f;
        // Left free by the key map: prints the visible scene.
        private const ConsoleKey SceneKey = ConsoleKey.L;

        private static readonly ConcurrentQueue<ConsoleKeyInfo> keys = new ConcurrentQueue<ConsoleKeyInfo>();
        private static volatile bool inputEnded;
        private static volatile bool quit;
        private static Dictionary<Graphic, string> shown = new Dictionary<Graphic, string>();

        private static void Main()
        {
            new Thread(Console.IsInputRedirected ? ReadPipedKeys : ReadTerminalKeys) { IsBackground = true }.Start();
            // The scene's types (GameMain, ViewMarker...) are looked up in the loaded assemblies.
            Assembly.Load("Game");
            EngineLoop.Start();
            var clock = Stopwatch.StartNew();
            var next = 0.0;
            var framesAfterInput = 0;
            while (!EngineLoop.QuitRequested && !quit)
            {
                if (keys.TryDequeue(out var key)) Press(key);
                // Piped keys: stop a second after the last one.
                else if (inputEnded && ++framesAfterInput > 60) break;
                EngineLoop.Step(FrameTime);
                PrintTexts();
                next = Math.Max(next + FrameTime, clock.Elapsed.TotalSeconds);
                var wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }

        private static void ReadTerminalKeys()
        {
            // Ctrl+Z and Ctrl+Y reach the game as keys; Ctrl+C quits.
            Console.TreatControlCAsInput = true;
            while (true)
            {
                var key = Console.ReadKey(true);
                if (key.Key == ConsoleKey.C && key.Modifiers.HasFlag(ConsoleModifiers.Control)) quit = true;
                else keys.Enqueue(key);
            }
        }

        /// <summary>
        /// Characters from a pipe, one key each (ANSI arrow and Delete sequences, control
        /// characters as Ctrl+letter), a tenth of a second apart.
        /// </summary>
        private static void ReadPipedKeys()
        {
            int c;
            while ((c = Console.In.Read()) >= 0)
            {
                keys.Enqueue(PipedKey((char) c));
                Thread.Sleep(100);
            }
            inputEnded = true;
        }

        private static ConsoleKeyInfo PipedKey(char c)
        {
            if (c == '\x1b' && Console.In.Peek() == '[')
            {
                Console.In.Read();
                var code = (char) Console.In.Read();
                if (code == '3') Console.In.Read();
                var arrow = code switch
                {
                    'A' => ConsoleKey.UpArrow,
                    'B' => ConsoleKey.DownArrow,
                    'C' => ConsoleKey.RightArrow,
                    'D' => ConsoleKey.LeftArrow,
                    _ => ConsoleKey.Delete
                };
                return new ConsoleKeyInfo('\0', arrow, false, false, false);
            }
            switch (c)
            {
                case '\n':
                case '\r': return new ConsoleKeyInfo('\r', ConsoleKey.Enter, false, false, false);
                case '\t': return new ConsoleKeyInfo(c, ConsoleKey.Tab, false, false, false);
                case '\b':
                case '\x7f': return new ConsoleKeyInfo(c, ConsoleKey.Backspace, false, false, false);
                case '\x1b': return new ConsoleKeyInfo(c, ConsoleKey.Escape, false, false, false);
            }
            if (c >= 1 && c <= 26) return new ConsoleKeyInfo(c, ConsoleKey.A + c - 1, false, false, true);
            var lower = char.ToLowerInvariant(c);
            if (lower >= 'a' && lower <= 'z') return new ConsoleKeyInfo(c, ConsoleKey.A + (lower - 'a'), c != lower, false, false);
            return new ConsoleKeyInfo(c, 0, false, false, false);
        }

        /// <summary>
        /// Named keys by their name (letters, arrows, F-keys, Escape...), other printable keys by
        /// their character, which is Unity's KeyCode value; modifiers are held with the key.
        /// </summary>
        private static void Press(ConsoleKeyInfo key)
        {
            if (key.Key == SceneKey && key.Modifiers == 0)
            {
                PrintScene();
                return;
            }
            KeyCode code;
            if (key.Key == ConsoleKey.Enter) code = KeyCode.Return;
            else if (!Enum.TryParse(key.Key.ToString(), out code) || !Enum.IsDefined(code) || code == KeyCode.None)
            {
                if (key.KeyChar < ' ' || key.KeyChar > '~') return;
                code = (KeyCode) char.ToLowerInvariant(key.KeyChar);
            }
            if (key.Modifiers.HasFlag(ConsoleModifiers.Control)) EngineLoop.PressKey(KeyCode.LeftControl);
            if (key.Modifiers.HasFlag(ConsoleModifiers.Shift)) EngineLoop.PressKey(KeyCode.LeftShift);
            EngineLoop.PressKey(code);
        }

        /// <summary>
        /// Prints each active text that became visible, or whose text or colour (menus highlight
        /// by colour) changed since the last frame, once.
        /// </summary>
        private static void PrintTexts()
        {
            var now = new Dictionary<Graphic, string>();
            foreach (var graphic in Object.FindObjectsOfType<Graphic>().Where(x => x.enabled))
            {
                var text = (graphic as TMP_Text)?.text ?? (graphic as Text)?.text;
                if (string.IsNullOrWhiteSpace(text)) continue;
                var line = OneLine(text) + " " + Hex(graphic.color);
                now[graphic] = line;
                if (!shown.TryGetValue(graphic, out var before) || before != line)
                    Console.WriteLine(PathOf(graphic.transform) + ": " + line);
            }
            shown = now;
        }

        private static string Hex(Color c) => $"#{(int) (c.r * 255):X2}{(int) (c.g * 255):X2}{(int) (c.b * 255):X2}";

        /// <summary>
        /// The active objects, indented by depth, with position, texts, texture names and colours.
        /// </summary>
        private static void PrintScene()
        {
            Console.WriteLine("--- visible scene ---");
            foreach (var root in Object.FindObjectsOfType<Transform>().Where(x => x.parent == null))
                PrintObject(root, 0);
            Console.WriteLine("---");
        }

        private static void PrintObject(Transform t, int depth)
        {
            var line = new string(' ', depth * 2) + t.name + " " + t.position;
            var tmp = t.GetComponent<TMP_Text>();
            if (tmp != null && tmp.enabled) line += " text=\"" + OneLine(tmp.text) + "\"";
            var text = t.GetComponent<Text>();
            if (text != null && text.enabled) line += " text=\"" + OneLine(text.text) + "\"";
            var raw = t.GetComponent<RawImage>();
            if (raw != null && raw.enabled && raw.texture != null) line += " texture=" + raw.texture.name;
            var image = t.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null) line += " sprite=" + image.sprite.name;
            var graphic = t.GetComponent<Graphic>();
            if (graphic != null && graphic.enabled) line += " color=" + Hex(graphic.color);
            Console.WriteLine(line);
            for (var i = 0; i < t.childCount; i++)
                if (t.GetChild(i).gameObject.activeSelf) PrintObject(t.GetChild(i), depth + 1);
        }

        private static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        private static string OneLine(string text) => text?.Replace("\n", " | ");
    }
}
