using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame;
using AlreNor.Services.MetaGame.Chest;
using AlreNor.Services.MetaGame.Money;
using AlreNor.Services.MetaGame.Shop;
using UnityHost;
using Xunit;

namespace Tests
{
	public class ChestTests : MetaGameTest
	{
		static int Premium => Account.GetMyLocalProfile().GetWallet(CURRENCY.PREMIUM).Amount;

		// Closed chests fill application.json's 4 slots; the rest are dropped.
		static UserChestsSlot FiveChestsWon()
		{
			var chest = Await(ChestController.GetChest("wooden_chest"));
			var slot = ChestController.UnlockClosed(chest, 5);
			Host.Frames(10);
			return slot;
		}

		// Job 46: won chests fill the slots; paying premium currency opens one at once and hands out its content.
		[Fact]
		public void WonChestsFillSlotsAndOpenWithPremium()
		{
			var slot = FiveChestsWon();
			Assert.Equal(4, slot.UserChests.Count);
			Await(MoneyController.Earn(CURRENCY.PREMIUM, 3));

			var opened = Await(ChestController.OpenWithCurrency(slot.UserChests[0]));

			Assert.Equal(2, Premium);
			var prize = opened.Single().Content.Single();
			Assert.Equal("skins", prize.CategoryId);
			Assert.Equal(1, Await(prize.GetShopProduct()).Quantity);
			Assert.Equal(3, ChestController.GetMine().UserChests.Count);
		}

		// A chest is claimed for free only once activated and its time is over; acceleration shortens the wait.
		// The activation is kept on the device.
		[Fact]
		public void ClaimWaitsForActivationAndTime()
		{
			var chest = FiveChestsWon().UserChests[0];
			Assert.Contains("not activated", AwaitError(ChestController.ClaimOne(chest)).Message);

			ChestController.ActivateOne(chest);
			Assert.Contains("time not over", AwaitError(ChestController.ClaimOne(chest)).Message);

			Restart();
			chest = ChestController.GetMine().UserChests[0];
			Assert.True(chest.IsActivated);
			Await(ChestController.AccelerateOne(chest));
			Assert.Equal(System.TimeSpan.Zero, chest.GetTimeBeforeUnlockFree());
			Assert.Single(Await(ChestController.ClaimOne(chest)));
			Assert.Equal(3, ChestController.GetMine().UserChests.Count);
		}

		// A chest of the server holding products keeps them on the device.
		[Fact]
		public void AChestKeepsItsProductsOnTheDevice()
		{
			var chest = Await(ChestController.GetChest("wooden_chest")).ToJSON();
			chest.Add("products", new JSONArray { new JSONObject { { "category_id", "skins" }, { "product_id", "pro" }, { "quantity", 1 } } });
			new UserChestsSlot(new JSONObject { { "user_chests", new JSONArray { chest } } }).Save();

			Restart();

			Assert.Equal("pro", ChestController.GetMine().UserChests.Single().Products.Single().ProductId);
		}

		[Fact]
		public void OpeningWithoutPremiumKeepsTheChest()
		{
			var slot = FiveChestsWon();

			Assert.Contains("enough", AwaitError(ChestController.OpenWithCurrency(slot.UserChests[0])).Message);
			Assert.Equal(4, ChestController.GetMine().UserChests.Count);
		}
	}
}
