/*
 * Adds a typed GetAsset to load operations. It also adds a simulated operation that wraps an
 * object already in hand and is done from the start, so callers get an asset without loading a
 * bundle.
 */
#region

using System;
using UnityEngine;

#endregion

namespace AlreNor.Tools.AssetBundles
{
    /// <summary>
    ///     Operation to load asset from assetBundle. This is async operation depend on AssetBundle manager. Using this operation
    ///     will provide you information about
    ///     1. The device status. You will know when the device finish the Loading asset operation
    ///     2. Check the return asset. You will get null if the loading process fail.
    /// </summary>
    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }

    /// <summary>
    ///     Simulation operation to load asset from assetBundle and emulate async operation via time counter.
    ///     This is async operation depend on AssetBundle manager. Using this operation will provide you information about
    ///     1. The device status. You will know when the device finish the Loading asset operation
    ///     2. Check the return asset. You will get null if the loading process fail.
    /// </summary>
    public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
    {
        private readonly UnityEngine.Object m_SimulatedObject;

        public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject)
        {
            m_SimulatedObject = simulatedObject;
        }

        public override T GetAsset<T>()
        {
            // as returns null when the held object is not a T, just as it does for a null object.
            return m_SimulatedObject as T;
        }

        public override bool Update()
        {
            // false means no more Update calls are needed.
            return false;
        }

        public override bool IsDone()
        {
            // Because this is always true, MoveNext returns false on its first call.
            return true;
        }
    }
}
