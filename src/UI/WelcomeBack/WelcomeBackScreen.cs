/*
 * Offers an offline reward on start. The time of the last collection or dismissal is saved. If at
 * least minimumHoursBeforeReward hours have passed, the reward is one finished race's earning
 * times the elapsed hours, capped at maximumCumulativeHours. The plain button pays that reward and
 * the ad button pays double. Collecting or cancelling saves the current time and hides the screen.
 */
using AlreNor.Services.CustomUserData;
using UI.Upgrade;
using UnityEngine;

namespace UI.WelcomeBack
{
    public class WelcomeBackScreen : MonoBehaviour
    {
        private const string TimestampKey = "LastCollectedTime";

        [SerializeField] private float minimumHoursBeforeReward = 1;
        [SerializeField] private float maximumCumulativeHours = 6;

        private UpgradeMenu upgradeMenu;

        /// <summary>
        /// DateTime(0) is the default when nothing is saved, so it marks a first run.
        /// </summary>
        private bool IsFirstRun { get { return LastCollectedTime == new System.DateTime(0); }}

        private System.DateTime LastCollectedTime
        {
            get { return DataSave.Get(TimestampKey, new System.DateTime(0)); }
            set { DataSave.Set(TimestampKey, value); }
        }

        void Start()
        {
            if (IsFirstRun)
            {
                LastCollectedTime = System.DateTime.Now;
                CancelWelcomeBack();
                return;
            }

            var delta = System.DateTime.Now - LastCollectedTime;
            // A launch that comes too early also saves the current time, so the waiting period
            // restarts on every visit.
            if (delta.TotalHours < minimumHoursBeforeReward)
            {
                CancelWelcomeBack();
                return;
            }

            upgradeMenu = FindObjectOfType<UpgradeMenu>();
            var reward = ComputeReward((float)delta.TotalHours);
            SetupButtons(reward);
        }

        private int ComputeReward(float hours)
        {
            // A victory at rank 5 gets no rank multiplier, so this is the level's base reward
            // scaled only by the earning upgrade.
            var upgradeReward = upgradeMenu.ComputeEarning(1.0f, 5, true);
            // For example, an earning of 50 with 10 hours elapsed and a 6-hour cap gives 300.
            hours = Mathf.Clamp(hours, minimumHoursBeforeReward, maximumCumulativeHours);
            return (int)(upgradeReward * hours);
        }

        private void CancelWelcomeBack()
        {
            LastCollectedTime = System.DateTime.Now;
            gameObject.SetActive(false);
        }

        private void SetupButtons(int reward)
        {
            var collectButton = GetComponentInChildren<WelcomeBackCollectButton>();
            collectButton.SetReward(reward, upgradeMenu);
            var rewardedButton = GetComponentInChildren<WelcomeBackRewardedCollectButton>();
            rewardedButton.SetReward(reward * 2, upgradeMenu);

            var display = GetComponentInChildren<WelcomeBackAmountDisplay>();
            if (display != null)
            {
                display.SetReward(reward);
            }
        }

        public void OnCollected()
        {
            LastCollectedTime = System.DateTime.Now;
            gameObject.SetActive(false);
        }
    }
}
