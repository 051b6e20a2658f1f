using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.GamingCloud;
using AlreNor.Tools.Unity;
using UnityEngine;
using UnityHost;
using Xunit;
using Application = AlreNor.Services.GamingCloud.Application;

namespace Tests
{
	// Job 23: the server data layer (WorkspaceSettings, DataLoader, RequestHandler, APIResponse/AlreNorError).
	// Job 24: StreamingAssets files and Media sprites.
	public class DataLayerTests : GameTest
	{
		[Fact]
		public void DataLoaderReadsStreamingAssetsThenServesItsCache()
		{
			Assert.Equal("http://127.0.0.1:8080", Tk.Await(WorkspaceSettings.Get()).GetUrl(null));

			var apps = Tk.Await(DataLoader.GetList<Application>("/application/get", "application", cacheKey: "APPS", pathInStreamingAssets: "application.json"));
			Assert.Equal("snowboard-race", apps[0].Slug);

			bool atOnce = false;
			DataLoader.GetList<Application>("/application/get", "application", cacheKey: "APPS").Then(list => atOnce = list[0].Slug == "snowboard-race");
			Assert.True(atOnce);
		}

		[Fact]
		public void AnOfflineRouteRejectsUnlessStaleDataIsCached()
		{
			Assert.Equal("OFFLINE SELECTED", Tk.AwaitError(DataLoader.GetList<Application>("/application/get", "application", cacheKey: "APPS")).Message);

			DataCache.CacheList("APPS", new List<Application> { new Application(JSON.Parse("{\"slug\":\"old\"}").AsObject) }, 1);
			Thread.Sleep(5);
			Assert.Equal("old", Tk.Await(DataLoader.GetList<Application>("/application/get", "application", cacheKey: "APPS"))[0].Slug);
		}

		[Fact]
		public void APublicRouteReachesTheServerAndItsAnswerIsCached()
		{
			using (var server = new LocalServer("{\"status\":1,\"data\":{\"apps\":[{\"slug\":\"a\"},{\"slug\":\"b\"}]}}"))
			{
				var apps = Tk.Await(DataLoader.GetList<Application>("/public/apps", "apps", new JSONObject { { "page", 2 } }, "APPS"), 30);

				Assert.Equal(new[] { "a", "b" }, new[] { apps[0].Slug, apps[1].Slug });
				Assert.Equal("/snowboard-race/public/apps", server.Path);
				Assert.Contains("page=2", server.Form);
				Assert.Contains("language=en", server.Form);
				Assert.Equal("b", DataCache.GetList<Application>("APPS")[1].Slug);
			}
		}

		[Fact]
		public void AFailedAnswerRejectsWithTheServersError()
		{
			using (new LocalServer("{\"status\":0,\"errors\":[{\"code\":703,\"message\":\"Not enough coins\"}]}"))
			{
				var error = Assert.IsType<AlreNorError>(Tk.AwaitError(RequestHandler.Post("/public/buy"), 30));

				Assert.Equal(ERROR_STATUS.NOT_ENOUGH_COINS, error.Code);
				Assert.Equal("Not enough coins", error.Message);
			}
		}

		[Fact]
		public void ASilentServerTimesOutAfterTheSettingsTimeout()
		{
			using (new LocalServer(null))
				Assert.Equal("Request timeout", Tk.AwaitError(RequestHandler.Post("/public/ranks"), 60).Message);
		}

		[Fact]
		public void StreamingAssetsFilesAndMediaSpritesAreRead()
		{
			Assert.Equal("snowboard-race", (string)Tk.Await(StreamingAssets.GetObject("application.json"))["slug"]);
			Assert.StartsWith("Cannot find", Tk.AwaitError(StreamingAssets.GetFile("none.json")).Message);
			Tk.UseStreamingAssets(SaveFolder, ("medias/cdn.example/skins/pro.json", MediaFile(4, 2)));

			var sprite = Tk.Await(Media.GetSprite("https://cdn.example/skins/pro.png"));

			Assert.Equal(4, sprite.texture.width);
			Assert.Same(sprite, Media.GetLocalSprite("https://cdn.example/skins/pro.png"));
			Assert.StartsWith("Not allowed to download distant image", Tk.AwaitError(Media.GetSprite("https://cdn.example/skins/cat.png")).Message);
		}

		[Fact]
		public void FacebookPicturesAreKeptPerUser()
		{
			Tk.UseStreamingAssets(SaveFolder, ("medias/graph.facebook.com/42/picture.json", MediaFile(3, 3)));

			Assert.Equal(3, Tk.Await(Media.DownloadProfilePictureFacebook("42")).texture.width);
			Tk.AwaitError(Media.DownloadProfilePictureFacebook("7"));
		}

		// A cached image file as the toolkit writes it in StreamingAssets/medias.
		static string MediaFile(int width, int height)
		{
			var sprite = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), Vector2.zero);
			return new JSONArray { new CachedImage("type=large", sprite).ToJSON() }.ToString();
		}

		// The game server on this machine, at the port the workspace settings name (with a 1 s timeout): answers
		// every request with the given JSON (none: never answers) and keeps the path and form of the last one.
		sealed class LocalServer : IDisposable
		{
			readonly HttpListener listener = new HttpListener();
			readonly string answer;
			public string Path, Form;

			public LocalServer(string answer)
			{
				this.answer = answer;
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				listener.BeginGetContext(Answer, null);
				DataCache.CacheOne(WorkspaceSettings.CACHE_KEY, new WorkspaceSettings(JSON.Parse(
					"{\"environment\":\"PRODUCTION\",\"port\":" + port + ",\"request_timeout\":1000,\"urls\":{\"PRODUCTION\":\"http://127.0.0.1\"}}").AsObject));
			}

			void Answer(IAsyncResult result)
			{
				HttpListenerContext context;
				try { context = listener.EndGetContext(result); }
				catch (Exception) { return; }
				listener.BeginGetContext(Answer, null);
				using (var reader = new StreamReader(context.Request.InputStream))
					Form = WebUtility.UrlDecode(reader.ReadToEnd());
				Path = context.Request.Url.AbsolutePath;
				if (answer == null)
					return;
				var bytes = Encoding.UTF8.GetBytes(answer);
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}

			public void Dispose()
			{
				listener.Close();
			}
		}
	}
}
