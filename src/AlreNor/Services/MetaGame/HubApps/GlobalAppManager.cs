/*
 * Fetches the hub's application list from the server and splits it in two: the entry whose slug
 * matches the running application, and every other valid entry. Both are cached in static fields.
 * GetThisApp and GetOtherApps return the cached value when it is set; otherwise they run InitApps
 * and then read the field it filled.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.CrossPromotion;
using RSG;
using System.Collections.Generic;

namespace AlreNor.Services.MetaGame.HubApps
{
	public static class GlobalAppManager
	{
		private static List<CrossPromotionModel> apps;
		private static CrossPromotionModel thisApp;

		public static IPromise<CrossPromotionModel> GetThisApp(string prefix = "")
		{

			// If no server entry matched this app's slug, thisApp stays null, so every call to
			// GetThisApp goes back to the server.
			if (thisApp != null)
				return Promise<CrossPromotionModel>.Resolved(thisApp);

			return InitApps().Then(res =>
			{
				return thisApp;
			});
		}

		public static IPromise<List<CrossPromotionModel>> GetOtherApps(string prefix = "")
		{
			if (apps != null)
				return Promise<List<CrossPromotionModel>>.Resolved(apps);

			return InitApps().Then(res =>
			{
				return apps;
			});
		}

		private static IPromise<bool> InitApps()
		{
			var request = new JSONObject();
			request.Add("prefix", "PeldeLix");

			return RequestHandler.Post ("/application/get/hub", request, true).Then (response => {

				// The list is replaced, not appended to, on each fetch, and entries that fail
				// InitWithCheck are dropped.
				apps = new List<CrossPromotionModel> ();

				var applications = response.Data["applications"].AsArray;

				for (int i = 0; i < applications.Count; i++)
				{
					var application = new CrossPromotionModel();
					if (application.InitWithCheck(applications[i].AsObject))
					{
						if (application.Slug == ApplicationController.Application.Slug)
						{
							thisApp = application;
						}
						else
						{
							apps.Add(application);
						}
					}
				}

				return true;
			});			
		}
	}
}
