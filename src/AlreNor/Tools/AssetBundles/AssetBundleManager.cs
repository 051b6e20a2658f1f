/*
 * Holds what the asset-bundle load operations share: the manifest of the bundles once
 * AssetBundleLoadManifestOperation has loaded it.
 */
#region

using UnityEngine;

#endregion

namespace AlreNor.Tools.AssetBundles
{
    public static class AssetBundleManager
    {
        public static AssetBundleManifest AssetBundleManifestObject { get; set; }
    }
}
