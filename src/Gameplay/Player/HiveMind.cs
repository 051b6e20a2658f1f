/*
 * Keeps the AI contenders close to the player, like a rubber band. On Start it renames each
 * contender and stores an inactive clone of each under the new name, and "gamestart" sets everyone
 * racing. Each Update ends the race if the player leaves the level's width and makes contenders
 * that are behind invincible. Contenders lagging too far are teleported just behind the player
 * with a speed boost, and those too far ahead get a lower speed cap. A dead contender is respawned
 * from its clone a second later and goes through the same teleport. "victory" disables this
 * component, which stops Update and any further respawns.
 */
using AlreNor.Services.GameTools;
using AlreNor.Tools.Extensions;
using AlreNor.Services.DevTools.EventListener;
using System.Collections.Generic;
using UnityEngine;
using UI.InGame;
using System.Collections;

namespace Gameplay.Player
{
    public class HiveMind : MonoBehaviour
    {
        /// <summary>
        /// Names used when RandomNames throws.
        /// </summary>
        private readonly List<string> fallback = new List<string> {
            "独孤傻",
            "脸色看",
            "鹅肉否关",
            "你的烦恼",
            "偶然太平",
            "能给你",
            "寂寞",
            "围殴普口",
            "同一批",
            "客人同年",
            "你该能",
            "预警机",
            "建议你",
            "慕尼黑和",
            "有机会",
            "效果点5",
            "1发生的",
            "环境5",
            "闪光灯84",
            "弗兰克",
            "大揭秘48",
            "45广泛的",
            "婷婷老师54",
            "啊攻击54",
            "合理84",
            "擩华国锋0",
            "广研究32",
            "方式的3",
            "4环绕太阳6",
            "00高房价",
            "发生过2",
            "太容4易",
            "换个风格5",
            " 日特人351",
            "法速度 的1",
            "粉丝的疯狂",
            "谢谢你的i",
            "   上空的飞机",
            "他回家有5",
            "冷天一天",
            "依今天",
            "舍得大",
            "人头了哟",
            "液体燃料",
            "可人家了",
            "写官方",
            "雷u服15",
            "和教育354",
            "吞吞吐吐",
            "51很容易具体"
        };

        [SerializeField] private float maximumContenderLagDistance = 50;
        [SerializeField] private float maximumContenderLeadDistance = 10;
        [SerializeField] private float hiddenSpawnDistance = 10;
        [SerializeField] private float levelHalfWidth = 100;

        [NaughtyAttributes.MinMaxSlider(0, 100)]
        public Vector2 bonusSpeedAfterCheating = new Vector2(10, 50);

        [NaughtyAttributes.MinMaxSlider(0, 100)]
        public Vector2 slowDownMalus = new Vector2(10, 50);

        private List<Snowboarder> contenders = new List<Snowboarder>();
        /// <summary>
        /// Keyed by the randomized name, which death events also carry, so a respawn finds its
        /// clone by name; a duplicate name replaces the earlier clone.
        /// </summary>
        private readonly Dictionary<string, Snowboarder> clones = new Dictionary<string, Snowboarder>();

        [SerializeField, Range(0, 100)]
        private float dontCheatAfterRaceCompletion = 80f;
        /// <summary>
        /// Stops the events from being subscribed twice.
        /// </summary>
        private bool isSubscribed;

        public void Start()
        {
            RandomNames.Init();
            contenders = Snowboarder.FindContenders();
            SubscribeToEvents();
            CloneContenders();
        }

        private void SubscribeToEvents()
        {
            if (!isSubscribed)
            {
                isSubscribed = true;
                EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart", gameObject, GameStart);
                EventListenerCenter.Default.SubscribeUntilDestroy<bool>("victory", gameObject, a => enabled = false);
                EventListenerCenter.Default.SubscribeUntilDestroy<Snowboarder>("snowboarder_death", gameObject, OnSnowboarderDestroyed);
            }
        }

        private void CloneContenders()
        {
            clones.Clear();
            foreach (Snowboarder contender in contenders)
            {
                RandomizeName(contender);
                
                Snowboarder clone = Instantiate(contender);
                // Kept inactive so the clone neither races nor shows; it only serves as a template
                // for respawns.
                clone.gameObject.SetActive(false);
                clones[contender.name] = clone;
            }
        }

        private void RandomizeName(Snowboarder contender)
        {
            string name;
            try
            {
                name = RandomNames.GetRandomName();
            } catch (System.Exception)
            {
                name = fallback.RandomElement();
            }
            // Names are cut to at most 10 characters; for example, a 14-character name keeps its
            // first 10.
            contender.name = name.Substring(0, Mathf.Min(name.Length, 10));
        }

        private void GameStart(bool obj)
        {
            StartAllSnowBoarders();
        }

        private void StartAllSnowBoarders()
        {
            Snowboarder.Player().Race();
            contenders.ForEach(c => c.Race());
        }

        void Update()
        {
            EnsurePlayerIsWithinLevelBounds();
            AdaptContendersDifficulty();
        }

        private void EnsurePlayerIsWithinLevelBounds()
        {
            if (Mathf.Abs(Snowboarder.Player().transform.position.x) > levelHalfWidth)
            {
                // Leaving the sides triggers "victory" with false, which also disables this
                // component through its own subscription.
                EventListenerCenter.Default.Trigger<bool>("victory", false);
            }
        }

        private void AdaptContendersDifficulty()
        {
            var aliveContenders = contenders.FindAll(c => !c.IsDead);
            foreach (Snowboarder opponent in aliveContenders)
            {
                var lag = GetLag(opponent);
                // lag is the player's z minus the contender's z, so it is positive when the
                // contender is behind. For example, a player at 120 and a contender at 50 give a
                // lag of 70, which is over 50, so Cheat is called.
                var isAhead = lag < 0;

                opponent.IsInvincible = !isAhead;
                
                if (lag > maximumContenderLagDistance)
                {
                    Cheat(opponent);
                }
                // Abs accepts a lead distance entered with either sign; with 10, a contender more
                // than 10 units ahead is slowed down.
                if (lag < -Mathf.Abs(maximumContenderLeadDistance))
                {
                    SlowDown(opponent);
                }
            }
        }

        private void SlowDown(Snowboarder contender)
        {
            var slowDownPercentage = Random.Range(slowDownMalus.x, slowDownMalus.y);
            // The new cap is based on the player's maximum speed; for example, a 30% slowdown with
            // a player maximum of 20 gives 14. The minimum speed is lowered if needed so it does
            // not exceed the cap.
            float newSpeedLimit = Snowboarder.Player().ForwardMaximumSpeed * (1f - slowDownPercentage / 100f);
            contender.ForwardMinimumSpeed = Mathf.Min(contender.ForwardMinimumSpeed, newSpeedLimit);
            contender.ForwardMaximumSpeed = newSpeedLimit;
        }

        private float GetLag(Component contender)
        {
            return Snowboarder.Player().transform.position.z - contender.transform.position.z;
        }

        private void Cheat(Snowboarder contender)
        {
            // The setting is a percentage but progress is compared as a fraction, so 80 blocks
            // teleports once progress reaches 0.8.
            var isCheatingForbidden = UI.InGame.RaceProgressIndicator.CurrentProgress >= dontCheatAfterRaceCompletion / 100;
            if (isCheatingForbidden)
            {
                return;
            }

            var newPosition = Snowboarder.Player().transform.position;
            newPosition.z -= hiddenSpawnDistance;
            newPosition.y = ComputeMinimumAltitude(newPosition);

            var bonusSpeedPercentage = Random.Range(bonusSpeedAfterCheating.x, bonusSpeedAfterCheating.y);
            // For example, a 25% bonus with a player maximum of 20 gives 25.
            float bonusSpeed = Snowboarder.Player().ForwardMaximumSpeed * (1f + bonusSpeedPercentage / 100f);
            contender.ForwardMinimumSpeed = Mathf.Min(contender.ForwardMinimumSpeed, bonusSpeed);
            contender.ForwardMaximumSpeed = bonusSpeed;

            contender.Body.MovePosition(newPosition);
        }

        private float ComputeMinimumAltitude(Vector3 position)
        {
            float altitude;
            // Casts straight down from 100 units above the spot to find the ground. If nothing is
            // hit, the spot keeps the player's altitude.
            Vector3 up = position + Vector3.up * 100f;
            if (Physics.Raycast(up, (position - up), out RaycastHit hit))
            {
                altitude = hit.point.y;
            }
            else
            {
                altitude = position.y;
            }

            return altitude;
        }

        private void OnSnowboarderDestroyed(Snowboarder deadSnowboarder)
        {
            if (deadSnowboarder != null)
            {
                contenders.Remove(deadSnowboarder);
            }

            if (this.enabled)
            {
                StartCoroutine(RespawnSnowBoarder(deadSnowboarder.name));
            }
        }

        private IEnumerator RespawnSnowBoarder(string name)
        {
            yield return new WaitForSeconds(1f);
            // enabled is checked again because "victory" may arrive during the one-second wait.
            if (this.enabled && clones.TryGetValue(name, out Snowboarder prefab))
            {
                Snowboarder instance = Instantiate(prefab);
                instance.name = name;
                instance.gameObject.SetActive(true);
                instance.Race();
                contenders.Add(instance);
                // The respawned contender goes through Cheat, so it appears hiddenSpawnDistance
                // behind the player unless progress is past the cheat limit.
                Cheat(instance);
            }
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }
    }
}
