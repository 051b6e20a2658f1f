/*
 * Holds the result of a daily-reward check-in. It carries whether the streak should be restored,
 * whether a reward can be claimed, and an optional action token. It is read from and written back
 * to JSON, and has setters so the local copy can be updated after a claim.
 */
namespace AlreNor.Services.MetaGame.DailyRewards.Model
{
    using Libs.JSON;
    using AlreNor.Services.Security;

    public class DailyRewardCheckinResponse : JSONBasedClass
    {
        public bool ShouldRestore { get; private set; }
        public bool ShouldClaim { get; private set; }
        public ActionToken ActionToken { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:AlreNor.Services.MetaGame.DailyRewards.Model.DailyRewardCheckinResponse"/> class.
        /// </summary>
        public DailyRewardCheckinResponse()
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="T:AlreNor.Services.MetaGame.DailyRewards.Model.DailyRewardCheckinResponse"/> class.
        /// </summary>
        /// <param name="json">Json.</param>
        public DailyRewardCheckinResponse(JSONObject json) : base()
        {
            this.Init(json);
        }

        /// <summary>
        /// Init the specified json.
        /// </summary>
        /// <param name="json">Json.</param>
        public override void Init(JSONObject json)
        {
            // Each field is set only when its key is present, so absent keys leave the previous
            // value, or false/null on a fresh instance.
            if (json == null)
                return;

            if (json.Has("should_restore"))
                this.ShouldRestore = json["should_restore"].AsBool;
            if (json.Has("should_claim"))
                this.ShouldClaim = json["should_claim"].AsBool;
            if (json.Has("action_token"))
                this.ActionToken = new ActionToken(json["action_token"].AsObject);
        }

        public override JSONObject ToJSON()
        {
            JSONObject result = new JSONObject();
            result.Add("should_restore", this.ShouldRestore);
            result.Add("should_claim", this.ShouldClaim);
            // The action token goes through SafeAccumulate rather than Add, unlike the two flags.
            result.SafeAccumulate("action_token", this.ActionToken);
            return result;
        }

        public void SetShouldRestore(bool shouldRestore)
        {
            this.ShouldRestore = shouldRestore;
        }

        public void SetShouldClaim(bool shouldClaim)
        {
            this.ShouldClaim = shouldClaim;
        }

        public ActionToken CreateActionToken(ActionToken actionToken)
        {
            this.ActionToken = null;
            this.ActionToken = actionToken;
            return this.ActionToken;
        }

        /// <summary>
        /// Marks the claim as used: the token is dropped and ShouldClaim becomes false, so both
        /// change together.
        /// </summary>
        public void ConsumeActionToken()
        {
            this.ActionToken = null;
            this.SetShouldClaim(false);
        }
    }
}
