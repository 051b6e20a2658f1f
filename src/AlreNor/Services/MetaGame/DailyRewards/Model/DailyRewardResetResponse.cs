/*
 * Result of a daily-reward reset: the new list of shop products and an action token. It is read
 * from JSON with both keys expected, written back out with the same two keys, and SetProducts lets
 * the product list be replaced locally.
 */
namespace AlreNor.Services.MetaGame.DailyRewards.Model
{
    using System.Collections.Generic;
    using Libs.JSON;
    using Security;
    using AlreNor.Tools.Extensions;
    using AlreNor.Services.MetaGame.Shop;

    public class DailyRewardResetResponse : JSONBasedClass
    {
        public List<ShopProduct> Products { get; private set; }
        public ActionToken ActionToken { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:AlreNor.Services.MetaGame.DailyRewards.Model.DailyRewardResetResponse"/> class.
        /// </summary>
        public DailyRewardResetResponse()
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="T:AlreNor.Services.MetaGame.DailyRewards.Model.DailyRewardResetResponse"/> class.
        /// </summary>
        /// <param name="json">Json.</param>
        public DailyRewardResetResponse(JSONObject json) : base()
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

            // Both "products" and "action_token" are read without a presence check, unlike the
            // optional fields in the other daily-reward models.
            this.Products = json["products"].AsArray.ConvertIntoList<ShopProduct>();

            this.ActionToken = new ActionToken(json["action_token"].AsObject);
        }

        public override JSONObject ToJSON()
        {
            JSONObject result = new JSONObject();
            result.Add("products", this.Products.ConvertIntoJSONArray());
            result.Add("action_token", this.ActionToken);
            return result;
        }

        /// <summary>
        /// Replaces the list reference rather than copying it.
        /// </summary>
        public void SetProducts(List<ShopProduct> products)
        {
            this.Products = products;
        }
    }
}
