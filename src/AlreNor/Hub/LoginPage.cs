/*
 * Login page of the hub. On display it hides the main hub chrome, and if the stored profile is not
 * anonymous it jumps straight to page 3. FacebookLogin chains Facebook sign-in, account login with
 * that response and a friend import, sending begin and end analytics around them. Success moves to
 * page 3; failure logs the error and stays. Closing the page restores the chrome.
 */
using System.Collections.Generic;
using AlreNor.Tools.Extensions;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.MetaGame;
using AlreNor.Tools.Facebook;
using UnityEngine;
using UnityEngine.UI;
using AlreNor.Services.DevTools;

namespace AlreNor.Hub
{
    public class LoginPage : AbstractPage
    {


        [Space]
        [SerializeField]
        GameObject MainBack;

        [SerializeField]
        GameObject ProfileIcon;

        [SerializeField]
        GameObject ProfileBack;
        [SerializeField]
        GameObject Footer;

        public override string Name
        {
            get
            {
                return "Login";
            }
        }
        protected override void AfterInit()
        {
            // Overrides the base hook to prepare the Facebook wrapper that FacebookLogin later
            // reaches through FbWraper.Instance.
            FbWraper.Init();
        }

        public override void OnDisplay()
        {
            SetActiveAllUi(false);
            // The callback runs on the main thread and switches pages. An anonymous profile leaves
            // the login UI in place.
            Account.GetProfile().ThenInMainThread((SelfUser myself) =>
            {
                if (!myself.IsAnonymous)
                {
                    pageController.SwitchPage(3);
                }
            });
        }

        public void FacebookLogin()
        {
            AnalyticsCenter.SendEvent("HUB_LOGIN_BEGIN", new Dictionary<string, object>()
            {
                    { "TYPE", "Facebook" }
            }, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
            // The loader stays up until either the success or the failure branch hides it.
            Loader.SetActive(true);
            // Each step starts only after the previous one resolves. A rejection at any step skips
            // to Catch, so one failure event covers Facebook, account and friend-import errors.
            FbWraper.Instance.LogIn()
                .Then<LoginResponse>((response) => Account.LoginWithFacebook(response))
                .Then<APIResponse>((res) => Friendship.ImportAllFacebookFriends(true))
                .Then((a) =>
                {
                    AnalyticsCenter.SendEvent("HUB_LOGIN_END", new Dictionary<string, object>()
                    {
                    { "TYPE", "Facebook" },
                    { "RESULT", "Success" }
                    }, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
                    Loader.SetActive(false);
                    pageController.SwitchPage(3);
                })
                .Catch((err) => 
                {
                    AnalyticsCenter.SendEvent("HUB_LOGIN_END", new Dictionary<string, object>()
                    {
                    { "TYPE", "Facebook" },
                    { "RESULT", "Failure" }
                    }, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
                    Debug.LogError(err);
                    Loader.SetActive(false);
                });
        }


        public override void OnClose()
        {
            SetActiveAllUi(true);
        }

        /// <summary>
        /// ProfileBack always gets the opposite value: false hides the main back, icon and footer
        /// and shows the profile back.
        /// </summary>
        void SetActiveAllUi(bool value)
        {
            MainBack.SetActive(value);
            ProfileIcon.SetActive(value);
            ProfileBack.SetActive(!value);
            Footer.SetActive(value);
        }
    }
}
