/*
 * Admin-side chest management. Reads go through ChestSDK with the admin flag set to true. Writes
 * send a JSON body, plus a FormFile for create and update, to /admin/chest endpoints through
 * DataLoader. Remove and create then chain ShopSDK.SyncCatalogue(true), so their promises settle
 * only after the catalogue sync settles; update does no sync.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.MetaGame.Shop;
using RSG;

namespace AlreNor.Services.MetaGame.Chest
{
    public static class ChestAdmin
    {
        /// <summary>
        /// Get all chest
        /// </summary>
        /// <returns></returns>
        public static IPromise<List<ChestProduct>> GetChests()
        {
            // Passing true makes ChestSDK forward isAdmin to ShopSDK.GetCategory for the "chests"
            // category; the offline controller passes false for the same lookup.
            return ChestSDK.GetChests(true);
        }
		
        /// <summary>
        /// Get one chest
        /// </summary>
        /// <returns></returns>
        public static IPromise<ChestProduct> GetChest(string productId)
        {
            return ChestSDK.GetChest(productId, true);
        }
		
        /// <summary>
        /// Remove a chest
        /// </summary>
        /// <param name="chest"></param>
        public static IPromise RemoveChest(ChestProduct chest)
        {
            JSONObject body = new JSONObject
            {
                {"product_id", chest.ProductId}
            };

            // The fetched object is discarded. The returned promise resolves with no value only
            // once the catalogue sync below finishes, and it rejects if either step rejects.
            return DataLoader.GetOne<JSONObjectClass>("/admin/chest/remove", "chests", body, null, true, null, true)
                .Then(result =>
                {
                    return ShopSDK.SyncCatalogue(true).Then(catalog => Promise.Resolved());
                });
        }
		
        /// <summary>
        /// Update a chest
        /// </summary>
        /// <param name="chestObject"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public static IPromise<ChestProduct> UpdateChest(JSONObject chestObject, FormFile file)
        {
            // Unlike create and remove, no catalogue sync follows this request.
            return DataLoader.GetOne<ChestProduct>("/admin/chest/update", "product", chestObject, null, true, null, true, false, false, true, file);
        }
		
        /// <summary>
        /// Create a chest
        /// </summary>
        /// <param name="chestObject"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public static IPromise<ChestProduct> CreateChest(JSONObject chestObject, FormFile file)
        {
            return DataLoader.GetOne<ChestProduct>("/admin/chest/create", "chest", chestObject, null, true, null, true, false, false, true, file)
                .Then(chest =>
                {
                    // The catalogue result is dropped and the created chest is passed on instead,
                    // but only after the sync resolves.
                    return ShopSDK.SyncCatalogue(true).Then(catalog => chest);
                });
        }
    }
}
