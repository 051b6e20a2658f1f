using System;
using RSG;

namespace Tests
{
	// Awaiting the meta-game services' promises on the engine stand-in's loop (a minute of game time, a few seconds of real
	// time: enough for the first calls to a server).
	public abstract class MetaGameTest : GameTest
	{
		protected static T Await<T>(IPromise<T> promise, float seconds = 60f)
		{
			return Tk.Await(promise, seconds);
		}

		protected static Exception AwaitError<T>(IPromise<T> promise, float seconds = 60f)
		{
			return Tk.AwaitError(promise, seconds);
		}
	}
}
