// Stand-in for UnityEngine's Debug: one line per message on the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object s_lock = new object();

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);

        private static void Write(string prefix, object message)
        {
            lock (s_lock) Console.WriteLine(prefix + message);
        }
    }
}
