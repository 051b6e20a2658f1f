// Stand-in for the Unity engine (UnityEngine.Analytics.Analytics): custom events are written to the log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok = 0,
        NotInitialized = 1,
        AnalyticsDisabled = 2,
        TooManyItems = 3,
        SizeLimitReached = 4,
        TooManyRequests = 5,
        InvalidData = 6,
        UnsupportedPlatform = 7
    }

    public static class Analytics
    {
        public static bool enabled { get; set; } = true;

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (!enabled)
                return AnalyticsResult.AnalyticsDisabled;
            // Only Ok or AnalyticsDisabled ever comes back here, since nothing is sent or checked,
            // while Unity's service can also answer with the other results, such as TooManyItems.
            string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Debug.Log("Analytics.CustomEvent " + customEventName + " {" + data + "}");
            return AnalyticsResult.Ok;
        }
    }
}
