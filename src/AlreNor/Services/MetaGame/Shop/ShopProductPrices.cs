/*
 * Holds a product's prices keyed by currency and converts them to and from JSON. Coins, premium
 * and soft currencies are plain integers under their own keys. IAP is an object with a price and a
 * currency name, and that name becomes CurrencyName.
 */
using AlreNor.Libs.JSON;
using AlreNor.Tools.Extensions;
using System.Collections.Generic;

namespace AlreNor.Services.MetaGame.Shop
{
    public class ShopProductPrices : JSONBasedClass
    {
        public readonly Dictionary<CURRENCY, ShopProductPrice> Prices;

        public ShopProductPrices()
        {
            this.Prices = new Dictionary<CURRENCY, ShopProductPrice>();
        }

        public ShopProductPrices(JSONObject json)
          : this()
        {
            this.Init(json);
        }

        public override void Init(JSONObject json)
        {
            // A null JSON keeps the current prices; otherwise they are cleared and rebuilt.
            if (json == null)
                return;
            this.Prices.Clear();
            // An entry is added only when the key's (bool) conversion yields true.
            if ((bool)json["coins"])
                this.Prices.Add(CURRENCY.COINS, new ShopProductPrice(json["coins"].AsInt, CURRENCY.COINS, null));
            if ((bool)json["premium_currency"])
                this.Prices.Add(CURRENCY.PREMIUM, new ShopProductPrice(json["premium_currency"].AsInt, CURRENCY.PREMIUM, null));
            if ((bool)json["soft_currency"])
                this.Prices.Add(CURRENCY.SOFT, new ShopProductPrice(json["soft_currency"].AsInt, CURRENCY.SOFT, null));
            if (!(bool)json["IAP"])
                return;
            // The IAP currency string is stored as the price's CurrencyName and written back by
            // ToJSON.
            this.Prices.Add(CURRENCY.IAP, new ShopProductPrice((int)json["IAP"].AsObject["price"], CURRENCY.IAP, (string)json["IAP"].AsObject["currency"]));
        }

        public override JSONObject ToJSON()
        {
            JSONObject jsonObject = new JSONObject();
            if (this.Prices.ContainsKey(CURRENCY.COINS))
                jsonObject["coins"] = this.Prices[CURRENCY.COINS].Amount;
            if (this.Prices.ContainsKey(CURRENCY.PREMIUM))
                jsonObject["premium_currency"] = this.Prices[CURRENCY.PREMIUM].Amount;
            if (this.Prices.ContainsKey(CURRENCY.SOFT))
                jsonObject["soft_currency"] = this.Prices[CURRENCY.SOFT].Amount;
            if (this.Prices.ContainsKey(CURRENCY.IAP))
                jsonObject["IAP"] = new JSONObject()
        {
          {
            "price",
            this.Prices[CURRENCY.IAP].Amount
          },
          {
            "currency",
            this.Prices[CURRENCY.IAP].CurrencyName
          }
        };
            return jsonObject;
        }

        public int GetPrice(CURRENCY currency)
        {
            // A missing currency returns 0, the same result as a listed price of 0.
            return !this.Prices.ContainsKey(currency) ? 0 : this.Prices[currency].Amount;
        }

        public string GetIAPCurrency()
        {
            // Null when there is no IAP price.
            return this.Prices.ContainsKey(CURRENCY.IAP) ? this.Prices[CURRENCY.IAP].CurrencyName : null;
        }
    }
}
