/*
 * Base for the UI element showing one daily reward, storing the reward and its position. The
 * container sets both through Init after instantiating the prefab, and subclasses override Init to
 * draw the reward.
 */
namespace AlreNor.Services.MetaGame.DailyRewards.Unity
{
    using AlreNor.Services.MetaGame.DailyRewards.Model;
    using UnityEngine;

    public abstract class DailyRewardComponent : MonoBehaviour
    {
        public DailyRewardProduct DailyRewardProduct { get; private set; }
        /// <summary>
        /// Position passed by the container, counted from 1.
        /// </summary>
        public int Index { get; private set; }

        public DailyRewardComponent(DailyRewardProduct dailyRewardProduct, int index)
        {
            this.Init(dailyRewardProduct, index);
        }

        /// <summary>
        /// Overrides should call this base version so DailyRewardProduct and Index are set.
        /// </summary>
        public virtual void Init(DailyRewardProduct dailyRewardProduct, int index)
        {
            this.DailyRewardProduct = dailyRewardProduct;
            this.Index = index;
        }
    }
}
