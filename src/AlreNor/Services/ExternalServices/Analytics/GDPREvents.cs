/*
 * Sends consent pop-up events: one when the pop-up is shown and one when the player's consent
 * changes, each tagged with whether the pop-up was custom and where it appeared.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AlreNor.Services.ExternalServices.Analytics {

	public static class GDPREvents {

		/// <summary>
		/// Sent as its name through ToString, such as "ACCEPTED".
		/// </summary>
		public enum CONSENT_TYPE {
			ACCEPTED,
			DENIED,
			UNKNOWN,
		}

		public static void GDPRPopupShow(bool isCustom, string location) {
			AnalyticsCenter.SendEvent("GDPR popup show",
				new Dictionary<string, object>() {
					{ "custom", isCustom },
					{ "location", location },
				}, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
		}

		/// <summary>
		/// Uses the same custom and location fields as the show event, so a show can be matched to
		/// its outcome.
		/// </summary>
		public static void GDPRStatusChanged(CONSENT_TYPE type, bool isCustom, string location) {
			AnalyticsCenter.SendEvent("GDPR popup consent",
				new Dictionary<string, object>() {
					{ "consent", type.ToString() },
					{ "custom", isCustom },
					{ "location", location },
				}, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
		}

	}
}
