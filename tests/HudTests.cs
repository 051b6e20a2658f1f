/*
 * Runs the race scene and checks the HUD against values worked out from the scene itself: rank
 * from the riders' order on z, and progress as the rider's z over the finish line's z. After the
 * rider is moved to x 101, the Time text must stop changing and the HUD must be hidden. The second
 * test checks the bots' name labels, and that a bot moved 80 units ahead has its label canvas
 * disabled.
 */
using System.Globalization;
using System.Linq;
using Gameplay.Player;
using UI;
using UI.InGame;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 8: the race HUD (rank, progress, speed, time, race number, sway) and the bots' name labels.
	public class HudTests : GameSceneTest
	{
		[Fact]
		public void HudShowsRankProgressSpeedTimeAndRaceNumberAndStopsTheClockAtTheEnd()
		{
			StartRace();
			Assert.Equal("Race 1", TextOf("RaceNumberText"));
			Host.RunSeconds(3f);

			// Rank is the rider's position in descending z plus one; for example, a rider with two
			// snowboarders further ahead has rank 3.
			var byZ = Object.FindObjectsOfType<Snowboarder>().OrderByDescending(s => s.transform.position.z).ToList();
			int rank = byZ.IndexOf(Rider) + 1;
			Assert.Equal(rank, RankIndicator.LastPlayerRank);
			Assert.Equal("第" + rank + "名", TextOf("RankText"));
			float progress = RaceProgressIndicator.CurrentProgress;
			// The comparison is to two decimals; for example, a rider at z 30 with the finish at z
			// 120 gives 0.25.
			Assert.Equal(Rider.transform.position.z / FinishLine.position.z, progress, 2);
			Assert.Equal(progress, Named("RaceProgressFill").GetComponent<Image>().fillAmount);
			Assert.Equal("25 km/h", TextOf("Speed"));
			Assert.InRange(float.Parse(TextOf("Time"), CultureInfo.InvariantCulture), 2.9f, 3.1f);
			Assert.NotEqual(Vector3.zero, Named("Hud").transform.localPosition);

			Place(Rider, 101f, Rider.transform.position.z);
			Host.RunSeconds(0.5f);
			// Two Time readings taken half a second apart must match once the rider has been
			// moved.
			string time = TextOf("Time");
			Host.RunSeconds(0.5f);
			Assert.Equal(time, TextOf("Time"));
			Assert.False(Named("Hud").activeSelf);
		}

		[Fact]
		public void BotsCarryTheirNameInTheirColourShownOnlyNearTheCamera()
		{
			Assert.False(Rider.GetComponentInChildren<PlayerNameLabel>(true).gameObject.activeSelf);
			var bot = Bots[0];
			var label = bot.GetComponentInChildren<PlayerNameLabel>();
			var text = label.GetComponentInChildren<Text>();
			Assert.Equal(bot.name, text.text);
			Assert.Equal(bot.GetComponentInChildren<SkinnedMeshRenderer>().material.color, text.color);
			Assert.True(label.GetComponent<Canvas>().enabled);

			bot.transform.position += new Vector3(0f, 0f, 80f);
			Host.Step();
			Assert.False(label.GetComponent<Canvas>().enabled);
		}
	}
}
