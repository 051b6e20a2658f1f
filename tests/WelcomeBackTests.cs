/*
 * Checks the welcome-back payout of scene 1. Each fact backdates the saved LastCollectedTime,
 * reloads the scene, and then reads the screen's amounts and the money after a collect button is
 * clicked.
 */
using System;
using AlreNor.Services.CustomUserData;
using UI.Upgrade;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 14: the welcome-back screen of the race scene pays for the hours away (one race's top earning, 100 here, an hour).
	public class WelcomeBackTests : GameSceneTest
	{
		/// <summary>
		/// Money is zeroed so that only the payout counts, and the timestamp is set the given
		/// number of hours before now.
		/// </summary>
		static void ComeBackAfter(double hours)
		{
			DataSave.Set("money", 0);
			DataSave.Set("LastCollectedTime", DateTime.Now.AddHours(-hours));
			Load(1);
		}

		[Fact]
		public void Job14AfterThreeHoursAwayThePlayerCollectsThreeHoursOfEarnings()
		{
			Assert.False(Named("WelcomeBack").activeSelf);
			ComeBackAfter(3);
			// Three hours at 100 an hour is 300, and the doubled amount is 600.
			Assert.Equal("$300", TextOf("WelcomeBackAmount"));
			Assert.Equal("$600", TextOf("WelcomeBackX2Amount"));

			ButtonNamed("WelcomeBackCollect").Click();
			Host.Step();

			Assert.Equal(300f, UpgradeMenu.Money);
			Assert.False(Named("WelcomeBack").activeSelf);
			// Collecting resets the timestamp to about now.
			Assert.True((DateTime.Now - DataSave.Get<DateTime>("LastCollectedTime")).TotalMinutes < 1);
		}

		[Fact]
		public void AVideoDoublesTheReward()
		{
			ComeBackAfter(3);

			ButtonNamed("WelcomeBackCollectX2").Click();
			Host.Step();

			Assert.Equal(600f, UpgradeMenu.Money);
			Assert.False(Named("WelcomeBack").activeSelf);
			// The doubled reward produces one video log line and one vibration.
			Assert.Equal(1, Tk.Logged("ASCSDK: video shown"));
			Assert.Equal(1, MediaHost.Vibrations);
		}

		// A video that fails to play pays the plain reward, once.
		[Fact]
		public void AFailedVideoPaysThePlainRewardAndClosesTheScreen()
		{
			ComeBackAfter(3);
			ASCSDKInterface.Instance.VideoFails = true;

			ButtonNamed("WelcomeBackCollectX2").Click();
			Host.Step();

			// The failed video pays 300 rather than 600.
			Assert.Equal(300f, UpgradeMenu.Money);
			Assert.False(Named("WelcomeBack").activeSelf);
		}

		[Fact]
		public void UnderAnHourNothingAndTheHoursStopCountingAtSix()
		{
			ComeBackAfter(0.5);
			// Half an hour is under one hour, so the screen stays hidden.
			Assert.False(Named("WelcomeBack").activeSelf);

			ComeBackAfter(30);
			// Thirty hours are capped at six: 6 × 100 = 600.
			Assert.Equal("$600", TextOf("WelcomeBackAmount"));
		}
	}
}
