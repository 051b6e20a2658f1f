/*
 * Listens for game start, victory and death-cause events and turns them into analytics calls and
 * occasional store review prompts. Subscriptions are made in Awake against this GameObject. The
 * handlers, apart from OnDeath, are static and keep state only through DataSave. A won race counts
 * toward a win total that triggers review requests. Every victory event, won or lost, may report
 * an end-game event with the race's completion percentage, filtered by level index.
 */
using LevelDesign.SpecialModes;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.MetaGame.Rating;
using UI.InGame;
using UnityEngine;

namespace Analytics
{
    using LevelDesign;

    public class AnalyticsLogger : MonoBehaviour
    {
        /// <summary>
        /// Persistent win total under the "wincount" key, 0 when nothing is saved.
        /// </summary>
        private static int WinCount
        {
            get => DataSave.Get("wincount", 0);
            set => DataSave.Set("wincount", value);
        }
        
        private void Awake()
        {
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("victory",
                gameObject,
                OnRaceEnded);           
            EventListenerCenter.Default.SubscribeUntilDestroy<string>("death_cause",
                gameObject,
                OnDeath);    
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart",
                gameObject, 
                OnRaceStarted);     
        }

        private static void OnRaceStarted(bool unused)
        {
            // The current skin is appended to the event name itself rather than sent as a
            // parameter.
            AnalyticsCenter.SendEvent("skin played " + UI.Shop.ShopMenu.CurrentSkin);
            GameEvents.StartGame("stage", LevelBuilder.CurrentLevelIndex);
        }

        private static void OnRaceEnded(bool reachedFinishLine)
        {
            ProposeRating(reachedFinishLine);         
            LogScore(reachedFinishLine);
        }

        private static void ProposeRating(bool reachedFinishLine)
        {
            // Only races past the finish line count as wins.
            if (reachedFinishLine)
            {
                WinCount++;
                // The counter is read back after incrementing, so a review is requested at 5, 10,
                // 15 wins and so on.
                if (WinCount % 5 == 0)
                {
                    NativeReviewRequest.RequestReview();
                }
            }
        }

        private static void LogScore(bool reachedFinishLine)
        {
            var completionPercentage = 1f;
            // A finished race reports full completion; otherwise the progress indicator's value is
            // used. A progress of 0.427 is sent as 42, since the int cast truncates.
            if (!reachedFinishLine)
            {
                completionPercentage = RaceProgressIndicator.CurrentProgress;
            }
            int levelIndex = LevelBuilder.CurrentLevelIndex;
            // Levels up to 500 are always reported, beyond that only every fiftieth; 550 is sent
            // but 551 is not.
            if (levelIndex <= 500 || levelIndex % 50 == 0)
            {
                GameEvents.EndGame(
                    reachedFinishLine ? COMPLETION_STATUS.COMPLETE : COMPLETION_STATUS.FAIL,
                    (int) (completionPercentage * 100),
                    !reachedFinishLine ? "obstacle" : "finish_line",
                    1);
            }
        }

        private void OnDeath(string deathCause)
        {
            // The cause string is used directly as the event name.
            AnalyticsCenter.SendEvent(deathCause);
        }
    }    
}
