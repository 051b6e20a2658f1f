using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Unity;
using RSG;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// Loads the shop catalogue and keeps it in memory, one for the player and one for the back-office, so
    /// every caller works on the same products. A catalogue comes from the cache (where ShopCatalogue.Save
    /// keeps it, quantities included), else from shop_catalogue.json in StreamingAssets merged into what the
    /// cache held, else from the server.
    /// </summary>
    public static class ShopSDK
    {
        private const string ROUTE = "/shop/get";
        private const string ADMIN_ROUTE = "/admin/shop/get";
        private const string DATA_KEY = "catalogue";

        private static readonly Dictionary<bool, ShopCatalogue> Catalogues = new Dictionary<bool, ShopCatalogue>();
        private static readonly Dictionary<bool, IPromise<ShopCatalogue>> Loadings = new Dictionary<bool, IPromise<ShopCatalogue>>();

        /// <summary>
        /// Loads the player's catalogue, merging shop_catalogue.json into the cached one even when that one is
        /// complete (products added by an update), the player's quantities kept.
        /// </summary>
        public static IPromise<ShopCatalogue> Init()
        {
            return Load(false, false, true);
        }

        /// <summary>
        /// Fetches the catalogue from the server and merges it into the local one.
        /// </summary>
        public static IPromise<ShopCatalogue> SyncCatalogue(bool isAdmin = false)
        {
            return GetCatalogue(isAdmin).Then(catalogue => FromServer(isAdmin, catalogue));
        }

        /// <param name="forceReset">Reload, skipping the cache (admin only, as DataLoader).</param>
        /// <param name="localOnly">Take the catalogue in memory even when it is incomplete (used right after a server write).</param>
        public static IPromise<ShopCatalogue> GetCatalogue(bool isAdmin, bool forceReset = false, bool localOnly = false)
        {
            forceReset &= isAdmin;
            ShopCatalogue current = Current(isAdmin);
            if (current != null && !forceReset && (current.IsComplete || localOnly))
                return Promise<ShopCatalogue>.Resolved(current);

            return Load(isAdmin, forceReset, false);
        }

        public static IPromise<List<ShopCategory>> GetCategories(bool isAdmin = false)
        {
            return GetCatalogue(isAdmin).Then(catalogue => catalogue.Catalogue.Values.ToList());
        }

        public static IPromise<ShopCategory> GetCategory(string categoryId, bool isAdmin = false)
        {
            return GetCatalogue(isAdmin).Then(catalogue => catalogue.Catalogue.ContainsKey(categoryId)
                ? Promise<ShopCategory>.Resolved(catalogue.Catalogue[categoryId])
                : Promise<ShopCategory>.Rejected(new Exception("Shop category not found : " + categoryId)));
        }

        /// <summary>
        /// The category of a product built without one (ShopProduct.GetCategory): the player's catalogue
        /// category when the catalogue is in memory; else, when the product carried its category's JSON and
        /// the catalogue may not be loaded for it (allowCache false), a category built from that JSON, marked
        /// incomplete, holding the requester; else the catalogue's category, loading the catalogue.
        /// </summary>
        public static IPromise<ShopCategory> GetCategory(string categoryId, bool allowCache, JSONObject fallbackJSON, ShopProduct requester)
        {
            ShopCatalogue current = Current(false);
            if (current != null && current.Catalogue.ContainsKey(categoryId))
                return Promise<ShopCategory>.Resolved(current.Catalogue[categoryId]);

            if (fallbackJSON == null || allowCache)
                return GetCategory(categoryId);

            ShopCategory category = new ShopCategory(fallbackJSON);
            category.SetToIncomplete();
            category.AddProduct(requester);
            return Promise<ShopCategory>.Resolved(category);
        }

        public static IPromise<ShopProduct> GetProduct(string categoryId, string productId, bool isAdmin = false)
        {
            return GetCategory(categoryId, isAdmin).Then(category => category.Products.ContainsKey(productId)
                ? Promise<ShopProduct>.Resolved(category.Products[productId])
                : Promise<ShopProduct>.Rejected(new Exception("Shop product not found : " + categoryId + " / " + productId)));
        }

        /// <summary>
        /// The product as a T; a product of another class is read into a new T.
        /// </summary>
        public static IPromise<T> GetProduct<T>(string categoryId, string productId, bool isAdmin = false) where T : ShopProduct, new()
        {
            return GetProduct(categoryId, productId, isAdmin).Then(product =>
            {
                T typedProduct = product as T;
                if (typedProduct == null)
                {
                    typedProduct = new T();
                    typedProduct.Init(product.ToJSON(), product.Category);
                }
                return typedProduct;
            });
        }

        /// <summary>
        /// Forgets the catalogues in memory (the application was deselected); the next call loads them again.
        /// </summary>
        public static void Reset()
        {
            Catalogues.Clear();
            Loadings.Clear();
        }

        private static ShopCatalogue Current(bool isAdmin)
        {
            ShopCatalogue catalogue;
            return Catalogues.TryGetValue(isAdmin, out catalogue) ? catalogue : null;
        }

        private static IPromise<ShopCatalogue> Load(bool isAdmin, bool forceReset, bool isInit)
        {
            IPromise<ShopCatalogue> loading;
            if (Loadings.TryGetValue(isAdmin, out loading))
                return loading;

            ShopCatalogue cached = Current(isAdmin);
            if (cached == null && !forceReset)
                cached = DataCache.GetOne<ShopCatalogue>(isAdmin ? ShopCatalogue.ADMIN_CACHE_KEY : ShopCatalogue.CACHE_KEY);

            if (cached != null && cached.IsComplete && !forceReset && !isInit)
            {
                Catalogues[isAdmin] = cached;
                return Promise<ShopCatalogue>.Resolved(cached);
            }

            Promise<ShopCatalogue> promise = new Promise<ShopCatalogue>();
            Loadings[isAdmin] = promise;

            IPromise<JSONObject> file = forceReset ? Promise<JSONObject>.Resolved(null) :
                StreamingAssets.GetObject(ShopCatalogue.FILE_PATH)
                .Catch(error =>
                {
                    ShellLog.Log(ShellLog.LogSource.Shop, error);
                    return Promise<JSONObject>.Resolved(null);
                });

            file.Then(catalogueJSON => catalogueJSON != null
                    ? Promise<ShopCatalogue>.Resolved(Merge(isAdmin, cached, new ShopCatalogue(catalogueJSON), true))
                    : FromServer(isAdmin, cached).Catch(error => cached != null
                        ? Promise<ShopCatalogue>.Resolved(Merge(isAdmin, cached, null, true))
                        : Promise<ShopCatalogue>.Rejected(error)))
                .Then(catalogue =>
                {
                    Loadings.Remove(isAdmin);
                    promise.Resolve(catalogue);
                })
                .Catch(error =>
                {
                    Loadings.Remove(isAdmin);
                    promise.Reject(error);
                });

            return promise;
        }

        private static IPromise<ShopCatalogue> FromServer(bool isAdmin, ShopCatalogue local)
        {
            return DataLoader.GetOne<ShopCatalogue>(isAdmin ? ADMIN_ROUTE : ROUTE, DATA_KEY, null, null, true, null, isAdmin)
                .Then(serverCatalogue =>
                {
                    serverCatalogue.SetToComplete(true, serverCatalogue.SkippedEmptyCategories);
                    return Merge(isAdmin, local, serverCatalogue, false);
                });
        }

        /// <summary>
        /// Puts the loaded catalogue into the local one (or takes it when there is none), saves and keeps it.
        /// </summary>
        private static ShopCatalogue Merge(bool isAdmin, ShopCatalogue local, ShopCatalogue loaded, bool keepUserData)
        {
            ShopCatalogue catalogue = local ?? loaded;
            if (local != null && loaded != null)
            {
                local.Update(loaded, keepUserData);
                local.SetToComplete(loaded.IsComplete, loaded.SkippedEmptyCategories);
            }

            catalogue.Save(isAdmin);
            Catalogues[isAdmin] = catalogue;
            return catalogue;
        }
    }
}
