/*
 * Sends events as Unity Analytics custom events, and counts as ready only while Unity Analytics is
 * enabled.
 */
using UnityEngine.Analytics;
using System.Collections.Generic;

namespace AlreNor.Services.ExternalServices.Analytics {
	public class UnityAnalytics: IAnalyticsProvider {

		public bool IsReady {
			get {
				return UnityEngine.Analytics.Analytics.enabled;
            }
		}

		public void Init() {
		}

		/// <summary>
		/// Splits the key on ':'. For example, "buy:gems:pack" sends event "buy" with name "gems"
		/// and key2 "pack", overwriting entries of the same names in the caller's dictionary.
		/// </summary>
		public void SendEvent(string key, Dictionary<string, object> parameters = null) {
			string[] parts = key.Split(':');
			string eventName = parts[0];
			if (parameters == null)
				parameters = new Dictionary<string, object>();
			if (parts.Length > 1)
			{
				for (int p = 1; p < parts.Length; ++p)
				{
					string param = "key" + p;
					if (p == 1)
					{
						param = "name";
					}
					parameters[param] = parts[p];
				}
			}
			UnityEngine.Analytics.Analytics.CustomEvent(eventName, parameters);
		}

	}

}
