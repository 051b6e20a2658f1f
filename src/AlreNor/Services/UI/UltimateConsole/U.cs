using UnityEngine;

namespace AlreNor.Services.UI.UltimateConsole
{
	/// <summary>
	/// Sink of ShellLog: writes each message to the engine's log, led by its tag.
	/// </summary>
	public static class U
	{
		public static void Log(string message, string tag)
		{
			Debug.Log(Format(message, tag));
		}

		public static void LogWarning(string message, string tag)
		{
			Debug.LogWarning(Format(message, tag));
		}

		public static void LogError(string message, string tag)
		{
			Debug.LogError(Format(message, tag));
		}

		private static string Format(string message, string tag)
		{
			return "[" + tag + "] " + message;
		}
	}
}
