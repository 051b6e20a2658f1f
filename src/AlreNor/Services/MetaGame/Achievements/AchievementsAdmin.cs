using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using RSG;

namespace AlreNor.Services.MetaGame.Achievements
{
    /// <summary>
    ///     Achievements Administration Service
    /// </summary>
    /// <description> Performs all operations with the Achievements module for the admin </description>
    public static class AchievementsAdmin
    {
        /// <summary>
        ///     Gets all the achievements and converts them into AchievementsCatalogue.
        /// </summary>
        /// <param name="forceReset">Overwrite the already loaded achievements if true.</param>
        /// <example>
        ///     <code>
        ///       Achievements.GetAll().Then(myAchievements => {
        ///         Debug.Log("Loaded my achievements: " + myAchievements);
        ///       });
        /// </code>
        /// </example>
        /// <returns>Returns a promise containing the list</returns>
        public static IPromise<AchievementsCatalogue> GetAll(bool forceReset = false)
        {
            return AchievementsSDK.GetAll(true, forceReset);
        }

        public static IPromise<AchievementsCatalogue> Update(JSONObject achievementsJson)
        {
            return DataLoader.GetOne<JSONObjectClass>(
                route: "/admin/application/module/update",
                dataKey: null,
                parameters: achievementsJson,
                adminUse: true,
                nbCacheTime: 3,
                timeUnit: TIME_UNIT.Hours).Then(category =>
                {
                    return GetAll(forceReset: true);
                });
        }
    }
}
