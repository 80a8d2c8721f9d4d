// Stand-in for UnityEngine.SceneManagement: scenes are loaded by name and start empty; single loads
// destroy the objects of the other scenes (not DontDestroyOnLoad ones); async unloads finish next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private readonly int m_Handle;

        internal Scene(int handle) => m_Handle = handle;

        public int handle => m_Handle;

        public string name => SceneManager.Info(m_Handle)?.Name;
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo
        {
            public int Handle;
            public string Name;
        }

        internal const int DontDestroyOnLoadHandle = -1;
        private const string FirstSceneName = "Launcher";

        private static readonly List<SceneInfo> s_Scenes = new List<SceneInfo>();
        private static readonly List<Action> s_Pending = new List<Action>();
        private static readonly SceneInfo s_DontDestroyOnLoad = new SceneInfo { Handle = DontDestroyOnLoadHandle, Name = "DontDestroyOnLoad" };
        private static int s_NextHandle = 1;
        private static int s_Active;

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
            var info = new SceneInfo { Handle = s_NextHandle++, Name = System.IO.Path.GetFileNameWithoutExtension(name) };
            s_Scenes.Add(info);
            return info;
        }

        public static Scene GetActiveScene() => new Scene(ActiveHandle);

        /// <summary>
        /// Unity finishes a LoadScene call in the next frame and builds the scene's saved content
        /// from the build. This stub loads at once, accepts any name and gives an empty scene.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneInfo old in s_Scenes.ToArray()) Unload(old);
            SceneInfo info = Add(sceneName);
            if (mode == LoadSceneMode.Single) s_Active = info.Handle;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneInfo info = s_Scenes.Find(s => s.Name == sceneName);
            if (info == null) return null;
            var op = new AsyncOperation();
            s_Pending.Add(() =>
            {
                Unload(info);
                op.SetDone();
            });
            return op;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // Unity reports an error for a null object, an invalid scene or an object that is not
            // a root. This stub returns silently in each of these cases.
            if (go == null || Info(scene.handle) == null || go.transform.parent != null) return;
            go.m_Scene = scene.handle;
        }

        private static void Unload(SceneInfo info)
        {
            Lifecycle.DestroyRoots(go => go.m_Scene == info.Handle);
            s_Scenes.Remove(info);
            if (s_Active == info.Handle) s_Active = s_Scenes.Count > 0 ? s_Scenes[0].Handle : 0;
        }

        /// <summary>Player loop: finishes the unloads asked for in an earlier frame.</summary>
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
