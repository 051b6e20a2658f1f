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
            if (json == null)
                json = new JSONObject();
            this.Content = json["content"].AsArray.ConvertIntoList<ShopProductRef>();
        }

        public override JSONObject ToJSON()
        {
            JSONObject jsonObject = base.ToJSON();
            jsonObject["content"] = (JSONNode)this.Content.ConvertIntoJSONArray<ShopProductRef>();
            return jsonObject;
        }

        public override object Clone()
        {
            return (object)new ShopProductPack(this.ToJSON(), this.Category);
        }

        public override bool Update(JSONBasedClass other)
        {
            ShopProduct shopProduct = other as ShopProduct;
            if ((JSONNode)shopProduct == (JSONNode)null)
                return false;
            bool flag = base.Update((JSONBasedClass)shopProduct);
            ShopProductPack shopProductPack = (ShopProductPack)shopProduct;
            foreach (string str in new List<string>()
            {
                "Content"
            })
            {
                PropertyInfo property = shopProductPack.GetType().GetProperty(str);
                if (!(property == (PropertyInfo)null))
                {
                    object obj = property.GetValue((object)shopProduct, (object[])null);
                    object left = property.GetValue((object)this, (object[])null);
                    if (obj != null && obj != left)
                    {
                        flag = true;
                        property.SetValue((object)this, obj, (object[])null);
                    }
                }
            }
            return flag;
        }
    }
}
