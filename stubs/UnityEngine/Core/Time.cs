// Stand-in for UnityEngine.Time (Unity engine): frame timing, advanced by EngineHost.Frame (simulated seconds when the host steps frames).
namespace UnityEngine
{
    public static class Time
    {
        private const float StartDeltaTime = 0.02f;

        /// <summary>
        /// Seconds since the start (EngineHost.Reset), as of the current frame.
        /// </summary>
        public static float time { get; private set; }

        /// <summary>
        /// The current frame's length; 0.02 before the first frame.
        /// </summary>
        public static float deltaTime { get; private set; } = StartDeltaTime;

        public static float unscaledDeltaTime { get; private set; } = StartDeltaTime;

        /// <summary>
        /// The sum of all frames' lengths, so stepped frames count as time passed.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }

        public static int frameCount { get; private set; }

        internal static void Advance(float delta)
        {
            frameCount++;
            deltaTime = delta;
            unscaledDeltaTime = delta;
            time += delta;
            realtimeSinceStartup += delta;
        }

        internal static void Reset()
        {
            frameCount = 0;
            deltaTime = StartDeltaTime;
            unscaledDeltaTime = StartDeltaTime;
            time = 0f;
            realtimeSinceStartup = 0f;
        }
    }
}
