// The start: does the engine's part and no more. It sets up the engine stand-in's loop and paths, registers the
// game's scenes and the assets Resources.Load asks for (Scenes.cs, Assets.cs), loads scene 1, runs frames and
// takes the player's typed commands from standard input, one a line:
//   tap                a press and release at the middle of the screen
//   drag X             press at the middle of the screen (if not pressed yet) and hold, X pixels to the right of
//                      the press point (negative: to the left); the screen is 1080 wide
//   release            lets go of the press
//   click NAME         taps the Button on the active GameObject of that name (or else the one labelled NAME)
//   wait SECONDS       runs the game for that long
//   show               prints the active texts and what the player sees: money, level, rank, skin, the rider's place
//                      on the track (x across, z along), challenge
//   scene              prints the active scene
//   quit               ends (so does the end of input)
// What the game logs (Debug.Log) is printed as it comes.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Challenges;
using LevelDesign;
using UI.InGame;
using UI.Shop;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityHost;
using Object = UnityEngine.Object;

namespace Example
{
    public static class Program
    {
        static bool pressed;

        public static void Main()
        {
            Host.Reset();
            Host.AssetsPath = Path.Combine(RepoRoot(), "Assets");
            Host.PersistentDataPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
                "UnityStandIn", Host.ProductName);
            Host.SetLayer(Scenes.PlayerLayer, "Player");
            Host.SetLayer(Scenes.ObstacleLayer, "Obstacle");

            Assets.Register();
            Scenes.Register();
            Scenes.Keep();

            Host.LoadScene(1);
            Host.RunSeconds(1f);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                Console.WriteLine("> " + line);
                if (line == "quit")
                    break;
                Run(line);
            }

            Host.Quit();
            PlayerPrefs.Save();
        }

        static void Run(string line)
        {
            var parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string argument = parts.Length > 1 ? parts[1].Trim() : "";
            float number;
            switch (parts[0])
            {
                case "tap":
                    Host.SetMousePosition(Middle());
                    Host.Press();
                    Host.Step();
                    Host.Release();
                    pressed = false;
                    Host.Step();
                    break;
                case "drag":
                    if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    {
                        Console.WriteLine("drag takes a number of pixels, e.g. drag 200");
                        return;
                    }
                    if (!pressed)
                    {
                        Host.SetMousePosition(Middle());
                        Host.Press();
                        pressed = true;
                        Host.Step();
                    }
                    Host.SetMousePosition(Middle() + new Vector3(number, 0f, 0f));
                    Host.Step();
                    break;
                case "release":
                    Host.Release();
                    pressed = false;
                    Host.Step();
                    break;
                case "click":
                    Click(argument);
                    Host.Step();
                    break;
                case "wait":
                    if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out number) || number < 0f)
                    {
                        Console.WriteLine("wait takes a number of seconds, e.g. wait 2");
                        return;
                    }
                    Host.RunSeconds(number);
                    break;
                case "show":
                    Show();
                    break;
                case "scene":
                    var scene = SceneManager.GetActiveScene();
                    Console.WriteLine("scene " + scene.buildIndex + " (" + scene.name + ")");
                    break;
                default:
                    Console.WriteLine("commands: tap, drag X, release, click NAME, wait SECONDS, show, scene, quit");
                    break;
            }
        }

        static Vector3 Middle()
        {
            return new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }

        static void Click(string name)
        {
            var buttons = Object.FindObjectsOfType<Button>().Where(b => b.gameObject.name == name).ToList();
            if (buttons.Count == 0)
                buttons = Object.FindObjectsOfType<Button>().Where(b => b.GetComponentsInChildren<Text>().Any(t => t.text == name)).ToList();
            if (buttons.Count == 0)
            {
                var names = Object.FindObjectsOfType<Button>().Where(b => b.isActiveAndEnabled).Select(b => b.gameObject.name).Distinct();
                Console.WriteLine("no active button " + name + "; buttons: " + string.Join(", ", names));
                return;
            }
            if (!buttons.Any(b => b.Click()))
                Console.WriteLine(name + " is not interactable");
        }

        static void Show()
        {
            var scene = SceneManager.GetActiveScene();
            Console.WriteLine("scene " + scene.buildIndex + " (" + scene.name + ")");
            foreach (var text in Object.FindObjectsOfType<Text>())
            {
                if (text.isActiveAndEnabled && text.text.Length > 0)
                    Console.WriteLine("  " + text.gameObject.name + ": " + text.text.Replace("\n", " "));
            }
            Console.WriteLine("money " + UI.MoneyFormatter.Format(UpgradeMenu.Money) + ", level " + LevelBuilder.CurrentLevelIndex +
                              (LevelBuilder.IsSpecialLevel ? " (special: " + LevelBuilder.CurrentSpecialLevel + ")" : "") +
                              ", rank " + RankIndicator.LastPlayerRank + ", skin " + ShopMenu.CurrentSkin);
            var rider = Object.FindObjectsOfType<Gameplay.Player.Snowboarder>().FirstOrDefault(s => !s.IsBot);
            if (rider != null)
                Console.WriteLine("rider at x " + rider.transform.position.x.ToString("F1", CultureInfo.InvariantCulture) + ", z " +
                                  rider.transform.position.z.ToString("F1", CultureInfo.InvariantCulture) + (rider.IsDead ? " (fallen)" : ""));
            var challenge = ChallengeManager.CurrentChallenge;
            Console.WriteLine(challenge == null
                ? "challenge none"
                : "challenge " + challenge.title + ": " + challenge.FullDescription() + " (" + challenge.currentProgress + "/" + challenge.goal +
                  ", reward " + challenge.reward + ")");
        }

        // The folder holding Game.csproj, above the program's own folder.
        static string RepoRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Game.csproj")))
                dir = dir.Parent;
            return dir == null ? Directory.GetCurrentDirectory() : dir.FullName;
        }
    }
}
