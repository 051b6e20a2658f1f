/*
 * Binds one cross-promotion entry to a list row. Once the model's icon loads, the row shows it and
 * wires the button to log a click event to six analytics providers and then open the entry's link.
 */
using UnityEngine;
using AlreNor.Services.MetaGame.CrossPromotion;
using UnityEngine.UI;
using AlreNor.Services.ExternalServices.Analytics;
using System.Collections.Generic;

namespace AlreNor.Services.MetaGame.HubApps
{
	public class AppLineBehaviour : MonoBehaviour
	{
		[SerializeField]
		private Image Icon;
		[SerializeField]
		private Button button;
		
		public void Init(CrossPromotionModel model)
		{
			// The click listener is attached only after the icon promise resolves, so until then
			// the button does nothing.
			model.GetIcon().Then(sprite => 
			{
				Icon.sprite = sprite;
				button.onClick.AddListener(delegate
				{
					string message = "HUB_APP_CLICKED";
					var parameters = new  Dictionary<string,object>(){{"APP_NAME", model.Name},{ "TYPE",model.AdsType}};
					AnalyticsCenter.SendEvent(message, parameters,
						AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL |
						AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
					Application.OpenURL(model.Links.GetURL());
				});
			});		
		}
	}
}
