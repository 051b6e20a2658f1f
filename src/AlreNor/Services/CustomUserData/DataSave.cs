/*
 * Keeps per-key user data as JSON text in a lazily created singleton, mirrors each value into
 * DataCache under "user_data_<key>", and syncs the whole set with a server. Set serializes a
 * value, writes it to RAM and cache, records the key in a persisted key list and may start a Push,
 * which posts every value held in RAM. Pull sends the persisted key list and writes each returned
 * value back into RAM and cache. Get reads RAM first and falls back to DataCache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using AlreNor.Tools.Extensions;
using Newtonsoft.Json;
using RSG;

namespace AlreNor.Services.CustomUserData {
	public class DataSave {

		/// <summary>
		/// These static flags and limits hold false and zero until the singleton is first built
		/// through _Instance, whose constructor sets the defaults.
		/// </summary>
		public static bool TimePushEnabled { get; private set; }
		public static bool SetPushEnabled { get; private set; }
		public static int MAX_TIME_PUSH { get; protected set; }
		public static int MAX_SET_PUSH { get; protected set; }
		/// <summary>
		/// Count of Set calls since the last automatic Push, compared with MAX_SET_PUSH.
		/// </summary>
		private static int _currentNbSet = 0;
		/// <summary>
		/// Set at type initialization, so with the time trigger on, a Set 30 or more seconds after
		/// first use starts a push even if none came before.
		/// </summary>
		private static DateTime _lastPushDateTime = DateTime.Now;

        static DataSave _instance;
		static DataSave _Instance { get { return _instance ?? (_instance = new DataSave()); } }

		const string CACHE_KEY = "data_save_key";
		const string CACHE_USER_KEY = "user_data";
		const string PULL_URL = "/custom_user_data/get";
		const string PUSH_URL = "/custom_user_data/send";
		const int DEFAULT_MAX_TIME_PUSH = 30;
		const int DEFAULT_MAX_SET_PUSH = 10;
		
		private readonly List<string> _cachedKey = new List<string>();
		private readonly Dictionary<string, string> _cachedData = new Dictionary<string, string>();

		DataSave() {
			TimePushEnabled = true;
			SetPushEnabled = true;
			MAX_SET_PUSH = DEFAULT_MAX_SET_PUSH;
			MAX_TIME_PUSH= DEFAULT_MAX_TIME_PUSH;
			// Reloads the persisted key list, so keys from an earlier session are known even
			// though their values reach RAM only when Get asks for them.
			var keys = DataCache.GetJSONArray(CACHE_KEY);
			if (keys != null)
				_cachedKey.AddRange(keys.Children.Select(key => key.AsString));
		}

		public static T Set<T>(string key, T data) {
			// Values are held as JSON text; serializing null gives "null", which ExistInRam treats
			// as absent.
			_Instance._cachedData[key] = JsonConvert.SerializeObject(data);
			DataCache.CacheValue(_Instance.DataCacheKey(key), _Instance._cachedData[key]);
			if (!_Instance._cachedKey.Contains(key)) {
				_Instance._cachedKey.Add(key);
				var listKey = new JSONArray();
				foreach (var keyName in _Instance._cachedKey) {
					listKey.Add(keyName);
				}
				// The whole key list is rewritten whenever a new key appears; keepOnLogout keeps
				// it through DataCache.RemoveAll.
				DataCache.CacheJSONArray(CACHE_KEY, listKey, keepOnLogout: true);
			}

			_currentNbSet++;
			// The single | evaluates both conditions. With defaults, the tenth Set since the last
			// push, or any Set 30 or more seconds after it, starts a push; the promise is not
			// awaited, so the counters reset as soon as the request starts.
			if ((SetPushEnabled && _currentNbSet >= MAX_SET_PUSH) |
			    (TimePushEnabled && DateTime.Now.Subtract(_lastPushDateTime).TotalSeconds >= MAX_TIME_PUSH)) {
				Push();
				_currentNbSet = 0;
				_lastPushDateTime = DateTime.Now;
			}
			
			return data;
		}

		public static IPromise<APIResponse> Push() {
			// Sends every value currently in RAM, not only changed ones, under "custom_user_data".
			var data = new JSONObject {
				{ "custom_user_data", _Instance._cachedData.ConvertToJSON() }
			};
			return DataLoader.GetOne<APIResponse>(PUSH_URL, null, data);
		}

		public static T Get<T>(string key) {
			// A key known only to DataCache is first copied into RAM so the deserialization below
			// can read it from _cachedData.
			if (!ExistInRam(key) && ExistInCache(key)) {
				RetrieveFromCache(key);
			}
			if (ExistInRam(key) || ExistInCache(key)) {
				return JsonConvert.DeserializeObject<T>(_Instance._cachedData[key]);
			}
            throw new UndefinedKeyException(key);
		}

		public static T Get<T>(string key, T defaultValue) {
			// Returns defaultValue only when neither RAM nor DataCache has the key; otherwise
			// defers to Get.
			if (!ExistInRam(key) && !ExistInCache(key)) {
				return defaultValue;
			}
			return Get<T>(key);
		}
		
		public static IPromise<APIResponse> Pull() {
			var data = new JSONObject();
			var listKey = DataCache.GetJSONArray(CACHE_KEY);
			// Sends the key list as persisted in DataCache, not the in-memory _cachedKey.
			data.Add("containers_id", listKey);
			return RequestHandler.Post(PULL_URL, data).Then(response => {
					var jsonResponse = response.Data;
					if (jsonResponse.Has("custom_user_data")) {
						foreach (var key in (jsonResponse["custom_user_data"] as JSONObject).Keys) {
							if (!_Instance._cachedKey.Contains(key)) {
								_Instance._cachedKey.Add(key);
								var listKeys = new JSONArray();
								foreach (var jsonKey in _Instance._cachedKey) {
									listKeys.Add(jsonKey);
								}
								// Unlike Set, this rewrite passes no keepOnLogout, so the key list
								// is stored with DataCache's default.
								DataCache.CacheJSONArray(CACHE_KEY, listKeys);
							}
							// Stores each returned value's JSON text, overwriting any local value
							// for that key.
							_Instance._cachedData[key] = jsonResponse["custom_user_data"][key].ToString();
							DataCache.CacheValue(_Instance.DataCacheKey(key), _Instance._cachedData[key]);
						} 
					}
					return response;
			    });
		}

		public static void Clear(string key) {
			_Instance._cachedData.Remove(key);
			DataCache.RemoveOne(_Instance.DataCacheKey(key));
			// Push sends the remaining RAM values after the removal.
			Push();
		}
		
		public static void ClearCache() {
			// RAM is emptied first, then each known key is removed from DataCache and a push
			// starts per key; _cachedKey itself keeps its entries.
			_Instance._cachedData.Clear();
			foreach (var key in _Instance._cachedKey) {
				Clear(key);
			}
		}
		
		static string RetrieveFromCache(string key) {
			_Instance._cachedData[key] = (string)DataCache.GetValue(_Instance.DataCacheKey(key));
			return _Instance._cachedData[key];
		}

		static bool ExistInCache(string key) {
			return DataCache.HasDataKey(_Instance.DataCacheKey(key));
		}

		static bool ExistInRam(string key) {
			// A missing entry, a null entry and the text "null" all count as absent.
			return _Instance._cachedData.ContainsKey(key) && _Instance._cachedData[key] != null &&
			       _Instance._cachedData[key] != "null" ;
		}
		
		string DataCacheKey(string key) {
			// Key "level" gives "user_data_level"; DataCache then adds its own product and
			// environment prefix.
			return CACHE_USER_KEY+"_"+key;
		}

		public static bool Exist(string key) {
			return ExistInRam(key) || ExistInCache(key);
		}
		
		public static void SetMaxTimePush(int timePush) {
			// int.MaxValue disables the time trigger instead of becoming a limit, and the stored
			// limit stays as it was.
			if (timePush == int.MaxValue) {
				DisableTimePush();
				return;
			}
			TimePushEnabled = true;
			MAX_TIME_PUSH = timePush;
		}
		
		public static void SetMaxSetPush(int setPush) {
			// As with the time trigger, int.MaxValue disables the count trigger and leaves
			// MAX_SET_PUSH unchanged.
			if (setPush == int.MaxValue) {
				DisableSetPush();
				return;
			}
			SetPushEnabled = true;
			MAX_SET_PUSH = setPush;
		}
		
		public static void DisableTimePush() {
			TimePushEnabled = false;
		}
		
		public static void DisableSetPush() {
			SetPushEnabled = false;
		}
	}
}
