using System;
using System.Collections.Generic;
using System.Threading;
using AlreNor.Libs.JSON;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.Unity;
using UnityEngine;
using Application = UnityEngine.Application;
namespace AlreNor.Services.DevTools.Cache {
	public static class DataCache {

		/// <summary>
		/// Details of all the cache data.
		/// </summary>
		private static Dictionary<string, CachedData> _cacheData = new Dictionary<string, CachedData>();

		/// <summary>
		/// List of all values key that needed to be removed at logout
		/// </summary>
		private static JSONArray _keysToRemove;

		/// <summary>
		/// Key for the values that we need to remove
		/// </summary>
		private const string KEY_FOR_KEYS = "key_for_keys";

		public static bool IsInitiliazed = false;

		/// <summary>
		/// Loads the list of keys that need to be removed at logout
		/// </summary>
		private static void Initialize() {
			if (_keysToRemove != null) {
				return;
			}
			_keysToRemove = new JSONArray();

			// Loading the stored keys so that they can be cleared when RemoveAll is called
			var data = GetData(KEY_FOR_KEYS);
			if(!string.IsNullOrEmpty(data)) {
				var jsonList = JSON.Parse(data); 
				if (jsonList != null) {
					_keysToRemove = jsonList.AsArray;
				}
			}

			IsInitiliazed = true;
		}

		static readonly Thread MainThread = Thread.CurrentThread;
		static readonly DateTime JAN1_ST1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/******************************************
         * public methods. Values cache management
         *******************************************/

		/// <summary>
		/// Cache a value into the key specified
		/// </summary>
		/// <param name="keepOnLogout">Keeps on logout.</param>
		/// <param name="time">Time for which the value should remain in cache. Pass -1 to remain in cache forever.</param>
		/// <param name="key">Key of the value which needs to be cached</param>
		/// <param name="value">Value which needs to be cached</param>
		/// <param name="timeUnit">Time Unit</param>
		/// <param name="environment">The Environment</param>
		public static void CacheValue(string key, JSONNode value, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false, WorkspaceSettings.ENVIRONMENT? environment = null) {
			var data = new JSONObject { { "value", value } };
			CacheJSONObject(key, data, time, timeUnit, keepOnLogout, environment);
		}

		/// <summary>
		/// Gets a value
		/// </summary>
		/// <returns>The value.</returns>
		/// <param name="defaultValue">Default value. If value is null, then default value is returned.</param>
		/// <param name="key">Key.</param>
		/// <param name="forceReset">If set ot true, data will be pulled from ready bulk</param>
		/// <param name="environment">The Environment</param>
		public static JSONNode GetValue(string key, JSONNode defaultValue = null, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null) {
			var data = GetJSONObject(key, forceReset, environment);
			return data == null ? defaultValue : data["value"];
		}

		/// <summary>
		/// Caches a dictionary
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="dictionary">Dictionary.</param>
		/// <param name="time">Time in millisecond for which dictionary needs to be cached. Pass -1 for forever</param>
		/// <param name="timeUnit">Time Unit</param>
		/// <param name="keepOnLogout">Keeps on logout.</param>
		/// <param name="environment">The Environment</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static void CacheDictionary<T>(string key, Dictionary<string, T> dictionary, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass {
			CacheJSONObject(key, dictionary.ConvertToJSON(), time, timeUnit, keepOnLogout, environment);
		}

		/// <summary>
		/// Gets a dictionary from the cache.
		/// </summary>
		/// <returns>The dictionary.</returns>
		/// <param name="forceReset">Force server call</param>
		/// <param name="environment">The Environment</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static Dictionary<string, T> GetDictionary<T>(string key, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass, new() {
			var data = GetJSONObject(key, forceReset, environment);
			return data == null ? null : data.ConvertIntoDictionary<T>();
		}

		/// <summary>
		/// Caches a listed dictionary.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="dictionary">Dictionary.</param>
		/// <param name="time">Time in millisecond for which dictionary needs to be cached. Pass -1 for forever</param>
		/// <param name="timeUnit">Time Unit</param>
		/// <param name="keepOnLogout">If set to <c>true</c> keep on logout. Otherwise it will be erased</param>
		/// <param name="environment">The Environment</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static void CacheListedDictionary<T>(string key, Dictionary<string, List<T>> dictionary, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass {
			CacheJSONObject(key, dictionary.ConvertToJSON(), time, timeUnit, keepOnLogout, environment);
		}

		/// <summary>
		/// Gets a listed dictionary from the cache.
		/// </summary>
		/// <returns>The listed dictionary.</returns>
		/// <param name="key">Key.</param>
		/// <param name="forceReset">Force server call</param>
		/// <param name="environment">The Environment</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static Dictionary<string, List<T>> GetListedDictionary<T>(string key, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass, new() {
			var data = GetJSONObject(key, forceReset, environment);
			return data == null ? null : data.ConvertIntoListedDictionary<T>();
		}

		/// <summary>
		/// Caches a JSONBasedClass class instance
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="obj">Object</param>
		/// <param name="time">Time in millisecond for which dictionary needs to be cached. Pass -1 for forever</param>
		/// <param name="timeUnit">Time Unit</param>
		/// <param name="keepOnLogout">If set to <c>true</c> keep on logout. Otherwise it will be erased</param>
		/// <param name="environment">The Environment</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static void CacheOne<T>(string key, T obj, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass, new() {
			var list = new List<T> { obj };
			CacheList(key, list, time, timeUnit, keepOnLogout, environment);
		}

		/// <summary>
		/// Gets the JSONBasedClass instance from the cache.
		/// </summary>
		/// <returns>The instance.</returns>
		/// <param name="key">Key.</param>
		/// <param name="forceReset">Force server call</param>
		/// <param name="environment">The Environment</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static T GetOne<T>(string key, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass, new() {
			CachedData cachedData;
			return GetOne<T>(key, out cachedData, forceReset, environment);
		}

		/// <summary>
		/// Gets the JSONBasedClass instance from the cache.
		/// </summary>
		/// <returns>The instance.</returns>
		/// <param name="cachedData">Cached data object that holds details of the current cache data</param>
		/// <param name="forceReset">Force server call</param>
		/// <param name="key">Key</param>
		/// <param name="environment">The Environment</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static T GetOne<T>(string key, out CachedData cachedData, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass, new() {
			GetList<T>(key, out cachedData, forceReset, environment);
			return cachedData != null && cachedData.IsValid() ? cachedData.Extract<T>(null) : default(T);
		}

		/// <summary>
		/// Caches a list.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="time">Time in millisecond for which list needs to be cached. Pass -1 for forever</param>
		/// <param name="list">List.</param>
		/// <param name="timeUnit">Time Unit</param>
		/// <param name="keepOnLogout">If set to <c>true</c> keep on logout. Otherwise it will be erased</param>
		/// <param name="environment">The Environment</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static void CacheList<T>(string key, List<T> list, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass {
			CheckIfInitialized();

			var jsonList = list.SetIntoJSONArray();
			if(jsonList == null) {
				RemoveOne(key, environment);
				return;
			}
			CacheJSONArray(key, jsonList, time, timeUnit, keepOnLogout, environment);
		}

		/// <summary>
		/// Gets the list of given type upon from cache.
		/// If list is not present in the cache, null is returned 
		/// </summary>
		/// <returns>The list.</returns>
		/// <param name="forceReset">Force server call</param>
		/// <param name="key">Key</param>
		/// <param name="environment">The Environment</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static List<T> GetList<T>(string key, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass, new() {
			CachedData cachedData;
			return GetList<T>(key, out cachedData, forceReset, environment);
		}

		/// <summary>
		/// Gets the list of given type upon from cache.
		/// If list is not present in the cache, null is returned 
		/// </summary>
		/// <returns>The list.</returns>
		/// <param name="cachedData">Cached data object that holds details of the current cache data</param>
		/// <param name="forceReset">Force server call</param>
		/// <param name="key">Key</param>
		/// <param name="environment">The Environment</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static List<T> GetList<T>(string key, out CachedData cachedData, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null) where T : JSONBasedClass, new() {
			GetJSONArray(key, out cachedData, forceReset, environment);
			return cachedData != null && cachedData.IsValid() ? cachedData.ConvertToList<T>() : null;
		}

		/// <summary>
		/// Caches the JSONObject.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="jsonObj">Json object.</param>
		/// <param name="time">Time in millisecond for which data should be cached. Pass -1 for forever</param>
		/// <param name="timeUnit">Time Unit</param>
		/// <param name="keepOnLogout">If set to <c>true</c> keep on logout. Otherwise it will be erased</param>
		/// <param name="environment">The Environment</param>
		public static void CacheJSONObject(string key, JSONObject jsonObj, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false, WorkspaceSettings.ENVIRONMENT? environment = null) {
			var list = new JSONArray { jsonObj };
			CacheJSONArray(key, list, time, timeUnit, keepOnLogout, environment);
		}

		/// <summary>
		/// Gets the JSONObject cache.
		/// </summary>
		/// <returns>The JSON object.</returns>
		/// <param name="key">Key.</param>
		/// <param name="forceReset">Force server call</param>
		/// <param name="environment">The Environment</param>
		public static JSONObject GetJSONObject(string key, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null) {
			CachedData cachedData;
			return GetJSONObject(key, out cachedData, forceReset, environment);
		}

		/// <summary>
		/// Gets the JSONObject cache.
		/// </summary>
		/// <returns>The JSON object.</returns>
		/// <param name="cachedData">Cached data object that holds details of the current cache data</param>
		/// <param name="forceReset">Force server call</param>
		/// <param name="key">Key</param>
		/// <param name="environment">The Environment</param>
		public static JSONObject GetJSONObject(string key, out CachedData cachedData, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null) {
			GetJSONArray(key, out cachedData, forceReset, environment);
			return cachedData == null || !cachedData.IsValid() || cachedData.Data.Count == 0 ? null : cachedData.Data[0].AsObject;
		}

		/// <summary>
		/// Caches the given JSON array for a period of time
		/// </summary>
		/// <param name="key">Key</param>
		/// <param name="array">The JSONArray</param>
		/// <param name="time">How much time should the array stay in cache (-1 is forever)</param>
		/// <param name="timeUnit">Time Unit</param>
		/// <param name="keepOnLogout">Will the data stay after logout</param>
		/// <param name="environment">The Environment</param>
		public static void CacheJSONArray(string key, JSONArray array, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false, WorkspaceSettings.ENVIRONMENT? environment = null) {
			CheckIfInitialized();

			var cachedData = new CachedData(array, time * (long)timeUnit, GetTimeStamp());
			lock (_cacheData) _cacheData[GetCacheKey(key, environment)] = cachedData;
			ExecuteOnMainThread(() => {
				StoreData(key, cachedData.ToString(), environment);
				if (!keepOnLogout && !_keysToRemove.Contains(key)) {
					_keysToRemove.Add(key);
					StoreData(KEY_FOR_KEYS, _keysToRemove.ToString(), environment);
				}
			});
		}

		/// <summary>
		/// Gets the cached JSON array for the given key
		/// </summary>
		/// <returns>The JSON array</returns>
		/// <param name="key">Key of the data</param>
		/// <param name="forceReset">Force server call</param>
		/// <param name="environment">The Environment</param>
		public static JSONArray GetJSONArray(string key, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null) {
			CachedData cachedData;
			return GetJSONArray(key, out cachedData, forceReset, environment);
		}

		/// <summary>
		/// Gets the cached JSON array for the given key
		/// </summary>
		/// <returns>The JSON array</returns>
		/// <param name="cachedData">Cached data object that holds details of the current cache data</param>
		/// <param name="key">Key of the data</param>
		/// <param name="forceReset">Force server call</param>
		/// <param name="environment">The Environment</param>
		public static JSONArray GetJSONArray(string key, out CachedData cachedData, bool forceReset = false, WorkspaceSettings.ENVIRONMENT? environment = null) {
			CheckIfInitialized();

			lock (_cacheData) {
				cachedData = null;
				JSONNode data;
				if (_cacheData.ContainsKey(GetCacheKey(key, environment))) {
					cachedData = _cacheData[GetCacheKey(key, environment)];
					if(cachedData == null) {
						RemoveOne(key, environment);
						return null;
					}
					return cachedData.IsValid(out data) ? JSON.Parse(data.ToString()).AsArray : null;
				}

				if(!HasDataKey(key, environment)) {
					return null;
				}
				var cachedDataString = GetData(key, environment);
				if (string.IsNullOrEmpty(cachedDataString)) {
					return null;
				}
				try {
					var parsedData = JSONNode.Parse(cachedDataString).AsObject;
					cachedData = new CachedData(parsedData);
					_cacheData[GetCacheKey(key, environment)] = cachedData;
					return _cacheData[GetCacheKey(key, environment)].IsValid(out data) ? data.AsArray : null;
				} catch (Exception e) {
					ShellLog.LogError("Error : " + e.Message);
				}
				RemoveOne(key, environment);
				return null;
			}
		}

		/// <summary>
		/// Clears the lists. All cached data will be wiped out from the memory.
		/// </summary>
		public static void ClearLists() {
			CheckIfInitialized();

			lock (_cacheData) _cacheData.Clear();
		}

		/// <summary>
		/// Removes all cached data
		/// </summary>
		public static void RemoveAll(WorkspaceSettings.ENVIRONMENT? environment = null) {
			CheckIfInitialized();

			if (_keysToRemove != null && _keysToRemove.Count != 0) {
				for (var i = _keysToRemove.Count - 1; i >= 0; i--) {
					try {
						RemoveOne(_keysToRemove[i].AsString, environment);
					} catch (Exception e) {
						ShellLog.LogError(e.GetBaseException());
					}
				}
			}
		}

		/// <summary>
		/// Removes a cached value
		/// </summary>
		/// <param name="key">Value to remove</param>
		/// <param name="environment">The Environment</param>
		public static void RemoveOne (string key, WorkspaceSettings.ENVIRONMENT? environment = null) {
			CheckIfInitialized();

			lock (_cacheData) {
				if (!HasDataKey(key, environment)){
					return;
				}

				//Removing from list
				for (var i = _keysToRemove.Count-1; i >= 0; i--) {
					try{
						if (_keysToRemove[i].AsString.Equals(key)) {
							_keysToRemove.Remove(i);
							break;
						}
					}catch (Exception e){
						ShellLog.LogError(e.GetBaseException());
					}
				}

				if (_cacheData.ContainsKey(GetCacheKey(key, environment))) {
					_cacheData.Remove(GetCacheKey(key, environment));
				}
				ExecuteOnMainThread(() => {
					DeleteKey(key, environment);
					StoreData(KEY_FOR_KEYS, _keysToRemove.ToString(), environment);
				});
			}
		}

		/******************************************
         * Utilities
         *******************************************/

		/// <summary>
		/// Returns the epoch time stamp in milliseconds
		/// </summary>
		/// <returns>The epoch time stamp.</returns>
		public static double GetTimeStamp() {
			return Math.Truncate((DateTime.UtcNow - JAN1_ST1970).TotalMilliseconds);
		}

		/// <summary>
		/// Gets the actual value from the player pref
		/// </summary>
		/// <returns>The data.</returns>
		/// <param name="key">Key.</param>
		/// <param name="environment">The Environment</param>
		private static string GetData(string key, WorkspaceSettings.ENVIRONMENT? environment = null) {
			key = GetCacheKey(key, environment);
			return PlayerPrefs.GetString(key, null);
		}

		/// <summary>
		/// Stores the data in the player pref
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="data">Data.</param>
		/// <param name="environment">The Environment</param>
		private static void StoreData(string key, string data, WorkspaceSettings.ENVIRONMENT? environment = null) {
			key = GetCacheKey(key, environment);
			PlayerPrefs.SetString(key, data);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Deletes the key.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="environment">The Environment</param>
		private static void DeleteKey(string key, WorkspaceSettings.ENVIRONMENT? environment = null) {
			key = GetCacheKey(key, environment);
			PlayerPrefs.DeleteKey(key);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Returns true in the key has data in the player pref, false otherwise
		/// </summary>
		/// <returns><c>true</c>, if data key was hased, <c>false</c> otherwise.</returns>
		/// <param name="key">Key.</param>
		/// <param name="environment">The Environment</param>
		public static bool HasDataKey(string key, WorkspaceSettings.ENVIRONMENT? environment = null) {
			key = GetCacheKey(key, environment);
			return PlayerPrefs.HasKey(key);
		}

		private static string GetCacheKey(string key, WorkspaceSettings.ENVIRONMENT? environment = null) {
			environment = environment ?? WorkspaceSettings.GetEnvironment();
			return NeedProdKey(key, environment) ? $"{Application.productName.Replace(" ", "_")}_{key}" : $"{Application.productName.Replace(" ", "_")}_{environment}_{key}";
		}

		private static bool NeedProdKey(string key, WorkspaceSettings.ENVIRONMENT? environment) {
			return environment == WorkspaceSettings.ENVIRONMENT.PRODUCTION || "WORKSPACE_SETTINGS" == key || "SYMBOLS" == key;
		}

		/// <summary>
		/// Checks if cache if initialize, if not, initialize it.
		/// </summary>
		private static void CheckIfInitialized () {
			lock (_cacheData) {
				if (!IsInitiliazed) {
					Initialize();
				}
			}
		}

		/// <summary>
		/// Executes on main thread.
		/// </summary>
		/// <param name="action">Action.</param>
		private static void ExecuteOnMainThread (Action action) {
			if (Equals(MainThread, Thread.CurrentThread)) {
				lock (_cacheData) action();
				return;
			}
			MainThreadExecutor.ExecuteInUpdate(() => { lock (_cacheData) action(); });
		}
	}
}
