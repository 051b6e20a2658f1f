/*
 * Shows a choice panel that the rewards container opens when a restore is due. Show activates it
 * and returns a new promise. Each button opens the matching reset or restore popup, then hides
 * this panel and resolves the promise once that popup's promise resolves.
 */
using AlreNor.Services.MetaGame.DailyRewards;
using RSG;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Template.DailyRewards
{
    public class CustomDailyRewardResetOrRestoreComponent : MonoBehaviour
    {
        public Button ResetButton;
        public Button RestoreButton;

        private Promise _promise;

        public CustomDailyRewardResetPopupComponent ResetPopup;
        public CustomDailyRewardRestorePopupComponent RestorePopup;
        
        
        public void Start()
        {
            ResetButton.onClick.AddListener(() =>
            {
                // If the user cancels a popup, its promise rejects, this panel stays open and its
                // own promise stays pending, so the other option can still be chosen.
                ResetPopup.Show().Then(delegate ()
                {
                    gameObject.SetActive(false);
                    _promise.Resolve();
                });
            });
            
            RestoreButton.onClick.AddListener(() =>
            {
                RestorePopup.Show().Then(delegate ()
                {
                    gameObject.SetActive(false);
                    _promise.Resolve();
                });
            });
        }

        public IPromise Show()
        {
            _promise = new Promise();
            gameObject.SetActive(true);
            return _promise;
        }
    }
}
