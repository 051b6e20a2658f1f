// Stand-in for the Unity engine: the host's side of the media stand-ins (not Unity's API). It makes the asset bundles that
// WWW serves by url, and counts the vibrations of Handheld.Vibrate.
using System.Collections.Generic;
using UnityEngine;

namespace UnityHost
{
    public static class MediaHost
    {
        static readonly Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();
        static int vibrations;

        static MediaHost()
        {
            Host.OnReset += Reset;
        }

        // Handheld.Vibrate calls so far.
        public static int Vibrations
        {
            get { return vibrations; }
        }

        internal static void Vibrate()
        {
            System.Threading.Interlocked.Increment(ref vibrations);
        }

        // A bundle holding assets (found by their names), served for url or for any url ending in "/" + url.
        public static AssetBundle RegisterAssetBundle(string url, params Object[] assets)
        {
            var bundle = new AssetBundle(System.IO.Path.GetFileNameWithoutExtension(url), assets);
            lock (bundles)
                bundles[url] = bundle;
            return bundle;
        }

        internal static AssetBundle FindAssetBundle(string url)
        {
            if (url == null)
                return null;
            lock (bundles)
            {
                foreach (var entry in bundles)
                {
                    if (url == entry.Key || url.EndsWith("/" + entry.Key))
                        return entry.Value;
                }
            }
            return null;
        }

        // Forgets the bundles and the vibrations, and puts RenderTexture.active and Analytics.enabled back; also run by Host.Reset.
        public static void Reset()
        {
            lock (bundles)
                bundles.Clear();
            vibrations = 0;
            RenderTexture.active = null;
            UnityEngine.Analytics.Analytics.enabled = true;
        }
    }
}
