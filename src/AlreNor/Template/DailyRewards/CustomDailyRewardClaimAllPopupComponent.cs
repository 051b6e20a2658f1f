/*
 * Runs a popup that claims all pending daily rewards at once. Show activates it and returns a new
 * promise. The button calls DailyRewardController.ClaimAll, then hides the popup and resolves that
 * promise when the claim succeeds.
 */
using System.Collections.Generic;
using AlreNor.Services.MetaGame.DailyRewards;
using AlreNor.Services.MetaGame.Shop;
using RSG;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Template.DailyRewards
{
    public class CustomDailyRewardClaimAllPopupComponent : MonoBehaviour
    {
        public Button ClaimAllButton;

        private Promise _claimAllPromise;
        public void Start()
        {
            ClaimAllButton.onClick.AddListener(() =>
            {
                // This popup has no cancel path, so its promise is only ever resolved, never
                // rejected.
                DailyRewardController.ClaimAll().Then(delegate (List<ShopProduct> list)
                {
                    gameObject.SetActive(false);
                    _claimAllPromise.Resolve();
                });
            });
        }

        public IPromise Show()
        {
            _claimAllPromise = new Promise();
            gameObject.SetActive(true);
            return _claimAllPromise;
        }
    }
}
