/*
 * Starts the daily rewards list. Start waits for SDK.Init, builds the list through the inherited
 * Init, then decides which popup, if any, to show. When a claim is due and the controller confirms
 * rewards are pending, it shows the claim-all popup. Otherwise, when a restore is due, it shows
 * the reset-or-restore panel. After either resolves, the list is refreshed. The same steps also
 * run when SDK initialisation rejects.
 */
using System;
using AlreNor.Services.MetaGame.DailyRewards;
using AlreNor.Services.MetaGame.DailyRewards.Model;
using AlreNor.Services.MetaGame.DailyRewards.Unity;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.DevTools.Request;
using RSG;
using UnityEngine;

namespace AlreNor.Template.DailyRewards
{
    public class CustomDailyRewardsContainerComponent : DailyRewardsContainerComponent
    {
        public CustomDailyRewardResetOrRestoreComponent ResetOrRestoreContainer;
        public CustomDailyRewardClaimAllPopupComponent ClaimAllPopup;
        
        private void Start()
        {
            SDK.Init().Then(delegate(LoginResponse a)
            {
                Init();

                // ShouldClaim is checked first, so a restore is offered only when no claim is due.
                if (DailyRewardController.ShouldClaim())
                {
                    DailyRewardController.NeedToClaim().Then(delegate (bool needToClaim)
                    {
                        if (needToClaim)
                            ClaimAllPopup.Show().Then(delegate
                            {
                                RefreshDailyRewardProductsList();
                            });
                    });
                }
                else if (DailyRewardController.ShouldRestore())
                {
                    ResetOrRestoreContainer.Show().Then(delegate()
                    {
                        RefreshDailyRewardProductsList();
                    });
                }
            }).Catch(delegate(Exception a)
            {
                // This branch repeats the success path. The one difference is that it logs a
                // rejected claim-all popup as a warning.
                Init();

                if (DailyRewardController.ShouldClaim())
                {
                    DailyRewardController.NeedToClaim().Then(delegate (bool needToClaim)
                    {
                        if (needToClaim)
                            ClaimAllPopup.Show().Then(delegate
                            {
                                RefreshDailyRewardProductsList();
                            }).Catch(delegate(Exception error)
                            {
                                Debug.LogWarning(error);
                            });
                    });
                }
                else if (DailyRewardController.ShouldRestore())
                {
                    ResetOrRestoreContainer.Show().Then(delegate()
                    {
                        RefreshDailyRewardProductsList();
                    });
                }
            });
            
        }
    }
}
