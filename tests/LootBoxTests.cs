using System.Linq;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.MetaGame.Shop;
using Gameplay.Player;
using UI.LootBox;
using UI.Shop;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 12: the loot box scene (3): LootBoxContent picks the prize, LootBox opens on a tap and leaves on a later one.
	public class LootBoxTests : GameSceneTest
	{
		[Fact]
		public void Job12TheBoxGivesANewSkinWhichTheRaceThenRidesWithABadge()
		{
			Load(3);
			string skin = ShopMenu.CurrentSkin;
			Assert.Contains(skin, new[] { "pro", "ninja" });
			Assert.Equal(new[] { "default", skin }, ShopController.GetSkins());
			var prize = Named("SkinSpot").GetComponentInChildren<Snowboarder>();
			Assert.Equal(skin + "(Clone)", prize.name);
			Assert.False(prize.enabled);
			Assert.NotNull(prize.GetComponentInChildren<LootBoxPoser>());
			Assert.Equal(1, Tk.Logged("Analytics.CustomEvent Unlock skin " + skin));

			Tap();
			Assert.True(Find<LootBox>().GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Open"));
			Host.RunSeconds(1f);
			Tap();
			Assert.Equal(3, ActiveScene);
			Host.RunSeconds(2.5f);
			Tap();
			Host.Step();

			Assert.Equal(1, ActiveScene);
			Assert.Equal(skin + "(Clone)", Rider.name);
			Host.RunSeconds(1f);
			Assert.True(Named("NewSkinBadgeImage").GetComponent<Image>().enabled);
			StartRace();
			Host.RunSeconds(1.5f);
			Assert.False(ShopMenu.hasUnlockedNewSkin);
		}

		// With every skin owned the box pays five times the dearest upgrade (each costs 100 at level 0), from the first
		// start of the game on.
		[Fact]
		public void WithEverySkinOwnedTheBoxPaysMoney()
		{
			ShopController.AddSkin("pro");
			ShopController.AddSkin("ninja");
			DataSave.Set("money", 1000);

			Load(3);

			Assert.Equal(1500f, UpgradeMenu.Money);
			Assert.Equal("MoneyPile(Clone)", Named("SkinSpot").transform.GetChild(0).name);
			Assert.Equal("default", ShopMenu.CurrentSkin);
		}
	}
}
