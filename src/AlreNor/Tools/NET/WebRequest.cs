/*
 * Promise-based HTTP helpers that return parsed JSON or text. GET uses a WebClient with a
 * completion callback; POST, text download and JSON download run as coroutines handed to
 * MainThreadExecutor, each settling the promise it receives once the request ends.
 * BuildQueryString appends escaped key/value pairs to a URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

using UnityEngine.Networking;
using RSG;

using AlreNor.Services.DevTools.Request;
using AlreNor.Tools.Unity;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Libs.JSON;
using JSON = AlreNor.Libs.JSON;

namespace AlreNor.Tools.NET
{
    public static class WebRequest
    {
        public static IPromise<JSONNode> GetRequest(string url)
        {
            Promise<JSONNode> promise = new Promise<JSONNode>();

            WebClient client = new WebClient();
            // The handler settles the promise once and disposes the client on both the error and
            // the success path.
            client.DownloadStringCompleted += (s, ev) =>
            {
                if (ev.Error != null)
                {
                    promise.Reject(ev.Error);
                }
                else
                {
                    JSONNode json = JSON.JSON.Parse(ev.Result);
                    promise.Resolve(json);
                }
                client.Dispose();
            };
            // Starts the download and returns at once; the promise settles later in the completion
            // handler.
            client.DownloadStringAsync(new Uri(url));

            return promise;
        }

        public static IPromise<JSONNode> PostRequest(string url, JSONObject parameters, int requestTimeout = 5000, FormFile file = null)
        {
            WWWForm form = new WWWForm();
            // A file is sent as a binary field named file, with its own name and MIME type.
            if (file != null)
            {
                form.AddBinaryData("file", file.Bytes, file.Name, file.MimeType);
                form.headers["Content-Type"] = "multipart/form-data";
            }

            if (parameters == null)
            {
                parameters = new JSONObject();
            }

            //UnityWebRequest create an error if the form has zero parameters
            if (parameters.Count == 0)
            {
                // This writes into the caller's JSONObject when one was passed, so the placeholder
                // field stays in it afterwards.
                parameters.Add("Fill", "Empty");
            }

            foreach (string key in parameters.Keys)
            {
                // Each value is sent as its Stringified form, so every field is posted as text.
                form.AddField(key, parameters[key].Stringified);
            }

            Promise<JSONNode> promise = new Promise<JSONNode>();

            // The promise is returned immediately and settled by PostRequestCoroutine.
            MainThreadExecutor.ExecuteCoroutine(PostRequestCoroutine(url, form, promise, requestTimeout));

            return promise;
        }

        public static IPromise<string> DownloadTextFile(string url)
        {
            var promise = new Promise<string>();
            MainThreadExecutor.ExecuteCoroutine(DownloadTextFileCoroutine(url, promise));
            return promise;
        }

        public static IPromise<JSONObject> DownloadJSON(string url)
        {
            return DownloadTextFile(url).Then(content =>
            {
                // The whole downloaded text is logged before parsing.
                ShellLog.Log(ShellLog.LogSource.Web, "Content : " + content);
                var data = JSON.JSON.Parse(content);
                // A null parse result rejects with the URL in the message; otherwise the root node
                // is returned as an object.
                if (data != null)
                {
                    return Promise<JSONObject>.Resolved(data.AsObject);
                }
                return Promise<JSONObject>.Rejected(new SystemException("Can't parse content at url : " + url));
            });
        }

        static IEnumerator PostRequestCoroutine(string url, WWWForm form, Promise<JSONNode> promise, int requestTimeout = 5000)
        {
            UnityWebRequest www = UnityWebRequest.Post(url, form);
            try
            {
                // requestTimeout is in milliseconds and UnityWebRequest.timeout is in whole
                // seconds, rounded up: 5000 gives 5, 1500 gives 2.
                www.timeout = (int)Math.Ceiling(requestTimeout / 1000.0);
                yield return www.SendWebRequest();

                if (www.isNetworkError || www.isHttpError)
                {
                    promise.Reject(new Exception(www.error));
                }
                else
                {
                    JSONNode json = JSON.JSON.Parse(www.downloadHandler.text);
                    promise.Resolve(json);
                }
            }
            finally
            {
                Debug.Log("PostRequestCoroutine error");
            }
        }

        static IEnumerator PostRequestCoroutineEditor(string url, WWWForm form, Promise<JSONNode> promise)
        {
            WWW www = new WWW(url, form);
            try
            {
                while (!www.isDone)
                {
                    yield return null;
                }

                if (!string.IsNullOrEmpty(www.error))
                {
                    promise.Reject(new Exception(www.error));
                }
                else
                {
                    JSONNode json = JSON.JSON.Parse(www.text);
                    promise.Resolve(json);
                }
            }
            finally
            {
                Debug.Log("PostRequestCoroutineEditor error");
            }
        }

        static IEnumerator DownloadTextFileCoroutine(string url, Promise<string> promise)
        {
            WWW www = new WWW(url);
            yield return www;
            if (www.error != null || string.IsNullOrEmpty(www.text))
                promise.Reject(new SystemException(www.error));
            else
                promise.Resolve(www.text);
        }


        public static string BuildQueryString(string url, JSONObject queryStrings)
        {
            UriBuilder uriBuilder = new UriBuilder(url);
            string queryParameters = string.Empty;

            var paramNumber = 1;
            foreach(var key in queryStrings.Keys)
            {
                // Values are cast to string and percent-escaped, while keys are inserted as given.
                // Separators go between pairs only, so two keys give a=1&b=2.
                queryParameters += key + "=" + Uri.EscapeDataString((string)queryStrings[key]);
                if (queryStrings.Count != paramNumber)
                    queryParameters += "&";

                ++paramNumber;
            }

            if (uriBuilder.Query != null && uriBuilder.Query.Length > 1)
                return url + "&" + queryParameters;
            
            return url + "?" + queryParameters;
        }
    }
}
