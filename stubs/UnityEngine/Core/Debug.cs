// Stand-in for UnityEngine (Unity 4 API): Debug, writing every log line to the console (and EngineHost.Log).
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        public static void Log(object message) { Write("Log: ", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }

        static void Write(string kind, object message)
        {
            string line = kind + (message == null ? "Null" : message.ToString());
            EngineHost.Log.Add(line);
            Console.WriteLine(line);
        }
    }
}
