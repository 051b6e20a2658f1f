using System.Collections.Generic;
using System.Linq;
using AlreNor.Hub;
using AlreNor.Template;
using AlreNor.Tools.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 53: the hub overlay, a scene loaded over the game by the hub button.
	public class HubTests : GameTest
	{
		// A hub page: the pages' base class is abstract (the game's own pages need the online account).
		public class Page : AbstractPage
		{
			/// <summary>
			/// Name reports the GameObject's name, so each page is identified by the Page0 to Page3
			/// object it sits on.
			/// </summary>
			public override string Name { get { return name; } }
		}

		/// <summary>
		/// These fields are set by the scene builder in the constructor's lambda, not by the
		/// constructor itself, and stay null until the hub scene has loaded.
		/// </summary>
		SceneController controller;
		Animator animator;
		Camera hubCamera;
		VideoPlayer loader;
		HubPageController pageController;
		List<Page> pages;
		List<Image> buttons;

		public HubTests()
		{
			// IndexPage is static, so it is reset to 0 before every test; a page index left by an
			// earlier test would otherwise carry over.
			HubPageController.IndexPage = 0;
			Host.RegisterScene(7, "HubLandscape", () =>
			{
				var root = new GameObject("Hub");
				controller = root.AddComponent<SceneController>();
				animator = root.AddComponent<Animator>();
				loader = root.AddComponent<VideoPlayer>();
				hubCamera = Child<Camera>(root, "HubCamera");
				pages = Enumerable.Range(0, 4).Select(i => Child<Page>(root, "Page" + i)).ToList();
				// Pages start hidden, so the wait in OpenHub for page 0 to become active shows
				// that the hub opened it.
				pages.ForEach(p => p.gameObject.SetActive(false));
				var hubButtons = Enumerable.Range(0, 4).Select(i => Child<HUBButton>(root, "Button" + i)).ToList();
				buttons = hubButtons.Select(b => b.gameObject.AddComponent<Image>()).ToList();
				// Each HUBButton gets its own Image as target, green as its selected colour and
				// grey as its unselected colour; the first test checks for these exact colours.
				hubButtons.ForEach(b => Inspector.Set(b, "button", b.GetComponent<Image>(), "ButtonSelect", Color.green, "ButtonUnSelect", Color.grey));
				pageController = root.AddComponent<HubPageController>();
				// This starts disabled, and the first test expects the opening path to have
				// enabled it.
				pageController.enabled = false;
				Inspector.Set(pageController, "Controller", controller, "pages", pages.Cast<AbstractPage>().ToList(),
					"buttons", hubButtons, "Loader", new GameObject("Loader"));
				// SceneCamera is the hub's own camera. The first test expects it to be destroyed
				// after opening and the video loader to be retargeted to the game's main camera.
				Inspector.Set(controller, "SceneCamera", hubCamera, "anim", animator, "loaderPlayer", loader, "hubPageContoller", pageController);
			});
		}

		/// <summary>
		/// Creates a child GameObject with that name under parent and returns the component added
		/// to it.
		/// </summary>
		static T Child<T>(GameObject parent, string name) where T : Component
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform);
			return go.AddComponent<T>();
		}

		/// <summary>
		/// Builds a SceneField with its serialized name set directly; HubAccessBehaviour gets one
		/// for each orientation.
		/// </summary>
		static SceneField Scene(string name)
		{
			return Inspector.Set(new SceneField(), "sceneName", name);
		}

		Camera OpenHub()
		{
			Camera main = null;
			HubAccessBehaviour access = null;
			Host.Build(() =>
			{
				// The camera is tagged MainCamera and returned, so tests can compare it with the
				// loader's target camera.
				var camera = new GameObject("Main Camera") { tag = "MainCamera" };
				main = camera.AddComponent<Camera>();
				access = Inspector.Set(new GameObject("HUB").AddComponent<HubAccessBehaviour>(),
					"Landscape", Scene("HubLandscape"), "Portrait", Scene("HubPortrait"), "_choosenHub", 0);
			});
			// The wait checks pages for null first because the builder assigns it only once the
			// hub scene loads; two seconds bound the wait.
			access.ClickOnButton();
			Assert.True(Host.RunUntil(() => pages != null && pages[0].gameObject.activeSelf, 2f));
			return main;
		}

		[Fact]
		public void Job53TheHubButtonOpensTheLandscapeHubOnItsFirstPage()
		{
			var main = OpenHub();

			Assert.True(pageController.enabled);
			Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Open"));
			Assert.Same(main, loader.targetCamera);
			// On a UnityEngine.Object, == null is true for a destroyed object, so this passes once
			// the hub camera has been destroyed.
			Assert.True(hubCamera == null);
			// Only the first button, which matches IndexPage 0, shows the selected colour.
			Assert.Equal(new[] { Color.green, Color.grey, Color.grey, Color.grey }, buttons.Select(b => b.color));
		}

		[Fact]
		public void BackFromTheProfileReachedThroughTheLoginPageOneCloseThenClosesTheHub()
		{
			OpenHub();
			// There are two switches in a row before the first Close, and the assertion after it
			// expects the return to land on page 0, not on page 2.
			pageController.SwitchPage(2);
			pageController.SwitchPage(3); // what the login page does for a player already logged in

			pageController.Close(); // the profile page's close button
			Assert.True(pages[0].gameObject.activeSelf && !pages[3].gameObject.activeSelf);
			pageController.Close(); // the hub's close button

			Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Close"));
			// controller becomes == null once the hub's objects are destroyed, that is, when the
			// overlay has gone; the wait is bounded to one second.
			Assert.True(Host.RunUntil(() => controller == null, 1f));
		}

		// The profile page of a player without a slug yet (the local profile): typing one starts its check.
		[Fact]
		public void TypingASlugOnAProfileWithoutOneStartsItsCheck()
		{
			InputField Field(string name)
			{
				var field = new GameObject(name).AddComponent<InputField>();
				field.textComponent = field.gameObject.AddComponent<Text>();
				return field;
			}
			var slug = Field("Slug");
			var error = Inspector.Set(new GameObject("Error").AddComponent<ErrorObject>(), "text", new GameObject("ErrorText").AddComponent<Text>());
			var page = Inspector.Set(new GameObject("Profile").AddComponent<ProfilePage>(), "Slug", slug, "FirstName", Field("FirstName"),
				"LastName", Field("LastName"), "ErrorFields", error, "MainBack", new GameObject("MainBack"), "ProfileIcon", new GameObject("ProfileIcon"),
				"ProfileBack", new GameObject("ProfileBack"), "Footer", new GameObject("Footer"), "delayBetweenSlugCheck", 0.5f);
			// OnDisplay followed by two frames puts the page in its displayed state before the
			// slug is typed.
			page.OnDisplay();
			Host.Frames(2);

			slug.text = "rider";
			page.CheckSlug();

			// coroutineLoading is a non-public member read through Inspector; true means that
			// CheckSlug started its check.
			Assert.True((bool)Inspector.Get(page, "coroutineLoading"));
		}
	}
}
