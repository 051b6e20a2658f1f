using System.Linq;
using AlreNor.Services.MetaGame.Rating;
using UnityHost;
using Xunit;

namespace Tests
{
	public class RatingTests : MetaGameTest
	{
		// Job 50: the player rates: the store page opens and the app never asks again.
		[Fact]
		public void RatingOpensTheStoreAndIsNotAskedAgain()
		{
			var asked = RatingPopUp.ShowRatePopUp("Enjoying the ride?", "Rate us", "game_over");
			NativeRateUS.Current.Answer(MESSAGE_STATE.RATED);

			Assert.Equal(MESSAGE_STATE.RATED, Await(asked));
			Assert.Equal("https://play.google.com/store/apps/details?id=" + Host.Identifier, Host.OpenedUrls.Single());
			Assert.Contains("Already rated", AwaitError(RatingPopUp.ShowRatePopUp("Enjoying the ride?", "Rate us", "game_over")).Message);
		}

		// "Later" asks again next time; a refusal is kept on the device.
		[Fact]
		public void LaterAsksAgainAndARefusalIsKept()
		{
			var asked = RatingPopUp.ShowRatePopUp("Enjoying the ride?", "Rate us", "menu");
			NativeRateUS.Current.Answer(MESSAGE_STATE.LATER);
			Assert.Equal(MESSAGE_STATE.LATER, Await(asked));

			asked = RatingPopUp.ShowRatePopUp("Enjoying the ride?", "Rate us", "menu");
			NativeRateUS.Current.Answer(MESSAGE_STATE.DECLINED);
			Await(asked);
			Assert.Empty(Host.OpenedUrls);
			Restart();

			Assert.Contains("Already rated", AwaitError(RatingPopUp.ShowRatePopUp("Enjoying the ride?", "Rate us", "menu")).Message);
		}
	}
}
