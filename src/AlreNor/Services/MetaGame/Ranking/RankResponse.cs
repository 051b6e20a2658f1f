/*
 * Ranking API response that adds the ranked user list and the caller's own rank, which may be
 * absent, to the base response fields, and writes both back in ToJSON.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Request;
using AlreNor.Tools.Extensions;
using System.Collections.Generic;

namespace AlreNor.Services.MetaGame.Ranking
{
	public class RankResponse : APIResponse
	{
		public List<UserRank> Ranks { get; private set; }
		public UserRank MyRank { get; private set; }

		public override void Init(JSONObject json)
		{
			base.Init(json);

			Ranks = json["ranks"].AsArray.ConvertIntoList<UserRank>();
			MyRank = json["my_rank"].AsObject.ConvertInto<UserRank>(); //can be null
		}
		public override JSONObject ToJSON()
		{
			var value = base.ToJSON();

			value.Add("ranks", Ranks.ConvertIntoJSONArray());
			value.Add("my_rank", MyRank.ToJSONSecure());

			return value;
		}
		/// <summary>
		/// Forwards unchanged to the base paging logic.
		/// </summary>
		public override string GetPageIndex(string pageIndexKey = "")
		{
			return base.GetPageIndex(pageIndexKey);
		}
    }
}
