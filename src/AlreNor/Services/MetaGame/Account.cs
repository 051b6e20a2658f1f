/*
 * Provides the account operations for the meta-game. Account creation, every login variant,
 * authentication, password recovery, slug checks, resume and user-name or user updates each return
 * a promise that is already rejected with "OFFLINE SELECTED". Profile reads go through the local
 * DataCache under "UserAccount_" plus the session id, or "LOCAL" when no session is open.
 * GetMyLocalProfile creates and caches a fresh SelfUser when nothing is cached. ReloadMyself and
 * GetProfile(userId) first wait for SDK.Init. UpdateUserData accepts only the current user's data
 * and merges it into the cached profile.
 */
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using AlreNor.Libs.JSON;
using RSG;
using System;
using UnityEngine;
using AlreNor.Tools.Facebook;

namespace AlreNor.Services.MetaGame
{
    public static class Account
    {

        #region Create
        public static IPromise<LoginResponse> Create(string mail, string password, string firstName, string lastName, string slug)
        {
            // The promise is returned already rejected and nothing is thrown synchronously, so
            // callers only see the failure through Catch.
            return Promise<LoginResponse>.Rejected (new Exception("OFFLINE SELECTED"));
        }
        #endregion

        #region Login

        public static IPromise<LoginResponse> CreateAnonymous(JSONObject parameters = null)
        {
            return Promise<LoginResponse>.Rejected(new Exception("OFFLINE SELECTED"));
        }

        public static IPromise<LoginResponse> Login(string mail, string password)
        {
            return Promise<LoginResponse>.Rejected(new Exception("OFFLINE SELECTED"));
        }

        public static IPromise<LoginResponse> LoginWithFacebook(JSONObject json)
        {
            return Promise<LoginResponse>.Rejected(new Exception("OFFLINE SELECTED"));
        }

        public static IPromise<LoginResponse> LoginWithFacebook(string mail, string facebookId, string firstName, string lastName, int gender, string birthdate, string locationId, string locationName, string accessToken)
        {
            return Promise<LoginResponse>.Rejected(new Exception("OFFLINE SELECTED"));
        }

        public static IPromise<APIResponse> Authentify()
        {
           return Promise<APIResponse>.Rejected (new Exception("OFFLINE SELECTED"));
        }

        public static IPromise<APIResponse> AskForgottenPassword(string mail)
        {
            return Promise<APIResponse> .Rejected(new Exception("OFFLINE SELECTED"));
        }

        public static IPromise<bool> CheckSlugAvailable (string slug)
        {
             return Promise<bool>.Rejected(new Exception("OFFLINE SELECTED"));
        }

        public static IPromise<APIResponse> Resume()
        {
             return Promise<APIResponse>.Rejected(new Exception("OFFLINE SELECTED"));
        }

        public static void Logout()
        {
            // Closing the session clears Id and Token, so IsOpen becomes false and later profile
            // reads fall back to the "LOCAL" cache key.
            Session.Instance.Close();
            SDK.ClearCache();
        }
        #endregion

        #region User
        public static IPromise<SelfUser> UpdateUserName(string name)
        {
             return Promise<SelfUser>.Rejected(new Exception("OFFLINE SELECTED"));
        }

        public static IPromise<User> UpdateUser(string slug, string firstName, string lastName, int gender, string birthdate, Sprite image)
        {
            // The texture is read here, so passing a null sprite throws before any promise is
            // created.
            return UpdateUser(slug, firstName, lastName, gender, birthdate, image.texture);
        }

        public static IPromise<User> UpdateUser (string slug, string firstName, string lastName, int gender, string birthdate, Texture2D image)
        {
            return Promise<User>.Rejected(new Exception("OFFLINE SELECTED"));
        }

        public static IPromise<SelfUser> ReloadMyself(bool isSDKInit = false)
        {
            // During SDK initialisation, a closed session is rejected at once instead of waiting
            // for SDK.Init.
            if (isSDKInit && !Session.Instance.IsOpen)
            {
                return Promise<SelfUser>.Rejected(new Exception("You are not logged in"));
            }

            return SDK.Init(true, false, isSDKInit).Then<SelfUser>(res => GetProfile(true, isSDKInit));
        }

        public static IPromise<SelfUser> GetProfile(bool forceReset = false, bool isSDKInit = false)
        {
            // The promise resolves synchronously with whatever GetMyLocalProfile finds or creates.
            return Promise<SelfUser>.Resolved(GetMyLocalProfile());
        }

        public static SelfUser GetMyLocalProfile()
        {
            // With an open session whose Id is "42", the cache key becomes "UserAccount_42". With
            // no session it becomes "UserAccount_LOCAL".
            string userKey = Session.Instance.IsOpen ? Session.Instance.Id : "LOCAL";
            
            CachedData json = null;
            string cacheKey = "UserAccount_" + userKey;
            DataCache.GetOne<SelfUser>(cacheKey, out json);
            
            // A null result means nothing is cached under the key. The new user is cached straight
            // away, so the next call reads it back instead of creating another.
            if (json == null)
            {
                var newUser = new SelfUser(userKey);
                DataCache.CacheOne<SelfUser>(cacheKey, newUser, -1, TIME_UNIT.Milliseconds);
                return newUser;
            }
            else
            {
                return json.Extract<SelfUser>();
            }
	    }

        public static IPromise<User> GetProfile(string userId, bool forceReset = false, bool isSDKInit = false)
        {
            return SDK.Init(true, false, isSDKInit).Then<User>(_ =>
            {
                // The comparison throws if userId is null. When no session is open,
                // Session.Instance.Id is null and isMe is false.
                bool isMe = userId.Equals(Session.Instance.Id);
                string cacheKey = "UserAccount_" + userId;
                JSONObject parameters = new JSONObject();
                parameters.Add("user_id", userId);

                if (isMe)
                {
                    // Both branches use the same endpoint and cache key. The SelfUser result is
                    // passed through Then so that both branches yield IPromise<User>.
                    return DataLoader.GetOne<SelfUser>("/user/get/profile", "profile", parameters, cacheKey, true, null, false, false, forceReset, !isSDKInit, null, 3, TIME_UNIT.Hours).Then<User>(selfUser => { return selfUser; });
                }
                else
                {
                    return DataLoader.GetOne<User>("/user/get/profile", "profile", parameters, cacheKey, true, null, false, false, forceReset, !isSDKInit, null, 3, TIME_UNIT.Hours);
                }
            });
        }

        public static IPromise<SelfUser> UpdateUserData(SelfUser userData)
        {
            // The id is checked with the same rule as GetMyLocalProfile, so the "LOCAL" profile
            // can be updated while logged out.
            if (!userData.Id.Equals(Session.Instance.IsOpen ? Session.Instance.Id : "LOCAL"))
            {
                return Promise<SelfUser>.Rejected(new Exception("Cannot update another user than yourself"));
            }
            // The merge is done on the cached profile. SelfUser.Update saves it only when some
            // value actually changed.
            return GetProfile().Then<SelfUser>(selfUser =>
            {
                selfUser.Update(userData);
                return selfUser;
            });
        }
        #endregion
    }
}
