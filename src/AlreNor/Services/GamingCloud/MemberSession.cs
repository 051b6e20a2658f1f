/*
 * Stores one environment's member id, token and device id. It reads its start state from the data
 * cache and writes it back on every Open, Close or Save, keyed by its Environment.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using UnityEngine;

namespace AlreNor.Services.GamingCloud
{
    public class MemberSession : JSONBasedClass
    {
        private const string CACHE_KEY = "MEMBER_SESSION";

        public string DeviceId { get; private set; }
        public string Id { get; private set; }
        public string Token { get; private set; }
        public WorkspaceSettings.ENVIRONMENT Environment { get; private set; }
        public bool IsOpen { get { return Id != null && Token != null; } }

        /// <summary>
        /// Without an environment argument, Environment keeps the enum's default value and the
        /// cache is read without an environment argument.
        /// </summary>
        public MemberSession()
        {
            Init(DataCache.GetJSONObject(CACHE_KEY));
        }

        public MemberSession(WorkspaceSettings.ENVIRONMENT environment)
        {
            Environment = environment;
            Init(DataCache.GetJSONObject(CACHE_KEY, environment: environment));
        }

        public override void Init(JSONObject json)
        {
            if (json == null)
                json = new JSONObject();
            Id = json["id"];
            Token = json["token"];
            // A missing deviceId falls back to "ADMIN_" plus the Unity device identifier, so Open
            // with data lacking one replaces any stored device id.
            if (json.Has("deviceId"))
            {
                DeviceId = json["deviceId"];
            }
            else
            {
                DeviceId = "ADMIN_" + SystemInfo.deviceUniqueIdentifier;
            }
        }

        public override JSONObject ToJSON()
        {
            var json = new JSONObject();
            // Null fields are left out, so a closed session saves only its device id.
            if (Id != null)
                json["id"] = Id;
            if (Token != null)
                json["token"] = Token;
            if (DeviceId != null)
                json["deviceId"] = DeviceId;
            return json;
        }

        public void Open(JSONObject json)
        {
            Init(json);
            Save();
        }

        public void Close()
        {
            // Only the credentials are cleared; the device id survives and the closed state is
            // saved.
            Id = null;
            Token = null;
            Save();
        }

        public void Save()
        {
            DataCache.CacheOne<MemberSession>(CACHE_KEY, this, keepOnLogout: true, environment: Environment);
        }
    }
}
