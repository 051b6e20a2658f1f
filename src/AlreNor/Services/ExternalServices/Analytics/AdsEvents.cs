/*
 * Turns ad lifecycle notifications (availability checks, requests, loads, shows, failures, retries
 * and SDK initialization) into analytics events sent through AnalyticsCenter. Every per-format
 * wrapper funnels into a generic method for its stage, which calls AdsEvent with a stage word.
 * AdsEvent builds the event key from that word plus the lowercased ad type, and merges the
 * location and the caller's parameters into a new dictionary. All of these events use the same
 * provider mask, which leaves out Tenjin.
 */
using AlreNor.Tools.Extensions;
using System.Collections.Generic;

namespace AlreNor.Services.ExternalServices.Analytics
{
    public static class AdsEvents
    {
        /// <summary>
        /// Called every time FairBidSDK.IsPlacementAvailable is called regardless of the returned value
        /// </summary>
        public static void BannerPrint(Dictionary<string, object> parameters = null)
        {
            // Banners never carry a location, so the event is 'print banner' with only the
            // caller's parameters.
            PrintAds(AD_TYPE.Banner, null, parameters);
        }

        /// <summary>
        /// Called every time FairBidSDK.IsPlacementAvailable is called regardless of the returned value
        /// </summary>
        public static void InterstitialPrint(string location = null, Dictionary<string, object> parameters = null)
        {
            PrintAds(AD_TYPE.Interstitial, location, parameters);
        }

        /// <summary>
        /// Called every time FairBidSDK.IsPlacementAvailable is called regardless of the returned value
        /// </summary>
        public static void RewardedPrint(string location = null, Dictionary<string, object> parameters = null)
        {
            PrintAds(AD_TYPE.Rewarded, location, parameters);
        }

        /// <summary>
        /// Called every time FairBidSDK.IsPlacementAvailable is called regardless of the returned value
        /// </summary>
        public static void PrintAds(AD_TYPE type, string location = null, Dictionary<string, object> parameters = null)
        {
            // The value is always 1, so providers that sum values get a count of checks; for
            // example, RewardedPrint("shop") sends 'print rewarded' with location 'shop'.
            AdsEvent("print", type, 1, location, parameters);
        }

        /// <summary>
        /// Called everytime an Ad has been shown
        /// </summary>
        public static void BannerShown(Dictionary<string, object> parameters = null)
        {
            AdsShown(AD_TYPE.Banner, null, parameters);
        }

        /// <summary>
        /// Called everytime an Ad has been shown
        /// </summary>
        public static void InterstitialShown(string location = null, Dictionary<string, object> parameters = null)
        {
            AdsShown(AD_TYPE.Interstitial, location, parameters);
        }

        /// <summary>
        /// Called everytime an Ad has been shown
        /// </summary>
        public static void RewardedShown(string location = null, Dictionary<string, object> parameters = null)
        {
            AdsShown(AD_TYPE.Rewarded, location, parameters);
        }

        /// <summary>
        /// Called everytime an Ad has been shown
        /// </summary>
        public static void AdsShown(AD_TYPE type, string location = null, Dictionary<string, object> parameters = null)
        {
            // Example: InterstitialShown("level_end") sends 'shown interstitial' with value 1 and
            // location 'level_end'.
            AdsEvent("shown", type, 1, location, parameters);
        }

        /// <summary>
        /// Called everytime an Ad has been requested
        /// </summary>
        public static void BannerRequestAds(Dictionary<string, object> parameters = null)
        {
            RequestAds(AD_TYPE.Banner, parameters);
        }

        /// <summary>
        /// Called everytime an Ad has been requested
        /// </summary>
        public static void InterstitialRequestAds(Dictionary<string, object> parameters = null)
        {
            RequestAds(AD_TYPE.Interstitial, parameters);
        }

        /// <summary>
        /// Called everytime an Ad has been requested
        /// </summary>
        public static void RewardedRequestAds(Dictionary<string, object> parameters = null)
        {
            RequestAds(AD_TYPE.Rewarded, parameters);
        }

        /// <summary>
        /// Called everytime an Ad has been requested
        /// </summary>
        public static void RequestAds(AD_TYPE type, Dictionary<string, object> parameters = null)
        {
            // Requests carry no location, only the caller's parameters.
            AdsEvent("request", type, 1, null, parameters);
        }

        /// <summary>
        /// Called when an Ad fails to show because the given network is not available
        /// </summary>
        public static void BannerFailed(string errorMessage, Dictionary<string, object> parameters = null)
        {
            if (parameters == null)
            {
                parameters = new Dictionary<string, object>();
            }
            // A new dictionary is made only when none was given. A caller's own dictionary gets
            // the error entry added in place, and Dictionary.Add throws if it already holds an
            // 'error' key; the other formats below behave the same way.
            parameters.Add("error", errorMessage);
            AdsFailed(AD_TYPE.Banner, parameters);
        }

        /// <summary>
        /// Called when an Ad fails to show because the given network is not available
        /// </summary>
        public static void InterstitialFailed(string errorMessage, Dictionary<string, object> parameters = null)
        {
            if (parameters == null)
            {
                parameters = new Dictionary<string, object>();
            }
            parameters.Add("error", errorMessage);
            AdsFailed(AD_TYPE.Interstitial, parameters);
        }

        /// <summary>
        /// Called when an Ad fails to show because the given network is not available
        /// </summary>
        public static void RewardedFailed(string errorMessage, Dictionary<string, object> parameters = null)
        {
            if (parameters == null)
            {
                parameters = new Dictionary<string, object>();
            }
            parameters.Add("error", errorMessage);
            AdsFailed(AD_TYPE.Rewarded, parameters);
        }

        /// <summary>
        /// Called when an Ad fails to show because the given network is not available
        /// </summary>
        public static void AdsFailed(AD_TYPE type, Dictionary<string, object> parameters = null)
        {
            // The key becomes, for example, 'fail banner', with the error text among the
            // parameters.
            AdsEvent("fail", type, 1, null, parameters);
        }

        /// <summary>
        /// Called when an Ad is loaded (displayed)
        /// </summary>
        public static void BannerLoaded(Dictionary<string, object> parameters = null)
        {
            AdsLoaded(AD_TYPE.Banner, parameters);
        }

        /// <summary>
        /// Called when an Ad is loaded (displayed)
        /// </summary>
        public static void InterstitialLoaded(Dictionary<string, object> parameters = null)
        {
            AdsLoaded(AD_TYPE.Interstitial, parameters);
        }

        /// <summary>
        /// Called when an Ad is loaded (displayed)
        /// </summary>
        public static void RewardedLoaded(Dictionary<string, object> parameters = null)
        {
            AdsLoaded(AD_TYPE.Rewarded, parameters);
        }

        /// <summary>
        /// Called when an Ad is loaded (displayed)
        /// </summary>
        public static void AdsLoaded(AD_TYPE type, Dictionary<string, object> parameters = null)
        {
            // The key becomes, for example, 'loaded rewarded'.
            AdsEvent("loaded", type, 1, null, parameters);
        }

        /// <summary>
        ///  Called when retrying fail Ads
        /// </summary>
        public static void BannerLoadingRetry(Dictionary<string, object> parameters = null)
        {
            // Banner retries always report 1, while the other formats pass their retry count.
            AdsLoadingRetry(AD_TYPE.Banner, 1, parameters);
        }

        /// <summary>
        ///  Called when retrying fail Ads
        /// </summary>
        public static void InterstitialLoadingRetry(int retryNumber, Dictionary<string, object> parameters = null)
        {
            AdsLoadingRetry(AD_TYPE.Interstitial, retryNumber, parameters);
        }

        /// <summary>
        ///  Called when retrying fail Ads
        /// </summary>
        public static void RewardedLoadingRetry(int retryNumber, Dictionary<string, object> parameters = null)
        {
            AdsLoadingRetry(AD_TYPE.Rewarded, retryNumber, parameters);
        }

        /// <summary>
        ///  Called when retrying fail Ads
        /// </summary>
        public static void AdsLoadingRetry(AD_TYPE type, float value, Dictionary<string, object> parameters = null)
        {
            // The retry count becomes the event value, so 'Request retry interstitial' with value
            // 3 marks the third retry; the stage word keeps its capital letter.
            AdsEvent("Request retry", type, value, null, parameters);
        }

        /// <summary>
        ///  Called with the state of the ads initialization
        /// </summary>
        public static void AdsInitialization(INIT_STATE state, Dictionary<string, object> parameters = null)
        {
            // The key is 'ads initialization ' plus the state name. Unlike AdsEvent, this passes
            // the caller's dictionary straight on, so AnalyticsCenter writes its 'value' entry
            // into that dictionary.
            AnalyticsCenter.SendEvent(
                "ads initialization " + state.ToString(),
                1,
                parameters,
                AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE
            );
        }


        private static void AdsEvent(string baseKey, AD_TYPE type, float value=1, string location = null, Dictionary<string, object> parameters = null)
        {
            // The enum name is lowercased, so AD_TYPE.Rewarded yields 'rewarded'.
            string eventKey = baseKey + " " + type.ToString().ToLowerInvariant();
            // A fresh dictionary keeps the caller's parameters apart from the 'value' entry that
            // AnalyticsCenter adds later.
            Dictionary<string, object> eventParameters = new Dictionary<string, object>();

            // Empty and null locations are both left out.
            if (!string.IsNullOrEmpty(location))
            {
                eventParameters.Add("location", location);
            }

            if (parameters != null)
            {
                eventParameters.Add(parameters);
            }

            // The mask also names WEB_GL, ANSWERS and FIREBASE, which match no provider
            // AnalyticsCenter registers, so Unity, Facebook and GameAnalytics are the ones that
            // receive these events.
            AnalyticsCenter.SendEvent(
                eventKey,
                value,
                eventParameters,
                AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE
            );
        }
    }
}
