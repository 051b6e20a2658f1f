/*
 * Runs chest gameplay locally. Owned chests live in a UserChestsSlot read from DataCache under
 * ChestController.CACHE_KEY, and purchases are charged through MoneyController before anything is
 * opened. Opening walks the chest's ChestElements in order: for each one, a weighted pick chooses
 * a category entry and a level, ShopController fetches a random product for that pair and unlocks
 * it, and the rewards are gathered into one OpenChest per opened copy. Both the copies and the
 * elements are handled recursively, and each step starts only after the previous promise resolves,
 * so any rejection stops the remaining steps. Claiming requires an activated chest whose
 * activation time has run out; paying premium currency skips the wait.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.Money;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Tools.Extensions;
using RSG;

namespace AlreNor.Services.MetaGame.Chest
{
    public class ChestControllerOffline
    {
        /// <summary>
        /// Get all chest
        /// </summary>
        /// <returns></returns>
        public static IPromise<List<ChestProduct>> GetChests()
        {
            return ChestSDK.GetChests(false);
        }
		
        /// <summary>
        /// Get one chest
        /// </summary>
        /// <returns></returns>
        public static IPromise<ChestProduct> GetChest(string productId)
        {
            return ChestSDK.GetChest(productId, false);
        }

        /// <summary>
        /// Get all the chests owned by the user
        /// </summary>
        /// <returns></returns>
        public static UserChestsSlot GetMine()
        {
            // When the key is absent, a fresh empty UserChestsSlot is returned; it is not written
            // to the cache here.
            if (DataCache.HasDataKey(ChestController.CACHE_KEY))
            {
                return DataCache.GetOne<UserChestsSlot>(ChestController.CACHE_KEY);
            } else
            {
                return new UserChestsSlot();
            }
        }

        /// <summary>
        /// Activate one chest
        /// </summary>
        /// <param name="chest"></param>
        /// <returns></returns>
        public static UserChestsSlot ActivateOne(UserChest chest)
        {
            // The chest's state change is delegated to the slot read from the cache, and that same
            // slot instance is returned.
            var slot = GetMine();
            slot.ActivateOneUserChest(chest);
            return slot;
        }

        /// <summary>
        /// Claim activated chest
        /// </summary>
        /// <param name="chest"></param>
        /// <returns></returns>
        public static IPromise<List<OpenChest>> ClaimOne(UserChest chest)
        {
            // This check must come first. An unactivated chest has ActivatedAt 0, so its elapsed
            // time equals the whole current timestamp and GetTimeRemaining clamps to 0; the time
            // check alone would therefore let it through.
            if (!chest.IsActivated)
            {
                return Promise<List<OpenChest>>.Rejected(new Exception("Chest not activated"));
            }

            if (!chest.IsActivationTimeOver())
            {
                return Promise<List<OpenChest>>.Rejected(new Exception("Chest, activation time not over"));
            }

            // Failures are returned as rejected promises rather than thrown, so callers see them
            // in their Catch handlers.
            return OpenUserChests(chest);
        }

        /// <summary>
        /// Open chest with currency
        /// </summary>
        /// <param name="chest"></param>
        /// <returns></returns>
        public static IPromise<List<OpenChest>> OpenWithCurrency(UserChest chest)
        {
            return ApplicationController.GetSelectedApplication().Then(delegate(Application app)
            {
                // The price depends on state. An unactivated chest costs its full ActivationTime,
                // an activated one only its remaining time, each divided by timePerCurrency and
                // rounded up. Example: ActivationTime 3600 and timePerCurrency 600 give 6; an
                // activated chest with 1000 s left gives ceil(1000/600) = 2.
                var nbCurrencyToOpen = !chest.IsActivated ? chest.GetNbCurrencyToOpen(app) : chest.GetNbCurrencyToAccelerate(app);
                
                // The int cast loses nothing because Math.Ceiling already produced a whole number.
                // Opening runs only if Pay resolves, so a rejected payment leaves the chest in the
                // slot.
                return MoneyController.Pay(CURRENCY.PREMIUM, (int) nbCurrencyToOpen)
                    .Then(wallet => OpenUserChests(chest));
            });
        }

        /// <summary>
        /// Accelerate an activated chest
        /// </summary>
        /// <param name="chest"></param>
        /// <returns></returns>
        public static IPromise<UserChest> AccelerateOne(UserChest chest)
        {
            // No currency is charged on this path; it only shifts the activation timestamp.
            if (!chest.IsActivated)
            {
                return Promise<UserChest>.Rejected(new Exception("Chest not activated"));
            }

            return ApplicationController.GetSelectedApplication().Then(app =>
            {
                // Subtracting this value from ActivatedAt moves the activation earlier, which
                // shrinks the remaining time by the same number of seconds. Example: ActivatedAt
                // 1000, acceleration 300, ActivationTime 600, now 1200: remaining time goes from
                // 400 to 100.
                int acceleration = (int) app.ModulesConfig["chests"]["acceleration"];
                var slot = GetMine();
                chest.SetActivatedAt(chest.ActivatedAt - acceleration);
                slot.Save();

                return Promise<UserChest>.Resolved(chest);
            });
        }
		
        /// <summary>
        /// Buy a chest
        /// </summary>
        /// <param name="chest"></param>
        /// <param name="currency"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public static IPromise<List<OpenChest>> Buy(ChestProduct chest, CURRENCY currency, int quantity = 1)
        {
            // Opening starts only after Pay resolves; a rejected payment rejects the returned
            // promise and nothing is opened.
            return MoneyController.Pay(currency, chest.GetPrice(currency))
                .Then(wallet =>
                {
                    return Open(chest, quantity);
                });
        }
		
        /// <summary>
        /// Unlock closed chest
        /// </summary>
        /// <param name="chest"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public static UserChestsSlot UnlockClosed(ChestProduct chest, int quantity = 1)
        {
            // Adds closed chests to the owned slot without charging for them or opening them.
            var slot = GetMine();
            slot.AddChests(chest, quantity);
            return slot;
        }

        /// <summary>
        /// Open chest
        /// </summary>
        /// <param name="chest"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public static IPromise<List<OpenChest>> OpenUserChests(UserChest chest, int quantity = 1)
        {
            // The chest is removed from the slot only after every reward has been unlocked, so it
            // stays owned if opening rejects. The slot is read again at this point rather than
            // captured earlier.
            return Open(chest, quantity).Then(delegate(List<OpenChest> openChests)
            {
                GetMine().RemoveChest(chest);
                return openChests;
            });
        }
		
        /// <summary>
        /// Open chest
        /// </summary>
        /// <param name="chest"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public static IPromise<List<OpenChest>> Open(ChestProduct chest, int quantity = 1)
        {
            // The Then step only rewraps the same list.
            return OpenSequentiallyOne(chest, quantity)
                .Then(openChests => Promise<List<OpenChest>>.Resolved(openChests));
        }

        /// <summary>
        /// Unlock one chest
        /// </summary>
        /// <param name="chest"></param>
        /// <param name="quantity"></param>
        /// <param name="openChests"></param>
        /// <returns></returns>
        private static IPromise<List<OpenChest>> OpenSequentiallyOne(ChestProduct chest, int quantity, List<OpenChest> openChests = null)
        {
            // Recursion ends when quantity reaches 0. Because the list is created only after this
            // check, a call that starts at 0 resolves with null. Example: quantity 2 opens once,
            // recurses with 1, opens again, then resolves a list of two OpenChest entries.
            if (quantity == 0)
            {
                return Promise<List<OpenChest>>.Resolved(openChests);
            }

            if (openChests == null)
            {
                openChests = new List<OpenChest>();
            }
            // The same list is passed into every recursive call, so results accumulate in opening
            // order.
            return OfferRandomShopProduct(chest).Then(offeredProducts =>
            {
                var openChest = new OpenChest(chest, offeredProducts);
                openChests.Add(openChest);

                --quantity;
                return OpenSequentiallyOne(chest, quantity, openChests);
            });
        }

        /// <summary>
        /// Unlock shop product and return it
        /// </summary>
        /// <param name="chest"></param>
        /// <param name="index"></param>
        /// <param name="products"></param>
        /// <returns></returns>
        private static IPromise<List<OfferedProduct>> OfferRandomShopProduct(ChestProduct chest, int index = 0, List<OfferedProduct> products = null)
        {
            // A null drop table rejects. An empty one resolves with null, because index 0 already
            // meets the count before the list is created.
            if (chest.ChestElements == null)
            {
                return Promise<List<OfferedProduct>>.Rejected(new Exception("Offer chest : No ShopProducts were found in the chest " + chest.Name));
            }

            if (index >= chest.ChestElements.Count)
            {
                return Promise<List<OfferedProduct>>.Resolved(products);
            }

            if (products == null)
            {
                products = new List<OfferedProduct>();
            }

            // The category entry and the level are drawn independently for each element.
            var randomCategoryShopProduct = GetRandomShopProductCategory(chest.ChestElements[index]);
            int randomCategoryLevel = GetRandomCategoryLevel(chest.ChestElements[index].LevelProbabilities);

            return ShopController.GetRandomShopProductByLevelAndCategory(randomCategoryShopProduct.CategoryId, randomCategoryLevel)
                .Then(shopProduct =>
                {
                    // The unit count comes from the chosen Probability entry. Each unlocked
                    // product is appended before the recursion moves on to the next element index.
                    return ShopController.UnlockShopProduct(shopProduct.CategoryId, shopProduct.ProductId, randomCategoryShopProduct.Quantity, CURRENCY.COINS).Then(unlockShopProduct =>
                    {
                        products.Add(unlockShopProduct);

                        return OfferRandomShopProduct(chest, index + 1, products);
                    });
                });
        }

        /// <summary>
        /// Get the shop product category
        /// </summary>
        /// <param name="chestElement"></param>
        /// <returns></returns>
        private static Probability GetRandomShopProductCategory(ChestElement chestElement)
        {
            // Each category entry is added with its ItemProbability as its weight.
            var randomizer = new WeightedRandomizer<Probability>();
            for (int i = 0; i < chestElement.Items.Count; i++)
            {
                randomizer.Add(chestElement.Items[i].ItemProbability, chestElement.Items[i]);
            }

            return randomizer.RandomElement();
        }

        /// <summary>
        /// Get random shop product level
        /// </summary>
        /// <param name="levelProbabilities"></param>
        /// <returns></returns>
        private static int GetRandomCategoryLevel(List<int> levelProbabilities)
        {
            // The list position becomes the level and the value becomes its weight, so levels
            // count from 0. Example: [10, 30, 0, 0] gives levels 0 to 3 with weights 10, 30, 0 and
            // 0.
            var randomizer = new WeightedRandomizer<int>();
            for (int i = 0; i < levelProbabilities.Count; i++)
            {
                randomizer.Add(levelProbabilities[i], i);
            }

            return randomizer.RandomElement();
        }
    }
}
