/*
 * Stand-in for UnityGameFramework.Runtime's Log: formats the message and passes it to
 * GameFrameworkLog, whose helper is the project's LogHelper.
 */
using GameFramework;

namespace UnityGameFramework.Runtime
{
    public static class Log
    {
        /// <summary>
        /// These calls always log, while the Unity framework's Log methods are conditional on
        /// log-level compile symbols and vanish from builds that lack them.
        /// </summary>
        public static void Info(object message) => GameFrameworkLog.Info(message);
        public static void Info(string message) => GameFrameworkLog.Info(message);
        public static void Info(string format, params object[] args) => GameFrameworkLog.Info(Format(format, args));
        public static void Warning(object message) => GameFrameworkLog.Warning(message);
        public static void Warning(string message) => GameFrameworkLog.Warning(message);
        public static void Warning(string format, params object[] args) => GameFrameworkLog.Warning(Format(format, args));
        public static void Error(object message) => GameFrameworkLog.Error(message);
        public static void Error(string message) => GameFrameworkLog.Error(message);
        public static void Error(string format, params object[] args) => GameFrameworkLog.Error(Format(format, args));

        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : GameFramework.Utility.Text.Format(format, args);
        }
    }
}
