/*
 * Exercises the race scene's shop tab: which skin buttons it lists and which can be pressed, where
 * the camera and banner go as the tab opens and closes, and that picking an owned skin respawns
 * the rider with it and keeps it after a reload. It also checks that once a race has begun the tab
 * leaves the camera and skin alone, and reads the banner's count of races to the special one.
 */
using System.Linq;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.MetaGame.Shop;
using Gameplay;
using UI.Shop;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 11: the skin shop of the race scene's menu (ShopMenu, SkinButton, ShopBanner, the EasyUtils tabs).
	public class SkinShopTests : GameSceneTest
	{
		/// <summary>
		/// Looked up anew each time under Content, so it sees buttons made after the tab opens.
		/// </summary>
		static SkinButton[] SkinButtons => Named("Content").GetComponentsInChildren<SkinButton>();

		/// <summary>
		/// Single throws unless exactly one button shows the label.
		/// </summary>
		static SkinButton SkinButton(string label) => SkinButtons.Single(b => b.GetComponentInChildren<Text>().text == label);

		[Fact]
		public void Job11TheShopListsTheSkinsAndRidesAnOwnedOne()
		{
			// Pro is granted before the scene loads; Ninja is never owned, so its button stays
			// disabled.
			ShopController.AddSkin("pro");
			Load(1);

			ButtonNamed("ShopTab").Click();
			Host.Step();
			Assert.Equal(new[] { "Default", "Pro", "Ninja" }, SkinButtons.Select(b => b.GetComponentInChildren<Text>().text));
			Assert.Equal("ShopCameraAnchor", Find<GameCamera>().cameraAnchor.name);
			Assert.True(Named("ShopBannerPanel").activeSelf);
			Assert.False(Named("StartButton").activeSelf);
			Assert.False(SkinButton("Ninja").Button.interactable);

			// Picking Pro replaces the rider with a clone of the pro prefab and leaves a single
			// non-bot snowboarder; the chosen button turns uninteractable and Default becomes
			// pressable.
			Assert.True(SkinButton("Pro").Button.Click());
			Host.Step();
			Assert.Equal("pro", ShopMenu.CurrentSkin);
			Assert.Equal("pro(Clone)", Rider.name);
			Assert.Single(Object.FindObjectsOfType<Gameplay.Player.Snowboarder>(), s => !s.IsBot);
			Assert.False(SkinButton("Pro").Button.interactable);
			Assert.True(SkinButton("Default").Button.interactable);

			ButtonNamed("UpgradeTab").Click();
			Host.Step();
			Assert.Equal("MenuCameraAnchor", Find<GameCamera>().cameraAnchor.name);
			Assert.False(Named("ShopBannerPanel").activeSelf);
			// The choice survives a reload of the scene.
			Load(1);
			Assert.Equal("pro(Clone)", Rider.name);
		}

		// Once the race is on, the shop neither moves the camera nor changes the skin.
		[Fact]
		public void TheShopIsClosedDuringARace()
		{
			ShopController.AddSkin("pro");
			Load(1);
			// The race starts before the tab is clicked, so the tab must neither move the camera
			// nor accept Pro.
			StartRace();

			ButtonNamed("ShopTab").Click();
			Host.Step();

			Assert.NotEqual("ShopCameraAnchor", Find<GameCamera>().cameraAnchor.name);
			Assert.False(SkinButton("Pro").Button.Click());
			Assert.Equal("default", ShopMenu.CurrentSkin);
		}

		[Fact]
		public void TheBannerCountsTheRacesToTheSpecialOneAndHailsItOnItsDay()
		{
			// At the start the banner counts 3 races and shows its icon; with current_level 3 it
			// shows the special race's text and hides the icon.
			Assert.Contains(">3</size></color> <size=24> 场比赛后是", TextOf("ShopBanner"));
			Assert.True(Named("ShopBannerIcon").activeSelf);

			DataSave.Set("current_level", 3);
			Load(1);

			Assert.EndsWith("特殊比赛 !</size></color>", TextOf("ShopBanner"));
			Assert.False(Named("ShopBannerIcon").activeSelf);
		}
	}
}
