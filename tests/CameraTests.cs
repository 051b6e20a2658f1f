/*
 * Tests of the race camera and the crown: the GameCamera is Camera.main, it stays near the rider's
 * anchor looking at the target, its field of view widens in the air and narrows after landing, and
 * the crown sits over the leader.
 */
using Gameplay;
using Gameplay.Player;
using UI.InGame;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 7: the camera follows the rider; the crown sits over the leader.
	public class CameraTests : GameSceneTest
	{
		// The scene's camera is its main camera, which the hub and the cross-promotion scene look for.
		[Fact]
		public void TheGameCameraIsTheMainCamera()
		{
			Assert.Same(Find<GameCamera>().Camera, Camera.main);
		}

		[Fact]
		public void CameraFollowsTheRidersAnchorAndWidensInTheAir()
		{
			var camera = Find<GameCamera>();
			StartRace();
			// Up to 5 s is allowed for the first jump; the camera must then be within 3 units of
			// the anchor and face the target within a dot product of 0.95.
			Assert.True(Host.RunUntil(() => Rider.IsInAir, 5f));
			var anchor = Rider.GetComponentInChildren<CameraAnchor>().transform.position;
			Assert.True(Vector3.Distance(camera.transform.position, anchor) < 3f);
			var toTarget = (Rider.GetComponentInChildren<CameraTarget>().transform.position - camera.transform.position).normalized;
			Assert.True(Vector3.Dot(camera.transform.forward, toTarget) > 0.95f);

			// The field of view must grow by more than 5 within 0.3 s in the air, and after
			// landing fall by more than 5 within 1 s.
			float groundFov = camera.Camera.fieldOfView;
			Host.RunSeconds(0.3f);
			Assert.True(camera.Camera.fieldOfView > groundFov + 5f);
			Assert.True(Host.RunUntil(() => !Rider.IsInAir, 2f));
			float airFov = camera.Camera.fieldOfView;
			Host.RunSeconds(1f);
			Assert.True(camera.Camera.fieldOfView < airFov - 5f);
		}

		[Fact]
		public void CrownSitsJustAboveTheLeadersHead()
		{
			StartRace();
			Host.RunSeconds(2f);

			// Both assertions below compare at precision 0, so the crown must match the slot's x
			// and sit 1 unit above it after rounding.
			var slot = RankIndicator.GetFirst().GetComponentInChildren<CrownSlot>().transform.position;
			var crown = Find<Crown>().transform.position;
			Assert.Equal(slot.x, crown.x, 0);
			Assert.Equal(slot.y + 1f, crown.y, 0);
			Assert.True(Named("CrownMesh").activeSelf);
			Assert.False(Named("SpecialCrownMesh").activeSelf);
		}
	}
}
