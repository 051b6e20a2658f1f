using System;
using RSG;

namespace Tests
{
	// Awaiting the meta-game services' promises on the engine stand-in's loop.
	public abstract class MetaGameTest : GameTest
	{
		protected static T Await<T>(IPromise<T> promise, float seconds = 10f)
		{
			return Tk.Await(promise, seconds);
		}

		protected static Exception AwaitError<T>(IPromise<T> promise, float seconds = 10f)
		{
			return Tk.AwaitError(promise, seconds);
		}
	}
}
