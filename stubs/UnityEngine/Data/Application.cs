// Stand-in for UnityEngine.Application: the player's folders and version.
// dataPath is <program dir>/Assets unless SOLRADOR_DATA_PATH names another folder;
// persistentDataPath and temporaryCachePath come from SOLRADOR_PERSISTENT_PATH and
// SOLRADOR_CACHE_PATH (defaults ~/.local/share/SolraDor and /tmp/SolraDor) and are created on
// first use. Quit and the player loop live in the core part of this partial class.
using System;
using System.IO;

namespace UnityEngine
{
    public static partial class Application
    {
        public static string dataPath =>
            Env("SOLRADOR_DATA_PATH") ?? Path.Combine(AppContext.BaseDirectory, "Assets");

        public static string persistentDataPath => Ensure(Env("SOLRADOR_PERSISTENT_PATH") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "SolraDor"));

        public static string temporaryCachePath =>
            Ensure(Env("SOLRADOR_CACHE_PATH") ?? Path.Combine(Path.GetTempPath(), "SolraDor"));

        public static string version => "1.0.0";

        private static string Env(string name)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? null : Path.GetFullPath(value);
        }

        private static string Ensure(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
