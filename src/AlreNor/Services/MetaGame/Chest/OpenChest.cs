/*
 * Holds the result of opening one chest: a copy of the chest's fields plus the products unlocked
 * from it. Its JSON nests the chest under "chest" and the rewards under "content", and Init reads
 * that same shape.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.MetaGame.Chest
{
    public class OpenChest : ChestProduct
    {
        public List<OfferedProduct> Content { get; private set; }

        public OpenChest()
        {

        }

        public OpenChest(ChestProduct chest, List<OfferedProduct> offeredProducts)
        {
            // Copies the chest by round-tripping it through ToJSON. base.Init calls ChestProduct's
            // flat reader, not this class's nested override.
            base.Init(chest.ToJSON(), chest.Category);
            Content = offeredProducts;
        }

        public OpenChest(JSONObject json, ShopCategory category) : base(json, category)
        {

        }

        public override void Init(JSONObject json, ShopCategory category)
        {
            // Expects the nested shape that ToJSON below produces.
            base.Init(json["chest"].AsObject, category);
            Content = json["content"].AsArray.ConvertIntoList<OfferedProduct>();
        }

        public override JSONObject ToJSON()
        {
            var json = new JSONObject().Add("chest", base.ToJSON());
            json.Add("content", Content.ConvertIntoJSONArray());
            return json;
        }
    }
}
