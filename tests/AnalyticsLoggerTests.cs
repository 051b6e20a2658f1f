using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.EventListener;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 18: the race's analytics (AnalyticsLogger → AnalyticsCenter/GameEvents → provider stand-ins) and the store
	// review asked every fifth win (NativeReviewRequest stand-in).
	public class AnalyticsLoggerTests : GameSceneTest
	{
		const string Review = "NativeReviewRequest: store review dialog requested";

		static void Trigger<T>(string key, T value) => EventListenerCenter.Default.Trigger(key, value);

		static int Sent(string text) => Tk.Logged("Analytics.CustomEvent " + text);

		[Fact]
		public void Job18ARaceIsLoggedFromItsStartToItsWin()
		{
			StartRace();
			Assert.Equal(1, Sent("skin played default {"));
			Assert.Equal(1, Sent("game started {mode=stage, level=0,"));

			Trigger("victory", true);

			Assert.Equal(1, Sent("game ended {mode=stage, score=100, status=COMPLETE, level=0, deathItem=finish_line,"));
			Assert.Equal(1, DataSave.Get("wincount", 0));
			Assert.Equal(0, Tk.Logged(Review));
		}

		// Falls log their cause and don't count as wins; the fifth win asks for a review, the sixth doesn't.
		[Fact]
		public void EveryFifthWinAsksForAReview()
		{
			DataSave.Set("wincount", 3);
			StartRace();
			Trigger("death_cause", "killed by:Hard:Rock");
			Trigger("victory", false);
			Assert.Equal(1, Sent("killed by {value=1, name=Hard, key2=Rock}"));
			Assert.Equal(1, Sent("game ended {mode=stage, score=0, status=FAIL, level=0, deathItem=obstacle,"));

			Trigger("victory", true);
			Assert.Equal(0, Tk.Logged(Review));
			Trigger("victory", true);
			Assert.Equal(1, Tk.Logged(Review));
			Trigger("victory", true);
			Assert.Equal(1, Tk.Logged(Review));
			Assert.Equal(6, DataSave.Get("wincount", 0));
		}

		// Past level 500 only every 50th level's result is sent.
		[Fact]
		public void PastLevel500OnlyEveryFiftiethResultIsSent()
		{
			StartRace();
			DataSave.Set("current_level", 501);
			Trigger("victory", false);
			Assert.Equal(0, Sent("game ended"));

			DataSave.Set("current_level", 550);
			Trigger("victory", false);
			Assert.Equal(1, Sent("game ended"));
		}
	}
}
