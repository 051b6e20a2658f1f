/*
 * Keeps one A/B test group index per test key for this player and returns the configuration for
 * that group. GetMyConfig fetches the test definition through LiveOps and uses a server-provided
 * GROUP if there is one. Otherwise it reuses the group stored locally, or draws a new group by
 * weight or uniformly. It then saves every stored assignment to DataCache, sends an analytics
 * event named after the group letter, and resolves with the entry of CONFIGS at that index. The
 * static instance loads the saved assignments when the type is first used.
 */
using RSG;
using System;
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.UI.UltimateConsole;

namespace AlreNor.Services.DevTools
{
    public class ABTesting
    {
        /// <summary>
        /// Built at type initialization, so the constructor's cache read runs before the first
        /// GetMyConfig call touches AbGroups.
        /// </summary>
        static ABTesting Instance = new ABTesting();

        const string CACHE_KEY_AB_GROUP = "ABTestGroup";

        /// <summary>
        /// Test key to zero-based group index; the same index selects the entry in CONFIGS and the
        /// letter in GetGroupLetter.
        /// </summary>
        Dictionary<string, int> AbGroups;

        public ABTesting()
        {
            AbGroups = new Dictionary<string, int>();

            JSONObject abGroup = DataCache.GetJSONObject(CACHE_KEY_AB_GROUP);
            if (abGroup != null)
            {
                foreach (string abKey in abGroup.Keys)
                {
                    // Each cached JSON value is read as an int group index; a duplicate key would
                    // make Add throw.
                    AbGroups.Add(abKey, abGroup[abKey]);
                }
            }
        }

        public static IPromise<JSONObject> GetMyConfig(string key)
        {
            return LiveOps.GetJsonObject(key).Then(abConfig =>
            {
                // A missing test definition rejects the promise instead of resolving with null.
                if (abConfig == null)
                {
                    return Promise<JSONObject>.Rejected(new Exception("No data for ab " + key));
                }

                int myGroup;

                // Player already have a group
                if (abConfig.Has("GROUP") && abConfig["GROUP"] != -1)
                {
                    myGroup = abConfig["GROUP"];
                    Instance.AbGroups[key] = myGroup;
                }
                // Check if player have a group
                else if (!Instance.AbGroups.TryGetValue(key, out myGroup)
                    && abConfig["CONFIGS"] != null
                    )
                {
                    Random rand = new Random();

                    //Draw a config in the list with probability described in RANDOM_CONFIGS
                    if (abConfig.Has("RANDOM_CONFIGS") && abConfig["RANDOM_CONFIGS"].Count == abConfig["CONFIGS"].Count)
                    {
                        int probArrayTotalWeight = 0;
                        JSONArray probArray = abConfig["RANDOM_CONFIGS"].AsArray;
                        for (int i = 0; i < probArray.Count; i++)
                        {
                            probArrayTotalWeight += probArray[i].AsInt;
                        }
                        // Example: weights [1,3] give a total of 4, so rnd is 0 to 3.
                        int rnd = rand.Next(probArrayTotalWeight);

                        myGroup = -1;
                        // Subtracts weights until rnd goes negative; rnd 0 stops at group 0
                        // (0-1=-1), while rnd 1, 2 or 3 pass group 0 and stop at group 1, so group
                        // 1 gets 3 chances in 4.
                        while (myGroup + 1 < probArray.Count && rnd >= 0)
                        {
                            myGroup++;
                            rnd -= probArray[myGroup].AsInt;
                        }
                    }
                    //Draw a config in the list with uniform probability
                    else
                    {
                        myGroup = rand.Next(abConfig["CONFIGS"].Count);
                    }

                    Instance.AbGroups[key] = myGroup;
                }
                // Rejects when the chosen index has no config entry.
                if (abConfig["CONFIGS"] == null || abConfig["CONFIGS"][myGroup] == null)
                {
                    return Promise<JSONObject>.Rejected(new Exception($"No configuration found for group {myGroup}"));
                }

                JSONObject myConfigs = abConfig["CONFIGS"][myGroup].AsObject;

                JSONObject abGroupToSave = new JSONObject();

                // The whole dictionary is rewritten to the cache, so assignments for other test
                // keys are kept too.
                foreach (KeyValuePair<string, int> abValues in Instance.AbGroups)
                {
                    abGroupToSave.Add(abValues.Key, abValues.Value);
                }
                // Sent on every successful call; for example key "shop" with group 1 gives
                // "ABTEST_shop_B".
                AnalyticsCenter.SendEvent("ABTEST_" + key + "_" + ABTesting.GetGroupLetter(myGroup), AnalyticsCenter.PROVIDERS.FIREBASE | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS);
                DataCache.CacheJSONObject(CACHE_KEY_AB_GROUP, abGroupToSave);
                return Promise<JSONObject>.Resolved(myConfigs);
            });

        }

        /// <summary>
        /// Maps 0 to "A" through 25 to "Z"; index 26 or higher logs an error and returns "OTHER".
        /// </summary>
        private static string GetGroupLetter(int index)
        {
            if (index >= 26)
            {
                ShellLog.LogError(ShellLog.LogSource.ABTesting, "ABTesting : Their is more than 26 groups defined in one ab test key");
                return "OTHER";
            }

            char[] lettersArray = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
            return lettersArray[index].ToString();
        }
    }
}
