/*
 * Enumerates the currencies a shop price or wallet can use. CURRENCY_METHODS turns each one into
 * the string name used in data.
 */
namespace AlreNor.Services.MetaGame.Shop
{
    public enum CURRENCY
    {
        NONE,
        COINS,
        PREMIUM,
        SOFT,
        IAP
    }
}

namespace Shell.AlreNorSDK.Services.MetaGame.Shop.Model
{
    using AlreNor.Services.MetaGame.Shop;

    public static class CURRENCY_METHODS
    {
        /// <summary>
        /// The name of the currency in wallets, prices and requests ("coins", "premium_currency", "soft_currency", "iap").
        /// </summary>
        public static string GetString(CURRENCY currency)
        {
            switch (currency)
            {
                case CURRENCY.COINS:
                    return "coins";
                case CURRENCY.PREMIUM:
                    return "premium_currency";
                case CURRENCY.SOFT:
                    return "soft_currency";
                case CURRENCY.IAP:
                    return "iap";
                // NONE, and any value cast from outside the enum, has no name and gives null, so
                // callers must handle a null string.
                default:
                    return null;
            }
        }
    }
}
