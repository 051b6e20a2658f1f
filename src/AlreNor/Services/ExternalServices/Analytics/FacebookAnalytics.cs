/*
 * Adapts the analytics event format to Facebook app events. A colon-separated key is split into an
 * event name plus extra parameters, and the 'value' entry becomes the value to sum.
 */
using Facebook.Unity;
using AlreNor.Tools.Facebook;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Analytics
{
    public class FacebookAnalytics : IAnalyticsProvider
    {
        #region IAnalyticsProvider implementation

        public bool IsReady
        {
            get
            {
                // Until the Facebook SDK reports that it is initialised, AnalyticsCenter holds
                // back every pending event.
                return FB.IsInitialized;
            }
        }
        public void Init()
        {
            FbWraper.Init();
        }


        public void SendEvent(string key, Dictionary<string, object> parameters = null)
        {
            bool noValue = false;
            float value = 0;
            // Example: 'LEVEL:3:hard' logs the event 'LEVEL' with name '3' and key2 'hard'.
            string[] split = key.Split(':');
            string eventName = split[0];

            if (parameters == null)
            {
                noValue = true;
                parameters = new Dictionary<string, object>();
            }

            // A copy: AnalyticsCenter hands the same dictionary to every provider, and the changes
            // below are for Facebook only.
            parameters = new Dictionary<string, object>(parameters);
            if (split.Length > 1)
            {
                for (int i = 1; i < split.Length; i++)
                {
                    string name = "key" + i;
                    if (i == 1)
                    {
                        name = "name";
                    }
                    parameters[name] = split[i];
                }
            }

            if (parameters.ContainsKey("value"))
            {
                // This unboxing cast needs a boxed float, which AnalyticsCenter.SendEvent always
                // stores.
                value = (float)parameters["value"];
                parameters.Remove("value");
            }
            else
            {
                noValue = true;
            }

            // Without a value, the event is logged with a null valueToSum.
            if (noValue)
            {
                FB.LogAppEvent(eventName, null, parameters);
            }
            else
            {
                FB.LogAppEvent(eventName, value, parameters);
            }
        }
        #endregion
    }
}
