using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.MetaGame.CrossPromotion;
using AlreNor.Services.MetaGame.HubApps;
using AlreNor.Tools.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityHost;
using Xunit;

namespace Tests
{
	public class CrossPromotionTests : MetaGameTest
	{
		// An app of the cross-promotion server's list, its popup media and icon at cdn.example.
		internal static string AppJson(string slug, int weight) =>
			@"{""name"": """ + slug + @""", ""slug"": """ + slug + @""", ""androidAppId"": ""com.example." + slug + @""", ""iosAppId"": ""1"",
				""weight"": " + weight + @", ""icon_url"": ""https://cdn.example/icons/" + slug + @".png"",
				""organization"": {""name"": ""Example"", ""slug"": ""example""},
				""cross_promotion"": {""links"": {""android"": ""https://store.example/" + slug + @"""}, ""impression_tracking_links"": {},
					""medias"": {""popup"": {""url"": ""https://cdn.example/promo/" + slug + @".png"", ""width"": 900, ""height"": 1500}}}}";

		// The popup list as the server sent it, kept a week on the device.
		static void ServeApps(params string[] apps)
		{
			DataCache.CacheJSONArray("CROSS_PROMOTION_APPS_popup_android", JSON.Parse("[" + string.Join(",", apps) + "]").AsArray, 7, TIME_UNIT.Days);
		}

		// An image downloaded earlier: Media keeps it under the url without scheme, query and extension.
		internal static void CacheImage(string url)
		{
			var id = url.Split("://")[1];
			id = id.Remove(id.LastIndexOf('.'));
			var texture = new Texture2D(2, 2);
			DataCache.CacheOne(id, new CachedImage("", Sprite.Create(texture, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f))), -1);
		}

		internal static int Logged(string text) => Host.Logs.Count(line => line.StartsWith(text));

		// Job 47: the popup shows the promoted app (weighted; weight 0 is never shown); a click is counted and opens
		// the app's link with the tracking query.
		[Fact]
		public void PopupShowsWeightedAppAndClickOpensItsLink()
		{
			ServeApps(AppJson("paused", 0), AppJson("rival", 3));
			CacheImage("https://cdn.example/promo/rival.png");
			CrossPromotionPopUp popup = null;
			GameObject panel = null;
			Host.Build(() =>
			{
				var go = new GameObject("CrossPromo", typeof(RectTransform), typeof(CrossPromotionPopUp));
				panel = new GameObject("Panel");
				popup = Inspector.Set(go.GetComponent<CrossPromotionPopUp>(), "AdsType", CROSSPROMOTION_TYPE.POPUP,
					"Image", go.GetComponent<Image>(), "Button", go.GetComponent<Button>(), "Panel", panel, "CrossButton", new GameObject("Close"));
			});

			Assert.True(Host.RunUntil(() => popup.GetComponent<Image>().enabled, 5));
			Assert.True(panel.activeSelf);
			popup.GetComponent<Button>().Click();
			Host.RunUntil(() => Logged("Analytics.CustomEvent CROSSPROMO_CLICKED {APP_NAME=rival") > 0, 5);

			Assert.StartsWith("https://store.example/rival?", Host.OpenedUrls.Single());
			Assert.Contains("advertising_id=", Host.OpenedUrls.Single());
			Assert.Equal(1, Logged("Analytics.CustomEvent CROSSPROMO_CLICKED {APP_NAME=rival"));
		}

		// Job 47: the manager preloads the server's video promotion: its media is downloaded and a player prepared on it.
		[Fact]
		public void TheServersVideoPromotionIsDownloadedAndPrepared()
		{
			using (StartServer())
			{
				new GameObject("CrossPromo").AddComponent<CrossPromotionManager>().PreloadTypes = new List<CROSSPROMOTION_TYPE> { CROSSPROMOTION_TYPE.VIDEO_SQUARE_404_434 };
				var players = CrossPromotionManager.CrossPromotionVideoPlayer;

				Assert.True(Host.RunUntil(() => { Thread.Sleep(1); return players.ContainsKey("ski-jump_video_square_404_434"); }, 60));
				string video = players["ski-jump_video_square_404_434"].url;
				Assert.StartsWith(SaveFolder, video);
				Assert.True(new FileInfo(video).Length > 0);
			}
		}

		// Job 47: a video promotion asked for before it is ready is fetched, prepared, then shown.
		[Fact]
		public void AVideoPromotionNotReadyYetIsShownOnceReady()
		{
			using (StartServer())
			{
				var manager = new GameObject("CrossPromo").AddComponent<CrossPromotionManager>();
				manager.PreloadTypes = new List<CROSSPROMOTION_TYPE>();

				Assert.Equal("ski-jump", Await(manager.CheckAndDisplayCrossPromo(CROSSPROMOTION_TYPE.VIDEO_SQUARE_404_434)).Slug);
				Assert.True(CrossPromotionManager.CrossPromotionVideoPlayer["ski-jump_video_square_404_434"].isPlaying);
			}
		}

		class OtherScene : ASceneController
		{
			public override void InitScene() { }
		}

		// Job 47: an interstitial whose scene holds no interstitial is not shown, and the game's time runs again.
		[Fact]
		public void AnInterstitialThatCannotShowGivesTheTimeBack()
		{
			new GameObject("CrossPromo").AddComponent<CrossPromotionManager>().PreloadTypes = new List<CROSSPROMOTION_TYPE>();
			Host.RegisterScene(4, "CrossPromoInterstitial", () => new GameObject("Root").AddComponent<OtherScene>());
			Host.Step();
			var rival = new CrossPromotionModel();
			rival.InitWithCheck(JSON.Parse(AppJson("rival", 1)).AsObject);
			CrossPromotionController.promotions = new Dictionary<string, CrossPromotionModel> { { "video_interstitial_320_570", rival } };
			CrossPromotionManager.CrossPromotionVideoPlayer["rival_video_interstitial_320_570"] = new GameObject("Video").AddComponent<VideoPlayer>();

			Assert.False(Await(CrossPromotionController.GetInterstitial()));
			Assert.Equal(1f, Time.timeScale);
		}

		// Job 51: the hub lists the server's other apps, and knows this game among them.
		[Fact]
		public void TheHubListsTheServersOtherApps()
		{
			using (StartServer())
			{
				Assert.Equal("ski-jump", Await(GlobalAppManager.GetOtherApps()).Single().Slug);
				Assert.Equal("snowboard-race", Await(GlobalAppManager.GetThisApp()).Slug);
			}
		}

		// Weight 0 takes an app out of the rotation: with only such apps there is nothing to promote.
		[Fact]
		public void OnlyWeightZeroAppsPromoteNothing()
		{
			ServeApps(AppJson("paused", 0), AppJson("stopped", 0));

			Assert.Contains("No app to promote", AwaitError(CrossPromotionController.GetPromotion(CROSSPROMOTION_TYPE.POPUP)).Message);
		}

		// Job 51: a hub app line shows the app's icon; a click is counted as HUB_APP_CLICKED and opens the app's link.
		[Fact]
		public void HubAppLineClickOpensTheApp()
		{
			var rival = new CrossPromotionModel();
			Assert.True(rival.InitWithCheck(JSON.Parse(AppJson("rival", 3)).AsObject));
			CacheImage("https://cdn.example/icons/rival.png");
			var line = new GameObject("AppLine", typeof(Image), typeof(Button)).AddComponent<AppLineBehaviour>();
			Inspector.Set(line, "Icon", line.GetComponent<Image>(), "button", line.GetComponent<Button>());

			line.Init(rival);
			Host.Step();
			Assert.NotNull(line.GetComponent<Image>().sprite);
			line.GetComponent<Button>().Click();
			Host.RunUntil(() => Logged("Analytics.CustomEvent HUB_APP_CLICKED {APP_NAME=rival") > 0, 5);

			Assert.StartsWith("https://store.example/rival?advertising_id=", Host.OpenedUrls.Single());
			Assert.Equal(1, Logged("Analytics.CustomEvent HUB_APP_CLICKED {APP_NAME=rival"));
		}
	}
}
