/*
 * Sends an event with no parameters when the no-ads purchase is made.
 */
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Analytics
{
	public class IAPEvents
	{
		public static void BuyNoAds()
		{
			AnalyticsCenter.SendEvent("buy no ads", AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
		}
	}

}
