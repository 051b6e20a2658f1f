// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): initialisation is local, app events are logged
// to the console. Nobody is logged in unless a login is made, and a login answers as cancelled unless the host
// has set HostAccessToken to a real user access token; only then do Graph calls go to the real Graph API.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result);

    public enum HttpMethod
    {
        GET,
    }

    public interface IGraphResult
    {
        bool Cancelled { get; }
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
    }

    public interface ILoginResult
    {
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        public AccessToken(string tokenString)
        {
            TokenString = tokenString;
        }

        public string TokenString { get; private set; }
    }

    public static class FB
    {
        private const string GraphUrl = "https://graph.facebook.com/";

        private static readonly HttpClient http = new HttpClient();
        private static AccessToken currentToken;

        // Host-side, not part of the SDK: the token a login through the stand-in gets; null: logins are cancelled.
        public static string HostAccessToken;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return currentToken != null; }
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            Debug.Log("Facebook: initialized");
            onInitComplete();
        }

        public static void ActivateApp()
        {
            Debug.Log("Facebook: app activated");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
        {
            Debug.Log("Facebook app event: " + logEvent + " valueToSum=" + (valueToSum.HasValue ? valueToSum.Value.ToString() : "null") +
                      " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Debug.Log("Facebook: login asked for " + string.Join(", ", permissions) + (HostAccessToken == null ? ", cancelled" : ""));
            currentToken = HostAccessToken == null ? null : new AccessToken(HostAccessToken);
            callback(new LoginResult(currentToken));
        }

        public static void LogOut()
        {
            currentToken = null;
            Debug.Log("Facebook: logged out");
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, Dictionary<string, string> formData)
        {
            if (!IsLoggedIn)
            {
                callback(new GraphResult(null, "Not logged in", null));
                return;
            }
            string url = GraphUrl + query.TrimStart('/') + (query.Contains("?") ? "&" : "?") +
                         string.Join("&", formData.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value))
                             .Concat(new[] { "access_token=" + Uri.EscapeDataString(currentToken.TokenString) }));
            try
            {
                HttpResponseMessage response = http.GetAsync(url).GetAwaiter().GetResult();
                string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                callback(response.IsSuccessStatusCode
                    ? new GraphResult(body, null, JsonConvert.DeserializeObject<Dictionary<string, object>>(body))
                    : new GraphResult(body, body, null));
            }
            catch (HttpRequestException e)
            {
                callback(new GraphResult(null, e.Message, null));
            }
        }

        private class LoginResult : ILoginResult
        {
            public LoginResult(AccessToken accessToken)
            {
                AccessToken = accessToken;
            }

            public AccessToken AccessToken { get; private set; }
        }

        private class GraphResult : IGraphResult
        {
            public GraphResult(string rawResult, string error, IDictionary<string, object> resultDictionary)
            {
                RawResult = rawResult;
                Error = error;
                ResultDictionary = resultDictionary;
            }

            public bool Cancelled
            {
                get { return false; }
            }

            public string Error { get; private set; }
            public IDictionary<string, object> ResultDictionary { get; private set; }
            public string RawResult { get; private set; }
        }
    }
}
