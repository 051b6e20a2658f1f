/*
 * Describes one downloadable asset of a product: its size and optional URLs for a JSON file, an
 * image and an AssetBundle. Each Has flag is true exactly when its URL is non-null. GetAssetBundle
 * and GetSprite reject at once when their URL is missing and otherwise leave loading to Media.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using RSG;
using System;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Shop
{
    public class ShopProductAsset : JSONBasedClass
    {
        public string AssetId { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public string URLJson { get; private set; }

        public string URLImage { get; private set; }

        public string URLAssetBundle { get; private set; }

        public bool HasJSON => this.URLJson != null;

        public bool HasImage => this.URLImage != null;

        public bool HasAssetBundle => this.URLAssetBundle != null;

        public override void Init(JSONObject json)
        {
            this.Width = (int)json["width"];
            this.Height = (int)json["height"];
            this.URLJson = (string)json["json"];
            this.URLImage = (string)json["image"];
            this.URLAssetBundle = (string)json["assetbundle"];
        }

        /// <summary>
        /// AssetId is set only by this overload, after the base fields are read, and ToJSON does
        /// not write it.
        /// </summary>
        public override void Init(JSONObject json, string id)
        {
            this.Init(json);
            this.AssetId = id;
        }

        public override JSONObject ToJSON()
        {
            JSONObject jsonObject = new JSONObject();
            // A width or height of 0 is left out of the JSON.
            if (this.Width != 0)
                jsonObject.Add("width", this.Width);
            if (this.Height != 0)
                jsonObject.Add("height", this.Height);
            jsonObject.SafeAccumulate("json", this.URLJson).SafeAccumulate("image", this.URLImage).SafeAccumulate("assetbundle", this.URLAssetBundle);
            return jsonObject;
        }

        public IPromise<AssetBundle> GetAssetBundle()
        {
            // Rejects without a request when there is no AssetBundle URL.
            if (!this.HasAssetBundle)
                return Promise<AssetBundle>.Rejected(new Exception("This asset is not an AssetBundle."));
            return Media.GetAssetBundle(this.URLAssetBundle);
        }

        public IPromise<JSONObject> GetJSON()
        {
            return !this.HasJSON ? Promise<JSONObject>.Rejected(new Exception("This asset has not a json.")) : Promise<JSONObject>.Resolved(new JSONObject());
        }

        public IPromise<Sprite> GetSprite()
        {
            // Rejects without a request when there is no image URL; otherwise the sprite comes
            // from Media with both flags false.
            return !this.HasImage ? Promise<Sprite>.Rejected(new Exception("This asset has not a image.")) : Media.GetSprite(this.URLImage, false, false);
        }
    }
}
