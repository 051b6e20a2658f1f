/*
 * Translates analytics events into GameAnalytics calls. Start and end game become progression
 * events, earned and spent resources become resource events, and every other key except a
 * successful in-app purchase becomes a design event. Each branch expects particular parameter keys
 * and types.
 */
using System.Collections.Generic;
using UnityEngine;
using GameAnalyticsSDK;
namespace AlreNor.Services.ExternalServices.Analytics
{
    public class GameAnalyticsProvider : IAnalyticsProvider
    {
        #region IAnalyticsProvider Interface

        public bool IsReady
        {
            get
            {
                // Always ready, so this provider never holds back the event queue.
                return true;
            }
        }

        public void Init()
        {
            // The SDK component is placed on a new GameObject before Initialize is called.
            new GameObject("GameAnalytics").AddComponent<GameAnalyticsSDK.GameAnalytics>();
            GameAnalytics.Initialize();
        }

        public void SendEvent(string key, Dictionary<string, object> parameters)
        {

            if (key == CommonEventName.StartGame)
            {
                // 'progression01' is required and throws KeyNotFoundException if absent;
                // 'progression02' is optional.
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start,
                    parameters["progression01"].ToString(),
                    parameters.ContainsKey("progression02") ? parameters["progression02"].ToString() : null);
            }
            else if (key == CommonEventName.EndGame)
            {
                // Only a status equal to the string 'fail' counts as failure, and any other status
                // counts as complete; the score is converted to int and defaults to 0.
                GameAnalytics.NewProgressionEvent(parameters["status"].Equals("fail") ? GAProgressionStatus.Fail : GAProgressionStatus.Complete,
                    parameters["progression01"].ToString(),
                    parameters.ContainsKey("progression02") ? parameters["progression02"].ToString() : null,
                    null, (parameters.ContainsKey("score") ? System.Convert.ToInt32(parameters["score"]) : 0));
            }
            else if (key != CommonEventName.InAppTransactionSucceeded)
            {
                if (key == CommonEventName.EarnedResources || key == CommonEventName.SpentResources)
                {
                    // Earned maps to Source and spent maps to Sink. The amount must be a boxed
                    // float and the other three values strings, or the casts throw.
                    GameAnalytics.NewResourceEvent(key == CommonEventName.EarnedResources ? GAResourceFlowType.Source : GAResourceFlowType.Sink,
                        (string)parameters["name"],
                        (float)parameters["amount"],
                        (string)parameters["itemType"],
                        (string)parameters["itemId"]);
                }
                else
                {
                    // Example: 'shown interstitial' becomes a design event of that name, and a
                    // missing 'value' defaults to 1.
                    GameAnalytics.NewDesignEvent(key, (parameters.ContainsKey("value") ? (float)parameters["value"] : 1));
                }
            }
        }
        #endregion
    }
}
