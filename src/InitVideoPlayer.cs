/*
 * Menu actions for ads and cross-promotion. Start initialises AdsCenter, and the other methods
 * show an ad interstitial or a cross-promo interstitial, request every preload promotion type, and
 * swap between the menu and the crossPromoSquare objects.
 */
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.MetaGame.CrossPromotion;
using UnityEngine;

public class InitVideoPlayer : MonoBehaviour
{
    public GameObject menu;
    public GameObject crossPromoSquare;

    private void Start()
    {
        AdsCenter.Init();
    }

    public void GetCrossPromoInterstitial()
    {
        CrossPromotionController.GetInterstitial();
    }
    
    public void GetInterstitial()
    {
        // Uses AdsCenter.Instance, which Start has already initialised through AdsCenter.Init.
        AdsCenter.Instance.DisplayInterstitial().Then(res =>
            {
                Debug.Log("Inter Done : " + res);
            });
    }

    public void GetSquare()
    {
        // This and HideCrossPromoSquare set the two objects to opposite states, so exactly one is
        // active after either call.
        menu.SetActive(false);
        crossPromoSquare.SetActive(true);
    }

    public void RefreshCrossPromoData()
    {
        foreach (var promoType in CrossPromotionManager.Instance.PreloadTypes)
        {
            CrossPromotionController.GetPromotion(promoType);
        }
    }
    
    public void HideCrossPromoSquare()
    {
        menu.SetActive(true);
        crossPromoSquare.SetActive(false);
    }
    
}
