/*
 * Contract for an ad network backend, set up with separate Apple and Android ids. It reports
 * readiness and shows interstitial, rewarded and banner ads. It also stores and asks for GDPR
 * consent. Showing and loading return RSG promises that settle later: a bool for interstitials and
 * a string for rewarded ads.
 */
using RSG;
using AlreNor.Services.ExternalServices.Analytics;

namespace AlreNor.Services.ExternalServices.Ads
{
    internal interface IAdsProvider
    {
        bool IsInterstitialReady { get; }
        bool IsRewardedReady { get; }
        void Init(string appleId, string androidId);
        IPromise<bool> DisplayInterstitial();
        IPromise<string> DisplayRewarded();
        void DisplayBanner();
        void RefreshAds();
        void HideBanner();
        bool IsSDKInitialized();
        void SetGDPRConsent(GDPREvents.CONSENT_TYPE type);
        GDPREvents.CONSENT_TYPE GetGDPRConsent();
        IPromise<bool> ShowGDPRPopUp(bool force = false);
        bool CanShowPopUp();
        IPromise<bool> LoadInterstitial(bool fromExpo = false, int nbRepeat = 1);
        IPromise<bool> LoadRewarded(bool fromExpo = false, int nbRepeat = 1);
    }
}
