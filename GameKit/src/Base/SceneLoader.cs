using UnityEngine.SceneManagement;

namespace GameKit.Base
{
	/// <summary>
	/// Loads a scene by name; the load happens at the end of the frame.
	/// </summary>
	public static class SceneLoader
	{
		public static void LoadScene (string name)
		{
			SceneManager.LoadScene (name);
		}
	}
}
