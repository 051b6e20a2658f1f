/*
 * Checks that work handed to MainThreadExecutor from any thread, Sequence timers and the
 * main-thread promise helpers run only when the host loop is stepped, and that a rejected source
 * or a throwing handler rejects the promises those helpers return. Each test queues work, asserts
 * that nothing has run yet, then advances Host by frames or seconds and checks the result.
 */
using System;
using System.Threading;
using AlreNor.Services.DevTools;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.Unity;
using RSG;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 27: Sequence, MainThreadExecutor and the main-thread promise helpers (PromiseExtensions).
	public class SequenceAndPromiseTests : GameTest
	{
		[Fact]
		public void WorkFromAnotherThreadAndSequencesRunOnTheLoop()
		{
			// ranOn starts at -1 so the first assert shows the worker's action had not run, even
			// after Join.
			int ranOn = -1, actions = 0;
			var worker = new Thread(() => MainThreadExecutor.ExecuteInUpdate(() => ranOn = Thread.CurrentThread.ManagedThreadId));
			worker.Start();
			// Join makes sure the action is queued before the loop moves, so one Step below is
			// enough to run it on the test thread that drives the loop.
			worker.Join();
			Sequence.Create().AddDelay(1f).AddAction(() => actions++).Run();

			Assert.Equal(-1, ranOn);
			Host.Step();
			Assert.Equal(Thread.CurrentThread.ManagedThreadId, ranOn);
			// At 0.9 s the 1 s delay has not elapsed, so no action; another 0.2 s brings the total
			// to 1.1 s and the action runs exactly once.
			Host.RunSeconds(0.9f);
			Assert.Equal(0, actions);
			Host.RunSeconds(0.2f);
			Assert.Equal(1, actions);
		}

		[Fact]
		public void AnActionQueuedByAnotherWaitsForTheNextFrame()
		{
			int first = 0, second = 0;
			// The inner action is queued while the update queue is being run, and must wait one
			// frame: two frames run both, and their frameCount values differ by exactly one.
			MainThreadExecutor.ExecuteInUpdate(() =>
			{
				first = UnityEngine.Time.frameCount;
				MainThreadExecutor.ExecuteInUpdate(() => second = UnityEngine.Time.frameCount);
			});

			Host.Frames(2);

			Assert.Equal(first + 1, second);
		}

		[Fact]
		public void ASequenceRepeatsAtItsRateUntilStopped()
		{
			int count = 0;
			var sequence = Sequence.Create().AddAction(() => count++);
			// The test expects a run right away and then one every 0.5 s, so within 1.2 s it runs
			// at 0, 0.5 and 1.0 for a count of 3, and it keeps running until StopNow.
			sequence.RunRepeat(-1, 0f, 0.5f);

			Host.RunSeconds(1.2f);
			Assert.Equal(3, count);
			Assert.True(sequence.IsRunning);
			sequence.StopNow();
			Host.RunSeconds(1f);

			Assert.Equal(3, count);
			Assert.False(sequence.IsRunning);
		}

		[Fact]
		public void ThenInMainThreadRunsOnTheNextFrame()
		{
			var source = new Promise<int>();
			int handled = 0;
			bool resolved = false;
			// The second Then is chained on what ThenInMainThread returns, so resolved turns true
			// only after the main-thread handler has run.
			source.ThenInMainThread(v => handled = v).Then(v => resolved = true);

			source.Resolve(4);
			Assert.Equal(0, handled);
			Host.Step();

			Assert.Equal(4, handled);
			Assert.True(resolved);
		}

		[Fact]
		public void ARejectedSourceRejectsWhatTheMainThreadHelpersReturn()
		{
			var source = new Promise<int>();
			var plain = new Promise();
			// All four helpers are attached before the rejection. Each must pass the source's
			// exception on, and the CatchInMainThread result is expected to reject with the same
			// message too.
			var results = new[]
			{
				source.ThenInMainThread(v => { }),
				source.ThenInMainThread(v => Promise<int>.Resolved(v)),
				plain.ThenInMainThread(() => Promise<int>.Resolved(1)),
				source.CatchInMainThread(e => { })
			};

			source.Reject(new Exception("no fill"));
			plain.Reject(new Exception("no fill"));

			foreach (var result in results)
				Assert.Equal("no fill", Tk.AwaitError(result).Message);
		}

		[Fact]
		public void AThrowingHandlerRejectsWhatTheMainThreadHelpersReturn()
		{
			// Every handler throws, so every returned promise must reject with the thrown
			// exception; the last one starts rejected, so its catch handler is the one that
			// throws.
			var results = new[]
			{
				Promise<int>.Resolved(1).ThenInMainThread(v => throw new Exception("bad skin")),
				Promise<int>.Resolved(1).ThenInMainThread<int, int>(v => throw new Exception("bad skin")),
				Promise.Resolved().ThenInMainThread<int>(() => throw new Exception("bad skin")),
				Promise<int>.Rejected(new Exception("no fill")).CatchInMainThread(e => throw new Exception("bad skin"))
			};

			foreach (var result in results)
				Assert.Equal("bad skin", Tk.AwaitError(result).Message);
		}
	}
}
