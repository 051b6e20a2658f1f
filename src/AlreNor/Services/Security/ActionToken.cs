/*
 * Represents an action token made of an action id, optional data, a creation timestamp and a fresh
 * GUID token. It serialises to and from JSON under the same four keys. Both data-taking
 * constructors go through Init, so creation and loading share one parsing path. user_token_id
 * combines the current session id with the action id.
 */
using System;
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame;
using AlreNor.Services.DevTools.Cache;

namespace AlreNor.Services.Security
{
    public class ActionToken : JSONBasedClass
    {

        public string action_token { get; private set; }
        public string action_id;
        public JSONObject data;
        public double date;

        public string user_token_id
        {
            get
            {
                // No separator comes before the suffix: session "42" with action "buy" gives
                // "42_buyaction_token". With no session, the null Id concatenates as empty, giving
                // "_buyaction_token".
                return Session.Instance.Id + "_" + action_id + "action_token";
            }
        }

        public ActionToken(string actionId, JSONObject data = null)
        {
            JSONObject json = new JSONObject();
            json.Add("data", data);
            json.Add("action_id", actionId);
            json.Add("date", DataCache.GetTimeStamp());
            // Each new token gets a new random GUID, so two tokens for the same action differ.
            json.Add("action_token", Guid.NewGuid().ToString());
            Init(json);
        }

        public ActionToken(JSONObject data)
        {
            Init(data);
        }

        /// <summary>
        /// All fields stay null or 0 until Init is called.
        /// </summary>
        public ActionToken()
        {
        }

        public override void Init(JSONObject json)
        {
            action_token = json["action_token"].AsString;
            action_id = json["action_id"].AsString;
            data = json["data"].AsObject;
            date = json["date"].AsDouble;
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();
            json.Add("data", data);
            json.Add("action_id", action_id);
            json.Add("date", date);
            json.Add("action_token", action_token);
            return json;
        }
    }
}
