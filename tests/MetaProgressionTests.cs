using System.Linq;
using AlreNor.Services.CustomUserData;
using LevelDesign.SpecialModes;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 13: the meta progression scene (2) after a win: race counters, the roulette before a special race, then the race.
	public class MetaProgressionTests : GameSceneTest
	{
		static void Enter(int level)
		{
			DataSave.Set("current_level", level);
			Host.LoadScene(2);
			Host.Step();
		}

		static string Icon(string frame) => Named(frame).GetComponentInChildren<Image>().sprite?.name;

		[Fact]
		public void Job13TheRouletteLandsOnTheSpecialModeAndATapGoesToTheRace()
		{
			Enter(7);
			Assert.Equal("From race 5", TextOf("RaceNumber"));
			Assert.Equal(ModesUtils.NameMap[Mode.MegaJump], TextOf("SpecialRaceName"));
			Assert.False(Named("RouletteBanner").activeSelf);

			Host.RunUntil(() => Icon("cadre3BgWin") != null, 2f);
			Assert.Equal("MegaJump", Icon("cadre3BgWin"));
			Assert.Equal(new[] { "Big", "BigHead", "GoPro", "Moon" },
				new[] { "cadre1Bg", "cadre2Bg", "cadre4Bg", "cadre5Bg" }.Select(Icon).OrderBy(n => n));
			Host.Frames(10);
			Tap();
			Assert.True(Host.RunUntil(() => ActiveScene == 1, 1.5f));
			Host.Step();
			Assert.True(Named("SpecialRace").activeSelf);
			Assert.False(Named("RegularRace").activeSelf);
		}

		// Left alone, the roulette stops by itself after its idle time (3 s).
		[Fact]
		public void UntouchedTheRouletteStopsByItself()
		{
			Enter(3);
			Host.RunUntil(() => Icon("cadre3BgWin") != null, 2f);

			Assert.False(Host.RunUntil(() => ActiveScene == 1, 2.5f));
			Assert.True(Host.RunUntil(() => ActiveScene == 1, 2.5f));
		}

		// A regular race goes straight on, and the counters read in the right number.
		[Fact]
		public void BeforeARegularRaceNoRouletteAndTheCountersAgree()
		{
			Enter(2);
			Assert.Equal("1", TextOf("RacesLeft"));
			Assert.Equal("race", TextOf("RacesWord"));
			Assert.True(Host.RunUntil(() => ActiveScene == 1, 2f));
			Assert.True(Named("RegularRace").activeSelf);

			Enter(1);
			Assert.Equal("2", TextOf("RacesLeft"));
			Assert.Equal("races", TextOf("RacesWord"));
		}
	}
}
