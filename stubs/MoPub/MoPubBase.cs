// Stand-in for the MoPub Unity SDK (MoPubBase): the configuration types and enums the project's code uses.
using System.Collections.Generic;

public class MoPubBase
{
    // Only used as field and argument types by the project.
    public enum AdPosition
    {
    }

    public enum BannerType
    {
    }

    public class MediatedNetwork
    {
        public string AdapterConfigurationClassName;
        public Dictionary<string, object> NetworkConfiguration;
    }

    public static class SupportedNetwork
    {
        public class Unity : MediatedNetwork { }
        public class Tapjoy : MediatedNetwork { }
        public class Vungle : MediatedNetwork { }
        public class Facebook : MediatedNetwork { }
        public class Chartboost : MediatedNetwork { }
        public class AdMob : MediatedNetwork { }
        public class IronSource : MediatedNetwork { }
    }

    public class SdkConfiguration
    {
        public string AdUnitId;
        public MediatedNetwork[] MediatedNetworks;
    }

    public static class Consent
    {
        public enum Status
        {
            Unknown,
            Denied,
            Consented,
        }
    }
}
