/*
 * Shows how many races remain until the next special level, computed from the inherited interval
 * start and offset. RaceDisplay reuses that count to choose between "race" and "races".
 */
namespace UI
{
	using Gameplay;
	using UI.StartMenu;
	using UnityEngine;
	using UnityEngine.UI;

	public class RaceDisplay : RaceLeftDisplay
	{
		void Start()
		{
		    Awake();
			GetComponent<Text>().text =
				left == 1
				? "race"
				: "races";
		}
	}

	public class RaceLeftDisplay : StartMenu.CurrentRaceDisplay
	{
		protected int left;

		public void Awake()
		{
			base.Awake();

			int nextMilestoneLevelIndex = intervalStart + LevelDesign.LevelBuilder.SpecialLevelInterval;
			// For example, an interval start of 10, an interval of 5, a current index of 12 and an
			// offset of 0 give 3 left.
			left = nextMilestoneLevelIndex - (LevelDesign.LevelBuilder.CurrentLevelIndex + offset);

            if (left + offset == 0)
            {
                gameObject.SetActive(false);
            }

			GetComponent<Text>().text = string.Format("{0}{1}{2}", prefix, left, suffix);
		}
	}
}
