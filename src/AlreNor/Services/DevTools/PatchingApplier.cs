/*
 * Runs version-keyed migration actions once per process when the app version differs from the one
 * last saved in DataCache. Patches are registered by version string first. Apply then compares the
 * saved version with Application.version and saves the current version. It then runs each
 * registered patch whose version is numerically greater than the saved one, in ascending order.
 * All registration must happen before Apply, because Apply works only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.UI.UltimateConsole;
using UnityEngine;

namespace AlreNor.Services.DevTools
{
    public static class PatchingApplier
    {
        private readonly static Dictionary<string, Action> registeredPatches = new Dictionary<string, Action>();
        private static bool applied = false;
        private const string ALREADY_PATCH = "PATCHS ALREADY APPLIED";
        private const string PATCH_ALREADY_EXIST = "A PATCHS ALREADY EXIST FOR THIS VERSION";
        private const string KeyVersion = "PATCH_VERSION";

        /// <summary>
        /// The first action registered for a version wins; a duplicate only logs a warning.
        /// </summary>
        public static void RegisterPatch(string version, Action patch)
        {
            if (registeredPatches.ContainsKey(version))
            {
                ShellLog.LogWarning(PATCH_ALREADY_EXIST);
                return;
            }
            registeredPatches.Add(version, patch);
        }

        public static void Apply(string startingFromVersion = null)
        {
            if (applied)
            {
                ShellLog.LogWarning(ALREADY_PATCH);
                return;
            }

            // The flag is set before any patch runs, so a second call is refused even if a patch
            // throws.
            applied = true;
            ApplyPatches(registeredPatches, startingFromVersion);
        }

        /// <summary>
        /// With nothing saved, the baseline is startingFromVersion. If that is null, the current
        /// app version is used, the versions then match and no patch runs.
        /// </summary>
        private static string GetSavedVersion(string initialVersion)
        {
            string result = (string)DataCache.GetValue(KeyVersion);
            if (string.IsNullOrEmpty(result))
            {
                return initialVersion ?? Application.version;
            }
            return result;
        }

        private static void ApplyPatches(Dictionary<string, Action> patches, string initialVersion)
        {
            string actualVersion = Application.version;
            string savedVersion = GetSavedVersion(initialVersion);

            if (savedVersion != actualVersion)
            {
                // The current version is saved before the patches run, so a patch that throws will
                // not be retried on the next launch.
                SaveActualVersion();
                foreach (string patchName in GetNeededVersionsPatch(patches.Keys.ToArray(), savedVersion))
                {
                    if(patches.ContainsKey(patchName))
                        patches[patchName]();
                }
            }
        }

        /// <summary>
        /// Example: registered "1.2", "1.10" and "1.9" with saved "1.9" sort to 1.2, 1.9, 1.10 and
        /// yield only "1.10". Versions above the current app version are included as well.
        /// </summary>
        private static IEnumerable<string> GetNeededVersionsPatch(string[] registeredVersions, string savedVersion)
        {
            List<string> list = registeredVersions.ToList();
            list.Sort(CompareVersionString);

            foreach (var registeredVersion in list)
            {
                if (CompareVersionString(registeredVersion, savedVersion) > 0)
                {
                    yield return registeredVersion;
                }
            }
        }

        /// <summary>
        /// A null first argument sorts lowest, even when both arguments are null.
        /// </summary>
        public static int CompareVersionString(string v1, string v2)
        {
            if (v1 == null)
            {
                return -1;
            }
            if (v2 == null)
            {
                return 1;
            }
            var v1Split = v1.Split('.');
            var v2Split = v2.Split('.');
            return CompareVersionArray(v1Split, v2Split);
        }

        public static int CompareVersionArray(string[] v1Array, string[] v2Array)
        {
            return CompareVersionList(v1Array.ToList(), v2Array.ToList());
        }

        /// <summary>
        /// Compares dot-separated numeric parts from left to right, so "1.10" &gt; "1.9", and a
        /// version that is a prefix of another is lower ("1.2" &lt; "1.2.0"). Each part goes
        /// through int.Parse, so a non-numeric part throws FormatException. The lists are consumed
        /// in place; CompareVersionArray passes copies.
        /// </summary>
        public static int CompareVersionList(List<string> v1List, List<string> v2List)
        {
            if (v1List.Count == 0 || v2List.Count == 0)
            {
                if (v1List.Count == 0 && v2List.Count == 0)
                {
                    return 0;
                }
                if (v1List.Count == 0)
                {
                    return -1;
                }
                return 1;
            }
            if (int.Parse(v1List[0]) > int.Parse(v2List[0]))
            {
                return 1;
            }
            if (int.Parse(v1List[0]) < int.Parse(v2List[0]))
            {
                return -1;
            }
            v1List.RemoveAt(0);
            v2List.RemoveAt(0);
            return CompareVersionList(v1List, v2List);
        }

        private static void SaveActualVersion()
        {
            DataCache.CacheValue(KeyVersion, Application.version, -1, TIME_UNIT.Milliseconds, true);
        }
    }
}
