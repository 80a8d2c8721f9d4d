// Stand-in for the Unity player's main loop. Run builds the scene and runs frames (about 60 a second)
// until Application.Quit; Step runs one frame in Unity's order: frame-start hooks (console, input),
// Start, Update, coroutines, main-thread continuations, LateUpdate, end of frame, destroys.
// [RuntimeInitializeOnLoadMethod] methods run once before the first scene object exists.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private static bool s_Initialized;
        private static bool s_AfterSceneLoadPending;
        private static bool s_RestartPending;
        private static bool s_QuitRequested;
        private static Action s_BuildScene;
        private static UnitySynchronizationContext s_Context;
        private static int s_MainThreadId;

        /// <summary>True while Run is running frames.</summary>
        public static bool IsRunning { get; private set; }

        /// <summary>First thing in every frame, before input is sampled (the console applies its commands here).</summary>
        public static event Action OnFrameStart;

        /// <summary>Builds the scene, then runs frames until Application.Quit.</summary>
        public static void Run(Action buildScene)
        {
            s_BuildScene = buildScene;
            s_QuitRequested = false;
            EnsureInitialized();
            IsRunning = true;
            try
            {
                buildScene?.Invoke();
                var clock = Stopwatch.StartNew();
                while (!s_QuitRequested)
                {
                    long frameStart = clock.ElapsedMilliseconds;
                    Step();
                    long rest = 16 - (clock.ElapsedMilliseconds - frameStart);
                    if (rest > 0 && !s_QuitRequested) Thread.Sleep((int)rest);
                }
                Shutdown();
            }
            finally
            {
                IsRunning = false;
            }
        }

        /// <summary>Runs exactly one frame.</summary>
        public static void Step()
        {
            EnsureInitialized();
            if (SynchronizationContext.Current != s_Context)
            {
                s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
                s_Context.MainThreadId = s_MainThreadId;
                SynchronizationContext.SetSynchronizationContext(s_Context);
            }
            Guard(OnFrameStart);
            Input.BeginFrame();
            Time.BeginFrame();
            if (s_RestartPending)
            {
                s_RestartPending = false;
                DestroyAll();
                SceneManager.Reset();
                RunInitializers(false);
                Guard(s_BuildScene);
                s_AfterSceneLoadPending = true;
            }
            if (s_AfterSceneLoadPending)
            {
                s_AfterSceneLoadPending = false;
                RunInitializers(true);
            }
            SceneManager.ProcessPending();
            Lifecycle.RunStarts();
            Lifecycle.RunUpdates();
            Coroutine.RunFrame();
            s_Context.Execute();
            Lifecycle.RunLateUpdates();
            Coroutine.RunEndOfFrame();
            Lifecycle.ProcessDestroys();
        }

        /// <summary>Destroys every object (DontDestroyOnLoad ones too) and builds the scene again at the next frame.</summary>
        public static void Restart() => s_RestartPending = true;

        /// <summary>Called by Application.Quit: Run ends after the current frame.</summary>
        public static void RequestQuit() => s_QuitRequested = true;

        /// <summary>Sets up the main thread (its SynchronizationContext) and runs the before-scene
        /// [RuntimeInitializeOnLoadMethod] methods; called by Run, Step and the first GameObject.</summary>
        internal static void EnsureInitialized()
        {
            if (s_Initialized) return;
            s_Initialized = true;
            s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
            s_Context = new UnitySynchronizationContext(s_MainThreadId);
            SynchronizationContext.SetSynchronizationContext(s_Context);
            RunInitializers(false);
            s_AfterSceneLoadPending = true;
        }

        private static void Shutdown()
        {
            Lifecycle.RunApplicationQuit();
            DestroyAll();
        }

        private static void DestroyAll()
        {
            Coroutine.StopAll();
            Lifecycle.DestroyRoots(_ => true);
        }

        private static void Guard(Action action)
        {
            if (action == null) return;
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static List<MethodInfo> s_Initializers;

        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods of the loaded assemblies: the before-scene kinds, or the after-scene ones.</summary>
        private static void RunInitializers(bool afterScene)
        {
            if (s_Initializers == null)
            {
                s_Initializers = new List<MethodInfo>();
                foreach (Assembly asm in ScriptAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = asm.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = Array.FindAll(e.Types, t => t != null);
                    }
                    foreach (Type t in types)
                        foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && m.GetParameters().Length == 0 && !m.ContainsGenericParameters)
                                s_Initializers.Add(m);
                }
            }
            var order = afterScene
                ? new[] { RuntimeInitializeLoadType.AfterSceneLoad }
                : new[] { RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded, RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad };
            foreach (RuntimeInitializeLoadType kind in order)
                foreach (MethodInfo m in s_Initializers)
                    if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>().loadType == kind)
                    {
                        try
                        {
                            m.Invoke(null, null);
                        }
                        catch (TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException ?? e);
                        }
                    }
        }

        /// <summary>The loaded assemblies that use UnityEngine and, loaded on the way, those they reference that do.</summary>
        private static List<Assembly> ScriptAssemblies()
        {
            var result = new List<Assembly>();
            var seen = new HashSet<string>();
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            if (Assembly.GetEntryAssembly() != null) queue.Enqueue(Assembly.GetEntryAssembly());
            while (queue.Count > 0)
            {
                Assembly asm = queue.Dequeue();
                if (asm.IsDynamic || !seen.Add(asm.FullName)) continue;
                string name = asm.GetName().Name;
                if (name.StartsWith("System", StringComparison.Ordinal) || name.StartsWith("Microsoft", StringComparison.Ordinal) || name == "netstandard" || name == "mscorlib") continue;
                AssemblyName[] references = asm.GetReferencedAssemblies();
                if (asm == typeof(PlayerLoop).Assembly || Array.Exists(references, r => r.Name == "UnityEngine")) result.Add(asm);
                foreach (AssemblyName reference in references)
                {
                    if (seen.Contains(reference.FullName) || reference.Name.StartsWith("System", StringComparison.Ordinal) || reference.Name.StartsWith("Microsoft", StringComparison.Ordinal)) continue;
                    try
                    {
                        queue.Enqueue(Assembly.Load(reference));
                    }
                    catch (Exception)
                    {
                        // an optional reference that is not deployed
                    }
                }
            }
            return result;
        }
    }
}
