// Stand-in for UnityEngine.Application, the player-loop part: Quit (ends PlayerLoop.Run), frame rate,
// quit and log events. Folders and identity are in Data/Application.cs.
using System;

namespace UnityEngine
{
    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static event LogCallback logMessageReceivedThreaded;

        public static event Action quitting;

        public static event Func<bool> wantsToQuit;

        public static event Action<bool> focusChanged;

        /// <summary>Frames per second the loop aims at; -1 means the default of about 60.</summary>
        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; } = true;

        public static bool isFocused => true;

        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null)
                foreach (Func<bool> handler in wantsToQuit.GetInvocationList())
                    if (!handler()) return;
            PlayerLoop.RequestQuit(exitCode);
        }

        internal static void OnQuitting() => quitting?.Invoke();

        internal static void OnLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }
}
