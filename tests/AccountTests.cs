using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.MetaGame;
using AlreNor.Services.MetaGame.Money;
using AlreNor.Services.MetaGame.Shop;
using Xunit;

namespace Tests
{
	public class AccountTests : MetaGameTest
	{
		// Job 48: with no session the player plays on the local profile, created on first use, its wallets kept on the device.
		[Fact]
		public void LocalProfileKeepsItsWalletsAcrossSessions()
		{
			var me = Await(Account.GetProfile());
			Assert.Equal("LOCAL", me.Id);
			Assert.False(Session.Instance.IsOpen);
			Await(MoneyController.Earn(CURRENCY.PREMIUM, 7));

			Restart();

			Assert.Equal(7, Account.GetMyLocalProfile().GetWallet(CURRENCY.PREMIUM).Amount);
		}

		// The build is offline: every login is refused, and the SDK goes on with the local profile, session closed.
		[Fact]
		public void LoginsAreRefusedAndTheSdkFallsBackToTheLocalProfile()
		{
			Assert.Equal("OFFLINE SELECTED", AwaitError(Account.Login("rider@example.com", "secret")).Message);
			Assert.Equal("OFFLINE SELECTED", AwaitError(Account.CreateAnonymous()).Message);

			Assert.Same(LoginResponse.InvalidResponse, Await(SDK.Init()));
			Assert.False(Session.Instance.IsOpen);
			Assert.Contains("not logged in", AwaitError(Account.ReloadMyself(true)).Message);
		}

		// The player's own profile, offline, takes an update, kept on the device.
		[Fact]
		public void TheOwnLocalProfileTakesAnUpdate()
		{
			var json = Account.GetMyLocalProfile().ToJSON();
			json["username"] = "Rider";
			json["firstname"] = "Zoe";
			json["slug"] = "zoe-m";
			json["gender"] = "2";
			json["language"] = "fr";

			Assert.Equal("Rider", Await(Account.UpdateUserData(new SelfUser(json))).UserName);

			Restart();

			var kept = Account.GetMyLocalProfile();
			Assert.Equal(new object[] { "Rider", "Zoe", "zoe-m", 2, "fr" }, new object[] { kept.UserName, kept.FirstName, kept.Slug, kept.Gender, kept.Language });

			// An update where only a wallet differs is kept too.
			json = kept.ToJSON();
			json["coins"] = 40;
			Await(Account.UpdateUserData(new SelfUser(json)));
			Restart();
			Assert.Equal(40, Account.GetMyLocalProfile().GetWallet(CURRENCY.COINS).Amount);
		}

		// Another player's profile takes fresher data from a plain User, kept on the device.
		[Fact]
		public void AnotherPlayersProfileTakesFresherData()
		{
			var json = new JSONObject { { "id", "u2" }, { "username", "Old" } };
			var user = new User(json);
			json["username"] = "New";

			Assert.True(user.Update(new User(json)));
			Assert.Equal("New", DataCache.GetOne<User>("UserAccount_u2").UserName);
		}
	}
}
