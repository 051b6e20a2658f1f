/*
 * Serializable data for one challenge: its kind, goal, progress, reward, and the rules for when
 * progress resets. It also builds the text shown for the challenge. ChallengeManager changes goal,
 * reward and currentProgress at runtime and persists the whole object through DataSave.
 * FullDescription picks a localization key from the type and the no-death flag, passing goal as
 * the format argument.
 */
using LevelDesign;
using UI;
using UI.InGame;
using AlreNor.Tools.Extensions;

namespace Challenges
{
    [System.Serializable]
    public class Challenge
    {
        public string title;
        public ChallengeType type;
        public int goal = 0;
        /// <summary>
        /// ChallengeManager raises goal by challengeStep for each past completion of this type,
        /// capped at maximumGoal.
        /// </summary>
        public int challengeStep = 0;
        public int maximumGoal = 15;
        public bool isWithoutDying;
        /// <summary>
        /// Challenges with this flag lose their progress at every race start, so they must be
        /// finished within one race.
        /// </summary>
        public bool isResetOnRaceStart;
        public Entities.LevelDesign.Difficulty difficultyToUnlock;
        public int reward;
        public int currentProgress = 0;

        /// <summary>
        /// Progress meeting or exceeding the goal counts as done, so a goal of 0 is complete at
        /// once.
        /// </summary>
        public bool IsCompleted()
        {
            return currentProgress >= goal;
        }

        public string FullDescription()
        {
            switch (type)
            {
                case ChallengeType.FinishFirst:
                    return isWithoutDying ?
                        Language.Get("challenges.challenge.finish_first_no_die", goal) :
                        Language.Get("challenges.challenge.finish_first", goal);
                case ChallengeType.CoinCollect:
                    return isWithoutDying ?
                        Language.Get("challenges.challenge.coin_no_die", goal) :
                        Language.Get("challenges.challenge.coin", goal);
                case ChallengeType.Flip:
                    return isWithoutDying ?
                        Language.Get("challenges.challenge.flip_no_die", goal) :
                        Language.Get("challenges.challenge.flip", goal);
                // Race-reset Hit and DontDie challenges describe a single race and pass the
                // current level index instead of goal.
                case ChallengeType.Hit:
                    if (isResetOnRaceStart)
                    {
                        return Language.Get("challenges.challenge.hit_no_die_once", LevelBuilder.CurrentLevelIndex);
                    }
                    return isWithoutDying ?
                        Language.Get("challenges.challenge.hit_no_die", goal) :
                        Language.Get("challenges.challenge.hit", goal);
                case ChallengeType.DontDie:
                    if (isResetOnRaceStart)
                    {
                        return Language.Get("challenges.challenge.dont_die_once", LevelBuilder.CurrentLevelIndex);
                    }
                    return Language.Get("challenges.challenge.dont_die", goal);
                // Any type without a case yields null text.
                default:
                    return null;
            }
        }
    }
}
