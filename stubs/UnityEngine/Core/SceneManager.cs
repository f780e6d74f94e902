// Stand-in for Unity's UnityEngine.SceneManagement: LoadScene marks a load that EngineLoop does at
// the end of the frame (every root but the DontDestroyOnLoad ones is destroyed, then the view
// loader builds the scene).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { EngineLoop.RequestScene(sceneName, mode); }
    }
}
