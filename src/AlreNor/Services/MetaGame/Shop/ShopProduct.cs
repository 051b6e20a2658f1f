/*
 * Models one shop catalogue product and keeps it in step with its JSON form. Init and ToJSON
 * mirror each other key by key, and Clone round-trips through them. Category-specific fields are
 * copied at the top level of the JSON once the owning category is resolved through GetCategory.
 * Ownership changes go through TryAddQuantity or TrySetQuantity, which ask
 * CheckAuthorizedToAddQuantity whether the new total is allowed; when it is not and a currency is
 * given, OfferCompensation pays a level-based amount instead. Update merges another product's
 * properties by reflection.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.MetaGame.Money;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Extensions;
using Newtonsoft.Json.Linq;
using RSG;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Shop
{
    [Serializable]
    public class ShopProduct : JSONBasedClass, ICloneable, IComparable<ShopProduct>
    {
        public string CategoryId { get; private set; }

        public ShopCategory Category { get; private set; }

        public string ProductId { get; private set; }

        public ShopProduct.LEVELS Level { get; private set; }

        public string IconURL { get; private set; }

        public string NameLocale { get; private set; }

        public string Name { get; private set; }

        public ShopProductPrices Prices { get; private set; }

        public int Promotion { get; private set; }

        public Dictionary<string, ShopProductAsset> Assets { get; private set; }

        /// <summary>
        /// Ids of achievements that may award this product; GetAchievementThresholds keeps only the
        /// thresholds whose prize points back at this product.
        /// </summary>
        public List<string> AchievementIds { get; private set; }

        /// <summary>
        /// Values of the category's declared fields taken from the product JSON; they are filled
        /// only once GetCategory resolves inside Init.
        /// </summary>
        public JSONObject CategoryFields { get; private set; }

        public JSONObject CustomData { get; private set; }

        public bool NotBuyable { get; private set; }

        public bool NotInChest { get; private set; }

        public bool Released { get; private set; }

        public int Order { get; private set; }

        public List<string> Tags { get; private set; }

        /// <summary>
        /// Owned count; IsOwned is true once it is above 0, and the quantity methods reject any
        /// result below 0.
        /// </summary>
        public int Quantity { get; private set; }

        public bool Activated { get; set; }

        public bool IsOwned => this.Quantity > 0;

        /// <summary>
        /// Example: category id "c" and product id "p" give "c_p".
        /// </summary>
        public string CategoryProductId => this.CategoryId + "_" + this.ProductId;

        public string CategoryLevelProductId
        {
            get
            {
                // The level is written by its enum name, e.g. "c_GOLD_p"; GetPageIndex returns
                // this key whatever index key it is given.
                return this.CategoryId + "_" + this.Level.ToString() + "_" + this.ProductId;
            }
        }

        public string CategoryLevelOrderProductId
        {
            get
            {
                // Order is scaled by 0.0001 and turned into text with float formatting and the
                // current culture. CompareTo sorts these strings ordinally, so levels sort by name
                // (EPIC before GOLD) rather than by enum value.
                return this.CategoryId + "_" + this.Level.ToString() + "_" + (this.Order * 0.0001f).ToString() + "_" + this.ProductId;
            }
        }

        public ShopProduct()
        {
            // Collections and Prices start empty so the accessors and ToJSON work before any Init;
            // Released is true until Init reads it.
            this.Prices = new ShopProductPrices();
            this.Assets = new Dictionary<string, ShopProductAsset>();
            this.AchievementIds = new List<string>();
            this.Released = true;
            this.Tags = new List<string>();
            this.CategoryFields = new JSONObject();
            this.CustomData = new JSONObject();
        }

        public ShopProduct(JSONObject json, ShopCategory category = null)
          : this()
        {
            // Init is virtual, so when a subclass constructor chains here, the subclass Init runs.
            this.Init(json, category);
        }

        /// <summary>
        /// Reads the Newtonsoft form of a product, with each key expected to be present. Prices,
        /// assets, tags, custom data and category fields are not read here and keep their defaults.
        /// </summary>
        public ShopProduct(JObject job, ShopCategory category = null)
              : this()
        {
            if (job == null)
                return;
            this.CategoryId = job["category_id"].ToString();
            this.ProductId = job["product_id"].ToString();
            this.Level = (ShopProduct.LEVELS)(int)job["level"];
            this.Promotion = (int)job["promotion"];
            this.IconURL = job["icon_url"].ToString();
            this.NameLocale = job["name_locale"].ToString();
            this.Name = job["name"].ToString();
            // Quantity comes from ShopController.GetSkinExists for the product id, not from the
            // JSON.
            this.Quantity = ShopController.GetSkinExists(this.ProductId);
            this.Activated = (bool)job["activated"];
            this.NotBuyable = (bool)job["notBuyable"];
            this.NotInChest = (bool)job["notInChest"];
            this.Released = (bool)job["released"];
            this.Order = (int)job["order"];
        }

        public override void Init(JSONObject json)
        {
            this.Init(json, (ShopCategory)null);
        }

        /// <summary>
        /// A non-null category replaces Category even when the JSON is null, and a null JSON then
        /// leaves every other field untouched.
        /// </summary>
        public virtual void Init(JSONObject json, ShopCategory category)
        {
            if (!object.ReferenceEquals(category, null))
                this.Category = category;
            if (json == null)
                return;
            this.CategoryId = json["category_id"].AsString;
            this.ProductId = json["product_id"].AsString;
            this.Level = (ShopProduct.LEVELS)json["level"].AsInt;
            this.Promotion = json["promotion"].AsInt;
            this.IconURL = json["icon_url"].AsString;
            this.NameLocale = json["name_locale"].AsString;
            this.Name = json["name"].AsString;
            // Assets are replaced only when "assets" holds an object; otherwise the earlier assets
            // remain.
            if (json["assets"].AsObject != null)
                this.Assets = json["assets"].AsObject.ConvertIntoDictionary<ShopProductAsset>();
            this.Prices = new ShopProductPrices(json["prices"].AsObject);
            this.Quantity = json["quantity"].AsInt;
            this.Activated = json["activated"].AsBool;
            this.NotBuyable = json["notBuyable"].AsBool;
            this.NotInChest = json["notInChest"].AsBool;
            this.Released = json["released"].AsBool;
            this.Order = json["order"].AsInt;
            this.CustomData = json["custom"].AsObject;
            // Tags and achievement ids are cleared and refilled only when their arrays are
            // present, so a JSON without them keeps the previous lists.
            if (json["tags"] != null && json["tags"].AsArray != null)
            {
                JSONArray tags = json["tags"].AsArray;
                this.Tags.Clear();
                for (int index = 0; index < tags.Count; ++index)
                    this.Tags.Add(tags[index].AsString);
            }
            if (json["achievement_ids"] != null && json["achievement_ids"].AsArray != null)
            {
                JSONArray achievementIds = json["achievement_ids"].AsArray;
                this.AchievementIds.Clear();
                for (int index = 0; index < achievementIds.Count; ++index)
                    this.AchievementIds.Add(achievementIds[index].AsString);
            }
            // The category is resolved first, either from Category or fetched with the "category"
            // object as fallback. Only then is CategoryFields rebuilt, copying the product JSON
            // value stored under each declared field name.
            this.GetCategory(json["category"].AsObject).Then(a =>
            {
                this.CategoryFields = new JSONObject();
                foreach (ShopCategory.Field field in this.Category.Fields)
                    this.CategoryFields[field.Name] = json[field.Name];
            });
        }

        public override JSONObject ToJSON()
        {
            JSONArray tagsArray = new JSONArray();
            foreach (string tag in this.Tags)
                tagsArray.Add(tag);
            JSONArray achievementIdsArray = new JSONArray();
            foreach (string achievementId in this.AchievementIds)
                achievementIdsArray.Add(achievementId);
            JSONObject jsonObject = new JSONObject()
            {
                {
                    "category_id",
                    this.CategoryId
                },
                {
                    "product_id",
                    this.ProductId
                },
                {
                    "level",
                    (int)this.Level
                },
                {
                    "promotion",
                    this.Promotion
                },
                {
                    "icon_url",
                    this.IconURL
                },
                {
                    "name_locale",
                    this.NameLocale
                },
                {
                    "name",
                    this.Name
                },
                {
                    "assets",
                    this.Assets.ConvertToJSON<ShopProductAsset>()
                },
                {
                    "prices",
                    this.Prices.ToJSON()
                },
                {
                    "quantity",
                    this.Quantity
                },
                {
                    "activated",
                    this.Activated
                },
                {
                    "notBuyable",
                    this.NotBuyable
                },
                {
                    "notInChest",
                    this.NotInChest
                },
                {
                    "released",
                    this.Released
                },
                {
                    "order",
                    this.Order
                },
                {
                    "tags",
                    tagsArray
                },
                {
                    "custom",
                    this.CustomData
                },
                {
                    "sku",
                    this.ProductId
                },
                {
                    "achievement_ids",
                    achievementIdsArray
                }
            };
            // Category fields are merged last at the top level, so one sharing a name with a
            // standard key such as "name" replaces it. Null values are skipped, and Init reads the
            // rest back by the same names.
            foreach (string key in this.CategoryFields.Keys)
            {
                if (this.CategoryFields[key] != null)
                    jsonObject[key] = this.CategoryFields[key];
            }
            return jsonObject;
        }

        public override string GetPageIndex(string pageIndexKey = "")
        {
            return this.CategoryLevelProductId;
        }

        /// <summary>
        /// Returns the stored Category when it is set; otherwise it asks ShopSDK without its cache,
        /// passing the fallback JSON and this product. Either way the resolved category is stored
        /// in Category before it is returned.
        /// </summary>
        public IPromise<ShopCategory> GetCategory(JSONObject fallbackJSON = null)
        {
            bool allowCache = false;
            return ((object)this.Category == null ? ShopSDK.GetCategory(this.CategoryId, allowCache, fallbackJSON, this) : Promise<ShopCategory>.Resolved(this.Category)).Then<ShopCategory>(newCategory =>
            {
                this.Category = newCategory;
                return this.Category;
            });
        }

        public IPromise<Sprite> GetIcon()
        {
            // A null IconURL rejects at once, without a request.
            return this.IconURL == null ? Promise<Sprite>.Rejected(new AlreNorError(ERROR_STATUS.NETWORK_ERROR, "No icon url was found.")) : Media.GetSprite(this.IconURL, false, false);
        }

        public bool AddAsset(string key, ShopProductAsset shopProductAsset)
        {
            // Adding never overwrites: an existing key returns false and keeps the stored asset.
            if (this.Assets.ContainsKey(key))
                return false;
            this.Assets.Add(key, shopProductAsset);
            return true;
        }

        public bool RemoveAsset(string key)
        {
            if (!this.Assets.ContainsKey(key))
                return false;
            this.Assets.Remove(key);
            return true;
        }

        public ShopProductAsset GetAsset(string key)
        {
            // An unknown key gives null instead of throwing.
            return this.Assets.ContainsKey(key) ? this.Assets[key] : null;
        }

        public Dictionary<CURRENCY, ShopProductPrice> GetPrices()
        {
            return this.Prices.Prices;
        }

        public int GetPrice(CURRENCY currency)
        {
            // A currency without a price gives 0.
            return this.Prices.GetPrice(currency);
        }

        public IPromise<AchievementThreshold> GetAchievementThreshold(bool isAdmin = false)
        {
            // Resolves with the first matching threshold in achievement-id order, or rejects when
            // none is linked to this product.
            return this.GetAchievementThresholds(isAdmin).Then<AchievementThreshold>(thresholds => thresholds.Count > 0 ? Promise<AchievementThreshold>.Resolved(thresholds[0]) : Promise<AchievementThreshold>.Rejected(new Exception("This shop product is not linked to any achievement")));
        }

        public IPromise<List<AchievementThreshold>> GetAchievementThresholds(bool isAdmin = false)
        {
            return AchievementsSDK.GetAll(isAdmin, false).Then<List<AchievementThreshold>>(achievementsCatalogue =>
            {
                List<AchievementThreshold> thresholds = new List<AchievementThreshold>();
                foreach (string achievementId in this.AchievementIds)
                {
                    if (achievementsCatalogue.Achievements.ContainsKey(achievementId))
                    {
                        foreach (AchievementThreshold threshold in achievementsCatalogue.Achievements[achievementId].Thresholds)
                        {
                            // A threshold counts only when its prize names both this category id
                            // and this product id; ids missing from the catalogue are skipped.
                            if (threshold.Prize != null && threshold.Prize.CategoryId == this.CategoryId && threshold.Prize.ProductId == this.ProductId)
                                thresholds.Add(threshold);
                        }
                    }
                }
                return thresholds;
            });
        }

        public ShopProductRef GetProductRef()
        {
            // The reference is built from a full ToJSON snapshot, so it carries the current field
            // values.
            return new ShopProductRef(this.ToJSON());
        }

        public IPromise<int> AddQuantity(int quantity, CURRENCY compensationCurrency = CURRENCY.NONE)
        {
            // Resolves with the quantity after the attempt, which is unchanged when the addition
            // was refused.
            return this.TryAddQuantity(quantity, compensationCurrency).Then<int>(addQuantity => Promise<int>.Resolved(this.Quantity));
        }

        public IPromise<OfferedProduct> TryAddQuantity(
          int quantity,
          CURRENCY compensationCurrency = CURRENCY.NONE)
        {
            // Rejects a total below 0 before any async work, e.g. Quantity 1 plus quantity -2.
            if (Quantity + quantity < 0)
            {
                return Promise<OfferedProduct>.Rejected(
                    new Exception("Quantity value can not be less than 0"));
            }

            return this.CheckAuthorizedToAddQuantity(quantity).Then<OfferedProduct>(canAddQuantity =>
            {
                // The reference is taken before Quantity changes and then carries the delta, not
                // the new total.
                ShopProductRef productRef = this.GetProductRef();
                productRef.Quantity = quantity;
                if (canAddQuantity)
                    this.Quantity += quantity;
                // When refused and a currency is given, compensation is earned and attached;
                // otherwise the compensation slot is null.
                return !canAddQuantity && compensationCurrency != CURRENCY.NONE ? this.OfferCompensation(quantity, compensationCurrency).Then<OfferedProduct>(compensation => Promise<OfferedProduct>.Resolved(new OfferedProduct(productRef, compensation))) : Promise<OfferedProduct>.Resolved(new OfferedProduct(productRef, null));
            });
        }

        /// <summary>
        /// Totals of 0 or 1 are always allowed; above 1 the category's MultiOwnership flag decides.
        /// Example: Quantity 1 plus quantity 1 gives 2, so a single-ownership category resolves
        /// false.
        /// </summary>
        public virtual IPromise<bool> CheckAuthorizedToAddQuantity(int quantity)
        {
            if (this.Quantity + quantity < 0)
                return Promise<bool>.Rejected(new Exception("Quantity value can not be less than 0"));
            if (this.Quantity + quantity <= 1)
                return Promise<bool>.Resolved(true);
            return this.GetCategory().Then<bool>(category => category.MultiOwnership);
        }

        public IPromise<int> SetQuantity(int quantity, CURRENCY compensationCurrency)
        {
            // Resolves with Quantity after the attempt.
            return this.TrySetQuantity(quantity, compensationCurrency).Then<int>(addQuantity => this.Quantity);
        }

        public IPromise<OfferedProduct> TrySetQuantity(int quantity, CURRENCY compensationCurrency)
        {
            if (quantity < 0)
                return Promise<OfferedProduct>.Rejected(new Exception("Quantity value can not be less than 0"));
            // Authorization is checked on the difference. Example: Quantity 2 set to 5 checks a
            // delta of 3, whose total of 5 needs MultiOwnership.
            return this.CheckAuthorizedToAddQuantity(quantity - this.Quantity).Then<OfferedProduct>(canSetQuantity => this.GetCategory().Then<OfferedProduct>(category =>
            {
                ShopProductRef productRef = this.GetProductRef();
                // Unlike TryAddQuantity, the reference carries the requested total rather than the
                // delta.
                productRef.Quantity = quantity;
                if (!canSetQuantity && compensationCurrency != CURRENCY.NONE)
                    return this.OfferCompensation(quantity - this.Quantity, compensationCurrency).Then<OfferedProduct>(compensation => Promise<OfferedProduct>.Resolved(new OfferedProduct(productRef, compensation)));
                // Also reached when the change is refused and no compensation currency is given.
                // Single-ownership categories are clamped to 1, so Quantity 0 set to 3 ends at 1.
                if (!category.MultiOwnership && quantity > 1)
                    this.Quantity = 1;
                else
                    this.Quantity = quantity;
                return Promise<OfferedProduct>.Resolved(new OfferedProduct(productRef, null));
            }));
        }

        public IPromise<Transaction> OfferCompensation(int quantity, CURRENCY currency)
        {
            JSONArray compensationTable = new JSONArray();
            compensationTable.Add(10);
            compensationTable.Add(50);
            compensationTable.Add(300);
            compensationTable.Add(1000);
            // The level's numeric value indexes the table, so SILVER pays 10, GOLD 50, EPIC 300
            // and LEGENDARY 1000 per unit. GOLD with quantity 2 earns 100.
            int compensation = (int)compensationTable[(int)this.Level] * quantity;
            // After the earn resolves, the returned Transaction is built locally from the same
            // currency and amount.
            return MoneyController.Earn(currency, compensation, TransactionSource.NONE).Then<Transaction>(a =>
            {
                ShellLog.Log(ShellLog.LogSource.Shop, "Offer financial compensation of " + compensation + " " + currency.ToString() + " for shopProduct : " + this.Name);
                return Promise<Transaction>.Resolved(new Transaction(currency, compensation, TransactionSource.NONE));
            });
        }

        public virtual object Clone()
        {
            // Copies through ToJSON and keeps the same Category instance, so GetCategory in Init
            // resolves from it instead of fetching.
            return new ShopProduct(this.ToJSON(), this.Category);
        }

        public override bool IsSame(JSONBasedClass other)
        {
            ShopProduct shopProduct = other as ShopProduct;
            // Identity is the category id plus the product id; the level and all other fields are
            // ignored.
            return shopProduct != null && shopProduct.ProductId == this.ProductId && shopProduct.CategoryId == this.CategoryId;
        }

        public override bool Update(JSONBasedClass other)
        {
            return this.Update(other, false);
        }

        /// <summary>
        /// Copies the listed public properties from another ShopProduct by reflection and reports
        /// whether any were set; keepUserData skips Quantity and Activated. A non-null value that
        /// is not the same object reference is copied, and SetValue reaches the private setters.
        /// Reference-typed values such as Assets, Tags and Prices are assigned rather than
        /// duplicated, so both products then share them.
        /// </summary>
        public bool Update(JSONBasedClass other, bool keepUserData)
        {
            ShopProduct shopProduct = other as ShopProduct;
            if (shopProduct == null)
                return false;
            bool hasBeenUpdated = false;
            List<string> localGameFields = new List<string>()
            {
                "Quantity",
                "Activated"
            };
            foreach (string propertyName in new List<string>()
            {
                "CategoryId",
                "ProductId",
                "Level",
                "Promotion",
                "IconURL",
                "NameLocale",
                "Name",
                "Assets",
                "Prices",
                "Quantity",
                "Activated",
                "NotBuyable",
                "NotInChest",
                "Released",
                "Order",
                "Tags",
                "CategoryFields",
                "CustomData"
            })
            {
                if (!localGameFields.Contains(propertyName) || !keepUserData)
                {
                    PropertyInfo property = typeof(ShopProduct).GetProperty(propertyName);
                    if (property != null)
                    {
                        object newValue = property.GetValue(shopProduct, null);
                        object currentValue = property.GetValue(this, null);
                        if (newValue != null && newValue != currentValue)
                        {
                            hasBeenUpdated = true;
                            property.SetValue(this, newValue, null);
                        }
                    }
                }
            }
            return hasBeenUpdated;
        }

        public int CompareTo(ShopProduct shopProduct)
        {
            // The argument's key is read directly, so a null argument throws.
            return string.Compare(this.CategoryLevelOrderProductId, shopProduct.CategoryLevelOrderProductId, StringComparison.Ordinal);
        }

        /// <summary>
        /// The numeric values 0 to 3 index the compensation table in OfferCompensation and are what
        /// ToJSON writes as "level".
        /// </summary>
        public enum LEVELS
        {
            SILVER,
            GOLD,
            EPIC,
            LEGENDARY,
        }
    }
}
