/*
 * Drives the shop and money services through ShopController and MoneyController, waiting on each
 * promise, and checks coin balances, product quantities and activation afterwards. One test builds
 * a shop grid from prefabs it wires by hand and clicks a tile's buy button. The others call the
 * controller directly: refused purchases, a single-activation category, coin compensation for
 * owning a skin more than once, persistence across Restart, using stacked chests and inventory
 * clicks.
 */
using System.Collections.Generic;
using System.Linq;
using AlreNor.Services.MetaGame;
using AlreNor.Services.MetaGame.Money;
using AlreNor.Services.MetaGame.Money.Unity;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Template.Inventory;
using AlreNor.Template.Shop;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests
{
	public class ShopTests : MetaGameTest
	{
		/// <summary>
		/// Read anew on every access, from the local profile's coin wallet.
		/// </summary>
		static int Coins => Account.GetMyLocalProfile().GetWallet(CURRENCY.COINS).Amount;

		/// <summary>
		/// Looks one product up by category and id, waiting for the controller's promise.
		/// </summary>
		static ShopProduct Product(string category, string id) => Await(ShopController.GetProduct(category, id));

		// Job 43: the shop grid shows a tile per product; the tile's coin button buys "pro" for 500 coins.
		[Fact]
		public void GridPurchaseButtonBuysWithCoins()
		{
			// The tile prefab gets a Buttons child to hold its purchase buttons. The button prefab
			// carries a price display whose Amount and Name texts and logo image are wired by hand
			// below.
			var tilePrefab = Host.Prefab("Tile", typeof(CustomShopProductComponent));
			var buttonsHolder = new GameObject("Buttons");
			buttonsHolder.transform.SetParent(tilePrefab.transform);
			var buttonPrefab = Host.Prefab("Buy", typeof(Button), typeof(Image), typeof(AmountCurrencyComponent), typeof(CustomPurchaseButtonComponent));
			var display = buttonPrefab.GetComponent<AmountCurrencyComponent>();
			// Coin and premium settings are both registered, so the display has a setting for
			// either currency; the pro tile is expected to show its coin price.
			display.CurrencySettings.Add(new CurrencySetting { Currency = CURRENCY.COINS });
			display.CurrencySettings.Add(new CurrencySetting { Currency = CURRENCY.PREMIUM });
			foreach (var name in new[] { "Amount", "Name" })
				new GameObject(name, typeof(Text)).transform.SetParent(buttonPrefab.transform);
			display.CurrencyAmount = buttonPrefab.transform.Find("Amount").GetComponent<Text>();
			display.CurrencyName = buttonPrefab.transform.Find("Name").GetComponent<Text>();
			display.CurrencyLogo = buttonPrefab.GetComponent<Image>();
			buttonPrefab.GetComponent<CustomPurchaseButtonComponent>().AmountCurrencyComponent = display;
			var tile = tilePrefab.GetComponent<CustomShopProductComponent>();
			tile.PurchaseButtonPrefab = buttonPrefab;
			tile.PurchaseButtonsContainer = buttonsHolder;
			// The ShopManager gets the products container and the default tile prefab; its tiles
			// appear over later frames, hence the wait below.
			Host.Build(() =>
			{
				var shop = new GameObject("Shop").AddComponent<ShopManager>();
				shop.ProductsContainer = new GameObject("Products");
				shop.DefaultShopProductPrefab = tilePrefab;
			});
			// 600 coins covers the 500-coin pro skin and leaves 100 after the purchase.
			Await(MoneyController.Earn(CURRENCY.COINS, 600));

			// Waits up to 5 seconds for all four tiles, then runs one more frame before a tile's
			// price text is read.
			Host.RunUntil(() => Object.FindObjectsOfType<CustomShopProductComponent>().Length == 4, 5);
			Host.Step();
			var proTile = Object.FindObjectsOfType<CustomShopProductComponent>().Single(t => t.Product.ProductId == "pro");
			var buy = proTile.GetComponentInChildren<Button>();
			Assert.Equal("500", proTile.GetComponentInChildren<CustomPurchaseButtonComponent>().AmountCurrencyComponent.CurrencyAmount.text);
			Assert.True(buy.Click());
			// Two frames let the purchase started by the click settle before the balance and
			// quantity are checked.
			Host.Frames(2);

			Assert.Equal(100, Coins);
			Assert.Equal(1, Product("skins", "pro").Quantity);
		}

		[Fact]
		public void BuyRejectsShortFundsAndIap()
		{
			// 100 coins is short of the 500 that pro costs, so the coin purchase is refused; the
			// IAP purchase is refused too, and neither attempt changes balance or quantity.
			Await(MoneyController.Earn(CURRENCY.COINS, 100));
			var pro = Product("skins", "pro");

			Assert.Contains("enough", AwaitError(ShopController.Buy(pro, CURRENCY.COINS)).Message);
			Assert.Contains("IAP", AwaitError(ShopController.Buy(pro, CURRENCY.IAP)).Message);

			Assert.Equal(100, Coins);
			Assert.Equal(0, pro.Quantity);
		}

		// "skins" allow one active product (multiActivations 3): activating one turns the others off; unowned ones are refused.
		[Fact]
		public void ActivateTurnsOthersOffAndRefusesUnowned()
		{
			// The starting inventory makes the default skin owned, so it can be activated while
			// pro is not yet owned.
			Await(ShopController.LoadStartingInventory());
			var standard = Product("skins", "default");
			var pro = Product("skins", "pro");
			Await(ShopController.ActivateProduct(standard));

			// Pro is refused until unlocked. Activating it then leaves standard owned (Quantity 1)
			// but inactive, through the same instance fetched earlier, and the category reports
			// that very pro object as active.
			Assert.Contains("not owned", AwaitError(ShopController.ActivateProduct(pro)).Message);
			Await(ShopController.UnlockShopProduct("skins", "pro"));
			Await(ShopController.ActivateProduct(pro));

			Assert.Equal(1, standard.Quantity);
			Assert.False(standard.Activated);
			Assert.True(pro.Activated);
			Assert.Same(pro, Await(ShopController.GetCategoryActivated("skins")));
		}

		// A skin is owned once: more of it is paid back in coins (50 a piece at level 1), by adding or by setting.
		[Fact]
		public void OverOwnershipIsCompensatedInCoins()
		{
			// The first unlock gives the one copy a skin allows. The second yields 50 coins, and
			// setting the quantity to 3 pays 2 more surplus copies at 50 each: 50 + 100 = 150,
			// with the quantity still 1.
			Await(ShopController.UnlockShopProduct("skins", "pro"));

			var offered = Await(ShopController.UnlockShopProduct("skins", "pro", 1, CURRENCY.COINS));
			Assert.True(offered.HasMoneyCompensation);
			Assert.Equal(50, Coins);

			Await(ShopController.SetShopProductQuantity("skins", "pro", 3, CURRENCY.COINS));
			Assert.Equal(150, Coins);
			Assert.Equal(1, Product("skins", "pro").Quantity);
		}

		[Fact]
		public void OwnedAndActivatedProductsSurviveARestart()
		{
			Await(ShopController.Init());
			var pro = Product("skins", "pro");
			Await(ShopController.UnlockShopProduct("skins", "pro"));
			Await(ShopController.ActivateProduct(pro));

			// After Restart the products are fetched again following a new Init: pro is still
			// owned and active, and the default skin, never given here, has none.
			Restart();
			Await(ShopController.Init());

			pro = Product("skins", "pro");
			Assert.Equal(1, pro.Quantity);
			Assert.True(pro.Activated);
			Assert.Equal(0, Product("skins", "default").Quantity);
		}

		// Chests stack (multiOwnership) and are used up; using more than owned is refused.
		[Fact]
		public void UseConsumesStackedProducts()
		{
			// Two chests stack. Using one leaves 1, and asking to use 2 of that 1 is refused
			// without changing the count.
			var chest = Await(ShopController.AddShopProductQuantity("chests", "wooden_chest", 2));
			Assert.Equal(2, chest.Quantity);

			Await(ShopController.UseProduct(chest));
			Assert.Equal(1, chest.Quantity);
			Assert.Contains("more products than owned", AwaitError(ShopController.UseProduct(chest, 2)).Message);
			Assert.Equal(1, chest.Quantity);
		}

		// A product loaded without assets takes one.
		[Fact]
		public void AProductWithoutAssetsTakesOne()
		{
			// AddAsset returns true for a product loaded with no assets.
			Assert.True(Product("skins", "pro").AddAsset("icon", new ShopProductAsset()));
		}

		// An inventory item of a multi-ownership category, refused while not owned, still answers the next click.
		[Fact]
		public void ARefusedInventoryClickLeavesTheItemClickable()
		{
			// The item is wired through private fields, including the Product property's backing
			// field. The first click, while no chest is owned, is refused; after one chest is
			// added, the second click, given two frames, activates it.
			var chest = Product("chests", "wooden_chest");
			var shelves = Inspector.Set(new GameObject("Shelves").AddComponent<CustomInventoryShelvesComponent>(),
				"ShelvesContainer", new GameObject("Shelf"), "DefaultInventoryShelfPrefab", new GameObject("ShelfPrefab"));
			var item = Inspector.Set(new GameObject("Item").AddComponent<CustomInventoryProductComponent>(),
				"Master", shelves, "SelectedOverlay", new GameObject("Selected").AddComponent<Image>(), "<Product>k__BackingField", chest);

			item.OnClick();
			Await(ShopController.AddShopProductQuantity("chests", "wooden_chest", 1));
			item.OnClick();
			Host.Frames(2);

			Assert.True(chest.Activated);
		}
	}
}
