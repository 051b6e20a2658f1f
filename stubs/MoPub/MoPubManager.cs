// Stand-in for the MoPub Unity SDK (MoPubManager): the SDK's events, raised by the MoPubAndroid stand-in
// one frame or more after the call, through coroutines on a kept GameObject.
using System;
using System.Collections;
using UnityEngine;

public class MoPubManager : MonoBehaviour
{
    public static event Action<string> OnSdkInitializedEvent;

    public static event Action<string, float> OnAdLoadedEvent;
    /// <summary>
    /// No Raise method exists for the failed, clicked, expanded, collapsed, expired,
    /// leaving-application and consent-dialog-failed events, and an event can only be invoked
    /// inside this class, so handlers subscribed to those events are never called here.
    /// </summary>
    public static event Action<string, string> OnAdFailedEvent;
    public static event Action<string> OnAdClickedEvent;
    public static event Action<string> OnAdExpandedEvent;
    public static event Action<string> OnAdCollapsedEvent;

    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action<string> OnInterstitialShownEvent;
    public static event Action<string> OnInterstitialClickedEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string> OnInterstitialExpiredEvent;

    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string, string> OnRewardedVideoFailedEvent;
    public static event Action<string> OnRewardedVideoExpiredEvent;
    public static event Action<string> OnRewardedVideoShownEvent;
    public static event Action<string> OnRewardedVideoClickedEvent;
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;
    public static event Action<string> OnRewardedVideoLeavingApplicationEvent;

    public static event Action<string> OnConsentDialogFailedEvent;
    public static event Action OnConsentDialogLoadedEvent;
    public static event Action OnConsentDialogShownEvent;
    public static event Action<MoPubBase.Consent.Status, MoPubBase.Consent.Status, bool> OnConsentStatusChangedEvent;

    private static MoPubManager runner;

    // Runs each step one frame after the one before it, the first one frame after this call.
    internal static void Later(params Action[] steps)
    {
        if (runner == null)
        {
            GameObject host = new GameObject("MoPubManager");
            DontDestroyOnLoad(host);
            runner = host.AddComponent<MoPubManager>();
        }
        runner.StartCoroutine(Run(steps));
    }

    private static IEnumerator Run(Action[] steps)
    {
        foreach (Action step in steps)
        {
            yield return null;
            step();
        }
    }

    internal static void RaiseSdkInitialized(string adUnitId) { OnSdkInitializedEvent?.Invoke(adUnitId); }
    internal static void RaiseAdLoaded(string adUnitId, float height) { OnAdLoadedEvent?.Invoke(adUnitId, height); }
    internal static void RaiseInterstitialLoaded(string adUnitId) { OnInterstitialLoadedEvent?.Invoke(adUnitId); }
    internal static void RaiseInterstitialFailed(string adUnitId, string error) { OnInterstitialFailedEvent?.Invoke(adUnitId, error); }
    internal static void RaiseInterstitialShown(string adUnitId) { OnInterstitialShownEvent?.Invoke(adUnitId); }
    internal static void RaiseInterstitialDismissed(string adUnitId) { OnInterstitialDismissedEvent?.Invoke(adUnitId); }
    internal static void RaiseRewardedVideoLoaded(string adUnitId) { OnRewardedVideoLoadedEvent?.Invoke(adUnitId); }
    internal static void RaiseRewardedVideoShown(string adUnitId) { OnRewardedVideoShownEvent?.Invoke(adUnitId); }
    internal static void RaiseRewardedVideoFailedToPlay(string adUnitId, string error) { OnRewardedVideoFailedToPlayEvent?.Invoke(adUnitId, error); }
    internal static void RaiseRewardedVideoReceivedReward(string adUnitId, string label, float amount) { OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, label, amount); }
    internal static void RaiseRewardedVideoClosed(string adUnitId) { OnRewardedVideoClosedEvent?.Invoke(adUnitId); }
    internal static void RaiseConsentDialogLoaded() { OnConsentDialogLoadedEvent?.Invoke(); }
    internal static void RaiseConsentDialogShown() { OnConsentDialogShownEvent?.Invoke(); }
    internal static void RaiseConsentStatusChanged(MoPubBase.Consent.Status oldStatus, MoPubBase.Consent.Status newStatus, bool canCollectPersonalInfo) { OnConsentStatusChangedEvent?.Invoke(oldStatus, newStatus, canCollectPersonalInfo); }
}
