/*
 * Exception reporting that no saved data exists under the requested key.
 */
using System;

namespace AlreNor.Services.CustomUserData {
	public class UndefinedKeyException : Exception {
		public UndefinedKeyException(string key) : base("No data saved under the key \"" + key + "\".") {
		}
	}
}
