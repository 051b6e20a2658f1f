/*
 * Daily-reward configuration: the ordered list of reward products and the price to restore a
 * streak in each currency. Both are read from JSON, and GetRestorePrice picks a price entry by
 * currency enum.
 */
namespace AlreNor.Services.MetaGame.DailyRewards.Model
{
    using System.Collections.Generic;
    using Libs.JSON;
    using Shop;
    using AlreNor.Tools.Extensions;

    public class DailyRewardConfig : JSONBasedClass
    {
        public List<ShopProductRef> Rewards { get; private set; }
        public Dictionary<string, DailyRewardRestorePriceSingleInfos> RestorePrice { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:AlreNor.Services.MetaGame.DailyRewards.Model.DailyRewardConfig"/> class.
        /// </summary>
        public DailyRewardConfig()
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="T:AlreNor.Services.MetaGame.DailyRewards.Model.DailyRewardConfig"/> class.
        /// </summary>
        /// <param name="json">Json.</param>
        public DailyRewardConfig(JSONObject json) : base()
        {
            this.Init(json);
        }

        /// <summary>
        /// Init the specified json.
        /// </summary>
        /// <param name="json">Json.</param>
        public override void Init(JSONObject json)
        {
            if (json == null)
                return;

            // Both keys are read unconditionally, so Init expects "rewards" and "restore_price" to
            // be present.
            this.Rewards = json["rewards"].AsArray.ConvertIntoList<ShopProductRef>();
            this.RestorePrice = json["restore_price"].AsObject.ConvertIntoDictionary<DailyRewardRestorePriceSingleInfos>();
        }

        public override JSONObject ToJSON()
        {
            JSONObject result = new JSONObject();
            result.Add("rewards", this.Rewards.ConvertIntoJSONArray());
            result.Add("restore_price", this.RestorePrice.ConvertToJSON());
            return result;
        }

        /// <summary>
        /// Maps each currency to its key in RestorePrice, with any unlisted currency falling back
        /// to "soft_currency". The dictionary indexer throws KeyNotFoundException if the server
        /// config lacks the mapped key.
        /// </summary>
        public DailyRewardRestorePriceSingleInfos GetRestorePrice(CURRENCY currency)
        {
            switch (currency)
            {
                case CURRENCY.COINS:
                    return this.RestorePrice["coins"];
                case CURRENCY.IAP:
                    return this.RestorePrice["iap"];
                case CURRENCY.PREMIUM:
                    return this.RestorePrice["premium_currency"];
                case CURRENCY.SOFT:
                    return this.RestorePrice["soft_currency"];
                default:
                    return this.RestorePrice["soft_currency"];
            }
        }
    }
}
