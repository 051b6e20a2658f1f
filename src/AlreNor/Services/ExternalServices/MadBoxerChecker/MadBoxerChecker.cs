/*
 * Decides whether the current session belongs to an internal user, either because the build did
 * not come from a store install or because the game account id is in a fixed list. The install
 * source comes from Unity's Application.installMode, mapped onto a local enum whose numeric order
 * drives the check.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.MadBoxerChecker
{
    public static class MadBoxerChecker
    {
        public static readonly List<string> MadBoxerGameAccounts = new List<string>() {
            "G:1000000001",
            "G:1000000002",
            "G:1000000003",
            "G:1000000004",
            "G:1000000005",
            "a_0000000000000000001",
            "a_0000000000000000002",
            "g00000000000000000001",
            "g00000000000000000002" //Technical director
        };


        /// <summary>
        /// Returns true if it must be considered as a MadBoxer
        /// </summary>
        public static bool IsMadBoxer(string GameAccountId = "")
        {
            // Editor (-1), Debug (0) and Test (1) all sort below Store (2), but Unknown (9999)
            // does not. So an ad hoc build counts and an unrecognised install mode does not. The
            // account match is exact and case-sensitive, and the default empty id matches nothing
            // in the list.
            return GetInstallSource() < InstallSource.Store || MadBoxerGameAccounts.Contains(GameAccountId);
        }

        /// <summary>
        /// Where the installed APK comes from
        /// </summary>
        public enum InstallSource
        {
            /// <summary>
            /// These values are compared numerically in IsMadBoxer, so a new source counts as
            /// internal only if it is numbered below Store.
            /// </summary>
            Editor = -1,
            Debug = 0,
            Test = 1,
            Store = 2,
            Unknown = 9999,
        }

        public static InstallSource GetInstallSource()
        {
            return GetSourceFromUnity();
        }

        private static InstallSource GetSourceFromUnity()
        {
            switch (Application.installMode)
            {
                case ApplicationInstallMode.Store:
                    return InstallSource.Store;
                case ApplicationInstallMode.DeveloperBuild:
                    return InstallSource.Debug;
                case ApplicationInstallMode.Editor:
                    return InstallSource.Editor;
                case ApplicationInstallMode.Adhoc:
                    return InstallSource.Test;
                default:
                    return InstallSource.Unknown;
            }
        }
    }
}
