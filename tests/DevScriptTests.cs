/*
 * Each developer script is built on a GameObject of its own through Screen, which sets its
 * serialized fields by name inside Host.Build. The tests then call the script's public methods and
 * check logs, image colors, active flags and saved keys. The level tests use pattern prefabs whose
 * end point sits 10 units ahead, wire a generator to a chooser, a picker and a ClassicSpawner, and
 * read the spawned patterns back ordered by z. The pattern at a mark of z 5 therefore ends at 15,
 * where the next one starts.
 */
using System.Collections.Generic;
using System.Linq;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.GameTools.LevelGenerator;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 21: the developer test scripts, each on a screen of its own as a developer would set it up.
	public class DevScriptTests : GameTest
	{
		/// <summary>
		/// The fields alternate between a field name and its value, for example "menu", someObject.
		/// The component is captured inside the Build callback and returned once Build has run.
		/// </summary>
		static T Screen<T>(params object[] fields) where T : MonoBehaviour
		{
			T script = null;
			Host.Build(() => script = Inspector.Set(new GameObject(typeof(T).Name).AddComponent<T>(), fields));
			return script;
		}

		static Image NewImage(string name) => new GameObject(name, typeof(Image)).GetComponent<Image>();

		static Text NewText(string name) => new GameObject(name, typeof(Text)).GetComponent<Text>();

		[Fact]
		public void Job21TheAdsScreensStartTheAdsShowReadinessToggleTheBannerAndShowAds()
		{
			// This is set before the provider is built, so ads initialization runs with GDPR
			// treated as not applicable.
			MoPubAndroid.IsGdprApplicable = false;
			Host.Build(() => Inspector.Set(new GameObject("Ads").AddComponent<MoPubProvider>(), "iPhone",
				Inspector.Set(new MoPubPlateformIds(), "isActive", true)));
			Transform canvas = null;
			Host.Build(() => canvas = new GameObject("Canvas").transform);
			var ads = Screen<AdsTest>("RewardedReady", NewImage("Rewarded"), "InterstitialReady", NewImage("Interstitial"),
				"CustomLoadingScreen", Host.Prefab("Loading"), "CustomLoadingScreenParent", canvas);
			var player = Screen<InitVideoPlayer>("menu", new GameObject("Menu"), "crossPromoSquare", new GameObject("Square"));

			// RunUntil waits up to 3 seconds for ads to initialize. The 30 frames that follow give
			// AdsTest time to color both readiness images green and to place the loading prefab
			// under the canvas.
			Assert.True(Host.RunUntil(() => AdsCenter.IsInitialized, 3f));
			Host.Frames(30);
			Assert.Equal((Color.green, Color.green), (ads.RewardedReady.color, ads.InterstitialReady.color));
			Assert.Equal("Loading(Clone)", canvas.GetChild(0).name);

			// The banner log counts are checked after each call: none after the first call, a
			// creation after the second, and a hide after the third.
			ads.DisplayBanner();
			Assert.Equal(0, Tk.Logged("MoPub: banner BANNER_ID created"));
			ads.DisplayBanner();
			Assert.Equal(1, Tk.Logged("MoPub: banner BANNER_ID created"));
			ads.DisplayBanner();
			Assert.Equal(1, Tk.Logged("MoPub: banner BANNER_ID hidden"));
			ads.DisplayRewarded();
			player.GetInterstitial();
			// Three frames let the rewarded and interstitial completion callbacks write their
			// logs.
			Host.Frames(3);
			Assert.Equal(1, Tk.Logged("Rewarded Done : {"));
			Assert.Equal(1, Tk.Logged("Inter Done : True"));

			// GetSquare and HideCrossPromoSquare swap which of the two objects is active.
			player.GetSquare();
			Assert.Equal((false, true), (player.menu.activeSelf, player.crossPromoSquare.activeSelf));
			player.HideCrossPromoSquare();
			Assert.Equal((true, false), (player.menu.activeSelf, player.crossPromoSquare.activeSelf));
		}

		// EventTest listens only to the events its filter lets through.
		[Fact]
		public void TheEventDemoShowsOnlyTheMessageMeantToBeShown()
		{
			ButtonScript buttons = null;
			Host.Build(() =>
			{
				// The object carries a ComponentListenerRef next to the two event scripts, and
				// Host.Step runs their start before the buttons fire.
				var go = new GameObject("Events", typeof(ComponentListenerRef));
				go.AddComponent<EventTest>();
				buttons = go.AddComponent<ButtonScript>();
			});
			Host.Step();

			buttons.TriggerAndShouldShow();
			buttons.TriggerAndShouldNotShow();

			Assert.Equal(1, Tk.Logged("the message should be shown"));
			Assert.Equal(0, Tk.Logged("the message should not be shown"));
		}

		// The save demo logs what it reads (a key saved as null reads as null) and writes its delayed keys later.
		[Fact]
		public void TheSaveDemoReadsBackAndWritesLater()
		{
			// Host.Step runs the demo's start, which writes the reads being counted below.
			Screen<datacacheTest>();
			Host.Step();
			Assert.Equal(3, Tk.Logged("PRE PULL TEST_KEY DATA → MyClass"));
			Assert.Equal(1, Tk.Logged("EXIST FROM CACHE →  but it's not"));
			Assert.Equal(1, Tk.Logged("TEST NULL →True"));
			Assert.Equal(1, Tk.Logged("TEST NULL DATA →"));
			// Each frame lasts 0.5 s, so 31 s is 62 frames. test_push_date_time is 1 after the
			// first 31 s and 2 after 62 s.
			Host.FrameDelta = 0.5f;
			Host.RunSeconds(31f);
			Assert.Equal((10, 1), (DataSave.Get("test_push", 0), DataSave.Get("test_push_date_time", 0)));
			Host.RunSeconds(31f);
			Assert.Equal(2, DataSave.Get("test_push_date_time", 0));
		}

		[Fact]
		public void TheNamesDemoDrawsANameAndListsItAsUsed()
		{
			var demo = Screen<RandomNamesTest>("availableNamesText", NewText("Available"), "usedNamesText", NewText("Used"),
				"currentNameText", NewText("Current"));
			// Twelve frames let the demo fill its list of 20 names, which are separated by a comma
			// and a newline.
			Host.Frames(12);
			Assert.Equal(20, demo.availableNamesText.text.Split(",\n").Length);

			// Drawing a name moves it from the available list (20 down to 19) to the used list.
			demo.getRandomName();
			Host.Frames(10);

			Assert.Equal(demo.currentNameText.text, demo.usedNamesText.text);
			Assert.Equal(19, demo.availableNamesText.text.Split(",\n").Length);
			Assert.DoesNotContain(demo.currentNameText.text, demo.availableNamesText.text.Split(",\n"));
		}

		static PatternDescriptor Pattern(string name)
		{
			// Each pattern gets a child End at local z 10 as its endPoint, so the next pattern is
			// placed 10 units further on.
			var go = Host.Prefab(name, typeof(CustomPatternDescriptor));
			var end = new GameObject("End");
			end.transform.SetParent(go.transform);
			end.transform.localPosition = new Vector3(0f, 0f, 10f);
			return Inspector.Set(go.GetComponent<CustomPatternDescriptor>(), "endPoint", end.transform);
		}

		static LevelGeneratorBehaviour Generator(PatternChooser chooser, PatternPicker picker)
		{
			LevelGeneratorBehaviour generator = null;
			Host.Build(() => generator = Inspector.Set(new GameObject("Level").AddComponent<LevelGeneratorBehaviour>(),
				"PatternPicker", picker, "PatternChooser", chooser, "PatternSpawner", ScriptableObject.CreateInstance<ClassicSpawner>()));
			return generator;
		}

		static string[] Spawned() => Object.FindObjectsOfType<CustomPatternDescriptor>()
			.OrderBy(p => p.transform.position.z).Select(p => p.name + "@" + p.transform.position.z).ToArray();

		// The debug controller chains its chooser's patterns from its start mark; despawning clears them and starts over.
		[Fact]
		public void TheLevelControllersChainPatternsFromTheirMarkAndClearThem()
		{
			// The chooser is in debug mode 1 with the list a, b. From the mark at z 5, a lands at
			// 5 and b at its end point, 15.
			var chooser = Inspector.Set(ScriptableObject.CreateInstance<DebugChooser>(), "DebugMode", 1,
				"DebugLevel", new List<PatternDescriptor> { Pattern("a"), Pattern("b") });
			var generator = Generator(chooser, ScriptableObject.CreateInstance<DeckPicker>());
			Transform mark = null;
			Host.Build(() => (mark = new GameObject("Begin").transform).position = new Vector3(0f, 0f, 5f));
			var debug = Screen<DebugLevelController>("generator", generator, "beginTransform", mark);
			Host.Step();

			debug.GenerateLevel();
			debug.GenerateLevel();
			Assert.Equal(new[] { "a(Clone)@5", "b(Clone)@15" }, Spawned());
			// The Step lets the destroys take effect before the check. The next GenerateLevel
			// starts over with a at the mark.
			debug.DespawnAll();
			Host.Step();
			Assert.Empty(Spawned());
			debug.GenerateLevel();
			Assert.Equal(new[] { "a(Clone)@5" }, Spawned());
		}

		// The infinite controller raises the score by 10 a pattern: 0 gets the scripted start, 10 the easy deck, 20 the hard one.
		[Fact]
		public void TheInfiniteControllerAsksForHarderPatternsAsTheScoreGrows()
		{
			// Each config has a single deck with weight 1, so the deck for a score range is always
			// the same.
			object Config(int until, string deck) => Inspector.New("ProceduralInfiniteConfig", "UntilScore", until, "Probabilities",
				Inspector.List("ProceduralInfiniteWeight", Inspector.New("ProceduralInfiniteWeight", "DeckName", deck, "Weight", 1f)));
			var chooser = Inspector.Set(ScriptableObject.CreateInstance<InfiniteChooser>(),
				"ScriptedPatterns", new List<PatternDescriptor> { Pattern("start") },
				"ProceduralConfigs", Inspector.List("ProceduralInfiniteConfig", Config(10, "easy"), Config(1000, "hard")));
			var picker = Inspector.Set(ScriptableObject.CreateInstance<DeckPicker>(), "Decks", Inspector.List("DeckDescritption",
				Inspector.New("DeckDescritption", "Name", "easy", "Patterns", new List<PatternDescriptor> { Pattern("easy") }),
				Inspector.New("DeckDescritption", "Name", "hard", "Patterns", new List<PatternDescriptor> { Pattern("hard") })));
			Transform mark = null;
			Host.Build(() => mark = new GameObject("Begin").transform);
			var infinite = Screen<InfiniteLevelController>("generator", Generator(chooser, picker), "beginTransform", mark);
			Host.Step();

			// With the mark at 0 and 10-unit patterns, the three calls place patterns at z 0, 10
			// and 20.
			for (int i = 0; i < 3; i++)
				infinite.GenerateLevel();

			Assert.Equal(new[] { "start(Clone)@0", "easy(Clone)@10", "hard(Clone)@20" }, Spawned());
		}
	}
}
