/*
 * Tests of DataSave and DataCache over PlayerPrefs: values read back after Restart, values pulled
 * from the server, defaults for missing keys, lifetimes, the logout purge, and writes made from
 * other threads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.MetaGame;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 22: the local cache with lifetimes (DataCache) and the game save (DataSave) over PlayerPrefs.
	public class CacheAndSaveTests : GameTest
	{
		[Fact]
		public void SavedValuesAreReadBackAfterARestart()
		{
			DataSave.Set("money", 120);
			DataSave.Set("challenge_history", new List<string> { "coin", "flip" });
			// Each DataSave key is kept in PlayerPrefs under "Game_user_data_" plus the key, as
			// JSON text holding a "value" field.
			Assert.Contains("\"value\"", PlayerPrefs.GetString("Game_user_data_money", null));

			Restart();

			Assert.True(DataSave.Exist("money"));
			Assert.Equal(120, DataSave.Get<int>("money"));
			Assert.Equal(new List<string> { "coin", "flip" }, DataSave.Get<List<string>>("challenge_history"));
			DataSave.Clear("money");
			Assert.False(DataSave.Exist("money"));
			DataSave.Set("wincount", 1);
			// ClearCache also drops challenge_history, set before the restart, not only keys
			// written since.
			DataSave.ClearCache();
			Assert.False(DataSave.Exist("challenge_history"));
		}

		// Pull brings the values that the server keeps for this player into the save.
		[Fact]
		public void PullBringsTheServersValuesIntoTheSave()
		{
			using (var server = StartServer())
			{
				// The server keeps the player's values under "snowboard-race/" plus the device id,
				// inside custom_user_data.
				server.State["players"]["snowboard-race/" + Session.Instance.DeviceId] = JsonNode.Parse(@"{""custom_user_data"": {""best"": 42, ""skins"": [""pro""]}}");

				Tk.Await(DataSave.Pull(), 60);

				Assert.Equal(42, DataSave.Get<int>("best"));
				Assert.Equal(new List<string> { "pro" }, DataSave.Get<List<string>>("skins"));
			}
		}

		[Fact]
		public void AMissingKeyThrowsUnlessADefaultIsGiven()
		{
			// Without a default a missing key throws UndefinedKeyException; with a default of 3
			// the call returns 3.
			Assert.Throws<UndefinedKeyException>(() => DataSave.Get<int>("wincount"));
			Assert.Equal(3, DataSave.Get("wincount", 3));
		}

		[Fact]
		public void AValueWithALifetimeRunsOutAndOneWithoutStays()
		{
			// "offer" gets a lifetime of 50 and is gone after the 80 ms sleep; "level" has no
			// lifetime and stays.
			DataCache.CacheValue("offer", 5, 50);
			DataCache.CacheValue("level", 6);
			Assert.Equal(5, DataCache.GetValue("offer").AsInt);

			Thread.Sleep(80);

			Assert.Null(DataCache.GetValue("offer"));
			Assert.Equal(6, DataCache.GetValue("level").AsInt);
		}

		[Fact]
		public void LogoutPurgeRemovesOnlyKeysNotKeptEvenAfterARestart()
		{
			DataCache.CacheValue("UserSession", 1);
			DataCache.CacheValue("settings", 2, keepOnLogout: true);
			// The restart comes between caching and purging, so the keepOnLogout mark must be read
			// back from storage for "settings" to survive RemoveAll.
			Restart();

			DataCache.RemoveAll();

			Assert.False(DataCache.HasDataKey("UserSession"));
			Assert.Equal(2, DataCache.GetValue("settings").AsInt);
		}

		[Fact]
		public void AWriteFromAnotherThreadReachesPlayerPrefsOnTheNextUpdate()
		{
			var worker = new Thread(() => DataCache.CacheValue("score", 3));
			worker.Start();
			worker.Join();
			Assert.False(PlayerPrefs.HasKey("Game_score"));

			// The write from the worker thread reaches PlayerPrefs only once Host.Step runs an
			// update.
			Host.Step();

			Assert.True(PlayerPrefs.HasKey("Game_score"));
		}

		// Two threads cache at once: every value is there to read.
		[Fact]
		public void ValuesCachedFromTwoThreadsAtOnceAreAllKept()
		{
			// Two long-running tasks write 20000 keys each, "a0" to "a19999" and "b0" to "b19999";
			// the wait lasts up to 60 s, and not one key may be missing.
			var writes = Task.WhenAll(new[] { "a", "b" }.Select(name => Task.Factory.StartNew(() => { for (int i = 0; i < 20000; i++) DataCache.CacheValue(name + i, i); }, TaskCreationOptions.LongRunning)));
			SpinWait.SpinUntil(() => writes.IsCompleted, 60000);

			Assert.Equal(0, Enumerable.Range(0, 20000).Count(i => DataCache.GetValue("a" + i) == null || DataCache.GetValue("b" + i) == null));
		}
	}
}
