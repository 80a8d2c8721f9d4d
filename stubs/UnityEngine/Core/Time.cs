// Stand-in for UnityEngine.Time: frame times following the wall clock, scaled by timeScale.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        private static double s_LastFrame = -1;
        private static double s_Time;
        private static double s_UnscaledTime;
        private static double s_LevelLoadTime;

        public static float time => (float)s_Time;
        public static double timeAsDouble => s_Time;
        public static float unscaledTime => (float)s_UnscaledTime;
        public static double unscaledTimeAsDouble => s_UnscaledTime;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime => deltaTime;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float fixedTime => (float)s_Time;
        public static float fixedUnscaledTime => (float)s_UnscaledTime;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoadTime);
        public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;
        public static double realtimeSinceStartupAsDouble => s_Clock.Elapsed.TotalSeconds;
        public static bool inFixedTimeStep => false;
        public static int captureFramerate { get; set; }

        /// <summary>Called by the player loop at the start of every frame.</summary>
        internal static void BeginFrame()
        {
            double now = s_Clock.Elapsed.TotalSeconds;
            double delta = s_LastFrame < 0 ? 0 : now - s_LastFrame;
            s_LastFrame = now;
            unscaledDeltaTime = (float)delta;
            deltaTime = (float)(System.Math.Min(delta, maximumDeltaTime) * timeScale);
            s_UnscaledTime += delta;
            s_Time += deltaTime;
            frameCount++;
        }

        internal static void LevelLoaded() => s_LevelLoadTime = s_Time;
    }
}
