/*
 * Builds the template's three page controllers and a PageManager linking them, then drives menu
 * Play, a lost game and end Home, checking the manager's status and that only the matching page is
 * active. A second test registers a hub scene under index 8 with its objects wired by hand, then
 * checks that a SceneLoader brings it up with the hub controller enabled and its animator in the
 * Open state.
 */
using System.Collections.Generic;
using System.Linq;
using AlreNor.Hub;
using AlreNor.Template;
using UnityEngine;
using UnityEngine.Video;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 54: the template's three screens and its hub loader.
	public class TemplateFlowTests : GameTest
	{
		PageManager pager;
		MenuController menu;
		GameController game;
		EndGameController end;

		/// <summary>
		/// The manager's canvas fields are private, hence Inspector.Set; the Step lets the new
		/// objects start.
		/// </summary>
		void BuildPages()
		{
			Host.Build(() =>
			{
				menu = new GameObject("Menu").AddComponent<MenuController>();
				game = new GameObject("Game").AddComponent<GameController>();
				end = new GameObject("EndGame").AddComponent<EndGameController>();
				pager = Inspector.Set(new GameObject("Pages").AddComponent<PageManager>(), "canvasMenu", menu, "canvasGame", game, "canvasEndGame", end);
			});
			Host.Step();
		}

		/// <summary>
		/// Waits up to 1 s for the status, then needs the expected canvas active and exactly one of
		/// the three active.
		/// </summary>
		bool Shows(PAGE_STATUS status, MonoBehaviour canvas)
		{
			return Host.RunUntil(() => pager.Status == status, 1f)
				&& canvas.gameObject.activeSelf && new MonoBehaviour[] { menu, game, end }.Count(c => c.gameObject.activeSelf) == 1;
		}

		[Fact]
		public void Job54MenuGameAndEndScreensFollowPlayLoseAndHome()
		{
			BuildPages();
			Assert.True(Shows(PAGE_STATUS.MENU, menu));

			menu.Play();
			Assert.True(Shows(PAGE_STATUS.GAME, game));
			game.StartLose();
			Assert.True(Shows(PAGE_STATUS.ENDGAME, end));
			end.Home();
			Assert.True(Shows(PAGE_STATUS.MENU, menu));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheSceneLoaderStartsTheHubSceneItLoads()
		{
			HubPageController hub = null;
			Animator animator = null;
			// The hub controller is disabled when the scene is built, so finding it enabled shows
			// the loader turned it on.
			Host.RegisterScene(8, "AlreNorHUB", () =>
			{
				var root = new GameObject("Hub");
				var controller = root.AddComponent<SceneController>();
				animator = root.AddComponent<Animator>();
				hub = root.AddComponent<HubPageController>();
				hub.enabled = false;
				Inspector.Set(hub, "pages", new List<AbstractPage>(), "buttons", new List<HUBButton>(), "Loader", new GameObject("Loader"));
				Inspector.Set(controller, "SceneCamera", new GameObject("HubCamera").AddComponent<Camera>(), "anim", animator,
					"loaderPlayer", root.AddComponent<VideoPlayer>(), "hubPageContoller", hub);
			});

			Host.Build(() => new GameObject("Loader").AddComponent<SceneLoader>());

			Assert.True(Host.RunUntil(() => hub != null && hub.enabled, 1f));
			Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Open"));
		}
	}
}
