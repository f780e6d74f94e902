/*
 * On application quit, calls Release on every component of this object and its children.
 */
using UnityEngine;
using GameKit.Base;

namespace GameKit.Base
{
	public class SingletonParent : Singleton<SingletonParent>
	{
		void OnApplicationQuit()
		{
			Debugger.LogWarning ("ApplicationQuit");
			transform.BroadcastMessage ("Release",SendMessageOptions.DontRequireReceiver);
		}
	}
}
