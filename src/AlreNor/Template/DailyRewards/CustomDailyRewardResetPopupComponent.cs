/*
 * Runs a confirmation popup for resetting daily rewards. Show activates it and returns a new
 * promise. Cancel hides the popup and rejects that promise with "User Cancelled". Reset calls
 * DailyRewardController.Reset, then hides the popup and resolves the promise when the reset
 * succeeds.
 */
using System;
using AlreNor.Services.MetaGame.DailyRewards;
using AlreNor.Services.MetaGame.DailyRewards.Model;
using RSG;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Template.DailyRewards
{
    public class CustomDailyRewardResetPopupComponent : MonoBehaviour
    {
        public Button CancelButton;
        public Button ResetButton;

        private Promise _resetPromise;
            public void Start()
        {
            CancelButton.onClick.AddListener(() =>
            {
                gameObject.SetActive(false);

                // The null check covers Cancel being pressed before any Show has created a
                // promise.
                if (_resetPromise != null)
                    _resetPromise.Reject(new Exception("User Cancelled"));
            });
            
            ResetButton.onClick.AddListener(() =>
            {
                DailyRewardController.Reset().Then((delegate (DailyRewardResetResponse a)
                {
                    gameObject.SetActive(false);
                    _resetPromise.Resolve();
                }));
            });
        }

        public IPromise Show()
        {
            _resetPromise = new Promise();
            gameObject.SetActive(true);
            return _resetPromise;
        }
    }
}
