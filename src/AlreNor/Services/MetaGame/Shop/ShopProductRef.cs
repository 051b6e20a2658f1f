/*
 * Points at one product of the catalogue with a quantity, read from and written to a three-key
 * JSON object. It resolves the product, its icon or its name through ShopSDK, using the player's
 * catalogue.
 */
using AlreNor.Libs.JSON;
using RSG;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// A quantity of one product of the catalogue: {"category_id", "product_id", "quantity"}.
    /// </summary>
    public class ShopProductRef : JSONBasedClass
    {
        public string CategoryId { get; private set; }

        public string ProductId { get; private set; }

        public int Quantity { get; set; }

        public ShopProductRef() : base()
        {
        }

        public ShopProductRef(JSONObject json) : this()
        {
            Init(json);
        }

        public override void Init(JSONObject json)
        {
            // A null object leaves every field at its default instead of throwing.
            if (json == null)
                return;

            CategoryId = json["category_id"];
            ProductId = json["product_id"];
            // Each value is assigned through the node's implicit conversion to string or int.
            Quantity = json["quantity"];
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();
            json.Add("category_id", CategoryId);
            json.Add("product_id", ProductId);
            json.Add("quantity", Quantity);
            return json;
        }

        /// <summary>
        /// The product of the player's catalogue this reference points at.
        /// </summary>
        public IPromise<ShopProduct> GetShopProduct()
        {
            // Rejects when the category or product is missing from the catalogue, and GetIcon and
            // GetName then reject too.
            return ShopSDK.GetProduct(CategoryId, ProductId);
        }

        public IPromise<Sprite> GetIcon()
        {
            return GetShopProduct().Then(product => product.GetIcon());
        }

        public IPromise<string> GetName()
        {
            return GetShopProduct().Then(product => product.Name);
        }
    }
}
