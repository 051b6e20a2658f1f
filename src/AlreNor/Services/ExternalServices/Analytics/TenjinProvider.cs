/*
 * Passes AnalyticsCenter events to the Tenjin instance set on this component, and always reports
 * itself ready.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Analytics
{
	public class TenjinProvider: MonoBehaviour, IAnalyticsProvider
	{
		public BaseTenjin TenjinInstance;

		static readonly string API_KEY = "YOUR_TENJIN_API_KEY";

		public bool IsReady
		{
			get
			{
				return true;
            }
		}

		private void Start()
		{
		}

		void IAnalyticsProvider.Init()
		{
			TenjinInstance = Tenjin.getInstance(API_KEY);
		}

		/// <summary>
		/// Only a "value" parameter is passed on, as text; all other parameters are dropped, and
		/// without one the bare event name is sent.
		/// </summary>
		public void SendEvent(string key, Dictionary<string, object> parameters = null)
		{

			if (parameters != null && parameters.ContainsKey("value"))
			{
				TenjinInstance.SendEvent(key, parameters["value"].ToString());
			}
			else
			{
				TenjinInstance.SendEvent(key);
			}
		}

		void OnApplicationPause(bool pause)
		{
		}
	}
}
