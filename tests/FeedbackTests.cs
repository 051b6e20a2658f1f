using System.Linq;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 20: sound (AudioController with the start program's kept source and clips), haptics (FeedbackBehaviour →
	// Handheld stand-in), low-memory housekeeping and the camera image effects (Dissolve, Inverter).
	public class FeedbackTests : GameSceneTest
	{
		[Fact]
		public void Job20TheMenuMusicGivesWayToTheRaceMusicAndAWaitingSoundPlaysAlongside()
		{
			var music = Object.FindObjectsOfType<AudioSource>().Single();
			Assert.Equal(("start", true, true), (music.clip.name, music.loop, music.isPlaying));

			StartRace();
			Assert.Equal("bgm", music.clip.name);

			Assert.True(AudioController.instance.PlayAudio("success", false, true));
			var other = Object.FindObjectsOfType<AudioSource>().Single(s => s != music);
			Assert.Equal(("success", true), (other.clip.name, other.isPlaying));
			Assert.Equal("bgm", music.clip.name);
			Assert.False(AudioController.instance.PlayAudio("applause"));

			// The waiting sound's source goes when it ends; with nothing playing, the main source plays it.
			Host.RunSeconds(2.5f);
			Assert.Same(music, Object.FindObjectsOfType<AudioSource>().Single());
			music.Stop();
			Assert.True(AudioController.instance.PlayAudio("failed", false, true));
			Assert.Equal(("failed", true), (music.clip.name, music.isPlaying));
		}

		[Fact]
		public void EveryFeedbackButNoneVibrates()
		{
			FeedbackBehaviour feedback = null;
			Host.Build(() => feedback = new GameObject("Feedback").AddComponent<FeedbackBehaviour>());

			feedback.FeedbackLight();
			feedback.FeedbackMedium();
			feedback.FeedbackHard();
			feedback.FeedbackSelectionChange();
			feedback.FeedbackSucess();
			feedback.FeedbackFailure();
			feedback.FeedbackWarning();
			feedback.FeedbackNone();

			Assert.Equal(7, MediaHost.Vibrations);
		}

		// One trigger lives across the scenes; the copy each new race scene brings is dropped.
		[Fact]
		public void OneLowMemoryTriggerOutlivesTheScenes()
		{
			var trigger = Find<LowMemoryTrigger>();
			Load(2);
			Load(1);
			Host.RaiseLowMemory();

			Assert.Same(trigger, Object.FindObjectsOfType<LowMemoryTrigger>().Single());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheImageEffectsRunOnEachFrameTheCameraRenders()
		{
			Camera camera = null;
			Dissolve dissolve = null;
			Host.Build(() =>
			{
				var go = new GameObject("EffectCamera", typeof(Camera));
				go.transform.position = new Vector3(4f, 2f, -10f);
				dissolve = Inspector.Set(go.AddComponent<Dissolve>(), "shader", new Shader());
				Inspector.Set(go.AddComponent<Inverter>(), "shader", new Shader());
				camera = go.GetComponent<Camera>();
			});
			dissolve.PerspectiveFactor = 0.5f;
			dissolve.DissolveColor = Color.red;
			camera.targetTexture = new RenderTexture(8, 8, 0);

			camera.Render();

			Assert.Empty(Host.Exceptions);
			Assert.Equal(new Vector2(2f, 1f), dissolve.Offset);
			Assert.Equal(Color.red, ((Material)Inspector.Get(dissolve, "material")).GetColor("_DissolveColor"));
		}
	}
}
