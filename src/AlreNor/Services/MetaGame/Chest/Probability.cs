/*
 * One weighted category entry in a drop group: which shop category to draw from, how many units to
 * unlock, and its weight in the category pick. Each field maps to one JSON key.
 */
using UnityEngine;
using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame.Chest
{
    public class Probability : JSONBasedClass
    {
        public string CategoryId { get; private set; }
        public int Quantity { get; private set; }
        public int ItemProbability { get; private set; }

        public override void Init(JSONObject json)
        {
            CategoryId = json["category_id"];
            Quantity = json["quantity"];
            // Used as the entry's weight when the offline controller picks a category.
            ItemProbability = json["probability"];
        }

        public override JSONObject ToJSON()
        {
            var json = new JSONObject();
            json.Add("category_id", CategoryId);
            json.Add("quantity", Quantity);
            json.Add("probability", ItemProbability);

            return json;
        }
    }
}
