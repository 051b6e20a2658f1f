// Stand-in for the Unity engine (UnityEngine.AssetBundle, AssetBundleRequest, AssetBundleManifest): a bundle is a set of
// objects by name, made by the host (UnityHost.MediaHost.RegisterAssetBundle); loading answers at once.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        // Asset names are matched without regard to case, as in Unity.
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal AssetBundle(string name, Object[] contents)
        {
            this.name = name;
            foreach (var asset in contents)
                assets[asset.name] = asset;
        }

        public bool Contains(string name)
        {
            return assets.ContainsKey(name);
        }

        public Object LoadAsset(string name, Type type)
        {
            Object asset;
            return assets.TryGetValue(name, out asset) && type.IsInstanceOfType(asset) ? asset : null;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return LoadAssetAsync(name, typeof(Object));
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return new AssetBundleRequest(LoadAsset(name, type));
        }

        // The bundle lets go of its assets; the objects themselves are the host's.
        public void Unload(bool unloadAllLoadedObjects)
        {
            assets.Clear();
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; }

        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
        }

        public override bool isDone
        {
            get { return true; }
        }
    }

    public class AssetBundleManifest : Object
    {
    }
}
