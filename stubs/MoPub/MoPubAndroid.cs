// Stand-in for the MoPub Unity SDK (MoPubAndroid): no ad network behind it. Every request fills: the ad is
// loaded a frame later; a shown ad raises its shown event a frame later and its closing events the frame
// after (a rewarded video grants its reward first). Loaded ads, banners and consent are kept as state.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MoPubAndroid
{
    private static readonly HashSet<string> loadedAds = new HashSet<string>();
    // Ad unit id -> whether the banner is shown.
    private static readonly Dictionary<string, bool> banners = new Dictionary<string, bool>();
    private static MoPubBase.Consent.Status consentStatus = MoPubBase.Consent.Status.Unknown;

    public static bool IsSdkInitialized { get; private set; }

    public static string GetSdkName()
    {
        return "MoPub stand-in+unity";
    }

    public static string SdkName
    {
        get { return GetSdkName(); }
    }

    /// <summary>
    /// The mediated networks are only logged and none is started; initialisation always succeeds a
    /// frame later.
    /// </summary>
    public static void InitializeSdk(MoPubBase.SdkConfiguration configuration)
    {
        Debug.Log("MoPub: initialize with ad unit " + configuration.AdUnitId + ", networks: " +
                  string.Join(", ", configuration.MediatedNetworks.Select(n => n.AdapterConfigurationClassName ?? n.GetType().Name)));
        MoPubManager.Later(() =>
        {
            IsSdkInitialized = true;
            MoPubManager.RaiseSdkInitialized(configuration.AdUnitId);
        });
    }

    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
    {
        Debug.Log("MoPub: rewarded video ad units " + string.Join(", ", adUnitIds));
    }

    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds)
    {
        Debug.Log("MoPub: interstitial ad units " + string.Join(", ", adUnitIds));
    }

    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds)
    {
        Debug.Log("MoPub: banner ad units " + string.Join(", ", adUnitIds));
    }

    public static void RequestInterstitialAd(string adUnitId)
    {
        MoPubManager.Later(() =>
        {
            loadedAds.Add(adUnitId);
            MoPubManager.RaiseInterstitialLoaded(adUnitId);
        });
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        if (!loadedAds.Remove(adUnitId))
        {
            MoPubManager.Later(() => MoPubManager.RaiseInterstitialFailed(adUnitId, "no interstitial loaded"));
            return;
        }
        Debug.Log("MoPub: interstitial " + adUnitId + " shown");
        MoPubManager.Later(() => MoPubManager.RaiseInterstitialShown(adUnitId),
            () => MoPubManager.RaiseInterstitialDismissed(adUnitId));
    }

    /// <summary>
    /// The targeting arguments (mediationSettings, keywords, userDataKeywords, latitude, longitude,
    /// customerId) are ignored; the SDK sends them with the ad request.
    /// </summary>
    public static void RequestRewardedVideo(string adUnitId, object mediationSettings = null, string keywords = null,
        string userDataKeywords = null, double latitude = 99999, double longitude = 99999, string customerId = null)
    {
        MoPubManager.Later(() =>
        {
            loadedAds.Add(adUnitId);
            MoPubManager.RaiseRewardedVideoLoaded(adUnitId);
        });
    }

    public static void ShowRewardedVideo(string adUnitId)
    {
        if (!loadedAds.Remove(adUnitId))
        {
            MoPubManager.Later(() => MoPubManager.RaiseRewardedVideoFailedToPlay(adUnitId, "no rewarded video loaded"));
            return;
        }
        Debug.Log("MoPub: rewarded video " + adUnitId + " shown");
        MoPubManager.Later(() => MoPubManager.RaiseRewardedVideoShown(adUnitId), () =>
        {
            // The reward always has an empty label and amount 0, where the SDK passes the reward
            // set for the ad unit.
            MoPubManager.RaiseRewardedVideoReceivedReward(adUnitId, string.Empty, 0);
            MoPubManager.RaiseRewardedVideoClosed(adUnitId);
        });
    }

    /// <summary>
    /// Only records the banner and logs its position. No banner view is drawn, while the SDK places
    /// one on screen at that position.
    /// </summary>
    public static void CreateBanner(string adUnitId, MoPubBase.AdPosition position)
    {
        banners[adUnitId] = true;
        Debug.Log("MoPub: banner " + adUnitId + " created at " + position);
        // 50: the height of the default banner.
        MoPubManager.Later(() => MoPubManager.RaiseAdLoaded(adUnitId, 50));
    }

    public static void ShowBanner(string adUnitId, bool shouldShow)
    {
        if (banners.ContainsKey(adUnitId))
        {
            banners[adUnitId] = shouldShow;
            Debug.Log("MoPub: banner " + adUnitId + (shouldShow ? " shown" : " hidden"));
        }
    }

    public static void DestroyBanner(string adUnitId)
    {
        if (banners.Remove(adUnitId))
        {
            Debug.Log("MoPub: banner " + adUnitId + " destroyed");
        }
    }

    public static MoPubBase.Consent.Status CurrentConsentStatus
    {
        get { return consentStatus; }
    }

    // Where the user is is not known here: null (unknown) unless the host sets it.
    public static bool? IsGdprApplicable { get; set; }

    public static bool ShouldShowConsentDialog
    {
        get { return IsSdkInitialized && IsGdprApplicable != false && consentStatus == MoPubBase.Consent.Status.Unknown; }
    }

    public static void LoadConsentDialog()
    {
        MoPubManager.Later(MoPubManager.RaiseConsentDialogLoaded);
    }

    // Nobody answers the dialog here; consent changes only through PartnerApi.
    public static void ShowConsentDialog()
    {
        Debug.Log("MoPub: consent dialog shown");
        MoPubManager.Later(MoPubManager.RaiseConsentDialogShown);
    }

    public static class PartnerApi
    {
        public static void GrantConsent()
        {
            SetConsent(MoPubBase.Consent.Status.Consented);
        }

        public static void RevokeConsent()
        {
            SetConsent(MoPubBase.Consent.Status.Denied);
        }
    }

    private static void SetConsent(MoPubBase.Consent.Status status)
    {
        MoPubBase.Consent.Status oldStatus = consentStatus;
        consentStatus = status;
        Debug.Log("MoPub: consent " + status);
        if (oldStatus != status)
        {
            MoPubManager.Later(() => MoPubManager.RaiseConsentStatusChanged(oldStatus, status, status == MoPubBase.Consent.Status.Consented));
        }
    }
}
