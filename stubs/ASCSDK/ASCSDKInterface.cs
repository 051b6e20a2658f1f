// Stand-in for the channel ad SDK (ASCSDKInterface) that src/SDKController.cs calls: no ad network behind it.
// It always has an ad ready; a shown video plays to its end and reports PLAY_SUCCESS through OnVideoCallBack,
// or FAILURE while a test sets VideoFails.
// It has no exit dialog of its own, so the game's exit runs.
using System;
using UnityEngine;

public class ASCSDKInterface
{
    private static ASCSDKInterface instance;

    public static ASCSDKInterface Instance
    {
        get { return instance ?? (instance = new ASCSDKInterface()); }
    }

    public Action<CallBackStatus> OnVideoCallBack { get; set; }

    public bool VideoFails { get; set; }

    public void Init()
    {
        Debug.Log("ASCSDK: init");
    }

    public bool GetVideoFlag()
    {
        return true;
    }

    public void ShowVideo()
    {
        Debug.Log("ASCSDK: video shown");
        OnVideoCallBack(VideoFails ? CallBackStatus.FAILURE : CallBackStatus.PLAY_SUCCESS);
    }

    public bool GetIntersFlag()
    {
        return true;
    }

    public void ShowInters()
    {
        Debug.Log("ASCSDK: interstitial shown");
    }

    public bool GetSplashFlag()
    {
        return true;
    }

    public void ShowSplash()
    {
        Debug.Log("ASCSDK: splash shown");
    }

    public bool IsSupportExit()
    {
        return false;
    }

    public void SDKExit()
    {
        Debug.Log("ASCSDK: exit");
    }
}
