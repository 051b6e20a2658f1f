// Stand-in for the Unity engine (UnityEngine.Debug): written to the console and kept in UnityHost.Host.Logs.
using System;
using UnityHost;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            // Unity marks a warning by its log type, not by a prefix in the text.
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: ", exception);
        }

        static void Write(string kind, object message)
        {
            var line = kind + (message == null ? "Null" : message.ToString());
            lock (Host.Logs)
                Host.Logs.Add(line);
            if (Host.PrintLogs)
                Console.WriteLine(line);
        }
    }
}
