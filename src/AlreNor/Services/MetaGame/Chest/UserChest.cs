using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.MetaGame.Chest
{
    public class UserChest : ChestProduct
    {
        /// <summary>
        /// Unique identifier for the user chest
        /// </summary>
        public string UserCategoryProductOwnerShipId { get; private set; }

        /// <summary>
        /// Unique category ID
        /// </summary>
        public string UserCategoryActivatedId { get; private set; }

        /// <summary>
        /// Whether the chest has been activated
        /// </summary>
        public bool IsActivated
        {
            get
            {
                return ActivatedAt > 0;
            }
        }

        /// <summary>
        /// Timestamp for when the chest got activated in seconds
        /// </summary>
        public double ActivatedAt { get; private set; }

        public List<ShopProductRef> Products { get; private set; }

        public UserChest() :base()
        {

        }

        public UserChest(JSONObject json, ShopCategory category) : base()
        {
            Init(json, category);
        }

        public override void Init(JSONObject json, ShopCategory category)
        {
            base.Init(json, category);

            UserCategoryProductOwnerShipId = !json.Has("user_category_product_ownership_id") ? Guid.NewGuid().ToString() : json["user_category_product_ownership_id"].AsString;
            UserCategoryActivatedId = json["user_category_activated_id"];
            ActivatedAt = json["activatedAt"];

            if (json.Has("products"))
            {
                Products = json["products"].AsArray.ConvertIntoList<ShopProductRef>();
            }
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = base.ToJSON();
            json.Add("user_category_product_ownership_id", UserCategoryProductOwnerShipId);
            json.Add("user_category_activated_id", UserCategoryActivatedId);
            json.Add("activatedAt", ActivatedAt);
            if (Products != null)
                json.Add("products", Products.ConvertIntoJSONArray());

            return json;
        }
        
        public void SetActivatedAt(double time = -1)
        {
            time = time != -1 ? time : DataCache.GetTimeStamp();
            ActivatedAt = time;
        }

        /// <summary>
        /// Get the number of currency needed to open the chest
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        public double GetNbCurrencyToOpen(Application app)
        {
            return Math.Ceiling(ActivationTime / (double)app.ModulesConfig["chests"]["timePerCurrency"]);
        }

        /// <summary>
        /// Get the number of currency needed to accelerate the chest
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        public double GetNbCurrencyToAccelerate(Application app)
        {
            return Math.Ceiling(GetTimeRemaining() / (double)app.ModulesConfig["chests"]["timePerCurrency"]);
        }

        /// <summary>
        /// Returns the time remaining before the free opening of the chest is available in seconds
        /// </summary>
        /// <returns></returns>
        public TimeSpan GetTimeBeforeUnlockFree()
        {
            return TimeSpan.FromMilliseconds(GetTimeRemaining());
        }
        
        /// <summary>
        /// Returns the time remaining before you can open the chest in seconds
        /// </summary>
        /// <returns></returns>
        public double GetTimeRemaining()
        {
            double secondsElapsed = DataCache.GetTimeStamp() - ActivatedAt; 
    
            return Math.Max(ActivationTime - secondsElapsed, 0);
        }

        public bool IsActivationTimeOver()
        {
            return GetTimeRemaining() <= 0;
        }
    }
}
