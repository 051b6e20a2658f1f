/*
 * Keeps one current challenge, shared statically, persisted through DataSave and advanced by game
 * events. On Awake it loads the saved challenge and a per-type completion history, pays out a
 * challenge already found complete, and picks a new one if none is active. Flip, hit, coin and
 * victory events each add one to the current challenge when its type matches. A failed race clears
 * the progress of no-death challenges. Completion fires "on_challenge_completed", logs the type in
 * the history, pays the reward through UpgradeMenu and clears the saved challenge. The next
 * challenge is chosen from that history, but only at the next Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.CustomUserData;

namespace Challenges
{
    using UI.Upgrade;
    using UI.InGame;

    using NaughtyAttributes;
    using AlreNor.Tools.Extensions;

    using UnityEngine;

    public class ChallengeManager : MonoBehaviour
    {
        [SerializeField]
        private List<Challenge> challenges;
        
        private const string PlayerPrefKey = "current_challenge";
        /// <summary>
        /// Static so popups and displays read it directly. It is null from a completion until the
        /// next Awake, and, being static, it survives scene loads.
        /// </summary>
        public static Challenge CurrentChallenge;
        
        /// <summary>
        /// Set on completion and cleared when ChallengeNotification is disabled.
        /// </summary>
        public static bool hasChallengeCompletionNotification = false;
        /// <summary>
        /// One entry per challenge type: how often it was completed and the UTC time of the last
        /// completion. Drives goal growth and the choice of the next type.
        /// </summary>
        [Serializable]
        private class ChallengeCompletionLog
        {
            public ChallengeType type;
            public int completionCount;
            public DateTime lastCompletion;
        }
        /// <summary>
        /// Replaced from DataSave under "challenge_history" on each Awake.
        /// </summary>
        private static List<ChallengeCompletionLog> challengeCompletionHistory = new List<ChallengeCompletionLog>();

        private UpgradeMenu upgradeMenu;

        private void Awake() 
        {
            // Loading must come first, because EnsureChallengeInProgress reads CurrentChallenge
            // and the history and needs upgradeMenu for rewards.
            LoadSavedData();
            EnsureChallengeInProgress();
            var eventListenerCenter = EventListenerCenter.Default;
            eventListenerCenter.SubscribeUntilDestroy<int>("flip", gameObject, a =>
            {
                ProgressChallenge(ChallengeType.Flip);
            });
            eventListenerCenter.SubscribeUntilDestroy<bool>("contender_hit", gameObject, a =>
            {
                ProgressChallenge(ChallengeType.Hit);
            });
            eventListenerCenter.SubscribeUntilDestroy<bool>("coin_collect", gameObject, a =>
            {
                ProgressChallenge(ChallengeType.CoinCollect);
            });
            // Three separate victory subscriptions. False clears no-death progress. True advances
            // DontDie. True while the player leads advances FinishFirst.
            eventListenerCenter.SubscribeUntilDestroy<bool>("victory", gameObject, isPastFinishLine =>
             {
                 if (!isPastFinishLine)
                 {
                     ResetProgress();
                 }
             });
            eventListenerCenter.SubscribeUntilDestroy<bool>("victory", gameObject, isPastFinishLine =>
                         {
                             if (isPastFinishLine)
                             {
                                 ProgressChallenge(ChallengeType.DontDie);
                             }
                         });
            eventListenerCenter.SubscribeUntilDestroy<bool>("victory", gameObject, a =>
                                     {
                                         if (a && RankIndicator.IsPlayerLeading())
                                         {
                                             ProgressChallenge(ChallengeType.FinishFirst);
                                         }
                                     });
            // Race-reset challenges start each race from zero.
            eventListenerCenter.SubscribeUntilDestroy<bool>("gamestart", gameObject, a => 
            {
                if (CurrentChallenge != null && CurrentChallenge.isResetOnRaceStart)
                {
                    CurrentChallenge.currentProgress = 0;
                }
            });
        }

        private void LoadSavedData()
        {
            // Needs an UpgradeMenu in the scene, since completion and new-challenge pricing both
            // call it.
            upgradeMenu = FindObjectOfType<UpgradeMenu>();
            LoadCurrentChallenge();
            // An empty history is used when nothing is saved.
            challengeCompletionHistory = DataSave.Get("challenge_history", new List<ChallengeCompletionLog>());
        }

        private void EnsureChallengeInProgress()
        {
            // A challenge saved as already complete is paid out here. That leaves CurrentChallenge
            // null, so a new one is picked just below.
            if (IsCurrentChallengeCompleted())
            {
                OnCurrentChallengeCompleted();
            }

            // On a pas de challenge
            if (CurrentChallenge == null)
            {
                CurrentChallenge = GetNewChallenge();
                SaveCurrentChallenge();
            }
            // Progress of race-reset challenges never carries over from a saved session.
            if (CurrentChallenge.isResetOnRaceStart)
            {
                CurrentChallenge.currentProgress = 0;
            }
        }

        private static bool IsCurrentChallengeCompleted()
        {
            return CurrentChallenge != null && CurrentChallenge.IsCompleted();
        }

        /// <summary>
        /// Also exposed as an inspector button through NaughtyAttributes.
        /// </summary>
        [Button("Complete current challenge")]
        private void OnCurrentChallengeCompleted()
        {
            // Triggered before CurrentChallenge is cleared so listeners receive the completed
            // challenge.
            EventListenerCenter.Default.Trigger("on_challenge_completed", CurrentChallenge);
            RecordChallengeCompletion(CurrentChallenge);
            upgradeMenu.Collect(CurrentChallenge.reward);
            CurrentChallenge = null;
            SaveCurrentChallenge();
            hasChallengeCompletionNotification = true;
        }

        private static void RecordChallengeCompletion(Challenge completedChallenge)
        {
            // Exactly one matching entry is updated in place. Any other count, normally zero,
            // appends a new entry with a count of 1.
            var challengeHistoricEntries = challengeCompletionHistory.FindAll(c => c.type == completedChallenge.type);
            if (challengeHistoricEntries.Count == 1)
            {
                challengeHistoricEntries[0].completionCount++;
                challengeHistoricEntries[0].lastCompletion = DateTime.UtcNow;
            }
            else
            {
                var newEntry = new ChallengeCompletionLog
                {
                    type = completedChallenge.type,
                    completionCount = 1,
                    lastCompletion = DateTime.UtcNow
                };
                challengeCompletionHistory.Add(newEntry);                
            }
            // The whole history is saved after each completion.
            DataSave.Set("challenge_history", challengeCompletionHistory);
        }

        private Challenge GetNewChallenge()
        {
            // With no completions yet, the third configured challenge is always used first, so the
            // list needs at least three entries. Its goal and reward stay as serialized.
            if (challengeCompletionHistory.Count == 0)
            {
                return challenges[2];
            }

            var newChallengeType = GetNextChallengeType();

            // The picked Challenge is the list's own instance, since Challenge is a class, so goal
            // and reward are written onto it.
            var challenge = GetChallengeWithType(newChallengeType);
            if (!challenge.isResetOnRaceStart)
            {
                // Race-reset challenges keep their configured goal.
                challenge.goal = GetChallengeGoal(challenge);
            }
            // The reward equals the current Earning upgrade price.
            challenge.reward = upgradeMenu.GetUpgradePrice(UpgradeMenu.Upgrade.Earning);
            return challenge;
        }

        /// <summary>
        /// Grows the goal by challengeStep for each past completion of this type, capped at
        /// maximumGoal. For example, goal 5, step 2 and 3 completions give min(5 + 6, 15) = 11.
        /// </summary>
        private static int GetChallengeGoal(Challenge challenge)
        {
            var challengeCompletionLog = challengeCompletionHistory.
                Find(c => c.type == challenge.type);

            // A type with no history entry gets no bonus.
            var completionCount = challengeCompletionLog?.completionCount;            int bonusGoal = completionCount.HasValue ? completionCount.Value : 0;
            return Mathf.Min(challenge.goal + bonusGoal * challenge.challengeStep, challenge.maximumGoal);
        }

        /// <summary>
        /// Prefers a type never completed, picked at random. Otherwise it takes the type with the
        /// fewest completions, and ties go to the one completed longest ago.
        /// </summary>
        private ChallengeType GetNextChallengeType()
        {
            var historicalTypes = challengeCompletionHistory
                .Select(c => c.type)
                .ToList();
            var neverSeenBeforeTypes = EnumUtils.GetValues<ChallengeType>()
                .ToList()
                .Where(t => !historicalTypes.Contains(t))
                .ToList();
            if (neverSeenBeforeTypes.Count > 0)
            {
                return neverSeenBeforeTypes.GetRandomElement();
            }

            // The history is non-empty here because GetNewChallenge returns early when it is
            // empty, so Min has values to compare.
            var lowestCompletionCount = challengeCompletionHistory.Min(c => c.completionCount);
            var lessFrequentChallengeEntries = challengeCompletionHistory
                .Where(c => c.completionCount == lowestCompletionCount)
                .ToList();
            if (lessFrequentChallengeEntries.Count > 1)
            {
                // Sorted ascending by lastCompletion, so index 0 holds the earliest last
                // completion.
                lessFrequentChallengeEntries.Sort((c1, c2) =>
                    c1.lastCompletion.CompareTo(c2.lastCompletion));
            }
            return lessFrequentChallengeEntries[0].type;
        }

        private Challenge GetChallengeWithType(ChallengeType type)
        {
            // Any type can be chosen, so the list must hold at least one challenge of each type.
            return challenges.FindAll(c => c.type == type).ToList().RandomElement();
        }

        private void ProgressChallenge(ChallengeType type)
        {
            // Events for other types, or arriving while no challenge is active, do nothing.
            if (CurrentChallenge != null && CurrentChallenge.type == type)
            {
                ProgressCurrentChallenge();
            }
        }

        private void ProgressCurrentChallenge()
        {
            CurrentChallenge.currentProgress++;
            if (CurrentChallenge.IsCompleted())
            {
                OnCurrentChallengeCompleted();
            }
            // When completion has just cleared CurrentChallenge, this save clears the key again
            // rather than storing a finished state.
            SaveCurrentChallenge();
        }

        private void ResetProgress()
        {
            // Only no-death challenges lose progress on a failed race.
            if (CurrentChallenge != null && CurrentChallenge.isWithoutDying)
            {
                CurrentChallenge.currentProgress = 0;
                SaveCurrentChallenge();
            }
        }

        private static void SaveCurrentChallenge()
        {
            // A null challenge deletes the key, so the next load finds nothing and a new challenge
            // is picked.
            if (CurrentChallenge == null)
            {
                DataSave.Clear(PlayerPrefKey);
                return;
            }
            DataSave.Set(PlayerPrefKey, CurrentChallenge);
        }

        private static void LoadCurrentChallenge()
        {
            // Leaves CurrentChallenge unchanged when nothing is saved.
            if (DataSave.Exist(PlayerPrefKey))
            {
                CurrentChallenge = DataSave.Get<Challenge>(PlayerPrefKey, null);
            }
        }

    }
}
