/*
 * Shared analytics types: where and what kind of ad was shown, whether a game failed or completed,
 * and a backend's initialization state. Also holds the interface each analytics backend
 * implements, whose events take optional named parameters.
 */
using System.Collections.Generic;

namespace AlreNor.Services.ExternalServices.Analytics
{
    public enum AD_LOCATION
    {
        END_GAMES = 0,
        STAGE = 1,
        INFINITE = 2,
        SHOP = 3,
        SKIN = 4,
    }

    public enum AD_TYPE
    {
        Banner = 0,
        Interstitial = 1,
        Rewarded = 2,
        Ads = 3,
    }

    public enum COMPLETION_STATUS
    {
        FAIL = 0,
        COMPLETE = 1,
    }

    public interface IAnalyticsProvider
    {
        bool IsReady { get; }
        void Init();
        void SendEvent(string key, Dictionary<string, object> parameters = null);
    }

    public enum INIT_STATE
    {
        START = 0,
        FAILED = 1,
        DONE = 2,
        RETRY = 3,
    }
}
