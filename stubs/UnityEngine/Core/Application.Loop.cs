// Stand-in for UnityEngine.Application, the player-loop part: Quit (ends PlayerLoop.Run) and the log
// event. Folders and identity are in Data/Application.cs.
namespace UnityEngine
{
    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceivedThreaded;

        public static void Quit() => PlayerLoop.RequestQuit();

        internal static void OnLog(string condition, string stackTrace, LogType type) =>
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
    }
}
