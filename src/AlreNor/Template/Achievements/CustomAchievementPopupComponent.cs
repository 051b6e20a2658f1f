/*
 * Runs a popup that lets the player claim one achievement threshold's reward. Show fills the
 * title, description and reward icon, activates the popup and returns a fresh promise. Close hides
 * the popup and rejects that promise. Claim asks AchievementsController for the reward and
 * resolves the promise once the claim succeeds.
 */
using System;
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.MetaGame.Shop;
using RSG;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Template.Achievements
{
    public class CustomAchievementPopupComponent : MonoBehaviour
    {
        public Text Title;
        public Text Description;
        public Image RewardIcon;
        public Button CloseButton;
        public Button ClaimButton;

        public AchievementThreshold AchievementThreshold;

        /// <summary>
        /// Replaced on every Show, and both buttons act on the latest one.
        /// </summary>
        private Promise _claimPromise;
        
        private static CustomAchievementPopupComponent _popup;

        public void Start() {
            CloseButton.onClick.AddListener(() =>
            {
                gameObject.SetActive(false);
                
                // The null check covers Close being pressed before any Show has created a promise.
                if (_claimPromise != null)
                    _claimPromise.Reject(new Exception("User Cancelled"));
            });
            
            ClaimButton.onClick.AddListener(() =>
            {
                // Clicks on an incomplete threshold are ignored. The popup hides and the promise
                // resolves only after the controller's claim resolves.
                if (AchievementThreshold.IsComplete)
                {
                    AchievementsController.ClaimReward(AchievementThreshold.Achievement.Id)
                        .Then(delegate(AchievementReward a)
                        {
                            gameObject.SetActive(false);
                            _claimPromise.Resolve();
                        });
                }
            });
        }

        public IPromise Show(AchievementThreshold achievementThreshold)
        {
            _claimPromise = new Promise();
            AchievementThreshold = achievementThreshold;
            Title.text = AchievementThreshold.Achievement.Name;
            Description.text = AchievementThreshold.Description;

            AchievementThreshold.Prize.GetShopProduct()
                .Then((ShopProduct shopProduct) => shopProduct.GetIcon())
                .Then((Sprite sprite) => { RewardIcon.sprite = sprite; });
            
            // The content is set before the popup is activated. The icon may still be loading when
            // the popup appears.
            gameObject.SetActive(true);
            return _claimPromise;
        }
    }
}
