/*
 * Wraps the achievements controller in a singleton for the offline shop. Init starts loading the
 * achievements catalogue, and isReady turns true once that load has resolved. SendAchievement sets
 * a user value and claims it, resolving with the reward products. GetAchievementUserValue resolves
 * with one achievement's current user value.
 */
using System.Collections.Generic;
using UnityEngine;


using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.Achievements.Model;
using RSG;
using AlreNor.Services.MetaGame.Shop;

namespace AlreNor.Services.GameTools.OfflineShop
{
    public class AchievementManager : Singleton<AchievementManager>
    {
        AchievementsCatalogue catalogue;
        public void Init() {
            AchievementsController.GetAll(forceReset:false).Then(c => {
                catalogue = c;
            });
        }
        public bool isReady() {
            return (catalogue != null);
        }
        public IPromise<List<ShopProduct>> SendAchievement(string achievementName, int value = 1, bool claimFromScratch = true)
        {
            return AchievementsController.SetUserValueAndClaim(achievementName, value, claimFromScratch).Then(reward => {
                var rewards = reward.Products;
                // A null or empty product list resolves as a new empty list, so callers of
                // SendAchievement get a list rather than null here.
                if (rewards == null || rewards.Count <= 0)
                {
                    return new List<ShopProduct>();
                }
                return rewards;
            });
        }

        public IPromise<int> GetAchievementUserValue(string achievementName)
        {
            return AchievementsController.GetOne(achievementName, false).Then(a =>
            { 
                return a.UserValue;
            });
        }
    }
}
