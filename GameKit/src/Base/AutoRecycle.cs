using UnityEngine;

namespace GameKit.Base
{
	/// <summary>
	/// Recycles its object to the pool delay seconds after it was added. The timer serves one
	/// spawn: once the object is recycled or hidden the component removes itself, so a respawned
	/// pooled object only runs the timer added for that spawn.
	/// </summary>
	public class AutoRecycle : MonoBehaviour
	{
		public float delay;

		private float elapsed;
		private bool finished;

		void Update ()
		{
			if (finished)
				return;
			elapsed += Time.deltaTime;
			if (elapsed >= delay) {
				finished = true;
				gameObject.Recycle ();
			}
		}

		void OnDisable ()
		{
			finished = true;
			Destroy (this);
		}
	}
}
