/*
 * These tests load race scene 1 with a chosen amount of money and level, drive the rider and the
 * bots with Place and timed runs, and check the end menus. They check menu texts, animator states,
 * saved money, the level index and the active scene after each button. Level 3 is the special
 * race, so a loss there ends on FinishLineMenu in the SpecialLoose state, not on the fall menu.
 */
using AlreNor.Services.CustomUserData;
using LevelDesign;
using UI;
using UI.InGame;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 9: the end of a race: finish or fall menu, leaderboard, earnings, collect, rewarded collect, restart, and on
	// a special race continue / skip / open the loot box.
	public class EndOfRaceTests : GameSceneTest
	{
		/// <summary>
		/// The keys are saved before Load, so the scene reads them when it starts.
		/// </summary>
		static void LoadWith(int money, int level)
		{
			DataSave.Set("money", money);
			DataSave.Set("current_level", level);
			Load(1);
		}

		// A bot crosses the line first, then the player.
		static string FinishSecond()
		{
			StartRace();
			var bot = Bots[0];
			// The bot is 1 unit from the line and the rider 2 units from it 0.2 s later, so the
			// bot finishes first. Its name is returned to compare with Rank1.
			Place(bot, -3f, FinishLine.position.z - 1f);
			Host.RunSeconds(0.2f);
			Place(Rider, 0f, FinishLine.position.z - 2f);
			Host.RunSeconds(0.5f);
			return bot.name;
		}

		static string MenuText(string menu, string path)
		{
			return Named(menu).transform.Find(path).GetComponent<UnityEngine.UI.Text>().text;
		}

		static void Fall()
		{
			StartRace();
			Host.RunSeconds(0.5f);
			// x 101 moves the rider sideways off the course at the same z, which causes the fall.
			Place(Rider, 101f, Rider.transform.position.z);
			Host.RunSeconds(0.5f);
		}

		[Fact]
		public void FinishShowsTheLeaderboardAndCollectPaysTheEarningAndGoesOn()
		{
			LoadWith(1000, 0);
			string winner = FinishSecond();

			Assert.True(Named("FinishLineMenu").activeSelf);
			Assert.Equal(winner, TextOf("Rank1"));
			Assert.Equal("你", TextOf("Rank2"));
			Assert.Equal("2", MenuText("FinishLineMenu", "RankNumber"));
			Assert.Equal("$500", MenuText("FinishLineMenu", "Earning"));

			// (The challenge just completed may have paid its own reward already.)
			int money = DataSave.Get("money", 0);
			ButtonNamed("CollectButton").Click();
			Host.RunSeconds(0.2f);
			Assert.Equal(money + 500, DataSave.Get("money", 0));
			Assert.Equal(1, LevelBuilder.CurrentLevelIndex);
			Assert.Equal(1, ActiveScene);
			Assert.True(Named("StartMenu").activeSelf);
		}

		[Fact]
		public void FallPaysForTheDistanceRiddenAndRestartRetriesTheSameRace()
		{
			LoadWith(1000, 0);
			Fall();

			Assert.True(Named("FallMenu").activeSelf);
			Assert.False(Named("FinishLineMenu").activeSelf);
			// The fall earning is 100 times the race progress, truncated. A progress of 0.37 would
			// give 37.
			int earning = (int)(100f * RaceProgressIndicator.CurrentProgress);
			Assert.True(earning > 0);
			Assert.Equal(MoneyFormatter.Format(earning), MenuText("FallMenu", "Earning"));

			ButtonNamed("RestartButton").Click();
			Host.RunSeconds(0.2f);
			// Restart pays nothing and keeps level 0.
			Assert.Equal(1000, DataSave.Get("money", 0));
			Assert.Equal(0, LevelBuilder.CurrentLevelIndex);
			Assert.True(Named("StartMenu").activeSelf);
		}

		[Fact]
		public void VideoBonusGrowsEachRaceUntilWatchedThenTheMetaSceneFollowsAWin()
		{
			LoadWith(1000, 0);
			Fall();
			Assert.Equal("x2", MenuText("FallMenu", "CollectX2Button/CollectX2Bonus"));
			ButtonNamed("RestartButton").Click();
			Host.RunSeconds(1f);

			FinishSecond();
			// The bonus grew from x2 to x3 because the first video was not watched. 500 × 3 gives
			// the $1,500 shown.
			Assert.Equal("x3", MenuText("FinishLineMenu", "CollectX2Button/CollectX2Bonus"));
			Assert.Equal("$1,500", MenuText("FinishLineMenu", "CollectX2Button/CollectX2Amount"));
			int money = DataSave.Get("money", 0);
			ButtonNamed("CollectX2Button").Click();
			Host.Step();

			Assert.Equal(money + 1500, DataSave.Get("money", 0));
			// Watching the video resets the count to 0. The win then loads scene 2.
			Assert.Equal(0, DataSave.Get("double_reward_display_count", -1));
			Assert.Equal(2, ActiveScene);
		}

		// A video that fails to play pays the earning without its bonus.
		[Fact]
		public void AFailedVideoPaysThePlainEarning()
		{
			LoadWith(1000, 0);
			FinishSecond();
			int money = DataSave.Get("money", 0);
			// The SDK fails the video, and Collect still pays the plain 500.
			ASCSDKInterface.Instance.VideoFails = true;
			ButtonNamed("CollectX2Button").Click();
			Host.Step();

			Assert.Equal(money + 500, DataSave.Get("money", 0));
		}

		[Fact]
		public void SpecialRaceWonInTheLeadOpensTheLootBox()
		{
			LoadWith(1000, 3);
			StartRace();
			// The rider is alone near the line, so it wins in the lead.
			Place(Rider, 0f, FinishLine.position.z - 2f);
			Host.RunSeconds(0.5f);

			Assert.True(Named("FinishLineMenu").GetComponent<UnityEngine.Animator>().GetCurrentAnimatorStateInfo(0).IsName("SpecialWin"));
			ButtonNamed("CollectButton").Click();
			Host.Step();
			// The win opens scene 3, and the level index moves past the special race to 4.
			Assert.Equal(3, ActiveScene);
			Assert.Equal(4, LevelBuilder.CurrentLevelIndex);
		}

		[Fact]
		public void SpecialRaceLostIsSkippedAndFinishedBehindGoesOn()
		{
			LoadWith(1000, 3);
			Fall();
			// A fall on the special race shows the special loss state on the finish menu.
			Assert.True(Named("FinishLineMenu").GetComponent<UnityEngine.Animator>().GetCurrentAnimatorStateInfo(0).IsName("SpecialLoose"));
			ButtonNamed("CollectButton").Click();
			Host.RunSeconds(0.2f);
			// Collect skips the special race: scene 1 stays and the level index moves to 4.
			Assert.Equal(1, ActiveScene);
			Assert.Equal(4, LevelBuilder.CurrentLevelIndex);

			LoadWith(1000, 3);
			// Finishing second counts as a loss, and Collect pays nothing.
			FinishSecond();
			Assert.True(Named("FinishLineMenu").GetComponent<UnityEngine.Animator>().GetCurrentAnimatorStateInfo(0).IsName("SpecialLoose"));
			int money = DataSave.Get("money", 0);
			ButtonNamed("CollectButton").Click();
			Host.RunSeconds(0.2f);
			Assert.Equal(1, ActiveScene);
			Assert.Equal(4, LevelBuilder.CurrentLevelIndex);
			Assert.Equal(money, DataSave.Get("money", 0));
		}

		// A special race lost offers a rewarded replay: after the video the same special race starts again.
		[Fact]
		public void ASpecialRaceLostCanBeReplayedAfterAVideo()
		{
			LoadWith(1000, 3);
			Fall();

			ButtonNamed("ReplayButton").Click();
			Host.RunSeconds(0.2f);

			Assert.Equal(1, ActiveScene);
			// The replay keeps level index 3.
			Assert.Equal(3, LevelBuilder.CurrentLevelIndex);
			Assert.True(LevelBuilder.IsSpecialLevel);
		}
	}
}
