/*
 * These tests cover the two event buses. EventListenerCenter holds one reactive value per key, and
 * handlers are told the new value and the one before. EventDispatcher keeps listeners per key and
 * listener reference, and Listen returns an id that Unlisten uses. The constructor builds one
 * owner object, and destroying it ends the subscriptions of both buses.
 */
using System;
using System.Collections.Generic;
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;
using UnityHost;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	// Job 26: the event buses, EventListenerCenter (keyed reactive properties) and EventDispatcher.
	public class EventTests : GameTest
	{
		readonly GameObject owner;
		readonly ComponentListenerRef ownerRef;

		public EventTests()
		{
			GameObject go = null;
			ComponentListenerRef reference = null;
			// The object and its reference are captured in locals and assigned afterwards, because
			// a readonly field cannot be assigned inside a lambda.
			Host.Build(() => reference = (go = new GameObject("Wallet")).AddComponent<ComponentListenerRef>());
			owner = go;
			ownerRef = reference;
		}

		[Fact]
		public void TriggeredValuesReachTheirListeners()
		{
			var seen = new List<(int, int)>();
			// The first trigger gives (10, 0) because the key starts at the default int 0. The
			// forced set to 25 then reports (25, 10).
			EventListenerCenter.Default.SubscribeUntilDestroy<int>("money", owner, (now, before) => seen.Add((now, before)));
			var wallet = new List<int>();
			EventDispatcher.Listen<int>(ownerRef, "wallet", wallet.Add);

			EventListenerCenter.Default.Trigger("money", 10);
			EventListenerCenter.Default.SetValueAndForceNotify("money", 25);
			EventDispatcher.Trigger("wallet", 7);

			Assert.Equal(new[] { (10, 0), (25, 10) }, seen);
			Assert.Equal(new[] { 7 }, wallet);
		}

		[Fact]
		public void ListenersEndWithTheirOwner()
		{
			int pool = 0, dispatcher = 0, other = 0;
			EventListenerCenter.Default.SubscribeUntilDestroy<bool>("Notif_Rewarded_Loaded", owner, loaded => pool++);
			EventDispatcher.Listen<int>(ownerRef, "money", v => dispatcher++);
			// A new ListenerRef is not tied to the owner, so its listener survives the destroy and
			// counts 1.
			EventDispatcher.Listen<int>(new ListenerRef(), "money", v => other++);

			Object.Destroy(owner);
			// The Step lets the destroy take effect before the triggers.
			Host.Step();
			EventListenerCenter.Default.Trigger("Notif_Rewarded_Loaded", true);
			EventDispatcher.Trigger("money", 1);

			Assert.Equal((0, 0, 1), (pool, dispatcher, other));
		}

		[Fact]
		public void FiltersHoldBackValues()
		{
			var ranks = new List<int>();
			var scores = new List<int>();
			// Of 5, 2 and 150, only 2 passes rank <= 3 and only 150 passes score > 100.
			EventListenerCenter.Default.SubscribeUntilDestroy<int>("rank", owner, ranks.Add, rank => rank <= 3);
			EventDispatcher.Listen<int>(ownerRef, "score", scores.Add, score => score > 100);

			foreach (var value in new[] { 5, 2, 150 })
			{
				EventListenerCenter.Default.Trigger("rank", value);
				EventDispatcher.Trigger("score", value);
			}

			Assert.Equal(new[] { 2 }, ranks);
			Assert.Equal(new[] { 150 }, scores);
		}

		[Fact]
		public void AHandlerSubscribedTwiceIsCalledOnce()
		{
			var seen = new List<int>();
			EventListenerCenter.Default.GetNotification<int>("money").Subscribe(seen.Add);
			EventListenerCenter.Default.GetNotification<int>("money").Subscribe(seen.Add);
			// The same handler is subscribed three ways on one key, yet the trigger reaches it
			// once.
			EventListenerCenter.Default.SubscribeUntilDestroy<int>("money", owner, seen.Add);

			EventListenerCenter.Default.Trigger("money", 5);

			Assert.Equal(new[] { 5 }, seen);
		}

		[Fact]
		public void EachListenerGetsItsOwnCopyOfACloneableValue()
		{
			var reward = new Reward { Amount = 5 };
			Reward first = null, second = null;
			// The first listener sets its copy's Amount to 0, and neither the original nor the
			// second listener's copy changes.
			EventDispatcher.Listen<Reward>(ownerRef, "reward", r => { first = r; r.Amount = 0; });
			EventDispatcher.Listen<Reward>(ownerRef, "reward", r => second = r);

			EventDispatcher.Trigger("reward", reward);

			Assert.NotSame(reward, first);
			Assert.Equal((5, 5), (reward.Amount, second.Amount));
		}

		[Fact]
		public void AnUnlistenedHandlerIsNotCalledAndAKeyKeepsItsType()
		{
			int calls = 0;
			int id = EventDispatcher.Listen<int>(ownerRef, "money", v => calls++);

			// Unlisten returns 1 when it removes the listener and -1 when the id is no longer
			// listed.
			Assert.Equal(1, EventDispatcher.Unlisten("money", id));
			EventDispatcher.Trigger("money", 1);
			Assert.Equal(0, calls);
			Assert.Equal(-1, EventDispatcher.Unlisten("money", id));

			EventListenerCenter.Default.Trigger("money", 1);
			// After an int was triggered on "money", triggering a string on the same key throws.
			Assert.Throws<Exception>(() => EventListenerCenter.Default.Trigger("money", "one"));
		}

		// Each handler leaves while the event runs: the next one is still called, the last one too.
		[Fact]
		public void HandlersThatUnlistenThemselvesDoNotStopTheEvent()
		{
			int first = 0, second = 0, firstId = 0, secondId = 0;
			// The lambda reads firstId when it runs, after Listen has returned the id, so each
			// handler removes itself and adds the 1 that Unlisten returns.
			firstId = EventDispatcher.Listen<int>(ownerRef, "money", v => first += EventDispatcher.Unlisten("money", firstId));
			secondId = EventDispatcher.Listen<int>(ownerRef, "money", v => second += EventDispatcher.Unlisten("money", secondId));

			EventDispatcher.Trigger("money", 1);

			Assert.Equal((1, 1), (first, second));
		}

		/// <summary>
		/// Clone returns a new Reward with the same Amount, which is how each listener gets its own
		/// copy.
		/// </summary>
		class Reward : ICloneable
		{
			public int Amount;

			public object Clone()
			{
				return new Reward { Amount = Amount };
			}
		}
	}
}
