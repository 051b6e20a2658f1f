/*
 * Reports pop-ups shown, with their name and location; the rating pop-up is a preset that passes
 * the name "rating" to ShowPopup.
 */
using System.Collections.Generic;

namespace AlreNor.Services.ExternalServices.Analytics {
	public static class PopupEvents {
		public static void ShowRatingPopUp(string location) {
			ShowPopup("rating", location);
		}

		public static void ShowPopup(string name, string location) {
			AnalyticsCenter.SendEvent("show popup",
				new Dictionary<string, object>() {
					{ "name", name },
					{ "location", location },
				}, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);

		}

	}

}
