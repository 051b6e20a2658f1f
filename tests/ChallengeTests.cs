using System;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.EventListener;
using Challenges;
using UI.InGame;
using UI.Upgrade;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 15: the challenges of the race scene (ChallengeManager with the scene's five, their popups and badge).
	public class ChallengeTests : GameSceneTest
	{
		static void Trigger<T>(string key, T value) => EventListenerCenter.Default.Trigger(key, value);

		// The game starts again with this challenge saved as the current one.
		static void Resume(Challenge challenge)
		{
			DataSave.Set("current_challenge", challenge);
			Load(1);
		}

		[Fact]
		public void Job15AWonRaceCompletesTheFirstChallengePaysItAndBringsANewOne()
		{
			DataSave.Set("money", 0);
			Assert.Equal("Survivor", TextOf("ChallengeTitle"));
			Assert.Equal("Finish 1 races without dying", TextOf("ChallengeDescription"));
			var completed = Record<Challenge>("on_challenge_completed");

			StartRace();
			Host.RunSeconds(1.5f);
			Trigger("victory", true);
			Host.Step();

			Assert.Equal("Survivor", Assert.Single(completed).title);
			Assert.Equal(500f, UpgradeMenu.Money);
			Assert.Equal("Survivor", TextOf("CompletedTitle"));
			Assert.True(Named("ChallengeCompleted").activeSelf);
			Host.RunSeconds(2f);
			ButtonNamed("CollectButton").Click();
			Host.RunSeconds(1f);

			var next = ChallengeManager.CurrentChallenge;
			Assert.NotEqual(ChallengeType.DontDie, next.type);
			Assert.Equal(100, next.reward);
			Assert.Equal(next.title, TextOf("ChallengeTitle"));
			ButtonNamed("ShopTab").Click();
			Host.Step();
			Assert.True(Named("ChallengeBadgeImage").GetComponent<Image>().enabled);
		}

		// "Finish first" counts a race the leader finishes, not one the leader falls in.
		[Fact]
		public void AFallInTheLeadIsNoFirstPlace()
		{
			Resume(new Challenge { title = "Champion", type = ChallengeType.FinishFirst, goal = 2, reward = 100 });
			StartRace();
			Place(Rider, 0f, 60f);
			Host.Frames(2);
			Assert.True(RankIndicator.IsPlayerLeading());

			Trigger("victory", false);
			Assert.Equal(0, ChallengeManager.CurrentChallenge.currentProgress);
			Trigger("victory", true);
			Assert.Equal(1, ChallengeManager.CurrentChallenge.currentProgress);
		}

		// Progress is saved as it goes; a "without dying" challenge starts over at a fall.
		[Fact]
		public void ProgressIsKeptUntilAFallUndoesAWithoutDyingChallenge()
		{
			Resume(new Challenge { title = "Coin hunter", type = ChallengeType.CoinCollect, goal = 8, isWithoutDying = true, reward = 100 });
			Assert.Equal("Collect 8 coins without dying", TextOf("ChallengeDescription"));
			for (int i = 0; i < 3; i++)
				Trigger("coin_collect", true);
			Trigger("flip", 1);
			Assert.Equal(3, DataSave.Get<Challenge>("current_challenge").currentProgress);

			Trigger("victory", false);

			Assert.Equal(0, DataSave.Get<Challenge>("current_challenge").currentProgress);
		}

		// Every type done before: the least done comes next (the oldest among equals), its goal raised by a step a completion,
		// its reward the price of the next Earning upgrade.
		[Fact]
		public void TheNextChallengeIsTheLeastAndLongestAgoDoneAndHarderEachTime()
		{
			var now = DateTime.UtcNow;
			DataSave.Set("challenge_history", new[]
			{
				new { type = ChallengeType.FinishFirst, completionCount = 2, lastCompletion = now.AddDays(-4) },
				new { type = ChallengeType.CoinCollect, completionCount = 1, lastCompletion = now.AddDays(-2) },
				new { type = ChallengeType.DontDie, completionCount = 1, lastCompletion = now.AddDays(-1) },
				new { type = ChallengeType.Flip, completionCount = 3, lastCompletion = now.AddDays(-5) },
				new { type = ChallengeType.Hit, completionCount = 1, lastCompletion = now }
			});
			DataSave.Set("upgrade_Earning_level", 10);
			DataSave.Clear("current_challenge");
			ChallengeManager.CurrentChallenge = null;

			Load(1);

			var challenge = ChallengeManager.CurrentChallenge;
			Assert.Equal("Coin hunter", challenge.title);
			Assert.Equal(12, challenge.goal);
			Assert.Equal(Find<UpgradeMenu>().GetUpgradePrice(UpgradeMenu.Upgrade.Earning), challenge.reward);
			Assert.Equal(10080, challenge.reward);
		}
	}
}
