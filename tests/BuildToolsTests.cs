/*
 * Tests of the build tools: patches registered per version and applied against a saved version,
 * define symbols kept across restarts, and the fastlane files a build team writes for the cached
 * application. Restart is used to show that each result is read back from saved data rather than
 * held in memory.
 */
using System.Collections.Generic;
using System.IO;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.GamingCloud;
using UnityHost;
using Xunit;
using Application = AlreNor.Services.GamingCloud.Application;

namespace Tests
{
	// Job 30: version patches (PatchingApplier) and define symbols (SymbolsManager).
	// Job 31: the build files (FastlaneFileGenerator through BuildTeam, SplashScreenTeam).
	public class BuildToolsTests : GameTest
	{
		[Fact]
		public void PatchesNewerThanTheSavedVersionRunOnceInVersionOrder()
		{
			// ran is shared by both runs; each run registers three patches, applies them twice
			// against "1.1" and restarts. Only "1.2" then "1.10" may appear, once each: "1.1" is
			// not newer, the order is by version number, where 1.2 comes before 1.10, and repeated
			// applies add nothing.
			var ran = new List<string>();
			for (int run = 0; run < 2; run++)
			{
				Host.Version = "1.10";
				foreach (var version in new[] { "1.10", "1.2", "1.1" })
					PatchingApplier.RegisterPatch(version, () => ran.Add(version));
				PatchingApplier.Apply("1.1");
				PatchingApplier.Apply("1.1");
				Restart();
			}

			Assert.Equal(new[] { "1.2", "1.10" }, ran);
		}

		[Fact]
		public void DefineSymbolsAreKeptAcrossRestarts()
		{
			var symbols = Tk.Await(SymbolsManager.Get());
			// After these steps ADS and GDPR remain, IAP is removed again and "store" maps to
			// GOOGLE_PLAY; all four must hold after the restart.
			symbols.AddIndependentSymbols(new[] { "ADS", "IAP" });
			symbols.RemoveIndependentSymbols(new[] { "IAP" });
			symbols.SetDependentSymbol("store", "GOOGLE_PLAY");
			symbols.AddIndependentSymbol("GDPR");
			Restart();

			var again = Tk.Await(SymbolsManager.Get());

			Assert.True(again.ContainsIndependentSymbol("ADS"));
			Assert.True(again.ContainsIndependentSymbol("GDPR"));
			Assert.False(again.ContainsIndependentSymbol("IAP"));
			Assert.Equal("GOOGLE_PLAY", again.GetDependentSymbol("store"));
		}

		[Fact]
		public void ABuildTeamWritesTheFastlaneFilesOfTheSelectedApplication()
		{
			DataCache.CacheOne("APPLICATION", new Application(JSON.Parse(
				"{\"name\":\"Snowboard Race\",\"slug\":\"snowboard-race\",\"androidAppId\":\"com.studio.snowboard\",\"keystoreName\":\"snow\",\"keystorePass\":\"hunter2\"}").AsObject));
			var team = BuildTeam.FindBuildTeam("Nora Vale");
			string folder = Directory.GetCurrentDirectory();
			// LoadApplication writes the fastlane folder under the working directory, so it is
			// switched to SaveFolder and restored in finally even if the await throws.
			Directory.SetCurrentDirectory(SaveFolder);
			try
			{
				Assert.True(Tk.Await(team.LoadApplication()));
			}
			finally
			{
				Directory.SetCurrentDirectory(folder);
			}

			string fastfile = File.ReadAllText(Path.Combine(SaveFolder, "fastlane", "Fastfile"));
			Assert.Contains("app_name: \"Snowboard Race\"", fastfile);
			Assert.Contains("git_branch:\"nora\"", fastfile);
			Assert.Contains("package_name: 'com.studio.snowboard'", fastfile);
			Assert.Contains("\"android.injected.signing.key.alias\" => \"snow\"", fastfile);
			// The keystore password of the application must not reach the Fastfile, though the key
			// alias does.
			Assert.DoesNotContain("hunter2", fastfile);
			// The Appfile is compared whole, team id lines and trailing newline included.
			Assert.Equal("app_identifier(\"com.studio.snowboard\")\napple_id(\"nora.vale@mail.example\")\nitc_team_id(\"YOUR_ITC_TEAM_ID_1\")\nteam_id(\"YOUR_TEAM_ID_1\")\n",
				File.ReadAllText(Path.Combine(SaveFolder, "fastlane", "Appfile")));
			Assert.EndsWith("SplashScreens/SolvoTra.png", team.SplashScreen.PortraitPath);
			// An unknown team name gives null.
			Assert.Null(BuildTeam.FindBuildTeam("Nobody"));
		}
	}
}
