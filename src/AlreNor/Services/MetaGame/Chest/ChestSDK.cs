/*
 * Shared catalogue reader for chests. Both methods look up the "chests" shop category through
 * ShopSDK and forward isAdmin, which the admin controller sets to true and the offline controller
 * to false.
 */
using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.Shop;
using RSG;

namespace AlreNor.Services.MetaGame.Chest
{
    class ChestSDK
    {
        /// <summary>
        /// Get all chests
        /// </summary>
        /// <returns></returns>
        internal static IPromise<List<ChestProduct>> GetChests(bool isAdmin = false)
        {
            return ShopSDK.GetCategory("chests", isAdmin).Then(category =>
            {
                // The hard cast throws if any product in the category is not a ChestProduct. The
                // list keeps the order given by GetOrderedProducts.
                return category.GetOrderedProducts().Select(e => (ChestProduct)e).ToList();
            });
        }

        /// <summary>
        /// Get one chest
        /// </summary>
        /// <returns></returns>
        internal static IPromise<ChestProduct> GetChest(string productId, bool isAdmin = false)
        {
            return ShopSDK.GetProduct<ChestProduct>("chests", productId, isAdmin);
        }
    }
}
