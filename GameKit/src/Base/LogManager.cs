using UnityEngine;

namespace GameKit.Base
{
	/// <summary>
	/// Holds the log level for Debugger, with the meaning of Unity's filterLogType: a kind passes
	/// when it is at or below the level in the order Error, Assert, Warning, Log; Exception always
	/// passes, and a level of Exception lets everything through. The level is static so socket
	/// threads can read it without touching the singleton.
	/// </summary>
	public class LogManager : Singleton<LogManager>
	{
		static LogType filterLogType = LogType.Log;

		public void Init (LogType type)
		{
			filterLogType = type;
		}

		internal static bool IsLogTypeAllowed (LogType type)
		{
			return type == LogType.Exception || filterLogType == LogType.Exception || type <= filterLogType;
		}
	}
}
