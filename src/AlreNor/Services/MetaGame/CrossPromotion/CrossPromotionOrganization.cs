/*
 * Holds an organization's name and slug and converts them to and from a two-field JSON object with
 * the keys "name" and "slug".
 */
using AlreNor.Libs.JSON;
using UnityEngine;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class CrossPromotionOrganization : JSONBasedClass
    {
        public string Name { get; private set; }
        public string Slug { get; private set; }

        public CrossPromotionOrganization()
        {
            
        }

        public CrossPromotionOrganization(JSONObject json)
        {
            Init(json);
        }
        
        public override void Init(JSONObject json)
        {
            Name = json["name"].AsString;
            Slug = json["slug"].AsString;
        }

        public override JSONObject ToJSON()
        {
            var json = new JSONObject();
            
            json.Add("name", Name);
            json.Add("slug", Slug);

            return json;
        }
    }
}
