/*
 * Holds a promoted app's store links, keyed by platform name and filled from a JSON object, and
 * turns them into a tracked click URL. GetURL takes the first link found in a fixed platform
 * order. It then appends a device identifier, the current application identifier and a fresh
 * random click identifier as query parameters. ToJSON writes the same key/value pairs back out, so
 * Init and ToJSON round-trip the dictionary.
 */
namespace AlreNor.Services.MetaGame.CrossPromotion
{
    using UnityEngine;
    using System.Collections.Generic;
    using AlreNor.Libs.JSON;
    using AlreNor.Tools.NET;

    public class CrossPlaterformLinks : JSONBasedClass
    {
        /// <summary>
        /// Platform name to URL; created empty by the default constructor and filled only by Init.
        /// </summary>
        private Dictionary<string, string> links;

        public CrossPlaterformLinks() : base()
        {
            this.links = new Dictionary<string, string>();
        }

        public CrossPlaterformLinks(JSONObject json) : this()
        {
            this.Init(json);
        }

        /// <summary>
        /// Each JSON key is copied with Dictionary.Add, which throws on a key already present, so a
        /// second Init on the same instance with an overlapping key fails.
        /// </summary>
        public override void Init(JSONObject json)
        {
            foreach (var key in json.Keys)
            {
                this.links.Add(key, json[key].AsString);
            }
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();
            foreach(var keyValue in this.links)
			{
                json.Add(keyValue.Key, keyValue.Value);
			}
            return json;
		}

        public bool TryGetValue(string key, out string url)
        {
            return this.links.TryGetValue(key, out url);
        }

        /// <summary>
        /// Platforms are tried in the order universal, android, web, ios, and the first one present
        /// wins: with both "ios" and "web" stored, the "web" link is used. Returns null when none
        /// of the four keys exists.
        /// </summary>
        public string GetURL()
        {
            List<string> platform = new List<string>();
            platform.Add("universal");
            platform.Add("android");
            platform.Add("web");
            platform.Add("ios");

            string url = null;
            foreach(var plat in platform)
            {
                if(this.links.ContainsKey(plat))
                {
                    url = this.links[plat];
                    break;
                }
            }

            if(url == null)
            {
                return null;
            }
                    
            // The application identifier is the cloud application's slug when one is loaded,
            // otherwise Unity's bundle identifier.
            string deviceID = SystemInfo.deviceUniqueIdentifier;
            string appID = GamingCloud.ApplicationController.Application != null ? GamingCloud.ApplicationController.Application.Slug : UnityEngine.Application.identifier;

            // A new GUID is generated for remote_click_id on every call, so two calls give
            // different URLs for the same link.
            JSONObject json = new JSONObject()
            .Add("advertising_id", deviceID)
            .Add("site_id", appID)
            .Add("remote_click_id", System.Guid.NewGuid().ToString());

            return WebRequest.BuildQueryString(url, json);
        }
    }
}
