using System;
using System.Linq;
using RSG;
using UnityHost;
using Xunit;
using Xunit.Sdk;

namespace Tests
{
	// For the toolkit's tests: waits on its promises by stepping the engine stand-in's loop, gives the game its
	// own StreamingAssets files, and reads the log.
	static class Tk
	{
		public static T Await<T>(IPromise<T> promise, float seconds = 5f)
		{
			var error = Settle(promise, out T value, seconds);
			if (error != null)
				throw new XunitException("rejected: " + error);
			return value;
		}

		public static void Await(IPromise promise, float seconds = 5f)
		{
			Await(promise.Then(() => Promise<bool>.Resolved(true)), seconds);
		}

		public static Exception AwaitError<T>(IPromise<T> promise, float seconds = 5f)
		{
			var error = Settle(promise, out T value, seconds);
			Assert.True(error != null, "resolved with " + value);
			return error;
		}

		static Exception Settle<T>(IPromise<T> promise, out T value, float seconds)
		{
			Exception error = null;
			bool done = false;
			T result = default(T);
			promise.Then(v => { result = v; done = true; }).Catch(e => { error = e; done = true; });
			// Frames take a moment of real time too, for the work done off the loop (files, HTTP).
			Assert.True(Host.RunUntil(() => done || Pause(), seconds), "the promise did not settle");
			value = result;
			return error;
		}

		static bool Pause()
		{
			System.Threading.Thread.Sleep(1);
			return false;
		}

		// The game's StreamingAssets folder holds only these files (under the given folder).
		public static void UseStreamingAssets(string folder, params (string path, string content)[] files)
		{
			foreach (var file in files)
			{
				string path = System.IO.Path.Combine(folder, "Assets", "StreamingAssets", file.path);
				System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
				System.IO.File.WriteAllText(path, file.content);
			}
			Host.AssetsPath = System.IO.Path.Combine(folder, "Assets");
		}

		public static int Logged(string text)
		{
			lock (Host.Logs)
				return Host.Logs.Count(line => line.Contains(text));
		}
	}
}
