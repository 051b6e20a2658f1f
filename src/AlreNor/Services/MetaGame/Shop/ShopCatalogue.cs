/*
 * Shop catalogue held as a dictionary of categories keyed by category id, built from JSON in which
 * each key is a category id. Each value is either an array of products or a category object. Init
 * and Update merge into existing categories rather than replacing them. Mutations either add
 * categories or products, or change product quantities through ShopProduct's promise-based
 * methods. Each mutation ends with Save, which caches the catalogue and also writes it to a JSON
 * file in streaming assets.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using UltimateConsole = AlreNor.Services.UI.UltimateConsole;
using RSG;
using System.Collections.Generic;

namespace AlreNor.Services.MetaGame.Shop
{
    public class ShopCatalogue : JSONBasedClass
    {
        public const string ADMIN_CACHE_KEY = "SHOP_ADMIN_CATALOGUE";
        public const string CACHE_KEY = "SHOP_CATALOGUE";
        public const string FILE_PATH = "shop_catalogue.json";


        public Dictionary<string, ShopCategory> Catalogue
        {
            get;
            private set;
        }

        /// <summary>
        /// True only when every category reports complete; adding an unseen category through
        /// AddCategory resets it to false.
        /// </summary>
        public bool IsComplete
        {
            get;
            private set;
        }

        /// <summary>
        /// Set when Init met a category given as an empty array and skipped it.
        /// </summary>
        public bool SkippedEmptyCategories
        {
            get;
            private set;
        }

        public ShopCatalogue() : base()
        {
            Catalogue = new Dictionary<string, ShopCategory>();
            IsComplete = false;
        }

        public ShopCatalogue(JSONObject json)
            : this()
        {
            Init(json);
        }

        /// <summary>
        /// A null json returns early and keeps the current state, including the flags.
        /// </summary>
        public override void Init(JSONObject json)
        {
            if (json == null)
            {
                // This is possible if we fallback the catalogue
                return;
            }
            SkippedEmptyCategories = false;
            foreach (string categoryIdKey in json.Keys)
            {
                // Empty product arrays are skipped, so no category entry is created for them.
                if (json[categoryIdKey].IsArray &&
                    json[categoryIdKey].AsArray.Count == 0)
                {
                    SkippedEmptyCategories = true;
                    continue;
                }
                // An existing ShopCategory is reused and re-initialized, so repeated Init calls
                // merge into categories already held. A key with a malformed value still gets an
                // empty category, and that category is logged.
                if (!Catalogue.ContainsKey(categoryIdKey))
                {
                    Catalogue[categoryIdKey] = new ShopCategory();
                }
                if (json[categoryIdKey].IsArray)
                {
                    Catalogue[categoryIdKey].InitWithProducts(json[categoryIdKey].AsArray);

                }
                else if (json[categoryIdKey].IsObject)
                {
                    Catalogue[categoryIdKey].Init(json[categoryIdKey].AsObject);
                }
                else
                {
                    UltimateConsole.ShellLog.Log(
                        UltimateConsole.ShellLog.LogSource.Shop,
                        "Catalogue data is misformatted");
                }
            }

            // Completeness covers every held category, including ones from earlier calls; with no
            // categories it ends up true.
            IsComplete = true;
            foreach (var category in Catalogue.Values)
            {
                IsComplete = IsComplete && category.IsComplete;
            }
        }

        public override bool IsSame(JSONBasedClass other)
        {
            // For every kind of data in this class, this method is called 
            // in the Update method. We want the Update method to call the
            // subclasses to be updated even if the data are the same.
            // Thus we're returning true all the time
            return true;
        }

        public override bool Update(JSONBasedClass other)
        {
            return this.Update(other, false);
        }

        /// <summary>
        /// Categories missing here are added by reference from the other catalogue, and existing
        /// ones are updated with keepUserData forwarded. Categories are never removed. The result
        /// is false only when other is not a ShopCatalogue.
        /// </summary>
        public bool Update(JSONBasedClass other, bool keepUserData)
        {
            ShopCatalogue otherCatalogue = other as ShopCatalogue;
            if (otherCatalogue == null)
            {
                return false;
            }
            foreach (string categoryId in otherCatalogue.Catalogue.Keys)
            {
                if (!Catalogue.ContainsKey(categoryId))
                {
                    Catalogue.Add(categoryId, otherCatalogue.Catalogue[categoryId]);
                }
                else
                {
                    Catalogue[categoryId].Update(
                        otherCatalogue.Catalogue[categoryId],
                        keepUserData);
                }
            }
            return true;
        }

        public void SetToComplete(bool isComplete = true, bool skippedEmptyCategories = false)
        {
            IsComplete = isComplete;
            SkippedEmptyCategories = skippedEmptyCategories;
        }

        public void Save(bool isAdmin = false)
        {
            // The cache key depends on isAdmin, but both variants write to the same FILE_PATH in
            // streaming assets.
            DataCache.CacheOne(isAdmin ? ADMIN_CACHE_KEY : CACHE_KEY, this, -1, TIME_UNIT.Milliseconds, false);
            AlreNor.Tools.Unity.StreamingAssets.SaveObject(FILE_PATH, ToJSON());
        }

        /// <summary>
        /// A new category id marks the catalogue incomplete. An existing one is merged through
        /// ShopCategory.Update, and the catalogue is saved only when that reports a change.
        /// </summary>
        public void AddCategory(ShopCategory shopCategory, bool isAdmin = false)
        {
            bool hasUpdated;
            if (!Catalogue.ContainsKey(shopCategory.CategoryId))
            {
                IsComplete = false;
                hasUpdated = true;
                Catalogue[shopCategory.CategoryId] = shopCategory;
            }
            else
            {
                hasUpdated = Catalogue[shopCategory.CategoryId].Update(shopCategory);
            }

            if (hasUpdated)
            {
                Save(isAdmin);
            }
        }

        public IPromise<ShopProduct> AddProduct(ShopProduct shopProduct, bool isAdmin = false)
        {
            // The category is fetched through ShopSDK with the same admin flag, not read from this
            // dictionary. The result is the category's stored product for that id, which may be an
            // already existing instance that AddProduct merged into.
            return ShopSDK.GetCategory(shopProduct.CategoryId, isAdmin).Then(category =>
            {
                if (category.AddProduct(shopProduct)) Save(isAdmin);

                return Promise<ShopProduct>.Resolved(category.Products[shopProduct.ProductId]);
            });
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();
            // Categories whose CategoryId is null cannot be keyed, so they are logged and left out
            // of the JSON.
            foreach (ShopCategory category in Catalogue.Values)
            {
                if (category.CategoryId == null)
                {
                    UltimateConsole.ShellLog.Log(UltimateConsole.ShellLog.LogSource.Shop, category.ToJSON());
                    continue;
                }
                json[category.CategoryId] = category.ToJSON();
            }
            return json;
        }

        public IPromise<ShopProduct> SetProductQuantity(
            ShopProductRef productRef,
            CURRENCY compensationCurrency = CURRENCY.NONE)
        {
            return productRef.GetShopProduct().Then((shopProduct) =>
            {
                // The ref's Quantity is applied through SetQuantity, then the catalogue is saved
                // with the default, non-admin key.
                return shopProduct.SetQuantity(productRef.Quantity, compensationCurrency).Then((a) =>
                {
                    Save();

                    return Promise<ShopProduct>.Resolved(shopProduct);
                });
            });
        }

        public IPromise<OfferedProduct> TrySetProductQuantity(
            ShopProductRef productRef,
            CURRENCY compensationCurrency = CURRENCY.NONE)
        {
            // Resolves the reference to its ShopProduct and delegates to the overload below with
            // the ref's Quantity.
            return productRef.GetShopProduct().Then((shopProduct) =>
            {
                return TrySetProductQuantity(shopProduct, productRef.Quantity, compensationCurrency);
            });
        }

        public IPromise<OfferedProduct> TrySetProductQuantity(
            ShopProduct product,
            int quantity,
            CURRENCY compensationCurrency = CURRENCY.NONE)
        {
            // Saves after TrySetQuantity resolves and passes the OfferedProduct through, so the
            // caller can check HasMoneyCompensation.
            return product.TrySetQuantity(quantity, compensationCurrency).Then((offeredProduct) =>
            {
                Save();

                return Promise<OfferedProduct>.Resolved(offeredProduct);
            });
        }

        public IPromise<ShopProduct> AddProductQuantity(
            ShopProductRef productRef,
            bool doSave = true,
            CURRENCY compensationCurrency = CURRENCY.NONE,
            bool returnNullForNoUpdate = false)
        {
            return productRef.GetShopProduct().Then((shopProduct) =>
            {
                return shopProduct.TryAddQuantity(productRef.Quantity, compensationCurrency).Then((offeredProduct) =>
                {
                    // The save happens before the compensation check, whichever value is returned.
                    if (doSave) Save();

                    // With returnNullForNoUpdate set, an offer carrying a money Transaction
                    // resolves to null instead of the product. Without the flag, the product is
                    // returned either way.
                    if(offeredProduct.HasMoneyCompensation && returnNullForNoUpdate)
                        return Promise<ShopProduct>.Resolved(null);

                    return Promise<ShopProduct>.Resolved(shopProduct);
                });
            });
        }

        public IPromise<OfferedProduct> TryAddProductQuantity(
            ShopProductRef productRef,
            CURRENCY compensationCurrency = CURRENCY.NONE)
        {
            // Resolves the reference to its ShopProduct and delegates to the overload below with
            // the ref's Quantity.
            return productRef.GetShopProduct().Then((shopProduct) =>
            {
                return TryAddProductQuantity(shopProduct, productRef.Quantity, compensationCurrency);
            });
        }

        public IPromise<OfferedProduct> TryAddProductQuantity(
            ShopProduct product,
            int quantity,
            CURRENCY compensationCurrency = CURRENCY.NONE)
        {
            return product.TryAddQuantity(quantity, compensationCurrency).Then((offeredProduct) =>
            {
                Save();

                return Promise<OfferedProduct>.Resolved(offeredProduct);
            });
        }
    }
}
