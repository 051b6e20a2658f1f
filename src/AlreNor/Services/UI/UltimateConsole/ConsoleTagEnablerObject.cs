/*
 * A ScriptableObject that holds on/off flags for each ShellLog.LogSource, plus one flag for custom
 * string tags. The first call to any accessor builds the dictionary with every source enabled.
 * ShellLog queries it only for plain log messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlreNor.Services.UI.UltimateConsole
{
	public class ConsoleTagEnablerObject : ScriptableObject
	{
		public readonly string CustomFlagKey = "CUSTOM_FLAGS_ENABLED";
		public Dictionary<ShellLog.LogSource, bool> TagsEnabled;
		public bool CustomTagsEnabled = true;

		public void EnableTag (ShellLog.LogSource tag, bool enabled)
		{
			// TagsEnabled is null until the first accessor call builds it.
			if (TagsEnabled == null)
			{
				CreateDictionary ();
			}

			TagsEnabled [tag] = enabled;
		}

		public Dictionary<ShellLog.LogSource, bool> GetTags ()
		{
			if (TagsEnabled == null)
			{
				CreateDictionary ();
			}

			return TagsEnabled;
		}

		public bool IsTagEnabled (ShellLog.LogSource tag)
		{
			if (TagsEnabled == null)
			{
				CreateDictionary ();
			}

			// A tag missing from the dictionary counts as disabled.
			if (!TagsEnabled.ContainsKey (tag))
				return false;

			return TagsEnabled [tag];
		}

		public bool AreCustomTagsEnabled ()
		{
			// Building the dictionary here resets CustomTagsEnabled to true. A false set before
			// the first accessor call is therefore lost.
			if (TagsEnabled == null)
			{
				CreateDictionary ();
			}

			return CustomTagsEnabled;
		}

		public void CreateDictionary ()
		{
			// Calling this again discards earlier settings and re-enables every source and custom
			// tags.
			TagsEnabled = new Dictionary<ShellLog.LogSource, bool> ();
			CustomTagsEnabled = true;

			List<ShellLog.LogSource> tags = Enum.GetValues (typeof(ShellLog.LogSource))
				.Cast<ShellLog.LogSource> ().ToList ();
			
			foreach (ShellLog.LogSource tag in tags)
			{
				TagsEnabled [tag] = true;
			}
		}
	}
}
