/*
 * Checks the upgrade menu of scene 1 through saved data, button clicks and displayed text. Each
 * fact seeds DataSave before loading, so the menu reads that money on start; it then clicks
 * buttons and checks both the saved keys and the labels the menu redraws.
 */
using AlreNor.Services.CustomUserData;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 10: upgrades bought with money or, when unaffordable, for a video; their displays, badge and tutorial hint.
	public class UpgradeTests : GameSceneTest
	{
		[Fact]
		public void BuyingAnUpgradeSpendsItsPriceRaisesItsLevelAndTakesEffectAtTheStart()
		{
			DataSave.Set("money", 1000);
			Load(1);
			// Record collects the value sent with each upgrade_bought event.
			var bought = Record<int>("upgrade_bought");

			Assert.True(ButtonNamed("SpeedUpgrade").Click());

			// The first speed level costs 100 of the 1000.
			Assert.Equal(900, DataSave.Get("money", 0));
			Assert.Equal(1, DataSave.Get("upgrade_Speed_level", 0));
			Assert.Equal(new[] { 1 }, bought);
			Assert.Equal("$900", TextOf("Money"));
			// The label shows the saved level plus one, so a saved 1 reads LVL 2.
			Assert.Equal("LVL 2", TextOf("SpeedLevel"));
			Assert.Equal("25.3 km/h", TextOf("SpeedValue"));
			// The price label shows the next level's price without the currency sign.
			Assert.Equal(UI.MoneyFormatter.FormatWithoutCurrencySign(Find<UpgradeMenu>().GetUpgradePrice(UpgradeMenu.Upgrade.Speed)), TextOf("SpeedPrice"));
			Assert.NotEqual(TextOf("BoostPrice"), TextOf("SpeedPrice"));

			StartRace();
			// The bought level takes effect when the race starts, compared to 3 decimal places.
			Assert.Equal(25.3f, Rider.ForwardMaximumSpeed, 3);
		}

		[Fact]
		public void UnaffordableUpgradeBecomesAFreeUpgradeForAVideo()
		{
			DataSave.Set("money", 50);
			Host.LoadScene(1);
			Host.Step();
			var button = Named("SpeedUpgrade").GetComponent<Button>();
			// With only 50 money the button starts disabled.
			Assert.False(button.interactable);

			// After 1.1 seconds it turns on in video mode, with animator layer 1 at full weight.
			Host.RunSeconds(1.1f);
			Assert.True(button.interactable);
			Assert.Equal(1f, button.GetComponent<Animator>().GetLayerWeight(1));
			Assert.True(button.Click());
			Assert.Equal(1, DataSave.Get("upgrade_Speed_level", 0));
			// The level rises while the money stays at 50.
			Assert.Equal(50, DataSave.Get("money", 0));
		}

		[Fact]
		public void BadgeAndTutorialPointAtAnAffordableUpgrade()
		{
			// A new player starts without money: the tutorial waits for the first affordable upgrade.
			Assert.Equal(0f, UpgradeMenu.Money);
			Assert.False(Find<UI.TutorialTrigger>().enabled);
			DataSave.Set("money", 100);
			Load(1);
			// Loading with enough money marks the tutorial as played.
			Assert.True(DataSave.Get("IsTutorialPlayed", false));
			Assert.True(Find<UI.TutorialTrigger>().enabled);
			var badge = Named("UpgradeBadgeImage").GetComponent<Image>();
			Assert.False(badge.enabled);

			ButtonNamed("ShopTab").Click();
			Host.Step();
			Assert.True(badge.enabled);
			ButtonNamed("BoostUpgrade").Click();
			// Buying from the shop plays the menu's hide state.
			Assert.True(Named("UpgradeMenu").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("hide"));
			DataSave.Set("money", 0);
			Host.Step();
			Assert.False(badge.enabled);

			DataSave.Set("money", 1000);
			Load(1);
			// The tutorial has already been played, so it stays off even with money.
			Assert.False(Find<UI.TutorialTrigger>().enabled);
		}
	}
}
