/*
 * Reads typed values from the selected application's LiveOps JSON object. Each getter returns a
 * promise that resolves to the stored value, or to the caller's default when the key is absent.
 * Every getter goes through GetAll, so each lookup asks ApplicationController for the selected
 * application again, passing true.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.GamingCloud;
using RSG;

namespace AlreNor.Services.DevTools
{
    public static class LiveOps
    {
        public static IPromise<JSONObject> GetAll()
        {
            return ApplicationController.GetSelectedApplication(true).Then(app => app.LiveOps);
        }

        public static IPromise<int> GetInt(string key, int defaultValue)
        {
            return GetAll().Then(liveops => liveops[key] != null ? liveops[key].AsInt : defaultValue);
        }

        public static IPromise<float> GetFloat(string key, float defaultValue)
        {
            return GetAll().Then(liveops => liveops[key] != null ? liveops[key].AsFloat : defaultValue);
        }

        public static IPromise<bool> GetBool(string key, bool defaultValue)
        {
            return GetAll().Then(liveops => liveops[key] != null ? liveops[key].AsBool : defaultValue);
        }

        public static IPromise<string> GetString(string key, string defaultValue)
        {
            // A key that is present but has no string value also falls back to the default.
            return GetAll().Then(liveops => liveops[key] != null && liveops[key].AsString != null ? liveops[key].AsString : defaultValue);
        }

        public static IPromise<JSONObject> GetJsonObject(string key, JSONObject defaultValue = null)
        {
            return GetAll().Then(liveops => liveops[key].AsObject != null ? liveops[key].AsObject : defaultValue);
        }

        public static IPromise<JSONArray> GetJsonArray(string key, JSONArray defaultValue = null)
        {
            return GetAll().Then(liveops => liveops[key].AsArray != null ? liveops[key].AsArray : defaultValue);
        }
    }
}
