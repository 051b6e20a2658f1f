/*
 * Checks StateManager with two Page states that only write "open" on Initialize and "draw" on
 * OnDraw into a shared log, so the log shows the order of changes. xUnit builds a new instance for
 * each test, so each starts with a new manager holding menu and shop.
 */
using System;
using System.Collections.Generic;
using AlreNor.Services.DevTools.StateMachine;
using Xunit;

namespace Tests
{
	// Job 32: the state machine (StateManager over States).
	public class StateMachineTests : GameTest
	{
		readonly List<string> log = new List<string>();
		readonly StateManager manager = new StateManager();

		class Page : State
		{
			readonly string name;
			readonly List<string> log;

			public Page(string name, List<string> log)
			{
				this.name = name;
				this.log = log;
			}

			public override void OnDraw()
			{
				log.Add("draw " + name);
			}

			public override void Initialize()
			{
				log.Add("open " + name);
			}
		}

		public StateMachineTests()
		{
			manager.RegisterState("menu", new Page("menu", log));
			manager.RegisterState("shop", new Page("shop", log));
		}

		[Fact]
		public void StatesOpenDrawAndGoBack()
		{
			manager.SetState("menu");
			// Setting the current state again returns false and does not reopen it: the log has no
			// second "open menu" at that point.
			Assert.False(manager.SetState("menu"));
			manager.SetState("shop");
			manager.OnDraw();

			// Going back initializes menu again and leaves no earlier state to return to.
			Assert.True(manager.SetToPreviousState());
			manager.OnDraw();

			Assert.True(manager.IsState("menu"));
			Assert.False(manager.CanGoBack);
			Assert.Equal(new[] { "open menu", "open shop", "draw shop", "open menu", "draw menu" }, log);
		}

		[Fact]
		public void AClearedStackHasNoWayBackAndAnUnknownStateThrows()
		{
			manager.SetState("menu");
			// Passing true empties the history, so going back fails; a name never registered
			// throws Exception.
			manager.SetState("shop", true);

			Assert.False(manager.SetToPreviousState());
			Assert.Throws<Exception>(() => manager.SetState("credits"));
		}

		[Fact]
		public void SharedDataIsStoredAndListed()
		{
			manager.StoreData("level", 4);
			manager.StoreData("skin", "pro");
			// Removing skin makes GetData return null and drops it from the listed keys.
			manager.RemoveData("skin");

			Assert.Equal(4, manager.GetData("level"));
			Assert.Null(manager.GetData("skin"));
			Assert.Equal(new[] { "level" }, manager.GetDataKeys());
		}
	}
}
