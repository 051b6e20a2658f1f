/*
 * Ranks riders by forward progress. It keeps a static list of Snowboarders, rebuilt at Start and
 * on each snowboarder_death event, and sorts it every frame. When the player's one-based position
 * changes, it shows the new rank with a bump animation. Its static members let the game-over UI
 * read the last rank, names by position and the leader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gameplay.Player;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace UI.InGame
{
    public class RankIndicator : MonoBehaviour
    {
        private static List<Snowboarder> contenders;

        private readonly List<string> rankStrings = new List<string>()
        {
            "第1名",
            "第2名",
            "第3名",
            "第4名",
            "第5名"
        };

        private void Start()
        {
            FindSnowboarders(null);
            EventListenerCenter.Default.SubscribeUntilDestroy<Snowboarder>("snowboarder_death", gameObject, FindSnowboarders);
        }

        private static void FindSnowboarders(Snowboarder obj)
        {
            // FindObjectsOfType skips inactive objects, so inactive riders are left out of the
            // ranking.
            contenders = Object.FindObjectsOfType<Snowboarder>().ToList();
        }

        private void Update()
        {
            SortContenders();
            int rank = CurrentPlayerRank();
            // LastPlayerRank starts at -1, so the first frame always refreshes the label.
            if (rank != LastPlayerRank)
            {
                UpdatePlayerRank(rank);
            }
        }

        private void UpdatePlayerRank(int playerRank)
        {
            GetComponent<Animator>().Play("bump", 0, 0.0f);
            GetComponentInChildren<Text>().text = GetRankString(playerRank);
            LastPlayerRank = playerRank;
        }

        private string GetRankString(int playerRank)
        {
            // Ranks 1 to 5 use the table. Any other rank uses the formatted fallback with its
            // number, including 0 when the player is absent and IndexOf returns -1.
            playerRank--;
            return playerRank >= 0 && playerRank < rankStrings.Count
                ? rankStrings[playerRank]
                : $"第{playerRank + 1}名";
        }

        private int CurrentPlayerRank()
        {
            return contenders.IndexOf(Snowboarder.Player()) + 1;
        }

        private static void SortContenders()
        {
            // Comparing s2 to s1 sorts in descending order, so the rider with the largest z is
            // rank 1.
            contenders.Sort((s1, s2) => s2.transform.position.z.CompareTo(s1.transform.position.z));
        }

        public static int LastPlayerRank { get; private set; } = -1;

        public static string GetNameByIndex(int index)
        {
            return index >= contenders.Count || index < 0 ? string.Empty : contenders[index].name;
        }

        public static bool IsPlayerLeading()
        {
            return IsFirst(Snowboarder.Player());
        }

        public static bool IsFirst(Snowboarder snowboarder)
        {
            if (contenders == null || contenders.Count == 0 || contenders[0] == null) return false;
            var first = contenders[0];
            // Matching by name as well lets a different instance with the same name count as
            // first.
            return first == snowboarder || first.name == snowboarder.name;
        }

        public static Snowboarder GetFirst()
        {
            if (contenders == null || contenders.Count == 0 || contenders[0] == null) return null;
            SortContenders();
            return contenders[0];
        }
    }
}
