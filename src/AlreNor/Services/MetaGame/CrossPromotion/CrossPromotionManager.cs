/*
 * Keeps one persistent manager that fetches cross-promotion data per promotion type, caches the
 * pending fetch, and for video promotions downloads the clip to local storage and builds a paused,
 * prepared VideoPlayer for it. Init is the entry point: it waits for the selected application,
 * then merges cached and new fetch promises. Once all fetches succeed, each video model missing a
 * player gets one, from the local file or, if the download fails, by streaming the URL.
 * DisplayCrossPromo and HideCrossPromo route that shared RenderTexture to one player at a time.
 * Displaying clears the cached fetch and calls Init again, so the next display gets a fresh
 * promotion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.NET;
using AlreNor.Tools.Unity;
using RSG;
using Shell.Tools.Extensions;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Video;
using Debug = UnityEngine.Debug;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class CrossPromotionManager : MonoBehaviour
    {
        /// <summary>
        /// Single output target shared by every player; DisplayCrossPromo detaches it from all
        /// players before giving it to the one being shown.
        /// </summary>
        public RenderTexture texture;
        /// <summary>
        /// Static, so every manager instance shares it; keyed by slug plus "_" plus ads type, and
        /// an entry is added only after its player has finished preparing.
        /// </summary>
        public static Dictionary<string, VideoPlayer> CrossPromotionVideoPlayer = new Dictionary<string, VideoPlayer>();
        public List<CROSSPROMOTION_TYPE> PreloadTypes;

        /// <summary>
        /// One fetch promise per type, pending or settled. A failed fetch removes its entry so a
        /// later Init retries, and DisplayCrossPromo removes it so the next Init fetches again
        /// instead of reusing the shown promotion.
        /// </summary>
        private Dictionary<CROSSPROMOTION_TYPE, IPromise<CrossPromotionModel>> CachedPromises = new Dictionary<CROSSPROMOTION_TYPE, IPromise<CrossPromotionModel>>();
        private static CrossPromotionManager _instance;
        public static CrossPromotionManager Instance
        {
            get
            {
                // Only logs; callers still get null and must check for it, as
                // CrossPromotionMediasView does.
                if (_instance == null)
                {
                    ShellLog.LogWarning(ShellLog.LogSource.CrossPromotion, "You should have put this script to a GameObject");
                }

                return _instance;
            }
        }

        void Start()
        {
            // A second manager destroys itself, so the first one keeps its players and cache
            // across scene loads.
            if (_instance != null && _instance != this)
            {
                Destroy (gameObject);
                return;
            }

            if (_instance == null)
            {
                _instance = this;
            }
            
            // Preloading starts here, so the types in PreloadTypes are already being fetched
            // before any view asks for them.
            Init(PreloadTypes);
            DontDestroyOnLoad (gameObject);
        }

        public IPromise Init(CROSSPROMOTION_TYPE crossPromotionType)
        {
            List<CROSSPROMOTION_TYPE> types = new List<CROSSPROMOTION_TYPE>();
            types.Add(crossPromotionType);
            return Init(types);
        }
        
        
        public IPromise Init(List<CROSSPROMOTION_TYPE> crossPromotionTypes)
        {
            // The application lookup must finish before any promotion is requested; the fetches
            // only start inside this callback.
            return ApplicationController.GetSelectedApplication(true).Then(
                a =>
                {
                    List<IPromise<CrossPromotionModel>> promises = new List<IPromise<CrossPromotionModel>>();

                    foreach (var crossPromotionType in crossPromotionTypes)
                    {
                        // Reusing the cached promise keeps repeated Init calls for one type from
                        // starting parallel fetches.
                        if (CachedPromises.ContainsKey(crossPromotionType))
                        {
                            promises.Add(CachedPromises[crossPromotionType]);
                        }
                        else
                        {
                            var promise = CrossPromotionController.GetPromotion(crossPromotionType);
                            // Copies the loop value so the Catch callback below removes the entry
                            // for this type.
                            var type = crossPromotionType;
                            
                            promise.Catch((e) =>
                            {
                                CachedPromises.Remove(type);
                            });

                            CachedPromises.Add(crossPromotionType, promise);
                            promises.Add(promise);
                        }
                    }
                    
                    // All rejects as soon as any one fetch fails, so one failing type skips player
                    // creation for the others in the same call.
                    return Promise<CrossPromotionModel>.All(promises);
                }).Then((crossPromotionData) =>
                {
                    foreach (CrossPromotionModel crossPromo in crossPromotionData)
                    {
                        if (crossPromo.IsVideo)
                        {
                            CrossPromotionModel model = crossPromo;

                            // Skips models that already have a player, so calling Init again after
                            // a display does not build a second player for the same clip.
                            if (!CrossPromotionVideoPlayer.ContainsKey(GetCrossPromoVideoPlayerKey(model)))
                            {
                                // On a successful download the player reads the local file; if the
                                // download fails, the Catch builds a player that streams the
                                // remote URL instead.
                                DownloadCrossPromoLocally(model).Then((a) =>
                                     {
                                         CreateVideoPlayer(model, true);
                                     }).Catch(
                                     (error) =>
                                     {
                                         Debug.Log(error);
                                         CreateVideoPlayer(model);
                                     });
                            }
                        }
                    }
                    return Promise.Resolved();
                });
        }

        void CreateVideoPlayer(CrossPromotionModel crossPromotionModel, bool useLocalVideo = false)
        {
            string localPath = null;

            // If the local file is missing, no player is created, and IsCrossPromoReady stays
            // false for that promotion.
            if (useLocalVideo)
            {
                localPath = GetExistingCrossPromoLocalPath(crossPromotionModel);

                if (localPath == null)
                {
                    return;
                }
            }
            
            // Each player is a new component on this GameObject, so players accumulate here.
            VideoPlayer videoPlayer = gameObject.AddComponent<VideoPlayer>();
            
            videoPlayer.source = VideoSource.Url;            
            videoPlayer.url = !useLocalVideo ? crossPromotionModel.PromotionMedia.URL : localPath;

            videoPlayer.isLooping = crossPromotionModel.PromotionMedia.DoesLoop;
            // Players start paused; only DisplayCrossPromo starts playback.
            videoPlayer.playOnAwake = false;
            videoPlayer.aspectRatio = VideoAspectRatio.Stretch;
            videoPlayer.audioOutputMode = VideoAudioOutputMode.Direct;

            if (crossPromotionModel.PromotionMedia.DisableSound)
            {
                videoPlayer.SetDirectAudioMute(0,true);
            }
            
            // Preparation runs in the background. The Wait callback pauses the player on frame 0
            // and registers it only once isPrepared is true, so readiness checks see a player only
            // after it can play.
            videoPlayer.Prepare();
            
            this.Wait(() =>
            {
                return videoPlayer.isPrepared;
            }, () =>
            {
                videoPlayer.Pause();
                videoPlayer.frame = 0;
                CrossPromotionVideoPlayer.Add(GetCrossPromoVideoPlayerKey(crossPromotionModel), videoPlayer);
            });
        }

        IPromise<JSONNode> DownloadCrossPromoLocally(CrossPromotionModel crossPromotionModel)
        {
            Promise<JSONNode> promise = new Promise<JSONNode>();
            // Wraps the coroutine in a promise. The resolved value is always null; callers use it
            // only as a completion signal.
            MainThreadExecutor.ExecuteCoroutine(TryToDownloadCrossPromoLocally(crossPromotionModel, promise));
            return promise;
        }

        IEnumerator TryToDownloadCrossPromoLocally(CrossPromotionModel crossPromotionModel, Promise<JSONNode> promise)
        {
            string crossPromoSavePath = GetCrossPromoLocalPath(crossPromotionModel);
            
            // Creates the CrossPromoMedias folder on first use, because the file download handler
            // writes straight to this path.
            if (!Directory.Exists(Path.GetDirectoryName(crossPromoSavePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(crossPromoSavePath));
            }

            // An existing file counts as already downloaded and is never fetched again for the
            // same key.
            if (File.Exists(crossPromoSavePath))
            {
                promise.Resolve(null);
                yield break;
            }

            UnityWebRequest webRequest = new UnityWebRequest(crossPromotionModel.PromotionMedia.URL)
            {
                method = UnityWebRequest.kHttpVerbGET,
                downloadHandler = new DownloadHandlerFile(crossPromoSavePath)
                {
                    removeFileOnAbort = true
                }
            };

            yield return webRequest.SendWebRequest();

            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.Log(webRequest.error);

                // Rejecting makes Init fall back to a streaming player built from the remote URL.
                promise.Reject(new Exception(webRequest.error));
            }
            else
            {
                Debug.Log("Download saved to: " + crossPromoSavePath.Replace("/", "\\") + "\r\n" + webRequest.error);

                promise.Resolve(null);
            }

        }

        string GetExistingCrossPromoLocalPath(CrossPromotionModel crossPromotionModel)
        {
            string savePath = GetCrossPromoLocalPath(crossPromotionModel);

            if (File.Exists(savePath))
            {
                return savePath;
            }

            return null;
        }
        
        string GetCrossPromoLocalPath(CrossPromotionModel crossPromotionModel)
        {
            // For example, slug "abc" with ads type "banner" gives
            // persistentDataPath/CrossPromoMedias/abc_banner.mp4.
            return Path.Combine(Path.Combine(UnityEngine.Application.persistentDataPath, "CrossPromoMedias"), GetCrossPromoVideoPlayerKey(crossPromotionModel) + ".mp4");
        }

        string GetCrossPromoVideoPlayerKey(CrossPromotionModel crossPromotionModel)
        {
            // The same key names both the player entry and the local file, so each slug and
            // ads-type pair has exactly one of each.
            return crossPromotionModel.Slug + "_" + crossPromotionModel.AdsType;
        }

        public IPromise<CrossPromotionModel> CheckAndDisplayCrossPromo(CROSSPROMOTION_TYPE crossPromotionType)
        {
            //Cross Promo exist 
            if (IsCrossPromoReady(crossPromotionType))
            {
                return DisplayCrossPromo(crossPromotionType);
            }

            //Cross Promo doesnt exist: we try to init the CP, wait for its video player, then display
            return Init(crossPromotionType).Then(() =>
            {
                Promise<bool> ready = new Promise<bool>();
                this.Wait(() => IsCrossPromoReady(crossPromotionType), () => ready.Resolve(true));
                return ready;
            }).Then(ready =>
            {
                return DisplayCrossPromo(crossPromotionType);
            });
        }

        public IPromise<CrossPromotionModel> DisplayCrossPromo(CROSSPROMOTION_TYPE crossPromotionType)
        {
            string adTypeString = CrossPromotionController.crossPromotionAdsTypes[crossPromotionType].adsType;

            // No promotion is loaded for this type yet, so a fetch is started for later and the
            // caller gets a rejection now.
            if (CrossPromotionController.promotions == null || !CrossPromotionController.promotions.ContainsKey(adTypeString))
            {
                Init(crossPromotionType);

                return Promise<CrossPromotionModel>.Rejected(new Exception("CrossPromotionController="));
            }

            CrossPromotionModel crossPromotionApp = CrossPromotionController.promotions[adTypeString];
            
            string appAdTypeVideoPlayerKey = GetCrossPromoVideoPlayerKey(crossPromotionApp);

            // Detaches, pauses and rewinds every player, so only one clip draws into the shared
            // texture.
            foreach (var videoPlayerEntry in CrossPromotionVideoPlayer)
            {
                string key = videoPlayerEntry.Key;
                
                HideCrossPromo(null, null, key);
            }

            CachedPromises.Remove(crossPromotionType);

            if (crossPromotionApp.IsVideo)
            {
                CrossPromotionVideoPlayer[appAdTypeVideoPlayerKey].targetTexture = texture;
                CrossPromotionVideoPlayer[appAdTypeVideoPlayerKey].Play();

                if (!CrossPromotionVideoPlayer[appAdTypeVideoPlayerKey].isPrepared)
                {
                    return Promise<CrossPromotionModel>.Rejected(new Exception("Video is not ready to be displayed"));
                }
            }
            
            // Starts fetching the next promotion for this type, so the following display can have
            // a new one ready.
            Init(crossPromotionType);
                
            return Promise<CrossPromotionModel>.Resolved(crossPromotionApp);   
        }

        public bool IsCrossPromoReady(CROSSPROMOTION_TYPE crossPromotionType)
        {
            string adTypeString = CrossPromotionController.crossPromotionAdsTypes[crossPromotionType].adsType;
            
            var promotions = CrossPromotionController.promotions;
            bool hasNotPromotion = promotions == null || !promotions.ContainsKey(adTypeString);
            
            // Rebuilds the key from the type's ads-type string, the same format as
            // GetCrossPromoVideoPlayerKey. The empty key is used only when the promotion is
            // missing, a case hasNotPromotion already reports as not ready.
            string appAdTypeVideoPlayerKey = promotions == null || !promotions.ContainsKey(adTypeString) ? string.Empty : promotions[adTypeString].Slug + "_" + adTypeString;
            // Non-video types need no player and are ready as soon as the promotion exists.
            bool hasNotVideoPlayer = CrossPromotionController.crossPromotionAdsTypes[crossPromotionType].isVideo && (CrossPromotionVideoPlayer == null || !CrossPromotionVideoPlayer.ContainsKey(appAdTypeVideoPlayerKey));

            return !(hasNotPromotion|| hasNotVideoPlayer);
        }

        public void HideCrossPromo(string appSlug = null, CROSSPROMOTION_TYPE? adTypeEnum = null, string videoKey = null)
        {
            // Acts only when a player key can be formed: an explicit videoKey, or a type whose
            // ads-type entry is marked as video. A non-video type with no videoKey does nothing.
            if (videoKey != null ||
                (adTypeEnum != null && CrossPromotionController.crossPromotionAdsTypes[adTypeEnum.Value].isVideo))
            {
                string adTypeString = videoKey == null ? CrossPromotionController.crossPromotionAdsTypes[adTypeEnum.Value].adsType : null;
            
                // An explicit videoKey wins. Otherwise the key is the slug plus "_" plus the
                // type's ads-type string.
                string appAdTypeVideoPlayerKey = videoKey ?? appSlug + "_" + adTypeString;

                // Unknown keys are ignored, so hiding a player that was never created does
                // nothing.
                if (CrossPromotionVideoPlayer.ContainsKey(appAdTypeVideoPlayerKey))
                {
                    CrossPromotionVideoPlayer[appAdTypeVideoPlayerKey].targetTexture = null;
                    CrossPromotionVideoPlayer[appAdTypeVideoPlayerKey].Pause();
                    CrossPromotionVideoPlayer[appAdTypeVideoPlayerKey].frame = 0;
                }
            }
        }

        public void TrackImpression(string adType)
        {
        }
    }

}
