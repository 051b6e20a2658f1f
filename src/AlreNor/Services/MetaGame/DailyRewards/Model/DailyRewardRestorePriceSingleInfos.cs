/*
 * One currency's option for restoring a daily-reward streak: whether it is active, its price, and
 * an optional currency name and store SKU. Read from and written to JSON with the same four keys.
 */
namespace AlreNor.Services.MetaGame.DailyRewards.Model
{
    using Libs.JSON;

    public class DailyRewardRestorePriceSingleInfos : JSONBasedClass
    {
        public bool Active { get; private set; }
        public int Price { get; private set; }
        public string Currency { get; private set; }
        public string Sku { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:AlreNor.Services.MetaGame.DailyRewards.Model.DailyRewardRestorePriceSingleInfos"/> class.
        /// </summary>
        public DailyRewardRestorePriceSingleInfos()
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="T:AlreNor.Services.MetaGame.DailyRewards.Model.DailyRewardRestorePriceSingleInfos"/> class.
        /// </summary>
        /// <param name="json">Json.</param>
        public DailyRewardRestorePriceSingleInfos(JSONObject json) : base()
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

            // "active" and "price" are read unconditionally, while currency and sku stay null when
            // their keys are absent.
            this.Active = json["active"].AsBool;
            this.Price = json["price"].AsInt;
            if (json.Has("currency"))
                this.Currency = json["currency"].AsString;
            if (json.Has("sku"))
                this.Sku = json["sku"].AsString;
        }

        public override JSONObject ToJSON()
        {
            JSONObject result = new JSONObject();
            result.Add("active", this.Active);
            result.Add("price", this.Price);
            result.Add("currency", this.Currency);
            // All four keys are written even when currency or sku is null.
            result.Add("sku", this.Sku);

            return result;
        }
    }
}
