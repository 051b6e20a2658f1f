using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.MetaGame;
using AlreNor.Services.MetaGame.Ranking;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class RankingTests : MetaGameTest
	{
		// The "default" leaderboard as the server sent it, kept 3 hours on the device.
		public RankingTests()
		{
			var response = new RankResponse();
			response.Init(JSON.Parse(@"{""status"": 0, ""data"": {}, ""errors"": [],
				""ranks"": [{""id"": ""u1"", ""username"": ""Ana"", ""best_score"": 420, ""rank"": 1},
				            {""id"": ""u2"", ""username"": ""Bo"", ""best_score"": 300, ""rank"": 2}],
				""my_rank"": {""id"": ""u2"", ""username"": ""Bo"", ""best_score"": 300, ""rank"": 2}}").AsObject);
			DataCache.CacheList("RANKS_default_mixed", new List<RankResponse> { response }, 3, TIME_UNIT.Hours);
		}

		// Job 49: the leaderboard comes from the device's copy; a row shows position, name and score, first in gold.
		[Fact]
		public void LeaderboardRowsShowTheRanks()
		{
			var ranks = Await(Ranks.GetRanks());
			Assert.Equal(300, ranks.MyRank.BestScore);
			var fields = new RankLineFields
			{
				Profile = new GameObject("Photo", typeof(RectTransform)).AddComponent<Image>(),
				UserName = new GameObject("Name").AddComponent<Text>(),
				Score = new GameObject("Score").AddComponent<Text>(),
				Position = new GameObject("Position").AddComponent<Text>()
			};
			var colors = Inspector.New("Colors", "Gold", Color.yellow, "Grey", Color.gray);
			var line = Inspector.Set(new GameObject("Line").AddComponent<RankLine>(), "Fields", fields, "colors", colors);

			line.Init(ranks.Ranks[0], 1);

			Assert.Equal("1", fields.Position.text);
			Assert.Equal(Color.yellow, fields.Position.color);
			Assert.Equal("Ana", fields.UserName.text);
			Assert.Equal("420", fields.Score.text);
		}

		// A sent score reaches the server; the kept leaderboards are stale and dropped.
		[Fact]
		public void ASentScoreReachesTheServerAndDropsTheKeptLeaderboards()
		{
			using (var server = StartServer())
			{
				Await(Ranks.Send(500));

				Assert.Equal(500, (int)KeptForPlayer(server, "scores")["default"]);
				Assert.Null(DataCache.GetJSONArray("RANKS_default_mixed"));
			}
		}

		// A facebook friend reaches the server's list of this player's friends.
		[Fact]
		public void AFacebookFriendIsAddedOnTheServer()
		{
			using (var server = StartServer())
			{
				Await(Friendship.AddFacebookFriend("42", false));

				Assert.Equal("42", (string)KeptForPlayer(server, "facebook_ids")[0]);
			}
		}
	}
}
