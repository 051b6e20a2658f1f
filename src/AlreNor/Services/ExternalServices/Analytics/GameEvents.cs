/*
 * Tracks the flow of play and sends each step to AnalyticsCenter with the same provider mask.
 * StartGame stores the mode, level and start time in static fields that the next EndGame reads, so
 * the two calls must come in that order. EndGame compares the level with the highest level cleared
 * in that mode to choose between an attempt and a retry, then saves the counters through
 * DataCache. Public methods first call Init, which builds the counters once, restores them from
 * the cache, counts the session and starts focus timing.
 */
using System.Collections.Generic;
using UnityEngine;
using AlreNor.Tools.Extensions;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Libs.JSON;
using AlreNor.Tools;

namespace AlreNor.Services.ExternalServices.Analytics
{
	public static class GameEvents
	{
		/// <summary>
		/// Session number sent by SessionCountEvent; it stays at 1 on a first launch with no cache,
		/// otherwise Init replaces it with the cached count plus one.
		/// </summary>
		private static int sessionCount = 1;
		/// <summary>
		/// Unscaled time when the app last gained focus, written by SessionBehaviour; before any
		/// focus event, SessionTimeEvent measures from this initial value.
		/// </summary>
		internal static float lastFocusTime = 1f;
		/// <summary>
		/// Save writes all counters and the session count under this key as one JSON object, and
		/// Init reads them back from it.
		/// </summary>
		private static string EVENTS_CACHEKEY = "EVENTS_CACHEKEY";

		private static string PLAY_SKIN = "play skin";
		private static string GAME_STARTED = "game started";
		private static string GAME_ENDED = "game ended";
		private static string GAME_ATTEMPT = "game attempt";
		private static string GAME_REACHED = "game reached";
		private static string GAME_RETRY = "game retry";
		private static string GAME_SCORE = "game score";
		private static string GAME_TIME = "game time";
		private static string GAME_TIME_NOADS = "game time no ads";

		/// <summary>
		/// Set by StartGame and read by EndGame, so EndGame always reports against the most recent
		/// StartGame.
		/// </summary>
		private static float timeGameStarted;
		private static int lastLevelStarted;
		private static string lastModeNameStarted;

		private static string lastOpenedMenuName;
		private static float lastOpenedMenuTime;

		/// <summary>
		/// Highest completed level per mode; a mode with no entry counts as -1, so any level of 0
		/// or above is new ground.
		/// </summary>
		private static Dictionary<string, int> lastStageCleared;
		/// <summary>
		/// Attempts per mode at levels above the cleared one; reset to 0 when such a level is
		/// completed.
		/// </summary>
		private static Dictionary<string, int> numberOfAttempt;
		/// <summary>
		/// Keyed by the mode and level joined as text, so mode "main" at level 3 gives "main3".
		/// </summary>
		private static Dictionary<string, int> numberOfRetry;

		/// <summary>
		/// The level defaults to -1 when the caller has none; the skin event is sent with value 1
		/// only when a skin name is given.
		/// </summary>
		public static void StartGame(string modeName, int level = -1, string skinName = null)
		{
			Init();
			timeGameStarted = Time.unscaledTime;
			lastLevelStarted = level;
			lastModeNameStarted = modeName;

			if (skinName != null)
			{
				AnalyticsCenter.SendEvent(PLAY_SKIN, 1, new Dictionary<string, object>() {
						 { "name", skinName },
					 }, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
			}

			AnalyticsCenter.SendEvent(GAME_STARTED, new Dictionary<string, object>() {
						 { "mode", modeName },
						 { "level", level },
					 }, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE
			);
		}

		/// <summary>
		/// Example: in a mode whose cleared level is 4, finishing level 5 as COMPLETE raises the
		/// attempts, sends reached, sets cleared to 5 and resets attempts; replaying level 3
		/// afterwards takes the retry branch.
		/// </summary>
		public static void EndGame(COMPLETION_STATUS status, float score, string deathItem, int completion = 1)
		{
			Init();
			// Unscaled time keeps running while the time scale is zero, so paused time counts
			// toward the duration.
			float gameTime = Time.unscaledTime - timeGameStarted;
			// Only leading and trailing '(' characters are removed; deathItem must not be null,
			// because Trim is called on it.
			deathItem = deathItem.Trim(new char[] { '(' });

			AnalyticsCenter.SendEvent(GAME_ENDED, new Dictionary<string, object>()
			{
						{ "mode", lastModeNameStarted },
						{ "score", score },
						{ "status", status.ToString() },
						{ "level", lastLevelStarted },
						{ "deathItem", deathItem },
						{ "completion", completion },
			}, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);

			AnalyticsCenter.SendEvent(GAME_SCORE, new Dictionary<string, object>() {
				{ "mode", lastModeNameStarted },
				{ "level", lastLevelStarted },
				{ "score", score },
			}, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);

			if (!lastStageCleared.ContainsKey(lastModeNameStarted))
			{
				lastStageCleared[lastModeNameStarted] = -1;
			}
			// Levels above the highest cleared one count as attempts; levels at or below it count
			// as retries.
			if (lastStageCleared[lastModeNameStarted] < lastLevelStarted)
			{
				if (!numberOfAttempt.ContainsKey(lastModeNameStarted))
				{
					numberOfAttempt.Add(lastModeNameStarted, 0);
				}
				numberOfAttempt[lastModeNameStarted] += 1;

				// The event value is the running attempt count for the mode, so the third try in a
				// row at uncleared levels sends 3.
				AnalyticsCenter.SendEvent(GAME_ATTEMPT, numberOfAttempt[lastModeNameStarted], new Dictionary<string, object>()
				{
						{ "mode", lastModeNameStarted },
						{ "level", lastLevelStarted },
				}, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);

				// Only COMPLETE advances the cleared level; any other status leaves the attempt
				// count growing.
				if (status == COMPLETION_STATUS.COMPLETE)
				{
					AnalyticsCenter.SendEvent(GAME_REACHED, new Dictionary<string, object>() {
							 { "mode", lastModeNameStarted },
							 { "level", lastLevelStarted },
					 }, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);

					lastStageCleared[lastModeNameStarted] = lastLevelStarted;
					numberOfAttempt[lastModeNameStarted] = 0;
				}
			}
			else
			{
				// The first retry stores 1, so the count equals the number of retries made.
				if (!numberOfRetry.ContainsKey(lastModeNameStarted + lastLevelStarted))
				{
					numberOfRetry.Add(lastModeNameStarted + lastLevelStarted, 1);
				}
				else
				{
					numberOfRetry[lastModeNameStarted + lastLevelStarted] += 1;
				}
				AnalyticsCenter.SendEvent(GAME_RETRY, new Dictionary<string, object>()
				{
						{ "mode", lastModeNameStarted },
						{ "level", lastLevelStarted },
				}, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
			}
			Save();

			AnalyticsCenter.SendEvent(GAME_TIME, gameTime, new Dictionary<string, object>()
			{
						{ "mode", lastModeNameStarted },
						{ "level", lastLevelStarted },
			}, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);

		}


		/// <summary>
		/// The total and the stage count go out as two events; only the stage event carries the
		/// level.
		/// </summary>
		public static void StarsCollected(int totalCount, int stageCount, int level = -1)
		{
			Init();
			AnalyticsCenter.SendEvent("stars", totalCount, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
			AnalyticsCenter.SendEvent("stage stars", stageCount, new Dictionary<string, object>()
			{
				{ "level", level },
			}, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
		}

		public static void AchievementUnlocked(string achievement, int value)
		{
			Init();
			AnalyticsCenter.SendEvent("achievement unlocked", value, new Dictionary<string, object>()
			{
						{ "name", achievement },
						{ "value", value },
			}, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
		}

		/// <summary>
		/// If a menu is already tracked, its close event with the elapsed time is sent first. The
		/// name is never cleared, so each OpenMenu closes the menu before it.
		/// </summary>
		public static void OpenMenu(string menu)
		{
			Init();
			if (!string.IsNullOrEmpty(lastOpenedMenuName))
				CloseMenu(lastOpenedMenuName);
			lastOpenedMenuName = menu;
			lastOpenedMenuTime = Time.unscaledTime;

			AnalyticsCenter.SendEvent("open menu", new Dictionary<string, object>()
			{
						{ "name", menu },
			}, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
		}

		/// <summary>
		/// Sends the time since lastOpenedMenuTime as the value; OpenMenu calls it before
		/// overwriting that time.
		/// </summary>
		static void CloseMenu(string menu)
		{
			Init();

			float currentTime = Time.unscaledTime;

			float timeElapsed = currentTime - lastOpenedMenuTime;
			AnalyticsCenter.SendEvent("close menu", timeElapsed, new Dictionary<string, object>()
			{
						{ "name", menu },
			}, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
		}

		static void Reachability()
		{
			AnalyticsCenter.SendEvent("reachability", new Dictionary<string, object>()
			{
						{ "status", Application.internetReachability.ToString() },
			}, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
		}


		static void SessionCountEvent()
		{
			AnalyticsCenter.SendEvent("session count", sessionCount, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
		}


		/// <summary>
		/// SessionBehaviour calls this when focus is lost; it sends the unscaled seconds since
		/// focus was last gained.
		/// </summary>
		internal static void SessionTimeEvent()
		{
			float currentTime = Time.unscaledTime;

			float timeElapsed = currentTime - lastFocusTime;
			AnalyticsCenter.SendEvent("session time", timeElapsed, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
		}


		/// <summary>
		/// numberOfRetry being non-null marks the setup as done, so all three dictionaries must be
		/// created together. The SessionBehaviour lives on a new GameObject that survives scene
		/// loads.
		/// </summary>
		private static void Init()
		{
			if (numberOfRetry != null)
				return;
			numberOfRetry = new Dictionary<string, int>();
			numberOfAttempt = new Dictionary<string, int>();
			lastStageCleared = new Dictionary<string, int>();

			Reachability();

			Object.DontDestroyOnLoad(new GameObject().AddComponent<SessionBehaviour>());
			JSONObject jsonEventsCache = DataCache.GetJSONObject(EVENTS_CACHEKEY);

			// With no cache, the session count of 1 is sent and nothing is saved until the first
			// EndGame.
			if (jsonEventsCache == null)
			{
				SessionCountEvent();
				return;
			}

			if (jsonEventsCache.Has("sessionCount"))
			{
				sessionCount = jsonEventsCache["sessionCount"].AsInt;

				// Example: a cached count of 4 becomes 5, is sent, and is written back once the
				// counters below are loaded.
				sessionCount++;

				SessionCountEvent();
			}


			if (jsonEventsCache.Has("numberOfRetries"))
			{
				JSONObject jsonNumberOfRetries = jsonEventsCache["numberOfRetries"].AsObject;
				foreach (string key in jsonNumberOfRetries.Keys)
				{
					// Each value becomes an int through the JSON node's implicit conversion.
					numberOfRetry[key] = jsonNumberOfRetries[key];
				}
			}

			if (jsonEventsCache.Has("lastStageCleared"))
			{
				JSONObject jsonLastStageCleared = jsonEventsCache["lastStageCleared"].AsObject;
				foreach (string key in jsonLastStageCleared.Keys)
				{
					lastStageCleared[key] = jsonLastStageCleared[key];
				}
			}

			if (jsonEventsCache.Has("numberOfAttempt"))
			{
				JSONObject jsonnumberOfAttempt = jsonEventsCache["numberOfAttempt"].AsObject;
				foreach (string key in jsonnumberOfAttempt.Keys)
				{
					numberOfAttempt[key] = jsonnumberOfAttempt[key];
				}
			}
			Save();

		}

		/// <summary>
		/// Rebuilds the whole entry on every call from the three dictionaries and the session
		/// count, replacing what was stored under EVENTS_CACHEKEY.
		/// </summary>
		static void Save()
		{
			JSONObject jsonRoot = new JSONObject();

			jsonRoot.Add("numberOfRetries", numberOfRetry.ConvertToJSON());
			jsonRoot.Add("lastStageCleared", lastStageCleared.ConvertToJSON());
			jsonRoot.Add("numberOfAttempt", numberOfAttempt.ConvertToJSON());
			jsonRoot.Add("sessionCount", sessionCount);

			DataCache.CacheJSONObject(EVENTS_CACHEKEY, jsonRoot, -1);
		}

	}

}
