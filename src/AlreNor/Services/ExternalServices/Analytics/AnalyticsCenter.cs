/*
 * Routes named analytics events to a set of provider back ends chosen by a bit mask. Every
 * SendEvent overload funnels into one that stores the value under 'value' and starts a coroutine.
 * That coroutine creates the singleton on first use, waits until every registered provider reports
 * ready, then hands the same parameter dictionary to each provider whose flag is in the mask.
 * Purchases go to Tenjin directly first and then through the normal event path.
 */
using AlreNor.Tools.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Analytics
{
    public class AnalyticsCenter
    {
        [Flags]
        public enum PROVIDERS
        {
            NONE = 0,
            /// <summary>
            /// 127 sets bits 0 to 6, which is every flag below; the default masks used elsewhere
            /// are 127 minus TENJIN (4), which is 123.
            /// </summary>
            ALL = 127,

            UNITY = 1 << 0,
            FACEBOOK = 1 << 1,
            TENJIN = 1 << 2,
            WEB_GL = 1 << 3,
            ANSWERS = 1 << 4,
            GAME_ANALYTICS = 1 << 5,
            FIREBASE = 1 << 6
        }

        //INSTANCE
        static AnalyticsCenter _instance = null;
        AnalyticsCenter()
        {
            DefineProviders();
        }

        static void Init()
        {
            _instance = new AnalyticsCenter();
        }

        Dictionary<PROVIDERS, IAnalyticsProvider> _providers;
        protected virtual void DefineProviders()
        {
            _providers = new Dictionary<PROVIDERS, IAnalyticsProvider>();
            _providers.Add(PROVIDERS.UNITY, new UnityAnalytics());
            _providers.Add(PROVIDERS.FACEBOOK, new FacebookAnalytics());

            // Tenjin's provider is a component, so it needs a GameObject of its own;
            // DontDestroyOnLoad below keeps that object across scene loads, and tenjinProvider
            // keeps the reference for SendTransaction.
            GameObject tenjinObject = new GameObject("Tenjin");
            tenjinProvider = tenjinObject.AddComponent<TenjinProvider>();
            _providers.Add(PROVIDERS.TENJIN, tenjinProvider);


            UnityEngine.Object.DontDestroyOnLoad(tenjinObject);

            _providers.Add(PROVIDERS.GAME_ANALYTICS, new GameAnalyticsProvider());


            foreach (IAnalyticsProvider provider in _providers.Values)
            {
                // Init runs only after every provider is registered.
                provider.Init();
            }
        }
        TenjinProvider tenjinProvider;

        public static void SendShowPage(string page)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "Page", page } };
            SendEvent("SHOW_PAGE", parameters, PROVIDERS.UNITY | PROVIDERS.FACEBOOK | PROVIDERS.WEB_GL | PROVIDERS.ANSWERS | PROVIDERS.GAME_ANALYTICS | PROVIDERS.FIREBASE);
        }


        public static void SendTransaction(string productId, string currencyCode, int quantity, double unitPrice,
            string transactionId = null, string receipt = null, string signature = null, PROVIDERS providersMask = PROVIDERS.UNITY | PROVIDERS.FACEBOOK | PROVIDERS.WEB_GL | PROVIDERS.ANSWERS | PROVIDERS.GAME_ANALYTICS | PROVIDERS.FIREBASE)
        {
            //TRANSACTIONS
            if (_instance == null)
                Init();
            _instance.tenjinProvider.TenjinInstance.Transaction(productId, currencyCode, quantity, unitPrice, null, receipt, signature);

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "ID", productId },
                { "CurrencyCode", currencyCode }
            };



            SendEvent("IAP", parameters, providersMask);
        }

        public static void SendEvent(string key, PROVIDERS providersMask = PROVIDERS.UNITY | PROVIDERS.FACEBOOK | PROVIDERS.WEB_GL | PROVIDERS.ANSWERS | PROVIDERS.GAME_ANALYTICS | PROVIDERS.FIREBASE)
        {
            SendEvent(key, 1, null, providersMask);
        }


        public static void SendEvent(string key, float value, PROVIDERS providersMask = PROVIDERS.UNITY | PROVIDERS.FACEBOOK | PROVIDERS.WEB_GL | PROVIDERS.ANSWERS | PROVIDERS.GAME_ANALYTICS | PROVIDERS.FIREBASE)
        {
            SendEvent(key, value, null, providersMask);
        }

        public static void SendEvent(string key, Dictionary<string, object> parameters, PROVIDERS providersMask = PROVIDERS.UNITY | PROVIDERS.FACEBOOK | PROVIDERS.WEB_GL | PROVIDERS.ANSWERS | PROVIDERS.GAME_ANALYTICS | PROVIDERS.FIREBASE)
        {
            SendEvent(key, 1, parameters, providersMask);
        }

        public static void SendEvent(string key, float value, Dictionary<string, object> parameters, PROVIDERS providersMask = PROVIDERS.UNITY | PROVIDERS.FACEBOOK | PROVIDERS.WEB_GL | PROVIDERS.ANSWERS | PROVIDERS.GAME_ANALYTICS | PROVIDERS.FIREBASE)
        {
            if (parameters == null)
            {
                parameters = new Dictionary<string, object>();
            }
            // This always overwrites any 'value' from the caller with a boxed float, which
            // providers cast back with (float). It changes the caller's dictionary in place.
            parameters["value"] = value;
            // Each event gets its own coroutine, so events wait independently rather than in a
            // batch.
            MainThreadExecutor.ExecuteCoroutine(WaitForInstance(key, parameters, providersMask));
        }

        static IEnumerator WaitForInstance(string key, Dictionary<string, object> parameters, PROVIDERS providersMask = PROVIDERS.ALL)
        {
            while (true)
            {
                if (_instance == null)
                {
                    // The first coroutine to run creates the singleton, then yields a frame before
                    // it checks readiness.
                    Init();
                    yield return new WaitForEndOfFrame();
                }
                else
                {
                    bool allReady = true;
                    foreach (IAnalyticsProvider provider in _instance._providers.Values)
                    {
                        // Every registered provider must be ready, including ones outside this
                        // event's mask, so a provider that never becomes ready keeps all events
                        // pending.
                        if (!provider.IsReady)
                        {
                            allReady = false;
                        }
                    }
                    if (allReady)
                        break;
                    // Polls every 50 ms until all providers are ready.
                    yield return new WaitForSeconds(0.05f);
                }
            }

            if (parameters == null)
            {
                parameters = new Dictionary<string, object>();
            }
            foreach (var provider in _instance._providers)
            {
                // Flag test: with mask 123, the TENJIN key (4) gives 123 & 4 = 0 and is skipped,
                // while FACEBOOK (2) gives 2 and is sent.
                if ((providersMask & provider.Key) != 0)
                    provider.Value.SendEvent(key, parameters);
            }
        }
    }
}
