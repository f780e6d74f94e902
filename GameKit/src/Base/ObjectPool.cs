using System.Collections.Generic;
using UnityEngine;

namespace GameKit.Base
{
	/// <summary>
	/// Keeps inactive instances of each prefab under its own object and hands them out again.
	/// Spawned instances remember their prefab so Recycle knows which pool takes them back.
	/// </summary>
	public class ObjectPool : Singleton<ObjectPool>
	{
		private Dictionary<GameObject, List<GameObject>> pooled = new Dictionary<GameObject, List<GameObject>> ();
		private Dictionary<GameObject, GameObject> spawned = new Dictionary<GameObject, GameObject> ();

		public static void CreatePool (GameObject prefab)
		{
			if (prefab != null && !Instance.pooled.ContainsKey (prefab))
				Instance.pooled [prefab] = new List<GameObject> ();
		}

		/// <summary>
		/// A pooled instance if one is left, else a new clone; made active under parent with its
		/// local position kept.
		/// </summary>
		public static GameObject Spawn (GameObject prefab, Transform parent)
		{
			CreatePool (prefab);
			var list = Instance.pooled [prefab];
			GameObject obj = null;
			// Skips pooled instances that were destroyed while they waited.
			while (obj == null && list.Count > 0) {
				obj = list [0];
				list.RemoveAt (0);
			}
			if (obj == null) {
				obj = Instantiate (prefab, parent, false);
			} else {
				obj.transform.SetParent (parent, false);
			}
			Instance.spawned [obj] = prefab;
			obj.SetActive (true);
			return obj;
		}

		/// <summary>
		/// Deactivates a spawned instance and moves it under the pool. An instance that is already
		/// pooled stays as it is; an object from no pool is destroyed.
		/// </summary>
		public static void Recycle (GameObject obj)
		{
			if (obj == null)
				return;
			// No new pool is made here: a recycle while everything is torn down just destroys.
			var pool = instance;
			GameObject prefab;
			if (pool != null && pool.spawned.TryGetValue (obj, out prefab)) {
				pool.spawned.Remove (obj);
				pool.pooled [prefab].Add (obj);
				obj.SetActive (false);
				obj.transform.SetParent (pool.transform, false);
			} else if (pool == null || !pool.IsPooled (obj)) {
				Destroy (obj);
			}
		}

		public static void RecycleAll (GameObject prefab)
		{
			foreach (var obj in SpawnedOf (prefab)) {
				Recycle (obj);
			}
		}

		/// <summary>
		/// Destroys the prefab's spawned and pooled instances; the pool itself stays, empty.
		/// </summary>
		public static void DestroyAll (GameObject prefab)
		{
			var pool = instance;
			if (pool == null || prefab == null)
				return;
			foreach (var obj in SpawnedOf (prefab)) {
				pool.spawned.Remove (obj);
				Destroy (obj);
			}
			List<GameObject> list;
			if (pool.pooled.TryGetValue (prefab, out list)) {
				foreach (var obj in list) {
					if (obj != null)
						Destroy (obj);
				}
				list.Clear ();
			}
		}

		/// <summary>
		/// The prefab's live spawned instances; ones destroyed meanwhile are forgotten here.
		/// </summary>
		static List<GameObject> SpawnedOf (GameObject prefab)
		{
			var result = new List<GameObject> ();
			if (instance != null) {
				var dead = new List<GameObject> ();
				foreach (var pair in instance.spawned) {
					if (pair.Key == null)
						dead.Add (pair.Key);
					else if (pair.Value == prefab)
						result.Add (pair.Key);
				}
				foreach (var obj in dead) {
					instance.spawned.Remove (obj);
				}
			}
			return result;
		}

		bool IsPooled (GameObject obj)
		{
			foreach (var list in pooled.Values) {
				if (list.Contains (obj))
					return true;
			}
			return false;
		}
	}

	public static class ObjectPoolExtensions
	{
		public static void CreatePool (this GameObject prefab)
		{
			ObjectPool.CreatePool (prefab);
		}

		public static GameObject Spawn (this GameObject prefab, Transform parent)
		{
			return ObjectPool.Spawn (prefab, parent);
		}

		public static void Recycle (this GameObject obj)
		{
			ObjectPool.Recycle (obj);
		}

		public static void RecycleAll (this GameObject prefab)
		{
			ObjectPool.RecycleAll (prefab);
		}

		public static void DestroyAll (this GameObject prefab)
		{
			ObjectPool.DestroyAll (prefab);
		}
	}
}
