/*
 * Checks that an AssetBundle holds a named asset before loading it, either synchronously as T or
 * as an async request; an absent name returns false with a null out value.
 */
using UnityEngine;

namespace AlreNor.Tools.Extensions
{
    public static class AssetBundleExtensions
    {
        public static bool TryGetObject<T>(this AssetBundle bundle, string name, out T asset) where T : Object
        {
            if (!bundle.Contains(name))
            {
                asset = null;
                return false;
            }

            System.Type type = typeof(T);
            // An asset of another type makes the as-cast yield null while true is still returned.
            asset = bundle.LoadAsset(name, type) as T;
            return true;
        }

        public static bool TryGetObjectAsync(this AssetBundle bundle, string name, out AssetBundleRequest request)
        {
            if (!bundle.Contains(name))
            {
                request = null;
                return false;
            }

            request = bundle.LoadAssetAsync(name);
            return true;
        }
    }
}
