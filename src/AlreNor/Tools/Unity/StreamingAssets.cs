/*
 * Reads files from Unity's StreamingAssets folder as text, bytes, JSON or asset bundles. Each load
 * runs as a coroutine through MainThreadExecutor and reports through a promise.
 * GetStreamingAssetPath gives plain file names an environment prefix, unless they contain a slash
 * or are one of two shared settings files; asset bundles are loaded without that prefix. Paths
 * holding '://' are fetched with UnityWebRequest, and others are read straight from disk. A JSON
 * object is stored as the first element of a one-item array, the layout SaveObject builds and
 * GetObject reads.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using RSG;

using UnityEngine;
using UnityEngine.Networking;
using Application = UnityEngine.Application;

using AlreNor.Services.GamingCloud;
using JSON = AlreNor.Libs.JSON;

namespace AlreNor.Tools.Unity
{
    public static class StreamingAssets
    {
        public static IPromise<string> GetFile(string pathInStreamingAsset, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            Promise<string> promise = new Promise<string>();

            MainThreadExecutor.ExecuteCoroutine(CoroutineLoadFile(pathInStreamingAsset, promise, environment));

            return promise;
        }

        static IEnumerator CoroutineLoadFile(string path, Promise<string> promise, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            path = GetStreamingAssetPath(path, environment);
            
            string filePath = Application.streamingAssetsPath + "/" + path;
            string result;

            // On some platforms, such as Android, streamingAssetsPath is a URL inside the package
            // that File cannot read, so it is fetched as a web request.
            if (filePath.Contains("://"))
            {
                UnityWebRequest www = UnityWebRequest.Get(filePath);
                yield return www.SendWebRequest();

                // Only a network error rejects here; otherwise the downloaded text is resolved as
                // is.
                if (www.isNetworkError)
                {
                    promise.Reject(new Exception("Cannot find " + filePath + "."));
                    yield break;
                }

                result = www.downloadHandler.text;
            }
            else
            {
                // A missing local file rejects with the full path in the message.
                if (!File.Exists(filePath))
                {
                    promise.Reject(new Exception("Cannot find " + filePath + "."));
                    yield break;
                }

                result = File.ReadAllText(filePath);
            }

            promise.Resolve(result);
        }

        public static IPromise<AssetBundle> GetAssetBundle(string pathInStreamingAsset)
        {
            Promise<AssetBundle> promise = new Promise<AssetBundle>();

            MainThreadExecutor.ExecuteCoroutine(CoroutineLoadAssetBundle(pathInStreamingAsset, promise));

            return promise;
        }

        static IEnumerator CoroutineLoadAssetBundle(string path, Promise<AssetBundle> promise)
        {
            // No environment prefix is applied here, unlike GetFile and GetFileBytes, and failure
            // is judged only by req.error.
            string uri = Application.streamingAssetsPath + "/" + path;
            WWW req = new UnityEngine.WWW(uri);
            yield return req;

            if(req.error != null)
            {
                promise.Reject(new Exception(req.error));
            }
            else
            {
                promise.Resolve(req.assetBundle);
            }
        }

        public static void WriteFile(string path, string content, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
        }
        public static void WriteFile(string path, byte[] content, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
        }

        /// <summary>
        /// Outside play mode, makes sure the folder of the unprefixed path exists and returns the
        /// full prefixed path; in play mode it returns null.
        /// </summary>
        static string GetFilePath(string path, WorkspaceSettings.ENVIRONMENT? environment)
        {
            if (Application.isPlaying)
            {
                return null; // Can't change file when application is playing on mobile device / Streaming Assets are read-only ressources
            }
            
            // Directory can not exist so we create a new directory.
            string fullPath = Application.streamingAssetsPath + "/" + path;
            // Cuts at the last '/', which fullPath always has, so a bare file name yields the
            // StreamingAssets folder itself.
            string pathToFolder = fullPath.Remove(fullPath.LastIndexOf('/'));
            if (pathToFolder != string.Empty && !Directory.Exists(pathToFolder))
            {
                Directory.CreateDirectory(pathToFolder);
            }

            path = GetStreamingAssetPath(path, environment);

            // Create a new path for the file
            return Application.streamingAssetsPath + "/" + path;
        }

        public static IPromise<JSON.JSONArray> GetArray(string path, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            // Parses the text as JSON and returns its root as an array; load failures come out as
            // a rejected promise of the array type.
            return GetFile(path, environment)
                .Then(jsonString => { return JSON.JSON.Parse(jsonString).AsArray; })
                .Catch(error => Promise<JSON.JSONArray>.Rejected(error));
        }

        public static IPromise<JSON.JSONObject> GetObject(string path, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            return GetArray(path, environment)
                .Then(jsonArray => jsonArray != null && jsonArray.Count > 0 ? jsonArray[0].AsObject : null);
        }

		public static void SaveArray(string path, JSON.JSONArray json, WorkspaceSettings.ENVIRONMENT? environment = null)
		{
			WriteFile(path, json.ToString(), environment);
		}

		public static void SaveObject(string path, JSON.JSONObject json, WorkspaceSettings.ENVIRONMENT? environment = null)
		{
            // Wraps the object in a one-element array, the layout GetObject expects.
            SaveArray(path, new JSON.JSONArray { json }, environment);
		}
        
        public static void RemoveFile(string path, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            // Uses the same prefix rule as the loaders; a missing file is skipped without error.
            path = GetStreamingAssetPath(path, environment);

            string filePath = Application.streamingAssetsPath + "/" + path;
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        static string GetStreamingAssetPath(string path, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            // Example: with a non-production environment E, 'items.json' becomes 'E_items.json',
            // using the enum member name. 'data/items.json' and 'symbols.json' stay unchanged, and
            // PRODUCTION never adds a prefix.
            if (!NeedProdKey(path, environment))
            {
                // If no value is assigned, we will default the prefix to be..
                if (!environment.HasValue)
                {
                    // When no environment is given, this falls back to
                    // WorkspaceSettings.GetEnvironment().
                    environment = WorkspaceSettings.GetEnvironment();
                }

                if (environment != WorkspaceSettings.ENVIRONMENT.PRODUCTION)
                {
                    path = environment + "_" + path;
                }
            }

            return path;
        }

        /// <summary>
        /// Returns true when the path must not be prefixed: any path with a slash, or either of the
        /// two shared file names.
        /// </summary>
        static bool NeedProdKey(string path, WorkspaceSettings.ENVIRONMENT? environment)
        {
            //If the path is /, the requested key no needs production
            return path.Contains("/") || "workspace_settings.json" == path || "symbols.json" == path;
        }

        #region LoadBin

        /// <summary>
        /// Same flow as GetFile, but resolves raw bytes for binary files.
        /// </summary>
        public static IPromise<byte[]> GetFileBytes(string pathInStreamingAsset, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            Promise<byte[]> promise = new Promise<byte[]>();

            MainThreadExecutor.ExecuteCoroutine(CoroutineLoadFileBytes(pathInStreamingAsset, promise, environment));

            return promise;
        }

        static IEnumerator CoroutineLoadFileBytes(string path, Promise<byte[]> promise, WorkspaceSettings.ENVIRONMENT? environment = null)
        {
            path = GetStreamingAssetPath(path, environment);

            string filePath = Application.streamingAssetsPath + "/" + path;
            byte[] result;

            if (filePath.Contains("://"))
            {
                UnityWebRequest www = UnityWebRequest.Get(filePath);
                yield return www.SendWebRequest();

                if (www.isNetworkError)
                {
                    promise.Reject(new Exception("Cannot find " + filePath + "."));
                    yield break;
                }

                // Takes the raw response bytes instead of decoded text.
                result = www.downloadHandler.data;
            }
            else
            {
                if (!File.Exists(filePath))
                {
                    promise.Reject(new Exception("Cannot find " + filePath + "."));
                    yield break;
                }

                result = File.ReadAllBytes(filePath);
            }

            promise.Resolve(result);
        }

        #endregion
    }
}
