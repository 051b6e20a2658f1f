using System;
using AlreNor.Services.MetaGame;
using AlreNor.Services.MetaGame.DailyRewards;
using AlreNor.Services.MetaGame.DailyRewards.Model;
using AlreNor.Services.MetaGame.Money;
using AlreNor.Services.MetaGame.Shop;
using Xunit;

namespace Tests
{
	public class DailyRewardTests : MetaGameTest
	{
		// The reward list is the shipped Assets/StreamingAssets/daily_rewards.json (a wooden chest, then the "pro" skin).

		static int Owned(string category, string id) => Await(ShopController.GetProduct(category, id)).Quantity;

		// Job 45: the first check-in of the day makes today's reward claimable (in the next session too); claiming it
		// adds the product.
		[Fact]
		public void CheckinThenClaimAddsTheReward()
		{
			Await(DailyRewardController.Get());
			Restart();
			var rewards = Await(DailyRewardController.Get());
			Assert.Equal(DailyRewardProduct.STATE.CLAIMABLE, rewards[0].State);

			Await(DailyRewardController.Claim(rewards[0]));

			Assert.Equal(1, Owned("chests", "wooden_chest"));
			Assert.False(Await(DailyRewardController.NeedToClaim()));
		}

		// A missed day stops the series until it is restored; restoring costs application.json's price (100 coins),
		// IAP is refused, and without the coins nothing changes.
		[Fact]
		public void MissedDayIsRestoredWithCoins()
		{
			var me = Account.GetMyLocalProfile();
			me.SetDailyRewardStrikeStart(DateTime.Now.Date.AddDays(-4));
			me.SetLastCheckIn(DateTime.Now.Date.AddDays(-3));
			me.Save();

			Await(DailyRewardController.Checkin());
			Restart();
			Assert.True(DailyRewardController.ShouldRestore());
			Assert.Contains("IAP", AwaitError(DailyRewardController.Restore(CURRENCY.IAP)).Message);
			Assert.Contains("enough", AwaitError(DailyRewardController.Restore(CURRENCY.COINS)).Message);
			Assert.True(DailyRewardController.ShouldRestore());

			Await(MoneyController.Earn(CURRENCY.COINS, 130));
			Await(DailyRewardController.Restore(CURRENCY.COINS));

			Assert.Equal(30, Account.GetMyLocalProfile().GetWallet(CURRENCY.COINS).Amount);
			Assert.False(DailyRewardController.ShouldRestore());
			Assert.True(Await(DailyRewardController.NeedToClaim()));
			Assert.Equal(DateTime.Now.Date, Account.GetMyLocalProfile().LastCheckin);
		}
	}
}
