/*
 * Searches users and imports Facebook friends through the server API. SearchAlreNorUser wraps
 * RequestHandler.Post in its own promise and turns both request errors and unparsable responses
 * into rejections. ImportAllFacebookFriends chains FetchAllFacebookFriends, which collects friend
 * ids from a Facebook Graph call, into AddFacebookFriends. AddFacebookFriends resolves with
 * success for an empty list and otherwise posts the ids to one of two endpoints chosen by
 * forceAdd.
 */
using System.Collections.Generic;
using UnityEngine;
using RSG;
using AlreNor.Services.MetaGame;
using AlreNor.Services.DevTools.Request;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Tools.Facebook;

namespace AlreNor.Services.MetaGame
{
    public static class Friendship
    {
        public static IPromise<List<User>> SearchAlreNorUser(string prefix)
        {
            // This promise is created by hand so that a missing session, a failed request and a
            // malformed response all arrive through it.
            Promise<List<User>> prm = new Promise<List<User>>();

            if (!Session.Instance.IsOpen)
            {
                // The check is on Session.IsOpen, so with no session id the call rejects before
                // any request is sent.
                prm.Reject(new AlreNorError(ERROR_STATUS.NOT_LOGGED_IN, "You are not logged in."));
                return prm;
            }

            JSONObject parameters = new JSONObject();
            parameters.Add("prefix", prefix);

            RequestHandler.Post(
                "/friendship/search",
                parameters
            ).Then(
                res =>
                {
                    List<User> result = new List<User>();
                    var users = res.Data["users"].AsArray;

                    // If "users" gives no array, the call rejects instead of resolving with an
                    // empty list.
                    if (users == null)
                    {
                        prm.Reject(new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, "Could not parse JSONObject."));
                        return;
                    }
                    
                    foreach (JSONObject userJson in users)
                    {
                        result.Add(new User(userJson));
                    }

                    prm.Resolve(result);
                }).Catch(
                err =>
                {
                    prm.Reject(err);
                }).Done();
            return prm;
        }

        public static IPromise<APIResponse> ImportAllFacebookFriends(bool forceAdd)
        {
            return FetchAllFacebookFriends ()
                .Then(array => AddFacebookFriends (array, forceAdd));
        }

        public static IPromise<JSONArray> FetchAllFacebookFriends ()
        {
            // Only the id field is requested for each friend.
            var fb = new FBDelegate ("/me/friends?fields=id", null);
            fb.StartCall ();

            return fb.ResultPromise.Then (response =>
            {
                var friends = response ["data"].AsArray;
                var array = new JSONArray ();
                foreach (JSONObject friend in friends)
                {
                    // The response is flattened to id strings, so data [{"id":"1"},{"id":"2"}]
                    // becomes ["1","2"].
                    array.Add(friend["id"].AsString);
                }
                return array;
            });
        }

        public static IPromise<APIResponse> AddFacebookFriends (JSONArray facebookIds, bool forceAdd)
        {
            // With zero ids no request is sent and the result is an immediate success, so
            // importing from an account with no friends does not fail.
            if (facebookIds.Count == 0)
            {
                var prm = new Promise<APIResponse>();
                prm.Resolve(APIResponse.SuccessResponse);
                return prm;
            }
            
            var url = forceAdd ? "/friendship/add/facebook/friends" : "/friendship/add/facebook";
            // The ids are sent as one string field holding the serialised array, not as a nested
            // JSON array.
            return RequestHandler.Post(url, 
                new JSONObject().Accumulate("facebook_ids", facebookIds.ToString()) as JSONObject);
        }

        public static IPromise<APIResponse> AddFacebookFriend (string facebookId, bool forceAdd)
        {
            var array = new JSONArray();
            array.Add(facebookId);
            // A single id goes through the same one-element path, with the same endpoint choice
            // and empty-list rules.
            return AddFacebookFriends(array, forceAdd);
        }
   }
}
