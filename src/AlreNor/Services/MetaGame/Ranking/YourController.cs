/*
 * Shows the player's own rank row only when the response has one with a non-zero best score, and
 * hides the row otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Services.MetaGame.Ranking
{
	public class YourController : MonoBehaviour
	{
		[SerializeField]
		private RankLine yourLine;

		public void Init(RankResponse response)
		{
			this.gameObject.SetActive(response.MyRank != null && response.MyRank.BestScore != 0);
			if (response.MyRank != null && response.MyRank.BestScore != 0)
			{
					yourLine.Init(response.MyRank);
			}
		}
	}
}
