using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using AlreNor.Libs.JSON;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.DevTools.Language;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame;
using AlreNor.Tools.Facebook;
using AlreNor.Tools.Unity;
using ServerStandIn;
using UnityHost;
using Xunit;

// The engine stand-in and the toolkit keep static state, as in Unity: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// Each test starts from a clean engine, an empty save folder and the repository's Assets folder.
	public abstract class GameTest : IDisposable
	{
		protected readonly string SaveFolder;

		protected GameTest()
		{
			SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(SaveFolder);
			Restart();
		}

		// The game quits and starts again on the same device: a clean engine and toolkit (their static
		// singletons, registries and queues), the saved PlayerPrefs kept.
		protected void Restart()
		{
			Host.Reset();
			Host.PrintLogs = false;
			Host.AssetsPath = Path.Combine(RepoRoot(), "Assets");
			Host.PersistentDataPath = SaveFolder;
			DataCache.IsInitiliazed = false;
			SetStatic(typeof(DataCache), "_keysToRemove", null);
			DataCache.ClearLists();
			SetStatic(typeof(DataSave), "_instance", null);
			SetStatic(typeof(DataSave), "_currentNbSet", 0);
			SetStatic(typeof(DataSave), "_lastPushDateTime", DateTime.Now);
			SetStatic(typeof(Session), "_instance", null);
			SetStatic(typeof(WorkspaceSettings), "_environment", null);
			SetStatic(typeof(ApplicationController), "_initPromise", null);
			SetStatic(typeof(ApplicationController), "<Application>k__BackingField", null);
			SetStatic(typeof(LocalizedTranslate), "_instance", null);
			SetStatic(typeof(PatchingApplier), "applied", false);
			ClearStatic(typeof(PatchingApplier), "registeredPatches");
			ClearStatic(typeof(EventDispatcher), "_listener");
			ClearStatic(typeof(EventListenerCenter), "Pools");
			ClearStatic(typeof(AlreNor.Services.GameTools.Sound.SoundManager), "_activeSounds");
			ClearStatic(typeof(MainThreadExecutor), "UpdateActions");
			ClearStatic(typeof(MainThreadExecutor), "LateUpdateActions");
			ClearStatic(typeof(AlreNor.Services.MetaGame.CrossPromotion.CrossPromotionManager), "CrossPromotionVideoPlayer");
			SetStatic(typeof(AdsCenter), "<Instance>k__BackingField", null);
			SetStatic(typeof(AdsCenter), "_initPromise", null);
			SetStatic(typeof(AnalyticsCenter), "_instance", null);
			SetStatic(typeof(GameEvents), "numberOfRetry", null);
			SetStatic(typeof(GameEvents), "sessionCount", 1);
			SetStatic(typeof(GameEvents), "lastOpenedMenuName", null);
			SetStatic(typeof(FbWraper), "instance", null);
			AlreNor.Services.MetaGame.Shop.ShopSDK.Reset();
			SetStatic(typeof(AlreNor.Services.MetaGame.Achievements.Model.AchievementsCatalogue), "Instance", null);
			SetStatic(typeof(AlreNor.Services.MetaGame.CrossPromotion.CrossPromotionController), "promotions", null);
			SetStatic(typeof(AlreNor.Services.MetaGame.HubApps.GlobalAppManager), "apps", null);
			SetStatic(typeof(AlreNor.Services.MetaGame.HubApps.GlobalAppManager), "thisApp", null);
			SetStatic(typeof(ABTesting), "Instance", new ABTesting());
			// The SDK stand-ins' own state, as on a fresh device.
			SetStatic(typeof(MoPubAndroid), "<IsSdkInitialized>k__BackingField", false);
			SetStatic(typeof(MoPubAndroid), "consentStatus", MoPubBase.Consent.Status.Unknown);
			ClearStatic(typeof(MoPubAndroid), "loadedAds");
			ClearStatic(typeof(MoPubAndroid), "banners");
			MoPubAndroid.IsGdprApplicable = null;
			SetStatic(typeof(ASCSDKInterface), "instance", null);
			SetStatic(typeof(Facebook.Unity.FB), "currentToken", null);
			foreach (var field in typeof(MoPubManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			{
				if (typeof(Delegate).IsAssignableFrom(field.FieldType))
					field.SetValue(null, null);
			}
			UnityEngine.Analytics.Analytics.enabled = true;
			foreach (var environment in MemberController.SESSIONS.Keys.ToList())
				MemberController.SESSIONS[environment] = new MemberSession(environment);
		}

		static void SetStatic(Type type, string name, object value)
		{
			type.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
		}

		static void ClearStatic(Type type, string name)
		{
			var collection = type.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
			collection.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(collection, null);
		}

		public virtual void Dispose()
		{
			Host.Reset();
			DataCache.ClearLists();
			try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
		}

		// The server stand-in (stubs/Server) on a free port of this machine.
		protected static GameServer StartServer()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			var server = new GameServer(RepoRoot(), port);
			server.Start();
			UseServerPort(port);
			return server;
		}

		// What the server stand-in keeps for this device's player under the key, once it is there.
		protected static JsonNode KeptForPlayer(GameServer server, string key)
		{
			Func<JsonNode> kept = () => { lock (server.State) return server.State["players"]["snowboard-race/" + Session.Instance.DeviceId]?[key]; };
			Host.RunUntil(() => { System.Threading.Thread.Sleep(1); return kept() != null; }, 60f);
			return kept();
		}

		// The workspace settings with another port, kept through a member's login (which clears the other cached data).
		protected static void UseServerPort(int port, int? requestTimeout = null)
		{
			var settings = Tk.Await(WorkspaceSettings.Get()).ToJSON();
			settings["port"] = port;
			if (requestTimeout != null)
				settings["request_timeout"] = requestTimeout.Value;
			DataCache.RemoveOne(WorkspaceSettings.CACHE_KEY);
			DataCache.CacheOne(WorkspaceSettings.CACHE_KEY, new WorkspaceSettings(settings), keepOnLogout: true);
		}

		// Above the test binaries, or (when they are built elsewhere, --artifacts-path) above this source file.
		static string RepoRoot([System.Runtime.CompilerServices.CallerFilePath] string source = "")
		{
			var dir = new DirectoryInfo(AppContext.BaseDirectory);
			while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Game.csproj")))
				dir = dir.Parent;
			if (dir == null)
				dir = new DirectoryInfo(Path.GetDirectoryName(source)).Parent;
			return dir.FullName;
		}
	}

	// Fills serialized fields as Unity's inspector does (the game keeps them private or internal to its assembly).
	public static class Inspector
	{
		static readonly Assembly Game = typeof(DataCache).Assembly;

		// Sets fields by name: Set(obj, "Name", value, "Other", value2...).
		public static T Set<T>(T target, params object[] namesAndValues)
		{
			for (int i = 0; i < namesAndValues.Length; i += 2)
			{
				var field = Field(target.GetType(), (string)namesAndValues[i]);
				var value = namesAndValues[i + 1];
				field.SetValue(target, field.FieldType.IsEnum && value is int ? Enum.ToObject(field.FieldType, value) : value);
			}
			return target;
		}

		public static object Get(object target, string name)
		{
			return Field(target.GetType(), name).GetValue(target);
		}

		// A new object of a [Serializable] class of the game (by short name), its fields set.
		public static object New(string typeName, params object[] namesAndValues)
		{
			return Set(Activator.CreateInstance(Type(typeName), true), namesAndValues);
		}

		// A List<T> of a type of the game (by short name) holding the items.
		public static IList List(string typeName, params object[] items)
		{
			var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(Type(typeName)));
			foreach (var item in items)
				list.Add(item);
			return list;
		}

		static Type Type(string name)
		{
			return Game.GetTypes().Single(t => t.Name == name);
		}

		static FieldInfo Field(Type type, string name)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				var field = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null)
					return field;
			}
			throw new MissingFieldException(type.Name, name);
		}
	}
}
