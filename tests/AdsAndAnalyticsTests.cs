/*
 * Tests the ads and analytics centres by running the host's scene, frames and clock, and reading
 * back promises, log lines and values kept in DataCache. StartAds is the shared ad setup. It
 * places a MoPubProvider whose iPhone ad units are active and returns the promise of
 * AdsCenter.Init, so a test can await it or chain on it. Pacing and counter tests read the
 * counters DataCache keeps, and Restart checks that they outlast a session.
 */
using System.Collections.Generic;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.ExternalServices.Analytics;
using RSG;
using AlreNor.Services.ExternalServices.MadBoxerChecker;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 33: the ads centre over the MoPub provider and the MoPub stand-in (every request fills).
	// Job 34: the analytics centre and its event families, seen in the provider stand-ins' logs.
	public class AdsAndAnalyticsTests : GameTest
	{
		// The scene's MoPubProvider, with the phone's ad units active, and AdsCenter started on it.
		static IPromise StartAds(float minDelay = 0f, float maxDelay = 30f, int games = 3)
		{
			// The inner Inspector.Set's result is the value given to the provider's iPhone member,
			// so the provider is built with an active ad-unit set already in place.
			Host.Build(() => Inspector.Set(new GameObject("Ads").AddComponent<MoPubProvider>(), "iPhone",
				Inspector.Set(new MoPubPlateformIds(), "isActive", true)));
			// The pacing arguments pass straight to AdsCenter.Init; the defaults (0 s, 30 s, 3
			// games) apply wherever a test calls StartAds() bare.
			return AdsCenter.Init(minDelay, maxDelay, games);
		}

		[Fact]
		public void AdsStartPreloadedAndARewardedVideoGivesAToken()
		{
			int rewardedReady = 0;
			// RewardedReady gets a fresh UnityEvent as the component is built; the next line finds
			// the component again to count each invocation.
			Host.Build(() => new GameObject("Collect").AddComponent<RewardedLoaderBehaviour>().RewardedReady = new UnityEvent());
			Object.FindObjectOfType<RewardedLoaderBehaviour>().RewardedReady.AddListener(() => rewardedReady++);
			// Set before StartAds so the start already sees consent as not applicable.
			MoPubAndroid.IsGdprApplicable = false;
			Tk.Await(StartAds());
			Assert.True(AdsCenter.Instance.IsInterstitialReady);
			Tk.Await(AdsCenter.Instance.DisplayBanner());

			var token = Tk.Await(AdsCenter.Instance.DisplayRewarded(AD_LOCATION.SHOP));
			// Two frames let the ads reload after the video; the test then expects one banner
			// hide, a second banner creation, a rewarded ad ready again, and two RewardedReady
			// invocations.
			Host.Frames(2);

			Assert.Equal("DISPLAY_REWARDED", token.action_id);
			Assert.Equal(1, Tk.Logged("MoPub: banner BANNER_ID hidden"));
			Assert.Equal(2, Tk.Logged("MoPub: banner BANNER_ID created"));
			Assert.True(AdsCenter.Instance.IsRewardedReady);
			Assert.Equal(2, rewardedReady);
		}

		[Fact]
		public void EndGameInterstitialsKeepToTheirPacing()
		{
			MoPubAndroid.IsGdprApplicable = false;
			// Worked case: minDelay 5 s, maxDelay 60 s, 3 games. The three back-to-back calls give
			// false, the call after 5 s gives true, and the call after 61 s, past the 60 s
			// maximum, gives true again.
			Tk.Await(StartAds(5f, 60f, 3));
			var shown = new List<bool>();

			for (int game = 0; game < 3; game++)
				shown.Add(Tk.Await(AdsCenter.Instance.DisplayEndGameInterstitial()));
			Host.RunSeconds(5f);
			shown.Add(Tk.Await(AdsCenter.Instance.DisplayEndGameInterstitial()));
			Host.RunSeconds(61f);
			shown.Add(Tk.Await(AdsCenter.Instance.DisplayEndGameInterstitial()));

			Assert.Equal(new[] { false, false, false, true, true }, shown);
			// After a shown interstitial, the games-since counter kept under this key reads 0.
			Assert.Equal(0, DataCache.GetValue("MJNbGamesSinceLastInterstitial").AsInt);
		}

		[Fact]
		public void TheConsentPopupHoldsTheStartUntilThePlayerAnswers()
		{
			var prefab = Host.Prefab("GDPR", typeof(GDPRPopup));
			var accept = Host.Prefab("Accept", typeof(Button));
			accept.transform.SetParent(prefab.transform);
			prefab.GetComponent<GDPRPopup>().AcceptButton = accept.GetComponent<Button>();
			GameObject canvas = null;
			Host.Build(() => canvas = new GameObject("Canvas"));
			AdsCenter.SetCustomGDPR(prefab.GetComponent<GDPRPopup>(), canvas.transform);
			bool started = false;
			// started only turns true once Init resolves; with the popup still open, 3 s of run
			// time must leave it false.
			StartAds().Then(() => started = true);

			Host.RunSeconds(3f);
			Assert.False(started);
			// Button.Click returns true only for an active, enabled, interactable button, so this
			// also proves the popup instance is live in the scene.
			Assert.True(Object.FindObjectOfType<GDPRPopup>().AcceptButton.Click());
			Host.RunSeconds(1f);

			Assert.True(started);
			Assert.Equal(MoPubBase.Consent.Status.Consented, MoPubAndroid.CurrentConsentStatus);
			Assert.Null(Object.FindObjectOfType<GDPRPopup>());
			Assert.Equal(1, Tk.Logged("Analytics.CustomEvent GDPR popup consent"));
		}

		// No ad units are active, so the SDK never starts: the start fails, and each ad gives up and takes its loading screen away.
		[Fact]
		public void AdsThatCannotStartFailAndTakeTheLoadingScreenAway()
		{
			MoPubProvider provider = null;
			GameObject canvas = null;
			Host.Build(() => { provider = new GameObject("Ads").AddComponent<MoPubProvider>(); canvas = new GameObject("Canvas"); });
			AdsCenter.SetLoadingScreen(Host.Prefab("Loading"), canvas.transform);
			bool failed = false;
			AdsCenter.Init().Catch(e => failed = true);
			// failed is expected to turn true within the 10 s limit given to RunUntil.
			Assert.True(Host.RunUntil(() => failed, 10f));
			Assert.IsType<InactivePlatformException>(Tk.AwaitError(provider.LoadRewarded()));
			Assert.IsType<InactivePlatformException>(Tk.AwaitError(provider.DisplayInterstitial()));

			Tk.AwaitError(AdsCenter.Instance.DisplayInterstitial());
			// childCount is read after one Step, so the loading screen may go away a frame after
			// the failure rather than inside it.
			Host.Step();
			Assert.Equal(0, canvas.transform.childCount);
			Tk.AwaitError(AdsCenter.Instance.DisplayRewarded());
			Host.Step();
			Assert.Equal(0, canvas.transform.childCount);
		}

		[Fact]
		public void GameEventsReachEveryProvider()
		{
			GameEvents.StartGame("main", 2, "pro");
			Host.RunSeconds(0.5f);
			GameEvents.EndGame(COMPLETION_STATUS.COMPLETE, 120, "Rock(");
			// Losing focus is what the test expects to produce the session-time event; the stage 2
			// given to StartGame is read back per mode, under "main", from the cached events
			// object.
			Host.Focus(false);
			Host.RunSeconds(0.5f);

			Assert.Equal(1, Tk.Logged("Analytics.CustomEvent game started"));
			Assert.Equal(1, Tk.Logged("Facebook app event: game ended"));
			Assert.Equal(1, Tk.Logged("GameAnalytics design event: game reached"));
			Assert.Equal(1, Tk.Logged("Analytics.CustomEvent session time"));
			Assert.Equal(2, DataCache.GetJSONObject("EVENTS_CACHEKEY")["lastStageCleared"]["main"].AsInt);
		}

		// A transaction as the first call starts the centre; Tenjin takes it, and the events sent to it.
		[Fact]
		public void TransactionsAndEventsReachTenjin()
		{
			AnalyticsCenter.SendTransaction("pro_skin", "EUR", 1, 0.99);
			// Only Tenjin is named in the providers argument; the value 3f is logged as value=3.
			AnalyticsCenter.SendEvent("level up", 3f, AnalyticsCenter.PROVIDERS.TENJIN);
			Host.RunSeconds(0.5f);

			Assert.Equal(1, Tk.Logged("Tenjin transaction: productId=pro_skin currencyCode=EUR quantity=1"));
			Assert.Equal(1, Tk.Logged("Tenjin event: level up value=3"));
		}

		[Fact]
		public void AnEventsValueAndKeyPartsReachEveryProvider()
		{
			// Worked case: "upgrade:speed:3" with 25 gives event upgrade with value=25, name=speed
			// and key2=3 for Unity Analytics and Facebook, while GameAnalytics takes the whole
			// key.
			AnalyticsCenter.SendEvent("upgrade:speed:3", 25f);
			GameEvents.AchievementUnlocked("gold", 7);
			Host.RunSeconds(0.5f);

			Assert.Equal(1, Tk.Logged("Analytics.CustomEvent upgrade {value=25, name=speed, key2=3}"));
			Assert.Equal(1, Tk.Logged("Facebook app event: upgrade valueToSum=25 {name=speed, key2=3}"));
			Assert.Equal(1, Tk.Logged("GameAnalytics design event: upgrade:speed:3 value=25"));
			Assert.Equal(1, Tk.Logged("Facebook app event: achievement unlocked valueToSum=7"));
		}

		[Fact]
		public void PlayCountersSurviveRestarts()
		{
			GameEvents.StartGame("main", 5);
			GameEvents.EndGame(COMPLETION_STATUS.COMPLETE, 10, "none");
			// Two Restarts make the next one the third session, so session count carries value=3;
			// the game started then is expected as a retry and never as an attempt.
			Restart();
			GameEvents.OpenMenu("shop");
			Restart();

			GameEvents.StartGame("main", 3);
			GameEvents.EndGame(COMPLETION_STATUS.FAIL, 10, "Rock");
			Host.RunSeconds(0.5f);

			Assert.Equal(1, Tk.Logged("Analytics.CustomEvent session count {value=3}"));
			Assert.Equal(1, Tk.Logged("Analytics.CustomEvent game retry"));
			Assert.Equal(0, Tk.Logged("Analytics.CustomEvent game attempt"));
		}

		[Fact]
		public void AnInternalUserIsOnANonStoreBuildOrAListedAccount()
		{
			// On a Store install only a listed account counts: G:1234 does not and G:1000000001
			// does. On an ad hoc install the check with no account gives true.
			Host.InstallMode = ApplicationInstallMode.Store;
			Assert.False(MadBoxerChecker.IsMadBoxer("G:1234"));
			Assert.True(MadBoxerChecker.IsMadBoxer("G:1000000001"));

			Host.InstallMode = ApplicationInstallMode.Adhoc;
			Assert.True(MadBoxerChecker.IsMadBoxer());
		}

		[Fact]
		public void EventsWaitUntilEveryProviderIsReady()
		{
			// With Unity Analytics off, no provider logs the event within 1 s; turning it back on
			// releases the event, and GameAnalytics logs it within 0.2 s.
			UnityEngine.Analytics.Analytics.enabled = false;
			AnalyticsCenter.SendEvent("tutorial done");
			Host.RunSeconds(1f);
			Assert.Equal(0, Tk.Logged("tutorial done"));

			UnityEngine.Analytics.Analytics.enabled = true;
			Host.RunSeconds(0.2f);

			Assert.Equal(1, Tk.Logged("GameAnalytics design event: tutorial done"));
		}
	}
}
