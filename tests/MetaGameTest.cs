using System;
using RSG;
using UnityHost;

namespace Tests
{
	// Awaiting the meta-game services' promises on the engine stand-in's loop.
	public abstract class MetaGameTest : GameTest
	{
		// Runs frames until the promise settles; returns its value or throws its error.
		protected static T Await<T>(IPromise<T> promise, float seconds = 10f)
		{
			bool done = false;
			T value = default(T);
			Exception error = null;
			promise.Then(v => { value = v; done = true; }).Catch(e => { error = e; done = true; });
			if (!Host.RunUntil(() => done, seconds))
				throw new TimeoutException("promise still pending");
			if (error != null)
				throw new PromiseRejected(error);
			return value;
		}

		protected static Exception AwaitError<T>(IPromise<T> promise, float seconds = 10f)
		{
			try { Await(promise, seconds); }
			catch (PromiseRejected e) { return e.InnerException; }
			throw new Exception("the promise resolved");
		}

		protected class PromiseRejected : Exception
		{
			public PromiseRejected(Exception inner) : base(inner.Message, inner) { }
		}
	}
}
