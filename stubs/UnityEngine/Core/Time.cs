// Stand-in for Unity's UnityEngine.Time: simulated time, advanced by EngineLoop by a fixed step.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;      // kept in double so long runs don't drift

        public static float time { get { return (float)s_Time; } }
        public static float realtimeSinceStartup { get { return (float)s_Time; } }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step;
            s_Time += step;
        }

        internal static void Reset()
        {
            s_Time = 0;
            deltaTime = 0;
            frameCount = 0;
        }
    }
}
