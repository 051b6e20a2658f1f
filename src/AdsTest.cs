/*
 * Sample screen that wires UI buttons to AdsCenter. Start registers a custom consent popup and
 * loading screen before Init, then shows the loading screen through a Sequence action. Update
 * polls readiness and colours two indicator images. The public methods display a rewarded ad, an
 * interstitial, the banner or the consent popup, and log each promise result.
 */
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Libs.JSON;
using UnityEngine;
using UnityEngine.UI;
using AlreNor.Services.DevTools;

public class AdsTest : MonoBehaviour
{
    public Image RewardedReady;
    public Image InterstitialReady;
    public GDPRPopup customPopUp;
    public Transform canvasPopUp;
    public GameObject CustomLoadingScreen;
    public Transform CustomLoadingScreenParent;
    /// <summary>
    /// Banner toggle state, starting false, so the first DisplayBanner call hides the banner.
    /// </summary>
    private bool showBannerNext = false;

    void Start()
    {
        //init the ad controller if you've modified the GDPR popup
        AdsCenter.SetCustomGDPR(customPopUp, canvasPopUp);
        AdsCenter.SetLoadingScreen(CustomLoadingScreen, CustomLoadingScreenParent);
        AdsCenter.Init();
        Sequence.Create().AddAction(() =>
        {
            AdsCenter.Instance.ShowLoadingScreen();
        }).Run();
           
    }

    // Update is called once per frame
    void Update()
    {
        // This refreshes only on every 30th frame, for example 30, 60 and 90, and skips until
        // AdsCenter is initialized and has an instance.
        if (AdsCenter.IsInitialized && AdsCenter.Instance != null && Time.frameCount % 30 == 0)
        {
            InterstitialReady.color = !AdsCenter.Instance.IsInterstitialReady ? Color.red : Color.green;
            RewardedReady.color = !AdsCenter.Instance.IsRewardedReady ? Color.red : Color.green;
        }
    }

    public void DisplayRewarded ()
	{
        AdsCenter.Instance
            .DisplayRewarded()
            .Then(res =>
            {
                // A null result is logged as "null"; any other result is serialised through
                // ToJSON.
                Debug.Log("Rewarded Done : "+(res == null ? "null" : (string)res.ToJSON()));
            })
            .Catch(err => Debug.LogError(err));
	}

    public void DisplayIntertitial()
    {
        AdsCenter.Instance
            .DisplayInterstitial()
            .Then(res =>
            {
                Debug.Log("Inter Done : " + res);
            }); 
    }

    public void DisplayBanner() 
    { 
        // The banner is shown when showBannerNext is true, then the flag flips, so calls
        // alternate: hide, show, hide.
        if(showBannerNext)
            AdsCenter.Instance.DisplayBanner();
        else 
            AdsCenter.Instance.HideBanner(); 
        
        showBannerNext = !showBannerNext;
    }

    /// <summary>
    /// Parameterless public entry that always passes force true to the private overload.
    /// </summary>
    public void DisplayGDPRPopUp()
    {
        DisplayGDPRPopUp(true);
    }

    void DisplayGDPRPopUp(bool force = false)
    {
        AdsCenter.Instance.ShowGDPRPopUp(force, "settings")
            .Then(result =>
            {
                Debug.Log("DONE : " + result);
            })
            .Catch(error =>
            {
                Debug.LogError("Error : " + error);
            });
    }
}
