using UnityEngine;

namespace GameKit.Base
{
	/// <summary>
	/// One component of type T for the whole game. The first access finds the one already in the
	/// scene, or makes a GameObject named after T under SingletonParent, which lives through scene
	/// loads. A destroyed instance counts as null, so the next access makes a new one.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		protected static T instance;

		public static T Instance
		{
			get {
				if (instance == null) {
					instance = FindObjectOfType<T> ();
					if (instance == null) {
						var go = new GameObject (typeof(T).Name);
						// SingletonParent is itself a singleton and stays a root object.
						if (typeof(T) != typeof(SingletonParent)) {
							go.transform.SetParent (SingletonParent.Instance.transform, false);
						}
						DontDestroyOnLoad (go.transform.root.gameObject);
						instance = go.AddComponent<T> ();
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// SingletonParent broadcasts this to every singleton when the application quits.
		/// </summary>
		public virtual void Release ()
		{
			Debugger.Log ("[Release] " + GetType ());
		}
	}
}
