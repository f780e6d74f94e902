/*
 * Static wrappers that send messages to UnityEngine.Debug only while enabled is true and
 * LogManager.IsLogTypeAllowed accepts the kind. Plain and Format calls map onto Log, Warning and
 * Error, and both checks run on every call.
 */
using UnityEngine;

namespace GameKit.Base
{
	/// <summary>
	/// Logging switch over UnityEngine.Debug: nothing is written while enabled is false, and
	/// LogManager's level decides which kinds pass.
	/// </summary>
	public static class Debugger
	{
		public static bool enabled = true;

		/// <summary>
		/// With LogManager's level at Warning, Log messages are dropped while Warning and Error
		/// pass.
		/// </summary>
		static bool Allowed (LogType type)
		{
			return enabled && LogManager.IsLogTypeAllowed (type);
		}

		public static void Log (object message)
		{
			if (Allowed (LogType.Log))
				Debug.Log (message);
		}

		public static void LogWarning (object message)
		{
			if (Allowed (LogType.Warning))
				Debug.LogWarning (message);
		}

		public static void LogError (object message)
		{
			if (Allowed (LogType.Error))
				Debug.LogError (message);
		}

		public static void LogFormat (string format, params object[] args)
		{
			if (Allowed (LogType.Log))
				Debug.LogFormat (format, args);
		}

		public static void LogWarningFormat (string format, params object[] args)
		{
			if (Allowed (LogType.Warning))
				Debug.LogWarningFormat (format, args);
		}

		public static void LogErrorFormat (string format, params object[] args)
		{
			if (Allowed (LogType.Error))
				Debug.LogErrorFormat (format, args);
		}
	}
}
