using System;
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Unity;
using Random = UnityEngine.Random;

namespace AlreNor.Services.GameTools
{
    /// <summary>
    /// Player-like names for bots. Init draws nbNames names from the list that ships in
    /// StreamingAssets and keeps that draw in the cache for time x timeUnit, so the same names come
    /// back until it expires. GetRandomName moves one name from availableNames to usedNames.
    /// </summary>
    public static class RandomNames
    {
        private const string CACHE_KEY = "RANDOM_NAMES";
        private const string FILE_PATH = "RandomNames/names.json";

        public static List<string> availableNames = new List<string>();
        public static List<string> usedNames = new List<string>();

        public static void Init(int time = 1, TIME_UNIT timeUnit = TIME_UNIT.Days, int nbNames = 50)
        {
            var cachedNames = DataCache.GetValue(CACHE_KEY);
            if (cachedNames != null)
            {
                SetNames(cachedNames.AsArray);
                return;
            }

            StreamingAssets.GetArray(FILE_PATH)
                .Then(allNames =>
                {
                    var names = new List<string>();
                    foreach (var name in allNames)
                    {
                        names.Add(name.AsString);
                    }

                    var drawnNames = new JSONArray();
                    while (drawnNames.Count < nbNames && names.Count > 0)
                    {
                        var index = Random.Range(0, names.Count);
                        drawnNames.Add(names[index]);
                        names.RemoveAt(index);
                    }

                    DataCache.CacheValue(CACHE_KEY, drawnNames, time, timeUnit);
                    SetNames(drawnNames);
                })
                .Catch(e => ShellLog.LogError(e));
        }

        /// <summary>
        /// Throws when no name is left (none loaded yet, or all used).
        /// </summary>
        public static string GetRandomName()
        {
            if (availableNames.Count == 0)
            {
                throw new InvalidOperationException("No random name available.");
            }

            var name = availableNames[Random.Range(0, availableNames.Count)];
            availableNames.Remove(name);
            usedNames.Add(name);
            return name;
        }

        private static void SetNames(JSONArray names)
        {
            availableNames = new List<string>();
            usedNames = new List<string>();
            foreach (var name in names)
            {
                availableNames.Add(name.AsString);
            }
        }
    }
}
