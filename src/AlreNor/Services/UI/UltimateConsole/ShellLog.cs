/*
 * A static logging front end. Log, LogWarning and LogError each accept a LogSource (Shell by
 * default) or a custom string tag, and every overload goes through SubLog. SubLog joins the extra
 * arguments with spaces and forwards the message and tag to U. Warnings and errors are always
 * forwarded. Plain logs are filtered by a ConsoleTagEnablerObject that is created the first time
 * it is needed.
 */
using System;
using UnityEngine;
using AlreNor.Services.UI.UltimateConsole;

namespace AlreNor.Services.UI.UltimateConsole
{
	public static class ShellLog
	{
		/// <summary>
		/// Set by CreateTagScriptableObject, which runs lazily on the first plain log. Replacing it
		/// resets all flags to enabled.
		/// </summary>
		public static ConsoleTagEnablerObject consoleTagEnablerObject { get; private set; }

		public enum LogSource
		{
			ABTesting,
			Achievements,
			Ads,
			Analytics,
			CrossPromotion,
			IAP,
			PatternManager,
			Sequence,
			Shell,
			Shop,
			Web
		}

		private enum LogType
		{
			Log,
			Warning,
			Error
		}

		public static void LogError (object text, params object[] objs)
		{
			LogError (LogSource.Shell, text, objs);
		}

		public static void LogError (LogSource tag, object text, params object[] objs)
		{
			SubLog (string.Empty, tag, LogType.Error, text, objs);
		}

		public static void LogError (string tag, object text, params object[] objs)
		{
			// The string-tag overloads pass Shell as the source. The source only names the tag
			// when the custom tag is empty.
			SubLog (tag, LogSource.Shell, LogType.Error, text, objs);
		}

		public static void LogWarning (object text, params object[] objs)
		{
			LogWarning (LogSource.Shell, text, objs);
		}

		public static void LogWarning (LogSource tag, object text, params object[] objs)
		{
			SubLog (string.Empty, tag, LogType.Warning, text, objs);
		}

		public static void LogWarning (string tag, object text, params object[] objs)
		{
			SubLog (tag, LogSource.Shell, LogType.Warning, text, objs);
		}

		public static void Log (object text, params object[] objs)
		{
			Log (LogSource.Shell, text, objs);
		}

		public static void Log (LogSource tag, object text, params object[] objs)
		{
			SubLog (string.Empty, tag, LogType.Log, text, objs);
		}

		public static void Log (string tag, object text, params object[] objs)
		{
			SubLog (tag, LogSource.Shell, LogType.Log, text, objs);
		}

		private static void SubLog (string customTag, LogSource sourceTag, LogType type, object text, params object[] objs)
		{
			// A null text throws here.
			string message = text.ToString ();

			foreach (object element in objs)
			{
				// A null element adds only a space, so Log("score", 3, null) yields "score 3 ".
				message += " " + element?.ToString ();
			}

			// An empty custom tag falls back to the lowercase enum name, so LogSource.IAP becomes
			// "iap".
			string tagToUse = !String.IsNullOrEmpty (customTag) ? customTag : sourceTag.ToString ().ToLower ();

			switch (type)
			{
			case LogType.Warning:
				U.LogWarning (message, tagToUse);
				break;
			case LogType.Error:
				U.LogError (message, tagToUse);
				break;
			default:
				// Only plain logs are filtered. A custom tag is checked against the single custom
				// flag, and a source against its own flag.
				if (CheckIfTagIsEnabled (sourceTag, !String.IsNullOrEmpty (customTag)))
					U.Log (message, tagToUse);
				break;
			}
		}

	    private static bool CheckIfTagIsEnabled (LogSource tag, bool isCustomTag)
	    {
	        if (consoleTagEnablerObject == null)
	        {
	            CreateTagScriptableObject ();
	        }
	        if (isCustomTag)
	        {
	            return consoleTagEnablerObject.AreCustomTagsEnabled ();
	        }
	        return consoleTagEnablerObject.IsTagEnabled (tag);
	    }

		public static void CreateTagScriptableObject()
		{
			// Each call creates a new instance, which starts with default flags.
			consoleTagEnablerObject = ScriptableObject.CreateInstance<ConsoleTagEnablerObject> ();
		}

		public static void LogError(Exception e)
		{
			// Only the message is logged, tagged Shell. A null exception throws here.
			LogError (e.Message);
		}
	}
}
