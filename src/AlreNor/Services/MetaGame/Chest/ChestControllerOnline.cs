/*
 * Server-backed chest operations. Most calls build a JSON body from the chest's product_id and
 * ownership id, send it to a /chest endpoint through DataLoader, and return the parsed UserChest
 * or list. Catalogue reads go through ChestSDK without the admin flag. Calls that pass
 * ChestController.CACHE_KEY use the same key the offline controller reads its slot from; OpenOne
 * and ClaimFreeOne pass null instead.
 */
using System.Collections.Generic;
using System;
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.Money;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using RSG;

namespace AlreNor.Services.MetaGame.Chest
{
    public class ChestControllerOnline
    {
        /// <summary>
        /// Get all chest
        /// </summary>
        /// <returns></returns>
        public static IPromise<List<ChestProduct>> GetChests()
        {
            return ChestSDK.GetChests();
        }
		
        /// <summary>
        /// Get one chest
        /// </summary>
        /// <returns></returns>
        public static IPromise<ChestProduct> GetChest(string productId)
        {
            return ChestSDK.GetChest(productId);
        }

        /// <summary>
        /// Returns a plain list of chests, unlike the offline variant, which returns a
        /// UserChestsSlot.
        /// </summary>
        public static IPromise<List<UserChest>> GetMine()
        {
            return DataLoader.GetList<UserChest>("/chest/get/mine", "chests", null, ChestController.CACHE_KEY, true);
        }

        public static IPromise<List<UserChest>> ActivateOne(UserChest chest)
        {
            JSONObject body = new JSONObject
            {
                {"product_id", chest.ProductId},
                {"user_category_product_ownership_id", chest.UserCategoryProductOwnerShipId}
            };

            return DataLoader.GetList<UserChest>("/chest/activate", "chests", body, ChestController.CACHE_KEY, true);
        }

        public static IPromise<UserChest> ClaimOne(UserChest chest)
        {
            JSONObject body = new JSONObject
            {
                {"product_id", chest.ProductId},
                {"user_category_product_ownership_id", chest.UserCategoryProductOwnerShipId}
            };

            // The result is read under "chest" as a single object, while activation reads a
            // "chests" list.
            return DataLoader.GetOne<UserChest>("/chest/claim", "chest", body, ChestController.CACHE_KEY, true);
        } 

        public static IPromise<UserChest> OpenOne(UserChest chest)
        {
            JSONObject body = new JSONObject
            {
                {"product_id", chest.ProductId},
                {"user_category_product_ownership_id", chest.UserCategoryProductOwnerShipId}
            };

            return DataLoader.GetOne<UserChest>("/chest/open", "chest", body, null, true);
        }

        public static IPromise<UserChest> ClaimFreeOne()
        {
            return DataLoader.GetOne<UserChest>("/chest/claim/free", "chests", null, null, true);
        }

        /// <summary>
        /// Posts to the same /chest/open endpoint as OpenOne, but adds action_token and reads a
        /// "chests" list.
        /// </summary>
        public static IPromise<List<UserChest>> AccelerateOne(UserChest chest, string actionToken)
        {
            JSONObject body = new JSONObject
            {
                {"product_id", chest.ProductId},
                {"user_category_product_ownership_id", chest.UserCategoryProductOwnerShipId},
                {"action_token", actionToken}
            };

            return DataLoader.GetList<UserChest>("/chest/open", "chests", body, ChestController.CACHE_KEY, true);
        }

        public static IPromise<List<UserChest>> Buy(ChestProduct chest, CURRENCY currency, int quantity)
        {
            JSONObject body = new JSONObject
            {
                {"product_id", chest.ProductId},
                {"currency", currency.ToString().ToLower()},
                {"quantity", quantity}
            };

            MoneyController.Pay(currency, chest.GetPrice(currency));

            return DataLoader.GetList<UserChest>("/chest/buy", "chests", body, ChestController.CACHE_KEY, true);
        }
    }
}
