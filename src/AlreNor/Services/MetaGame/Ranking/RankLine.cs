/*
 * Fills one leaderboard row from a UserRank: position, name, score, and a profile picture scaled
 * to cover the image's rect. Colours come from Colors, and the player's own row is highlighted.
 */
using AlreNor.Tools.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Services.MetaGame.Ranking
{
	public class RankLine : MonoBehaviour
	{
		[SerializeField]
		private RankLineFields Fields;
		[SerializeField]
		private Colors colors;

		public virtual void Init(UserRank rank, int position = 0)
		{
			bool me = rank.Id == Session.Instance.Id;

			// For the player's own row with no position given, the server rank is shown. For
			// example, Rank 42 with position 0 shows 42 in the MySelf colour.
			var pos = me && position == 0 ? rank.Rank : position;

			Fields.Position.text = pos.ToString();
			Fields.Position.color = colors.GetColor(pos, me);

			Fields.UserName.text = rank.UserName;
			Fields.UserName.color = me ? colors.MySelf : colors.Grey;

			Fields.Score.text = rank.BestScore.ToString();
			Fields.Score.color = colors.Gold;

            rank.ProfilePicture.Then(sprite =>
			{
				var rectTransform = Fields.Profile.GetComponent<RectTransform>();

				Fields.Profile.sprite = sprite.Rescale((int)rectTransform.rect.width, (int)rectTransform.rect.height, RESCALE_MODE.COVER);
			});

		}
	}
}
