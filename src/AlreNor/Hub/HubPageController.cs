/*
 * Runs the hub. On start it sends an open event, shows the loader and initializes translations and
 * the SDK. Once login resolves, it initializes every page with this controller and shows the page
 * at IndexPage. SwitchPage sets the static IndexPage and refreshes pages and tab buttons, whose
 * list positions must match page indices. Close returns to page 0 if a detour through page 2 or 3
 * was recorded, and otherwise asks the scene controller to close.
 */
using System.Collections.Generic;
using UnityEngine;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.DevTools.Language;
using AlreNor.Services.DevTools;
using AlreNor.Template;

namespace AlreNor.Hub
{
    public class HubPageController : MonoBehaviour
    {
        /// <summary>
        /// Static, so the selected page outlives this component and carries over when the hub scene
        /// loads again.
        /// </summary>
        static public int IndexPage;

        [SerializeField]
        SceneController Controller;

        [SerializeField]
        List<AbstractPage> pages;
        [SerializeField]
        List<HUBButton> buttons;
        [SerializeField]
        GameObject Loader;

        /// <summary>
        /// Counts detours to page 2 or 3. It never goes above 1 because SwitchPage only increments
        /// it from 0. Close consumes it to go back to page 0 instead of closing the hub.
        /// </summary>
        int stack;

        // Use this for initialization
        void Start()
        {
            AnalyticsCenter.SendEvent("HUB_OPEN", AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
            Loader.SetActive(true);
            LocalizedTranslate.Init(null);
            SDK.Init(true).Then((LoginResponse a) => 
            {
                // Unity's destroyed-object check: skips page setup if this component was destroyed
                // before the SDK answered.
                if (this)
                {
                    foreach (AbstractPage page in pages)
                    {
                        page.Init(this);
                    }
                    // SwitchPage ignores an unchanged index, so when IndexPage is already 0 the
                    // hub is refreshed directly. A leftover nonzero index is reset to 0.
                    if (IndexPage != 0)
                        SwitchPage(0);
                    else
                        UpdateHUB();
                }
            });
        }

        void UpdateHUB()
        {
            UpdatePage();
            UpdateButtons();
        }

        public void SwitchPage(int index)
        {
            
            if (IndexPage != index)
            {
                IndexPage = index;
                if ((index == 2 || index == 3) && stack == 0)
                    stack++;
                UpdateHUB();
            }
        }

        void UpdateButtons()
        {
            for(int i = 0; i < buttons.Count; i++)
            {
                buttons[i].SetValue(i == IndexPage);
            }
        }

        void UpdatePage()
        {
            for(int i = 0; i < pages.Count; i++)
            {
                if (i == IndexPage)
                {
                    // OnDisplay runs before activation. Only pages currently active get OnClose,
                    // so a hidden page is not closed again.
                    pages[i].OnDisplay();
                    pages[i].gameObject.SetActive(true);
                    Dictionary<string, System.Object> Kpi = new Dictionary<string, System.Object>
                    {
                        { "PAGE_NAME", pages[i].Name }
                    };
                    AnalyticsCenter.SendEvent("HUB_SHOWPAGE", Kpi, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
                }
                else if (pages[i].gameObject.activeInHierarchy)
                {
                    pages[i].gameObject.SetActive(false);
                    pages[i].OnClose();
                }
            }
        }

        public void Close()
        {
            if (stack >= 1)
            {
                --stack;
                SwitchPage(0);
            }
            else if(Controller != null)
            {
                AnalyticsCenter.SendEvent("HUB_CLOSE", AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
                Controller.Close();
            }
        }
    }
}
