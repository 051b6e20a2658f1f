/*
 * A rank line with an extra Complement text field; Init delegates unchanged to RankLine.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Services.MetaGame.Ranking
{
	public class PodiumElement : RankLine
	{
		[SerializeField]
		private Text Complement;

		public override void Init(UserRank rank, int position)
		{
			base.Init(rank, position);
        }
	}
}
