// Stand-in for UnityEngine.Debug: the log goes to standard output (warnings and errors marked), and to
// Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        private static readonly object s_Lock = new object();

        public static bool isDebugBuild => true;

        public static bool developerConsoleVisible { get; set; }

        internal static void Write(LogType type, string message, string stackTrace)
        {
            string prefix = type == LogType.Log ? string.Empty : type == LogType.Warning ? "Warning: " : type + ": ";
            lock (s_Lock) Console.Out.WriteLine(prefix + message);
            Application.OnLog(message, stackTrace ?? string.Empty, type);
        }

        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null", null);
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null", null);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null", null);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception?.ToString(), exception?.StackTrace);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogAssertion(object message) => Write(LogType.Assert, message?.ToString() ?? "Null", null);

        public static void Assert(bool condition)
        {
            if (!condition) LogAssertion("Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) LogAssertion(message);
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition) LogAssertion(message);
        }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
        public static void Break() { }
    }
}
