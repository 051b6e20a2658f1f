/*
 * Loads the asset bundle manifest and publishes it on AssetBundleManager once the request
 * finishes.
 */
#region

using System;
using UnityEngine;

#endregion

namespace AlreNor.Tools.AssetBundles
{
    /// <summary>
    ///     Special load operation class definition. It is used to load the manifest object from assetBundle. The operation
    ///     will be complete when
    ///     the loading process will be fail or success
    /// </summary>
    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
    {
        public AssetBundleLoadManifestOperation(string bundleName, string assetName, Type type)
                : base(bundleName, assetName, type)
        {
        }

        public override bool Update()
        {
            base.Update();

            // true means Update must keep being called and false means finished. The manifest is
            // stored on the call where m_Request reports isDone.
            if (m_Request != null && m_Request.isDone)
            {
                AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
                return false;
            }
            else
                return true;
        }
    }
}
