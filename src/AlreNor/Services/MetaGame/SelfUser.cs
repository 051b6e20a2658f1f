/*
 * Holds the current user's profile. It extends User with a friend count, an anonymity flag,
 * language, unseen notifications, daily-reward dates and three currency wallets. Init reads these
 * from JSON and ToJSON writes them back under the same keys, so cached profiles round-trip. Update
 * merges another SelfUser, using reflection for a fixed list of properties plus the wallet
 * balances, and saves only when something changed. The wallet mutators save on every call, but the
 * date setters do not.
 */
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.Money;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Libs.JSON;
using AlreNor.Tools.Extensions;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using RSG;

namespace AlreNor.Services.MetaGame
{
	public class SelfUser : User
	{
		public int NbFriends { get; private set; }
		public bool IsAnonymous { get; private set; }
		public Dictionary<CURRENCY, Wallet> Wallets { get; set; }
		public string Language { get; private set; }
		public bool HardLanguage { get; private set; }
		public int NotificationUnseen { get; private set; }
		public DateTime DailyRewardStrikeStart { get; private set; }
		public DateTime LastCheckin { get; private set; }
		public int MaxStrike { get; private set; }

		public SelfUser () : base ()
		{
			// Every instance starts with all three wallets at 0, so Init, Update and the wallet
			// methods index Wallets without checking the key.
			Wallets = new Dictionary<CURRENCY, Wallet>()
			{
				{ CURRENCY.COINS, new Wallet(CURRENCY.COINS, 0) },
				{ CURRENCY.PREMIUM, new Wallet(CURRENCY.PREMIUM, 0) },
				{ CURRENCY.SOFT, new Wallet(CURRENCY.SOFT, 0) }
			};
		}

		public SelfUser(string id) : this()
		{
			// Account uses this constructor with "LOCAL" or the session id to create a fresh
			// cached profile.
			Id = id;
		}

		public SelfUser (JSONObject json): this()
		{
			Init (json);
		}

		public override void Init (JSONObject json)
		{
			base.Init (json);
			NbFriends = (int)json ["friendship_friends"];
			IsAnonymous = (bool)json ["isAnonymous"];
			Language = (string)json ["language"];
			HardLanguage = (bool)json ["hard_language"];
			NotificationUnseen = (int)json ["not_seen"];

			// The node is tested through its bool conversion. When the test fails, the wallet
			// keeps its current balance, which is 0 for a new instance.
			if (json ["coins"])
				Wallets [CURRENCY.COINS].SetBalance ((int)json ["coins"]);

			if (json ["premium_currency"])
				Wallets [CURRENCY.PREMIUM].SetBalance ((int)json ["premium_currency"]);

			if (json ["soft_currency"])
				Wallets [CURRENCY.SOFT].SetBalance ((int)json ["soft_currency"]);

			if (json ["daily_reward_strike_start"] != null)
			{
				// DateTime.Parse uses the current culture, as does the DateTime.ToString in
				// ToJSON, so cached dates round-trip under the same culture.
				DailyRewardStrikeStart = DateTime.Parse (json ["daily_reward_strike_start"]);
			}
			else
			{
				// A missing date becomes DateTime.MinValue.
				DailyRewardStrikeStart = DateTime.MinValue;
			}

			if (json ["last_checkin"] != null)
			{
				LastCheckin = DateTime.Parse (json ["last_checkin"]);
			} 
			else
			{
				LastCheckin = DateTime.MinValue;
			}
			MaxStrike = (int)json ["max_strike"];
		}

		public override JSONObject ToJSON ()
		{
			JSONObject json = base.ToJSON ();
			json.Add ("friendship_friends", NbFriends);
			json.Add ("isAnonymous", IsAnonymous);
			json
				.SafeAccumulate ("coins", Wallets [CURRENCY.COINS].Amount)
				.SafeAccumulate ("premium_currency", Wallets [CURRENCY.PREMIUM].Amount)
				.SafeAccumulate ("soft_currency", Wallets [CURRENCY.SOFT].Amount)
				.SafeAccumulate ("language", Language)
				.SafeAccumulate ("hard_language", HardLanguage)
				.SafeAccumulate ("not_seen", NotificationUnseen)
				.SafeAccumulate ("daily_reward_strike_start", DailyRewardStrikeStart.ToString ())
				.SafeAccumulate ("last_checkin", LastCheckin.ToString ())
				.SafeAccumulate ("max_strike", MaxStrike);
			return json;
		}

		public override void Save ()
		{
			DataCache.CacheOne<SelfUser>(CACHE_KEY + Id, this, 2, TIME_UNIT.Hours);
		}

		public override bool Update (JSONBasedClass other)
		{
			SelfUser otherSelfUser = other as SelfUser;
			if (otherSelfUser == null)
				return false;
			
			// Base-class fields are merged first, and their result seeds the modified flag.
			bool hasBeenModified = Update (other, false);

			List<string> attributesToCheck = new List<string>()
			{
				"NbFriends",
				"IsAnonymous",
				"Language",
				"HardLanguage",
				"NotificationUnseen",
			};

			foreach (string attributeToCheck in attributesToCheck)
			{
				// Properties are looked up by name, so a name that no longer matches a property is
				// skipped silently.
				PropertyInfo prop = GetType().GetProperty(attributeToCheck);
				if (prop != null)
				{
					object localValue = prop.GetValue(this, null);
					object otherValue = prop.GetValue(otherSelfUser, null);

					// Value-type properties are boxed and never null, so they are copied whenever
					// they differ. For example, a local NbFriends of 5 becomes 0 if the other user
					// has 0.
					if (otherValue != null && !otherValue.Equals(localValue))
					{
						hasBeenModified = true;
						prop.SetValue(this, otherValue, null);
					}
				}
			}

			// Every wallet in the other user overwrites the local balance. DailyRewardStrikeStart,
			// LastCheckin and MaxStrike are not merged.
			foreach (KeyValuePair<CURRENCY, Wallet> kvp in otherSelfUser.Wallets)
			{
				hasBeenModified |= Wallets [kvp.Key].Amount != kvp.Value.Amount;
				Wallets [kvp.Key].SetBalance (kvp.Value.Amount);
			}

			if(hasBeenModified)
				Save();

			return hasBeenModified;
		}
	   
		public int AddToWallet(CURRENCY currency, int amount)
		{
			var result = Wallets[currency].AddAmount(amount);
			// Each wallet change persists the whole profile immediately.
			Save();
			return result;
		}

		public int SetWalletBalance(CURRENCY currency, int amount)
		{
			var result = Wallets[currency].SetBalance(amount);
			Save();
			return result;
		}

		public WalletView GetWallet(CURRENCY currency)
		{
			return Wallets[currency].GetView();
		}

		public Dictionary<CURRENCY, WalletView> GetWallets()
		{
			// A new dictionary is built on every call, so adding or removing entries in it leaves
			// Wallets unchanged.
			var newDict = new Dictionary<CURRENCY, WalletView>();
			foreach(KeyValuePair<CURRENCY, Wallet> pair in Wallets)
			{
				newDict.Add(pair.Key, pair.Value.GetView()); 
			}
			return newDict;
		}

		public DateTime SetDailyRewardStrikeStart(DateTime newDate)
		{
			// Unlike the wallet methods, this setter does not call Save, so the caller must save
			// to persist the date.
			DailyRewardStrikeStart = newDate;
			return DailyRewardStrikeStart;
		}

		public DateTime SetLastCheckIn (DateTime newDate)
		{
			LastCheckin = newDate;
			return LastCheckin;
		}
	}
}
