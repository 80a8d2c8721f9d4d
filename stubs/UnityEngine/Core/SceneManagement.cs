// Stand-in for UnityEngine.SceneManagement: scenes are loaded by name and start empty; single loads
// destroy the objects of the other scenes (not DontDestroyOnLoad ones); async loads finish next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public enum LocalPhysicsMode
    {
        None = 0,
        Physics2D = 1,
        Physics3D = 2
    }

    [Flags]
    public enum UnloadSceneOptions
    {
        None = 0,
        UnloadAllEmbeddedSceneObjects = 1
    }

    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;
        public LocalPhysicsMode localPhysicsMode;

        public LoadSceneParameters(LoadSceneMode mode)
        {
            loadSceneMode = mode;
            localPhysicsMode = LocalPhysicsMode.None;
        }
    }

    public struct Scene : IEquatable<Scene>
    {
        private readonly int m_Handle;

        internal Scene(int handle) => m_Handle = handle;

        public int handle => m_Handle;

        public string name => SceneManager.Info(m_Handle)?.Name;

        public string path => SceneManager.Info(m_Handle)?.Path;

        public int buildIndex => SceneManager.Info(m_Handle)?.BuildIndex ?? -1;

        public bool isLoaded => SceneManager.Info(m_Handle)?.Loaded ?? false;

        public bool isDirty => false;

        public int rootCount => GetRootGameObjects().Length;

        public bool IsValid() => SceneManager.Info(m_Handle) != null;

        public GameObject[] GetRootGameObjects() => new List<GameObject>(Lifecycle.SceneRoots(m_Handle)).ToArray();

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(Lifecycle.SceneRoots(m_Handle));
        }

        public static bool operator ==(Scene lhs, Scene rhs) => lhs.m_Handle == rhs.m_Handle;
        public static bool operator !=(Scene lhs, Scene rhs) => lhs.m_Handle != rhs.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo
        {
            public int Handle;
            public string Name;
            public string Path;
            public int BuildIndex;
            public bool Loaded;
        }

        internal const int DontDestroyOnLoadHandle = -1;
        private const string FirstSceneName = "Launcher";

        private static readonly List<SceneInfo> s_Scenes = new List<SceneInfo>();
        private static readonly List<Action> s_Pending = new List<Action>();
        private static readonly SceneInfo s_DontDestroyOnLoad = new SceneInfo { Handle = DontDestroyOnLoadHandle, Name = "DontDestroyOnLoad", Path = string.Empty, BuildIndex = -1, Loaded = true };
        private static int s_NextHandle = 1;
        private static int s_Active;

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount => s_Scenes.Count;

        public static int sceneCountInBuildSettings => s_Scenes.Count;

        /// <summary>The scene new GameObjects go to; the first scene exists from the start.</summary>
        internal static int ActiveHandle
        {
            get
            {
                if (s_Active == 0) s_Active = Add(FirstSceneName).Handle;
                return s_Active;
            }
        }

        internal static SceneInfo Info(int handle)
        {
            if (handle == DontDestroyOnLoadHandle) return s_DontDestroyOnLoad;
            return s_Scenes.Find(s => s.Handle == handle);
        }

        private static SceneInfo Add(string name)
        {
            var info = new SceneInfo
            {
                Handle = s_NextHandle++,
                Name = System.IO.Path.GetFileNameWithoutExtension(name),
                Path = name.EndsWith(".unity", StringComparison.Ordinal) ? name : "Assets/" + name + ".unity",
                BuildIndex = s_Scenes.Count,
                Loaded = true
            };
            s_Scenes.Add(info);
            return info;
        }

        public static Scene GetActiveScene() => new Scene(ActiveHandle);

        public static bool SetActiveScene(Scene scene)
        {
            if (Info(scene.handle) == null || scene.handle == DontDestroyOnLoadHandle) return false;
            Scene previous = GetActiveScene();
            s_Active = scene.handle;
            activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        public static Scene GetSceneAt(int index) => new Scene(s_Scenes[index].Handle);

        public static Scene GetSceneByName(string name)
        {
            SceneInfo info = s_Scenes.Find(s => s.Name == name || s.Path == name);
            return new Scene(info?.Handle ?? 0);
        }

        public static Scene GetSceneByPath(string scenePath) => GetSceneByName(scenePath);

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            SceneInfo info = s_Scenes.Find(s => s.BuildIndex == buildIndex);
            return new Scene(info?.Handle ?? 0);
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static Scene LoadScene(string sceneName, LoadSceneParameters parameters)
        {
            LoadScene(sceneName, parameters.loadSceneMode);
            return GetSceneByName(System.IO.Path.GetFileNameWithoutExtension(sceneName));
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode) => Load(sceneName, mode);

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Load(Info(GetSceneByBuildIndex(sceneBuildIndex).handle)?.Name ?? FirstSceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) => LoadSceneAsync(sceneName, parameters.loadSceneMode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            s_Pending.Add(() =>
            {
                Load(sceneName, mode);
                op.SetDone();
            });
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadSceneAsync(Info(GetSceneByBuildIndex(sceneBuildIndex).handle)?.Name ?? FirstSceneName, mode);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));

        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene, UnloadSceneOptions.None);

        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options) => UnloadSceneAsync(GetSceneByName(sceneName), options);

        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options)
        {
            SceneInfo info = Info(scene.handle);
            if (info == null || info.Handle == DontDestroyOnLoadHandle) return null;
            var op = new AsyncOperation();
            s_Pending.Add(() =>
            {
                Unload(info);
                op.SetDone();
            });
            return op;
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName)
        {
            SceneInfo info = Info(GetSceneByName(sceneName).handle);
            if (info == null) return false;
            Unload(info);
            return true;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go == null || Info(scene.handle) == null || go.transform.parent != null) return;
            go.m_Scene = scene.handle;
        }

        public static Scene CreateScene(string sceneName) => new Scene(Add(sceneName).Handle);

        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            foreach (GameObject go in sourceScene.GetRootGameObjects()) go.m_Scene = destinationScene.handle;
            SceneInfo info = Info(sourceScene.handle);
            if (info != null) Unload(info);
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneInfo old in s_Scenes.ToArray()) Unload(old);
            SceneInfo info = Add(sceneName);
            if (mode == LoadSceneMode.Single)
            {
                s_Active = info.Handle;
                Time.LevelLoaded();
            }
            sceneLoaded?.Invoke(new Scene(info.Handle), mode);
        }

        private static void Unload(SceneInfo info)
        {
            Lifecycle.DestroyRoots(go => go.m_Scene == info.Handle);
            info.Loaded = false;
            s_Scenes.Remove(info);
            if (s_Active == info.Handle) s_Active = s_Scenes.Count > 0 ? s_Scenes[0].Handle : 0;
            sceneUnloaded?.Invoke(new Scene(info.Handle));
        }

        /// <summary>Player loop: finishes the loads and unloads asked for in an earlier frame.</summary>
        internal static void ProcessPending()
        {
            if (s_Pending.Count == 0) return;
            Action[] pending = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (Action a in pending) a();
        }

        /// <summary>Player loop restart: every scene is gone, the first scene is made again on demand.</summary>
        internal static void Reset()
        {
            s_Scenes.Clear();
            s_Pending.Clear();
            s_Active = 0;
        }
    }
}
