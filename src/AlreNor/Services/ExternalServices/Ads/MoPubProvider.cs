using System;
using System.Collections;
using System.Collections.Generic;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Tools;
using RSG;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Services.ExternalServices.Ads
{
    public class MoPubProvider : MonoBehaviour, IAdsProvider
    {
        [SerializeField] private MoPubPlateformIds iPhone;
        [SerializeField] private MoPubPlateformIds iPad;
        [SerializeField] private MoPubPlateformIds androidPhone;
        [SerializeField] private MoPubPlateformIds androidTablet;
        List<MoPubBase.MediatedNetwork> MediatedNetworksList;
        Dictionary<string, object> NetworkConfiguration;
        private MoPubPlateformIds _choosenMoPubPlateform;
        
        private bool wasShowingBanner;
        
        private bool sdkInitialized = false;
        private bool adUnitsAdded = false;
        
        internal static MoPubProvider Instance;
        private Promise<bool> interPromise;
        private Promise<bool> _loadingInterstitialPromise;
        bool isInterstitialReady;
        public bool IsInterstitialReady => isInterstitialReady;

        bool showingBanner;

        private Promise<string> rewardedPromise;
        private Promise<bool> _loadingRewardedPromise;
        string videoReward;
        bool rewardedReady;
        public bool IsRewardedReady => rewardedReady;
        bool rewardedClicked;

        public bool IsSDKInitialized()
        {
            return MoPubAndroid.IsSdkInitialized && sdkInitialized && adUnitsAdded;
        }

        public void Init(string appleId, string androidId)
        {
            SelectPlateform();

            if (_choosenMoPubPlateform == null)
            {
                return;
            }
            
            MediatedNetworksList = new List<MoPubBase.MediatedNetwork>();
            MediatedNetworksList.Add(new MoPubBase.SupportedNetwork.Unity());
            MediatedNetworksList.Add(new MoPubBase.SupportedNetwork.Tapjoy());
            MediatedNetworksList.Add(new MoPubBase.SupportedNetwork.Vungle());
            MediatedNetworksList.Add(new MoPubBase.SupportedNetwork.Facebook());
            MediatedNetworksList.Add(new MoPubBase.SupportedNetwork.Chartboost());
            MediatedNetworksList.Add(new MoPubBase.SupportedNetwork.AdMob());
            MediatedNetworksList.Add(new MoPubBase.SupportedNetwork.IronSource());
            
            InitFyber();
            InitOgury();

            MoPubAndroid.InitializeSdk(new MoPubBase.SdkConfiguration()
            {
                AdUnitId = _choosenMoPubPlateform.interstitialIds[0],
                MediatedNetworks = MediatedNetworksList.ToArray()
            });

            StartCoroutine(InitCoroutine());
        }
        
        private void InitFyber()
        {
            if (!string.IsNullOrEmpty(_choosenMoPubPlateform.FyberId))
            {
                string adapterClassName = string.Empty;
                adapterClassName = "com.inneractive.api.ads.mediations.InneractiveAdapter";
            
                MoPubBase.MediatedNetwork fyberAdapter = new MoPubBase.MediatedNetwork
                {
                    AdapterConfigurationClassName = adapterClassName,
                    NetworkConfiguration = new Dictionary<string, object>()
                    {
                        {"appId", _choosenMoPubPlateform.FyberId },
                    },
                };

                MediatedNetworksList.Add(fyberAdapter);
            }
        }
        
        private void InitOgury()
        {
            if (!string.IsNullOrEmpty(_choosenMoPubPlateform.OguryId))
            {
                string adapterClassName = string.Empty;
                adapterClassName = "com.mopub.OguryAdapter";
            
                MoPubBase.MediatedNetwork oguryAdapter = new MoPubBase.MediatedNetwork
                {
                    AdapterConfigurationClassName = adapterClassName,
                    NetworkConfiguration = new Dictionary<string, object>()
                    {
                        {"appId", _choosenMoPubPlateform.OguryId },
                    },
                };
                
                MediatedNetworksList.Add(oguryAdapter);
            }
        }

        IEnumerator InitCoroutine()
        {
            while (!MoPubAndroid.IsSdkInitialized)
            {
                yield return new WaitForSecondsRealtime(0.2f);
            }

            MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(_choosenMoPubPlateform.rewardedIds);
            MoPubAndroid.LoadInterstitialPluginsForAdUnits(_choosenMoPubPlateform.interstitialIds);
            MoPubAndroid.LoadBannerPluginsForAdUnits(_choosenMoPubPlateform.bannerIds);

            adUnitsAdded = true;
        }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else if(Instance != this)
            {
                Destroy(gameObject);
            }
        }

        void SelectPlateform()
        {
#if UNITY_ANDROID
            _choosenMoPubPlateform = DeviceDetector.GetDeviceType() == DeviceDetector.DEVICE_TYPE.TABLET
                ? androidTablet
                : androidPhone;
#else
        _choosenMoPubPlateform = DeviceDetector.GetDeviceType() == DeviceDetector.DEVICE_TYPE.TABLET
            ? iPad
            : iPhone;
#endif
            if (_choosenMoPubPlateform != null)
            {
                if (!_choosenMoPubPlateform.isActive)
                {
                    _choosenMoPubPlateform = null;
                }
            }
        }
        
        void OnEnable()
		{
			MoPubManager.OnAdLoadedEvent += onAdLoadedEvent;
			MoPubManager.OnAdFailedEvent += onAdFailedEvent;
			MoPubManager.OnAdClickedEvent += onAdClickedEvent;
			MoPubManager.OnAdExpandedEvent += onAdExpandedEvent;
			MoPubManager.OnAdCollapsedEvent += onAdCollapsedEvent;
			MoPubManager.OnSdkInitializedEvent += (message) =>
			{
				Debug.Log("MOPUB INIT : " + message);
				sdkInitialized = true;
			};

			MoPubManager.OnInterstitialLoadedEvent += onInterstitialLoadedEvent;
			MoPubManager.OnInterstitialFailedEvent += onInterstitialFailedEvent;
			MoPubManager.OnInterstitialShownEvent += onInterstitialShownEvent;
			MoPubManager.OnInterstitialClickedEvent += onInterstitialClickedEvent;
			MoPubManager.OnInterstitialDismissedEvent += onInterstitialDismissedEvent;
			MoPubManager.OnInterstitialExpiredEvent += onInterstitialExpiredEvent;

			MoPubManager.OnRewardedVideoLoadedEvent += onRewardedVideoLoadedEvent;
			MoPubManager.OnRewardedVideoFailedEvent += onRewardedVideoFailedEvent;
			MoPubManager.OnRewardedVideoExpiredEvent += onRewardedVideoExpiredEvent;
			MoPubManager.OnRewardedVideoShownEvent += onRewardedVideoShownEvent;
			MoPubManager.OnRewardedVideoClickedEvent += onRewardedVideoClickedEvent;
			MoPubManager.OnRewardedVideoFailedToPlayEvent += onRewardedVideoFailedToPlayEvent;
			MoPubManager.OnRewardedVideoReceivedRewardEvent += onRewardedVideoReceivedRewardEvent;
			MoPubManager.OnRewardedVideoClosedEvent += onRewardedVideoClosedEvent;
			MoPubManager.OnRewardedVideoLeavingApplicationEvent += onRewardedVideoLeavingApplicationEvent;

			
			MoPubManager.OnConsentDialogFailedEvent += GDPRConstentFailed;
			MoPubManager.OnConsentDialogLoadedEvent += GDPRConstentLoaded;
			MoPubManager.OnConsentDialogShownEvent += GDPRConstentShown;
			MoPubManager.OnConsentStatusChangedEvent += GDPRConstentStatusChanged;
		}

        void OnDisable()
		{
			MoPubManager.OnAdLoadedEvent -= onAdLoadedEvent;
			MoPubManager.OnAdFailedEvent -= onAdFailedEvent;
			MoPubManager.OnAdClickedEvent -= onAdClickedEvent;
			MoPubManager.OnAdExpandedEvent -= onAdExpandedEvent;
			MoPubManager.OnAdCollapsedEvent -= onAdCollapsedEvent;

			MoPubManager.OnInterstitialLoadedEvent -= onInterstitialLoadedEvent;
			MoPubManager.OnInterstitialFailedEvent -= onInterstitialFailedEvent;
			MoPubManager.OnInterstitialShownEvent -= onInterstitialShownEvent;
			MoPubManager.OnInterstitialClickedEvent -= onInterstitialClickedEvent;
			MoPubManager.OnInterstitialDismissedEvent -= onInterstitialDismissedEvent;
			MoPubManager.OnInterstitialExpiredEvent -= onInterstitialExpiredEvent;

			MoPubManager.OnRewardedVideoLoadedEvent -= onRewardedVideoLoadedEvent;
			MoPubManager.OnRewardedVideoFailedEvent -= onRewardedVideoFailedEvent;
			MoPubManager.OnRewardedVideoExpiredEvent -= onRewardedVideoExpiredEvent;
			MoPubManager.OnRewardedVideoShownEvent -= onRewardedVideoShownEvent;
			MoPubManager.OnRewardedVideoClickedEvent -= onRewardedVideoClickedEvent;
			MoPubManager.OnRewardedVideoFailedToPlayEvent -= onRewardedVideoFailedToPlayEvent;
			MoPubManager.OnRewardedVideoReceivedRewardEvent -= onRewardedVideoReceivedRewardEvent;
			MoPubManager.OnRewardedVideoClosedEvent -= onRewardedVideoClosedEvent;
			MoPubManager.OnRewardedVideoLeavingApplicationEvent -= onRewardedVideoLeavingApplicationEvent;

			
			MoPubManager.OnConsentDialogFailedEvent -= GDPRConstentFailed;
			MoPubManager.OnConsentDialogLoadedEvent -= GDPRConstentLoaded;
			MoPubManager.OnConsentDialogShownEvent -= GDPRConstentShown;
			MoPubManager.OnConsentStatusChangedEvent -= GDPRConstentStatusChanged;
		}
        
        public IPromise<bool> DisplayInterstitial()
        {
            if (interPromise != null && interPromise.CurState == PromiseState.Pending)
            {
                return interPromise;
            }

            if (_choosenMoPubPlateform == null)
                return Promise<bool>.Rejected(new InactivePlatformException());
            interPromise = new Promise<bool>();
            wasShowingBanner = showingBanner;
            if (wasShowingBanner)
                HideBanner();
            MoPubAndroid.ShowInterstitialAd(_choosenMoPubPlateform.interstitialIds[0]);
            return interPromise;
        }

        public IPromise<bool> LoadInterstitial(bool fromExpo = false, int nbRepeat = 1)
        {
            if (_choosenMoPubPlateform == null || !_choosenMoPubPlateform.isActive)
            {
               return Promise<bool>.Rejected(new InactivePlatformException());
            }
            
            if (_loadingInterstitialPromise != null)
            {
                if (_loadingInterstitialPromise.CurState == PromiseState.Pending || IsInterstitialReady)
                {
                    return _loadingInterstitialPromise;
                }
            }
            
            AdsEvents.InterstitialRequestAds();
            
            MoPubAndroid.RequestInterstitialAd(_choosenMoPubPlateform.interstitialIds[0]);
            _loadingInterstitialPromise = new Promise<bool>();
            
            return _loadingInterstitialPromise;
        }

        void onInterstitialLoadedEvent(string adUnitId)
        {
            Debug.Log("onInterstitialLoadedEvent: " + adUnitId);
            if (_loadingInterstitialPromise != null && _loadingInterstitialPromise.CurState == PromiseState.Pending)
            {
                _loadingInterstitialPromise.Resolve(true);
            }

            EventListenerCenter.Default.SetValueAndForceNotify(AdsCenter.Notif_Interstitial_Loaded, true);
            isInterstitialReady = true;
        }

        void onInterstitialFailedEvent(string adUnitId, string error)
        {
            Debug.Log("onInterstitialFailedEvent: " + adUnitId);

            if (_loadingInterstitialPromise != null && _loadingInterstitialPromise.CurState == PromiseState.Pending)
            {
                _loadingInterstitialPromise.Resolve(false);
            }

            EventListenerCenter.Default.SetValueAndForceNotify(AdsCenter.Notif_Interstitial_LoadFailed, true);
            AdsEvents.InterstitialFailed(error);
            isInterstitialReady = false;
        }

        void onInterstitialShownEvent(string adUnitId)
        {
            Debug.Log("onInterstitialShownEvent: " + adUnitId);
            isInterstitialReady = false;
            EventListenerCenter.Default.SetValueAndForceNotify(AdsCenter.Notif_Interstitial_Started, true);
        }

        void onInterstitialClickedEvent(string adUnitId)
        {
            Debug.Log("onInterstitialClickedEvent: " + adUnitId);
            EventListenerCenter.Default.SetValueAndForceNotify(AdsCenter.Notif_Interstitial_Clicked, true);
        }
        
        void onInterstitialDismissedEvent(string adUnitId)
        {
            Debug.Log("onInterstitialDismissedEvent: " + adUnitId);

            if (interPromise != null && interPromise.CurState == PromiseState.Pending)
            {
                interPromise.Resolve(true);
            }

            EventListenerCenter.Default.SetValueAndForceNotify(AdsCenter.Notif_Interstitial_Closed, true);
            isInterstitialReady = false;
            LoadInterstitial();
            if (wasShowingBanner)
            {
                DisplayBanner();
                wasShowingBanner = false;
            }
        }
        
        void onInterstitialExpiredEvent(string adUnitId)
        {
            Debug.Log("onInterstitialExpiredEvent: " + adUnitId);

            if (_loadingInterstitialPromise != null && _loadingInterstitialPromise.CurState == PromiseState.Pending)
            {
                _loadingInterstitialPromise.Resolve(false);
            }

            isInterstitialReady = false;
            AdsEvents.InterstitialFailed("expired");
        }
     
        public void DisplayBanner()
        {
            if (!showingBanner && _choosenMoPubPlateform != null)
            {
                MoPubAndroid.CreateBanner(_choosenMoPubPlateform.bannerIds[0], _choosenMoPubPlateform.bannerPosition);
                showingBanner = true;
            }
        }

        public void RefreshAds()
        {
            HideBanner();
            DisplayBanner();
        }

        public void HideBanner()
        {
            if (showingBanner)
            {
                MoPubAndroid.ShowBanner(_choosenMoPubPlateform.bannerIds[0], false );
                MoPubAndroid.DestroyBanner(_choosenMoPubPlateform.bannerIds[0] );
                showingBanner = false;
            }
        }
        
        void onAdLoadedEvent(string adUnitId, float height)
        {
            Debug.Log("onAdLoadedEvent. height: " + height);
        }

        void onAdFailedEvent(string adUnitId, string error)
        {
            Debug.Log("onAdFailedEvent: " + adUnitId);
            AdsEvents.BannerFailed(error);
        }

        void onAdClickedEvent(string adUnitId)
        {
            Debug.Log("onAdClickedEvent: " + adUnitId);
        }

        void onAdExpandedEvent(string adUnitId)
        {
            Debug.Log("onAdExpandedEvent: " + adUnitId);
        }

        void onAdCollapsedEvent(string adUnitId)
        {
            Debug.Log("onAdCollapsedEvent: " + adUnitId);
        }

        public IPromise<string> DisplayRewarded()
        {

            if (rewardedPromise != null && rewardedPromise.CurState == PromiseState.Pending)
            {
                return rewardedPromise;
            }

            if (_choosenMoPubPlateform == null)
                return Promise<string>.Rejected(new InactivePlatformException());
            rewardedPromise = new Promise<string>();
            
            wasShowingBanner = showingBanner;
            videoReward = null;
            if (wasShowingBanner)
                HideBanner();
            MoPubAndroid.ShowRewardedVideo(_choosenMoPubPlateform.rewardedIds[0]);
            rewardedClicked = false;
            return rewardedPromise;
        }
        
        public IPromise<bool> LoadRewarded(bool fromExpo = false, int nbRepeat = 1)
        {
            if (_choosenMoPubPlateform == null || !_choosenMoPubPlateform.isActive)
            {
                return Promise<bool>.Rejected(new InactivePlatformException());
            }
            
            if (_loadingRewardedPromise != null)
            {
                if (_loadingRewardedPromise.CurState == PromiseState.Pending || IsRewardedReady)
                {
                    return _loadingRewardedPromise;
                }
            }
            
            AdsEvents.RewardedRequestAds();

            MoPubAndroid.RequestRewardedVideo(
                _choosenMoPubPlateform.rewardedIds[0], 
                null,
                null,
                null,
                99999,
                99999,
                null);
                
            _loadingRewardedPromise = new Promise<bool>();
            
            return _loadingRewardedPromise;
        }

        void onRewardedVideoLoadedEvent(string adUnitId)
        {
            Debug.Log("onRewardedVideoLoadedEvent: " + adUnitId);
            if (_loadingRewardedPromise != null && _loadingRewardedPromise.CurState == PromiseState.Pending)
            {
                _loadingRewardedPromise.Resolve(true);
            }

            rewardedReady = true;
            
            EventListenerCenter.Default.SetValueAndForceNotify(AdsCenter.Notif_Rewarded_Loaded, true);
        }

        void onRewardedVideoFailedEvent(string adUnitId, string error)
        {
            Debug.Log("onRewardedVideoFailedEvent: " + adUnitId);
            if (_loadingRewardedPromise != null && _loadingRewardedPromise.CurState == PromiseState.Pending)
            {
                _loadingRewardedPromise.Resolve(false);
            }

            rewardedReady = false;

            AdsEvents.RewardedFailed(error);
            
            EventListenerCenter.Default.SetValueAndForceNotify(AdsCenter.Notif_Rewarded_LoadFailed, true);
        }

        void onRewardedVideoExpiredEvent(string adUnitId)
        {
            if (_loadingRewardedPromise != null && _loadingRewardedPromise.CurState == PromiseState.Pending)
            {
                _loadingRewardedPromise.Resolve(false);
            }

            rewardedReady = false;
            Debug.Log("onRewardedVideoExpiredEvent: " + adUnitId);
            AdsEvents.RewardedFailed("expired");
        }

        void onRewardedVideoShownEvent(string adUnitId)
        {
            Debug.Log("onRewardedVideoShownEvent: " + adUnitId);
            rewardedReady = false;
            EventListenerCenter.Default.SetValueAndForceNotify(AdsCenter.Notif_Rewarded_Started, true);
        }

        void onRewardedVideoClickedEvent(string adUnitId)
        {
            Debug.Log("onRewardedVideoClickedEvent: " + adUnitId);
            rewardedReady = false;
            rewardedClicked = true;
            EventListenerCenter.Default.SetValueAndForceNotify(AdsCenter.Notif_Rewarded_Clicked, true);
        }

        void onRewardedVideoFailedToPlayEvent(string adUnitId, string error)
        {
            Debug.Log("onRewardedVideoFailedToPlayEvent: " + adUnitId);
            if (rewardedPromise != null && rewardedPromise.CurState == PromiseState.Pending)
            {
                rewardedPromise.Resolve(null);
            }
            
            AdsEvents.RewardedFailed(error);
            EventListenerCenter.Default.SetValueAndForceNotify(AdsCenter.Notif_Rewarded_Error, true);
            rewardedReady = false;
        }

        void onRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount)
        {
            Debug.Log("onRewardedVideoReceivedRewardEvent: " + adUnitId + " -> " + label + " -> " + amount);
            videoReward = Guid.NewGuid().ToString();
            rewardedReady = false;
            EventListenerCenter.Default.SetValueAndForceNotify(AdsCenter.Notif_Rewarded_Reward, true);
        }
        
        void onRewardedVideoClosedEvent(string adUnitId)
        {
            Debug.Log("onRewardedVideoClosedEvent: " + adUnitId);
            EventListenerCenter.Default.SetValueAndForceNotify(AdsCenter.Notif_Rewarded_Closed, true);

            if (rewardedPromise != null && rewardedPromise.CurState == PromiseState.Pending)
            {
                rewardedPromise.Resolve(videoReward);
            }
            
            rewardedReady = false;
            LoadRewarded();
            if (wasShowingBanner)
            {
                DisplayBanner();
                wasShowingBanner = false;
            }
        }

        void onRewardedVideoLeavingApplicationEvent(string adUnitId)
        {
            Debug.Log("onRewardedVideoLeavingApplicationEvent: " + adUnitId);

            if (!rewardedClicked)
            {
                if (rewardedPromise != null && rewardedPromise.CurState == PromiseState.Pending)
                {
                    rewardedPromise.Resolve(null);
                }
            }

        }

        public void SetGDPRConsent(GDPREvents.CONSENT_TYPE type)
        {
            switch (type)
            {
                case GDPREvents.CONSENT_TYPE.ACCEPTED:
                    MoPubAndroid.PartnerApi.GrantConsent();
                    break;
                case GDPREvents.CONSENT_TYPE.DENIED:
                    MoPubAndroid.PartnerApi.RevokeConsent();
                    break;
                default:
                    MoPubAndroid.PartnerApi.GrantConsent();
                    break;
            }
        }

        public GDPREvents.CONSENT_TYPE GetGDPRConsent()
        {
            return GetGDPRConsent(MoPubAndroid.CurrentConsentStatus);
        }

        private static GDPREvents.CONSENT_TYPE GetGDPRConsent(MoPubBase.Consent.Status status)
        {
            switch (status)
            {
                case MoPubBase.Consent.Status.Denied:
                    return GDPREvents.CONSENT_TYPE.DENIED;
                case MoPubBase.Consent.Status.Consented:
                    return GDPREvents.CONSENT_TYPE.ACCEPTED;
                default:
                    return GDPREvents.CONSENT_TYPE.UNKNOWN;
            }
        }
        
        private Promise<bool> _gdprPromise;
        
        public IPromise<bool> ShowGDPRPopUp(bool force = false)
        {
            if (_gdprPromise != null && _gdprPromise.CurState == PromiseState.Pending)
            {
                return _gdprPromise;
            }

            _gdprPromise = new Promise<bool>();
            MoPubAndroid.LoadConsentDialog();
            
            return _gdprPromise;
        }

        private void GDPRConstentFailed(string error)
        {
            _gdprPromise.Reject(new Exception(error));
        }

        private void GDPRConstentLoaded()
        {
            MoPubAndroid.ShowConsentDialog();
        }

        private void GDPRConstentStatusChanged(MoPubBase.Consent.Status oldStatus, MoPubBase.Consent.Status newStatus,
            bool canCollect)
        {
            if (IsSDKInitialized())
            {
                if (_gdprPromise != null && _gdprPromise.CurState == PromiseState.Pending)
                {
                    _gdprPromise.Resolve(newStatus == MoPubBase.Consent.Status.Consented);
                }
            }
        }

        private void GDPRConstentShown()
        {
            
        }

        public bool CanShowPopUp()
        {
            var applicable = MoPubAndroid.IsGdprApplicable;
            return (!applicable.HasValue || applicable.Value) &&
                   MoPubAndroid.ShouldShowConsentDialog;
        }
    }

    public class ProviderNotSetupException : Exception
    {
        public ProviderNotSetupException() : base("YOU DO NOT SETUP ANY PROVIDER, DON'T TRY TO USE SOMETHING THAT DOESN'T EXIST. IT'S BAD")
        { }
    }
}
