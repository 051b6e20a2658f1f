/*
 * Submits scores and reads leaderboards for a named rank. Send posts the score with a timestamp
 * and a key derived from both. It first clears the cached friends, global and mixed lists for that
 * rank, so the next read fetches again. The three getters share SubGetRanks and differ only in
 * route and cache key.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using RSG;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Ranking
{
	public static class Ranks
	{
		public static IPromise<APIResponse> Send(int score, string rankId = "default")
		{
			var request = new JSONObject();
			request.Add("score", score);

			var timestamp = DataCache.GetTimeStamp();
			request.Add("timestamp", timestamp);

			var key = Encryption.Encrypt(score, timestamp);
			request.Add("scoreKey", key);
			request.Add("rank_id", rankId);

            // The caches are cleared before the post, so they are dropped even if the request
            // fails.
            DataCache.RemoveOne(GetCacheKey(rankId, RANKS_TYPE.FRIENDS));
			DataCache.RemoveOne(GetCacheKey(rankId, RANKS_TYPE.GLOBAL));
			DataCache.RemoveOne(GetCacheKey(rankId, RANKS_TYPE.MIXED));

			return RequestHandler.Post("/ranking/send/score", request, true);
		}

		private static string GetCacheKey(string rankId, RANKS_TYPE type) 
		{
			// Example: rankId "default" with GLOBAL gives "RANKS_default_global"; a type not
			// listed leaves "RANKS_default_".
			string result = "RANKS_" + rankId + "_";

			switch(type)
			{
				case RANKS_TYPE.FRIENDS:
					result += "friends";
					break;
				case RANKS_TYPE.GLOBAL:
					result += "global";
					break;
				case RANKS_TYPE.MIXED:
					result += "mixed";
					break;
				default: break;
			}

			return result;
		}

		public static IPromise<RankResponse> GetRanks(string rankId = "default", string startIndex = null)
		{
			return SubGetRanks("/ranking/get", RANKS_TYPE.MIXED, rankId, startIndex);
		}
		public static IPromise<RankResponse> GetGlobalRanks(string rankId = "default", string startIndex = null)
		{
			return SubGetRanks("/ranking/get/global", RANKS_TYPE.GLOBAL, rankId, startIndex);
		}
		public static IPromise<RankResponse> GetFriendsRanks(string rankId = "default", string startIndex = null)
		{
			return SubGetRanks("/ranking/get/friends", RANKS_TYPE.FRIENDS, rankId,startIndex);
		}


		private static IPromise<RankResponse> SubGetRanks(string route, RANKS_TYPE type, string rankId = "default", string startIndex = null)
		{
			var body = new JSONObject();
			body.Add("rank_id", rankId);

			// startIndex is sent only when given. The cache key built below does not include it,
			// so every page of one rank and type shares a key.
			if (startIndex != null)
			{
				body.Add("startIndex", startIndex);
			}

			return DataLoader.GetOne<RankResponse>(route, null, body, GetCacheKey(rankId, type));
		}
	}
}
