using System.IO;
using System.Linq;
using Advertising;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.Ads;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 16: the end menu's photo sharing (PhotoSharing → NatShare stand-in).
	// Job 17: the race scene's ads (AdvertisingBehaviour → AdsCenter → MoPubProvider → MoPub stand-in), no-ads and restore.
	public class SharingAndAdsTests : GameSceneTest
	{
		static void FinishRace()
		{
			StartRace();
			EventListenerCenter.Default.Trigger("victory", true);
			Host.RunSeconds(1f);
		}

		[Fact]
		public void Job16TheEndMenuSharesTheRacePhotoWithAMessage()
		{
			FinishRace();

			Assert.True(ButtonNamed("ShareButton").Click());

			var png = File.ReadAllBytes(Directory.GetFiles(SaveFolder, "share-*.png").Single());
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
			Assert.Equal(64, png[19]);
			string shared = Host.Logs.Single(l => l.StartsWith("NatShare: shared"));
			Assert.Contains(new[] { "Wiped out !", "Sick !", "Rad !", "What a Yard Sale !" },
				m => shared.EndsWith("\"" + m + " #StickmanSnowRide\""));
			Assert.Equal(1, Tk.Logged("Analytics.CustomEvent Photo sharing clicked"));
			Assert.Equal(1, Tk.Logged("Analytics.CustomEvent Photo shared "));
		}

		[Fact]
		public void Job17AdsStartWithABannerWhichAPlainCollectHidesAndNoBuyButtons()
		{
			Assert.True(AdsCenter.IsInitialized);
			Assert.Equal(1, Tk.Logged("MoPub: banner BANNER_ID created"));
			Assert.Empty(Object.FindObjectsOfType<NoBannerButton>());
			Assert.Empty(Object.FindObjectsOfType<RestorePurchaseButton>());

			FinishRace();
			Assert.Equal(0, Tk.Logged("MoPub: banner BANNER_ID hidden"));
			ButtonNamed("CollectButton").Click();

			Assert.Equal(1, Tk.Logged("MoPub: banner BANNER_ID hidden"));
		}

		// Job 17: the start menu's privacy button opens the ads centre's consent settings again, once the consent
		// asked at the start is answered.
		[Fact]
		public void ThePrivacyButtonOpensTheConsentSettings()
		{
			ButtonNamed("Accept").Click();
			Host.RunSeconds(0.5f);

			ButtonNamed("PrivacyButton").Click();
			Host.RunSeconds(0.5f);

			Assert.Equal(1, Tk.Logged("Analytics.CustomEvent GDPR popup show {custom=True, location=settings"));
			Assert.True(ButtonNamed("Accept").isActiveAndEnabled);
		}
	}
}
