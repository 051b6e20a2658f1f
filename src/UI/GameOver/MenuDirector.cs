/*
 * Runs the end-of-race screen. On Awake it hides its child menus, then records riders in the order
 * the finished events arrive. On the first victory event it shows the finish-line or fall menu,
 * fills the leaderboard and wires up the collect buttons. Levels that are not special get an
 * earning from UpgradeMenu, which is passed to the buttons and the display. Special levels instead
 * play a win or loss animation and route the collect button to the loot box, continue or skip. The
 * buttons call back into Collect through GetComponentInParent and use the static scene helpers.
 */
using System.Collections.Generic;
using Challenges;
using Gameplay.Player;
using LevelDesign;
using AlreNor;
using AlreNor.Services.DevTools.EventListener;
using UI.InGame;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UI.GameOver
{
    public class MenuDirector : MonoBehaviour
    {
        [SerializeField] private List<Text> leaderBoardLabels;
        [SerializeField] private UpgradeMenu upgradeMenu;
        [SerializeField] private Animator leaderBoardAnimator;
    
        /// <summary>
        /// Build indices passed to SceneManager.LoadScene; the loot box scene is loaded by a
        /// literal index instead.
        /// </summary>
        public const int GameSceneIndex = 0;
        private const int MainSceneIndex = 1;
        private const int MetaGameSceneIndex = 2;
        

        /// <summary>
        /// Rider names in the order the finished events arrived, so index 0 is the first rider to
        /// cross the line.
        /// </summary>
        private readonly List<string> finishers = new List<string>();
    
        private float mDeltaTime = 0.0f;
        private bool isGameOver;
  
        private FinishLineMenu finishLineMenu;
        private FallMenu fallMenu;
        private ChallengePopup challengePopup;

        private void Awake()
        {
            // Passing true finds the menus even while they are inactive, and hiding them here
            // keeps them off-screen until GameOver picks one.
            finishLineMenu = GetComponentInChildren<FinishLineMenu>(true);
            finishLineMenu.gameObject.SetActive(false);
            fallMenu = GetComponentInChildren<FallMenu>(true);
            fallMenu.gameObject.SetActive(false);
            challengePopup = GetComponentInChildren<ChallengePopup>(true);
            challengePopup.gameObject.SetActive(false);
            
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("victory", gameObject, GameOver);
            EventListenerCenter.Default.SubscribeUntilDestroy<Snowboarder>("finished", gameObject, CrossedLine);
            // This only flags the popup; the popup is shown later through a menu's
            // AnimationTrigger.
            EventListenerCenter.Default.SubscribeUntilDestroy<Challenge>("on_challenge_completed", gameObject, a => challengePopup.isCompleted = true );
        }

        private void OnValidate()
        {
        }

        private void GameOver(bool isVictory)
        {
            if (isVictory)
            {
                AudioController.instance.PlayAudio("success");
            }
            else
            {
                AudioController.instance.PlayAudio("die");
                AudioController.instance.PlayAudio("failed", false, true);
            }

            // The sounds and the interstitial run on every victory event, before the guard below;
            // only the first call builds the menu.
            SDKController.instance.ShowInters();

            if (isGameOver) return;
            isGameOver = true;
            

            AlreNor.Services.ExternalServices.Analytics.GameEvents.OpenMenu("endgame");
            bool isSpecialLevel = LevelBuilder.IsSpecialLevel;
            bool playerLeading = RankIndicator.IsPlayerLeading();
            if (!isSpecialLevel)
            {
                GameObject menu = isVictory ? finishLineMenu.gameObject : fallMenu.gameObject;
                SetupMenu(menu, isVictory);
            }
            else
            {
                // A special level counts as won only when the race ended in victory and the player
                // ranks first. A victory while trailing leads to continue, and a defeat leads to
                // skip.
                bool isWinning = isVictory && playerLeading;
                finishLineMenu.gameObject.SetActive(true);
                finishLineMenu.GetComponent<Animator>().Play(isWinning ? "SpecialWin" : "SpecialLoose", 0, 0);
                CollectButton collectButton = finishLineMenu.GetComponentInChildren<CollectButton>();
                if (isWinning)
                {
                    collectButton.SetupAsOpenLootBox();
                }
                else
                {
                    if (isVictory)
                    {
                        collectButton.SetupAsContinue();
                    }
                    else
                    {
                        collectButton.SetupAsSkip();
                    }
                }

                FillLeaderBoard();
            }

            
        }

        private void SetupMenu(GameObject menu, bool isVictory)
        {
            menu.SetActive(true);
            FillLeaderBoard();
            // The earning depends on race progress, the player's last rank and the outcome.
            var earning = upgradeMenu.ComputeEarning(RaceProgressIndicator.CurrentProgress, RankIndicator.LastPlayerRank, isVictory);
            SetupCollectButton(menu, earning, isVictory);
        }

        private static void SetupCollectButton(GameObject menu, int earning, bool isVictory)
        {
            bool isSpecialLevel = LevelBuilder.IsSpecialLevel;
            if (isSpecialLevel)
            {
                earning = 0;
            }

            EndOfRaceEarningDisplay moneyDisplay = menu.GetComponentInChildren<EndOfRaceEarningDisplay>();
            if (moneyDisplay != null)
            {
                moneyDisplay.SetReward(earning);
            }

            menu.GetComponentInChildren<CollectButton>().SetReward(earning, isVictory);

            RewardedCollectButton rewardedButton = menu.GetComponentInChildren<RewardedCollectButton>(true);
            RewardedReplayRaceButton rewardedReplayButton = menu.GetComponentInChildren<RewardedReplayRaceButton>(true);
            rewardedButton.SetReward(earning, isVictory);
            bool playerLeading = RankIndicator.IsPlayerLeading();
            // Here a victory also requires leading. On a special level the rewarded collect button
            // is hidden, and the replay button appears unless the player won in the lead. On other
            // levels collect is shown and replay is hidden.
            if (isSpecialLevel)
            {
                isVictory &= playerLeading;
            }

            rewardedButton.gameObject.SetActive(!isSpecialLevel);
            rewardedReplayButton.gameObject.SetActive(isSpecialLevel && !isVictory);
        }

        private void FillLeaderBoard()
        {
            // The animator's object must carry a FinishLineMenu; its Rank drives the leaderboard
            // animation.
            leaderBoardAnimator.GetComponent<FinishLineMenu>().Rank = RankIndicator.LastPlayerRank;
            for (var i = 0; i < leaderBoardLabels.Count; i++)
            {
                var label = leaderBoardLabels[i];
                label.text = GetPlayerNameByIndex(i);
                // Labels are zero-based and ranks one-based, so rank 3 replaces label 2 with the
                // fixed player string; the initial rank of -1 matches no label.
                if (i == RankIndicator.LastPlayerRank - 1)
                {
                    label.text = "你";
                }
            }
        }

        private void CrossedLine(Snowboarder rider)
        {
            finishers.Add(rider.name);
        }

        private string GetPlayerNameByIndex(int index)
        {
            // Riders who crossed the line fill the first labels in order. Later slots fall back to
            // RankIndicator's current position order at the same index, which can be empty.
            if (index < finishers.Count && index >= 0)
            {
                return finishers[index];
            }

            return RankIndicator.GetNameByIndex(index);
        }

        public void Collect(int amount)
        {
            upgradeMenu.CollectMoney(amount);
        }

        public static void ReloadScene(bool withMetaGameTransition)
        {
            // With the transition, the meta game scene loads at once. Otherwise a video ad is
            // shown with GoToMainScene as both callbacks, so either outcome leads to the main
            // scene.
            if (withMetaGameTransition)
            {
                SceneManager.LoadScene(MetaGameSceneIndex);
                return;
            }

            SDKController.instance.ShowVideo(GoToMainScene, GoToMainScene);
        }

        public static void GoToLootBoxScene()
        {
            SceneManager.LoadScene(3);
        }

        public static void GoToMainScene()
        {
            SceneManager.LoadScene(MainSceneIndex);
        }

        private void Update()
        {
        }
    }
}
