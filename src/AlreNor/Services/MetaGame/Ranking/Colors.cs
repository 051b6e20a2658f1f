/*
 * Picks a rank colour: MySelf whenever me is true, otherwise Gold, Grey and Coper for positions 1
 * to 3, and Grey for any other position, including 0 and negatives.
 */
using System;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Ranking {
	[Serializable]
	public class Colors {
		[SerializeField]
		internal Color Gold;
		[SerializeField]
		internal Color Grey;
		[SerializeField]
		internal Color Coper;
		[SerializeField]
		internal Color MySelf;

		public Color GetColor(int position, bool me = false) {
			if (me) {
				return this.MySelf;
			}
			switch (position) {
				case 1:
					return this.Gold;
				case 2:
					return this.Grey;
				case 3:
					return this.Coper;
			}
			return this.Grey;
		}
	}
}
