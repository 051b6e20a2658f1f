/*
 * Keeps a queue of API requests that lasts across restarts by writing the whole list to DataCache
 * after every change. Flush works through the queue one request at a time from the front. Each
 * request is sent through RequestHandler and removed once it succeeds or fails with an ignored
 * error; Flush then calls itself for the next one. Any other error stops the flush and leaves that
 * request at the front for the next Flush.
 */
#region Usings

using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.UI.UltimateConsole;

using RSG;

using System;
using System.Collections.Generic;

#endregion
namespace AlreNor.Services.DevTools.Request {
    public class RequestsPool {
        private const string CACHE_KEY = "POOLED_REQUESTS";

        private readonly List<APIRequest> _pooledRequests;

        #region Public Methods

        //=======================================================|PUBLIC
        public RequestsPool() {
            // Restores the queue saved under CACHE_KEY, or starts empty when nothing was cached.
            _pooledRequests = DataCache.GetList<APIRequest>(CACHE_KEY) ?? new List<APIRequest>();
        }

        public void AddRequest(APIRequest request) {
            _pooledRequests.Add(request);
            DataCache.CacheList(CACHE_KEY, _pooledRequests, -1);
        }

        public IPromise<bool> Flush(bool isSDKInit = false) {
            if (_pooledRequests.Count == 0) {
                return Promise<bool>.Resolved(true);
            }

            APIRequest req = _pooledRequests[0];
            // Player requests whose route lacks "public" are dropped without being sent; e.g. a
            // queued player call to "/score" is discarded and the next request is tried.
            if (!req.UseAdmin && !req.Route.Contains("public")) {
                _pooledRequests.RemoveAt(0);
                DataCache.CacheList(CACHE_KEY, _pooledRequests, -1);
                return Flush(isSDKInit);
            }
            // isSDKInit is inverted into Post's needSDKInitialized flag; admin requests pass their
            // own slug choice.
            return (!req.UseAdmin ? RequestHandler.Post(req.Route, req.Parameters, !isSDKInit) :
                RequestHandler.PostAsAdmin(req.Route, req.Parameters, req.UseAppSlug))
                .Catch(error => { // Ignore some errors
                    AlreNorError alrenorError = error as AlreNorError;
                    List<ERROR_STATUS> errorStatusToIgnore = new List<ERROR_STATUS> {
                        ERROR_STATUS.ALREADY_OPERATED,
                        ERROR_STATUS.UNGIVEN_X,
                        ERROR_STATUS.USER_NOT_FOUND,
                        ERROR_STATUS.WRONG_TOKEN,
                        ERROR_STATUS.NOT_LOGGED_IN
                    };

                    // Errors of another type or code keep the rejection, so the Then below is
                    // skipped and the request stays queued.
                    if (alrenorError == null || !errorStatusToIgnore.Contains(alrenorError.Code)) {
                        return Promise<APIResponse>.Rejected(error);
                    }

                    // An ignored error counts as success with a null response, so the request is
                    // removed.
                    return Promise<APIResponse>.Resolved(null);
                })

                .Then(a => {
                    // Removal and save happen before the next request is sent, so a later failure
                    // still leaves earlier requests removed.
                    _pooledRequests.RemoveAt(0);
                    DataCache.CacheList(CACHE_KEY, _pooledRequests, -1);
                    return Flush(isSDKInit);
                });
        }

        #endregion
    }
}
