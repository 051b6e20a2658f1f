using System;
using System.Collections;
using AlreNor;
using AlreNor.Libs.JSON;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.Security;
using AlreNor.Tools;
using AlreNor.Tools.Unity;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.Class;
using AlreNor.Services.MetaGame.CrossPromotion;
using RSG;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Ads
{
    /// <summary>
    /// Class to handle all ad polices and common methods.
    /// Handle provider methods to avoid (Wait until Ads are loaded,Some common Analytics methods).
    /// You can change delay and get some personnalized results if needed.
    /// </summary>
    public class AdsCenter
    {
        #region Members
        #region Interstitial

        private  float _minDelayBetweenInterstitial;
        private float _maxDelayBetweenInterstitial;

        //NbGames
        private int _nbGamesBetweenInterstitial;
        private const string NbGamesCountKey = "MJNbGamesSinceLastInterstitial";
        private int _nbGamesCount = 0;

        //Last Ad Shown
        private float _lastTimeInterstitial = 0f;

        #endregion

        #region GDPR
        private static GDPRPopup GDPRPopup;
        private static Transform GDPRCanvas;
        private string lastGDPRLocation;
        private bool lastGDPRIsCustom;
        #endregion

        #region Loading Screen
        private static GameObject _loadingScreen;
        private static Transform _loadingScreenParent;
        private static GameObject _activeLoadingScreen;
        #endregion

        #region RetryOnFailed

        private ExponentialBackOff _interLoadBackOff;
        private ExponentialBackOff _rewardedLoadBackOff;

        #endregion

        private IAdsProvider _provider;
        private bool _isProviderInitialized = false;
        private bool _hasProviderfailed;

        #endregion

        #region Accessors

        public static AdsCenter Instance { get; private set; }
        public static bool IsInitialized => Instance != null;
        public bool IsInterstitialReady => _provider != null && _provider.IsInterstitialReady;
        public bool IsRewardedReady => _provider != null && _provider.IsRewardedReady;

        #endregion

        #region Getters/Setters

        /// <summary>
        /// Set a custom GDPR popup. if not set, the GDPR popup will be the default one.
        /// </summary>
        /// <param name="popUp">new custom GDPR popup.</param>
        public static void SetCustomGDPR(GDPRPopup popUp, Transform canvasPopUp)
        {
            GDPRPopup = popUp;
            GDPRCanvas = canvasPopUp;
        }

        /// <summary>
        /// Set the loading screen shown while waiting for an ad to be loaded.
        /// </summary>
        /// <param name="loadingScreen">loading screen prefab.</param>
        /// <param name="parentCanvas">parent of the instantiated loading screen.</param>
        public static void SetLoadingScreen(GameObject loadingScreen, Transform parentCanvas)
        {
            _loadingScreen = loadingScreen;
            _loadingScreenParent = parentCanvas;
        }

        /// <summary>
        /// Show a loading screen until an interstitial is ready or if it was failed.
        /// </summary>
        public GameObject ShowLoadingScreen()
        {
            if (_activeLoadingScreen != null) { return null; }
            if (_loadingScreen != null)
            {
                _activeLoadingScreen = UnityEngine.Object.Instantiate(_loadingScreen, _loadingScreenParent);
                _activeLoadingScreen.SetActive(true);
            }
            return _activeLoadingScreen;
        }

        /// <summary>
        /// Destroy the current loading screen.
        /// </summary>
        public void DestroyLoadingScreen()
        {
            if (_activeLoadingScreen != null)
            {
                UnityEngine.Object.Destroy(_activeLoadingScreen);
            }
        }

        /// <summary>
        /// Manual call after presenting a live ad video of the specified type.
        /// An example of when manually keeping track of video ad views is necessary is when your app
        /// offers users incentives (eg. extra in-game currency or lifelines) to watch video ads.
        /// At the end of the video ad, it's not sufficient to rely on just the call to onInterstitialDismissed callback
        /// since the user may leave the ad and go back to your app without watching the entire video. In this case,
        /// you would call this method on a button press confirming that the user has watched the entire video.
        /// See  http://developer.mopub.com/features/interstitial-advanced-tracking/
        /// </summary>
        /// <param name="type">ad type: banner,rewarded,...</param>
        /// <param name="location">where is the ad placed (victory screen,...)</param>
        public void MarkVideoAdsShown(AD_TYPE type, AD_LOCATION location)
        {
            MarkVideoAdsShown(type, location.ToString());
        }

        /// <summary>
        /// Manual call after presenting a live ad video of the specified type.
        /// An example of when manually keeping track of video ad views is necessary is when your app
        /// offers users incentives (eg. extra in-game currency or lifelines) to watch video ads.
        /// At the end of the video ad, it's not sufficient to rely on just the call to onInterstitialDismissed callback
        /// since the user may leave the ad and go back to your app without watching the entire video. In this case,
        /// you would call this method on a button press confirming that the user has watched the entire video.
        /// See  http://developer.mopub.com/features/interstitial-advanced-tracking/
        /// </summary>
        /// <param name="type">ad type: banner,rewarded,...</param>
        /// <param name="location">person defined location</param>
        public void MarkVideoAdsShown(AD_TYPE type, string location = null)
        {
            AdsEvents.AdsShown(type, location);
            SetNbGamesCount(0);
            _lastTimeInterstitial = Time.unscaledTime;
        }

        /// <summary>
        /// Change the minimum delay between two ads.
        /// If set to 60, the maximum number of ads will be 1 per minute.
        /// </summary>
        /// <param name="newDelay">delay in second.</param>
        public void SetMinDelayBetweenInterstitial( float newDelay)
        {
            _minDelayBetweenInterstitial = newDelay;
        }

        /// <summary>
        /// Change the maximum delay between two ads.
        /// If set to 60, an add will be displayed a least one time per minute.
        /// </summary>
        /// <param name="newDelay">delay in second.</param>
        public void SetMaxDelayBetweenInterstitial(float newDelay)
        {
            _maxDelayBetweenInterstitial = newDelay;
        }

        /// <summary>
        /// Change the minimum number of consecutive games the user plays before seeing an interstitial.
        /// </summary>
        /// <param name="count">number of games.</param>
        public void SetNbOfGamesBetweenInterstitial(int count)
        {
            _nbGamesBetweenInterstitial = count;
        }

        /// <summary>
        /// Predict if an ad should be displayed (Max and Min delay + number of games played)
        /// </summary>
        /// <returns>True if an ad should be played.</returns>
        public bool ShouldPlayInterstitial()
        {
            if (_provider == null) { return false; }
            if ( Time.unscaledTime - _lastTimeInterstitial < _minDelayBetweenInterstitial) { return false; }
            bool shouldShow = (Time.unscaledTime - _lastTimeInterstitial > _maxDelayBetweenInterstitial || _nbGamesCount + 1 >= _nbGamesBetweenInterstitial);
            if (shouldShow && !_provider.IsInterstitialReady)
            {
                AdsEvents.InterstitialFailed("no fill");
            }
            return shouldShow;
        }

        /// <summary>
        /// Display an interstitial if it respect max and min delay.
        /// </summary>
        /// <returns>If ad was shown.</returns>
        public IPromise<bool> DisplayEndGameInterstitial()
        {
            bool shouldShow = ShouldPlayInterstitial();
            SetNbGamesCount(_nbGamesCount + 1);
            if (shouldShow)
            {
                return DisplayInterstitial(AD_LOCATION.END_GAMES);
            }
            else
            {
                return Promise<bool>.Resolved(false);
            }
        }

        #endregion

        #region Constructor/Destructors
        /// <summary>
        /// Class can't be instantiate,use static methods.
        /// </summary>
        /// <param name="minDelayBetweenInterstitial">min delay between two ads.</param>
        /// <param name="maxDelayBetweenInterstitial">max delay between two ads.</param>
        /// <param name="nbGamesBetweenInterstitial">number of games before playing an ad.</param>
        private AdsCenter(float minDelayBetweenInterstitial, float maxDelayBetweenInterstitial, int nbGamesBetweenInterstitial, bool enableFirstAds = false, string appleId = null, string androidId = null)
        {
            _minDelayBetweenInterstitial = minDelayBetweenInterstitial;
            _maxDelayBetweenInterstitial = maxDelayBetweenInterstitial;
            _lastTimeInterstitial = !enableFirstAds ? 0f : 0f - maxDelayBetweenInterstitial;
            _nbGamesBetweenInterstitial = nbGamesBetweenInterstitial;
            _nbGamesCount = (int)DataCache.GetValue(NbGamesCountKey, 0);
            _provider = MoPubProvider.Instance;
            if (_provider != null)
            {
                AdsEvents.AdsInitialization(INIT_STATE.START);
                _provider.Init(appleId, androidId);
                ShowGDPRPopUp(false, "start").Catch(err =>
                {
                    ShellLog.LogWarning(ShellLog.LogSource.Ads, err);
                    return Promise<bool>.Resolved(false);
                }).Then(result =>
                {
                    return Promise<bool>.All(LoadInterstitial(), LoadRewarded());
                }).Then(_=>
                {
                    _initPromise.Resolve();
                }).Catch(err => _initPromise.Reject(err));
            }
            else
            {
                ShellLog.LogWarning(ShellLog.LogSource.Ads, "DON'T FORGET TO DEFINE A GAME OBJECT WITH THE MoPubProvider COMPONENT");
                _initPromise.Reject(new SystemException("DON'T FORGET TO DEFINE A GAME OBJECT WITH THE MoPubProvider COMPONENT"));
            }
        }

        #region Notifications

        public static string Notif_Rewarded_Started = "Notif_Rewarded_Started";
        public static string Notif_Rewarded_Loaded = "Notif_Rewarded_Loaded";
        public static string Notif_Rewarded_LoadFailed = "Notif_Rewarded_LoadFailed";
        public static string Notif_Rewarded_Clicked = "Notif_Rewarded_Clicked";
        public static string Notif_Rewarded_Error = "Notif_Rewarded_Error";
        public static string Notif_Rewarded_Reward = "Notif_Rewarded_Reward";
        public static string Notif_Rewarded_Closed = "Notif_Rewarded_Closed";
        public static string Notif_Rewarded_LeavingApp = "Notif_Rewarded_LeavingApp";

        public static string Notif_Interstitial_Started = "Notif_Interstitial_Started";
        public static string Notif_Interstitial_LoadFailed = "Notif_Interstitial_LoadFailed";
        public static string Notif_Interstitial_Loaded = "Notif_Interstitial_Loaded";
        public static string Notif_Interstitial_Clicked = "Notif_Interstitial_Clicked";
        public static string Notif_Interstitial_Closed = "Notif_Interstitial_Closed";

        #endregion

        private static Promise _initPromise;

        /// <summary>
        ///  Setup the GDPR for the current platform (if required).
        ///  Set the number or games between interstitial
        /// </summary>
        /// <param name="minDelayBetweenInterstitial">min delay between two ads.</param>
        /// <param name="maxDelayBetweenInterstitial">max delay between two ads.</param>
        /// <param name="nbGamesBetweenInterstitial">number of games before playing an ad.</param>
        public static IPromise Init(float minDelayBetweenInterstitial = 0f, float maxDelayBetweenInterstitial = 30f, int nbGamesBetweenInterstitial = 3, bool enableFirstAds = false, string appleId = null, string androidId = null)
        {
            if (Instance != null)
            {
                return Promise.Rejected(new Exception("Already Initialized"));
            }

            _initPromise = new Promise();
            Instance = new AdsCenter(minDelayBetweenInterstitial, maxDelayBetweenInterstitial, nbGamesBetweenInterstitial, enableFirstAds, appleId, androidId);
            return _initPromise;
        }

        /// <summary>
        /// Wait until the provider SDK is initialized.
        /// </summary>
        /// <returns>Promise to track the end of the Provider Initialization.</returns>
        private IPromise WaitUntilIntialized()
        {
            if (_isProviderInitialized)
                return Promise.Resolved();

            Promise prm = new Promise();
            MainThreadExecutor.ExecuteCoroutine( WaitUntilInitializedCoroutine(prm));
            return prm;
        }

        private IEnumerator WaitUntilInitializedCoroutine(Promise prm)
        {
            WaitForSecondsRealtime waiting = new WaitForSecondsRealtime(0.1f);
            int tries = 0;
            while (_provider != null && !_provider.IsSDKInitialized() && tries <=  30)
            {
                yield return waiting;
                tries++;
            }
            yield return waiting;
            if (tries > 30)
            {
                _hasProviderfailed = true;
                prm.Reject(new Exception("Provider couldn't be initialized."));
                yield break;
            }
            _isProviderInitialized = _provider != null;
            if (_isProviderInitialized)
                prm.Resolve();
            else
                prm.Reject(new Exception("No Provider Defined."));
        }

        public static int TimeOutSecond = 10;

        #endregion


        #region Ads Methods

        #region Interstitial

        /// <summary>
        /// Load an interstitial from the provider if needed.
        /// </summary>
        /// <returns>Promise to resolve when the interstitial is loaded or not.</returns>
        public IPromise<bool> LoadInterstitial()
        {
            return LoadInterstitial(false);
        }

        /// <summary>
        /// Load an interstitial from the provider if needed.
        /// </summary>
        /// <param name="exponentialBackOff">if exponentialBackOff currently running</param>
        /// <returns>Promise to resolve when the interstitial is loaded or not.</returns>
        private IPromise<bool> LoadInterstitial(bool exponentialBackOff, int nbRepeat = 1)
        {
            if (_provider == null) throw new ProviderNotSetupException();

            if (_interLoadBackOff == null)
            {
                _interLoadBackOff = new ExponentialBackOff((_nbRepeat) => { LoadInterstitial(true,_nbRepeat); });
            }
            else if(!exponentialBackOff)
            {
                _interLoadBackOff.Reset();
            }

            return WaitUntilIntialized().ThenInMainThread(() =>
            {
                return _provider.LoadInterstitial(exponentialBackOff,nbRepeat).Then(loaded =>
                {
                    if (_interLoadBackOff != null)
                    {
                        if (loaded)
                        {
                            _interLoadBackOff.Succeded();
                        }
                        else
                        {
                            _interLoadBackOff.Failed();
                        }
                    }
                    return loaded;
                });
            });
        }

        /// <summary>
        /// Display an interstitial if it was loaded before.
        /// </summary>
        /// <param name="location">where is the ad placed (victory screen,...)</param>
        /// <returns>Promise to resolve when the interstitial is shown or not.</returns>
        public IPromise<bool> DisplayInterstitial(AD_LOCATION location)
        {
            return DisplayInterstitial(location.ToString());
        }

        /// <summary>
        /// Display an interstitial if it was loaded before.
        /// </summary>
        /// <param name="location">person defined location.</param>
        /// <returns>Promise to resolve when the interstitial is shown or not.</returns>
        public IPromise<bool> DisplayInterstitial(string location = null)
        {
            ShowLoadingScreen();
            return WaitUntilIntialized().Then(() =>
            {
                if (_provider.IsInterstitialReady)
                {
                    DestroyLoadingScreen();
                    AdsEvents.InterstitialPrint(location);
                    return _provider.DisplayInterstitial();
                }
                else
                {
                    if (_loadingScreen == null)
                    {
                        LoadInterstitial();
                        return Promise<bool>.Rejected(new System.TimeoutException());
                    }

                    Promise<bool> result = new Promise<bool>();
                    Sequence timeoutSequence = Sequence.Create()
                        .AddRealTimeDelay(TimeOutSecond)
                        .AddAction(() =>
                        {
                            if (result.CurState == PromiseState.Pending)
                            {
                                AdsEvents.InterstitialFailed("no fill");
                                result.Reject(new System.TimeoutException());
                            }

                            DestroyLoadingScreen();
                        });
                    LoadInterstitial().Then(loaded =>
                    {
                        if (timeoutSequence.IsRunning) { timeoutSequence.StopNow(); }
                        DestroyLoadingScreen();
                        if (loaded && result.CurState == PromiseState.Pending)
                        {
                            AdsEvents.InterstitialPrint(location);
                            return _provider.DisplayInterstitial().Then(shown =>
                            {
                                if(result.CurState == PromiseState.Pending)
                                    result.Resolve(shown);
                                return shown;
                            });
                        }
                        else
                        {
                            if(result.CurState == PromiseState.Pending)
                                result.Reject(new System.TimeoutException());
                            return Promise<bool>.Resolved(false);
                        }
                    });
                    timeoutSequence.Run();
                    return result;
                }
            }).Catch(err => { DestroyLoadingScreen(); return CrossPromotionController.GetInterstitial(); })
            .Then(shown =>
            {
                if (shown)
                {
                    MarkVideoAdsShown(AD_TYPE.Interstitial, location);
                }

                return shown;
            });
        }

        #endregion

        #region Rewarded Videos

        /// <summary>
		/// Load a rewarded video from the provider if needed.
		/// </summary>
		/// <returns>Promise to resolve when the rewarded video is loaded or not.</returns>
		public IPromise<bool> LoadRewarded(bool exponentialBackOff = false, int nbRepeat = 1)
        {
            if (_provider == null) throw new ProviderNotSetupException();

            if (_rewardedLoadBackOff == null)
            {
                _rewardedLoadBackOff = new ExponentialBackOff((_nbRepeat) => { LoadRewarded(true, _nbRepeat); });
            }
            else if (!exponentialBackOff)
            {
                _rewardedLoadBackOff.Reset();
            }

            return WaitUntilIntialized().ThenInMainThread(() =>
            {
                return _provider.LoadRewarded(exponentialBackOff, nbRepeat).Then(loaded =>
                {
                    if (_rewardedLoadBackOff != null)
                    {
                        if (loaded)
                        {
                            _rewardedLoadBackOff.Succeded();
                        }
                        else
                        {
                            _rewardedLoadBackOff.Failed();
                        }
                    }
                    return loaded;
                });
            });
        }
        
        /// <summary>
		/// Display a rewarded video if it was loaded before.
		/// </summary>
		/// <param name="location">where is the ad placed (victory screen,...)</param>
		/// <returns>Promise to resolve when the rewarded video is shown or not.</returns>
		public IPromise<ActionToken> DisplayRewarded(AD_LOCATION location)
        {
            return DisplayRewarded(location.ToString());
        }

        /// <summary>
		/// Display a rewarded video if it was loaded before.
		/// </summary>
		/// <param name="location">person defined location.</param>
		/// <returns>Promise to resolve when the rewarded video is shown or not.</returns>
		public IPromise<ActionToken> DisplayRewarded(string location = null)
        {
            ShowLoadingScreen();
            return WaitUntilIntialized().Then(() =>
            {
                Promise<ActionToken> result = new Promise<ActionToken>();
                Func<string, ActionToken> shownCallback = token =>
                {
                    if(string.IsNullOrEmpty(token))
                    {
                        if (result.CurState == PromiseState.Pending)
                        {
                            result.Resolve(null);
                        }

                        return null;
                    }

                    var actionToken = new ActionToken(ACTION_ID.DISPLAY_REWARDED.ToString(), (JSONObject)null);
                    DataLoader.GetOne<ActionToken>("/signed/ads/reward/video/create", "action_token", actionToken.ToJSON(), null, true, null,
                        false, false, false, true, null, 3, TIME_UNIT.Hours);
                    if (result.CurState == PromiseState.Pending)
                    {
                        result.Resolve(actionToken);
                    }

                    return actionToken;
                };

                if (_provider.IsRewardedReady)
                {
                    DestroyLoadingScreen();
                    AdsEvents.RewardedPrint(location);
                    return _provider.DisplayRewarded().Then(shownCallback);
                }
                else
                {
                    if (_loadingScreen == null)
                    {
                        LoadRewarded();
                        return Promise<ActionToken>.Resolved(null);
                    }

                    Sequence timeoutSequence = Sequence.Create()
                        .AddRealTimeDelay(TimeOutSecond)
                        .AddAction(() =>
                        {
                            if (result.CurState == PromiseState.Pending)
                            {
                                AdsEvents.RewardedFailed("no fill");
                                result.Reject(new System.TimeoutException());
                                DestroyLoadingScreen();
                            }
                        });
                    LoadRewarded().Then(loaded =>
                    {
                        if (timeoutSequence.IsRunning) { timeoutSequence.StopNow(); }
                        DestroyLoadingScreen();
                        if (loaded && result.CurState == PromiseState.Pending)
                        {
                            AdsEvents.RewardedPrint(location);
                            return _provider.DisplayRewarded().Then(shownCallback);
                        }
                        else
                        {
                            if (result.CurState == PromiseState.Pending)
                                result.Resolve(null);
                            return Promise<ActionToken>.Resolved(null);
                        }
                    });;
                    timeoutSequence.Run();
                    return result;
                }
            }).Catch(err => { DestroyLoadingScreen(); return Promise<ActionToken>.Rejected(err); }).Then(shown =>
            {
                if(shown != null)
                {
                    MarkVideoAdsShown(AD_TYPE.Rewarded, location);
                }

                return shown;
            });
        }
        #endregion

        #region Banner

        public IPromise DisplayBanner()
        {
            return WaitUntilIntialized().Then(()=>
            {
                _provider.DisplayBanner();
            });
        }

        public void HideBanner()
        {
            if (_provider != null)
            {
                _provider.HideBanner();
            }
        }

        #endregion

        #endregion


        #region GDPR

        /// <summary>
        /// Show the GDPR popup if needed.
        /// </summary>
        /// <param name="force">if true, will trigger the GDPR popup even if it was done before.</param>
        /// <param name="location">person location of the popup (setting,enter_game,menu,...)</param>
        /// <returns>Promise to resolve when GDPR popup is closed.True if player entered any data (permissions for example.)</returns>
        public IPromise<bool> ShowGDPRPopUp(bool force = false, string location = "settings")
        {
            if(_gdprPromise != null && _gdprPromise.CurState == PromiseState.Pending)
            {
                return _gdprPromise;
            }
            lastGDPRLocation = location;
            _gdprPromise = WaitUntilIntialized().ThenInMainThread(() =>
            {
                if (_provider.CanShowPopUp() || force)
                {
                    if (GDPRPopup == null || GDPRCanvas == null)
                    {
                        lastGDPRIsCustom = false;
                        GDPREvents.GDPRPopupShow(lastGDPRIsCustom, location);
                        return _provider.ShowGDPRPopUp(force);
                    }
                    else
                    {
                        lastGDPRIsCustom = true;
                        GDPREvents.GDPRPopupShow(lastGDPRIsCustom, location);
                        var popupObj = UnityEngine.Object.Instantiate<GDPRPopup>(GDPRPopup, GDPRCanvas);
                        return popupObj.GetCallBack();
                    }
                }
                else
                {
                    return Promise<bool>.Rejected(new Exception("No PopUp needed."));
                }
            });
            return _gdprPromise;
        }

        private Promise<bool> _gdprPromise;

        internal void SetGDPRConsent(GDPREvents.CONSENT_TYPE type)
        {
            WaitUntilIntialized().Then(()=>
            {
                if(GetGDPRConsent() != type)
                {
                    _provider.SetGDPRConsent(type);
                    GDPREvents.GDPRStatusChanged(type, lastGDPRIsCustom, lastGDPRLocation);
                }
            });
        }

        public GDPREvents.CONSENT_TYPE GetGDPRConsent()
        {
            return _provider.GetGDPRConsent();
        }

        #endregion

        #region NbGames

        /// <summary>
        /// Set Number of games the player played since the last ad.
        /// </summary>
        /// <param name="nb">number of consecutive games without ads.</param>
        private void SetNbGamesCount(int nb)
        {
            _nbGamesCount = nb;
            DataCache.CacheValue(NbGamesCountKey, _nbGamesCount, -1, TIME_UNIT.Milliseconds);
        }
        #endregion
    }
}
