/*
 * Plays the upgrade tutorial once per save. In Awake, if the Speed upgrade is affordable and the
 * saved flag is unset, it sets the flag and plays "show"; otherwise it disables itself.
 * OnMoneyChanged, sent upward by UpgradeButton after a purchase, plays "hide".
 */
namespace UI
{
	using Upgrade;
	using AlreNor.Services.CustomUserData;
	using UnityEngine;

	[RequireComponent(typeof(UpgradeMenu))]
	[RequireComponent(typeof(Animator))]
	public class TutorialTrigger : MonoBehaviour
	{
		static bool IsTutorialPlayed
		{
			get { return DataSave.Get("IsTutorialPlayed", false); }
			set { DataSave.Set<bool>("IsTutorialPlayed", value); }
		}

		// Unity methods

		void Awake()
		{
			if (ShouldTriggerTutorial())
			{
				TriggerTutorial();
			}
			else
			{
				enabled = false;
			}
		}

		// Methods

		bool ShouldTriggerTutorial()
		{
            UpgradeMenu upgradeMenu = this.GetComponent<UpgradeMenu>();
            bool isFirstUpgradePurchasable = upgradeMenu.IsPurchasable(UpgradeMenu.Upgrade.Speed);
			return isFirstUpgradePurchasable && !IsTutorialPlayed;
		}

		// Unity event methods

		public void OnMoneyChanged()
		{
		    Animator animator = GetComponent<Animator>();
		    animator.enabled = true;
			animator.Play("hide", 0, 0f);
		}

		void TriggerTutorial()
		{
			// The flag is saved as soon as the tutorial is shown, so it does not appear again on
			// later loads.
			IsTutorialPlayed = true;
			var animator = GetComponent<Animator>();
			animator.enabled = true;

			animator.Play("show", 0, 0f);
		}
	}
}
