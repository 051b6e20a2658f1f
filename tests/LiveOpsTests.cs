/*
 * Puts an APPLICATION record with a chosen liveOps object into the cache, then reads values and
 * A/B configs through the game's LiveOps and ABTesting, awaited with Tk. RANDOM_CONFIGS gives one
 * weight for each config, so [0,1] always picks the second config: group 1, reported as B. A drawn
 * group is saved under ABTestGroup and reused after Restart, while a GROUP set by the server takes
 * the place of the weights.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using UnityHost;
using Xunit;
using Application = AlreNor.Services.GamingCloud.Application;

namespace Tests
{
	// Job 29: LiveOps values of the application record and A/B testing groups.
	public class LiveOpsTests : GameTest
	{
		// The application record as the server sent it last (ApplicationController keeps it under this key).
		static void Ship(string liveOps)
		{
			DataCache.CacheOne("APPLICATION", new Application(JSON.Parse("{\"slug\":\"snowboard-race\",\"liveOps\":" + liveOps + "}").AsObject));
		}

		/// <summary>
		/// This is the start of a ui test with two configs; callers append the weights array and
		/// the closing braces.
		/// </summary>
		const string UiTest = "\"ui\":{\"CONFIGS\":[{\"color\":\"red\"},{\"color\":\"blue\"}],\"RANDOM_CONFIGS\":";

		[Fact]
		public void LiveOpsValuesComeFromTheApplicationOrTheirDefaults()
		{
			Ship("{\"lives\":5,\"boost\":1.5,\"event\":\"winter\",\"ads\":false}");

			Assert.Equal(5, Tk.Await(LiveOps.GetInt("lives", 3)));
			// coins is absent from liveOps, so its default of 3 comes back.
			Assert.Equal(3, Tk.Await(LiveOps.GetInt("coins", 3)));
			Assert.Equal(1.5f, Tk.Await(LiveOps.GetFloat("boost", 1f)));
			Assert.Equal("winter", Tk.Await(LiveOps.GetString("event", "none")));
			Assert.False(Tk.Await(LiveOps.GetBool("ads", true)));
		}

		[Fact]
		public void AnABGroupIsDrawnByWeightSavedAndReported()
		{
			Ship("{" + UiTest + "[0,1]}}");

			Assert.Equal("blue", (string)Tk.Await(ABTesting.GetMyConfig("ui"))["color"]);
			Assert.Equal(1, DataCache.GetJSONObject("ABTestGroup")["ui"].AsInt);
			Host.RunSeconds(0.5f);
			Assert.Equal(1, Tk.Logged("Analytics.CustomEvent ABTEST_ui_B"));
		}

		[Fact]
		public void AGroupIsKeptAcrossRestartsUnlessTheServerSetsOne()
		{
			Ship("{" + UiTest + "[0,1]}}");
			Tk.Await(ABTesting.GetMyConfig("ui"));
			Restart();
			Ship("{" + UiTest + "[1,0]},\"shop\":{\"GROUP\":0,\"CONFIGS\":[{\"price\":1},{\"price\":2}],\"RANDOM_CONFIGS\":[0,1]}}");

			Assert.Equal("blue", (string)Tk.Await(ABTesting.GetMyConfig("ui"))["color"]);
			Assert.Equal(1, Tk.Await(ABTesting.GetMyConfig("shop"))["price"].AsInt);
			// A test name that is absent from liveOps rejects the promise with this message.
			Assert.Equal("No data for ab sale", Tk.AwaitError(ABTesting.GetMyConfig("sale")).Message);
		}
	}
}
