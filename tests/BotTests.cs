/*
 * Tests of the race scene's bots, run frame by frame through Host: each test starts the race, puts
 * the rider or a bot somewhere by hand with Place or the transform, lets a short time pass and
 * then checks positions, speeds, flags, events caught by Record and Time.timeScale.
 */
using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using Gameplay.Player;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 3: the player knocks bots out with a freeze; job 4: bots' AI, names, rubber-banding, respawn, out-of-bounds.
	public class BotTests : GameSceneTest
	{
		[Fact]
		public void BotTouchingThePlayerIsKnockedOutAndTimeFreezesBriefly()
		{
			// Recording starts before the race so no "contender_hit" event is missed; the
			// assertion below expects exactly one, carrying true.
			var hits = Record<bool>("contender_hit");
			StartRace();
			Host.RunSeconds(0.2f);
			var bot = Bots[0];
			// The bot is set 0.9 units to the rider's side with the rider's velocity, so both move
			// together and touch within the next two frames.
			bot.transform.position = Rider.transform.position + new Vector3(0.9f, 0f, 0f);
			bot.GetComponent<Rigidbody>().velocity = Rider.GetComponent<Rigidbody>().velocity;
			Host.Frames(2);

			Assert.Equal(new[] { true }, hits);
			Assert.True(bot.IsDead);
			Assert.False(Rider.IsDead);
			// Just after the hit the time scale is under 0.1; 0.3 seconds later it must be exactly
			// 1 again, which bounds the freeze.
			Assert.True(Time.timeScale < 0.1f);
			Host.RunSeconds(0.3f);
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void BotsTakeNamesCutToTenCharactersAndFallBackToTheBuiltInListWhenNoneIsLeft()
		{
			// The only cached name is longer than ten characters and is cut to "SnowboardL"; the
			// other three of the four bots must take names from the HiveMind's private fallback
			// list, read through Inspector.
			DataCache.CacheValue("RANDOM_NAMES", new JSONArray { "SnowboardLegend2000" }, 1, TIME_UNIT.Days);
			Load(1);

			var fallback = (List<string>)Inspector.Get(Find<HiveMind>(), "fallback");
			var names = Bots.Select(b => b.name).ToList();
			Assert.Equal(4, names.Count);
			Assert.Contains("SnowboardL", names);
			Assert.All(names.Where(n => n != "SnowboardL"), n => Assert.Contains(n, fallback));
		}

		[Fact]
		public void LaggingBotsAreBroughtBackAndSpedUpLeadingBotsSlowedUntilTheRaceIsNearlyOver()
		{
			StartRace();
			Host.RunSeconds(0.2f);
			var behind = Bots[0];
			var ahead = Bots[1];
			// The rider is moved to z 80, then one bot is placed 60 units behind and one 20 ahead;
			// 0.1 s later the lagging bot must be within 12 units behind the rider, faster and
			// invincible, and the leading one slower and not invincible.
			Place(Rider, 0f, 80f);
			Host.RunSeconds(0.1f);
			float z = Rider.transform.position.z;
			Place(behind, -3f, z - 60f);
			Place(ahead, 3f, z + 20f);
			Host.RunSeconds(0.1f);

			Assert.InRange(behind.transform.position.z, z - 12f, z);
			Assert.True(behind.ForwardMaximumSpeed > Rider.ForwardMaximumSpeed);
			Assert.True(behind.IsInvincible);
			Assert.True(ahead.ForwardMaximumSpeed < Rider.ForwardMaximumSpeed);
			Assert.False(ahead.IsInvincible);

			// Past 80% of the track a lagging bot is left where it is.
			Place(Rider, 0f, 320f);
			Host.RunSeconds(0.1f);
			Place(behind, -3f, 250f);
			Host.RunSeconds(0.1f);
			// The bot at 250 is still below 255, so it was not pulled up toward the rider at 320.
			Assert.True(behind.transform.position.z < 255f);
		}

		[Fact]
		public void DeadBotComesBackUnderTheSameNameBehindThePlayerAndIsLookedAfterAgain()
		{
			StartRace();
			Host.RunSeconds(0.2f);
			var bot = Bots[0];
			string name = bot.name;
			Place(bot, 0f, 157f);
			Host.RunSeconds(0.2f);
			Assert.True(bot.IsDead);

			// The bot is looked up again by name rather than by the old reference, and Single
			// below also shows that only one bot carries that name after the respawn.
			Assert.True(Host.RunUntil(() => Bots.Any(b => b.name == name && !b.IsDead), 5f));
			Host.Frames(2);
			var respawned = Bots.Single(b => b.name == name);
			Assert.True(respawned.IsRacing);
			Assert.True(respawned.transform.position.z < Rider.transform.position.z);
			Assert.True(respawned.IsInvincible);
		}

		[Fact]
		public void PlayerLeavingTheTrackSidewaysLosesOnce()
		{
			var results = Record<bool>("victory");
			StartRace();
			// x 101 is off the track sideways; the list of results must hold a single false, so
			// the loss is reported once.
			Place(Rider, 101f, 20f);
			Host.RunSeconds(0.2f);

			Assert.Equal(new[] { false }, results);
			Assert.False(Rider.IsRacing);
			Assert.True(Named("FallMenu").activeSelf);
		}

		[Fact]
		public void AiSteersAwayFromObstaclesAndTowardAttractions()
		{
			StartRace();
			Host.RunSeconds(0.2f);
			var avoiding = Bots[0];
			var attracted = Bots[1];
			// Only the second bot's attraction mask is set, to layer 10; each bot then gets a
			// block 1.5 units to its left and 15 ahead, layer 9 for the first and layer 10 for the
			// second, so one must turn right and the other left.
			Inspector.Set(attracted.GetComponent<IAController>(), "attractionMask", (LayerMask)(1 << 10));
			float z = Rider.transform.position.z + 5f;
			Place(avoiding, -20f, z);
			Place(attracted, 20f, z);
			Block(-21.5f, avoiding.transform.position.y + 1f, z + 15f, 9);
			Block(18.5f, attracted.transform.position.y + 1f, z + 15f, 10);
			Host.RunSeconds(0.3f);

			Assert.True(avoiding.GetComponent<Rigidbody>().velocity.x > 1f);
			Assert.True(attracted.GetComponent<Rigidbody>().velocity.x < -1f);
		}

		/// <summary>
		/// A 2×2×2 collider without a Rigidbody, so it stays where it is placed.
		/// </summary>
		static void Block(float x, float y, float z, int layer)
		{
			var block = new GameObject("Block", typeof(BoxCollider));
			block.layer = layer;
			block.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
			block.transform.position = new Vector3(x, y, z);
		}
	}
}
