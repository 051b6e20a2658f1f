using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlreNor.Services.DevTools.EventListener;
using Example;
using Gameplay.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityHost;
using Object = UnityEngine.Object;

namespace Tests
{
	// The game as the start program joins it (example/Program.Main before its loop): layers, assets, scenes, the kept
	// sound source and ad tip, scene 1 loaded and run for a second.
	public abstract class GameSceneTest : GameTest
	{
		protected GameSceneTest()
		{
			// The game's statics outlive a scene, as in Unity; a new run of the game starts without them.
			typeof(UI.InGame.RankIndicator).GetProperty("LastPlayerRank").GetSetMethod(true).Invoke(null, new object[] { -1 });
			typeof(UI.InGame.RaceProgressIndicator).GetProperty("CurrentProgress").GetSetMethod(true).Invoke(null, new object[] { 0f });
			typeof(EasyUtils.EasyUpgradeWindow.Tab).GetField("onClick", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			Challenges.ChallengeManager.CurrentChallenge = null;
			Challenges.ChallengeManager.hasChallengeCompletionNotification = false;
			UI.Shop.ShopMenu.hasUnlockedNewSkin = false;
			UI.Upgrade.UpgradeMenu.maxUpgradePrice = 0;
			Host.SetLayer(Scenes.PlayerLayer, "Player");
			Host.SetLayer(Scenes.ObstacleLayer, "Obstacle");
			Assets.Register();
			Scenes.Register();
			Scenes.Keep();
			Load(1);
		}

		// Loads a scene as the game does and lets it run a second (menus settle, the start button becomes usable).
		protected static void Load(int scene)
		{
			Host.LoadScene(scene);
			Host.RunSeconds(1f);
		}

		protected static int ActiveScene => SceneManager.GetActiveScene().buildIndex;

		// The active button of that GameObject name (as the start program's "click NAME").
		protected static Button ButtonNamed(string name)
		{
			return Object.FindObjectsOfType<Button>().First(b => b.gameObject.name == name && b.isActiveAndEnabled);
		}

		protected static string TextOf(string name)
		{
			return Named(name).GetComponent<Text>().text;
		}

		// A GameObject of the active scene by name, active or not.
		protected static GameObject Named(string name)
		{
			return SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(g => g.GetComponentsInChildren<Transform>(true))
				.First(t => t.gameObject.name == name).gameObject;
		}

		protected static T Find<T>() where T : Object
		{
			return Object.FindObjectOfType<T>();
		}

		protected static Snowboarder Rider => Snowboarder.Player();

		protected static List<Snowboarder> Bots => Snowboarder.FindContenders();

		protected static Transform FinishLine => Object.FindObjectsOfType<BoxCollider>().First(c => c.CompareTag("Finish")).transform;

		// A tap in the middle of the screen.
		protected static void Tap()
		{
			Host.SetMousePosition(new Vector3(540f, 960f, 0f));
			Host.Press();
			Host.Step();
			Host.Release();
			Host.Step();
		}

		protected static void StartRace()
		{
			ButtonNamed("StartButton").Click();
			Host.Step();
		}

		// Puts a rider on the track at that z (feet on the ground of the pattern there), at lane x.
		protected static void Place(Snowboarder rider, float x, float z)
		{
			var ground = Object.FindObjectsOfType<LevelDesign.Pattern>()
				.First(p => p.GetStartPoint().z <= z && z < p.GetEndPoint().z);
			rider.transform.position = new Vector3(x, ground.GetStartPoint().y + 0.1f, z);
		}

		// Every value the game triggers under that key from now on.
		protected static List<T> Record<T>(string key)
		{
			var values = new List<T>();
			EventListenerCenter.Default.GetNotification<T>(key).Subscribe(v => values.Add(v));
			return values;
		}
	}
}
