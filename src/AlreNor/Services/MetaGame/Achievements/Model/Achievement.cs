/*
 * Models one achievement: its texts, the player's progress value and a list of thresholds that
 * each carry a prize. Init fills the fields from JSON and links each threshold back to this
 * achievement. Update merges another instance's fields by reflection.
 * UpdateUserValueAndGetThresholds stores the new progress value and resolves to the thresholds it
 * newly crossed whose prize quantity the shop accepts. Save writes the achievement to the data
 * cache under the catalogue's cache key plus Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Extensions;
using RSG;

namespace AlreNor.Services.MetaGame.Achievements.Model
{
	public class Achievement : JSONBasedClass
	{
		public string Id
		{
			get;
			private set;
		}

		public string Name
		{
			get;
			private set;
		}

		public string Description
		{
			get;
			private set;
		}

		public int UserValue
		{
			get;
			private set;
		}

		public List<AchievementThreshold> Thresholds
		{
			get;
			private set;
		}

		public Achievement()
		{
		}

		public Achievement(String id)
		{
			Init(null, id);
		}

		public Achievement(JSONObject json)
		{
			Init(json);
		}

		public Achievement(JSONObject json, string id, bool sortThresholds)
		{
			Init(json, id, sortThresholds);
		}

		/// <summary>
		/// A null json becomes an empty object here, so an explicitly passed id is still stored.
		/// </summary>
		public override void Init(JSONObject json, string id)
		{
			if (json == null)
				json = new JSONObject();
			Init(json, id, true);
		}

		/// <summary>
		/// The id comes from the JSON itself, and thresholds are always sorted.
		/// </summary>
		public override void Init(JSONObject json)
		{
			if (json == null)
				return;
			Init(json, json["id"], true);
		}

		/// <summary>
		/// Only keys present in the JSON overwrite fields, so calling it again with partial JSON
		/// keeps earlier values. An explicit id takes precedence over the JSON "id".
		/// </summary>
		public void Init(JSONObject json, string id, bool sortThresholds)
		{
			if (json == null)
				return;

			if (id == null)
				id = json["id"];
			if (id != null)
				Id = id;

			if (json["name"] != null)
				Name = json["name"].AsString;

			if (json["description"] != null)
				Description = json["description"].AsString;

			if (json["user_value"] != null)
				UserValue = json["user_value"].AsInt;

			if (json.Has("thresholds"))
			{
				// Sorting uses AchievementThreshold.CompareTo, giving ascending ThresholdValue.
				// The back link lets each threshold report its Progress from this UserValue.
				Thresholds = json["thresholds"].AsArray.ConvertIntoList<AchievementThreshold>();
				if (sortThresholds)
					Thresholds.Sort();
				foreach (var threshold in Thresholds)
					threshold.Achievement = this;
			}
		}

		public override JSONObject ToJSON()
		{
			var json = new JSONObject();

			json.Add("id", Id);
			json.Add("name", Name);
			json.Add("description", Description);
			json.Add("user_value", UserValue);
			json.Add("thresholds", Thresholds.ConvertIntoJSONArray());

			return json;
		}

		/// <summary>
		/// Merges without keeping user data, so UserValue is overwritten too.
		/// </summary>
		public override bool Update(JSONBasedClass other)
		{
			return Update(other, false);
		}

		/// <summary>
		/// Returns false without changes when other is not an Achievement. Otherwise it returns
		/// true only if Id, Name, Description or, unless keepUserData is set, UserValue changed.
		/// Thresholds are always replaced by other's list, and that replacement alone does not make
		/// the result true.
		/// </summary>
		public bool Update(JSONBasedClass other, bool keepUserData)
		{
			if (!(other is Achievement achievementToUpdateWith))
				return false;
			var hasBeenUpdated = false;

			var userDataProperties = new List<String>
			{
				"UserValue"
			};
			var propertiesToUpdate = new List<String>
			{
				"Id",
				"Name",
				"Description",
				"UserValue"
			};
			foreach (var property in propertiesToUpdate)
			{
				if (userDataProperties.Contains(property) && keepUserData)
					continue;
				var propertyInfo = achievementToUpdateWith.GetType().GetProperty(property);
				if (propertyInfo == null)
					continue;
				var newValue = propertyInfo.GetValue(achievementToUpdateWith, null);
				var oldValue = propertyInfo.GetValue(this, null);
				// Null new values never overwrite. UserValue is boxed, so Equals compares the
				// numbers, and 5 against 5 counts as no change.
				if (newValue == null || newValue.Equals(oldValue))
					continue;
				hasBeenUpdated = true;
				propertyInfo.SetValue(this, newValue, null);
			}

			Thresholds = achievementToUpdateWith.Thresholds;
			return hasBeenUpdated;
		}

		/// <summary>
		/// Returns the first threshold that holds an action token or is not yet reached by
		/// UserValue, and the last threshold when none qualifies.
		/// </summary>
		public AchievementThreshold GetNextThreshold()
		{
			foreach (var threshold in Thresholds)
			{
				if (threshold.ActionToken != null || UserValue < threshold.ThresholdValue)
					return threshold;
			}

			return Thresholds.Last();
		}

		public IPromise<bool> UpdateUserValueAndCheckReward(int achievementValue, bool isIncrement)
		{
			return UpdateUserValueAndGetThresholds(achievementValue, isIncrement)
				.Then(thresholds => thresholds.Count > 0);
		}

		/// <summary>
		/// A threshold counts as unlocked once UserValue reaches it or while it holds an action
		/// token.
		/// </summary>
		public List<AchievementThreshold> GetUnlockedThresholds()
		{
			var thresholds = new List<AchievementThreshold>();
			foreach (var threshold in Thresholds)
				if (threshold.ActionToken != null || UserValue >= threshold.ThresholdValue)
					thresholds.Add(threshold);
			return thresholds;
		}

		/// <summary>
		/// Assuming ascending order, previousIndex ends at the last threshold the old UserValue
		/// reached and nextIndex at the last one the new value reaches, each -1 when none. With
		/// thresholds 10, 20, 30, UserValue 15 and an increment of 10, the new value is 25,
		/// previousIndex is 0 and nextIndex is 1, so only the 20 threshold is a candidate. A lower
		/// new value yields no candidates, and claimFromScratch starts from the first threshold.
		/// </summary>
		public IPromise<List<AchievementThreshold>> UpdateUserValueAndGetThresholds(int achievementValue,
			bool isIncrement, bool claimFromScratch = false)
		{
			if (isIncrement)
				achievementValue += UserValue;

			var previousIndex = -1;
			while (previousIndex + 1 < Thresholds.Count)
			{
				if (UserValue < Thresholds[previousIndex + 1].ThresholdValue)
					break;
				++previousIndex;
			}

			var nextIndex = -1;
			while (nextIndex + 1 < Thresholds.Count)
			{
				if (achievementValue < Thresholds[nextIndex + 1].ThresholdValue)
					break;
				++nextIndex;
			}

			if (claimFromScratch)
				previousIndex = -1;

			var thresholds = new List<AchievementThreshold>();
			for (var i = previousIndex + 1; i < nextIndex + 1; i++)
				thresholds.Add(Thresholds[i]);

			// UserValue is set before the shop checks finish, so it changes even if no prize can
			// be added.
			UserValue = achievementValue;

			var checkProductsPromises = new List<IPromise<ShopProduct>>();
			// Promise.All keeps input order, so index i of the products and of canAddQuantity
			// matches thresholds[i].
			for (var i = 0; i < thresholds.Count; i++)
				checkProductsPromises.Add(thresholds[i].Prize.GetShopProduct());

			return Promise<ShopProduct>.All(checkProductsPromises)
				.Then(productsEnumerator =>
				{
					var products = productsEnumerator.ToList();
					var addToInventoryPromises = new List<IPromise<bool>>();
					for (var i = 0; i < products.Count; ++i)
						addToInventoryPromises.Add(
							products[i].CheckAuthorizedToAddQuantity(thresholds[i].Prize.Quantity));
					return Promise<bool>.All(addToInventoryPromises);
				})
				.Then(canAddQuantity =>
				{
					var quantityCanBeAdded = canAddQuantity.ToList();
					// Removing from the end keeps the remaining indices aligned with
					// quantityCanBeAdded.
					for (var i = thresholds.Count - 1; i >= 0; i--)
						if (!quantityCanBeAdded[i])
							thresholds.RemoveAt(i);
					return thresholds;
				});
		}

		public void RegisterActionToken(string actionId, string actionToken, int thresholdIndex)
		{
			// An index past the end is logged and ignored.
			if (thresholdIndex >= Thresholds.Count)
			{
				ShellLog.Log(ShellLog.LogSource.Achievements,
					"Got action token for a threshold that does not exist : " + thresholdIndex);
				return;
			}

			Thresholds[thresholdIndex].RegisterActionToken(actionId, actionToken);
		}

		/// <summary>
		/// Cached with a -1 lifetime under the admin or player prefix plus "_" and Id, which are
		/// the keys AchievementsCatalogue.Get reads back.
		/// </summary>
		internal void Save(bool isAdmin = false)
		{
			DataCache.CacheOne((isAdmin ? AchievementsCatalogue.ADMIN_CACHE_KEY : AchievementsCatalogue.CACHE_KEY) + "_" + Id, this,
				-1, TIME_UNIT.Milliseconds);
		}
	}
}
