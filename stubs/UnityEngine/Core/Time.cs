// Stand-in for UnityEngine (Unity 4 API): Time and Screen; the host's frame step sets them (no wall clock).
namespace UnityEngine
{
    public sealed class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; }
        public static float fixedDeltaTime { get; set; }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        static Time() { Reset(); }
    }

    public sealed class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }

        /// <summary>
        /// Starts at 1024 by 768 and can be set; Unity's are read-only and report the real window.
        /// </summary>
        static Screen() { width = 1024; height = 768; }
    }
}
