/*
 * Shows the native rate prompt until the player rates or declines. After that, a saved flag makes
 * later calls reject without showing it.
 */
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.ExternalServices.Analytics;
using RSG;
using System;
using UnityEngine;
using UnityEngineApplication = UnityEngine.Application;

namespace AlreNor.Services.MetaGame.Rating
{
	public static class RatingPopUp
	{
		public static IPromise<MESSAGE_STATE> ShowRatePopUp(string title, string message, string location)
		{
			// The popup event is recorded before the saved flag is checked, so it is logged even
			// when the call rejects.
			PopupEvents.ShowRatingPopUp(location);

			var rateUs = new NativeRateUS(title, message);

			rateUs.SetAppLink("https://play.google.com/store/apps/details?id=" + UnityEngineApplication.identifier); 
			if (!DataSave.Get<bool>("alreadyRatedApp", false))
			{
				return rateUs.InitRateUS().Then(status =>
				{
					// Any other status leaves the flag unset, so the prompt can appear again.
					if (status == MESSAGE_STATE.RATED || status == MESSAGE_STATE.DECLINED)
					{
						DataSave.Set<bool>("alreadyRatedApp", true);
					}
					return Promise<MESSAGE_STATE>.Resolved(status);

				});
			}
			else
			{
				return Promise<MESSAGE_STATE>.Rejected(new Exception("Already rated app."));
			}
			
			
		}
	}
}
