/*
 * Checks ShellLog output, as collected in Host.Logs, and ProgressBarComponent on an achievement's
 * next threshold. Tags are switched through the shared consoleTagEnablerObject, so Dispose
 * recreates the tag object before the base cleanup runs.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Services.UI.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 55: the tagged console log and the progress bar.
	public class LoggingAndProgressTests : GameTest
	{
		public override void Dispose()
		{
			ShellLog.CreateTagScriptableObject();
			base.Dispose();
		}

		[Fact]
		public void Job55ABarShowsAnAchievementsNextThresholdAndTheLogCarriesItsTag()
		{
			// user_value is 4 and the thresholds are 10 and 3. The next threshold is 10 because 3
			// is already passed, so the bar fills to 4 / 10 = 0.4.
			var achievement = new Achievement(JSONNode.Parse("{\"user_value\":4,\"thresholds\":[{\"xp\":1,\"value\":10},{\"xp\":1,\"value\":3}]}").AsObject, "runs", true);
			ProgressBarComponent bar = null;
			Host.Build(() =>
			{
				bar = new GameObject("Bar").AddComponent<ProgressBarComponent>();
				bar.ProgressContent = bar.gameObject.AddComponent<Image>();
				bar.ProgressText = new GameObject("Text").AddComponent<Text>();
			});

			bar.Init(achievement.GetNextThreshold());
			ShellLog.Log(ShellLog.LogSource.Shop, "opened", 3);
			// The null in the middle argument leaves an empty slot, which gives the two spaces
			// before 3.
			ShellLog.Log(ShellLog.LogSource.Shop, "closed", null, 3);

			Assert.Equal(0.4f, bar.ProgressContent.fillAmount, 4);
			Assert.Equal("4 / 10", bar.ProgressText.text);
			Assert.Equal(new[] { "[shop] opened 3", "[shop] closed  3" }, Host.Logs);
		}

		[Fact]
		public void ADisabledTagSilencesPlainLogsOnly()
		{
			ShellLog.CreateTagScriptableObject();
			ShellLog.consoleTagEnablerObject.EnableTag(ShellLog.LogSource.Web, false);
			ShellLog.consoleTagEnablerObject.CustomTagsEnabled = false;

			ShellLog.Log(ShellLog.LogSource.Web, "quiet");
			ShellLog.LogWarning(ShellLog.LogSource.Web, "loud");
			ShellLog.Log("ui", "hidden");
			ShellLog.LogError("ui", "shown");
			ShellLog.Log("plain");

			// Warnings and errors get through even with their tags disabled, and an untagged Log
			// comes out under shell; only the plain Log calls on disabled tags are dropped.
			Assert.Equal(new[] { "Warning: [web] loud", "Error: [ui] shown", "[shell] plain" }, Host.Logs);
		}
	}
}
