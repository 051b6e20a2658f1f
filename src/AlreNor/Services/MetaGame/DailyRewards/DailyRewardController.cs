/*
 * Runs a daily reward calendar: a list of reward products is loaded through DataLoader, each entry
 * is given a state from the account profile's strike-start and last-check-in dates, and the list
 * is cached for three hours under one key, while a separate check-in response object holding the
 * ShouldClaim and ShouldRestore flags is cached under another key. Checkin builds an action token
 * for the current day's product, stamps the profile dates and saves the profile. The claim methods
 * consume tokens, unlock the matching products through ShopController at no cost and re-cache both
 * objects. Restore pays through MoneyController and shifts the strike start so the series carries
 * on, while Reset grants pending rewards, clears both dates and checks in afresh. Get runs Checkin
 * first, so most public entry points can trigger a check-in and a profile save as a side effect.
 */
using System;
using System.Collections.Generic;
using RSG;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools;
using AlreNor.Services.MetaGame.DailyRewards.Model;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.Money;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.Security;
using AlreNor.Services.UI.UltimateConsole;
using UnityEngine;
using Shell.AlreNorSDK.Services.MetaGame.Shop.Model;

namespace AlreNor.Services.MetaGame.DailyRewards
{
    /// <summary>
    /// Static, so every caller shares the same state, which lives only in DataCache under the two
    /// keys below and in the account profile.
    /// </summary>
    public static class DailyRewardController
    {
        /// <summary>
        /// Cache key of the product list, passed to DataLoader and rewritten by GetList, Checkin,
        /// ClaimAll and Claim, each with the same three-hour lifetime.
        /// </summary>
        private static string CACHE_KEY = "DAILY_REWARD";
        /// <summary>
        /// Cache key of the DailyRewardCheckinResponse, which holds the ShouldClaim and
        /// ShouldRestore flags and the current action token; it is read through GetCheckinResponse.
        /// </summary>
        private static string CHECK_IN_CACHE_KEY = "DAILY_REWARD_CHECK_IN";
        /// <summary>
        /// Passed to DataLoader.GetList together with the cache key.
        /// </summary>
        public static string FILE_PATH = "daily_rewards.json";

        /// <summary>
        /// Returns the list of daily rewards, doing a checkin in first if not already done today
        /// </summary>
        /// <param name="forceReset">If true, the daily rewards list will be reloaded from the server</param>
        public static IPromise< List<DailyRewardProduct>> Get(bool forceReset = false, bool needSDKInitialized = true)
        {
            // The parameter is overwritten here, so the value a caller passes has no effect and
            // Checkin and GetList always receive false.
            needSDKInitialized = false;
            // Checkin runs before the list is read; any error it raises is turned into false by
            // the Catch, so a failed check-in still lets the list load.
            return Checkin(needSDKInitialized)
                .Catch(error =>
                       {
                           return Promise<bool>.Resolved(false);
                       })
                .Then(hasCheckedin =>
                      {
                          if (hasCheckedin)
                          {
                              forceReset = true;
                          }
                          // The forceReset value is handed on to DataLoader inside GetList.
                          return GetList(forceReset, needSDKInitialized);
                      });
        }

        /// <summary>
        /// Loads the product list, then derives each entry's state from the profile dates and
        /// caches the list with those states; Checkin and GetCurrentIndexNoCheckIn call it directly
        /// to avoid the check-in that Get performs.
        /// </summary>
        private static IPromise<List<DailyRewardProduct>> GetList(bool forceReset = false,
                                                                  bool needSDKInitialized = true)
        {
            // Overwritten as in Get, so the profile below is always fetched with the private part
            // included.
            needSDKInitialized = false;
            // Fetches from the daily_reward endpoint with cache and file fallbacks; forceReset is
            // passed through, and the three-hour lifetime matches the CacheList calls in this
            // class.
            return DataLoader.GetList<DailyRewardProduct>("/daily_reward/get",
                                                          "daily_reward",
                                                          null,
                                                          CACHE_KEY,
                                                          true,
                                                          FILE_PATH,
                                                          false, false, forceReset,
                                                          needSDKInitialized, null, 3, TIME_UNIT.Hours)
                           .Then(dailyRewardProducts =>
                                 {
                                     // Always true here, because needSDKInitialized was set to
                                     // false above.
                                     bool includePrivateProfile = !needSDKInitialized;
                                     return Account.GetProfile(false, includePrivateProfile)
                                                   .Then(selfUser =>
                                                         {
                                                             // Gives the position of the last checked-in day
                                                             // within the series. For example, with the strike
                                                             // starting on the 1st, the last check-in on the 4th
                                                             // and 7 products, 3 % 7 = 3, so entries 0 to 3 are
                                                             // treated as claimed. An empty list makes this
                                                             // modulo throw inside the callback.
                                                             var index = (selfUser.LastCheckin.Date -
                                                                          selfUser.DailyRewardStrikeStart.Date).Days %
                                                                         dailyRewardProducts.Count;
                                                             // Whole calendar days since the last check-in: 0 if
                                                             // the player checked in today, 1 if yesterday.
                                                             var daysSinceLastCheckIn =
                                                                 (DateTime.Now.Date - selfUser.LastCheckin.Date).Days;

                                                             // Precedence per entry: a held action token makes it
                                                             // CLAIMABLE, otherwise positions up to index are
                                                             // CLAIMED, the single next position is MISSED only
                                                             // if a day has passed, and the rest are UNAVAILABLE.
                                                             // With index 3 and a check-in two days ago, entry 4
                                                             // is MISSED and entries 5 and 6 are UNAVAILABLE;
                                                             // with a check-in today, entry 4 is UNAVAILABLE as
                                                             // well.
                                                             for (int i = 0; i < dailyRewardProducts.Count; i++)
                                                             {
                                                                 if (dailyRewardProducts[i].ActionToken != null)
                                                                 {
                                                                     dailyRewardProducts[i]
                                                                         .SetState(DailyRewardProduct.STATE.CLAIMABLE);
                                                                 }
                                                                 else if (i <= index)
                                                                 {
                                                                     dailyRewardProducts[i]
                                                                         .SetState(DailyRewardProduct.STATE.CLAIMED);
                                                                 }
                                                                 else if (daysSinceLastCheckIn > 0 && i == index + 1)
                                                                 {
                                                                     dailyRewardProducts[i]
                                                                         .SetState(DailyRewardProduct.STATE.MISSED);
                                                                 }
                                                                 else
                                                                 {
                                                                     dailyRewardProducts[i]
                                                                         .SetState(DailyRewardProduct.STATE
                                                                                                     .UNAVAILABLE);
                                                                 }
                                                             }

                                                             // The list is re-cached with the freshly set states,
                                                             // so later cache reads carry them.
                                                             DataCache.CacheList(CACHE_KEY,
                                                                                 dailyRewardProducts,
                                                                                 3,
                                                                                 TIME_UNIT.Hours);

                                                             return Promise<List<DailyRewardProduct>>.Resolved(
                                                                 dailyRewardProducts);
                                                         });
                                 })
                           .Catch(Promise<List<DailyRewardProduct>>.Rejected);
        }

        /// <summary>
        /// Resolves the day difference between strike start and last check-in, with no extra day
        /// added: a start on Monday and a last check-in on Wednesday give 2.
        /// </summary>
        public static IPromise<int> GetUserNbConsecutiveDays()
        {
            // The profile is fetched without the private part, and no check-in is made.
            return Account.GetProfile(false, false)
                          .Then(selfUser =>
                          {
                              return Promise<int>.Resolved((selfUser.LastCheckin.Date - selfUser.DailyRewardStrikeStart.Date).Days);
                          });
        }

        /// <summary>
        /// Index of today's entry, counted from the strike start to today rather than to the last
        /// check-in; it goes through Get, so it can trigger a check-in.
        /// </summary>
        public static IPromise<int> GetCurrentIndex()
        {
            return Account.GetProfile(false, false)
                          .Then(selfUser =>
                          {
                              // The list is used only for its Count, which bounds the index.
                              return Get().Then(dailyRewardProducts =>
                              {
                                  // This is the first check in
                                  if (selfUser.LastCheckin.Date == DateTime.MinValue)
                                  {
                                      return Promise<int>.Resolved(0);
                                  }

                                  // A strike that began 9 days ago with 7 products gives 9 % 7 =
                                  // 2.
                                  return Promise<int>.Resolved((DateTime.Now.Date - selfUser.DailyRewardStrikeStart.Date).Days %
                                                               dailyRewardProducts.Count);
                              });
                          });
        }

        /// <summary>
        /// Same computation as GetCurrentIndex but with GetList instead of Get; Checkin calls this
        /// variant because going through Get would call Checkin again from inside Checkin.
        /// </summary>
        public static IPromise<int> GetCurrentIndexNoCheckIn()
        {
            return Account.GetProfile(false, false)
                          .Then(selfUser =>
                          {
                              // GetList reloads and re-caches the list with states but skips the
                              // check-in.
                              return GetList().Then(dailyRewardProducts =>
                              {
                                  // This is the first check in
                                  if (selfUser.LastCheckin.Date == DateTime.MinValue)
                                  {
                                      return Promise<int>.Resolved(0);
                                  }

                                  // A strike that began 3 days ago with 7 products gives index 3.
                                  return Promise<int>.Resolved((DateTime.Now.Date - selfUser.DailyRewardStrikeStart.Date).Days %
                                                               dailyRewardProducts.Count);
                              });
                          });
        }

        /// <summary>
        /// Returns the DailyRewardProduct corresponding to the current day
        /// </summary>
        public static IPromise<DailyRewardProduct> GetActive()
        {
            // The index comes from a second promise chain, GetCurrentIndex, which runs Get again,
            // and is then used to pick from the list returned by this first Get.
            return Get().Then(dailyRewardProducts =>
                              {
                                  return GetCurrentIndex().Then(activeIndex =>
                                                                {
                                                                    return
                                                                        Promise<DailyRewardProduct>.Resolved(
                                                                            dailyRewardProducts[activeIndex]);
                                                                });
                              });
        }

        //CHECK IN RELATED
        /// <summary>
        /// Get a checkin from the cache, if there is none then return a new, empty checkinResponse
        /// </summary>
        public static DailyRewardCheckinResponse GetCheckinResponse()
        {
            // Reads the cached response; a missing entry yields a fresh default instance, which
            // stays uncached until a caller stores it with CacheOne.
            DailyRewardCheckinResponse curCheckinResponse =
                DataCache.GetOne<DailyRewardCheckinResponse>(CHECK_IN_CACHE_KEY);
            if (curCheckinResponse == null)
            {
                curCheckinResponse =
                    new DailyRewardCheckinResponse();
            }

            // The result is never null, because a default instance replaces a missing cache entry.
            return curCheckinResponse;
        }
        
        public static bool ShouldRestore()
        {
            if (GetCheckinResponse() == null)
            {
                return false;
            }

            // Each call reads the cache again, so this reflects whatever response was last stored
            // under CHECK_IN_CACHE_KEY.
            return GetCheckinResponse().ShouldRestore;
        }
        
        public static bool ShouldClaim()
        {
            if (GetCheckinResponse() == null)
            {
                return false;
            }
            // Set by Checkin when the last entry of the list holds an action token.
            return GetCheckinResponse().ShouldClaim;
        }
        
        /// <summary>
        /// Goes through Get, so it can check in first, then reports whether any entry still holds
        /// an action token.
        /// </summary>
        public static IPromise<bool> NeedToClaim()
        {
            return Get()
                .Then(dailyRewardProducts =>
                {
                    bool needToClaim = false;
                    foreach (var dailyRewardProduct in dailyRewardProducts)
                    {
                        // The first token found decides the answer, so the loop stops there.
                        if (dailyRewardProduct.ActionToken != null)
                        {
                            needToClaim = true;
                            break;
                        }
                    }
                    
                    return Promise<bool>.Resolved(needToClaim);
                });
        }

        /// <summary>
        /// Checkin the player, ready to be claimed next time.
        /// Use it without parameter to prevent breaking parallel initialisation controller
        /// </summary>
        public static IPromise<bool> Checkin(bool needSDKInitialized = true)
        {
            // The parameter is overwritten, so the profile is always fetched with the private part
            // included.
            needSDKInitialized = false;
            // The whole flow below runs only if the last check-in date is before today, so a
            // second call on the same day resolves false without touching the list or the profile.
            return Account.GetProfile(true, !needSDKInitialized).Then(selfUser =>
                     {
                         // Only need to reset and checkin if we havent today
                         if (selfUser.LastCheckin.Date < DateTime.Now.Date)
                         {
                             //The sdk is ready, we can reset and checkin
                             return GetList().Then(dailyRewardProducts =>
                                                   {
                                                       // The NoCheckIn variant is used here because
                                                       // GetCurrentIndex goes through Get, which would call
                                                       // Checkin again.
                                                       return GetCurrentIndexNoCheckIn().Then(currentIndex =>
                                                                                              {
                                                                                                  //Here all things are ready to create the action token
                                                                                                  var args =
                                                                                                      new JSONObject();
                                                                                                  // The token arguments record today's index and,
                                                                                                  // below, the category, product and quantity of the
                                                                                                  // entry at that index.
                                                                                                  args.Add("reward_key",
                                                                                                           currentIndex);
                                                                                                  args.Add("reward",
                                                                                                           new JSONObject
                                                                                                           {
                                                                                                               {
                                                                                                                   "category_id",
                                                                                                                   dailyRewardProducts[
                                                                                                                           currentIndex]
                                                                                                                       .Product
                                                                                                                       .CategoryId
                                                                                                               },
                                                                                                               {
                                                                                                                   "product_id",
                                                                                                                   dailyRewardProducts[
                                                                                                                           currentIndex]
                                                                                                                       .Product
                                                                                                                       .ProductId
                                                                                                               },
                                                                                                               {
                                                                                                                   "quantity",
                                                                                                                   dailyRewardProducts[
                                                                                                                           currentIndex]
                                                                                                                       .Product
                                                                                                                       .Quantity
                                                                                                               }
                                                                                                           });

                                                                                                  // The token built here is stored on both the
                                                                                                  // check-in response and today's entry in the normal
                                                                                                  // branch below.
                                                                                                  var actionToken =
                                                                                                      new ActionToken(
                                                                                                          "daily_reward",
                                                                                                          args);
                                                                                                  var response =
                                                                                                      new JSONObject();
                                                                                                  response.Add(
                                                                                                      "action_token",
                                                                                                      actionToken
                                                                                                          .action_token);
                                                                                                  //Responding
                                                                                                  var curCheckinResponse =
                                                                                                      DailyRewardController
                                                                                                          .GetCheckinResponse();
                                                                                                  // If the last entry of the series still holds an
                                                                                                  // unclaimed token, the check-in stops here:
                                                                                                  // ShouldClaim is raised and cached, and no dates or
                                                                                                  // new token are written. With 7 products, this
                                                                                                  // happens when entry 6 still carries a token.
                                                                                                  if (
                                                                                                      dailyRewardProducts !=
                                                                                                      null &&
                                                                                                      dailyRewardProducts
                                                                                                              [
                                                                                                                  dailyRewardProducts
                                                                                                                      .Count -
                                                                                                                  1]
                                                                                                              .ActionToken !=
                                                                                                      null)
                                                                                                  {
                                                                                                      curCheckinResponse
                                                                                                          .SetShouldClaim(
                                                                                                                          true);

                                                                                                      DataCache
                                                                                                          .CacheOne(CHECK_IN_CACHE_KEY,
                                                                                                                    curCheckinResponse);

                                                                                                      return
                                                                                                          Promise<
                                                                                                              bool>
                                                                                                              .Resolved(
                                                                                                                        false);
                                                                                                  }
                                                                                                  else
                                                                                                 if ((DateTime.Now
                                                                                                                   .AddDays(-1)
                                                                                                                   .Date > selfUser
                                                                                                              .LastCheckin
                                                                                                              .Date) &&
                                                                                                     (selfUser.LastCheckin
                                                                                                                      .Date !=
                                                                                                                  DateTime
                                                                                                                      .MinValue))
                                                                                                  {
                                                                                                      // Reached when the last check-in is before yesterday
                                                                                                      // and is not the MinValue default, meaning at least
                                                                                                      // one whole day was skipped. With today on the 10th
                                                                                                      // and the last check-in on the 7th, the 9th is later
                                                                                                      // than the 7th, so a restore is offered instead of a
                                                                                                      // new token; a first-ever check-in falls through to
                                                                                                      // the branch below.
                                                                                                      curCheckinResponse
                                                                                                          .SetShouldRestore(
                                                                                                                            true);
                                                                                                      DataCache
                                                                                                          .CacheOne(CHECK_IN_CACHE_KEY,
                                                                                                                    curCheckinResponse);

                                                                                                      return
                                                                                                          Promise<
                                                                                                              bool>
                                                                                                              .Resolved(
                                                                                                                        false);
                                                                                                  }
                                                                                                  else
                                                                                                  {
                                                                                                      // Index 0 begins a new series, so the strike start
                                                                                                      // moves to today; at any other index the existing
                                                                                                      // start is kept, so the index arithmetic in GetList
                                                                                                      // and GetCurrentIndex continues from it.
                                                                                                      if (currentIndex ==
                                                                                                          0)
                                                                                                      {
                                                                                                          selfUser
                                                                                                              .SetDailyRewardStrikeStart(DateTime.Now.Date);
                                                                                                      }

                                                                                                      // Stamping today makes the date guard at the top
                                                                                                      // skip any later check-in today.
                                                                                                      selfUser
                                                                                                          .SetLastCheckIn(DateTime
                                                                                                              .Now.Date);

                                                                                                      // The same token goes on the response and on today's
                                                                                                      // entry, so Claim can match it by token string and
                                                                                                      // ClaimAll can find it on the entry.
                                                                                                      curCheckinResponse
                                                                                                          .CreateActionToken(actionToken);

                                                                                                      dailyRewardProducts[
                                                                                                          currentIndex
                                                                                                      ]
                                                                                                          .CreateActionToken(actionToken);

                                                                                                      // Checked again after the new token is attached:
                                                                                                      // when today's index is the last entry, ShouldClaim
                                                                                                      // is raised right away.
                                                                                                      if (
                                                                                                          dailyRewardProducts !=
                                                                                                          null &&
                                                                                                          dailyRewardProducts
                                                                                                                  [
                                                                                                                      dailyRewardProducts
                                                                                                                          .Count -
                                                                                                                      1]
                                                                                                                  .ActionToken !=
                                                                                                          null)
                                                                                                      {
                                                                                                          curCheckinResponse
                                                                                                              .SetShouldClaim(
                                                                                                                              true);
                                                                                                      }


                                                                                                      // Both cache entries are written before the profile
                                                                                                      // save, so cached reads see the new token at once.
                                                                                                      DataCache
                                                                                                          .CacheOne(CHECK_IN_CACHE_KEY,
                                                                                                                    curCheckinResponse);

                                                                                                      DataCache
                                                                                                          .CacheList(CACHE_KEY,
                                                                                                                     dailyRewardProducts,
                                                                                                                     3,
                                                                                                                     TIME_UNIT
                                                                                                                         .Hours);

                                                                                                      // Persists the updated strike start and last
                                                                                                      // check-in dates on the profile.
                                                                                                      selfUser.Save();

                                                                                                      // The checkin has been done, the user can claim its reward
                                                                                                      return Promise<bool>
                                                                                                          .Resolved(
                                                                                                                    false);
                                                                                                  }
                                                                                              });
                                                   });
                         }
                         else
                         {
                             // The user consumed its reward today.
                             return Promise<bool>.Resolved(false);
                         }
                     });
        }

        /// <summary>
        /// By using this method the player can restore its daily reward series
        /// </summary>
        /// <param name="currencyRestoreType">Specify if the restoretype</param>
        public static IPromise<ActionToken> Restore(CURRENCY currencyRestoreType)
        {
            // Depends on the ShouldRestore flag that Checkin sets and caches when it finds a
            // skipped day.
            if (!ShouldRestore())
            {
                return Promise<ActionToken>.Rejected(new SystemException("Should not restore daily rewards"));
            }

            var args = new JSONObject();
            // The currency is sent as its string form from CURRENCY_METHODS.
            args.Add("restore_type",
                     Shell.AlreNorSDK.Services.MetaGame.Shop.Model.CURRENCY_METHODS.GetString(currencyRestoreType));

            // The selected application supplies the DailyRewardConfig that holds the restore price
            // for each currency.
            return ApplicationController.GetSelectedApplication(true)
                                         .Then(app =>
                                               {
                                                   DailyRewardConfig dailyRewardConfig = app.DailyReward;

                                                   // Any currency other than IAP is paid at the
                                                   // configured restore price, while IAP is rejected.
                                                   if (CURRENCY.IAP != currencyRestoreType)
                                                   {
                                                       return MoneyController
                                                           .Pay(currencyRestoreType,
                                                                dailyRewardConfig.GetRestorePrice(currencyRestoreType)
                                                                                 .Price,
                                                                TransactionSource.PAYMENT)
                                                           .Then(wallet =>
                                                           {
                                                               // The profile is rewritten only after the payment
                                                               // resolves, and the returned promise then resolves
                                                               // with a null token.
                                                               return RestoreProcessAfterPay().Then(() =>
                                                               {
                                                                   return Promise<ActionToken>.Resolved(null);
                                                               });
                                                           });
                                                   }
                                                   else
                                                   {
                                                       return Promise<ActionToken>.Rejected(
                                                           new Exception("MJ_IAP is not actived"));
                                                   }
                                               })
                                         .Catch(Promise<ActionToken>.Rejected);
        }

        /// <summary>
        /// Shifts the strike start forward by the days that were skipped, sets the last check-in to
        /// yesterday and checks in again, so the series resumes at the first unclaimed entry.
        /// </summary>
        private static IPromise RestoreProcessAfterPay()
        {
            return Account.GetProfile().Then(selfUser =>
                                             {
                                                 // Position right after the last checked-in day; with
                                                 // the start on day 1 and the last check-in on day 4,
                                                 // this gives 4.
                                                 var indexOfNextNotClaimed =
                                                     (selfUser.LastCheckin.Date - selfUser.DailyRewardStrikeStart.Date)
                                                     .Days +
                                                     1;

                                                 // Days between that position's calendar date and
                                                 // today; with today on day 7, start plus 4 is day 5,
                                                 // so 2 days are rewound.
                                                 var daysToRewind = (DateTime.Now.Date -
                                                                     selfUser.DailyRewardStrikeStart.Date.AddDays(
                                                                         indexOfNextNotClaimed)).Days;

                                                 // In the example the start moves from day 1 to day
                                                 // 3.
                                                 selfUser.SetDailyRewardStrikeStart(
                                                     selfUser.DailyRewardStrikeStart.AddDays(daysToRewind));

                                                 // With the last check-in on yesterday (day 6),
                                                 // Checkin's skipped-day test (day 6 > day 6) fails,
                                                 // so it takes the normal branch and computes index
                                                 // (7 - 3) % count = 4, the entry after the last one
                                                 // checked in.
                                                 selfUser.SetLastCheckIn(DateTime.Now.Date.AddDays(-1));

                                                 // The shifted dates are saved before Checkin fetches
                                                 // the profile again.
                                                 selfUser.Save();

                                                 // The flag is cleared and cached so the Checkin
                                                 // below and later ShouldRestore calls no longer
                                                 // offer a restore.
                                                 GetCheckinResponse().SetShouldRestore(false);
                                                 DataCache.CacheOne(CHECK_IN_CACHE_KEY, GetCheckinResponse());

                                                 // Issues today's token; the boolean result is
                                                 // discarded.
                                                 return Checkin().Then(hasCheckedin => { return Promise.Resolved(); });
                                             });
        }

        /// <summary>
        /// When player has too many checked as missed, we need to have the option to reset the serie with this method.
        /// </summary>
        public static IPromise<DailyRewardResetResponse> Reset()
        {
            
            // Uses the same ShouldRestore flag as Restore, so a reset is possible only after a
            // check-in has found a skipped day, or after CheckIfBeginNewSerie raises the flag.
            if (!ShouldRestore())
            {
                return Promise<DailyRewardResetResponse>.Rejected(new SystemException("Should not reset daily rewards"));
            }

            // Outstanding tokens are granted first; passing true makes ClaimAll skip
            // CheckIfBeginNewSerie, which would call Reset again.
            return ClaimAll(true)
                .Then(claimedProducts =>
                      {
                          return Account.GetProfile()
                                        .Then(selfUser =>
                                              {
                                                  // Both dates return to MinValue, so the Checkin
                                                  // below treats the player as new:
                                                  // GetCurrentIndexNoCheckIn returns 0 and the strike
                                                  // start becomes today.
                                                  selfUser.SetDailyRewardStrikeStart(DateTime.MinValue);
                                                  selfUser.SetLastCheckIn(DateTime.MinValue);
                                                  selfUser.Save();
                                                  
                                                  //Because it has claimed all, it can't restore directly its serie
                                                  GetCheckinResponse().SetShouldRestore(false);
                                                  // Stores the response with ShouldRestore cleared.
                                                  DataCache.CacheOne(CHECK_IN_CACHE_KEY, GetCheckinResponse());
                                                  
                                                  // Begins the new series with today's token, and the
                                                  // reset resolves null once the check-in finishes.
                                                  return Checkin().Then(hasCheckedin => {
                                                      return Promise<DailyRewardResetResponse>.Resolved (null);
                                                  });
                                              });
                      });
        }
        
        /// <summary>
        /// Grants every entry that holds an action token in one shop call and, unless a reset is
        /// running, may then start a new series.
        /// </summary>
        public static IPromise<List<ShopProduct>> ClaimAll(bool wantToReset = false)
        {
            // Goes through Get, so a check-in can first add today's token to the list.
            return Get().Then(dailyRewardProducts =>
                              {
                                  var productsList = new List<ShopProductRef>();

                                  // Each token is consumed on its entry and the product is
                                  // collected; entries without a token are left untouched.
                                  for (int i = 0; i < dailyRewardProducts.Count; i++)
                                  {
                                      if (dailyRewardProducts[i].ActionToken != null)
                                      {
                                          dailyRewardProducts[i].ConsumeActionToken();
                                          productsList.Add(dailyRewardProducts[i].Product);
                                      }
                                  }

                                  // All collected products are unlocked together with
                                  // CURRENCY.NONE, so nothing is charged.
                                  return ShopController.UnlockMultipleShopProducts(productsList, CURRENCY.NONE)
                                                       .Then(products =>
                                                        {
                                                            // The check-in response's token is consumed as well,
                                                            // so the response and the list stay in step.
                                                            var checkinResponse = GetCheckinResponse();
                                                            checkinResponse.ConsumeActionToken();
                                                            DataCache.CacheOne(CHECK_IN_CACHE_KEY, checkinResponse);

                                                            // The list is re-cached with its tokens cleared.
                                                            DataCache.CacheList(CACHE_KEY,
                                                                                dailyRewardProducts,
                                                                                3,
                                                                                TIME_UNIT.Hours);

                                                            if (!wantToReset)
                                                            {
                                                                // The result of CheckIfBeginNewSerie is ignored, and
                                                                // the unlocked products are returned either way.
                                                                return CheckIfBeginNewSerie()
                                                                    .Then(beginNewSerie =>
                                                                          {
                                                                              return Promise<List<ShopProduct>>
                                                                                  .Resolved(products);
                                                                          });
                                                            }
                                                            else
                                                            {
                                                                return
                                                                    Promise<List<ShopProduct>>
                                                                        .Resolved(products);
                                                            }
                                                        })
                                                        .Catch(Promise<List<ShopProduct>>.Rejected);
                              });
        }

        //Call after claim all when all reward has been claimed
        //Restart the serie if needed
        private static IPromise<bool> CheckIfBeginNewSerie()
        {
            // Starts a new series once the days since the strike start reach the list length.
            return Account.GetProfile().Then(selfUser =>
                                             {
                                                 // Whole days from the strike start to today.
                                                 var daysBtwStartAndNow =
                                                     (DateTime.Now.Date - selfUser.DailyRewardStrikeStart.Date).Days;
                                                 return Get().Then(dailyRewardProducts =>
                                                                   {
                                                                       // With 7 products, 6 days gives false and the series
                                                                       // continues, while 7 days or more triggers a reset.
                                                                       if (daysBtwStartAndNow <
                                                                           dailyRewardProducts.Count)
                                                                       {
                                                                           //No claim all
                                                                           return Promise<bool>.Resolved(false);
                                                                       }

                                                                       //Claim all occurs, need to rebegin a new serie
                                                                       GetCheckinResponse().SetShouldRestore(true);
                                                                       // ShouldRestore is raised just above because Reset
                                                                       // rejects when ShouldRestore() is false; Reset calls
                                                                       // ClaimAll(true), so this path does not loop back
                                                                       // into CheckIfBeginNewSerie.
                                                                       return Reset().Then(resetResponse =>
                                                                                           {
                                                                                               return
                                                                                                   Promise<bool>.Resolved(
                                                                                                                          true);
                                                                                           });
                                                                   });
                                             });
        }

        public static IPromise<ShopProduct> Claim(DailyRewardProduct dailyRewardProduct)
        {
            // Only entries in the CLAIMABLE state, which GetList assigns to entries holding a
            // token, may be claimed; anything else rejects with a null exception.
            if (dailyRewardProduct.State != DailyRewardProduct.STATE.CLAIMABLE)
            {
                return Promise<ShopProduct>.Rejected(null);
            }

            // The claim goes through the token, so the entry is looked up again in the current
            // list.
            return Claim(dailyRewardProduct.ActionToken);
        }

        public static IPromise<ShopProduct> Claim(ActionToken actionToken)
        {
            var args = new JSONObject();
            args.Add("action_token", actionToken.action_token);

            // Goes through Get, so the entry is looked up in the list as loaded after any
            // check-in.
            return Get()
                .Then(dailyRewardProducts =>
                {
                    ShopProductRef product = null;

                    for (int i = 0; i < dailyRewardProducts.Count; i++)
                    {
                        // Entries are matched by token string; every matching entry has its token
                        // consumed, and the product of the last match is the one unlocked.
                        if ((dailyRewardProducts[i].ActionToken != null) && dailyRewardProducts[i].ActionToken.action_token.Equals(actionToken.action_token))
                        {
                            dailyRewardProducts[i].ConsumeActionToken();
                            product = dailyRewardProducts[i].Product;
                        }
                    }

                    // A token absent from the list logs a warning and rejects with a null
                    // exception.
                    if (product == null)
                    {
                        ShellLog.LogWarning("No DailyRewardProduct was found with this action token");
                        return Promise<ShopProduct>.Rejected(null);
                    }

                    // Unlocks the matched product with its stored quantity at no cost, using
                    // CURRENCY.NONE.
                    return ShopController.UnlockShopProduct(product.CategoryId,
                                                            product.ProductId,
                                                            product.Quantity,
                                                            CURRENCY.NONE)
                                         .Then(offeredProduct =>
                                                {
                                                    // The response token is consumed too, then both
                                                    // cache entries are rewritten so later reads show
                                                    // the claim.
                                                    var checkinResponse = GetCheckinResponse();
                                                    checkinResponse.ConsumeActionToken();
                                                    DataCache.CacheOne(CHECK_IN_CACHE_KEY, checkinResponse);

                                                    DataCache.CacheList(CACHE_KEY,
                                                                        dailyRewardProducts,
                                                                        3,
                                                                        TIME_UNIT.Hours);

                                                    return Promise<ShopProduct>.Resolved(null);
                                                })
                                         .Catch(Promise<ShopProduct>.Rejected);
                });
        }
    }
}
