/*
 * Runs a popup that restores daily rewards by paying in one of several currencies. Start wires
 * Cancel, which hides the popup and rejects the pending promise. It then loads the selected
 * application's restore settings and, for each currency marked active, shows its button with the
 * price and makes the button call DailyRewardController.Restore. A successful restore hides the
 * popup and resolves the promise returned by Show. Failures are logged as warnings and leave the
 * popup open.
 */
using System;
using System.Collections.Generic;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.DailyRewards;
using AlreNor.Services.MetaGame.DailyRewards.Model;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.Security;
using RSG;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Template.DailyRewards
{
    public class CustomDailyRewardRestorePopupComponent : MonoBehaviour
    {
        [SerializeField] private Button CancelButton;

        [Header("Currencies buttons")]
        [SerializeField] private CustomDailyRewardRestoreCurrencyButton CoinsButton;
        [SerializeField] private CustomDailyRewardRestoreCurrencyButton PremiumCurrencyButton;
        [SerializeField] private CustomDailyRewardRestoreCurrencyButton SoftCurrencyButton;
        [SerializeField] private CustomDailyRewardRestoreCurrencyButton IAPButton;
        
        private Promise _restorePromise;
        
        public void Start()
        {
            CancelButton.onClick.AddListener((delegate
            {
                gameObject.SetActive(false);

                if (_restorePromise != null)
                    _restorePromise.Reject(new Exception("User Cancelled"));
            }));
            
            // Buttons are set up asynchronously, so they appear and get their handlers only after
            // the application promise resolves. Buttons for inactive currencies keep whatever
            // active state the prefab gives them.
            ApplicationController.GetSelectedApplication().Then((delegate(AlreNor.Services.GamingCloud.Application app)
            {
                Dictionary<string, DailyRewardRestorePriceSingleInfos> restorePrice = app.DailyReward.RestorePrice;

                Dictionary<CustomDailyRewardRestoreCurrencyButton, CURRENCY> restoreButtons = new Dictionary<CustomDailyRewardRestoreCurrencyButton, CURRENCY>();
                // These lookups require the "coins", "premium_currency" and "soft_currency" keys
                // to exist; a missing key throws KeyNotFoundException inside this callback.
                if (restorePrice["coins"].Active)
                {
                    restoreButtons.Add(CoinsButton, CURRENCY.COINS);
                }
                if (restorePrice["premium_currency"].Active)
                {
                    restoreButtons.Add(PremiumCurrencyButton, CURRENCY.PREMIUM);
                }
                if (restorePrice["soft_currency"].Active)
                {
                    restoreButtons.Add(SoftCurrencyButton, CURRENCY.SOFT);
                }

                foreach(KeyValuePair<CustomDailyRewardRestoreCurrencyButton, CURRENCY> restoreButton in restoreButtons)
                {
                    restoreButton.Key.gameObject.SetActive(true);
                    // The displayed price comes from GetRestorePrice for the mapped CURRENCY, not
                    // from the restorePrice entry checked above.
                    restoreButton.Key.SetText(app.DailyReward.GetRestorePrice(restoreButton.Value).Price.ToString());

                    restoreButton.Key.GetComponent<Button>().onClick.AddListener(delegate
                    {
                        // restoreButton is a foreach variable, so each click handler captures its
                        // own currency.
                        DailyRewardController.Restore(restoreButton.Value).Then((delegate(ActionToken a)
                        {
                            gameObject.SetActive(false);
                            _restorePromise.Resolve();
                        })).Catch((delegate (Exception error)
                        {
                            Debug.LogWarning(error);
                        }));
                    });
                }
            }));
        }

        public IPromise Show()
        {
            _restorePromise = new Promise();
            gameObject.SetActive(true);
            return _restorePromise;
        }
    }
}
