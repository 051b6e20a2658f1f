/*
 * Describes one step of an achievement: the value to reach, the XP and prize it grants, and an
 * optional action id and token pair. Progress comes from the owning Achievement's UserValue, which
 * Achievement.Init links in, so a threshold with no owner reports zero progress. IsComplete and
 * the JSON output both depend on whether an action token is held.
 */
using System;
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.UI.Model;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.MetaGame.Achievements.Model
{
	public class AchievementThreshold : JSONBasedClass, IProgressor, IComparable<AchievementThreshold>
	{
		public int Xp
		{
			get;
			private set;
		}

		public string Description
		{
			get;
			private set;
		}

		public int ThresholdValue
		{
			get;
			private set;
		}

		public string ActionId
		{
			get;
			private set;
		}

		public string ActionToken
		{
			get;
			private set;
		}

		public ShopProductRef Prize
		{
			get;
			set;
		}

		public Achievement Achievement
		{
			get;
			set;
		}

		public int Progress
		{
			get
			{
				if (Achievement == null)
					return 0;
				return Achievement.UserValue;
			}
		}

		public int Max
		{
			get
			{
				return ThresholdValue;
			}
		}

		public float Ratio
		{
			get
			{
				// Capped at 1, so progress 30 against a value of 20 gives 1, not 1.5.
				return UnityEngine.Mathf.Min(1, (float) this.Progress / (float) this.Max);
			}
		}

		public bool IsComplete
		{
			get
			{
				// Requires both that the value is reached and that an action token is held.
				return Progress >= Max && ActionToken != null;
			}
		}

		public override void Init(JSONObject json)
		{
			Xp = json["xp"];
			if (json.Has("description"))
				Description = json["description"];
			ThresholdValue = json["value"];
			// The token pair is read only when present, so a missing key leaves any earlier token.
			if (json.Has("actionToken"))
			{
				ActionId = json["actionToken"]["action_id"];
				ActionToken = json["actionToken"]["action_token"];
			}
			if (json.Has("prize"))
				Prize = (json["prize"].AsObject).ConvertInto<ShopProductRef>();
		}

		public override JSONObject ToJSON()
		{
			var json = new JSONObject();
			json.Add("xp", Xp);
			json.Add("description", Description);
			json.Add("value", ThresholdValue);
			json.Add("prize", Prize);

			// The pair is written only when both parts are set, so after ClearActionToken it is
			// dropped from the output.
			if (ActionId != null && ActionToken != null)
			{
				var actionTokenJSON = new JSONObject();
				actionTokenJSON.Add("action_id", ActionId);
				actionTokenJSON.Add("action_token", ActionToken);
				json.Add("actionToken", actionTokenJSON);
			}

			return json;
		}

		public void ClearActionToken()
		{
			ActionToken = null;
		}

		public void RegisterActionToken(string actionId, string actionToken)
		{
			ActionId = actionId;
			ActionToken = actionToken;
		}

		public int CompareTo(AchievementThreshold otherThreshold)
		{
			// Orders by ascending ThresholdValue, which Achievement relies on when it sorts and
			// scans Thresholds.
			return ThresholdValue - otherThreshold.ThresholdValue;
		}
	}
}
