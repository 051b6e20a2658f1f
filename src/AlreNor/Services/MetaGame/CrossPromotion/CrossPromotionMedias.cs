/*
 * Holds the media description for one ads type: URL, size, sound and loop flags. It is read from
 * and written back to a JSON object keyed by that ads type, and the sprite loaded from the URL is
 * cached.
 */
using System;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using RSG;
using UnityEngine;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class CrossPromotionMedias : JSONBasedClass
    {
        public string URL { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public bool DisableSound { get; private set; }
        public bool DoesLoop { get; private set; }
        private Sprite sprite;

        /// <summary>
        /// Selects which entry of the medias object this instance reads and writes. The
        /// parameterless constructor leaves it unset.
        /// </summary>
        private string typeKey;
        
        public CrossPromotionMedias() { }

        public CrossPromotionMedias(JSONObject json, string adsType)
        {
            // Must be set before Init, because Init looks up json[typeKey].
            typeKey = adsType;
            Init(json);
        }

        public override void Init(JSONObject json)
        {
            var mediaJson = json[typeKey].AsObject;
            URL = mediaJson["url"].AsString;
				
            // Rewrites two fixed host-and-path prefixes in the URL into another host form. URLs
            // without those prefixes pass through unchanged.
            URL = URL.Replace (
                "s3-eu-west-1.amazonaws.com/api.studio.example",
                "s3.api.studio.example");

            URL = URL.Replace (
                "s3-eu-west-1.amazonaws.com/stage.api.studio.example",
                "s3.stage.api.studio.example");
            
            Width = mediaJson["width"].AsInt;
            Height = mediaJson["height"].AsInt;
            DisableSound = mediaJson["disableSound"].AsBool;
            DoesLoop = mediaJson["doesLoop"].AsBool;
        }

        public override JSONObject ToJSON()
        {
            var jsonAdsType = new JSONObject();
            var json = new JSONObject();
            
            json.Add("url", URL);
            json.Add("width", Width);
            json.Add("height", Height);
            json.Add("disableSound", DisableSound);
            json.Add("doesLoop", DoesLoop);
            
            // Wraps the fields back under the ads-type key, so the output has the same shape Init
            // reads.
            jsonAdsType.Add(typeKey, json);

            return jsonAdsType;
        }

        public IPromise<Sprite> GetSprite()
        {
            // Once a sprite has loaded, later calls reuse it instead of downloading again.
            if (sprite != null)
            {
                return Promise<Sprite>.Resolved(sprite);
            }
            
            return Media.GetSprite(URL).Then(
                sprite =>
                {
                    this.sprite = sprite;
                    return sprite;
                });
        }
    }
}
