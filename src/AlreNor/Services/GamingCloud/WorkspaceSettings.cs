using System;
using System.Collections.Generic;
using System.IO;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Tools.Unity;
using RSG;

namespace AlreNor.Services.GamingCloud
{
    /// <summary>
    /// Settings of the workspace: the environment the build talks to, the server of each environment
    /// and the request timeout. They ship in StreamingAssets/workspace_settings.json.
    /// </summary>
    public class WorkspaceSettings : JSONBasedClass
    {
        public enum ENVIRONMENT
        {
            LOCAL,
            STAGE,
            PRODUCTION
        }

        public const string CACHE_KEY = "WORKSPACE_SETTINGS";
        public const string FILE_PATH = "workspace_settings.json";

        private static ENVIRONMENT? _environment;

        private readonly Dictionary<ENVIRONMENT, string> _urls = new Dictionary<ENVIRONMENT, string>();

        public ENVIRONMENT Environment { get; private set; }
        public string BuildTeamName { get; private set; }
        public int Port { get; private set; }
        public int RequestTimeout { get; private set; }

        public WorkspaceSettings()
        {
        }

        public WorkspaceSettings(JSONObject json)
        {
            Init(json);
        }

        public static IPromise<WorkspaceSettings> Get()
        {
            var settings = DataCache.GetOne<WorkspaceSettings>(CACHE_KEY);
            if (settings != null)
                return Promise<WorkspaceSettings>.Resolved(settings);

            return StreamingAssets.GetObject(FILE_PATH).Then(json =>
            {
                settings = new WorkspaceSettings(json);
                DataCache.CacheOne(CACHE_KEY, settings);
                return settings;
            });
        }

        /// <summary>
        /// The environment of this build. DataCache builds every key with it, so it is read straight
        /// from the file (once), never through DataCache. Without the file the build is production.
        /// </summary>
        public static ENVIRONMENT GetEnvironment()
        {
            if (_environment == null)
            {
                string path = UnityEngine.Application.streamingAssetsPath + "/" + FILE_PATH;
                _environment = File.Exists(path)
                    ? new WorkspaceSettings(JSONNode.Parse(File.ReadAllText(path))[0].AsObject).Environment
                    : ENVIRONMENT.PRODUCTION;
            }
            return _environment.Value;
        }

        /// <summary>
        /// Base URL of the server of the given environment (the build's own when null).
        /// </summary>
        public string GetUrl(ENVIRONMENT? environment)
        {
            return _urls[environment ?? GetEnvironment()] + ":" + Port;
        }

        public override void Init(JSONObject json)
        {
            Environment = (ENVIRONMENT)Enum.Parse(typeof(ENVIRONMENT), json["environment"].AsString);
            BuildTeamName = json["build_team_name"];
            Port = json["port"].AsInt;
            RequestTimeout = json["request_timeout"].AsInt;

            _urls.Clear();
            JSONObject urls = json["urls"].AsObject;
            foreach (string key in urls.Keys)
            {
                _urls[(ENVIRONMENT)Enum.Parse(typeof(ENVIRONMENT), key)] = urls[key];
            }
        }

        public override JSONObject ToJSON()
        {
            var urls = new JSONObject();
            foreach (var pair in _urls)
            {
                urls.Add(pair.Key.ToString(), pair.Value);
            }

            return new JSONObject
            {
                { "environment", Environment.ToString() },
                { "port", Port },
                { "request_timeout", RequestTimeout },
                { "urls", urls }
            }.SafeAccumulate("build_team_name", BuildTeamName);
        }
    }
}
