/*
 * Holds an application's settings read from a JSON object and writes them back out. Init reads
 * each field from the JSON and, when a key is missing, either keeps the value already set or uses
 * a derived default. The parameterless constructor seeds VersionNumber from the running Unity
 * build so that fallback has a value. Every entry under "modules" is copied into ModulesConfig.
 * ToJSON writes the fields back, with OrgSlug under "orgSlug" and the daily reward under a
 * top-level "daily_reward" key. GetAndroidVersionCode packs the version and build number into one
 * integer.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.DailyRewards.Model;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.Unity;

namespace AlreNor.Services.GamingCloud
{
	public class Application : JSONBasedClass
	{
		public string Name
		{
			get;
			private set;
		}

		public string Slug
		{
			get;
			private set;
		}

		public string IconURL
		{
			get;
			private set;
		}

		public string OrgSlug
		{
			get;
			private set;
		}

		public string iOSAppId
		{
			get;
			private set;
		}

		public string AndroidAppId
		{
			get;
			private set;
		}

		public string VersionNumber
		{
			get;
			private set;
		}

		public int BuildNumber
		{
			get;
			private set;
		}

		public string KeyStoreName
		{
			get;
			set;
		}

		public string KeyStorePass
		{
			get;
			set;
		}

		public JSONObject LiveOps
		{
			get;
			private set;
		}

		public DailyRewardConfig DailyReward
		{
			get;
			private set;
		}

		public Dictionary<string,JSONObject> ModulesConfig
		{
			get;
			private set;
		}
		
		#region constructors

		public Application()
		{
			VersionNumber = UnityEngine.Application.version;
			// The dictionary must exist before Init runs, because Init clears it rather than
			// creating it.
			ModulesConfig = new Dictionary<string, JSONObject>();

		}

		public Application(JSONObject json) : this()
		{
			Init(json);
		}

		#endregion

		#region init

		public override void Init(JSONObject json)
		{
			// A null input is treated as an empty object, so the fields that have fallbacks take
			// them.
			if (json == null)
				json = new JSONObject();

			Name = json["name"];
			Slug = json["slug"];
			IconURL = json["icon_url"];
			// The nested organization slug wins, and the flat "orgSlug" key that ToJSON writes is
			// read only when the nested one is absent.
			OrgSlug = json["organization"] != null && json["organization"]["slug"] != null
				? json["organization"]["slug"]
				: json["orgSlug"];
			// For these four fields a missing key keeps the current value, and only a null current
			// value gets the default. For example, with OrgSlug "acme", Slug "game" and no
			// androidAppId key, a fresh instance gets "com.acme.game", so OrgSlug must be assigned
			// first.
			iOSAppId = json["iosAppId"] != null ? json["iosAppId"].AsString : iOSAppId ?? string.Empty;
			AndroidAppId = json["androidAppId"] != null ? json["androidAppId"].AsString : AndroidAppId ?? "com." + OrgSlug + "." + Slug;
			VersionNumber = json["versionNumber"] != null ? json["versionNumber"].AsString : VersionNumber ?? "0.0.1";
			BuildNumber = json["buildNumber"] != null ? json["buildNumber"].AsInt : BuildNumber;
			// Unlike the fields above, a missing keystore or liveOps key resets the value instead
			// of keeping the previous one.
			KeyStoreName = json["keystoreName"] != null ?  json["keystoreName"].AsString : string.Empty;
			KeyStorePass = json["keystorePass"] != null ? json["keystorePass"].AsString : string.Empty;
			LiveOps = json["liveOps"] != null ? json["liveOps"].AsObject : new JSONObject();

			// DailyReward is replaced only when the entry is present, so a missing entry leaves
			// any earlier config in place.
			if (json["modules"] != null && json["modules"]["daily_reward"] != null)
				DailyReward = new DailyRewardConfig(json["modules"]["daily_reward"].AsObject);

			// Cleared first so that re-initialising drops modules absent from the new JSON.
			ModulesConfig.Clear();
			if (json["modules"] != null)
				foreach (var key in json["modules"].AsObject.Keys)
				{
					ModulesConfig[key] = json["modules"].AsObject[key].AsObject;
				}
		}

		#endregion

		#region output

		public override JSONObject ToJSON()
		{
			var json = new JSONObject();
			json.Add("name", Name);
			json.Add("slug", Slug);
			json.Add("orgSlug", OrgSlug);
			json.Add("iosAppId", iOSAppId);
			json.Add("androidAppId", AndroidAppId);
			json.Add("versionNumber", VersionNumber);
			json.Add("buildNumber", BuildNumber);
			json.Add("icon_url", IconURL);
			json.Add("keystoreName", KeyStoreName);
			json.Add("keystorePass", KeyStorePass);
			json.Add("modules", ModulesConfig.ConvertToJSON());
			json.Add("liveOps", LiveOps);
			json.Add("daily_reward", DailyReward);
			return json;
		}

		public void UpdateUnitySetting()
		{
		}
		#endregion

		/// <summary>
		/// Uses the slug as the page index whatever key is passed.
		/// </summary>
		public override string GetPageIndex(string pageIndexKey = "")
		{
			return Slug;
		}

		/// <summary>
		/// Packs "M.m.b" as M*1000000 + m*10000 + b*100 + BuildNumber. For example, "1.2.3" with
		/// build 4 gives 1020304. Any part count other than three throws, and a part that is not an
		/// integer makes Int32.Parse throw.
		/// </summary>
		public int GetAndroidVersionCode()
		{
			var versionNumbers = VersionNumber.Split('.');
			if (versionNumbers.Length != 3)
				throw new System.SystemException("Your Version Number should be M.m.b (3 digits).");
			return 
				System.Int32.Parse(versionNumbers[0]) * 1000000
				+ System.Int32.Parse(versionNumbers[1]) * 10000
				+ System.Int32.Parse(versionNumbers[2]) * 100 
				+ BuildNumber;
		}
		
	}
}
