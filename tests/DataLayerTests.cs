/*
 * These tests cover the server data layer and local files. A list is loaded by route, with a
 * bundled StreamingAssets file as a fallback, and is stored under a cache key that later reads
 * use. The request handler and the request pool reject with the server's error or a timeout
 * message. StreamingAssets files, cached media sprites and asset bundles are read from the save
 * folder. Tests that need a server open one with StartServer inside a using block, so it is
 * disposed at the end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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
			// The workspace URL resolves to the local address that the server tests below depend
			// on.
			Assert.Equal("http://127.0.0.1:8080", Tk.Await(WorkspaceSettings.Get()).GetUrl(null));

			// Because pathInStreamingAssets is given, this read can be answered from the bundled
			// application.json, and the list is stored under the key APPS.
			var apps = Tk.Await(DataLoader.GetList<Application>("/application/get", "application", cacheKey: "APPS", pathInStreamingAssets: "application.json"));
			Assert.Equal("snowboard-race", apps[0].Slug);

			// This read passes no file, and the Then callback has already run when the call
			// returns, which shows that the cached APPS list is served without waiting.
			bool atOnce = false;
			DataLoader.GetList<Application>("/application/get", "application", cacheKey: "APPS").Then(list => atOnce = list[0].Slug == "snowboard-race");
			Assert.True(atOnce);
		}

		[Fact]
		public void AnOfflineRouteRejectsUnlessStaleDataIsCached()
		{
			// With nothing cached under APPS and no bundled file, this route rejects with the
			// offline message.
			Assert.Equal("OFFLINE SELECTED", Tk.AwaitError(DataLoader.GetList<Application>("/application/get", "application", cacheKey: "APPS")).Message);

			// The entry is cached with a lifetime of 1, and the short sleep puts it past that
			// lifetime. The next read shows that stale data still answers instead of the offline
			// error.
			DataCache.CacheList("APPS", new List<Application> { new Application(JSON.Parse("{\"slug\":\"old\"}").AsObject) }, 1);
			Thread.Sleep(5);
			Assert.Equal("old", Tk.Await(DataLoader.GetList<Application>("/application/get", "application", cacheKey: "APPS"))[0].Slug);
		}

		// A public route reaches the server stand-in, and its answer is cached.
		[Fact]
		public void APublicRouteReachesTheServerAndItsAnswerIsCached()
		{
			using (StartServer())
			{
				// The body sends format "popup", "applications" is the field read from the answer,
				// and the result is cached under APPS.
				var apps = Tk.Await(DataLoader.GetList<Application>("/public/cross_promotion/get/config", "applications", new JSONObject { { "format", "popup" } }, "APPS"), 60);

				Assert.Equal("ski-jump", apps.Single().Slug);
				Assert.Equal("ski-jump", DataCache.GetList<Application>("APPS").Single().Slug);
			}
		}

		[Fact]
		public void AFailedAnswerRejectsWithTheServersError()
		{
			using (StartServer())
			{
				// An unknown route rejects with an AlreNorError that carries the server's status
				// code and message, not a generic exception.
				var error = Assert.IsType<AlreNorError>(Tk.AwaitError(RequestHandler.Post("/public/buy"), 60));

				Assert.Equal(ERROR_STATUS.PAGE_NOT_FOUND, error.Code);
				Assert.Equal("No route /public/buy", error.Message);
			}
		}

		// A pooled request to a public route is sent when the pool is flushed (here the server refuses it).
		[Fact]
		public void AFlushSendsAPooledPublicRequest()
		{
			using (StartServer())
			{
				var pool = new RequestsPool();
				pool.AddRequest(new APIRequest("/public/buy"));

				Assert.Equal("No route /public/buy", Tk.AwaitError(pool.Flush(), 60).Message);
			}
		}

		// A server that takes the request and never answers (with a 1 s timeout).
		[Fact]
		public void ASilentServerTimesOutAfterTheSettingsTimeout()
		{
			// Binding port 0 takes any free loopback port. This listener accepts connections but
			// never replies, so only the 1000 timeout set on the next line can end the request.
			var silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			UseServerPort(((IPEndPoint)silent.LocalEndpoint).Port, 1000);

			Assert.Equal("Request timeout", Tk.AwaitError(RequestHandler.Post("/public/ranks"), 60).Message);
			silent.Stop();
		}

		[Fact]
		public void StreamingAssetsFilesAndMediaSpritesAreRead()
		{
			Assert.Equal("snowboard-race", (string)Tk.Await(StreamingAssets.GetObject("application.json"))["slug"]);
			Assert.StartsWith("Cannot find", Tk.AwaitError(StreamingAssets.GetFile("none.json")).Message);
			// Media files are stored under medias/ followed by the image URL's host and path, with
			// .json in place of .png. The STAGE_ prefix marks a file that belongs to the STAGE
			// environment.
			Tk.UseStreamingAssets(SaveFolder, ("medias/cdn.example/skins/pro.json", MediaFile(4, 2)), ("STAGE_old.json", "[]"));
			// Removing old.json for STAGE deletes STAGE_old.json, so the read that follows fails.
			StreamingAssets.RemoveFile("old.json", WorkspaceSettings.ENVIRONMENT.STAGE);
			Assert.StartsWith("Cannot find", Tk.AwaitError(StreamingAssets.GetFile("old.json", WorkspaceSettings.ENVIRONMENT.STAGE)).Message);

			var sprite = Tk.Await(Media.GetSprite("https://cdn.example/skins/pro.png"));

			// The width comes from MediaFile(4, 2).
			Assert.Equal(4, sprite.texture.width);
			// After the download, the local lookup returns the very same sprite instance.
			Assert.Same(sprite, Media.GetLocalSprite("https://cdn.example/skins/pro.png"));
			// There is no cached file for this image, and the remote download is refused.
			Assert.StartsWith("Not allowed to download distant image", Tk.AwaitError(Media.GetSprite("https://cdn.example/skins/cat.png")).Message);
		}

		// A bundle whose download failed is downloaded again when it is asked for again; a form file made from a
		// texture without a name carries a PNG.
		[Fact]
		public void AFailedBundleDownloadIsTriedAgainAndATextureFormFileIsAPng()
		{
			// Nothing listens on port 1, so the first download fails.
			const string url = "http://127.0.0.1:1/media/skins/board.assetbundle";
			Tk.AwaitError(Media.GetAssetBundle(url), 60);
			// The bundle is registered only after the failure. Getting the same instance on the
			// second request shows that the failure was not kept and the download was tried again.
			var bundle = MediaHost.RegisterAssetBundle(url);

			Assert.Same(bundle, Tk.Await(Media.GetAssetBundle(url), 60));
			Assert.Equal("image/png", new FormFile(new Texture2D(2, 2)).MimeType);
		}

		[Fact]
		public void AQueryStringEscapesItsValues()
		{
			// In the value, a space becomes %20, & becomes %26 and = becomes %3D.
			Assert.Equal("https://store.example/app?site_id=Snow%20%26%20Ice%3D1", AlreNor.Tools.NET.WebRequest.BuildQueryString("https://store.example/app", new JSONObject { { "site_id", "Snow & Ice=1" } }));
		}

		[Fact]
		public void FacebookPicturesAreKeptPerUser()
		{
			// The cached picture is stored per user id, so user 42 reads it and user 7 has no file
			// and rejects.
			Tk.UseStreamingAssets(SaveFolder, ("medias/graph.facebook.com/42/picture.json", MediaFile(3, 3)));

			Assert.Equal(3, Tk.Await(Media.DownloadProfilePictureFacebook("42")).texture.width);
			Tk.AwaitError(Media.DownloadProfilePictureFacebook("7"));
		}

		// A cached image file as the toolkit writes it in StreamingAssets/medias.
		static string MediaFile(int width, int height)
		{
			// The sprite covers the whole texture with its pivot at zero. It is saved as a
			// one-element JSON array holding a CachedImage keyed "type=large".
			var sprite = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), Vector2.zero);
			return new JSONArray { new CachedImage("type=large", sprite).ToJSON() }.ToString();
		}
	}
}
