/*
 * Replay button shown on special levels that were not won in the lead. It plays a video ad,
 * collects nothing and reloads through MenuDirector. It takes the race outcome from its own
 * victory subscription rather than from MenuDirector.
 */
using LevelDesign;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.UI;

namespace UI.GameOver
{
    public class RewardedReplayRaceButton : MonoBehaviour
    {
        private int reward;
        private bool isVictory;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(ButtonClicked);
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("victory", gameObject, v => isVictory = v);
        }

        private void ButtonClicked()
        {
            AlreNor.Services.ExternalServices.Analytics.GameEvents.OpenMenu("adstime");
            SDKController.instance.ShowVideo(AdSeen, AdFailed);
            FX.Haptic.Heavy();
        }

        private void AdSeen()
        {
            GetComponentInParent<MenuDirector>().Collect(0);
            // After a watched ad, a victory rewinds the level; a failed ad skips the level
            // instead. Both paths pass the outcome to ReloadScene.
            if (isVictory)
            {
                LevelBuilder.RewindLevel();
            }
            MenuDirector.ReloadScene(isVictory);
        }

        private void AdFailed()
        {
            LevelBuilder.SkipLevel();
            GetComponentInParent<MenuDirector>().Collect(0);
            MenuDirector.ReloadScene(isVictory);
        }
    }
}
