/*
 * Checks the start of a race in the game scene. The start button sets the player and bots racing
 * with physics on and swaps the start menu for the in-game canvas, but it is ignored during the
 * menu's first half second. Running the program's entry point with a fresh data folder writes the
 * save file there.
 */
using System;
using System.IO;
using System.Linq;
using Gameplay;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 1: start a race from the start menu.
	public class RaceTests : GameSceneTest
	{
		[Fact]
		public void StartButtonSetsEveryRiderOffAndSwapsTheMenuForTheHud()
		{
			// Record collects each payload of the gamestart event, so one start leaves exactly one
			// true.
			var starts = Record<bool>("gamestart");
			Assert.All(Bots.Append(Rider), s => Assert.False(s.IsRacing));

			StartRace();

			Assert.Equal(new[] { true }, starts);
			Assert.All(Bots.Append(Rider), s =>
			{
				Assert.True(s.IsRacing);
				Assert.False(s.GetComponent<Rigidbody>().isKinematic);
				Assert.True(s.GetComponent<Rigidbody>().useGravity);
			});
			Assert.False(Named("StartMenu").activeSelf);
			Assert.True(Named("InGameCanvas").activeSelf);
			Assert.Same(Rider.GetComponentInChildren<CameraTarget>(), Find<GameCamera>().cameraTarget);
			Assert.False(ButtonNamed("SpeedUpgrade").interactable);
			float z = Rider.transform.position.z;
			Host.RunSeconds(1f);
			Assert.True(Rider.transform.position.z > z + 10f);
			Assert.False(Named("UpgradeMenu").activeSelf);
		}

		[Fact]
		public void StartButtonDoesNothingInTheMenusFirstHalfSecond()
		{
			// The scene is loaded again and given only 5 frames, so the menu is still inside its
			// first half second.
			Host.LoadScene(1);
			Host.Frames(5);

			StartRace();

			Assert.False(Rider.IsRacing);
			Assert.True(Named("StartMenu").activeSelf);
			Host.RunSeconds(0.5f);
			StartRace();
			Assert.True(Rider.IsRacing);
		}

		// The start keeps the save in the machine's local data folder, made there when a new machine has none yet.
		[Fact]
		public void TheStartSavesIntoTheLocalDataFolderOfANewMachine()
		{
			string data = Path.Combine(SaveFolder, "new-machine");
			string before = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
			var input = Console.In;
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
			// The program reads console input, and "quit" ends it; the input and the variable are
			// restored in finally.
			Console.SetIn(new StringReader("quit\n"));
			try
			{
				Example.Program.Main();
			}
			finally
			{
				Console.SetIn(input);
				Environment.SetEnvironmentVariable("XDG_DATA_HOME", before);
			}

			Assert.True(File.Exists(Path.Combine(data, "UnityStandIn", "Game", "PlayerPrefs.json")));
		}
	}
}
