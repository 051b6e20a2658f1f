/*
 * Record read from DataSave under SAVE_KEY, holding the NoAds flag.
 */
using UnityEngine;

namespace AlreNor.Template {
	public class IapSave {
		public const string SAVE_KEY = "KEY_IAP_SAVE";
		public bool NoAds;
	}
}
