/*
 * Covers the object pool and the sound manager. The pool tests use Coin and Gem, which count their
 * spawn and despawn hooks, to show three things: a despawned object is reused only after a frame,
 * a double despawn hands it out to one caller, and prefabs listed on a manager are preloaded. The
 * sound tests build a manager with an sfx category of two effects, a music category and one
 * snapshot. They then play, mute, stop and flush sources through the static API, and Dispose
 * flushes and unmutes so nothing carries into the next test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Services.GameTools.Pooling;
using AlreNor.Services.GameTools.Sound;
using AlreNor.Services.GameTools.Sound.models;
using UnityEngine;
using UnityEngine.Audio;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 39: pooling.
	public class PoolingTests : GameTest
	{
		// A game's pooled objects: the pool's base class is abstract.
		public class Coin : PoolObject
		{
			public int Spawns, Despawns;
			public override void AfterSpawn() { Spawns++; }
			public override void BeforeDespawn() { Despawns++; }
		}

		public class Gem : Coin
		{
		}

		[Fact]
		public void Job39ADespawnedObjectComesBackFromThePoolOneFrameLater()
		{
			var prefab = Host.Prefab("Coin", typeof(Coin)).GetComponent<Coin>();
			var pool = PoolingManager.Instance;

			var coin = pool.Spawn(prefab, new Vector3(1f, 0f, 0f));
			coin.Despawn();
			// Spawned in the same frame as the despawn, this call does not get the coin back and
			// returns another object.
			var other = pool.Spawn(prefab);
			// Waits until the despawn takes effect; only then does the next spawn reuse the coin.
			Assert.True(Host.RunUntil(() => !coin.IsSpawned, 1f));
			var again = pool.Spawn(prefab, new Vector3(0f, 2f, 0f));

			Assert.NotSame(coin, other);
			Assert.Same(coin, again);
			Assert.True(again.IsSpawned);
			Assert.Equal(new Vector3(0f, 2f, 0f), again.transform.position);
			Assert.Same(pool.transform, again.transform.parent);
			// Two spawns, the first use and the reuse, against one despawn, as counted by the
			// hooks.
			Assert.Equal((2, 1), (coin.Spawns, coin.Despawns));

			// Despawned twice, the coin is in the pool twice but goes out to one caller only.
			coin.Despawn();
			coin.Despawn();
			Assert.True(Host.RunUntil(() => !coin.IsSpawned, 1f));
			Assert.Same(coin, pool.Spawn(prefab));
			Assert.NotSame(coin, pool.Spawn(prefab));
		}

		[Fact]
		public void ThePoolPreloadsItsPrefabsAndSpawnsByType()
		{
			var coinPrefab = Host.Prefab("Coin", typeof(Coin)).GetComponent<Coin>();
			var gemPrefab = Host.Prefab("Gem", typeof(Gem)).GetComponent<Gem>();
			PoolingManager pool = null;
			Host.Build(() => pool = Inspector.Set(new GameObject("Pooling").AddComponent<PoolingManager>(),
				"prefabs", new List<PoolObject> { coinPrefab, gemPrefab }, "numberNeeded", new List<int> { 1, 1 }));
			// A few frames let the new manager preload one of each prefab, as numberNeeded asks.
			Host.Frames(3);
			var preloaded = UnityEngine.Object.FindObjectsOfType<Gem>().Single();

			var gem = pool.Spawn<Gem>();
			var coin = pool.Spawn<Coin>();

			Assert.Same(preloaded, gem);
			Assert.IsType<Coin>(coin);
			// The manager built here is the one the static Instance returns.
			Assert.Same(pool, PoolingManager.Instance);
		}
	}

	// Job 40: the sound manager and its scene registry.
	public class SoundTests : GameTest
	{
		SoundManagerComponent sounds;
		readonly AudioMixerSnapshot calm;

		public SoundTests()
		{
			calm = new AudioMixerSnapshot();
			// Each clip is 22050 samples at 44100 Hz, half a second long, which bounds how long a
			// played source lives.
			Func<string, AudioClip> clip = name => AudioClip.Create(name, 22050, 1, 44100, false);
			Host.Build(() =>
			{
				sounds = new GameObject("Sounds").AddComponent<SoundManagerComponent>();
				sounds.AudioClips = new List<AudioClipsCategory>
				{
					new AudioClipsCategory(new List<IdentifiedAudioClip> { new IdentifiedAudioClip(clip("jump"), "jump", SoundType.FX),
						new IdentifiedAudioClip(clip("land"), "land", SoundType.FX) }, "sfx"),
					new AudioClipsCategory(new List<IdentifiedAudioClip> { new IdentifiedAudioClip(clip("theme"), "theme", SoundType.Music) }, "music"),
				};
				sounds.Snapshots = new List<IdentifiedSnapshot> { new IdentifiedSnapshot(calm, "calm") };
			});
		}

		public override void Dispose()
		{
			SoundManager.Flush();
			SoundManager.UnMuteAll();
			base.Dispose();
		}

		[Fact]
		public void Job40AClipPlaysOnItsOwnObjectUntilItEnds()
		{
			var jump = SoundManagerComponent.Play("sfx", "jump");
			SoundManagerComponent.ChangeSnapshot("calm");

			Assert.Equal("AlreNorAudioSource_jump", jump.gameObject.name);
			Assert.True(jump.AudioSource.isPlaying);
			Assert.Same(calm, SoundManager.ActiveSnapshot.Snapshot);
			// The source destroys its own object once the half-second clip ends, so the wrapper
			// compares equal to null; by then the clock reads between 0.5 and 1 second.
			Assert.True(Host.RunUntil(() => jump == null, 2f));
			Assert.InRange(Time.time, 0.5f, 1f);
		}

		[Fact]
		public void MutingTheEffectsMutesPlayingAndLaterEffectsButNotTheMusic()
		{
			var jump = SoundManagerComponent.Play("sfx", "jump");
			var theme = SoundManagerComponent.Play("music");

			SoundManagerComponent.MuteFX();
			var land = SoundManagerComponent.Play("sfx", "land");
			Host.Step();

			Assert.True(jump.AudioSource.mute && land.AudioSource.mute);
			Assert.False(theme.AudioSource.mute);
			Assert.True(sounds.FXIsMuted);
			SoundManagerComponent.UnMuteAll();
			Assert.False(jump.IsMuted || land.IsMuted || SoundManager.IsFXMuted);
		}

		[Fact]
		public void StoppingByFilterAndFlushingStopEverySourceTheyReach()
		{
			var jump = SoundManagerComponent.Play("sfx", "jump");
			var land = SoundManagerComponent.Play("sfx", "land");
			var theme = SoundManagerComponent.Play("music");

			// Stop takes a filter over sources; this one reaches the effect clips and leaves the
			// theme playing.
			SoundManagerComponent.Stop(source => source.Clip.Type == SoundType.FX);
			Assert.True(jump.IsStopped && land.IsStopped);
			Assert.False(theme.IsStopped);
			SoundManager.Flush();
			Assert.True(theme.IsStopped);
			// Stopped sources are destroyed on the next step, so every wrapper then compares equal
			// to null.
			Host.Step();
			Assert.True(jump == null && land == null && theme == null);
		}

		[Fact]
		public void AnEffectChangedToMusicIsStoppedWithTheMusic()
		{
			var jump = SoundManagerComponent.Play("sfx", "jump");
			// After ChangeAudioOn with "music", the source's clip counts as music, so the music
			// filter stops it.
			SoundManagerComponent.ChangeAudioOn(jump, "music");

			SoundManagerComponent.Stop(source => source.Clip.Type == SoundType.Music);
			Assert.True(jump.IsStopped);
		}

		[Fact]
		public void ASourceStoppedBeforeItEverPlayedStillEnds()
		{
			bool ended = false;
			var source = new GameObject("Fall").AddComponent<AlreNorAudioSource>();
			source.Init(new IdentifiedAudioClip(AudioClip.Create("fall", 22050, 1, 44100, false), "fall", SoundType.FX), null, null, s => ended = true);

			// Init was given an end callback, and Stop runs it even though the source never
			// played.
			source.Stop();
			Assert.True(ended);
		}

		[Fact]
		public void AnUnknownCategoryOrMixerPlaysNothingAndAnUnknownClipIdThrows()
		{
			// An unknown category and an unknown mixer each return null and log a warning, while a
			// known category with an unknown clip id throws instead.
			Assert.Null(SoundManagerComponent.Play("voices"));
			Assert.Null(SoundManagerComponent.Play("sfx", "jump", null, "master"));
			Assert.Equal(new[] { "Warning: [shell] INVALID AUDIO CLIP KEY", "Warning: [shell] " + SoundManagerComponent.INVALID_AUDIO_MIXER_ID_ERROR }, Host.Logs);
			Assert.Equal("INVALID AUDIO CLIP ID", Assert.Throws<Exception>(() => SoundManagerComponent.Play("sfx", "fall")).Message);
		}
	}
}
