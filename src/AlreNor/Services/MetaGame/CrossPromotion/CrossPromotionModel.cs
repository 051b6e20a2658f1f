/*
 * Parses one promoted application from JSON into names, store ids, weight, organization, links,
 * tracking links and media, and can write it back in the same layout. The video flag and ads type
 * come from the caller, not the JSON, and the ads type selects which media entry is read.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using RSG;
using UnityEngine;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class CrossPromotionModel : JSONBasedClass
    {
        public string Name { get; private set; }
        public string Slug { get; private set; }
        public string iOSAppId { get; private set; }
        public string AndroidAppId { get; private set; }
        public int Weight { get; private set; }
        public CrossPromotionOrganization Organization { get; private set; }
        public CrossPlaterformLinks Links { get; private set; }
        public CrossPlaterformLinks ImpressionTrackingLinks { get; private set; }
        public CrossPromotionMedias PromotionMedia { get; private set; }
        public bool IsVideo { get; private set; }

        public string AdsType { get; private set; }
        public string IconURL { get; private set; }

        public Sprite Sprite { get; private set; }

        public CrossPromotionModel()
        {
        }

        /// <summary>
        /// Passes null JSON, so Init stops at the null check and only IsVideo and AdsType are set.
        /// </summary>
        public CrossPromotionModel(bool isVideo, string adsType) : this(null, isVideo, adsType)
        {
        }

        public CrossPromotionModel(JSONObject json, bool isVideo, string adsType)
        {
            IsVideo = isVideo;
            // Set before Init, because InitWithCheck needs AdsType to build PromotionMedia.
            AdsType = adsType;

            Init(json);
        }

        /// <summary>
        /// Returns false when JSON is null or icon_url, cross_promotion, cross_promotion.links or a
        /// link URL is missing. Fields already read stay set.
        /// </summary>
        public bool InitWithCheck(JSONObject json)
        {
            if (json == null)
			{
				return false;
			}

            Name = json["name"].AsString;
            Slug = json["slug"].AsString;
            AndroidAppId = json["androidAppId"].AsString;
            iOSAppId = json["iosAppId"].AsString;
            
            // Weight is optional and stays 0 when absent.
            if (json.Has("weight"))
            {
                Weight = json["weight"].AsInt;
            }

            if (!json.Has("icon_url"))
            {
                return false;
            }
            
            IconURL = json["icon_url"].AsString;

            var orgaJson = json["organization"].AsObject;

            if (!json.Has("cross_promotion"))
            {
                return false;
            }

            var crossPromotionJson = json["cross_promotion"].AsObject;

            if (!crossPromotionJson.Has("links"))
            {
                return false;
            }
            
            var medias = crossPromotionJson["medias"].AsObject;
            
            var links = crossPromotionJson["links"].AsObject;
            
            var trackingLinks = crossPromotionJson["impression_tracking_links"].AsObject;
            
            Organization = new CrossPromotionOrganization(orgaJson);
            
            Links = new CrossPlaterformLinks(links);
            
            ImpressionTrackingLinks = new CrossPlaterformLinks(trackingLinks);
            
            // Without an ads type no media is parsed, so PromotionMedia stays null after the
            // parameterless constructor.
            if (AdsType != null)
            {
                PromotionMedia = new CrossPromotionMedias(medias, AdsType);
            }

            if (Links.GetURL() == null)
            {
                return false;
            }
            
            return true;
        }

        public override void Init(JSONObject json)
        {
            // Drops the success flag; callers that need it must call InitWithCheck directly.
            InitWithCheck(json);
        }

        public override JSONObject ToJSON()
        {
            var jsonData = new JSONObject();
            
            var jsonOrganization = Organization.ToJSON();
            
            var cp = new JSONObject();
            
            // PromotionMedia.ToJSON already wraps its fields under the ads-type key, matching the
            // medias object InitWithCheck reads.
            var jsonMedias = PromotionMedia.ToJSON();
            
            var jsonLinks = Links.ToJSON();
            
            var jsonTrackingLinks = ImpressionTrackingLinks.ToJSON();

            cp.Add("medias", jsonMedias);
            cp.Add("links", jsonLinks);
            cp.Add("impression_tracking_links", jsonTrackingLinks);
            
            // Weight is always written, so a model parsed without weight is written back with 0.
            jsonData.Add("name", Name).Add("slug", Slug).Add("androidAppId", AndroidAppId).Add("iosAppId", iOSAppId).Add("weight", Weight).Add("icon_url", IconURL);
            jsonData.Add("organization", jsonOrganization);
            jsonData.Add("cross_promotion", cp);

            return jsonData;
        }

        public IPromise<Sprite> GetIcon()
        {
            // Caches the icon after its first load, so later calls skip the download.
            if (Sprite != null)
            {
                return Promise<Sprite>.Resolved(Sprite);
            }
            
            return Media.GetSprite(IconURL).Then(
                sprite =>
                {
                    this.Sprite = sprite;
                    return sprite;
                });
        }
    }
}
