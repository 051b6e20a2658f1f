/*
 * Saves a score module's score and a named best score, restarts, and restores a new module by its
 * type name; a best score that was never set reads 0.
 */
using AlreNor.Services.CustomUserData;
using Xunit;

namespace Tests
{
	// Job 56: the obsolete save modules.
	public class SaveModuleTests : GameTest
	{
		[Fact]
		public void Job56AScoreModuleSavesItselfAndALaterSessionRestoresIt()
		{
			var scores = new ScoreSaveModule();
			scores.Score = 7;
			scores.SetBestScore(42, "weekly");
			Restart();

			var restored = new ScoreSaveModule();
			restored.Restore(nameof(ScoreSaveModule));

			Assert.Equal(7, restored.Score);
			Assert.Equal(42, restored.GetBestScore("weekly"));
			Assert.Equal(0, restored.GetBestScore());
		}
	}
}
