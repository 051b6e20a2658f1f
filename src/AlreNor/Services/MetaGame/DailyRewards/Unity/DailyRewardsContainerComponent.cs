/*
 * Fills a UI container with one prefab instance per daily reward. Init checks the prefab, clears
 * existing children, then requests the reward list and builds an element for each reward.
 * RefreshDailyRewardProductsList requests the list again with its first argument set to true. It
 * clears and rebuilds only after the data arrives, so the old elements stay visible while loading.
 */
namespace AlreNor.Services.MetaGame.DailyRewards.Unity
{
    using RSG;
    using AlreNor.Tools.Extensions;
    using System.Collections.Generic;
    using UnityEngine;
    using AlreNor.Services.MetaGame.DailyRewards.Model;

    public abstract class DailyRewardsContainerComponent : MonoBehaviour
	{
        public GameObject DailyRewardsContainer;
        public GameObject DailyRewardPrefab;

        public void Init()
        {
            // Checked before anything is destroyed, so a missing prefab leaves the container
            // unchanged.
            if (DailyRewardPrefab == null)
                throw new System.Exception("Daily Rewards Prefab was not defined");

            var children = DailyRewardsContainer.GetChildren();
            for (int i = 0; i < children.Length; i++)
            {
                var child = children[i];
                Destroy(child);
            }

            GetDailyRewards().Then((dailyRewardProducts) =>
            {
                // Elements are created in list order with a 1-based index: the first reward gets
                // 1.
                for (int i = 0; i < dailyRewardProducts.Count; i++)
                {
                    InitProduct(dailyRewardProducts[i], i + 1);
                }
            });
        }

        /// <summary>
        /// Gets the daily rewards.
        /// </summary>
        /// <returns>The daily rewards.</returns>
        private IPromise<List<DailyRewardProduct>> GetDailyRewards()
        {
            return DailyRewardController.Get(false, true);
        }

        /// <summary>
        /// Inits the product.
        /// </summary>
        /// <param name="dailyRewardProduct">Daily reward product.</param>
        /// <param name="index">Index.</param>
        protected virtual void InitProduct(DailyRewardProduct dailyRewardProduct, int index)
        {
            // The instance is parented to the container transform, so clearing the container's
            // children removes it on the next rebuild.
            var instance = Instantiate(DailyRewardPrefab, DailyRewardsContainer.transform);
            var component = instance.GetComponent<DailyRewardComponent>();
            // The prefab must carry a DailyRewardComponent subclass; otherwise this throws after
            // the instance was already created.
            if (component == null)
                throw new System.Exception("The Daily Reward Prefab does not have a DailyRewardComponent script attached");

            component.Init(dailyRewardProduct, index);
        }

        /// <summary>
        /// Refreshs the daily reward product list.
        /// </summary>
        protected virtual void RefreshDailyRewardProductsList()
        {
            // Differs from GetDailyRewards only in passing true as the first argument.
            DailyRewardController.Get(true, true).Then((dailyRewardProducts) =>
            {
                var children = DailyRewardsContainer.GetChildren();
                for (int i = 0; i < children.Length; i++)
                {
                    var child = children[i];
                    Destroy(child);
                }
                for (int i = 0; i < dailyRewardProducts.Count; i++)
                {
                    InitProduct(dailyRewardProducts[i], i + 1);
                }
            });
        }
    }
}
