// Stand-in for Unity's UnityEngine.SceneManagement: LoadScene marks a load that EngineLoop does at
// the end of the frame (every root but the DontDestroyOnLoad ones is destroyed, then the view
// loader builds the scene).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene
    {
        internal string m_Name;
        public string name { get { return m_Name; } }
        public bool isLoaded { get { return !string.IsNullOrEmpty(m_Name); } }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { EngineLoop.RequestScene(sceneName, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return EngineLoop.RequestScene(sceneName, LoadSceneMode.Single); }

        public static Scene GetActiveScene() { return new Scene { m_Name = EngineLoop.s_ActiveScene }; }
    }
}
