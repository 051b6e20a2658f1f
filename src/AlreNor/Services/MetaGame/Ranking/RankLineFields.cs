/*
 * Inspector-assigned UI references for one rank row, filled in by RankLine.
 */
using UnityEngine.UI;

namespace AlreNor.Services.MetaGame.Ranking
{
	[System.Serializable]
	public class RankLineFields
	{
		public Image Profile;
		public Text UserName;
		public Text Score;
		public Text Position;
	}
}
