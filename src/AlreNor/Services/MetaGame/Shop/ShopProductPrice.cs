/*
 * Immutable price of one amount in one currency; without a given name the enum name is used, so
 * CURRENCY.COINS gives "COINS".
 */
namespace AlreNor.Services.MetaGame.Shop
{
    public class ShopProductPrice
    {
        public int Amount { get; private set; }

        public CURRENCY Currency { get; private set; }

        public string CurrencyName { get; private set; }

        public ShopProductPrice(int amount, CURRENCY currency, string currencyName = null)
        {
            this.Amount = amount;
            this.Currency = currency;
            this.CurrencyName = currencyName ?? this.Currency.ToString();
        }
    }
}
