/*
 * Runs the game's scene 1 and checks the level it builds: pattern order by start z, coin groups
 * and coins, the same layout after a reload, the level advancing at the finish, and the special
 * fourth race. current_level is written into DataSave before Load, so the scene builds that level.
 */
using System.Linq;
using AlreNor.Services.CustomUserData;
using Entities.LevelDesign;
using LevelDesign;
using LevelDesign.SpecialModes;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 5: levels built from patterns with coins, the level index and a special level every 4th.
	public class LevelTests : GameSceneTest
	{
		/// <summary>
		/// Patterns are sorted by start z so that their indexes follow track order, since
		/// FindObjectsOfType gives no fixed order.
		/// </summary>
		static Pattern[] Patterns => Object.FindObjectsOfType<Pattern>().OrderBy(p => p.GetStartPoint().z).ToArray();

		/// <summary>
		/// Coin positions are sorted by z and then x, so two loads of the same level compare equal
		/// element by element.
		/// </summary>
		static Vector3[] Coins => Object.FindObjectsOfType<Coin>().Select(c => c.transform.position).OrderBy(p => p.z).ThenBy(p => p.x).ToArray();

		[Fact]
		public void LevelChainsItsPatternsToAFinishWithOneCoinGroupPerTagTheSameEachTime()
		{
			var patterns = Patterns;
			Assert.Equal(new[] { Difficulty.Easy, Difficulty.Medium, Difficulty.Easy, Difficulty.Finish }, patterns.Select(p => p.Difficulty));
			for (int i = 1; i < patterns.Length; i++)
			{
				// Placing a pattern already in place leaves it there.
				patterns[i].SetStartPoint(patterns[i - 1].GetEndPoint());
				Assert.True(Vector3.Distance(patterns[i - 1].GetEndPoint(), patterns[i].GetStartPoint()) < 0.01f);
			}
			// The first level has three coin groups holding twelve coins in all.
			Assert.Equal(3, Object.FindObjectsOfType<CoinGroup>().Length);
			var coins = Coins;
			Assert.Equal(12, coins.Length);

			Load(1);
			Assert.Equal(coins, Coins);

			// Past the start levels a level is drawn from the random ones.
			DataSave.Set("current_level", 4);
			Load(1);
			var drawn = Patterns.Select(p => p.Difficulty).ToArray();
			// Level 4 may come up as either of two layouts, so both are accepted.
			Assert.True(drawn.SequenceEqual(new[] { Difficulty.Easy, Difficulty.Hard, Difficulty.Medium, Difficulty.Easy, Difficulty.Finish })
			            || drawn.SequenceEqual(new[] { Difficulty.Medium, Difficulty.Hard, Difficulty.Hard, Difficulty.Finish }));
		}

		[Fact]
		public void CrossingTheFinishAdvancesTheLevelAndTheFourthRaceIsSpecial()
		{
			DataSave.Set("current_level", 2);
			Load(1);
			Assert.Null(Find<MoonGravityMode>());
			Assert.True(Named("RegularRace").activeSelf);

			StartRace();
			// The rider is placed three units short of the finish on z; half a second of riding
			// crosses it, which moves the index from 2 to 3.
			Place(Rider, 0f, FinishLine.position.z - 3f);
			Host.RunSeconds(0.5f);
			Assert.Equal(3, LevelBuilder.CurrentLevelIndex);

			Load(1);
			// The race after that is the fourth one, which loads as the special Moon level with
			// its own gravity mode and banner.
			Assert.True(LevelBuilder.IsSpecialLevel);
			Assert.Equal(Mode.Moon, LevelBuilder.CurrentSpecialLevel);
			Assert.NotNull(Find<MoonGravityMode>());
			Assert.True(Named("SpecialRace").activeSelf);
			Assert.False(Named("RegularRace").activeSelf);
		}

		// Rewinding the first level keeps it first.
		[Fact]
		public void RewindingTheFirstLevelKeepsItFirst()
		{
			LevelBuilder.RewindLevel();
			Load(1);
			Assert.Equal(0, LevelBuilder.CurrentLevelIndex);
			Assert.NotEmpty(Patterns);
		}

		[Fact]
		public void ThePlayerPicksCoinsUpAndBotsPassThroughThem()
		{
			var pickups = Record<bool>("coin_collect");
			StartRace();
			var coins = Object.FindObjectsOfType<Coin>().OrderBy(c => c.transform.position.z).ToArray();
			// A bot placed on the first coin must leave it in place and fire no coin_collect
			// event.
			Place(Bots[0], coins[0].transform.position.x, coins[0].transform.position.z);
			Host.Frames(3);
			Assert.True(coins[0] != null);
			Assert.Empty(pickups);

			Place(Rider, coins[1].transform.position.x, coins[1].transform.position.z);
			Host.Frames(3);
			Assert.True(coins[1] == null);
			Assert.Equal(new[] { true }, pickups);
			Host.RunSeconds(0.4f);
			// The won amount shows after the pickup; 0.4 seconds of running is allowed for it.
			Assert.Equal("+90000", TextOf("CoinWonAmount"));
		}
	}
}
