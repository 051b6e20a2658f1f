/*
 * Owns the saved economy. Money and the three upgrade levels live in DataSave, and prices and
 * effect multipliers come from AnimationCurves evaluated at each current level. A purchase updates
 * the save, refreshes child displays by broadcast, and reports to analytics and an
 * "upgrade_bought" event. On "gamestart" it applies the upgrades to the player once, then plays
 * its exit animation and deactivates. It also computes race earnings and adds collected money; the
 * static collect path flags the next menu to play the money effects.
 */
using Facebook.Unity;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Tools.Extensions;
using AlreNor.Services.DevTools.EventListener;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace UI.Upgrade
{
    public class UpgradeMenu : MonoBehaviour
    {
        public enum Upgrade { Speed, Boost, Earning }

        /// <summary>
        /// The highest price among the three upgrades at their current levels. It is recomputed
        /// only in Awake.
        /// </summary>
        public static int maxUpgradePrice;

        [SerializeField] private AnimationCurve upgradePrice;
        [SerializeField] private AnimationCurve upgradeEffect;
        [SerializeField] private AnimationCurve rewardCurve;
        [SerializeField] private Animator walletAnimator;
        [SerializeField] private float minSpeed;
	    [SerializeField] private float maxSpeed;
        [SerializeField] private ParticleSystem moneyRain;

        private bool isQuitting;
        public static bool HasCollectedMoney
        {
            // StaticCollect sets this, and Awake consumes it to play the wallet and money-rain
            // effects once.
            private get { return DataSave.Get("hasCollectedMoney", false); }
            set { DataSave.Set("hasCollectedMoney", value); }
        }

        public static float Money {
            // Stored as an int, and the setter truncates. For example, adding 12.7 to 100 stores
            // 112.
            get { return DataSave.Get<int>("money", 0); }
            private set { DataSave.Set("money", (int)value); }
        }

        // Unity methods

        void Awake()
        {
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart", gameObject, GameStart);
            if (HasCollectedMoney)
            {
                MoneyChanged();
                moneyRain.gameObject.SetActive(true);
                HasCollectedMoney = false;
            }
            UpdateMaxUpgradePrice();
        }

        void UpdateMaxUpgradePrice()
        {
            maxUpgradePrice = EnumUtils.GetValuesAsList<Upgrade>().Max(GetUpgradePrice);
        }

        void MoneyChanged()
        {
            if (walletAnimator.gameObject.activeInHierarchy)
            {
                walletAnimator.Play("MoneyEarn", 0, 0f);
            }
        }

        void OnValidate()
        {
        }

        void GameStart(bool obj)
        {
            // isQuitting ensures repeated "gamestart" events apply upgrades only once.
            // ApplyUpgrade compounds values with *= and /=, so a second call would scale them
            // again.
            if (!isQuitting)
            {
                StartCoroutine(Hide());
                isQuitting = true;
                
                ApplyUpgrade();
            }
        }

        IEnumerator Hide()
        {
            var animator = GetComponent<Animator>();
            yield return animator.PlayAndWaitAnimationEnd("Start");
            this.gameObject.SetActive(false);
        }

        void ApplyUpgrade()
        {
            var player = Gameplay.Player.Snowboarder.Player();
            var propelReward = upgradeEffect.Evaluate(GetUpgradeLevel(Upgrade.Boost));
            var speedReward = upgradeEffect.Evaluate(GetUpgradeLevel(Upgrade.Speed));

            player.ForwardMaximumSpeed = ComputeSpeedChange();
            // Scales from the values currently set: speedReward divides the cheating bonus and
            // propelReward multiplies the booster duration.
            FindObjectOfType<Gameplay.Player.HiveMind>().bonusSpeedAfterCheating /= speedReward;
            player.BoosterDuration *= propelReward;
        }

        /// <summary>
        /// Maps the Speed effect linearly from the range between the curve's first and last key
        /// values onto minSpeed..maxSpeed. For example, keys of 1 and 2, an effect of 1.5 and
        /// speeds of 10 and 20 give 15. The first and last key values must differ; otherwise ratio
        /// is zero and the division yields infinity or NaN.
        /// </summary>
        float ComputeSpeedChange()
        {
            var level = upgradeEffect.Evaluate(GetUpgradeLevel(Upgrade.Speed));

            var bestCase = upgradeEffect.keys[upgradeEffect.keys.Length - 1];
            var startingCase = upgradeEffect.keys[0];

            float overallSpeedup = bestCase.value;
            float baseSpeed = startingCase.value;
            float ratio = overallSpeedup - baseSpeed;

            return (((level - baseSpeed) / ratio) * (maxSpeed - minSpeed)) + minSpeed;
        }

        public int GetUpgradePrice(Upgrade type)
        {
            // The price of the next purchase, truncated to an int. For example, a curve value of
            // 149.9 costs 149.
            return (int) upgradePrice.Evaluate(GetUpgradeLevel(type));
        }

        public int GetUpgradeLevel(Upgrade type)
        {
            // Keys use the enum name, such as "upgrade_Speed_level". A missing key reads as level
            // 0.
            return DataSave.Get<int>(string.Format("upgrade_{0}_level", type), 0);
        }

        void SetUpgradeLevel(Upgrade type, int value)
        {
            DataSave.Set(string.Format("upgrade_{0}_level", type), value);
        }

        public bool CanPurchaseAnyUpgrade()
        {
            // Returns true at the first affordable upgrade and false if none is affordable.
            foreach (var upgrade in EnumUtils.GetValuesAsList<Upgrade>())
            {
                if (IsPurchasable(upgrade))
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsPurchasable(Upgrade type)
        {
            return GetUpgradePrice(type) <= Money;
        }

        public void PurchaseUpgrade(Upgrade upgrade, bool forFree)
        {
            // Level and price are read before the increment, so the price paid belongs to the
            // level being left. The balance is not checked here, so a non-free call subtracts the
            // price whatever Money holds.
            var currentLevel = GetUpgradeLevel(upgrade);
            var value = GetUpgradePrice(upgrade);

            if (!forFree)
            {
                Money -= value;
            }

            SetUpgradeLevel(upgrade, currentLevel+1);
            gameObject.BroadcastMessage("RefreshDisplay");
            // For example, buying Speed from level 2 sends "upgrade:Speed:3" and triggers
            // "upgrade_bought" with 3.
            AnalyticsCenter.SendEvent(string.Format("upgrade:{0}:{1}", upgrade, (currentLevel + 1)),
                AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL |
                AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
            EventListenerCenter.Default.Trigger("upgrade_bought", (currentLevel + 1));
        }

        public int ComputeEarning(float raceProgress, int rank, bool isVictory)
        {
            // A progress of 0.9 or more counts as finished and keeps the full reward; lower
            // progress scales the reward by the progress.
            var isFinished = raceProgress >= 0.9f;
            var raw = rewardCurve.Evaluate(LevelDesign.LevelBuilder.CurrentLevelIndex);

            if (!isFinished)
            {
                raw *= raceProgress;
            }

            // Only a victory at rank 1, 2 or 3 multiplies the reward, by 10, 5 or 2. For example,
            // a base of 100 at progress 0.95 with a rank-2 victory gives 500, and an earning
            // effect of 1.2 then gives 600.
            if (isVictory && rank == 1)
            {
                raw *= 10;
            }

            if (isVictory && rank == 2)
            {
                raw *= 5.0f;
            }

            if (isVictory && rank == 3)
            {
                raw *= 2.0f;
            }

            raw *= upgradeEffect.Evaluate(GetUpgradeLevel(Upgrade.Earning));
            // The cast truncates toward zero.
            return (int)raw;
        }

        public void CollectMoney(int amount)
        {
            // Unlike Collect, this does not broadcast RefreshDisplay.
            PrivateCollect(amount);
        }

        public void Collect(int amount)
        {
            PrivateCollect(amount);

            // Displays are refreshed by broadcast only while this menu is active and enabled.
            if (isActiveAndEnabled && gameObject.activeInHierarchy)
            {
                gameObject.BroadcastMessage("RefreshDisplay");
            }
        }

        void PrivateCollect(int amount)
        {
            MoneyChanged();

            if (moneyRain != null)
            {
                moneyRain.gameObject.SetActive(true);
            }

            Money += amount;
        }

        /// <summary>
        /// Adds money without a menu instance. It sets HasCollectedMoney so the next menu's Awake
        /// plays the effects.
        /// </summary>
        public static void StaticCollect(int amount)
        {
            Money += amount;
            HasCollectedMoney = true;
        }
    }
}
