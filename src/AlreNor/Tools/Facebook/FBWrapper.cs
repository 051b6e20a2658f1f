/*
 * Wraps the Facebook Unity SDK. FBDelegate performs one Graph API GET and exposes its outcome as a
 * promise of JSONObject. FbWraper is a lazily created singleton that initializes the SDK, pauses
 * game time while the SDK hides Unity, and runs login. AuthCallback then uses an FBDelegate to
 * fetch the profile and resolves the login promise with it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using RSG;
using AlreNor.Tools.Unity;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Libs.JSON;

namespace AlreNor.Tools.Facebook
{
    public class FBDelegate
    {
        FacebookDelegate<IGraphResult> graphCallback;

        private Promise<JSONObject> resultPromise;
        public IPromise<JSONObject> ResultPromise => resultPromise;

        readonly string route;
        readonly Dictionary<string, string> parameters;


        /// <summary>
        /// Each instance owns a single promise, created here, so one FBDelegate serves one request;
        /// a null parameters map becomes an empty one.
        /// </summary>
        public FBDelegate(string route, Dictionary<string, string> parameters = null)
        {
            this.route = route;
            resultPromise = new Promise<JSONObject>();

            if (parameters == null)
            {
                parameters = new Dictionary<string, string>();
            }
            this.parameters = parameters;

            graphCallback = (IGraphResult result) =>
            {
                // Cancellation, any error text, or a missing ResultDictionary rejects with the
                // route, error and raw response in the message; otherwise the raw JSON text is
                // parsed into an object.
                if (result.Cancelled || !string.IsNullOrEmpty(result.Error) || result.ResultDictionary == null)
                {
                    resultPromise.Reject(new Exception("Route : " + route + " Error: " + result.Error + " result : " + result.RawResult));
                    return;
                }
                JSONObject obj = JSONNode.Parse(result.RawResult).AsObject;
                resultPromise.Resolve(obj);
            };
        }

        public void StartCall()
        {
            // The API call is queued through MainThreadExecutor.ExecuteInUpdate instead of being
            // made directly from the caller's context.
            MainThreadExecutor.ExecuteInUpdate(() => FB.API(route, HttpMethod.GET, graphCallback, parameters));
        }
    }

    public class FbWraper
    {
        #region singleton

        private static FbWraper instance;

        public static FbWraper Instance
        {
            get
            {
                // Created on first access; the constructor calls FB.Init, so the first read of
                // Instance starts SDK initialization.
                if (instance == null)
                    instance = new FbWraper();

                return instance;
            }
        }

        #endregion

        private Promise<JSONObject> logInPromise;

        private FbWraper()
        {
            FB.Init(InitCallback, OnHideUnity);
        }

        public static void Init()
        {
            // Reading Instance is enough to construct the singleton and start FB.Init.
            var _ = Instance;
        }

        private void InitCallback()
        {
            if (FB.IsInitialized)
            {
                // Signal an app activation App Event
                FB.ActivateApp();
            }
            else
            {
                ShellLog.Log("Failed to Initialize the Facebook SDK");
            }
        }

        /// <summary>
        /// isGameShown false freezes game time with timeScale 0; true sets it to 1, discarding any
        /// other timeScale set before.
        /// </summary>
        private void OnHideUnity(bool isGameShown)
        {
            if (!isGameShown)
            {
                // Pause the game - we will need to hide
                Time.timeScale = 0;
            }
            else
            {
                // Resume the game - we're getting focus again
                Time.timeScale = 1;
            }
        }

        public IPromise<JSONObject> LogIn()
        {
            // Each call replaces the stored promise, so AuthCallback settles whichever LogIn was
            // called last.
            this.logInPromise = new Promise<JSONObject>();
            // It is generally good behavior to split asking for read and publish
            // permissions rather than ask for them all at once.
            List<string> permissions = new List<string>();
            permissions.Add("public_profile");
            permissions.Add("email");
            permissions.Add("user_friends");
            permissions.Add("user_birthday");
            permissions.Add("user_location");
            permissions.Add("user_gender");

            FB.LogInWithReadPermissions(permissions, this.AuthCallback);

            return this.logInPromise;
        }

        public void Logout()
        {
            FB.LogOut();
        }

        private void AuthCallback(ILoginResult result)
        {
            // Login state is read from FB.IsLoggedIn rather than from the result, and any such
            // failure is reported as a user cancel.
            if (!FB.IsLoggedIn)
            {
                this.logInPromise.Reject(new Exception("User cancelled login"));
                return;
            }
            FBDelegate profileRequest = new FBDelegate("me?fields=id, first_name, last_name, gender, email, birthday, location", null);

            profileRequest.ResultPromise.Then(profile =>
            {
                // The profile JSON is resolved with an extra access_token field holding the token
                // string from the login result.
                profile.Add("access_token", result.AccessToken.TokenString);
                this.logInPromise.Resolve(profile);
            })
            .Catch(err =>
            {
                this.logInPromise.Reject(err);
            })
            .Done();

            profileRequest.StartCall();
        }
    }
}
