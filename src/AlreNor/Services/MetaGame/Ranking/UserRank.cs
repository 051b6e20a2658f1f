/*
 * A User extended with one leaderboard entry: best score, rank position and the rank's id, read
 * from and written to JSON alongside the base user fields.
 */
using AlreNor.Libs.JSON;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.MetaGame.Ranking
{
	public class UserRank : User
	{
		public int BestScore { get; private set; }
		public int Rank { get; private set; }

		public string RankId { get; private set; }

		public UserRank() : base()
		{
		}
		public UserRank(JSONObject json) : base()
		{
			Init(json);
		}

		public double ScoreDouble(int nbDigits = 3)
		{
			// Example: BestScore 12345 with the default 3 digits gives 12.345.
			return BestScore / System.Math.Pow(10, nbDigits);
		}

		public override void Init(JSONObject json)
		{
			base.Init(json);
			BestScore = json["best_score"];
			Rank = json["rank"];
			RankId = json["rank_id"];
		}
		public override JSONObject ToJSON()
		{
			return base.ToJSON().Accumulate("best_score", BestScore)
				.Accumulate("rank", Rank)
				.Accumulate("rank_id", RankId);
		}
	}
}
