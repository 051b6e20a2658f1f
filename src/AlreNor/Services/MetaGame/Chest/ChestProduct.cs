/*
 * A shop product that also carries the chest's drop table, one ChestElement per "probabilities"
 * entry, and its activation time. Both are read and written on top of ShopProduct's own fields.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.MetaGame.Chest
{
    public class ChestProduct : ShopProduct
    {
        public List<ChestElement> ChestElements { get; private set; }
        public int ActivationTime { get; private set; }

        public ChestProduct() : base()
        {

        }

        public ChestProduct(JSONObject json, ShopCategory category) : base(json, category)
        {

        }

        public override void Init(JSONObject json, ShopCategory category)
        {
            base.Init(json, category);

            ChestElements = json["probabilities"].AsArray.ConvertIntoList<ChestElement>();
            // UserChest compares this value against elapsed seconds, so it is measured in seconds.
            ActivationTime = (int)json["activationTime"];
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = base.ToJSON();
            // Mirrors Init's keys, so the output can be read back through Init.
            json.Add("probabilities", ChestElements.ConvertIntoJSONArray());
            json.Add("activationTime", ActivationTime);

            return json;
        }
    }
}
