/*
 * Keeps the login session as a lazily created singleton persisted as JSON under "UserSession". The
 * first access loads it from the cache, and IsOpen simply means Id is not null. Init fills the
 * fields from JSON, falls back to the system device identifier, and saves unless it is loading
 * from the cache. Close clears Id and Token and saves, which is how logout ends the session.
 */
using UnityEngine;
using AlreNor.Services.Security;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools;
using AlreNor.Libs.JSON;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.MetaGame
{
	public class Session : JSONBasedClass
	{
		const string CACHE_KEY = "UserSession";
		static Session _instance;
	      
		public string DeviceId { get; private set; }
		public string Id { get; private set; }
		public string Token { get; private set; }
		public string Now { get; private set; }
		public bool IsAnonymous { get; private set; }

		public bool IsOpen
		{
			get
			{
				return Id != null;
			}
		}

		public static Session Instance
		{
			get
			{
				if (_instance == null)
					_instance = new Session();
				return _instance;
			}
		}

	    Session()
	    {
			// isReload is true here, so loading from the cache does not write the same data
			// straight back.
			Init (DataCache.GetJSONObject (CACHE_KEY, false), true);
	    }
	       
	    public override void Init(JSONObject json)
	    {
	    	Init (json, false);
	    }

		private void Init(JSONObject json, bool isReload)
		{
	        // With no cached JSON the session is anonymous with null Id and Token, so it is
	        // closed. An explicit "isAnonymous" key overrides this.
	        IsAnonymous = json == null;
	        if (json == null)
	            json = new JSONObject();

			Id = json ["id"];
			Token = json ["token"];
			Now = json ["now"];

			if (json.Has("isAnonymous"))
			{
				IsAnonymous = json["isAnonymous"].AsBool;
			}

			if(json.Has("deviceId"))
			{
				DeviceId = json ["deviceId"];
			}
			else
			{
				// Once saved, the session keeps this identifier, because later loads find
				// "deviceId" in the cached JSON.
				DeviceId = SystemInfo.deviceUniqueIdentifier;
			}

			// The public Init, used for new session data, persists the data at once.
			if (!isReload)
	        	Save ();
		}
	       
	    public override JSONObject ToJSON()
		{
			JSONObject json = new JSONObject();
			json.Accumulate("deviceId", DeviceId)
				.Accumulate("id", Id)
				.Accumulate("token", Token)
				.Accumulate("now", Now)
				.Accumulate("isAnonymous", IsAnonymous);
			return json;
		}
	       
	    public void Save()
		{
			DataCache.CacheJSONObject(CACHE_KEY, ToJSON(), -1, TIME_UNIT.Hours);
	    }
	       
	    public void Close()
		{
			// Only Id and Token are cleared. DeviceId, Now and IsAnonymous stay in the saved
			// session.
			Id = null;
			Token = null;
			Save();
		}


		public override string ToString()
		{
			return string.Format("[Session: DeviceId={0}, Id={1}, Token={2}, Now={3}, IsAnonymous={4}, IsOpen={5}]", DeviceId, Id, Token, Now, IsAnonymous, IsOpen);
		}
	}
}
