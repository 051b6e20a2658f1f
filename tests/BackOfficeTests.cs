using System;
using System.Threading;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.Shop;
using UnityHost;
using Xunit;
using ENV = AlreNor.Services.GamingCloud.WorkspaceSettings.ENVIRONMENT;

namespace Tests
{
	// Job 52: the back-office tools over the application, the catalogue and the member sessions
	// (the admin server of workspace_settings.json, 127.0.0.1, has nothing listening).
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

		[Fact]
		public void AdminRoutesNeedAMemberSessionAndALoginTheServerCannotAnswerOpensNone()
		{
			var refused = AwaitError(OrganizationController.Create("Studio", "studio"));
			Await(ApplicationController.GetSelectedApplication(false));
			Exception failed = null;
			MemberController.Login("admin@example.com", "secret").Catch(e => failed = e);
			// The refusal comes from a real socket: frames run while it waits.
			Host.RunUntil(() => { Thread.Sleep(5); return failed != null; }, 60f);

			Assert.Equal(ERROR_STATUS.NOT_LOGGED_IN, Assert.IsType<AlreNorError>(refused).Code);
			Assert.NotNull(failed);
			Assert.False(MemberController.IsSessionOpen(ENV.PRODUCTION) || MemberController.IsSessionOpen(ENV.STAGE));
		}
	}
}
