/*
 * Reports the in-game economy and store flow: resources earned and spent, purchase attempts,
 * successes and failures, and unlocks. Earned and spent share one helper that builds the event
 * name from a suffix, and UnlockSkin is a preset of Unlock. Every event goes to the same providers
 * as the other game events.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Analytics
{
	public static class ShopEvents
	{

		public static void ResourcesEarned(string name, float amount, string itemType, string itemId)
		{
			ResourcesEvents(name, amount, itemType, itemId, "earned");
		}

		public static void ResourcesSpent(string name, float amount, string itemType, string itemId)
		{
			ResourcesEvents(name, amount, itemType, itemId, "spent");
		}

		/// <summary>
		/// The event name is "resources " plus the suffix, so the two callers produce "resources
		/// earned" and "resources spent" with the same parameters.
		/// </summary>
		private static void ResourcesEvents(string name, float amount, string itemType, string itemId, string transactionType)
		{
			AnalyticsCenter.SendEvent("resources " + transactionType, new Dictionary<string, object>()
			{
						{ "name", name },
						{ "amount", amount },
						{ "itemType", itemType },
						{ "itemId", itemId },
			}, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
		}


		/// <summary>
		/// TryBuy, Bought and FailBuy share the item parameter, so one purchase can be followed
		/// from attempt to success, or to an error with its reason.
		/// </summary>
		public static void TryBuy(string item)
		{
			AnalyticsCenter.SendEvent("try buy", new Dictionary<string, object>()
			{
				{ "item", item },
			}, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
		}

		public static void Bought(string item)
		{
			AnalyticsCenter.SendEvent("buy", new Dictionary<string, object>()
			{
				{ "item", item },
			}, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
		}

		public static void FailBuy(string item, string failReason)
		{
			AnalyticsCenter.SendEvent("error buy", new Dictionary<string, object>()
			{
						{ "item", item },
						{ "reason", failReason },
			}, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
		}


		/// <summary>
		/// Sends an unlock event of type "skin".
		/// </summary>
		public static void UnlockSkin(string skinName)
		{
			Unlock("skin", skinName);
		}

		public static void Unlock(string type, string name)
		{
			AnalyticsCenter.SendEvent("unlock", new Dictionary<string, object>()
			{
						{ "type", type },
						{ "name", name },
			}, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
		}

	}
}
