/*
 * Reads and updates the daily reward configuration of the currently selected application,
 * returning both results as promises so callers chain on them. Update posts the new settings, then
 * resolves through Get with forceReset set.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.MetaGame.DailyRewards.Model;
using RSG;

namespace AlreNor.Services.MetaGame.DailyRewards
{
    public class DailyRewardAdmin
    {
        public static IPromise<DailyRewardConfig>Get(bool forceReset = false)
        {
            return GamingCloud.ApplicationController.GetSelectedApplication()
                .Then(selectedApplication =>
                {
                    // The selected application's slug is the key passed to GetOne.
                    var slug = selectedApplication.Slug;
                    return GamingCloud.ApplicationController.GetOne(
                        slug, 
                        forceReset: forceReset); 
                }).Then(application =>
                {
                    return application.DailyReward;
                });
        }
        
        
        public static IPromise<DailyRewardConfig>Update(JSONObject dailyRewardsJson)
        {
            return DataLoader.GetOne<JSONObjectClass>("/admin/application/module/update", null,
                dailyRewardsJson, adminUse: true)
                .Then(dailyRewards =>
                {
                    // The update response is discarded; the returned config comes from repeating
                    // the selected-application lookup.
                    return Get(forceReset: true);
                });
        }
    }
}
