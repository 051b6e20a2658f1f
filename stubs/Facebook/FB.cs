// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): a sign-in service, not rebuilt. Initialisation is
// local, app events are logged to the console, a login answers as cancelled, so nobody is ever logged in and
// Graph calls answer "Not logged in".
using System;
using System.Collections.Generic;
using System.Linq;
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
            Debug.Log("Facebook: login asked for " + string.Join(", ", permissions) + ", cancelled");
            callback(new LoginResult(null));
        }

        public static void LogOut()
        {
            currentToken = null;
            Debug.Log("Facebook: logged out");
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, Dictionary<string, string> formData)
        {
            callback(new GraphResult(null, "Not logged in", null));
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
