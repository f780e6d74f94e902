using UnityEngine;

namespace GameKit.Base
{
	/// <summary>
	/// Deactivates its object delay seconds after it was enabled or last Reset.
	/// </summary>
	public class AutoDisable : MonoBehaviour
	{
		public float delay;

		private float elapsed;

		void OnEnable ()
		{
			elapsed = 0;
		}

		public void Reset ()
		{
			elapsed = 0;
		}

		void Update ()
		{
			elapsed += Time.deltaTime;
			if (elapsed >= delay)
				gameObject.SetActive (false);
		}
	}
}
