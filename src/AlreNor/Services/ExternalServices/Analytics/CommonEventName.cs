/*
 * Defines a closed set of shared event names as typed constants that convert implicitly to their
 * string. They can be passed wherever an event key string is expected and compared against keys by
 * value.
 */
namespace AlreNor.Services.ExternalServices.Analytics
{
    public sealed class CommonEventName
    {
        string _eventName;

        /// <summary>
        /// The constructor is private, so the only names are the static instances below.
        /// </summary>
        CommonEventName(string eventName)
        {
            _eventName = eventName;
        }

        /// <summary>
        /// Lets key == CommonEventName.StartGame compile as an ordinary string comparison;
        /// converting a null instance throws.
        /// </summary>
        public static implicit operator string(CommonEventName e){return e._eventName; }

        public static CommonEventName StartGame = new CommonEventName("START_GAME");
        public static CommonEventName EndGame = new CommonEventName("END_GAME");
        public static CommonEventName ShowInterstitial = new CommonEventName("SHOW_INTERSTITIAL");
        public static CommonEventName ShowRewarded = new CommonEventName("SHOW_REWARDED");
        public static CommonEventName BuyProduct = new CommonEventName("BUY_PRODUCT");

        public static CommonEventName InAppTransactionLaunched = new CommonEventName("IAP_LAUNCHED");
        public static CommonEventName InAppTransactionSucceeded = new CommonEventName("IAP_SUCCEEDED");
        public static CommonEventName InAppTransactionFailed = new CommonEventName("IAP_FAILED");

        public static CommonEventName EarnedExperience = new CommonEventName("EARNED_EXPERIENCE");
        public static CommonEventName EarnedResources = new CommonEventName("EARNED_RESOURCES");
        public static CommonEventName SpentResources = new CommonEventName("SPENT_RESOURCES");
    }
}
