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
                return Session.Instance.Id + "_" + action_id + "action_token";
            }
        }

        public ActionToken(string actionId, JSONObject data = null)
        {
            JSONObject json = new JSONObject();
            json.Add("data", (JSONNode)data);
            json.Add("action_id", (JSONNode)actionId);
            json.Add("date", (JSONNode)DataCache.GetTimeStamp());
            json.Add("action_token", (JSONNode)Guid.NewGuid().ToString());
            Init(json);
        }

        public ActionToken(JSONObject data)
        {
            Init(data);
        }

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
            json.Add("data", (JSONNode)data);
            json.Add("action_id", (JSONNode)action_id);
            json.Add("date", (JSONNode)date);
            json.Add("action_token", (JSONNode)action_token);
            return json;
        }
    }
}
