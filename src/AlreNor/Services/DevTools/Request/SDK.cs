using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.MetaGame;
using RSG;

namespace AlreNor.Services.DevTools.Request
{
	/// <summary>
	/// Entry point of the toolkit: opens the user's session before requests are made.
	/// </summary>
	public static class SDK
	{
		/// <summary>
		/// Loads the session kept in the cache. Admin requests, calls made while the SDK is
		/// initialising and open sessions are ready at once. Otherwise an anonymous account is
		/// created when asked; if that fails (the toolkit is offline), the user goes on with the
		/// local profile and the response is the invalid one, as it is when no account is wanted.
		/// </summary>
		public static IPromise<LoginResponse> Init(bool autoCreateAccount = true, bool isAdmin = false, bool isSDKInit = false)
		{
			if (isAdmin || isSDKInit || Session.Instance.IsOpen)
				return Promise<LoginResponse>.Resolved(LoginResponse.ValidResponse);

			if (!autoCreateAccount)
				return Promise<LoginResponse>.Resolved(LoginResponse.InvalidResponse);

			return Account.CreateAnonymous().Catch(error =>
			{
				Account.GetMyLocalProfile();
				return LoginResponse.InvalidResponse;
			});
		}

		/// <summary>
		/// Removes the cached data that does not outlive a logout.
		/// </summary>
		public static void ClearCache()
		{
			DataCache.RemoveAll();
		}
	}
}
