/*
 * Ranking page with a global tab and a friends tab. AfterInit shows the loader and requests both
 * rankings; each response fills its tab and the matching your-own line. ReloadTabs hides every
 * tab, then picks the visible one from the current tab index and whether the profile is anonymous.
 * A Facebook login from this page re-runs that choice.
 */
using System.Collections.Generic;
using AlreNor.Hub.Rank;
using AlreNor.Services.MetaGame;
using AlreNor.Services.MetaGame.Ranking;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.Unity;
using UnityEngine;
using AlreNor.Tools.Facebook;
using AlreNor.Services.DevTools.Request;
using UnityEngine.UI;
using AlreNor.Libs.JSON;
using System;
using AlreNor.Services.ExternalServices.Analytics;

namespace AlreNor.Hub
{
    public class RankPage : AbstractPage
    {
        /// <summary>
        /// Static ranking id passed to both rank requests.
        /// </summary>
        public static String RankId = "default";

        [SerializeField]
        private List<TabController> tabs;
        [SerializeField]
        private List<HUBButton> buttons;
        /// <summary>
        /// Indexed like tabs. Both lists need four entries: 0 and 1 for a signed-in user, 2 and 3
        /// for an anonymous one.
        /// </summary>
        [SerializeField]
        private List<YourController> YourLine;

        int currentIndex;
        bool loading;

        public override string Name
        {
            get
            {
                return "Ranks";
            }       
        }

        public override void OnDisplay()
        {
           // SwitchTab ignores an unchanged index, so tab 0 is reloaded directly. Either way the
           // page reopens on tab 0.
           if (currentIndex != 0)
                SwitchTab(0);
            else
                ReloadTabs();
        }

        void LoadRanks()
        {
            Ranks.GetGlobalRanks(RankId).Then((response) => 
            {
                // Only tabs 0 and 1 receive rank data. Filling runs as a coroutine through
                // MainThreadExecutor because it spawns objects over several frames.
                MainThreadExecutor.ExecuteCoroutine(tabs[0].FillWithRanks(response));
                YourLine[0].Init(response);
            });
            Ranks.GetFriendsRanks(RankId).Then((response) =>
            {
                MainThreadExecutor.ExecuteCoroutine(tabs[1].FillWithRanks(response));
                YourLine[1].Init(response);
            });
        }

        protected override void AfterInit()
        {
            Loader.SetActive(true);
            LoadRanks();
            ReloadTabs();
            UpdateButtons();
        }

        public void SwitchTab(int index)
        {
            if (currentIndex != index)
            {
                currentIndex = index;
                ReloadTabs();
                UpdateButtons();
            }
        }

        void ReloadTabs()
        {
            foreach (TabController tab in tabs)
                tab.SetActiveContent(false);
            foreach (YourController YourElement in YourLine)
                YourElement.gameObject.SetActive(false);
            
            Account.GetProfile().ThenInMainThread((mySelf) =>
            {
                // For example, tab 1 for an anonymous user shows tabs[3] and YourLine[3].
                int shift = currentIndex;
                if (mySelf.IsAnonymous)
                    shift += 2;
                tabs[shift].SetActiveContent(true);
                YourLine[shift].gameObject.SetActive(true);
                // This hides the loader shown in AfterInit, whether or not the rank requests have
                // answered.
                Loader.SetActive(false);
                
            });
         
        }

        /// <summary>
        /// Buttons follow currentIndex, not the shifted index, so button i stays selected for tab i
        /// whether or not the user is anonymous.
        /// </summary>
        void UpdateButtons()
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].SetValue(i == currentIndex);
            }
        }

 
        public void LazyLoading(Vector2 values)
        {
        }

        public void FacebookLogin()
        {
            AnalyticsCenter.SendEvent("HUB_LOGIN_BEGIN", new Dictionary<string, object>()
            {
                    { "TYPE", "Facebook" }
            }, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
            Loader.SetActive(true);
            // Same chain as on the login page, but the success branch runs on the main thread and
            // reloads the tabs, so the signed-in variant replaces the anonymous one.
            FbWraper.Instance.LogIn().Then<LoginResponse>(response => Account.LoginWithFacebook(response)).Then<APIResponse>((res) => Friendship.ImportAllFacebookFriends(true)).ThenInMainThread((a) =>
            {
                AnalyticsCenter.SendEvent("HUB_LOGIN_END", new Dictionary<string, object>()
                {
                    { "TYPE", "Facebook" },
                    { "RESULT", "Success" }
                }, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
                Loader.SetActive(false);
                ReloadTabs();
            }).Catch((err) =>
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

    }
}
