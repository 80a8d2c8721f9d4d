// Stand-in for UnityEngine.Time: frame times following the wall clock, scaled by timeScale.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Unity exposes this cap as Time.maximumDeltaTime, a settable property with this default
        /// value; in this stub it is a fixed constant.
        /// </summary>
        private const double MaximumDeltaTime = 0.3333333;
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        private static double s_LastFrame = -1;
        private static double s_Time;
        private static double s_UnscaledTime;

        public static float time => (float)s_Time;
        public static float unscaledTime => (float)s_UnscaledTime;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;

        /// <summary>Called by the player loop at the start of every frame.</summary>
        internal static void BeginFrame()
        {
            double now = s_Clock.Elapsed.TotalSeconds;
            double delta = s_LastFrame < 0 ? 0 : now - s_LastFrame;
            s_LastFrame = now;
            unscaledDeltaTime = (float)delta;
            deltaTime = (float)(System.Math.Min(delta, MaximumDeltaTime) * timeScale);
            s_UnscaledTime += delta;
            s_Time += deltaTime;
            frameCount++;
        }
    }
}
