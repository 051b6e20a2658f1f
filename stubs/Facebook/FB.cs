// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): a sign-in service, not rebuilt. Initialisation is
// local and app events are logged to the console. A login signs in the stand-in's one local account (an id and a
// token that it makes) until LogOut; Graph calls answer the fields asked of that account ("me": its id and name;
// "me/friends": no one), and "Not logged in" without a login.
using System;
using System.Collections.Generic;
using System.Linq;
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
        private static AccessToken currentToken;
        private static readonly Dictionary<string, object> account = new Dictionary<string, object>
        {
            { "id", new System.Random().Next(100000000, 999999999).ToString() }, { "name", "Local Player" }
        };

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return currentToken != null; }
        }

        /// <summary>
        /// onInitComplete runs before Init returns, and onHideUnity is never called; the SDK calls
        /// onHideUnity when one of its dialogs covers the game.
        /// </summary>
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

        /// <summary>
        /// No login dialog appears and the permissions are only logged: every call succeeds at once
        /// with a fresh token, so a cancelled login, which the SDK can report, never happens here.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            currentToken = new AccessToken(Guid.NewGuid().ToString("N"));
            Debug.Log("Facebook: login asked for " + string.Join(", ", permissions) + ", logged in as " + account["id"]);
            callback(new LoginResult(currentToken));
        }

        public static void LogOut()
        {
            currentToken = null;
            Debug.Log("Facebook: logged out");
        }

        /// <summary>
        /// method and formData are ignored and nothing goes over the network; only "me" and
        /// "me/friends" are answered, from the local account.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, Dictionary<string, string> formData)
        {
            string[] parts = query.Split('?');
            string path = parts[0].Trim('/');
            var fields = parts.Length > 1 && parts[1].StartsWith("fields=")
                ? parts[1].Substring("fields=".Length).Split(',').Select(f => f.Trim()).ToList()
                : account.Keys.ToList();
            Dictionary<string, object> result = null;
            if (path == "me")
                result = account.Where(p => fields.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);
            else if (path == "me/friends")
                result = new Dictionary<string, object> { { "data", new List<object>() } };
            string error = !IsLoggedIn ? "Not logged in" : result == null ? "Unknown path " + path : null;
            callback(error != null ? new GraphResult(null, error, null) : new GraphResult(JsonConvert.SerializeObject(result), null, result));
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
