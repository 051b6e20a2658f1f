// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): sends nothing, logs each event with its
// values to the console. The enums it takes are the project's own (src/GameAnalyticsSDK/GAEnums.cs).
using UnityEngine;

namespace GameAnalyticsSDK
{
    public class GameAnalytics : MonoBehaviour
    {
        public static void Initialize()
        {
            Debug.Log("GameAnalytics: initialized");
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            Debug.Log("GameAnalytics progression event: " + progressionStatus + " progression01=" + progression01 +
                      " progression02=" + progression02);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02,
            string progression03, int score)
        {
            Debug.Log("GameAnalytics progression event: " + progressionStatus + " progression01=" + progression01 +
                      " progression02=" + progression02 + " progression03=" + progression03 + " score=" + score);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Debug.Log("GameAnalytics resource event: " + flowType + " currency=" + currency + " amount=" + amount +
                      " itemType=" + itemType + " itemId=" + itemId);
        }

        /// <summary>
        /// Event ids are not checked here. The SDK validates them, for example the colon-separated
        /// design event id, and drops invalid events; this stub logs any string.
        /// </summary>
        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Debug.Log("GameAnalytics design event: " + eventName + " value=" + eventValue);
        }
    }
}
