/*
 * Holds every achievement keyed by id and keeps one shared instance that Get loads from the data
 * cache, the streaming-assets file or the server. Get first rebuilds the catalogue from the
 * per-achievement cache entries listed under the keys entry. If that finds nothing, it falls back
 * to a whole-catalogue cache entry. It starts a server fetch when the result is empty or any entry
 * is missing or invalid. Save writes each achievement and the id list to the cache and the whole
 * catalogue to the file, which is the layout Get reads back.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Unity;
using RSG;

namespace AlreNor.Services.MetaGame.Achievements.Model
{
	public class AchievementsCatalogue : JSONBasedClass
	{
		public const string KEYS_CACHE_KEY = "ACHIEVEMENT_KEYS";
		public const string CACHE_KEY = "ACHIEVEMENTS";
		public const string ADMIN_CACHE_KEY = "ACHIEVEMENTS_ADMIN";
		public const string FILE_PATH = "achievements.json";
		/// <summary>
		/// Shared result of Get, replaced whenever Get builds or fetches a new catalogue.
		/// </summary>
		static AchievementsCatalogue Instance;

		public readonly Dictionary<string, Achievement> Achievements;

		public bool IsEmpty
		{
			get;
			private set;
		}

		public bool IsOutDated
		{
			get;
			private set;
		}

		public AchievementsCatalogue()
		{
			Achievements = new Dictionary<string, Achievement>();
			IsEmpty = true;
			IsOutDated = false;
		}

		public AchievementsCatalogue(JSONObject json) : this()
		{
			Init(json);
		}

		public AchievementsCatalogue(JSONObject json, bool sortThresholds) : this()
		{
			Init(json, sortThresholds);
		}

		/// <summary>
		/// Returns the shared instance unless forceReset is set. A non-empty cached catalogue is
		/// returned at once when isInit is false. Otherwise the file is read and merged in, and Get
		/// waits for the server only when neither the file nor the cache has anything.
		/// </summary>
		public static IPromise<AchievementsCatalogue> Get(bool isAdmin, bool forceReset = false, bool isInit = false)
		{
			if (Instance != null && !forceReset)
				return Promise<AchievementsCatalogue>.Resolved(Instance);

			var catalogue = new AchievementsCatalogue();
			CachedData cachedKeys = null;
			DataCache.GetJSONArray(KEYS_CACHE_KEY, out cachedKeys);
			if (cachedKeys != null && cachedKeys.Data != null && cachedKeys.Data.AsArray != null)
			{
				var achievementIdsArray = cachedKeys.Data.AsArray;

				for (var i = 0; i < achievementIdsArray.Count; ++i)
				{
					var id = achievementIdsArray[i].AsString;
					var cacheKey = (isAdmin ? ADMIN_CACHE_KEY : CACHE_KEY) + "_" + id;

					CachedData cachedAchievement = null;
					DataCache.GetOne<Achievement>(cacheKey, out cachedAchievement);
					// A listed id with no cache entry marks the catalogue outdated so the server
					// is asked, but loading of the other ids continues.
					if (cachedAchievement == null)
					{
						catalogue.IsOutDated = true;
						continue;
					}

					// An expired entry is still used, but it also triggers a server refresh.
					if (!cachedAchievement.IsValid())
						catalogue.IsOutDated = true;

					catalogue.Achievements[id] = cachedAchievement.Extract<Achievement>(id);
					catalogue.IsEmpty = false;
				}
			}

			try
			{
				// Falls back to a cache holding the whole catalogue in one entry. The result is
				// re-saved in the per-achievement layout, and any exception is logged instead of
				// thrown.
				if (catalogue.IsEmpty)
				{
					CachedData cachedCatalogue = null;
					DataCache.GetOne<AchievementsCatalogue>(isAdmin ? ADMIN_CACHE_KEY : CACHE_KEY, out cachedCatalogue);
					if (cachedCatalogue != null && cachedCatalogue.Data != null)
					{
						AchievementsCatalogue achievementsCatalogue = cachedCatalogue
							.Extract<AchievementsCatalogue>();
						if (achievementsCatalogue != null)
						{
							catalogue = achievementsCatalogue;
							catalogue.IsEmpty = false;
							catalogue.Save(isAdmin);
							catalogue.IsOutDated = !cachedCatalogue.IsValid();
						}
					}
				}
			}
			catch
			{
				ShellLog.LogWarning(ShellLog.LogSource.Achievements, "Could not load old achievement data format");
			}

			IPromise<AchievementsCatalogue> internetPromise = null;
			if (catalogue.IsEmpty || catalogue.IsOutDated)
			{
				var path = isAdmin ? "/admin/achievements/get" : "/achievements/get";

				// Not awaited on most paths. When it resolves, it replaces Instance and the cache,
				// possibly after Get has already returned.
				internetPromise = 
					DataLoader.GetOne<AchievementsCatalogue>(
						path, "achievements", adminUse: isAdmin)
						.Then(internetCatalogue =>
					{
						Instance = internetCatalogue;
						Instance.Save(isAdmin);
						return Promise<AchievementsCatalogue>.Resolved(Instance);
					});
			}

			if (!catalogue.IsEmpty)
			{
				Instance = catalogue;
				if (!isInit)
					return Promise<AchievementsCatalogue>.Resolved(Instance);
			}

			return StreamingAssets.GetObject(FILE_PATH)
				.Catch(error =>
				{
					ShellLog.Log(ShellLog.LogSource.Achievements, error);
					return Promise<JSONObject>.Resolved(null);
				})
				.Then(achievementCatalogueJSON =>
				{
					// With no file and nothing cached, the server result is the only source.
					// Otherwise a null file JSON leaves the catalogue unchanged, because Init
					// returns on null.
					if (achievementCatalogueJSON == null && catalogue.IsEmpty && internetPromise != null)
						return internetPromise;

					// isInit is passed as keepUserData, so during init the file's achievements
					// merge into the cached ones without overwriting UserValue.
					catalogue.Init(achievementCatalogueJSON, true, isInit);
					Instance = catalogue;
					Instance.Save(isAdmin);
					return Promise<AchievementsCatalogue>.Resolved(Instance);
				});
		}

		public override void Init(JSONObject json)
		{
			Init(json, true);
		}

		/// <summary>
		/// Each key of the JSON is an achievement id and is written into its entry as "id", and
		/// entries that are not objects are skipped. Without keepUserData the dictionary is cleared
		/// first, so ids missing from the JSON are dropped. IsEmpty becomes false even when the
		/// JSON holds no achievements.
		/// </summary>
		public void Init(JSONObject json, bool sortThresholds, bool keepUserData = false)
		{
			if (json == null)
				return;
			if (!keepUserData)
				Achievements.Clear();
			foreach (var id in json.Keys)
			{
				if (json[id] == null || json[id].AsObject == null)
					continue;
				JSONObject achievementJSON = json[id].AsObject;
				achievementJSON["id"] = id;
				var achievement = new Achievement(achievementJSON, id, sortThresholds);
				if (Achievements.ContainsKey(id))
					Achievements[id].Update(achievement, keepUserData);
				else
					Achievements[id] = achievement;
			}

			IsEmpty = false;
		}

		/// <summary>
		/// Sets each known achievement's UserValue to the given value instead of adding to it.
		/// Unknown ids are ignored, and the returned reward promise is not awaited.
		/// </summary>
		public void UpdateWithUserValues(JSONObject json)
		{
			if (json == null)
				return;
			foreach (var id in json.Keys)
				if (Achievements.ContainsKey(id) && json[id].AsString == null)
					Achievements[id].UpdateUserValueAndCheckReward(json[id].AsInt, false);
		}

		public void RegisterActionToken(string achievementId, string actionId, string actionToken, int thresholdIndex)
		{
			if (!Achievements.ContainsKey(achievementId))
			{
				ShellLog.Log(ShellLog.LogSource.Achievements, "Achievement not found with id : " + achievementId);
				return;
			}

			Achievements[achievementId].RegisterActionToken(actionId, actionToken, thresholdIndex);
		}

		public override JSONObject ToJSON()
		{
			var catalogueJSON = new JSONObject();
			foreach (var achievement in Achievements.Values)
				catalogueJSON[achievement.Id] = achievement.ToJSON();

			return catalogueJSON;
		}

		/// <summary>
		/// Writes the per-achievement entries and the id list that Get uses to find them, both with
		/// a -1 lifetime, then overwrites the streaming-assets file with the whole catalogue.
		/// </summary>
		public void Save(bool isAdmin=false)
		{
			var achievementsKeysJSON = new JSONArray();
			foreach (var key in Achievements.Keys)
			{
				achievementsKeysJSON.Add(key);
				Achievements[key].Save(isAdmin);
			}
			
			DataCache.CacheJSONArray(KEYS_CACHE_KEY, achievementsKeysJSON, -1, TIME_UNIT.Milliseconds);

			StreamingAssets.SaveObject(FILE_PATH, ToJSON());
		}
	}
}
