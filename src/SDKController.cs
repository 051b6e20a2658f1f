/*
 * Lazily created singleton that forwards ad and exit requests to ASCSDKInterface.Instance,
 * checking the matching availability flag before each show call. Init only passes through to the
 * SDK's own Init. ShowVideo first installs a status callback that routes the result to the
 * caller's actions, then plays the video or activates tips.
 */
using UnityEngine;
using System;

public class SDKController
{

    public Transform tips;

    private static SDKController _instance;

    public static SDKController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SDKController();
            }
            return _instance;
        }
    }

    public SDKController()
    {
        Init();
    }
    public void Init()
    {
        ASCSDKInterface.Instance.Init();
    }
    public void ShowVideo(Action successcall = null, Action defeatedcall = null, Action finalcall = null)
    {
        // The SDK callback is replaced on every call, so only the actions from the latest
        // ShowVideo receive a result.
        ASCSDKInterface.Instance.OnVideoCallBack = (CallBackStatus status) =>
        {
            switch (status)
            {
                case CallBackStatus.PLAY_SUCCESS:
                    if(successcall != null)
                    {
                        successcall();
                    }
                    break;
                // Any status other than PLAY_SUCCESS is treated as a failure.
                default:
                    if (defeatedcall != null)
                    {
                        defeatedcall();
                    }
                    break;
            }
        };
        if (ASCSDKInterface.Instance.GetVideoFlag())
        {
            ASCSDKInterface.Instance.ShowVideo();
        }
        else
        {
            // No video is played here, so neither action is invoked by this call; tips is shown
            // instead.
            tips.gameObject.SetActive(true);
        }
    }
    public void ShowInters()
    {
        if (ASCSDKInterface.Instance.GetIntersFlag())
        {
            ASCSDKInterface.Instance.ShowInters();
        }
    }

    public void ShowSplash()
    {
        if(ASCSDKInterface.Instance.GetSplashFlag())
        {
            ASCSDKInterface.Instance.ShowSplash();
        }
    }
    /// <summary>
    /// This only reacts in a frame where Escape is released, so it must be called every frame to
    /// work. The SDK's own exit takes precedence, and myExit runs only when the SDK has none.
    /// </summary>
    public void ExitGame(System.Action myExit = null)
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (ASCSDKInterface.Instance.IsSupportExit())
            {
                ASCSDKInterface.Instance.SDKExit();
            }
            else
            {
                if (myExit != null)
                {
                    myExit();
                }
            }
        }
    }


}
