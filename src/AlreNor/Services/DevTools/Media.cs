/*
 * Resolves sprites, asset bundles and JSON files from layered caches. Sprites come from DataCache
 * in memory or from a JSON file under the "medias" streaming-assets folder; GetSprite rejects
 * instead of downloading when neither holds the image. Asset bundles are tried in memory, then
 * through a shared in-flight promise, then from streaming assets, then from the network. Each
 * loaded bundle's id is persisted in DataCache under ASSET_VERSIONS_CACHE_KEY. The static
 * dictionaries are process-wide shared state, and GetAssetBundle runs Init before the version map
 * is used.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.GamingCloud;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.Unity;
using RSG;
using UnityEngine;

namespace AlreNor.Services.DevTools
{
    public static class Media
    {
        private const string ASSET_VERSIONS_CACHE_KEY = "ASSET_VERSIONS_CACHE_KEY";
        internal const string PATH_TO_CACHED_MEDIAS = "medias";

        private static readonly Dictionary<string, IPromise<Sprite>> SPRITE_PROMISES = new Dictionary<string, IPromise<Sprite>>();
        /// <summary>
        /// Holds in-flight bundle loads keyed by asset key, so concurrent requests for one bundle
        /// share a single promise.
        /// </summary>
        private static readonly Dictionary<string, IPromise<AssetBundle>> ASSET_BUNDLE_PROMISES = new Dictionary<string, IPromise<AssetBundle>>();
        /// <summary>
        /// Holds bundles that are already loaded, keyed by asset key; these are returned at once
        /// without any I/O.
        /// </summary>
        private static readonly Dictionary<string, AssetBundle> ASSET_BUNDLES = new Dictionary<string, AssetBundle>();
        /// <summary>
        /// Maps each asset key to the asset id of the bundle last cached for it; every
        /// CacheAssetBundle call mirrors it to DataCache.
        /// </summary>
        private static readonly Dictionary<string, string> ASSET_BUNDLE_VERSIONS = new Dictionary<string, string>();
        private static readonly Dictionary<string, JSONObject> JSON_FILES = new Dictionary<string, JSONObject>();
        /// <summary>
        /// FIFO queue of pending sprite downloads; the entry at index 0 is the download currently
        /// running.
        /// </summary>
        private static readonly List<System.Func<IPromise<Sprite>>> DOWNLOAD_POOL = new List<System.Func<IPromise<Sprite>>>();

        private static bool _initialized;

        /// <summary>
        /// Loads the persisted key-to-id map from DataCache once per process; the flag makes every
        /// later call return at once.
        /// </summary>
        private static void Init()
        {
            if (_initialized) return;

            _initialized = true;

            ASSET_BUNDLE_VERSIONS.Clear();

            JSONObject assetBundleVersionsJson = DataCache.GetJSONObject(ASSET_VERSIONS_CACHE_KEY);

            if (assetBundleVersionsJson != null)
            {
                foreach (string key in assetBundleVersionsJson.Keys)
                {
                    // Each value is cast to string; these are the entries CacheAssetBundle wrote
                    // through ConvertToJSON.
                    ASSET_BUNDLE_VERSIONS.Add(key, (string)assetBundleVersionsJson[key]);
                }
            }
        }

        public static IPromise<Sprite> GetSprite(string url, bool noStreamingAssetsCache = false, bool noDataCache = false)
        {
            if (url == null)
                return Promise<Sprite>.Rejected(new System.Exception("Missing url"));

            // Rewrites one host spelling into the other, so both forms of a URL produce the same
            // sprite id and cache entry.
            url = url.Replace("s3-eu-west-1.amazonaws.com/api.studio.example", "s3.api.studio.example");
            url = url.Replace("s3-eu-west-1.amazonaws.com/stage.api.studio.example", "s3.stage.api.studio.example");

            Tuple<string, string> splittedURL = GetSplittedURL(url);

            if (splittedURL == null)
                return Promise<Sprite>.Rejected(new System.Exception("Wrong url : " + url));

            // The sprite id is the URL without scheme, query and file extension, so URLs that
            // differ only in their query share one id.
            string spriteId = splittedURL.Item1;

            // Only local copies are used: a missing cached image becomes a rejection, not a
            // download.
            return LoadLocalSprite(spriteId).Then(cachedImage =>
                cachedImage != null
                    ? Promise<Sprite>.Resolved(cachedImage.GetSprite())
                    : Promise<Sprite>.Rejected(new System.Exception("Not allowed to download distant image: " + url)));
        }

        /// <summary>
        /// Checks DataCache first, then reads "medias/&lt;id&gt;.json" from streaming assets. If
        /// found, it rebuilds the CachedImage and stores it in DataCache, so the next call is
        /// served from memory. Any read failure resolves to null instead of rejecting, so callers
        /// must test for null.
        /// </summary>
        public static IPromise<CachedImage> LoadLocalSprite(string spriteId)
        {
            if (spriteId == null)
                return null;

            var cachedImage = DataCache.GetOne<CachedImage>(spriteId);
            if (cachedImage != null)
                return Promise<CachedImage>.Resolved(cachedImage);

            return StreamingAssets.GetObject(GetSpritePath(spriteId)).Then(cachedImageJSON =>
            {
                cachedImage = cachedImageJSON != null ? new CachedImage(cachedImageJSON) : null;

                if (cachedImage != null)
                {
                    DataCache.CacheOne(spriteId, cachedImage, -1);
                }

                return Promise<CachedImage>.Resolved(cachedImage);
            }).Catch(error => Promise<CachedImage>.Resolved(null));
        }

        /// <summary>
        /// Synchronous variant that looks only in DataCache. It never reads streaming assets, so it
        /// returns null for an image LoadLocalSprite has not loaded yet.
        /// </summary>
        public static Sprite GetLocalSprite(string url)
        {
            Tuple<string, string> splittedURL = GetSplittedURL(url);
            if (splittedURL == null)
                return null;
            var cachedImage = DataCache.GetOne<CachedImage>(splittedURL.Item1);
            if (cachedImage != null)
            {
                return cachedImage.GetSprite();
            }

            return null;
        }

        /// <summary>
        /// Stores the sprite under its URL-derived id and keeps the query string in the
        /// CachedImage. The two flags skip the streaming-assets file and the memory cache
        /// respectively. A null sprite returns null and nothing is cached.
        /// </summary>
        private static Sprite CacheImage(string url, Sprite sprite, bool noStreamingAssetsCache, bool noDataCache)
        {
            if (sprite == null)
                return null;

            Tuple<string, string> splittedURL = GetSplittedURL(url);
            var spriteId = splittedURL.Item1;

            var cachedImage = new CachedImage(splittedURL.Item2, sprite);

            if (!noDataCache)
            {
                DataCache.CacheOne(spriteId, cachedImage, -1);
            }

            if (!noStreamingAssetsCache)
            {
                StreamingAssets.SaveObject(GetSpritePath(spriteId), cachedImage.ToJSON());
            }

            return sprite;
        }

        /// <summary>
        /// Removes the image from both the memory cache and the streaming-assets file; the URL must
        /// contain "://" for GetSplittedURL to yield an id.
        /// </summary>
        public static void RemoveImage(string url)
        {
            var spriteId = GetSplittedURL(url).Item1;
            DataCache.RemoveOne(spriteId);
            StreamingAssets.RemoveFile(GetSpritePath(spriteId));
        }

        //Ensure that only one sprite is downloaded at a time
        private static IPromise<Sprite> DownloadInPool(string url)
        {
            // The promise is created up front, so it can be returned even while the request is
            // still waiting in the queue.
            var promise = new Promise<Sprite>();

            System.Func<IPromise<Sprite>> action = () =>
                {
                    MainThreadExecutor.ExecuteCoroutine(DownloadSpriteCoroutine(url, promise));
                    return promise;
                }
                ;

            // The request starts at once only when the queue was empty; otherwise ContinuePool
            // starts it after the requests ahead of it resolve.
            DOWNLOAD_POOL.Add(action);

            if (DOWNLOAD_POOL.Count == 1)
            {
                ContinuePool(action);
            }

            return promise;
        }

        /// <summary>
        /// Runs the head action; when its promise resolves, it drops the head and starts the new
        /// head. This makes downloads run one after another, in the order they were queued.
        /// </summary>
        private static void ContinuePool(System.Func<IPromise<Sprite>> action)
        {
            action().Then(a =>
            {
                DOWNLOAD_POOL.RemoveAt(0);
                if (DOWNLOAD_POOL.Count > 0)
                {
                    ContinuePool(DOWNLOAD_POOL[0]);
                }
            });
        }

        /// <summary>
        /// Waits for the WWW request. It rejects with the request's error text, or wraps the whole
        /// texture in a sprite whose pivot is Vector2.zero, the bottom-left corner.
        /// </summary>
        private static IEnumerator DownloadSpriteCoroutine(string url, Promise<Sprite> promise)
        {
            var www = new WWW(url);

            yield return www;

            if (www.error != null)
            {
                promise.Reject(new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, www.error));
                yield break;
            }

            var newTexture = www.texture;

            promise.Resolve(
                Sprite.Create(
                    newTexture,
                    new Rect(0f, 0f, newTexture.width, newTexture.height),
                    Vector2.zero));
        }

        public static IPromise<Sprite> DownloadProfilePicture(string url)
        {
            return GetSprite(url);
        }

        public static IPromise<Sprite> DownloadProfilePictureFacebook(string facebookId)
        {
            // Builds the large-size profile picture URL for the given id; like every URL here, it
            // only resolves if the image is already cached locally.
            return GetSprite("https://graph.facebook.com/" + facebookId + "/picture?type=large");
        }

        private static Tuple<string, string> GetSplittedURL(string url)
        {
            if (url == null || !url.Contains("://"))
                return null;

            url = url.Split(new[] { "://" }, System.StringSplitOptions.None)[1];

            string[] splittedURL = url.Split('?');

            int extensionIndex = splittedURL[0].LastIndexOf('.');
            string spriteId = extensionIndex > splittedURL[0].LastIndexOf('/') ? splittedURL[0].Remove(extensionIndex) : splittedURL[0];
            string parameters = splittedURL.Length > 1 ? splittedURL[1] : string.Empty;

            return Tuple.Create(spriteId, parameters);
        }

        /// <summary>
        /// Example: id "h/img/a" maps to "medias/h/img/a.json".
        /// </summary>
        private static string GetSpritePath(string spriteId)
        {
            return PATH_TO_CACHED_MEDIAS + "/" + spriteId + ".json";
        }

        public static IPromise<AssetBundle> GetAssetBundle(string url)
        {
            if (url == null)
                return Promise<AssetBundle>.Rejected(new System.Exception("Missing url"));

            url = url.Replace("s3-eu-west-1.amazonaws.com/api.studio.example", "s3.api.studio.example");
            url = url.Replace("s3-eu-west-1.amazonaws.com/stage.api.studio.example", "s3.stage.api.studio.example");

            // Init must run before the version map is touched by CacheAssetBundle below.
            Init();

            Tuple<string, string> infos = GetAssetBundleInfos(url);

            string assetKey = infos.Item1;
            string assetId = infos.Item2;
            string assetName = assetKey.Split('/').Last();

            if (ASSET_BUNDLES.ContainsKey(assetKey))
            {
                return Promise<AssetBundle>.Resolved(ASSET_BUNDLES[assetKey]);
            }

            // Returning the stored promise makes a second request wait for the load already under
            // way instead of starting another.
            if (ASSET_BUNDLE_PROMISES.ContainsKey(assetKey))
            {
                return ASSET_BUNDLE_PROMISES[assetKey];
            }

            bool cachedFromInternet = false;

            // Network fallback. On success it caches the bundle and sets the flag; on failure it
            // drops the in-flight entry so a later call can try again.
            System.Func<IPromise<AssetBundle>> getFromInternet = delegate
            {
                IPromise<AssetBundle> data = DownloadAssetBundle(url, assetId);
                data.Then(assetBundle =>
                {
                    CacheAssetBundle(assetKey, assetId, assetBundle);
                    cachedFromInternet = true;
                    return assetBundle;
                }).Catch(error => ASSET_BUNDLE_PROMISES.Remove(assetKey));

                return data;
            };

            // Tries the cached copy at "medias/<key>/<id>.assetbundle", then a bundle shipped
            // under "AssetBundles/Android/<name>.assetbundle". It falls to the network only when
            // both fail or yield null. The promise is stored before the method returns, which lets
            // concurrent callers share it.
            ASSET_BUNDLE_PROMISES[assetKey] = StreamingAssets.GetAssetBundle(PATH_TO_CACHED_MEDIAS + "/" + assetKey + "/" + assetId + ".assetbundle").Catch(a => StreamingAssets.GetAssetBundle("AssetBundles/Android/" + assetName + ".assetbundle")).Then(assetBundle =>
            {
                if (assetBundle == null)
                    return Promise<AssetBundle>.Rejected(new System.Exception("Failed to fetch the assetbundle because it was already cached"));

                if (!cachedFromInternet)
                {
                    CacheAssetBundle(assetKey, assetId, assetBundle);
                }

                return Promise<AssetBundle>.Resolved(assetBundle);
            }).Catch(error =>
            {
                return getFromInternet();
            });

            return ASSET_BUNDLE_PROMISES[assetKey];
        }

        private static IPromise<AssetBundle> DownloadAssetBundle(string url, string assetId)
        {
            var promise = new Promise<AssetBundle>();
            MainThreadExecutor.ExecuteCoroutine(DownloadAssetBundleCoroutine(url, assetId, promise));
            return promise;
        }

        /// <summary>
        /// Polls every 0.01 s until Unity's cache is ready, then loads through that cache using a
        /// version number derived from the asset id.
        /// </summary>
        private static IEnumerator DownloadAssetBundleCoroutine(string url, string assetId, Promise<AssetBundle> promise)
        {
            while (!Caching.ready)
            {
                yield return new WaitForSeconds(0.01f);
            }

            // The version is the first four bytes of the MD5 of the asset id, read as an int. The
            // same id therefore reuses the cached download, and a new id forces a fresh one.
            int version = System.BitConverter.ToInt32(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(assetId)), 0);

            var www = WWW.LoadFromCacheOrDownload(url, version);
            try
            {
                yield return www;

                // A request with no error but no bundle is also rejected; the error text may then
                // be empty.
                if (!string.IsNullOrEmpty(www.error) || www.assetBundle == null)
                {
                    promise.Reject(new System.Exception(www.error));
                    yield break;
                }

                promise.Resolve(www.assetBundle);
            }
            finally
            {
                Debug.Log("DownloadAssetBundleCoroutine error!");
            }
        }

        /// <summary>
        /// Updates the in-memory bundle and version maps, then writes the whole version map back to
        /// DataCache so Init can reload the ids after a restart.
        /// </summary>
        private static void CacheAssetBundle(string assetKey, string assetId, AssetBundle assetBundle)
        {
            ASSET_BUNDLES[assetKey] = assetBundle;
            ASSET_BUNDLE_VERSIONS[assetKey] = assetId;
            DataCache.CacheJSONObject(ASSET_VERSIONS_CACHE_KEY, ASSET_BUNDLE_VERSIONS.ConvertToJSON());
        }

        /// <summary>
        /// The last path segment without its extension is the asset id, and everything before the
        /// last slash is the asset key.
        /// </summary>
        public static Tuple<string, string> GetAssetBundleInfos(string url)
        {
            string urlWithoutFormat = GetSplittedURL(url).Item1;
            string[] splittedUrl = urlWithoutFormat.Split('/');
            string assetId = splittedUrl[splittedUrl.Length - 1];
            return Tuple.Create(urlWithoutFormat.Remove(urlWithoutFormat.LastIndexOf('/')), assetId);
        }

        /// <summary>
        /// Unload(true) also unloads objects already loaded from the bundle. The Unity download
        /// cache is cleared for the key even when no bundle is loaded in memory.
        /// </summary>
        public static void RemoveAssetBundleVersionName(string assetKey)
        {
            if (ASSET_BUNDLES.ContainsKey(assetKey))
            {
                ASSET_BUNDLES[assetKey].Unload(true);
                ASSET_BUNDLES.Remove(assetKey);
            }
            Caching.ClearAllCachedVersions(assetKey);
        }

        /// <summary>
        /// Looks for a cached copy at "medias/&lt;key&gt;/&lt;id&gt;.json" in streaming assets. If
        /// reading it fails, it downloads the URL and saves the result there for the next call. The
        /// URL is split like an asset-bundle URL, so it needs at least one slash after the host.
        /// </summary>
        public static IPromise<JSONObject> GetJSONFile(string url)
        {
            if (JSON_FILES.ContainsKey(url))
            {
                return Promise<JSONObject>.Resolved(JSON_FILES[url]);
            }

            Tuple<string, string> infos = GetAssetBundleInfos(url);

            string assetBundleName = infos.Item1;
            string assetId = infos.Item2;

            string path = PATH_TO_CACHED_MEDIAS + "/" + assetBundleName + "/" + assetId + ".json";

            return StreamingAssets.GetObject(path).Catch(err =>
            {
                return DownloadJSONFileFromInternet(url).Then(result =>
                {
                    StreamingAssets.SaveObject(path, result);
                    return result;
                });
            });
        }

        private static IPromise<JSONObject> DownloadJSONFileFromInternet(string url)
        {
            var promise = new Promise<JSONObject>();
            MainThreadExecutor.ExecuteCoroutine(DownloadJSONFileCorountine(url, promise));
            return promise;
        }

        /// <summary>
        /// Rejects with the request error, or when the text does not parse to a JSON object (a
        /// top-level array, for example); otherwise it resolves with the object.
        /// </summary>
        private static IEnumerator DownloadJSONFileCorountine(string url, Promise<JSONObject> promise)
        {
            var www = new WWW(url);
            try
            {
                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    promise.Reject(new System.Exception(www.error));
                    yield break;
                }

                JSONNode jsonNode = JSON.Parse(www.text);

                if (jsonNode != null)
                {
                    JSONObject result = jsonNode.AsObject;
                    if (result != null)
                    {
                        promise.Resolve(result);
                        yield break;
                    }
                }

                promise.Reject(new System.Exception("Fail decode text to "+nameof(JSONObject)+" format."));
            }
            finally
            {
                Debug.Log("DownloadJSONFileCorountine error!");
            }
        }
    }
}
