// Stand-in for the Android native plugin's SA.Common.Pattern.Singleton<T>: a MonoBehaviour of which
// the game has one. Instance finds the one in the scene or makes a GameObject named after T that
// lives through scene loads. IsDestroyed tells whether that object has been destroyed.
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;
        static bool isDestroyed;

        public static T Instance
        {
            get {
                if (instance == null) {
                    instance = FindObjectOfType<T>();
                    if (instance == null) {
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                    DontDestroyOnLoad(instance.gameObject);
                    isDestroyed = false;
                }
                return instance;
            }
        }

        public static bool IsDestroyed
        {
            get { return isDestroyed; }
        }

        protected virtual void OnDestroy()
        {
            if (this == instance) {
                isDestroyed = true;
            }
        }
    }
}
