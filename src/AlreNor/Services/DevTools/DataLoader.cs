/*
 * Loads server data as typed lists, single objects, raw JSON arrays or dictionaries, using
 * DataCache, an optional StreamingAssets file and a POST request. Each public loader first returns
 * cached data if it is still valid. Otherwise it starts the network request at once and, for lists
 * and arrays, returns expired cached data while that request refreshes the cache in the
 * background. Without a cache entry it prefers a StreamingAssets file and falls back to the
 * network. Requests that fail because the host cannot be resolved can be queued in a shared pool
 * and replayed by FlushRequestsPool.
 */
using AlreNor.Libs.JSON;
using System.Collections.Generic;
using System;
using RSG;
using AlreNor.Services.DevTools.Request;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.Unity;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.GamingCloud;

namespace AlreNor.Services.DevTools
{
    public static class DataLoader
    {
        /// <summary>
        /// Shared queue of requests that failed for lack of host resolution, replayed before the
        /// next pooled request or by an explicit flush.
        /// </summary>
        private static readonly RequestsPool REQUESTS_POOL = new RequestsPool();

        public static IPromise<List<T>> GetList<T>(
            string route,
            string dataKey,
            JSONObject parameters = null,
            string cacheKey = null,
            bool useAppSlug = true,
            string pathInStreamingAssets = null,
            bool adminUse = false,
            bool poolRequest = false,
            bool forceReset = false,
            bool needSDKInitialized = true,
            FormFile file = null,
            int nbCacheTime = 3,
            TIME_UNIT timeUnit = TIME_UNIT.Hours,
            WorkspaceSettings.ENVIRONMENT? environment = null
        ) where T : JSONBasedClass, new()
        {
            // Passes isList true, so the response must hold an array under dataKey.
            return GetData<T>(route, dataKey, parameters, cacheKey, useAppSlug, true, pathInStreamingAssets, adminUse, poolRequest, forceReset, needSDKInitialized, file, nbCacheTime, timeUnit, environment);
        }

        public static IPromise<T> GetOne<T>(
            string route,
            string dataKey,
            JSONObject parameters = null,
            string cacheKey = null,
            bool useAppSlug = true,
            string pathInStreamingAssets = null,
            bool adminUse = false,
            bool poolRequest = false,
            bool forceReset = false,
            bool needSDKInitialized = true,
            FormFile file = null,
            int nbCacheTime = 3,
            TIME_UNIT timeUnit = TIME_UNIT.Hours,
            WorkspaceSettings.ENVIRONMENT? environment = null
        ) where T : JSONBasedClass, new()
        {
            // isList false wraps the single response object in a one-element array; the first
            // element is returned, or null if the list is empty.
            return GetData<T>(route, dataKey, parameters, cacheKey, useAppSlug, false, pathInStreamingAssets, adminUse, poolRequest, forceReset, needSDKInitialized, file, nbCacheTime, timeUnit, environment).Then(list => list.Count > 0 ? list[0] : null);
        }

        public static IPromise<JSONArray> GetJSONArray(
            string route,
            string dataKey,
            JSONObject parameters = null,
            string cacheKey = null,
            bool useAppSlug = true,
            string pathInStreamingAssets = null,
            bool adminUse = false,
            bool poolRequest = false,
            bool forceReset = false,
            bool needSDKInitialized = true,
            FormFile file = null,
            int nbCacheTime = 3,
            TIME_UNIT timeUnit = TIME_UNIT.Hours,
            WorkspaceSettings.ENVIRONMENT? environment = null
        )
        {
            CachedData cachedData = null;
            // A forced reset only applies to admin calls; for other callers the cache is still
            // read.
            forceReset &= adminUse;
            if (cacheKey != null && !forceReset)
            {
                // cachedData receives the entry even when it has expired; IsValid separates fresh
                // data from stale data.
                DataCache.GetJSONArray(cacheKey, out cachedData, false, environment);
                if (cachedData != null && cachedData.IsValid())
                {
                    return Promise<JSONArray>.Resolved(cachedData.GetJSONArray());
                }
            }

            bool cachedInternetData = false;
            JSONArray dataArray = null;
            // The request starts here, before the stale-cache check below, so it still runs when
            // expired data is returned and its result then replaces the cache entry.
            IPromise<JSONArray> internetPromise = GetInternetArray(route, dataKey, parameters, useAppSlug, true, adminUse, poolRequest, needSDKInitialized, file)
                .Then(jsonArray =>
                {
                    dataArray = jsonArray;
                    if (cacheKey != null)
                    {
                        DataCache.CacheJSONArray(cacheKey, dataArray, nbCacheTime, timeUnit, false, environment);
                    }
                    // Tells the final step that network data already reached the cache, so a
                    // StreamingAssets result must not overwrite it.
                    cachedInternetData = true;
                    return jsonArray;
                });

            // With an expired entry the caller gets old data immediately rather than waiting for
            // the network.
            if (cachedData != null && !cachedData.IsValid())
            {
                return Promise<JSONArray>.Resolved(cachedData.GetJSONArray());
            }
            // With a StreamingAssets path, the file is tried first; a null result or an error
            // falls back to the network promise already started above.
            return (pathInStreamingAssets == null || forceReset ? internetPromise :
                StreamingAssets.GetArray(pathInStreamingAssets, environment)
                    .Then(jsonArray => jsonArray != null ? Promise<JSONArray>.Resolved(jsonArray) : internetPromise)
                    .Catch(error => internetPromise)
                ).Then(jsonArray =>
                {
                    // If the network result arrived first, it wins over the StreamingAssets data.
                    if (dataArray != null)
                    {
                        return dataArray;
                    }
                    dataArray = jsonArray;
                    // StreamingAssets data is cached only when the network has not already written
                    // the entry.
                    if (cacheKey != null && !cachedInternetData)
                    {
                        DataCache.CacheJSONArray(cacheKey, dataArray, nbCacheTime, timeUnit, false, environment);
                    }
                    return dataArray;
                })
                .Catch(Promise<JSONArray>.Rejected);
        }


        private static IPromise<List<T>> GetData<T>(
            string route,
            string dataKey,
            JSONObject parameters = null,
            string cacheKey = null,
            bool useAppSlug = true,
            bool isList = true,
            string pathInStreamingAssets = null,
            bool adminUse = false,
            bool poolRequest = false,
            bool forceReset = false,
            bool needSDKInitialized = true,
            FormFile file = null,
            int nbCacheTime = 3,
            TIME_UNIT timeUnit = TIME_UNIT.Hours,
            WorkspaceSettings.ENVIRONMENT? environment = null
        ) where T : JSONBasedClass, new()
        {
            CachedData cachedData = null;
            forceReset &= adminUse;
            if (cacheKey != null && !forceReset)
            {
                // Same flow as GetJSONArray, but cached items are converted to T.
                DataCache.GetList<T>(cacheKey, out cachedData, false, environment);
                if (cachedData != null && cachedData.IsValid())
                {
                    return Promise<List<T>>.Resolved(cachedData.ConvertToList<T>());
                }
            }

            bool cachedInternetData = false;
            List<T> dataList = null;
            IPromise<JSONArray> internetPromise = GetInternetArray(route, dataKey, parameters, useAppSlug, isList, adminUse, poolRequest, needSDKInitialized, file)
                .Then(jsonArray =>
                {
                    // New items are converted to T here so they can be matched against the old
                    // cached items before the cache is rewritten.
                    dataList = jsonArray.ConvertIntoList<T>();
                    if (cacheKey != null)
                    {
                        CachedData oldCacheData = null;
                        DataCache.GetJSONArray(cacheKey, out oldCacheData, false, environment);
                        if (oldCacheData != null)
                        {
                            List<T> oldDataList = oldCacheData.ConvertToList<T>();
                            for (int i = 0; i < dataList.Count; i++)
                            {
                                T newData = dataList[i];
                                if (newData == null) { continue; }
                                // When a new item IsSame as an old cached one, the old object is
                                // updated from the new one and takes its place in the list;
                                // unmatched items stay as received.
                                foreach (T oldData in oldDataList)
                                {
                                    if (oldData != null && newData.IsSame(oldData))
                                    {
                                        oldData.Update(newData);
                                        dataList[i] = oldData;
                                        break;
                                    }
                                }
                            }
                        }
                        // The merged list, not the raw response, is what gets cached.
                        DataCache.CacheList(cacheKey, dataList, nbCacheTime, timeUnit, false, environment);
                    }
                    cachedInternetData = true;
                    return jsonArray;
                });

            if (cachedData != null && !cachedData.IsValid())
            {
                return Promise<List<T>>.Resolved(cachedData.ConvertToList<T>());
            }
            return (pathInStreamingAssets == null || forceReset ? internetPromise :
                StreamingAssets.GetArray(pathInStreamingAssets, environment)
                .Then(jsonArray => jsonArray != null ? Promise<JSONArray>.Resolved(jsonArray) : internetPromise)
                .Catch(error => internetPromise)
                )
                .Then(jsonArray =>
                {
                    // If the network already produced the list, it is returned instead of
                    // converting the StreamingAssets data.
                    if (dataList != null)
                    {
                        return dataList;
                    }
                    dataList = jsonArray.ConvertIntoList<T>();
                    if (cacheKey != null && !cachedInternetData)
                    {
                        DataCache.CacheList(cacheKey, dataList, nbCacheTime, timeUnit, false, environment);
                    }
                    return dataList;
                })
                .Catch(Promise<List<T>>.Rejected);
        }

        public static IPromise<Dictionary<string, T>> GetMap<T>(
            string route,
            string dataKey,
            JSONObject parameters = null,
            string cacheKey = null,
            bool useAppSlug = true,
            string pathInStreamingAssets = null,
            bool adminUse = false,
            bool poolRequest = false,
            bool needSDKInitialized = true,
            bool forceReset = false,
            int nbCacheTime = 3,
            TIME_UNIT timeUnit = TIME_UNIT.Hours,
            WorkspaceSettings.ENVIRONMENT? environment = null
        ) where T : JSONBasedClass, new()
        {
            forceReset &= adminUse;
            if (cacheKey != null && !forceReset)
            {
                // Any cached dictionary that is not null is returned as it is; unlike the list
                // loaders there is no validity check and no stale fallback.
                Dictionary<string, T> cacheMap = DataCache.GetDictionary<T>(cacheKey, false, environment);

                if (cacheMap != null)
                {
                    return Promise<Dictionary<string, T>>.Resolved(cacheMap);
                }
            }

            bool cachedInternetData = false;

            IPromise<JSONObject> internetPromise = GetInternetObject(route, dataKey, parameters, useAppSlug, adminUse, poolRequest, needSDKInitialized)
                .Then(jsonObject =>
                {
                    Dictionary<string, T> map = jsonObject.ConvertIntoDictionary<T>();

                    if (cacheKey != null)
                    {
                        DataCache.CacheDictionary(cacheKey, map, nbCacheTime, timeUnit, false, environment);
                    }
                    cachedInternetData = true;
                    return jsonObject;
                });

            return (pathInStreamingAssets == null || forceReset ? internetPromise :
                StreamingAssets.GetObject(pathInStreamingAssets, environment)
                    .Then(jsonNode => jsonNode == null || jsonNode.AsObject == null ? internetPromise : Promise<JSONObject>.Resolved(jsonNode.AsObject))
                    .Catch(err => internetPromise)
                )
                .Then(jsonObject =>
                {
                    // When the network already cached its result, the map is read back from the
                    // cache; otherwise the received object is converted and cached below.
                    Dictionary<string, T> dataMap = (cacheKey != null && cachedInternetData) ? DataCache.GetDictionary<T>(cacheKey, false, environment) : jsonObject.ConvertIntoDictionary<T>();

                    if (cacheKey != null && !cachedInternetData)
                    {
                        DataCache.CacheDictionary(cacheKey, dataMap, nbCacheTime, timeUnit, false, environment);
                    }
                    return dataMap;
                });
        }

        private static IPromise<JSONArray> GetInternetArray(
            string route,
            string dataKey,
            JSONObject parameters = null,
            bool useAppSlug = true,
            bool isList = true,
            bool adminUse = false,
            bool poolRequest = false,
            bool needSDKInitialized = true,
            FormFile file = null
        )
        {
            Func<IPromise<JSONArray>> getData = () =>
            {
                // With pooling, queued requests are flushed before this one is sent; admin calls
                // use PostAsAdmin, the others use Post.
                return (poolRequest ? FlushRequestsPool() : Promise<bool>.Resolved(true)).Then(b => adminUse ? RequestHandler.PostAsAdmin(route, parameters, useAppSlug, file: file): RequestHandler.Post(route, parameters, needSDKInitialized, file))
                    .Then(apiResponse =>
                    {
                        // A list response needs dataKey to find its array; a missing dataKey ends
                        // in the Catch below.
                        if (isList)
                        {
                            if (dataKey == null)
                            {
                                throw new Exception("dataKey should be defined");
                            }
                            return apiResponse.Data[dataKey].AsArray;
                        }
                        JSONArray singleArray = new JSONArray();
                        // With no dataKey the whole Data object becomes the single element.
                        singleArray.Add(dataKey == null ? apiResponse.Data : apiResponse.Data[dataKey].AsObject);
                        return singleArray;
                    })
                    .Catch(delegate (Exception error)
                    {
                        // Only this exact error message queues the request for a later flush;
                        // every error is still passed on as a rejection.
                        if (poolRequest && error != null && error.Message == "Cannot resolve destination host")
                        {
                            REQUESTS_POOL.AddRequest(new APIRequest(route, parameters, useAppSlug));
                        }
                        return Promise<JSONArray>.Rejected(error);
                    });
            };

            // Only admin calls or routes containing "public" reach the network; any other route is
            // rejected without a request.
            if (adminUse || route.Contains("public"))
            {
                return getData();
            }
            return Promise<JSONArray>.Rejected(new System.Exception("OFFLINE SELECTED"));
        }

        private static IPromise<JSONObject> GetInternetObject(
            string route,
            string dataKey,
            JSONObject parameters = null,
            bool useAppSlug = true,
            bool adminUse = false,
            bool poolRequest = false,
            bool needSDKInitialized = true,
            FormFile file = null
        )
        {
            Func<IPromise<JSONObject>> getData = () =>
            {
                return (poolRequest ? FlushRequestsPool() : Promise<bool>.Resolved(true))
                    .Then(b => adminUse ? RequestHandler.PostAsAdmin(route, parameters, useAppSlug, file: file) : RequestHandler.Post(route, parameters, needSDKInitialized, file))
                    .Then(apiResponse => dataKey == null ? apiResponse.Data : apiResponse.Data[dataKey].AsObject)
                    .Catch(delegate (Exception error)
                    {
                        if (poolRequest && error != null && error.Message == "Cannot resolve destination host")
                        {
                            REQUESTS_POOL.AddRequest(new APIRequest(route, parameters, useAppSlug));
                        }
                        return Promise<JSONObject>.Rejected(error);
                    });
            };

            // Same route rule as GetInternetArray, with a different rejection message.
            if (adminUse || route.Contains("public"))
            {
                return getData();
            }
            return Promise<JSONObject>.Rejected(new System.Exception("SETUP NO INTERNET"));
        }

        /// <summary>
        /// Replays the pooled requests; the flag is passed on to RequestsPool.Flush.
        /// </summary>
        public static IPromise<bool> FlushRequestsPool(bool isSDKInit = false)
        {
            return REQUESTS_POOL.Flush(isSDKInit);
        }
    }
}
