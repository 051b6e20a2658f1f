using System.Collections.Generic;
using System.Linq;
using AlreNor.Services.GameTools.OfflineShop;
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.Shop;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class AchievementTests : MetaGameTest
	{
		// The catalogue is the shipped Assets/StreamingAssets/achievements.json: "races" pays the "pro" skin at 3, a chest at 5.

		static int Owned(string category, string id) => Await(ShopController.GetProduct(category, id)).Quantity;

		// Job 44: values sent together reach the server, which keeps them for this player.
		[Fact]
		public void ValuesSentTogetherAreKeptByTheServer()
		{
			using (var server = StartServer())
			{
				AchievementsController.SetMultipleUserValues(new Dictionary<string, int> { { "races", 3 } });

				Assert.Equal(3, (int)KeptForPlayer(server, "achievement_values")["races"]);
			}
		}

		// Job 44: reaching a threshold grants its prize.
		[Fact]
		public void CrossingAThresholdGrantsThePrize()
		{
			var reward = Await(AchievementsController.IncrementUserValueAndClaim("races", 3));

			Assert.Equal("pro", reward.Products.Single().ProductId);
			Assert.Equal(1, Owned("skins", "pro"));
		}

		// Increments add up across sessions; below a threshold nothing is paid, and each threshold pays once.
		[Fact]
		public void IncrementsAddUpAndEachThresholdPaysOnce()
		{
			Assert.Contains("No waiting reward", AwaitError(AchievementsController.IncrementUserValueAndClaim("races", 2)).Message);
			Assert.Equal(0, Owned("skins", "pro"));

			Restart();
			Assert.Equal("pro", Await(AchievementsController.IncrementUserValueAndClaim("races", 1)).Products.Single().ProductId);
			Assert.Equal("wooden_chest", Await(AchievementsController.IncrementUserValueAndClaim("races", 2)).Products.Single().ProductId);

			Assert.Equal(5, Await(AchievementsController.GetOne("races")).UserValue);
			Assert.Equal(1, Owned("skins", "pro"));
			Assert.Equal(1, Owned("chests", "wooden_chest"));
		}

		// The offline achievement manager claims from scratch: every threshold reached pays, except a prize that cannot
		// be owned twice.
		[Fact]
		public void ManagerClaimsFromScratchSkippingOwnedPrizes()
		{
			Await(ShopController.UnlockShopProduct("skins", "pro"));

			var products = Await(new GameObject("Achievements").AddComponent<AchievementManager>().SendAchievement("races", 6));

			Assert.Equal("wooden_chest", products.Single().ProductId);
			Assert.Equal(1, Owned("skins", "pro"));
		}
	}
}
