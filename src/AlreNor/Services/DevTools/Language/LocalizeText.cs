/*
 * Loads a table of translations and lets UI objects show the text for the current language.
 * LocalizedTranslate is a lazily created singleton. Its constructor first calls LoadBack, and when
 * that yields false it reads a JSON file from streaming assets, flattening nested objects into
 * underscore-joined keys. Each key maps to a WordTranslation of language code to text.
 * LocalizedTextBehaviour finds a Text or TextMesh on its object, then on each value change asks
 * GetLocalized for its key, formats in its value, applies the case setting and writes the result.
 * Loading is asynchronous, so lookups made before it finishes return the key itself.
 */
using AlreNor.Tools.Unity;
using AlreNor.Tools.NET;
using System;
using UnityEngine;
using UnityEngine.UI;

using RSG;

using Newtonsoft.Json;
using AlreNor.Libs.JSON;

using AlreNor.Services.GamingCloud;
using AlreNor.Services.DevTools.Request;
using System.Collections.Generic;
using AlreNor.Services.UI.UltimateConsole;

namespace AlreNor.Services.DevTools.Language {
    public class LocalizedTranslate {
        /// <summary>
        /// Set once by Init; every static lookup reads this instance.
        /// </summary>
        static LocalizedTranslate _instance = null;
        readonly Dictionary<string, WordTranslation> _translates = null;
        /// <summary>
        /// When true, GetLocalized starts another LoadBack with the stored route before it looks
        /// the key up.
        /// </summary>
        bool _backfailed = false;
        readonly string _routeToBack = null;

        LocalizedTranslate(string route, string path) {
            _routeToBack = route;
            _translates = new Dictionary<string, WordTranslation>();
            // Passing null makes LoadBack resolve false at once, so the stored route is not used
            // here and the file at path fills the table.
            LoadBack(null)
                .Then(res => {
                    if (!res) {
                        LoadLocalFile(path);
                    }
                })
                .Catch(e => {
                    ShellLog.LogError(e);
                });
        }

        public static LocalizedTranslate Init(string route, string path = null) {
            // With no instance and nothing to load from, nothing is created and null is returned;
            // once an instance exists, later calls return it and ignore their arguments.
            if (_instance == null && route == null && path == null) {
                return null;
            }
            return _instance ?? (_instance = new LocalizedTranslate(route, path));
        }

        public static string GetLocalized(string key, string language = null) {
            if (_instance == null) {
                throw new Exception("LocalizedTranslate not initialized.");
            }
            if (language == null) {
                // Defaults to the local code table, e.g. "de" on a German system.
                language = LanguageConverter.GetSystemLanguageFormated();
            }
            if (_instance._backfailed) {
                _instance.LoadBack(_instance._routeToBack);
            }
            // A key not in the table is returned unchanged, which includes every key while loading
            // is still pending; a present key with no text for the language falls back to its "en"
            // text.
            if (_instance._translates.TryGetValue(key, out WordTranslation wt)) {
                return wt.TryGetTranslation(language);
            }
            return key;
        }

        public static bool IsInitialized() {
            return _instance != null;
        }

        void LoadLocalFile(string path) {
            StreamingAssets.GetFile(path)
                .Then(content => {
                    // A null parse result is thrown as an error, which the Catch below only logs,
                    // leaving the table empty so lookups return their keys.
                    JSONNode node = JSONNode.Parse(content);
                    if (node == null) {
                        throw new Exception("Invalid Content.");
                    }

                    FillDictionary(node.AsObject);
                })
                .Catch(e => {
                    ShellLog.LogError(e);
                });
        }

        IPromise<bool> LoadBack(string route) {
            if (route == null) {
                return Promise<bool>.Resolved(false);
            }
            // On success the table is cleared and refilled from the response's Data, replacing any
            // entries that came from the local file.
            return WebRequest.PostRequest(route, null).Then(jsnode => {

                APIResponse apiresponse = new APIResponse(jsnode.AsObject);
                _backfailed = false;

                _translates.Clear();
                FillDictionary(apiresponse.Data);
                return true;
            });
        }

        /// <summary>
        /// Flattens nested objects: {"menu":{"play":{"en":"Play","fr":"Jouer"}}} gives the key
        /// "menu_play" with a two-language WordTranslation.
        /// </summary>
        void FillDictionary(JSONObject json, string upperKey = null) {
            foreach (string key in json.Keys) {
                JSONObject entry = json[key].AsObject;
                string newKey = (!string.IsNullOrEmpty(upperKey) ? (upperKey + "_") : string.Empty) + key;
                // Only the first child decides: if it is an object the entry is read as another
                // level, otherwise the whole entry is read as language-to-text pairs.
                if (entry[0].IsObject) {
                    FillDictionary(entry, newKey);
                    continue;
                }

                // Dictionary.Add throws on a repeated key, e.g. a top-level "a_b" and a nested "a"
                // holding "b" both produce "a_b".
                _translates.Add(newKey, new WordTranslation(entry));
            }
        }
    }

    public class WordTranslation : JSONBasedClass {
        Dictionary<string, string> translations;

        public WordTranslation(JSONObject json) {
            Init(json);
        }

        /// <summary>
        /// Falls back to the "en" text; an entry without "en" makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public string TryGetTranslation(string key) {
            if (translations.TryGetValue(key, out string str)) {
                return str;
            }
            return translations["en"];
        }

        public override void Init(JSONObject json) {
            translations = new Dictionary<string, string>();
            foreach (string key in json.Keys) {
                // Each language code of the entry maps to its text as read from the node.
                translations.Add(key, json[key]);
            }
        }

        public override JSONObject ToJSON() {
            return null;
        }

        public override string GetPageIndex(string pageIndexKey) {
            return null;
        }

        public override string ToString() {
            string str = string.Empty;
            foreach (var item in translations) {
                str += "{" + item.Key + ", " + item.Value + "} ";
            }
            return str;
        }
    }

    public class LocalizedTextBehaviour : MonoBehaviour
    {
        [SerializeField]
        string LocalizedKey;
        string _endedValue = string.Empty;
        [SerializeField]
        TEXTCASE_TYPE CaseType;
        [SerializeField]
        string DefaultValue = string.Empty;
        /// <summary>
        /// Chooses whether UpdateText writes to text or to textMesh; Start sets it false when only
        /// a TextMesh is found.
        /// </summary>
        bool isText = true;
        [SerializeField]
        string TextMeshSortingLayer = string.Empty;

        Text text;
        TextMesh textMesh;

        [SerializeField]
        bool UsesEndedValue;

        public string EndedValue
        {
            get
            {
                return _endedValue;
            }
            set
            {
                _endedValue = value;
                // Every assignment re-renders, so this needs Start to have run first; before that,
                // text and textMesh are still unassigned.
                UpdateText();
            }
        }


        // Use this for initialization
        void Start()
        {
            text = GetComponent<Text>();
            if (text == null)
            {
                textMesh = GetComponent<TextMesh>();
                if(textMesh == null)
                {
                    throw new Exception("LocalizedText need a Text or TextMesh component !");
                }
                isText = false;
                if (TextMeshSortingLayer != string.Empty)
                {
                    GetComponent<MeshRenderer>().sortingLayerName = TextMeshSortingLayer;
                }
            }
            // Assigning through the property triggers the first UpdateText, using the default
            // value.
            EndedValue = DefaultValue;
        }


        public void UpdateText()
        {
            // Does nothing until LocalizedTranslate.Init has created the instance; the text then
            // keeps its current content until the next value change.
            if (!LocalizedTranslate.IsInitialized())
                return;

            string localized = LocalizedTranslate.GetLocalized(LocalizedKey);
            

            if (UsesEndedValue)
            {
                // Example: localized "Score: {0}" with EndedValue "12" gives "Score: 12"; a
                // pattern using {1} or higher makes string.Format throw FormatException.
                localized = string.Format(localized, EndedValue);
            }

            switch (CaseType)
            {
                case TEXTCASE_TYPE.UPPER_CASE:
                    // ToUpper and ToLower use the current culture; any other case type leaves the
                    // text as returned.
                    localized = localized.ToUpper();
                    break;
                case TEXTCASE_TYPE.LOWER_CASE:
                    localized = localized.ToLower();
                    break;
            }

            if (isText)
            {
                text.text = localized;
            }
            else
            {
                textMesh.text = localized;
            }
        }

        public void SetValue(object o)
        {
            // Goes through EndedValue so the text refreshes; a null argument throws on ToString.
            EndedValue = o.ToString();
        }
    }
}
