// Stand-in for Unity's engine enums and constants the scripts use (same member values as Unity):
// SystemLanguage, RuntimePlatform, LogType, NetworkReachability, CameraClearFlags, RenderMode,
// TextureFormat, SleepTimeout.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese = 6, English = 10, French = 14, ChineseSimplified = 40
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, WebGLPlayer = 17
    }

    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public enum NetworkReachability
    {
        NotReachable = 0, ReachableViaLocalAreaNetwork = 2
    }

    public enum CameraClearFlags { Skybox = 1, Depth = 3 }

    public enum RenderMode { ScreenSpaceCamera = 1 }

    public enum TextureFormat { RGB24 = 3 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }
}
