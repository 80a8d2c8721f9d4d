// Stand-in for UnityEngine.Debug: the log goes to standard output (warnings and errors marked), and to
// Application.logMessageReceivedThreaded.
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

        internal static void Write(LogType type, string message, string stackTrace)
        {
            string prefix = type == LogType.Log ? string.Empty : type == LogType.Warning ? "Warning: " : type + ": ";
            lock (s_Lock) Console.Out.WriteLine(prefix + message);
            Application.OnLog(message, stackTrace ?? string.Empty, type);
        }

        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null", null);
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null", null);
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null", null);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception?.ToString(), exception?.StackTrace);
        /// <summary>
        /// The context argument is ignored in this stub; in Unity it names the object that the
        /// Editor console highlights for the message.
        /// </summary>
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }
}
