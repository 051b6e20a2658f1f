/*
 * Configures the sibling Button for one end-of-race outcome. MenuDirector calls one of the Setup
 * or SetReward methods, and each one adds a listener that changes scene, collects money or skips a
 * level. Listeners are added rather than replaced, so every call stacks another handler on the
 * same click.
 */
using JetBrains.Annotations;
using LevelDesign;
using AlreNor.Services.ExternalServices;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI.GameOver
{
    [RequireComponent(typeof(Button))]
    public class CollectButton : MonoBehaviour
    {
        public void SetupAsOpenLootBox()
        {
            GetComponent<Button>().onClick.AddListener(() => MenuDirector.GoToLootBoxScene());
        }

        public void SetupAsSkip()
        {
            GetComponent<Button>()
                .onClick.AddListener(() =>
                {
                    LevelBuilder.SkipLevel();
                    MenuDirector.GoToMainScene();
                });
        }

        public void SetReward(int amount, bool isVictory)
        {
            var button = GetComponent<Button>();
            button.onClick
                .AddListener(() =>
                {
                    // Disabling the button first keeps a second click from collecting the reward
                    // twice before the scene changes.
                    button.interactable = false;
                    UpgradeMenu.HasCollectedMoney = true;
                    AlreNor.Services.DevTools.EventListener.EventListenerCenter.Default.Trigger<bool>("non_rewarded_collect", true);
                    GetComponentInParent<MenuDirector>().Collect(amount);
                    MenuDirector.GoToMainScene();
                    // On a special level a loss still advances the level, the same as SetupAsSkip.
                    if(LevelBuilder.IsSpecialLevel && !isVictory)
                    {
                        LevelBuilder.SkipLevel();
                    }

                });
        }

        public void SetupAsContinue()
        {
            GetComponent<Button>()
                .onClick.AddListener(() => { MenuDirector.GoToMainScene(); });
        }
    }
}
