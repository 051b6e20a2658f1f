/*
 * Models an organization with its applications, read from and written back to JSON under the same
 * keys, and reports its slug as its page index.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Request;
using AlreNor.Tools.Extensions;
using RSG;

namespace AlreNor.Services.GamingCloud
{
    public class Organization : JSONBasedClass
    {
        public string Name { get; private set; }
        public string Slug { get; private set; }
        public string IconURL { get; private set; }
        public List<Application> Applications { get; private set; }

        public override void Init(JSONObject json)
        {
            if (json == null)
                json = new JSONObject();

            // A missing applications entry is replaced in the given JSON itself with an empty
            // array, so the conversion below always gets an array.
            if (json["applications"] == null)
                json["applications"] = new JSONArray();
            
            Name = json["name"];
            Slug = json["slug"];
            IconURL = json["icon_url"];
            Applications = json["applications"].AsArray.ConvertIntoList<Application>();
        }

        public override JSONObject ToJSON()
        {
            var data = new JSONObject();
            data.Add("name", Name);
            data.Add("slug", Slug);
            data.Add("icon_url", IconURL);
            data.Add("applications", Applications.ConvertIntoJSONArray());
            return data;
        }
        /// <summary>
        /// Returns Slug whatever pageIndexKey is passed.
        /// </summary>
        public override string GetPageIndex(string pageIndexKey = "")
        {
            return Slug;
        }
    }
}
