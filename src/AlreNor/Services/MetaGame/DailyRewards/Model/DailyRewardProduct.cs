/*
 * One day's reward: the shop product, an optional action token used to claim it, and a state. The
 * product fields and the reward fields share a single JSON object. The state is stored as a
 * lowercase string in JSON and mapped to the STATE enum in both directions. Creating a token marks
 * the reward claimable, and consuming it marks it claimed.
 */
namespace AlreNor.Services.MetaGame.DailyRewards.Model
{
    using Libs.JSON;
    using Security;
    using AlreNor.Services.MetaGame.Shop;

    public class DailyRewardProduct : JSONBasedClass
    {
        /// <summary>
        /// The numeric values are fixed, so CLAIMABLE (0) is also the value of a fresh instance.
        /// </summary>
        public enum STATE
        {
            CLAIMABLE = 0,
            CLAIMED = 1,
            UNAVAILABLE = 2,
            MISSED = 3,
        }

        public ShopProductRef Product { get; private set; }
        public ActionToken ActionToken { get; private set; }
        public STATE State { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:AlreNor.Services.MetaGame.DailyRewards.Model.DailyRewardProduct"/> class.
        /// </summary>
        public DailyRewardProduct()
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="T:AlreNor.Services.MetaGame.DailyRewards.Model.DailyRewardProduct"/> class.
        /// </summary>
        /// <param name="json">Json.</param>
        public DailyRewardProduct(JSONObject json) : base()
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

            // The whole object, not a nested key, is parsed as the product, because product and
            // reward fields sit side by side.
            this.Product = new ShopProductRef(json.AsObject);

            if (json.Has("action_token"))
                this.ActionToken = new ActionToken(json["action_token"].AsObject);

            // An unrecognised or missing "state" string leaves State unchanged, which is CLAIMABLE
            // for a newly built product.
            if (json.Has("state"))
            {
                if (json["state"] == "claimable")
                    this.State = STATE.CLAIMABLE;
                if (json["state"] == "claimed")
                    this.State = STATE.CLAIMED;
                if (json["state"] == "unavailable")
                    this.State = STATE.UNAVAILABLE;
                if (json["state"] == "missed")
                    this.State = STATE.MISSED;
            }
        }

        public override JSONObject ToJSON()
        {
            // Starts from the product's own JSON so the output keeps the same flat shape that Init
            // reads.
            JSONObject result = this.Product.ToJSON();

            if (this.ActionToken != null)
                result["action_token"] = this.ActionToken;

            if (this.State == STATE.CLAIMABLE)
                result["state"] = "claimable";
            if (this.State == STATE.CLAIMED)
                result["state"] = "claimed";
            if (this.State == STATE.UNAVAILABLE)
                result["state"] = "unavailable";
            if (this.State == STATE.MISSED)
                result["state"] = "missed";
            
            return result;
        }

        public void SetState(STATE state)
        {
            this.State = state;
        }

        /// <summary>
        /// Claimability depends only on holding a token, not on State; a product set to CLAIMABLE
        /// by SetState without a token still returns false.
        /// </summary>
        public bool IsClaimable()
        {
            return this.ActionToken != null;
        }

        /// <summary>
        /// Issues a local token for the "daily_reward" action and moves the state to CLAIMABLE
        /// together with it.
        /// </summary>
        public ActionToken CreateActionToken()
        {
            this.ActionToken = new ActionToken("daily_reward");
            this.State = STATE.CLAIMABLE;
            return this.ActionToken;
        }

        public ActionToken CreateActionToken(ActionToken actionToken)
        {
            this.State = STATE.CLAIMABLE;
            this.ActionToken = null;
            this.ActionToken = actionToken;
            return this.ActionToken;
        }

        /// <summary>
        /// Clears the token and sets CLAIMED, so IsClaimable returns false afterwards.
        /// </summary>
        public void ConsumeActionToken()
        {
            this.ActionToken = null;
            this.State = STATE.CLAIMED;
        }
    }
}
