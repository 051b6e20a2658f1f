/*
 * Chooses an app to promote for a given ad format and runs the full-screen video interstitial. A
 * format enum is mapped to its server format string through crossPromotionAdsTypes. The app list
 * is then fetched through DataLoader with a per-format, per-platform cache key and a bundled JSON
 * fallback path. One app is picked at random in proportion to its weight. The last pick for each
 * format is remembered in the shared promotions dictionary.
 */
namespace AlreNor.Services.MetaGame.CrossPromotion
{
    using RSG;
    using System.Collections.Generic;
    using UnityEngine;
    using AlreNor.Tools.Unity;
    using AlreNor.Services.DevTools;
    using AlreNor.Services.DevTools.Request;
    using AlreNor.Services.DevTools.Cache;
    using Newtonsoft.Json;
    using Libs.JSON;

    public static class CrossPromotionController
    {
        /// <summary>
        /// Last promotion chosen per format string; created lazily on the first request and
        /// overwritten by each later pick.
        /// </summary>
        public static Dictionary<string, CrossPromotionModel> promotions;

        /// <summary>
        /// Gets an app to promote
        /// </summary>
        /// <returns>A Promise containg a CrossPromotionModel if no app was found otherwise an error.</returns>
        public static IPromise<CrossPromotionModel> GetPromotion(CROSSPROMOTION_TYPE type, string targetDevice = null, bool forceReset = false, bool adminUse = false)
        {
            // The dictionary indexer throws KeyNotFoundException for a type with no entry, before
            // any promise is returned.
            string adsType = crossPromotionAdsTypes[type].adsType;
            bool isVideo = crossPromotionAdsTypes[type].isVideo;
            return GetPromotion(adsType, isVideo, targetDevice, forceReset, adminUse);
        }

        private static IPromise<CrossPromotionModel> GetPromotion(string adsType, bool isVideo, string targetDevice, bool forceReset, bool adminUse)
        {
            if (CrossPromotionController.promotions == null)
            {
                CrossPromotionController.promotions = new Dictionary<string, CrossPromotionModel>();
            }

            if (adsType == null)
            {
                return Promise<CrossPromotionModel>.Rejected(new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, "Ads Type is not registered in SDK."));
            }

            JSONObject query = new JSONObject()
                .Add("format", adsType);

            // Without a target device the query asks for the android list; the chosen platform
            // also becomes part of both cache names.
            if (targetDevice != null)
            {
                query.Add("platform", targetDevice);
            }
            else
            {
                query.Add("platform", "android");
            }

            return DataLoader.GetJSONArray(
                route: "/public/cross_promotion/get/config",
                dataKey: "applications",
                parameters: query,
                cacheKey: "CROSS_PROMOTION_APPS_" + adsType + "_" + (string)query["platform"],
                pathInStreamingAssets: "cross_promotion_apps_" + adsType + "_" + (string)query["platform"] + ".json",
                adminUse: adminUse,
                forceReset: forceReset,
                nbCacheTime: 7,
                timeUnit: TIME_UNIT.Days)
                .Then<CrossPromotionModel>((apps) =>
                {
                    var list = new List<CrossPromotionModel>();

                    var totalWeight = 0;
                    for(var i = 0; i < apps.Count; ++i)
                    {
                        list.Add(new CrossPromotionModel(apps[i].AsObject, isVideo, adsType));
                        totalWeight += list[i].Weight;
                    }

                    // Draws a value from 1 to totalWeight inclusive. The loop below subtracts
                    // weights until it reaches zero or below. Example: weights 2, 3, 5 (total 10)
                    // and a draw of 4 give 5; 5-2=3 at index 0, 3-3=0 at index 1, so the second
                    // app is chosen.
                    int remainingWeight = new System.Random().Next(totalWeight) + 1;

                    int index = -1;
                    while (remainingWeight > 0 && (index + 1) < list.Count)
                    {
                        ++index;
                        remainingWeight -= list[index].Weight;
                    }

                    // Rejects an empty list (index stays -1). It also rejects all-zero weights:
                    // Next(0) yields 0, so the value stays 1 and never reaches zero.
                    if (index < 0 || index >= list.Count || remainingWeight > 0)
                    {
                        return Promise<CrossPromotionModel>.Rejected(new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, "No app to promote."));
                    }

                    var app = list[index];
                    if (promotions.ContainsKey(adsType))
                    {
                        CrossPromotionController.promotions[adsType] = app;
                    }
                    else
                    {
                        CrossPromotionController.promotions.Add(adsType, app);
                    }

                    return Promise<CrossPromotionModel>.Resolved(app);
                });
        }

        /// <summary>
        /// Rejects at once if the video interstitial format is not ready. Otherwise it loads the
        /// interstitial scene, freezes game time, and waits for that scene's AdClosed promise. Time
        /// scale is restored to 1 whether the ad closes normally or anything in the chain fails,
        /// resolving true or false respectively.
        /// </summary>
        public static IPromise<bool> GetInterstitial()
        {
            if (!CrossPromotionManager.Instance.IsCrossPromoReady(CROSSPROMOTION_TYPE.VIDEO_INTERSTITIAL_320_570))
            {
                return Promise<bool>.Rejected(new System.Exception("CrossPromo is not ready"));
            }

            return ASceneController.LoadSceneAsync("CrossPromoInterstitial", false)
                .Then((rootObject) =>
                {
                    Time.timeScale = 0;
                    SceneCrossPromoInterstitial scene = rootObject.gameObject.GetComponent<SceneCrossPromoInterstitial>();
                    if (scene != null)
                        return scene.AdClosed;
                    return Promise.Rejected(new System.Exception("No Root SceneCrossPromoInterstitial Found"));
                })
                .Then(() =>
                {
                    Time.timeScale = 1;
                    return Promise<bool>.Resolved(true);
                })
                .Catch((err) =>
                {
                    Time.timeScale = 1;
                    return Promise<bool>.Resolved(false);
                });
        }

        /// <summary>
        /// Maps each format enum to the format string sent to the server, its nominal pixel size
        /// and whether it is a video format.
        /// </summary>
        public static Dictionary<CROSSPROMOTION_TYPE, CrossPromotionFormat> crossPromotionAdsTypes = new Dictionary<CROSSPROMOTION_TYPE, CrossPromotionFormat>()
        {
            {CROSSPROMOTION_TYPE.POPUP, new CrossPromotionFormat("popup", 900, 1500) },
            {CROSSPROMOTION_TYPE.HUB_FEATURE, new CrossPromotionFormat("hub_feature", 720, 400) },
            {CROSSPROMOTION_TYPE.VIDEO_SQUARE_404_434, new CrossPromotionFormat("video_square_404_434", 404, 434, true) },
            {CROSSPROMOTION_TYPE.VIDEO_INTERSTITIAL_320_570, new CrossPromotionFormat("video_interstitial_320_570", 320, 570, true) },
            {CROSSPROMOTION_TYPE.BANNER_728_90, new CrossPromotionFormat("banner_728_90", 728, 90) }
        };

    }
}
