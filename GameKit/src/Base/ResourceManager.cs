using System.Collections.Generic;
using UnityEngine;

namespace GameKit.Base
{
	/// <summary>
	/// Loads from Resources and keeps the sprites of loaded atlases by sprite name.
	/// </summary>
	public static class ResourceManager
	{
		private static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite> ();

		public static Object Load (string path)
		{
			return Resources.Load (path);
		}

		/// <summary>
		/// Adds every sprite of the atlas to the cache; a later sprite of the same name replaces
		/// the earlier one.
		/// </summary>
		public static void LoadAtlas (string name)
		{
			foreach (var sprite in Resources.LoadAll<Sprite> (name)) {
				sprites [sprite.name] = sprite;
			}
		}

		/// <summary>
		/// Null when no loaded atlas has a sprite of that name.
		/// </summary>
		public static Sprite GetSprite (string name)
		{
			Sprite sprite = null;
			if (name != null)
				sprites.TryGetValue (name, out sprite);
			return sprite;
		}

		public static void UnloadUnusedAssets ()
		{
			Resources.UnloadUnusedAssets ();
		}
	}
}
