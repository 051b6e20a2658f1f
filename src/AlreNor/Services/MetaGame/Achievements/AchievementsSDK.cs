/*
 * Thin entry points over AchievementsCatalogue.Get; both pass isAdmin through, and Init adds a
 * true third argument that GetAll leaves at its default.
 */
using AlreNor.Services.MetaGame.Achievements.Model;
using RSG;

namespace AlreNor.Services.MetaGame.Achievements
{
	public static class AchievementsSDK
	{
		public static IPromise<AchievementsCatalogue> Init(bool isAdmin)
		{
			return AchievementsCatalogue.Get(isAdmin, false, true);
		}
		
		public static IPromise<AchievementsCatalogue> GetAll(bool isAdmin, bool forceReset = false)
		{
			return AchievementsCatalogue.Get(isAdmin, forceReset);
		}
	}
}
