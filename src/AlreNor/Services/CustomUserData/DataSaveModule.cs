/*
 * Persists small per-user state objects through DataCache as JSON. The abstract base holds cache
 * lifetime settings, calls Reset from its constructor so each subclass starts from defaults, and
 * offers Restore to rebuild from a cached JSONObject and Cache to write ToJSON back. Subclasses
 * supply Reset, Init and ToJSON for a free-form key/value bag, a single no-ads flag, and a current
 * score with best scores per rank id. Save hands the module to UserDataSaver.
 */
using System;
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using RSG;

namespace AlreNor.Services.CustomUserData {
    [Obsolete("DataSaveModule Module has been deprecated. Please use the DataSave module")]
    public abstract class DataSaveModule : JSONBasedClass {
        /// <summary>
        /// Cache lifetime passed to DataCache with TimeUnit; the subclasses here pass -1, which
        /// DataCache documents as forever.
        /// </summary>
        private long Delay;
        private TIME_UNIT TimeUnit;
        private bool KeepOnLogout;

        protected DataSaveModule (long delay, TIME_UNIT timeUnit, bool keepOnLogout) {
            this.Delay = delay;
            this.TimeUnit = timeUnit;
            this.KeepOnLogout = keepOnLogout;
            // Reset is virtual and runs before the subclass constructor body, so overrides must
            // not rely on state set there; subclass field initializers have already run.
            this.Reset();
        }

        public virtual void Reset () {
        }

        protected void Save () {
            UserDataSaver.Cache(this);
        }

        public void Restore (string key, bool forceReset = false) {
            // forceReset is passed through to DataCache unchanged.
            var json = DataCache.GetJSONObject(key, forceReset);
            // With nothing cached the module keeps its current values.
            if (json == null) {
                return;
            }
            // Reset runs before Init so fields that Init does not set return to their defaults.
            this.Reset();
            Init(json);
        }

        public void Cache (string key) {
            DataCache.CacheJSONObject(key, ToJSON(), Delay, TimeUnit, KeepOnLogout);
        }

        internal virtual IPromise<bool> CustomInit () {
            return Promise<bool>.Resolved(true);
        }
    }
    public class GlobalSaveModule : DataSaveModule {
        internal JSONObject values;

        public GlobalSaveModule () : base(-1, TIME_UNIT.Milliseconds, false) {
        }

        internal void Set (string key, JSONNode value) {
            // A null value is ignored rather than stored.
            if (value != null)
                this.values.Add(key, value);
        }

        internal JSONNode Get (string key, JSONNode defaultValue) {
            if (!this.values.Has(key))
                return defaultValue;
            else
                return this.values[key];
        }

        internal bool HasKey (string key) {
            return this.values.Has(key);
        }

        internal void DeleteKey (string key) {
            if (key != null)
                this.values.Remove(key);
        }

        public override void Reset () {
            // The base constructor calls this, so values exists right after construction.
            this.values = new JSONObject();
        }

        public override void Init (JSONObject json) {
            // Keeps the given object itself, so later Set and DeleteKey edit it and ToJSON returns
            // that same object.
            this.values = json;
        }

        public override JSONObject ToJSON () {
            return this.values;
        }
    }
    public class IapSaveModule : DataSaveModule {
        public bool NoAds;

        public IapSaveModule () : base(-1, TIME_UNIT.Seconds, false) {
        }

        public override void Init (JSONObject json) {
            // The key name must match ToJSON for a round trip through Cache and Restore.
            this.NoAds = json["noads"].AsBool;
        }

        public override JSONObject ToJSON () {
            var json = new JSONObject();
            json.Add("noads", NoAds);
            return json;
        }

        public override void Reset () {
            base.Reset();
            NoAds = false;
        }
    }
    public class ScoreSaveModule : DataSaveModule {
        private int _score {
            get;
            set;
        }

        public int Score {
            get {
                return this._score;
            }
            set {
                this._score = value;
                // Every assignment to Score saves the whole module; Init writes _score directly so
                // restoring does not start a save.
                this.Save();
            }
        }

        /// <summary>
        /// Maps rank id to best score; the base constructor's Reset replaces the dictionary from
        /// this initializer.
        /// </summary>
        private Dictionary<string, int> bestScores {
            get;
            set;
        } = new Dictionary<string, int>();

        public ScoreSaveModule () : base(-1, TIME_UNIT.Seconds, false) {
        }

        public override void Init (JSONObject json) {
            this._score = json["score"].AsInt;

            var bestScores = json["BestScores"].AsArray;
            this.bestScores.Clear();
            // Entries that are not JSON objects are skipped.
            foreach (JSONNode node in bestScores.Children) {
                var score = node.AsObject;
                if (score == null)
                    continue;
                this.bestScores.Add((string)score["rankId"], (int)score["score"]);
            }
        }

        public override JSONObject ToJSON () {
            // Produces for example {"score":5,"BestScores":[{"rankId":"default","score":12}]}, the
            // shape Init reads.
            var json = new JSONObject { { "score", this._score } };

            var bestScores = new JSONArray();
            foreach (var bestScore in this.bestScores) {
                var score = new JSONObject { { "rankId", bestScore.Key }, { "score", bestScore.Value } };
                bestScores.Add(score);
            }
            json.Add("BestScores", bestScores);
            return json;
        }

        public void SetBestScore (int score, string rankId = "default") {
            // Overwrites any earlier value for the rank, even a higher one, then saves.
            if (this.bestScores.ContainsKey(rankId))
                this.bestScores.Remove(rankId);
            this.bestScores.Add(rankId, score);
            this.Save();
        }

        public int GetBestScore (string rankId = "default") {
            if (this.bestScores.ContainsKey(rankId))
                return this.bestScores[rankId];
            // Ranks never set read as 0.
            return 0;
        }

        public override void Reset () {
            base.Reset();
            this._score = 0;
            this.bestScores = new Dictionary<string, int>();
        }
    }
}
