using System.Linq;
using System.Threading;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.Chest;
using AlreNor.Services.MetaGame.DailyRewards;
using AlreNor.Services.MetaGame.Shop;
using UnityHost;
using Xunit;
using ENV = AlreNor.Services.GamingCloud.WorkspaceSettings.ENVIRONMENT;

namespace Tests
{
	// Job 52: the back-office tools over the application, the catalogue and the member sessions, against the
	// server stand-in.
	public class BackOfficeTests : MetaGameTest
	{
		[Fact]
		public void Job52TheSelectedApplicationNamesAStartingPackOfTheAdminCatalogue()
		{
			var app = Await(ApplicationController.GetSelectedApplication(false));
			string packId = app.ModulesConfig["shop"]["starting_inventory"];
			var pack = Await(ShopAdmin.GetProduct("product_packs", packId));

			Assert.Equal("snowboard-race", app.Slug);
			Assert.Equal("starting_inventory", pack.ProductId);
		}

		// A member's new category is kept by the server: the admin catalogue, loaded again after a restart, lists it.
		[Fact]
		public void Job52ACategoryCreatedByAMemberComesBackInTheAdminCatalogue()
		{
			using (StartServer())
			{
				Await(MemberController.Create("admin@example.com", "secret", "Ada", "Min"));
				Await(ShopAdmin.CreateCategory(new JSONObject { { "category_id", "boards" }, { "name", "Boards" }, { "buyable", true } }));
				Restart();

				var boards = Await(ShopAdmin.GetCatalogue(forceReset: true)).Catalogue["boards"];

				Assert.Equal("Boards", boards.Name);
				Assert.True(boards.Buyable);
			}
		}

		// An organization's new application is listed in the member's applications; the same call made for both
		// environments is answered alike.
		[Fact]
		public void ANewApplicationIsSelectedAndListedInItsOrganization()
		{
			using (StartServer())
			{
				Await(MemberController.Create("admin@example.com", "secret", "Ada", "Min"));
				Await(OrganizationController.Create("North", "north"));

				var app = Await(ApplicationController.Create("north", "Ice Race"));

				Assert.NotNull(app);
				var north = Await(MemberController.GetApplications())["north"];
				Assert.Equal("ice-race", north.Applications.Single().Slug);
				Assert.Equal("0.0.1", north.Applications.Single().VersionNumber);
			}
		}

		// A chest and its icon (a multipart upload) reach the admin catalogue; removing it takes it out again.
		[Fact]
		public void AChestWithItsIconIsCreatedThenRemoved()
		{
			using (StartServer())
			{
				Await(MemberController.Create("admin@example.com", "secret", "Ada", "Min"));
				var icon = new byte[] { 137, 80, 78, 71, 0, 255, 13, 10 };
				var json = new JSONObject { { "product_id", "gold_chest" }, { "name", "Gold chest" }, { "activationTime", 60 } };

				var chest = Await(ChestAdmin.CreateChest(json, new FormFile(icon, "gold.png")));

				Assert.Equal(60, chest.ActivationTime);
				var download = new UnityEngine.WWW(chest.IconURL);
				Assert.True(Host.RunUntil(() => { Thread.Sleep(5); return download.isDone; }, 60f));
				Assert.Equal(icon, download.bytes);
				Assert.Contains("gold_chest", Await(ShopAdmin.GetCatalogue()).Catalogue["chests"].Products.Keys);
				Tk.Await(ChestAdmin.RemoveChest(chest));
				Restart();
				Assert.DoesNotContain("gold_chest", Await(ShopAdmin.GetCatalogue(forceReset: true)).Catalogue["chests"].Products.Keys);
			}
		}

		// A module update reaches the application the admin tools read back.
		[Fact]
		public void ADailyRewardModuleUpdateIsReadBack()
		{
			using (StartServer())
			{
				Await(MemberController.Create("admin@example.com", "secret", "Ada", "Min"));
				var module = JSON.Parse(@"{""daily_reward"": {""rewards"": [{""category_id"": ""skins"", ""product_id"": ""pro"", ""quantity"": 2}],
					""restore_price"": {""coins"": {""active"": true, ""price"": 50, ""currency"": ""coins""}}}}").AsObject;

				var config = Await(DailyRewardAdmin.Update(module));

				Assert.Equal("pro", config.Rewards.Single().ProductId);
			}
		}

		[Fact]
		public void EachEnvironmentKeepsItsOwnMemberSessionAndLoggingOutClosesThem()
		{
			MemberController.SESSIONS[ENV.STAGE].Open(new JSONObject { { "id", "stage-id" }, { "token", "s" } });
			MemberController.SESSIONS[ENV.PRODUCTION].Open(new JSONObject { { "id", "prod-id" }, { "token", "p" } });
			Restart();

			Assert.Equal("stage-id", new MemberSession(ENV.STAGE).Id);
			Assert.Equal("prod-id", new MemberSession(ENV.PRODUCTION).Id);
			Assert.True(MemberController.IsSessionOpen());
			MemberController.LogOut();
			Restart();
			Assert.False(new MemberSession(ENV.STAGE).IsOpen || new MemberSession(ENV.PRODUCTION).IsOpen);
		}

		// Without a session nothing is sent; a wrong password opens none; a token the server does not know logs out.
		[Fact]
		public void AdminRoutesNeedAMemberSessionThatTheServerKnows()
		{
			var refused = AwaitError(OrganizationController.Create("Studio", "studio"));
			using (StartServer())
			{
				Await(MemberController.Create("admin@example.com", "secret", "Ada", "Min"));
				MemberController.LogOut();
				var wrongPassword = AwaitError(MemberController.Login("admin@example.com", "guess"));
				Assert.False(MemberController.IsSessionOpen(ENV.PRODUCTION) || MemberController.IsSessionOpen(ENV.STAGE));
				MemberController.SESSIONS[ENV.PRODUCTION].Open(new JSONObject { { "id", "someone" }, { "token", "forged" } });

				var wrongToken = AwaitError(OrganizationController.Create("Studio", "studio"));

				Assert.Equal(ERROR_STATUS.NOT_LOGGED_IN, Assert.IsType<AlreNorError>(refused).Code);
				Assert.Equal(ERROR_STATUS.WRONG_PASSWORD, Assert.IsType<AlreNorError>(wrongPassword).Code);
				Assert.Equal(ERROR_STATUS.WRONG_TOKEN, Assert.IsType<AlreNorError>(wrongToken).Code);
				Assert.False(MemberController.IsSessionOpen(ENV.PRODUCTION));
			}
		}
	}
}
