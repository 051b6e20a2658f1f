/*
 * Pairs a loaded asset bundle with a reference count that starts at one when the bundle is
 * wrapped.
 */
using UnityEngine;

namespace AlreNor.Tools.AssetBundles {
	public class LoadedAssetBundle {
		public AssetBundle m_AssetBundle;
		public int m_ReferencedCount;

		public LoadedAssetBundle(AssetBundle assetBundle) {
			m_AssetBundle = assetBundle;
			m_ReferencedCount = 1;
		}
	}
}
