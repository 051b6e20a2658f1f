/*
 * Loads the race scene at chosen level indices through the saved current_level and checks what
 * each special mode changes: its shown name, gravity, rider scale and ground distance, boost
 * values, the animator's head layer, and camera anchor and settings. Some tests then start the
 * race or move the rider with Place to see the mode act on coins, obstacles and the camera.
 */
using System.Linq;
using AlreNor.Services.CustomUserData;
using Gameplay;
using Gameplay.Player;
using LevelDesign;
using LevelDesign.SpecialModes;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 6: the special modes of every 4th race (index 3 Moon, 7 MegaJump, 11 BigHead, 15 GoPro, 19 Giant) and their names.
	public class SpecialModeTests : GameSceneTest
	{
		/// <summary>
		/// Saving current_level before Load(1) decides which race the scene sets up.
		/// </summary>
		static void LoadLevel(int index)
		{
			DataSave.Set("current_level", index);
			Load(1);
		}

		[Fact]
		public void MoonLowersGravityForItsRaceOnlyAndDrawsNearbyCoins()
		{
			LoadLevel(3);
			Assert.Equal("月 球 引 力", TextOf("SpecialRaceName"));
			// One fifth of -9.81 is -1.962, compared to 3 decimals.
			Assert.Equal(-9.81f / 5f, Physics.gravity.y, 3);
			Assert.True(Named("SpecialCrownMesh").activeSelf);
			// The rider is put 30 units behind the nearest coin along z; within three frames the
			// gap must shrink by more than 3 units.
			var coin = Object.FindObjectsOfType<Coin>().OrderBy(c => c.transform.position.z).First();
			Place(Rider, coin.transform.position.x, coin.transform.position.z - 30f);
			float distance = Vector3.Distance(coin.transform.position, Rider.transform.position);
			Host.Frames(3);
			Assert.True(Vector3.Distance(coin.transform.position, Rider.transform.position) < distance - 3f);

			// Level 4 restores -9.81, so the lower gravity lasts only for the Moon race.
			LoadLevel(4);
			Assert.Equal(-9.81f, Physics.gravity.y, 3);
		}

		[Fact]
		public void GiantIsFourTimesBiggerAndSmashesObstacles()
		{
			LoadLevel(19);
			Snowboarder.ResetPlayer();
			Assert.Equal("巨 人 模 式", TextOf("SpecialRaceName"));
			Assert.Equal(Vector3.one * 4f, Rider.transform.localScale);
			Assert.Equal(2f, Rider.minDistanceFromGround);
			// Obstacles are counted before the race; the rider is then placed 8 units before the
			// first obstacle found in a pattern, and after 0.5 s must be alive with fewer
			// obstacles left.
			int rocks = GameObject.FindGameObjectsWithTag("Obstacle").Length;

			StartRace();
			var patterns = Object.FindObjectsOfType<Pattern>().Where(p => p.GetComponentsInChildren<Transform>().Any(t => t.CompareTag("Obstacle")));
			var rock = patterns.SelectMany(p => p.GetComponentsInChildren<Transform>()).First(t => t.CompareTag("Obstacle")).position;
			Place(Rider, rock.x, rock.z - 8f);
			Host.RunSeconds(0.5f);
			Assert.False(Rider.IsDead);
			Assert.True(GameObject.FindGameObjectsWithTag("Obstacle").Length < rocks);
		}

		[Fact]
		public void MegaJumpMultipliesEveryBoostAndTurnsOffTheLandingBoost()
		{
			LoadLevel(7);
			Assert.Equal("非 常 跳 跃", TextOf("SpecialRaceName"));
			// Bots and rider alike must carry a boost of 75.
			Assert.All(Bots.Append(Rider), s => Assert.Equal(75f, s.boosterSpeedBoost));
			Assert.False(Rider.GetComponent<SnowboarderRotor>().isLandBoostEnabled);
		}

		[Fact]
		public void BigHeadEnlargesEveryHeadAndRaisesTheCamera()
		{
			// The anchor height is read before level 11 loads; Big Head must raise it by exactly
			// 1.
			float anchor = Rider.GetComponentInChildren<CameraAnchor>().transform.localPosition.y;
			LoadLevel(11);
			Assert.Equal("大 头 模 式", TextOf("SpecialRaceName"));
			Assert.All(Bots.Append(Rider), s => Assert.Equal(1f, s.GetComponentInChildren<Animator>().GetLayerWeight(2)));
			Assert.Equal(anchor + 1f, Rider.GetComponentInChildren<CameraAnchor>().transform.localPosition.y, 3);
		}

		[Fact]
		public void GoProPutsTheCameraOnTheRidersHead()
		{
			LoadLevel(15);
			Assert.Equal("全 景 模 式", TextOf("SpecialRaceName"));
			var camera = Find<GameCamera>();
			// Before the race: field of view up to 110, the camera anchor under the Mesh child and
			// rotation speed 0. After 0.6 s of racing, smoothing is 0, the rider's mesh is hidden
			// and no GoProMode object remains.
			Assert.Equal(110f, camera.maxFov);
			Assert.Equal("Mesh", Rider.GetComponentInChildren<CameraAnchor>().transform.parent.name);
			Assert.Equal(0f, Rider.GetComponent<SnowboarderRotor>().rotationSpeed);

			StartRace();
			Host.RunSeconds(0.6f);
			Assert.Equal(0f, camera.positionSmoothing);
			Assert.False(Rider.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
			Assert.Null(Find<GoProMode>());
		}
	}
}
