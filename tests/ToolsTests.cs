/*
 * Exercises the toolkit helpers inside the hosted game runtime. Each fact builds its own inputs,
 * then either advances host time through Host or awaits promises through Tk, and asserts on values
 * its callbacks recorded. Facts that depend on chance seed Unity's or System's random source first
 * so that their draws repeat from run to run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Tools.AssetBundles;
using AlreNor.Tools.Class;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.Facebook;
using AlreNor.Tools.Unity;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 35: the Facebook wrapper. Job 36: the toolkit's tools (random draws, tweens, easings, retries,
	// observable values, XML, drag threshold), and the game's bounds vertices.
	public class ToolsTests : GameTest
	{
		// A login signs in the Facebook account, whose graph answers until the player logs out.
		[Fact]
		public void ALoginReadsTheAccountUntilTheLogout()
		{
			FbWraper.Init();

			// The awaited login resolves with the account fields that are read below.
			var me = Tk.Await(FbWraper.Instance.LogIn());

			Assert.True(FB.IsLoggedIn);
			Assert.NotNull((string)me["id"]);
			Assert.NotNull((string)me["access_token"]);
			var friends = new FBDelegate("/me/friends?fields=id");
			friends.StartCall();
			// While signed in, the friends query succeeds and its data array holds zero entries.
			Assert.Equal(0, Tk.Await(friends.ResultPromise)["data"].Count);
			FbWraper.Instance.Logout();
			var graph = new FBDelegate("me");
			graph.StartCall();
			// After logout the same kind of graph call fails, and the promise's error carries this
			// message.
			Assert.Contains("Not logged in", Tk.AwaitError(graph.ResultPromise).Message);
		}

		// A bundle load yielded in a coroutine finishes with the asset out of the bundle.
		[Fact]
		public void AYieldedBundleLoadFinishesWithTheAsset()
		{
			var board = new Texture2D(2, 2) { name = "board" };
			MediaHost.RegisterAssetBundle("skins.assetbundle", board);
			var load = new AssetBundleLoadAssetOperationFull("skins.assetbundle", "board", typeof(Texture2D));
			bool done = false;

			// Yield nests the load operation, so the coroutine resumes and flips done only after
			// the load has finished.
			MainThreadExecutor.ExecuteCoroutine(Yield(load, () => done = true));

			// RunUntil stops after two seconds of host time and returns false if done never became
			// true.
			Assert.True(Host.RunUntil(() => done, 2f));
			Assert.Same(board, load.GetAsset<Texture2D>());
		}

		/// <summary>
		/// Yielding an IEnumerator from a coroutine makes the runner step it to completion first,
		/// so then runs strictly after step ends.
		/// </summary>
		static IEnumerator Yield(IEnumerator step, Action then)
		{
			yield return step;
			then();
		}

		[Fact]
		public void WeightedDrawsFollowTheWeights()
		{
			UnityEngine.Random.InitState(7);
			// Weights 0, 1 and 3 add up to 4: never gets no share, coins gets 1/4 and skin gets
			// 3/4.
			var chest = new WeightedRandomizer<string> { { 0, "never" }, { 1, "coins" }, { 3, "skin" } };

			var draws = Enumerable.Range(0, 4000).Select(i => chest.RandomElement()).ToList();

			Assert.DoesNotContain("never", draws);
			// 4000 draws at 3/4 expect 3000 skins, a share of 0.75; the range allows 0.03 either
			// way.
			Assert.InRange(draws.Count(d => d == "skin") / 4000f, 0.72f, 0.78f);
			// This seed's first draw is the top of the range.
			UnityEngine.Random.InitState(7597963);
			Assert.Contains(chest.RandomElement(), new[] { "coins", "skin" });
			// An empty randomizer has nothing to draw, so the call throws.
			Assert.Throws<Exception>(() => new WeightedRandomizer<int>().RandomElement());
		}

		[Fact]
		public void AShufflerYieldsEveryItemEachRoundAndNeverOneTwiceInARow()
		{
			// Both shufflers use seed 3, so their orders repeat from run to run.
			var names = new Shuffler<string>(new[] { "Ann", "Bob", "Cid" }, new System.Random(3));
			var numbers = new Shuffler<int>(new[] { 0, 1, 2 }, new System.Random(3));

			// Enumerating a shuffler yields each item once; sorting removes the shuffled order
			// before the comparison.
			Assert.Equal(new[] { "Ann", "Bob", "Cid" }, names.Cast<string>().OrderBy(n => n));
			Assert.Equal(new[] { 0, 1, 2 }, numbers.Cast<int>().OrderBy(n => n));
			string last = null;
			for (int i = 0; i < 50; i++)
			{
				// Fifty draws span many three-item rounds, so this check also covers the point
				// where one round ends and the next begins.
				string next = names.GetNext();
				Assert.NotEqual(last, next);
				last = next;
			}
		}

		[Fact]
		public void ACountUpStepsInRealTimeAndEndsOnItsTarget()
		{
			var steps = new List<int>();
			int finished = 0;
			Vector3 position = Vector3.zero;
			// The int count goes from 0 to 10 over one second, passing each step to Add and
			// calling the finish callback at the end; the vector runs over half a second and is
			// given no finish callback.
			0.IncrementTo(10, 1f, steps.Add, () => finished++);
			Vector3.zero.IncrementTo(new Vector3(2f, 0f, 0f), 0.5f, v => position = v);

			Host.RunSeconds(0.5f);
			// Halfway through the second the count is near 5; 4 allows for a step that has not
			// been taken yet.
			Assert.InRange(steps.Last(), 4, 5);
			// This makes 1.1 seconds in total, past both durations.
			Host.RunSeconds(0.6f);

			Assert.Equal(1, finished);
			Assert.Equal(10, steps.Last());
			// The steps never go down, so sorting them leaves the list unchanged.
			Assert.Equal(steps.OrderBy(s => s), steps);
			Assert.Equal(new Vector3(2f, 0f, 0f), position);
		}

		[Fact]
		public void EveryEasingCurveRunsFromZeroToOne()
		{
			foreach (var curve in Interpolation.Interpolations)
			{
				// The key names the curve in the failure message, and 1e-4 absorbs float error at
				// the ends.
				Assert.True(Math.Abs(curve.Value(0f)) < 1e-4, curve.Key + " at 0: " + curve.Value(0f));
				Assert.True(Math.Abs(curve.Value(1f) - 1f) < 1e-4, curve.Key + " at 1: " + curve.Value(1f));
			}
		}

		[Fact]
		public void ARescaledSpriteFitsItsBoxWithTheImagesPixels()
		{
			var texture = new Texture2D(4, 2);
			texture.SetPixel(3, 1, Color.red);

			// Rescale fits the 4×2 sprite inside a 2×2 box while keeping its aspect, which halves
			// both sides to 2×1.
			var sprite = Sprite.Create(texture, new Rect(0, 0, 4, 2), Vector2.zero).Rescale(2, 2);

			// The source texture keeps its original width.
			Assert.Equal(4, texture.width);
			Assert.Equal(new Rect(0, 0, 2, 1), sprite.rect);
			// Halving moves the red pixel from (3,1) to (1,0).
			Assert.Equal(Color.red, sprite.texture.GetPixel(1, 0));
		}

		[Fact]
		public void RetriesComeAfterGrowingDelaysUpToTheMaximum()
		{
			var attempts = new List<float>();
			ExponentialBackOff backOff = null;
			// backOff is declared before the lambda so that the lambda can call Failed on it, and
			// each failure schedules the next attempt; the delay starts at 1, grows by a factor of
			// 2, and there are at most 3 attempts.
			backOff = new ExponentialBackOff(attempt => { attempts.Add(Time.time); backOff.Failed(); }, 1f, 2f, 3);

			backOff.Start();
			// Ten seconds is far more than the 1 + 2 seconds of delay, so a fourth attempt would
			// have been recorded.
			Host.RunSeconds(10f);

			Assert.Equal(3, attempts.Count);
			Assert.InRange(attempts[1] - attempts[0], 1f, 1.1f);
			Assert.InRange(attempts[2] - attempts[1], 2f, 2.1f);
			// After the third failure no attempts are left.
			Assert.True(backOff.HasFailed);
		}

		[Fact]
		public void AnObservableValueReportsEverySet()
		{
			var lives = new ObservableProperty<int>(3);
			var changes = new List<(int, int)>();
			lives.OnValueChanged += (before, now) => changes.Add((before, now));

			lives.Value = 2;
			// Setting the same value again still raises the event.
			lives.Value = 2;

			Assert.Equal(new[] { (3, 2), (2, 2) }, changes);
			// The property converts to its current value.
			Assert.Equal(2, (int)lives);
		}

		public class Profile
		{
			public string Name;
			public int Level;
		}

		[Fact]
		public void XmlRoundTripsAndUnreadableTextGivesNull()
		{
			var back = new Profile { Name = "Ann", Level = 4 }.XmlSerialize().XmlDeserialize<Profile>();

			Assert.Equal(("Ann", 4), (back.Name, back.Level));
			// Truncated XML yields null instead of throwing.
			Assert.Null("<Profile><Name>".XmlDeserialize<Profile>());
		}

		[Fact]
		public void AVertexOfTheBoundsIsOnTheSidesItNames()
		{
			// The centre is at the origin and the size is (2,4,6), so the extents are (1,2,3).
			var bounds = new Bounds(Vector3.zero, new Vector3(2f, 4f, 6f));
			// Left is −x, Top is +y and Front is +z, each at its full extent.
			Assert.Equal(new Vector3(-1f, 2f, 3f), bounds.GetVertex(SA_VertexX.Left, SA_VertexY.Top, SA_VertexZ.Front));
			// Center on an axis gives the centre's coordinate there, which is 0.
			Assert.Equal(new Vector3(1f, -2f, 0f), bounds.GetVertex(SA_VertexX.Right, SA_VertexY.Bottom, SA_VertexZ.Center));
		}

		[Fact]
		public void TheDragThresholdFollowsTheScreenDpi()
		{
			// Width 1080, height 1920, 420 dpi.
			Host.SetScreen(1080, 1920, 420f);
			EventSystem events = null;
			Host.Build(() =>
			{
				var go = new GameObject("EventSystem");
				events = go.AddComponent<EventSystem>();
				go.AddComponent<AdaptDpiDragThreshold>();
			});

			// The component sets the threshold from the screen dpi while Build runs.
			Assert.Equal(34, events.pixelDragThreshold);
		}
	}
}
