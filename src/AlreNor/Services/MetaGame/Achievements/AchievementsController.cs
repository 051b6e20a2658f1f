/*
 * Client-side achievement operations: reading achievements from the catalogue loaded through
 * AchievementsSDK, updating their local user values, and unlocking their prizes in the shop. Each
 * write path starts a server request alongside a separate local update of the Achievement objects.
 * The promise it returns is built from the local update. The server reply, when it arrives,
 * overwrites user values, stores action tokens, or pushes user and product data into Account and
 * ShopController. Claiming uses thresholds that carry an action id and token, clears that token
 * and saves the achievement before granting the prize through the shop catalogue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Extensions;
using Newtonsoft.Json;
using RSG;

namespace AlreNor.Services.MetaGame.Achievements
{
	public static class AchievementsController
	{
		/// <summary>
		/// Passes admin mode off; the SDK's Init adds a third argument to the catalogue load that
		/// GetAll leaves at its default.
		/// </summary>
		public static IPromise<AchievementsCatalogue> Init()
		{
			return AchievementsSDK.Init(false);
		}

		public static IPromise<AchievementsCatalogue> GetAll(bool forceReset = false)
		{
			return AchievementsSDK.GetAll(false, forceReset);
		}

		/// <summary>
		/// Looks the id up in the cached catalogue first and, on a miss, retries once with
		/// forceReset set, so an id missing from the cached copy can still be found. The retry
		/// cannot recurse again because forceReset is then true: GetOne("a") misses and calls
		/// GetOne("a", true); if the reloaded catalogue still lacks "a", the promise is rejected.
		/// </summary>
		public static IPromise<Achievement> GetOne(string achievementId, bool forceReset = false)
		{
			return GetAll(forceReset).Then((catalogue) =>
			{
				if (catalogue.Achievements.ContainsKey(achievementId) == false && forceReset == false)
				{
					return GetOne(achievementId, true);
				}
				else if (catalogue.Achievements.ContainsKey(achievementId))
				{
					return Promise<Achievement>.Resolved(catalogue.Achievements[achievementId]);
				}
				else
				{
					return Promise<Achievement>.Rejected(new Exception("Achievement " + achievementId + " not found"));
				}
			});
		}

		/// <summary>
		/// Replaces the stored value with userValue; resolves to the reward flag from
		/// UpdateUserValueAndCheckReward.
		/// </summary>
		public static IPromise<bool> SetUserValue(string achievementId, int userValue)
		{
			return SendUserValue(achievementId, userValue, false);
		}

		/// <summary>
		/// Same as SetUserValue, but adds userValue to the stored value instead of replacing it.
		/// </summary>
		public static IPromise<bool> IncrementUserValue(string achievementId, int userValue)
		{		
			return SendUserValue(achievementId, userValue, true);
		}

		/// <summary>
		/// Two independent chains run: a server send whose reply is applied whenever it arrives,
		/// and a local update whose result is returned. The caller's promise therefore settles from
		/// the local update alone.
		/// </summary>
		private static IPromise<bool> SendUserValue(string achievementId, int userValue, bool isIncrement)
		{
			// The increment field carries the same isIncrement flag that the local update below
			// uses.
			JSONObject parameters = new JSONObject
			{
				{"key", achievementId},
				{"value", userValue},
				{ "increment", isIncrement }
			};

			// Pour les achievements
			DataLoader.GetOne<JSONObjectClass>("/achievements/send", null, parameters).Then(
				result =>
				{
					// When the server replies, the value it returns for this id is applied with
					// isIncrement false, so it replaces whatever the local update computed rather
					// than adding to it.
					return GetOne(achievementId).Then(achievement =>
					{
						// Each level is null-checked because the reply may lack the achievements
						// map or this key; the local value then stays as the local update set it.
						if (result.Data != null &&
						    result.Data["achievements"] != null &&
						    result.Data["achievements"].AsObject != null &&
						    result.Data["achievements"].AsObject[achievementId] != null)
						{
							achievement.UpdateUserValueAndCheckReward(result.Data["achievements"].AsObject[achievementId].AsInt, false);
						}

						if (result.Data != null &&
						    result.Data["action_tokens"] != null &&
						    result.Data["action_tokens"].AsArray != null)
						{
							// Each token is registered against the threshold index in its data;
							// ClaimReward later finds these on the thresholds. Null or non-object
							// entries are skipped.
							JSONArray actionTokensArray = result.Data["action_tokens"].AsArray;
							for (int i = 0; i < actionTokensArray.Count; i++)
							{
								if (actionTokensArray[i] != null && actionTokensArray[i].AsObject != null)
								{
									JSONObject actionToken = actionTokensArray[i].AsObject;
									achievement.RegisterActionToken(
										actionId: actionToken["action_id"].AsString,
										actionToken: actionToken["action_token"].AsString,
										thresholdIndex: actionToken["data"].AsObject["threshold"].AsInt);
								}
							}

							// Save runs only inside this branch, that is, when the reply carries
							// an action_tokens array.
							achievement.Save(false);
						}
					});
				});

			// Captured across the two Then steps because the second step only receives the reward
			// flag.
			Achievement mockingAchievement = null;
			
			return GetOne(achievementId).Then((achievementValue) =>
			{
				mockingAchievement = achievementValue;
				return mockingAchievement.UpdateUserValueAndCheckReward(userValue, isIncrement);
			}).Then((gotReward) =>
			{
				// Persists the locally updated value before handing back whether a reward was
				// reached.
				mockingAchievement.Save(false);
				return Promise<bool>.Resolved(gotReward);
			});
		}

		/// <summary>
		/// Posts all values in one request whose reply is only logged, and applies each value
		/// locally as an absolute value; resolves to true if any known achievement reported a
		/// reward.
		/// </summary>
		public static IPromise<bool> SetMultipleUserValues(Dictionary<string, int> achievementsJson)
		{
			ShellLog.LogWarning(ShellLog.LogSource.Achievements, "This feature should not be used for the moment !");

			// The dictionary is sent as a JSON string under data, e.g. {"a":3,"b":7} becomes the
			// string "{\"a\":3,\"b\":7}".
			JSONObject parameters = new JSONObject
			{
				{ "data", JsonConvert.SerializeObject(achievementsJson) }
			};

			RequestHandler.Post("/achievements/send/multiple", parameters).Then((result) =>
			{
				ShellLog.Log(ShellLog.LogSource.Achievements, result);
			});

			return GetAll().Then((catalogue) =>
			{
				List<IPromise<bool>> promises = new List<IPromise<bool>>();
				// Keys absent from the catalogue are logged and skipped, so they add nothing to
				// the result.
				foreach (string key in achievementsJson.Keys)
				{
					Achievement achievement = catalogue.Achievements.ContainsKey(key) ? catalogue.Achievements[key] : null;
					if (achievement == null)
					{
						ShellLog.Log(ShellLog.LogSource.Achievements, "Achievement not found with key : " + key);
						continue;
					}
					promises.Add(achievement.UpdateUserValueAndCheckReward(achievementsJson[key], false));
				}

				// OR of all flags: [false, true, false] gives true; with no known keys the list is
				// empty and the result stays false.
				return Promise<bool>.All(promises).Then((gotRewards) =>
				{
					bool gotReward = false;
					foreach (bool rewardValue in gotRewards)
					{
						gotReward |= rewardValue;
					}

					// One save of the whole catalogue covers every achievement changed above.
					catalogue.Save(false);
					return Promise<bool>.Resolved(gotReward);
				});
			});

		}

		/// <summary>
		/// Claims one pending threshold: the first in Thresholds order holding both an action id
		/// and a token. Its token is cleared and saved before the server call, so a second
		/// ClaimReward skips that threshold.
		/// </summary>
		public static IPromise<AchievementReward> ClaimReward(string achievementId, CURRENCY compensationCurrency = CURRENCY.NONE)
		{
			return GetOne(achievementId).Then<AchievementReward>((achievement) =>
			{
				JSONObject parameters = new JSONObject();
				ShopProductRef prize = null;
				foreach (AchievementThreshold threshold in achievement.Thresholds)
				{
					// These fields are set through RegisterActionToken when a send reply carried
					// action tokens.
					if (threshold.ActionId != null && threshold.ActionToken != null)
					{
						parameters.Add("action_id", threshold.ActionId);
						parameters.Add("action_token", threshold.ActionToken);
						threshold.ClearActionToken();
						prize = threshold.Prize;
						break;
					}
				}

				// Rejects when no threshold holds a token; nothing is sent or saved in that case.
				if (prize == null)
				{
					ShellLog.Log(ShellLog.LogSource.Achievements, "No reward available");
					return Promise<AchievementReward>.Rejected(new Exception("No reward available"));
				}
				
				// Save that we clear actionTokens
				achievement.Save(false);
				
				// The reply updates Account and shop products but is not part of the returned
				// promise.
				DataLoader.GetOne<AchievementReward>("/achievements/claim", null, parameters).Then((achievementReward) =>
				{
					Account.UpdateUserData(achievementReward.User);
					ShopController.UpdateProducts(achievementReward.Products);
					return Promise<AchievementReward>.Resolved(achievementReward);
				});

				// The returned reward wraps the single product from this local grant together with
				// the local profile.
				return ShopController.GetCatalogue().Then(
					// Events should have been load before
					(shopCatalogue) =>
						shopCatalogue.AddProductQuantity(
							productRef: prize,
							returnNullForNoUpdate: false,
							compensationCurrency: compensationCurrency
						)
				).Then(shopProduct =>
				{
					return new AchievementReward(new List<ShopProduct> { shopProduct }, Account.GetMyLocalProfile());
				});
			});
		}

		/// <summary>
		/// claimFromScratch goes to UpdateUserValueAndGetThresholds; the increment variant leaves
		/// it at false.
		/// </summary>
		public static IPromise<AchievementReward> SetUserValueAndClaim(string achievementId, int userValue, bool claimFromScratch = false)
		{
			return SendUserValueAndClaim(achievementId, userValue, false, claimFromScratch);
		}

		public static IPromise<AchievementReward> IncrementUserValueAndClaim(string achievementId, int userValue)
		{
			return SendUserValueAndClaim(achievementId, userValue, true);
		}

		/// <summary>
		/// Updates the value locally, takes the thresholds now waiting for a reward, and unlocks
		/// their prizes in order, while the server send-and-claim request runs alongside. Any
		/// rejection in the chain is logged and passed on.
		/// </summary>
		private static IPromise<AchievementReward> SendUserValueAndClaim(string achievementId, int userValue, bool increment, bool claimFromScratch = false)
		{
			Achievement achievement = null;

			return GetOne(achievementId).Then((achievementValue) =>
			{
				achievement = achievementValue;
				return achievement.UpdateUserValueAndGetThresholds(userValue, increment, claimFromScratch);
			}).Then((waitingThresholdsRewards) =>
			{
				achievement.Save(false);
				
				// Sends the resulting absolute UserValue rather than the delta, so an increment is
				// first resolved locally.
				JSONObject parameters = new JSONObject
				{
					{"key", achievementId},
					{"value", achievement.UserValue}
				};
				
				// Pour les achievements
				DataLoader.GetOne<JSONObjectClass>("/achievements/send/claim", null, parameters).Then((result) =>
				{
					List<ShopProduct> products = new List<ShopProduct>(result.Data["products"].AsArray.ConvertIntoList<ShopProduct>());
					return Account.GetProfile().Then((selfUser) =>
					{
						// An empty profile object in the reply is treated as no user change, and
						// the profile from Account.GetProfile is used instead.
						SelfUser user = result.Data["profile"].Count == 0 ? selfUser : result.Data["profile"].AsObject.ConvertInto<SelfUser>();
						AchievementReward achievementReward = new AchievementReward(products, user);
						
						// User can be null when no value updated
						if (result.Data["profile"].Count != 0)
						{
							Account.UpdateUserData(achievementReward.User);
						}
						
						// ✅ Producs have to be updated even if no value for user
						ShopController.UpdateProducts(achievementReward.Products);

						return Promise<AchievementReward>.Resolved(achievementReward);
					});
				});

				// Rejects when no threshold is waiting; the server request above has already been
				// started by then.
				if (waitingThresholdsRewards.Count == 0)
				{
					return Promise<AchievementReward>.Rejected(new Exception("No waiting reward for this achievement : " + achievement.Name));
				}

				List<ShopProductRef> prizes = new List<ShopProductRef>();
				// Each waiting threshold gives up its token, contributes its prize and raises an
				// unlock event with its Max; two thresholds reached at once yield two prizes and
				// two events.
				foreach (AchievementThreshold waitingThresholdReward in waitingThresholdsRewards)
				{
					waitingThresholdReward.ClearActionToken();
					prizes.Add(waitingThresholdReward.Prize);
					GameEvents.AchievementUnlocked(achievement.Name, waitingThresholdReward.Max);
				}

				if (prizes.Count == 0)
				{
					return Promise<AchievementReward>.Rejected(new Exception("No reward for this achievement : " + achievement.Name));
				}
				
				
				
				// Save that we clear actionTokens
				achievement.Save(false);
				
				// Prizes are unlocked one after another through the shop with CURRENCY.NONE; the
				// products and the local profile form the reward.
				return ShopController.GetCatalogue().Then((shopCatalogue) =>
				{
					return ShopController.UnlockMultipleShopProductSequential(shopCatalogue, prizes, CURRENCY.NONE, null, 0);
				}).Then(shopProducts =>
				{
					return Promise<AchievementReward>.Resolved(new AchievementReward(new List<ShopProduct>(shopProducts), Account.GetMyLocalProfile()));
				});
			}).Catch((error) =>
			{
				// Logs any rejection from the steps above, then rejects again so the caller still
				// sees the failure.
				ShellLog.Log(ShellLog.LogSource.Achievements, error);
				return Promise<AchievementReward>.Rejected(error);
			});
		}

		/// <summary>
		/// One server request carries all values, while prizes are gathered locally one achievement
		/// at a time and then unlocked in sequence.
		/// </summary>
		public static IPromise<AchievementReward> SetUserValueAndClaimMultiple(Dictionary<string, int> achievements)
		{
			JSONObject parameters = new JSONObject
			{
				{ "data", JsonConvert.SerializeObject(achievements) }
			};
			
			// Pour les achievements
			DataLoader.GetOne<JSONObjectClass>("/achievements/send/claim/multiple", null, parameters).Then((result) =>
			{
				List<ShopProduct> products = new List<ShopProduct>();
				List<IPromise> promises = new List<IPromise>();
				foreach (ShopProduct product in result.Data["products"].AsArray.ConvertIntoList<ShopProduct>())
				{
					products.Add(product);
				}
				foreach (KeyValuePair<string, int> sentAchievement in achievements)
				{
					// For each sent key, the server's value replaces the local one and is saved;
					// keys missing from the reply leave that achievement unchanged.
					promises.Add(GetOne(sentAchievement.Key).Then(achievement =>
					{
						if (result.Data != null &&
						    result.Data["achievements"] != null &&
						    result.Data["achievements"].AsObject != null &&
						    result.Data["achievements"].AsObject[sentAchievement.Key] != null)
						{
							achievement.UpdateUserValueAndCheckReward(result.Data["achievements"].AsObject[sentAchievement.Key].AsInt, false);
							achievement.Save(false);
						}
					}));
				}

				// Profile and product updates wait until every achievement has applied its server
				// value.
				return Promise.All(promises).Then(() => Account.GetProfile().Then((selfUser) =>
				{
					SelfUser user = result.Data["profile"].Count == 0 ? selfUser : result.Data["profile"].AsObject.ConvertInto<SelfUser>();

					AchievementReward achievementReward = new AchievementReward(products, user);
						
					// User can be null when no value updated
					if (result.Data["profile"].Count != 0)
					{
						Account.UpdateUserData(achievementReward.User);
					}
						
					// ✅ Producs have to be updated even if no value for user
					ShopController.UpdateProducts(achievementReward.Products);

					return Promise<AchievementReward>.Resolved(achievementReward);
				}));
			});

			// The returned reward comes from the local chain only: prizes from all achievements,
			// gathered in dictionary order, then unlocked with no currency.
			return GetAchievementPrizesSequential(achievements).Then((prizes) =>
			{
				return ShopController.GetCatalogue().Then(
					// Events should have been load before
					(shopCatalogue) =>
						ShopController.UnlockMultipleShopProductSequential(
							shopCatalogue,
							prizes,
							CURRENCY.NONE
						)
				).Then(shopProducts =>
				{
					return Promise<AchievementReward>.Resolved(new AchievementReward(new List<ShopProduct>(shopProducts), Account.GetMyLocalProfile()));
				});
			});
		}

		/// <summary>
		/// Walks the dictionary by index recursively, accumulating prizes in one shared list; each
		/// step waits for the previous one, so local updates and unlock events follow key order.
		/// For {"a":5,"b":2} it handles index 0, then 1, and resolves at index 2 with every prize
		/// found.
		/// </summary>
		private static IPromise<List<ShopProductRef>> GetAchievementPrizesSequential(
			Dictionary<string, int> achievements,
			List<ShopProductRef> prizes = null,
			int index = 0)
		{
			if (prizes == null)
			{
				prizes = new List<ShopProductRef>();
			}
			
			// Stop condition; an empty dictionary resolves at once with an empty list.
			if (index >= achievements.Count)
			{
				return Promise<List<ShopProductRef>>.Resolved(prizes);
			}
			
			Achievement achievement = null;

			// An id that GetOne cannot find rejects here and so rejects the whole walk.
			return GetOne(achievements.Keys.ElementAt(index)).Then((achievementValue) =>
			{
				achievement = achievementValue;
				// Values are applied as absolute values, with claimFromScratch off.
				return achievement.UpdateUserValueAndGetThresholds(achievements.Values.ElementAt(index), false, false);
			}).Then((waitingThresholdsRewards) =>
			{
				achievement.Save(false);

				// An achievement with no waiting threshold is logged and skipped rather than
				// rejected, so the remaining ones are still processed.
				if (waitingThresholdsRewards.Count == 0)
				{
					ShellLog.Log(ShellLog.LogSource.Achievements, new Exception("No reward for achievement " + achievement.Name));
					
					return GetAchievementPrizesSequential(achievements, prizes, index + 1);
				}

				foreach (AchievementThreshold waitingThresholdReward in waitingThresholdsRewards)
				{
					waitingThresholdReward.ClearActionToken();
					prizes.Add(waitingThresholdReward.Prize);
					GameEvents.AchievementUnlocked(achievement.Name, waitingThresholdReward.Max);
				}

				if (prizes.Count == 0)
				{
					ShellLog.Log(ShellLog.LogSource.Achievements, new Exception("No reward for achievement " + achievement.Name));
					return GetAchievementPrizesSequential(achievements, prizes, index + 1);
				}
				
				achievement.Save(false);

				return GetAchievementPrizesSequential(achievements, prizes, index + 1);
			});
		}
	}
}
