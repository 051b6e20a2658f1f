/*
 * Drives the generic skin shop through small test subclasses of skin, cell and shop. NewShop
 * builds a shop with two looks, "default" and "pro", runs Init and waits until a skin is selected.
 * The tests then check three things: the default grant, that a chosen skin survives Restart, and
 * that a skin without a look cannot be selected either directly or through its cell.
 */
using System;
using System.Collections.Generic;
using AlreNor.Services.GameTools.OfflineShop;
using AlreNor.Services.MetaGame.Shop;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
	public class OfflineShopTests : MetaGameTest
	{
		/// <summary>
		/// Concrete look type, so ScriptableObject.CreateInstance can build one per skin id.
		/// </summary>
		public class SkinLook : PlayerSkinScriptable { }

		/// <summary>
		/// Skin with fixed answers: activation only runs the given callback, and the type and page
		/// are always Basic and 0.
		/// </summary>
		public class TestSkin : Skin<TestCell, TestSkin>
		{
			public override void OnActivate(Action a = null) { if (a != null) a(); }
			public override SkinType GetType() { return SkinType.Basic; }
			public override int GetPageIndex() { return 0; }
		}

		/// <summary>
		/// Cell whose UI hooks do nothing, so selection can be driven without any interface.
		/// </summary>
		public class TestCell : PlayerCell<TestCell, TestSkin>
		{
			public override void OnSelectedClicked() { }
			public override void OnSelected(Skin<TestCell, TestSkin> s, string error) { }
			public override void OnLockedClicked(Skin<TestCell, TestSkin> s) { }
			public override void UpdateRewardedLoadingUI(bool loading) { }
		}

		public class SkinShop : ShopManager<TestCell, TestSkin> { }

		static SkinShop NewShop()
		{
			SkinShop shop = null;
			Host.Build(() =>
			{
				shop = new GameObject("SkinShop").AddComponent<SkinShop>();
				shop.DefaultSkinName = "default";
				shop.SkinScriptables = new List<PlayerSkinScriptable>();
				foreach (var id in new[] { "default", "pro" })
				{
					var look = ScriptableObject.CreateInstance<SkinLook>();
					look.name = id;
					shop.SkinScriptables.Add(look);
				}
			});
			// Init runs after the build, and selection completes later, so the helper polls with a
			// limit of 5 until a skin is selected.
			shop.Init();
			Assert.True(Host.RunUntil(() => shop.selected != null, 5));
			return shop;
		}

		// Job 41: the skin shop loads "skins"; with nothing activated the default skin is granted, activated and selected.
		[Fact]
		public void InitGrantsAndSelectsTheDefaultSkin()
		{
			var shop = NewShop();

			Assert.Equal(2, shop.skins.Count);
			Assert.Equal("default", shop.selected.product.ProductId);
			Assert.Equal(1, shop.selected.product.Quantity);
			Assert.True(shop.selected.product.Activated);
		}

		// A selected skin stays the player's choice in the next session.
		[Fact]
		public void TheSelectedSkinIsSelectedAgainAfterARestart()
		{
			var shop = NewShop();
			Await(ShopController.UnlockShopProduct("skins", "pro"));
			Assert.True(Await(shop.SelectSkinWithId("pro")));

			// Restart ends the session, and the shop built afterwards must read back the choice
			// kept from the first one.
			Restart();
			shop = NewShop();

			Assert.Equal("pro", shop.selected.product.ProductId);
			Assert.False(shop.GetSkinWithId("default").product.Activated);
		}

		// Skins with no look can't be selected: selecting one fails, and so does a tap on its cell while nothing is selected.
		[Fact]
		public void ASkinWithoutALookFailsToBeSelected()
		{
			SkinShop shop = null;
			// This shop gets an empty look list, so no skin, "pro" included, has a look.
			Host.Build(() => shop = Inspector.Set(new GameObject("SkinShop").AddComponent<SkinShop>(), "SkinScriptables", new List<PlayerSkinScriptable>()));
			shop.Init();
			Assert.True(Host.RunUntil(() => shop.skins != null, 5));
			Await(ShopController.UnlockShopProduct("skins", "pro"));

			Assert.Equal("Scriptable not ready for pro", AwaitError(shop.SelectSkinWithId("pro")).Message);
			var cell = new GameObject("Cell").AddComponent<TestCell>();
			cell.skin = shop.GetSkinWithId("pro");
			// Tapping the cell while nothing is selected goes through the same selection and logs
			// the same error once.
			cell.Select();
			Assert.True(Host.RunUntil(() => Tk.Logged("Scriptable not ready for pro") == 1, 5));
			Assert.Null(shop.selected);
		}
	}
}
