using System.Linq;
using System.Reflection;
using Example;
using Gameplay.Player;
using UnityEngine;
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
			// The HUD's statics outlive a scene, as in Unity; a new run of the game starts without them.
			typeof(UI.InGame.RankIndicator).GetProperty("LastPlayerRank").GetSetMethod(true).Invoke(null, new object[] { -1 });
			typeof(UI.InGame.RaceProgressIndicator).GetProperty("CurrentProgress").GetSetMethod(true).Invoke(null, new object[] { 0f });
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

		// The active button of that GameObject name (as the start program's "click NAME").
		protected static Button ButtonNamed(string name)
		{
			return Object.FindObjectsOfType<Button>().First(b => b.gameObject.name == name && b.isActiveAndEnabled);
		}

		protected static T Find<T>() where T : Object
		{
			return Object.FindObjectOfType<T>();
		}

		protected static Snowboarder Rider => Snowboarder.Player();

		protected static void StartRace()
		{
			ButtonNamed("StartButton").Click();
			Host.Step();
		}
	}
}
