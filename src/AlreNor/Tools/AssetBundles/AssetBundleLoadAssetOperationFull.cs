/*
 * Loads an asset out of a bundle in StreamingAssets: the bundle first, then the asset from it.
 * Update starts the asset request once the bundle is there; the operation is done when the
 * request is, or when the bundle could not be loaded (GetAsset then gives null).
 */
#region

using System;
using AlreNor.Tools.Unity;
using UnityEngine;

#endregion

namespace AlreNor.Tools.AssetBundles
{
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        protected string m_AssetBundleName;
        protected string m_AssetName;
        protected Type m_Type;
        protected AssetBundleRequest m_Request;
        protected AssetBundle m_AssetBundle;
        protected string m_DownloadingError;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, Type type)
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_Type = type;

            StreamingAssets.GetAssetBundle(bundleName)
                .Then(bundle => { m_AssetBundle = bundle; })
                .Catch(error => { m_DownloadingError = error.Message; });
        }

        public override T GetAsset<T>()
        {
            return m_Request != null && m_Request.isDone ? m_Request.asset as T : null;
        }

        public override bool Update()
        {
            // true means Update must keep being called: the bundle is still loading.
            if (m_Request != null || m_DownloadingError != null)
                return false;
            if (m_AssetBundle == null)
                return true;

            m_Request = m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type);
            return false;
        }

        public override bool IsDone()
        {
            if (m_Request == null)
                return m_DownloadingError != null;
            return m_Request.isDone;
        }
    }
}
