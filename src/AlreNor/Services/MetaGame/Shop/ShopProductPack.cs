/*
 * A ShopProduct that also carries a list of product references, read from and written to the
 * "content" array. ShopProduct's constructor calls the virtual Init, so the JSON constructor fills
 * Content through this class's Init. The parameterless constructor here is not run on that path.
 */
using AlreNor.Libs.JSON;
using AlreNor.Tools.Extensions;
using System.Collections.Generic;
using System.Reflection;

namespace AlreNor.Services.MetaGame.Shop
{
    public class ShopProductPack : ShopProduct
    {
        public List<ShopProductRef> Content { get; private set; }

        public ShopProductPack()
        {
            this.Content = new List<ShopProductRef>();
        }

        public ShopProductPack(JSONObject json, ShopCategory category)
          : base(json, category)
        {
        }

        public override void Init(JSONObject json, ShopCategory category)
        {
            base.Init(json, category);
            // base.Init returns early on a null JSON, but Content is still set here, read from an
            // empty object.
            if (json == null)
                json = new JSONObject();
            this.Content = json["content"].AsArray.ConvertIntoList<ShopProductRef>();
        }

        public override JSONObject ToJSON()
        {
            JSONObject jsonObject = base.ToJSON();
            jsonObject["content"] = this.Content.ConvertIntoJSONArray<ShopProductRef>();
            return jsonObject;
        }

        public override object Clone()
        {
            return new ShopProductPack(this.ToJSON(), this.Category);
        }

        public override bool Update(JSONBasedClass other)
        {
            ShopProduct shopProduct = other as ShopProduct;
            if (shopProduct == null)
                return false;
            // base.Update goes to ShopProduct's two-argument Update with keepUserData false, so
            // Quantity and Activated are overwritten too.
            bool hasBeenUpdated = base.Update(shopProduct);
            // The cast needs other to be a ShopProductPack; a plain ShopProduct passes the check
            // above but throws here.
            ShopProductPack shopProductPack = (ShopProductPack)shopProduct;
            foreach (string propertyName in new List<string>()
            {
                "Content"
            })
            {
                PropertyInfo property = shopProductPack.GetType().GetProperty(propertyName);
                if (property != null)
                {
                    object newValue = property.GetValue(shopProduct, null);
                    object currentValue = property.GetValue(this, null);
                    // Content is assigned by reference, so both packs then share the same list.
                    if (newValue != null && newValue != currentValue)
                    {
                        hasBeenUpdated = true;
                        property.SetValue(this, newValue, null);
                    }
                }
            }
            return hasBeenUpdated;
        }
    }
}
