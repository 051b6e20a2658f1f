/*
 * Rides the player in the game scene and checks drag steering, forward speed limits, flips, head
 * hits, obstacle deaths and jumper immunity. Input comes from the host's simulated pointer and
 * time from RunSeconds and Frames. Speed reads the rider's forward velocity on z, and Inspector
 * reads private tuning values such as ForwardMinimumSpeed.
 */
using System.Linq;
using Gameplay.Player;
using UI.InGame;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 2: ride (steer, forward physics, boosters and jumpers, flips, head crash); job 3: obstacles kill.
	public class RideTests : GameSceneTest
	{
		static readonly Vector3 Middle = new Vector3(540f, 960f, 0f);

		static float Speed => Rider.GetComponent<Rigidbody>().velocity.z;

		[Fact]
		public void DraggingSteersAndANewPressKeepsTheCurrentTurn()
		{
			StartRace();
			float x = Rider.transform.position.x;
			Host.SetMousePosition(Middle);
			Host.Press();
			Host.Step();
			Host.SetMousePosition(Middle + new Vector3(270f, 0f, 0f));
			// Dragging 270 to the right for half a second gives a sideways velocity between 5 and
			// 25 and moves the rider over 1 unit right.
			Host.RunSeconds(0.5f);

			float turning = Rider.GetComponent<Rigidbody>().velocity.x;
			Assert.InRange(turning, 5f, 25f);
			Assert.True(Rider.transform.position.x > x + 1f);

			// Pressing again where the last press began carries on the turn instead of straightening up.
			Host.Release();
			Host.Step();
			Host.SetMousePosition(Middle);
			Host.Press();
			Host.RunSeconds(0.3f);
			Assert.True(Rider.GetComponent<Rigidbody>().velocity.x > turning * 0.8f);
		}

		[Fact]
		public void BoosterPadSpeedsUpThenTheSpeedSettlesAtTheMaximum()
		{
			StartRace();
			Assert.True(Speed >= (float)Inspector.Get(Rider, "ForwardMinimumSpeed"));

			// After 0.6 s the speed exceeds the maximum by more than 5; 2.5 s later it has settled
			// to the maximum within two decimals.
			Host.RunSeconds(0.6f);
			Assert.True(Speed > Rider.ForwardMaximumSpeed + 5f);

			Host.RunSeconds(2.5f);
			Assert.Equal(Rider.ForwardMaximumSpeed, Speed, 2);
		}

		[Fact]
		public void HoldingThePressInTheAirFlipsTheRiderAndALandingFlipBoosts()
		{
			var flips = Record<int>("flip");
			StartRace();
			// Past z = 96 the rider leaves the ground; holding the press in the air turns the
			// Rotor child until a flip completes.
			Assert.True(Host.RunUntil(() => Rider.transform.position.z > 96f, 5f));
			Host.SetMousePosition(Middle);
			Host.Press();
			Assert.True(Host.RunUntil(() => Rider.IsInAir, 1f));
			Host.Frames(10);
			Assert.NotEqual(Quaternion.identity, Rider.transform.Find("Rotor").localRotation);
			Assert.True(Host.RunUntil(() => flips.Count > 0, 2f));

			Assert.Equal(new[] { 1 }, flips);
			var fx = Find<InGameGui>().flipBoostFx;
			Assert.Equal("翻转成功 x1", fx.GetComponentInChildren<Text>().text);
			Assert.True(fx.GetCurrentAnimatorStateInfo(0).IsName("OnBoost"));
			Host.Frames(2);
			Assert.True(Speed > Rider.ForwardMaximumSpeed + 5f);
		}

		[Fact]
		public void HeadHittingSomethingShowsTheFailAndSlowsTheRider()
		{
			StartRace();
			Host.RunSeconds(2.6f);
			var bar = new GameObject("Branch", typeof(BoxCollider));
			bar.GetComponent<BoxCollider>().isTrigger = true;
			bar.GetComponent<BoxCollider>().size = new Vector3(4f, 1.2f, 1f);
			// A trigger box 2.4 above and 4 ahead of the rider lies in the path of its head.
			bar.transform.position = Rider.transform.position + new Vector3(0f, 2.4f, 4f);
			Host.RunSeconds(0.3f);

			var fail = Find<InGameGui>().failBoostFx;
			Assert.True(fail.gameObject.activeSelf);
			Assert.True(fail.GetCurrentAnimatorStateInfo(0).IsName("FailFlip"));
			Assert.True(Rider.GetComponentInChildren<Stickman>().GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Fall"));
			Assert.True(Speed < (float)Inspector.Get(Rider, "ForwardMinimumSpeed"));
			Host.RunSeconds(1.2f);
			// After 1.2 s the speed has climbed back to the minimum.
			Assert.Equal((float)Inspector.Get(Rider, "ForwardMinimumSpeed"), Speed, 2);
		}

		[Fact]
		public void ObstacleKillsThePlayerAndTellsWhatKilledIt()
		{
			var results = Record<bool>("victory");
			var causes = Record<string>("death_cause");
			var deaths = Record<Snowboarder>("snowboarder_death");
			StartRace();
			var rider = Rider;
			// Place puts the rider at x 0, z 155, onto a rock that kills it.
			Place(rider, 0f, 155f);
			Host.RunSeconds(0.5f);

			Assert.True(rider.IsDead);
			Assert.Equal(new[] { false }, results);
			Assert.Equal(new[] { "killed by:Medium(Clone):Rock" }, causes);
			Assert.True(rider.transform.Find("Ragdoll").gameObject.activeSelf);
			Assert.True(Named("FallMenu").activeSelf);
			Host.RunSeconds(3f);
			// Three seconds after death the rider object is destroyed, yet it was still reported
			// through snowboarder_death.
			Assert.True(rider == null);
			Assert.Contains(rider, deaths);
		}

		[Fact]
		public void JumperGivesTwoSecondsOfImmunityToObstacles()
		{
			StartRace();
			var jumper = new GameObject("Jumper", typeof(BoxCollider));
			jumper.tag = "Booster";
			jumper.GetComponent<BoxCollider>().size = new Vector3(4f, 1f, 1f);
			// A jumper tagged Booster just ahead of the rider is crossed within two frames and
			// then removed.
			jumper.transform.position = Rider.transform.position + new Vector3(0f, 0.2f, 0.8f);
			Host.Frames(2);
			Object.Destroy(jumper);
			Place(Rider, 0f, 157f);
			Host.RunSeconds(0.5f);
			Assert.False(Rider.IsDead);

			Host.RunSeconds(1.6f);
			// About 2.1 s after the jump the immunity is over, and the rock at x -14, z 157 kills.
			Place(Rider, -14f, 157f);
			Host.RunSeconds(0.5f);
			Assert.True(Rider.IsDead);
		}
	}
}
