// Stand-in for the Unity engine (UnityEngine.Application, SystemInfo, SystemLanguage, NetworkReachability,
// ApplicationInstallMode): values the host sets (UnityHost.Host), paths under "Assets" of the current directory.
using System.IO;
using UnityHost;

namespace UnityEngine
{
    /// <summary>
    /// Unity's enum also has ChineseSimplified (40) and ChineseTraditional (41); this one lacks
    /// them, so the host cannot report either language.
    /// </summary>
    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Hungarian = 18,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        Unknown = 42
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum ApplicationInstallMode
    {
        Unknown = 0,
        Store = 1,
        DeveloperBuild = 2,
        Adhoc = 3,
        Enterprise = 4,
        Editor = 5
    }

    public static class Application
    {
        public delegate void LowMemoryCallback();

        // Raised by the host (UnityHost.Host.RaiseLowMemory).
        public static event LowMemoryCallback lowMemory;

        internal static void RaiseLowMemory()
        {
            var handlers = lowMemory;
            if (handlers != null)
                handlers();
        }

        internal static void ClearLowMemory()
        {
            lowMemory = null;
        }

        public static string productName
        {
            get { return Host.ProductName; }
        }

        public static string version
        {
            get { return Host.Version; }
        }

        public static string identifier
        {
            get { return Host.Identifier; }
        }

        public static bool isPlaying
        {
            // This is fixed at true here, whereas Unity answers false in the editor outside play
            // mode.
            get { return true; }
        }

        public static bool isEditor
        {
            // This is fixed at false here, whereas Unity answers true whenever the code runs
            // inside the editor.
            get { return false; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return Host.SystemLanguage; }
        }

        public static NetworkReachability internetReachability
        {
            get { return Host.InternetReachability; }
        }

        public static ApplicationInstallMode installMode
        {
            get { return Host.InstallMode; }
        }

        public static int targetFrameRate { get; set; } = -1;

        // The "Assets" folder (UnityHost.Host.AssetsPath), full path with '/'.
        public static string dataPath
        {
            get { return Path.GetFullPath(Host.AssetsPath).Replace('\\', '/').TrimEnd('/'); }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        // The host's folder (a temp folder unless set), made when asked for.
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Host.PersistentDataPath);
                return Host.PersistentDataPath.Replace('\\', '/');
            }
        }

        // Nothing is opened: the url is logged and kept in UnityHost.Host.OpenedUrls.
        public static void OpenURL(string url)
        {
            Host.OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return Host.DeviceUniqueIdentifier; }
        }
    }
}
